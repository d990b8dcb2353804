/*
 * Builds random passwords that meet per-category minimum and maximum counts for digits, upper-case
 * letters and allowed symbols, a per-character repeat limit and a set of excluded characters.
 * PasswordGenerator feeds batches of random printable characters to a FilteredPassword. The
 * FilteredPassword accepts or drops each character and recomputes a PasswordStatus after every
 * append. When a length limit is reached with a minimum still unmet, ForceComplying rewrites
 * characters already taken. One cryptographic Random is shared by the generator and the password,
 * so it drives both the character draws and the final shuffle.
 */
using System;
using System.Text;

namespace PwdGenerator
{
	/// <summary>
	/// Accumulates one password character by character. The StringBuilder and the counters must
	/// change together, because UpdatePasswordStatus derives the status only from the counters and
	/// the current length.
	/// </summary>
	public class FilteredPassword
	{
		public const char firstChar = ' ';
		public const char lastChar = '~';
		private int nonAlaphNumericCharCount;
		private int upperCaseCharCount;
		private int digitCharCount;
		/// <summary>
		/// Indexed by ch - firstChar, so ' ' is slot 0 and '~' is slot 94, hence 95 entries.
		/// Callers must pass only characters from ' ' to '~'; anything else indexes outside the
		/// array.
		/// </summary>
		private int[] instanceCounts;
		private StringBuilder password;
		private FilterParameter mParam;
		private PasswordStatus status;
		/// <summary>
		/// Exact length at which the password counts as Complied, fixed once in the constructor.
		/// </summary>
		private int mLength;
		private Random mRandom;

		public FilteredPassword(FilterParameter param, Random random)
		{
			instanceCounts = new int[95];
			nonAlaphNumericCharCount = 0;
			upperCaseCharCount = 0;
			digitCharCount = 0;
			password = new StringBuilder(string.Empty);
			for (int i = 0; i < instanceCounts.Length; i++)
			{
				instanceCounts[i] = 0;
			}
			mParam = param;
			status = PasswordStatus.NonComplied;
			mRandom = random;
			// The target length is picked once, inclusive of both ends and no shorter than the
			// category minimums together: with min 8 and max 12, any length from 8 to 12.
			mLength = mRandom.Next(Math.Max(mParam.minLength, mParam.minNonAlaphaNumericChar + mParam.minUpperCaseChar + mParam.minDigitChar), mParam.maxLength + 1);
			// Computing the status here means that, when every category minimum is zero and
			// mLength is above zero, the password starts as NoCompliedButMeetAllMinRequirement and
			// AddChar accepts lower-case letters from the first character.
			UpdatePasswordStatus();
		}


		/// <summary>
		/// Offers one character and returns the status after it. The character is dropped without
		/// notice when it is excluded, when it already appears maxInstance times, when its category
		/// is at its maximum, or when its category has met its minimum and the status is not
		/// NoCompliedButMeetAllMinRequirement. Until every minimum is met, only characters of a
		/// category still below its minimum get through.
		/// </summary>
		public PasswordStatus AddChar(char ch)
		{
			// Excluded characters are checked first, so they are rejected whatever their category.
			if (mParam.excludsiveChars.IndexOf(ch) != -1)
			{
				return status;
			}

			if (char.IsLetterOrDigit(ch))
			{
				if (char.IsDigit(ch))
				{
					// With minDigitChar 1 and maxDigitChar 3, the first digit is taken in any
					// status. The second and third are taken only while every minimum is met and
					// the target length is not yet reached.
					if (digitCharCount < mParam.minDigitChar || (digitCharCount < mParam.maxDigitChar && PasswordStatus.NoCompliedButMeetAllMinRequirement == status))
					{
						if (instanceCounts[ch - firstChar] < mParam.maxInstance)
						{
							password.Append(ch);
							digitCharCount++;
							instanceCounts[ch - firstChar]++;
							UpdatePasswordStatus();
						}
					}
				}
				else
				{
					if (char.IsUpper(ch))
					{
						if (upperCaseCharCount < mParam.minUpperCaseChar || (upperCaseCharCount < mParam.maxUpperCaseChar && PasswordStatus.NoCompliedButMeetAllMinRequirement == status))
						{
							if (instanceCounts[ch - firstChar] < mParam.maxInstance)
							{
								password.Append(ch);
								upperCaseCharCount++;
								instanceCounts[ch - firstChar]++;
								UpdatePasswordStatus();
							}
						}
					}
					else
					{
						// And the input char is a lower letter
						if (PasswordStatus.NoCompliedButMeetAllMinRequirement == status && instanceCounts[ch - firstChar] < mParam.maxInstance)
						{
							password.Append(ch);
							instanceCounts[ch - firstChar]++;
							UpdatePasswordStatus();
						}
					}
				}
			}
			else
			{// if the char is a non alph num char
				// Symbols are taken only when they appear in allowedNonAlphaNumericChars.
				if (mParam.allowedNonAlphaNumericChars.IndexOf(ch) != -1)
				{
					if (nonAlaphNumericCharCount < mParam.minNonAlaphaNumericChar || (nonAlaphNumericCharCount < mParam.maxNonAlaphaNumericChar && PasswordStatus.NoCompliedButMeetAllMinRequirement == status))
					{
						if (instanceCounts[ch - firstChar] < mParam.maxInstance)
						{
							password.Append(ch);
							nonAlaphNumericCharCount++;
							instanceCounts[ch - firstChar]++;
							UpdatePasswordStatus();
						}
					}
				}
			}
			return status;
		}

		/// <summary>
		/// Maps the counters and the length to a status. With every minimum met, reaching exactly
		/// mLength is Complied; otherwise the password keeps growing. With some minimum unmet, the
		/// status is ReachMinLengthNonComplied from minLength up to maxLength - 1, and
		/// ReachMaxLengthNonComplied at maxLength or more. Example: with min 8 and max 12, a
		/// missing digit at length 9 gives ReachMinLengthNonComplied.
		/// </summary>
		private void UpdatePasswordStatus()
		{
			if (nonAlaphNumericCharCount >= mParam.minNonAlaphaNumericChar && upperCaseCharCount >= mParam.minUpperCaseChar && digitCharCount >= mParam.minDigitChar)
			{
				// AddChar accepts nothing once the status is Complied, so a password meeting all
				// minimums stops growing at mLength.
				if (password.Length == mLength)
				{
					status = PasswordStatus.Complied;
				}
				else if (password.Length > mParam.maxLength)
				{
					status = PasswordStatus.ReachMaxLengthNonComplied;
				}
				else
				{
					status = PasswordStatus.NoCompliedButMeetAllMinRequirement;
				}
			}
			else // At least the minimum requirment of one category is not compliant
			{
				if (password.Length >= mParam.minLength && password.Length < mParam.maxLength)
				{
					status = PasswordStatus.ReachMinLengthNonComplied;
				}
				else if (password.Length >= mParam.maxLength)
				{
					status = PasswordStatus.ReachMaxLengthNonComplied;
				}
				else
				{
					status = PasswordStatus.NonComplied;
				}
			}
		}

		public PasswordStatus Status
		{
			get
			{
				return this.status;
			}
		}

		/// <summary>
		/// Each read shuffles the stored characters in place before returning them, so two reads
		/// can give the same characters in different orders.
		/// </summary>
		public string Password
		{
			get
			{
				return ShufflePassword();
			}
		}

		/// <summary>
		/// Walks the password and turns lower-case letters into symbols, digits or upper-case
		/// letters, checking the symbol minimum first, then digits, then upper case. The status is
		/// recomputed after each change. Returns true once the status is Complied, and false when a
		/// replacement search runs out of candidates or the walk ends without compliance. The
		/// length never changes here, so compliance needs the length to already equal mLength.
		/// </summary>
		public bool ForceComplying()
		{
			// Iterate through all chars in password 
			for (int i = 0; i < password.Length; i++)
			{
				// If we find a lower case letter 
				if (char.IsLower(password[i]) == true)
				{
					// Check for the minimun of non alphanumeric charactor.
					// This is not addition to the character that already been validation
					// but could replace one of them
					if (nonAlaphNumericCharCount < mParam.minNonAlaphaNumericChar)
					{
						// The replacement symbol is picked by the letter's code. With allowed
						// symbols "#$%" and the letter 'a' (97), 97 % 3 = 1 gives '$'.
						char nonAlphaChar = mParam.allowedNonAlphaNumericChars[password[i] % mParam.allowedNonAlphaNumericChars.Length];
						if (instanceCounts[nonAlphaChar - firstChar] < mParam.maxInstance)
						{
							password[i] = nonAlphaChar;
							instanceCounts[nonAlphaChar - firstChar]++;
							UpdatePasswordStatus();
							if (status == PasswordStatus.Complied)
							{
								return true;
							}
						}
						else // the nonAlphaChar's instance count would be bigger then max instance
						{
							int j = 0;
							// When the picked symbol has no repeats left,
							// allowedNonAlphaNumericChars is searched in order for another one.
							while (j < mParam.allowedNonAlphaNumericChars.Length && instanceCounts[mParam.allowedNonAlphaNumericChars[j] - firstChar] > mParam.maxInstance)
							{
								j++;
							}
							if (j == mParam.allowedNonAlphaNumericChars.Length) // no good char can be found in allowed nonAlaph chars
							{
								return false;
							}
							password[i] = mParam.allowedNonAlphaNumericChars[j];
							instanceCounts[mParam.allowedNonAlphaNumericChars[j] - firstChar]++;
							UpdatePasswordStatus();
							if (status == PasswordStatus.Complied)
							{
								return true;
							}
						}
					}
					else if (digitCharCount < mParam.minDigitChar)
					{
						// 48 is the code of '0', so the letter's code modulo 10 picks a digit: 'a'
						// (97) gives 97 % 10 = 7, that is '7'.
						char digitChar = (char)(48 + password[i] % 10);
						if (instanceCounts[digitChar - firstChar] < mParam.maxInstance)
						{
							password[i] = digitChar;
							instanceCounts[digitChar - firstChar]++;
							UpdatePasswordStatus();
							if (status == PasswordStatus.Complied)
							{
								return true;
							}
						}
						else
						{
							int j = 0;
							// j + 48 walks the characters '0' to '9' in order.
							while (j < 10 && (instanceCounts[j + 48 - firstChar] > mParam.maxInstance && mParam.excludsiveChars.IndexOf((char)(j + 48)) != -1))
							{
								j++;
							}
							if (j == 10) // no good char can be found in allowed digits
							{
								return false;
							}
							password[i] = (char)(j + 48);
							instanceCounts[j + 48 - firstChar]++;
							UpdatePasswordStatus();
							if (status == PasswordStatus.Complied)
							{
								return true;
							}
						}
					}
					else if (upperCaseCharCount < mParam.minUpperCaseChar)
					{
						// The letter is upper-cased only while its upper-case form is below
						// maxInstance.
						if (instanceCounts[char.ToUpper(password[i]) - firstChar] < mParam.maxInstance)
						{
							password[i] = char.ToUpper(password[i]);
						}
						instanceCounts[password[i] - firstChar]++;
						UpdatePasswordStatus();
						if (status == PasswordStatus.Complied)
						{
							return true;
						}
					}
					else
					{
						int j = 0;
						// 65 is the code of 'A', so j from 0 to 25 walks 'A' to 'Z', and the
						// letter where the loop stops replaces the lower-case one.
						while (j < 26 && (instanceCounts[j + 65 - firstChar] > mParam.maxInstance && mParam.excludsiveChars.IndexOf((char)(j + 65)) != -1))
						{
							j++;
						}
						if (j == 26) // no good char can be found in allowed upper case letters
						{
							return false;
						}
						password[i] = (char)(j + 65);
						instanceCounts[j + 65 - firstChar]++;
						UpdatePasswordStatus();
						if (status == PasswordStatus.Complied)
						{
							return true;
						}
					}
				}
			}

			if (status == PasswordStatus.Complied)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Swaps each position with a position drawn from mRandom anywhere in the buffer. The
		/// buffer itself is reordered, so the next shuffle starts from this order.
		/// </summary>
		private string ShufflePassword()
		{
			char temp;
			int other;
			for (int i = 0; i < this.password.Length; i++)
			{
				other = mRandom.Next(this.password.Length);
				temp = password[i];
				password[i] = password[other];
				password[other] = temp;
			}
			return password.ToString();
		}
	}

	/// <summary>
	/// Holds the filter and one CryptoRandom; each GetPassword call builds a fresh FilteredPassword
	/// from them.
	/// </summary>
	public class PasswordGenerator
	{
		private FilterParameter mParam;
		private Random random;

		/// <summary>
		/// Replaces Random's sample source with the platform's cryptographic generator, so
		/// Next(int) and Next(int, int) used in this file draw from it.
		/// </summary>
		private class CryptoRandom : Random
		{
			private readonly System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create();

			protected override double Sample()
			{
				byte[] bytes = new byte[4];
				rng.GetBytes(bytes);
				// Four random bytes are read as an unsigned 32-bit value and divided by 2^32,
				// giving a double in [0, 1). For example, 0 gives 0.0 and 2^31 gives 0.5.
				return BitConverter.ToUInt32(bytes, 0) / 4294967296.0;
			}
		}


		public PasswordGenerator()
		{
			GetFilterParams();
			random = new CryptoRandom();
		}

		/// <summary>
		/// Every failed check throws inside the try and is caught at once, so the defaults from
		/// GetFilterParams replace the whole filter instead of the exception reaching the caller.
		/// Example: minLength 10 with maxLength 8 fails the first check and yields the 20-character
		/// default.
		/// </summary>
		public PasswordGenerator(FilterParameter param)
		{
			mParam = param;
			int charactorMin;
			try
			{
				if (mParam.maxLength < mParam.minLength)
				{
					throw new Exception("Filter parameters error. MaxLen<MinLen");
				}
				charactorMin = mParam.minDigitChar + mParam.minNonAlaphaNumericChar + mParam.minUpperCaseChar;
				if (charactorMin > mParam.maxLength)
				{
					throw new Exception("Filter parameters error. Mhe total of all minimum charactors exceed maximum len");
				}
				if (mParam.maxInstance == 0)
				{
					throw new Exception("Filter parameters error. Maximum instance is 0");
				}
				if (mParam.minLength == 0)
				{
					throw new Exception("Filter parameters error. Minimum length is 0");
				}
				if (mParam.maxDigitChar < mParam.minDigitChar
					|| mParam.maxUpperCaseChar < mParam.minUpperCaseChar
					|| mParam.maxNonAlaphaNumericChar < mParam.minNonAlaphaNumericChar)
				{
					throw new Exception("Filter parameters error. Maximum is less then Minimum");
				}
			}
			catch (Exception)
			{
				GetFilterParams();
			}
			random = new CryptoRandom();
		}

		/// <summary>
		/// The default filter asks for exactly 20 characters, 1 to 3 digits, 2 to 8 upper-case
		/// letters, at most one symbol, each character at most four times, and the listed
		/// characters excluded. Because min and max length are both 20, the constructor's length
		/// draw always gives 20.
		/// </summary>
		private void GetFilterParams()
		{
			mParam.maxLength = 20;
			mParam.minLength = 20;
			mParam.maxDigitChar = 3;
			mParam.minDigitChar = 1;
			mParam.maxNonAlaphaNumericChar = 1;
			mParam.minNonAlaphaNumericChar = 0;  // for bios 8.0, the minimum is zero
			mParam.maxUpperCaseChar = 8;
			mParam.minUpperCaseChar = 2;
			mParam.maxInstance = 4;
			mParam.allowedNonAlphaNumericChars = "";
			mParam.excludsiveChars = "10Oo1iI";
		}

		/// <summary>
		/// Draws len characters from ' ' to '~'. Next's upper bound is exclusive, hence '~' + 1.
		/// </summary>
		public string GetRandomString(int len)
		{
			string s = string.Empty;
			for (int i = 0; i < len; i++)
			{
				s = s + (char)random.Next(' ', '~' + 1);
			}
			return s;
		}

		/// <summary>
		/// Feeds random batches until the status leaves NonComplied and
		/// NoCompliedButMeetAllMinRequirement. Complied returns the shuffled password, and
		/// ReachMinLengthNonComplied keeps feeding batches. Any other outcome, including
		/// ReachMaxLengthNonComplied, goes to ForceComplying, which either yields the password or
		/// makes this method throw.
		/// </summary>
		public string GetPassword()
		{
			FilteredPassword filteredPwd = new FilteredPassword(mParam, random);
			while (filteredPwd.Status == PasswordStatus.NonComplied || PasswordStatus.NoCompliedButMeetAllMinRequirement == filteredPwd.Status)
			{
				// With maxLength 20, each batch has 80 characters.
				string rndStr = GetRandomString(mParam.maxLength * 4);
				SelectGoodCharFromString(rndStr, filteredPwd);
			}
			if (filteredPwd.Status == PasswordStatus.Complied)
			{
				return filteredPwd.Password;
			}
			else if (PasswordStatus.ReachMinLengthNonComplied == filteredPwd.Status)
			{
				// Here only chars of a category still below its minimum are accepted until every
				// minimum is met; then any char fills the remaining length.
				while (filteredPwd.Status == PasswordStatus.ReachMinLengthNonComplied || PasswordStatus.NoCompliedButMeetAllMinRequirement == filteredPwd.Status)
				{
					string rndStr = GetRandomString(mParam.maxLength * 4);
					SelectGoodCharFromString(rndStr, filteredPwd);
					if (filteredPwd.Status == PasswordStatus.Complied)
					{
						return filteredPwd.Password;
					}
				}
			}

			if (filteredPwd.ForceComplying())
			{
				return filteredPwd.Password;
			}
			else
			{
				throw new Exception("No password can comply with the current filter");
			}
		}

		/// <summary>
		/// Stops at the first character whose AddChar result is not NonComplied. Once every minimum
		/// is met, each batch therefore adds at most one character.
		/// </summary>
		private void SelectGoodCharFromString(string nonFilteredPwd, FilteredPassword filteredPwd)
		{
			for (int i = 0; i < nonFilteredPwd.Length; i++)
			{
				if (PasswordStatus.NonComplied != filteredPwd.AddChar(nonFilteredPwd[i]))
				{
					break;
				}
			}
		}
	}
}

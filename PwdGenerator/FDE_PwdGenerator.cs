/*
 * Defines values for rating a password against a policy, and a plain structure holding a policy's
 * length and character-class limits, excluded characters and allowed symbols.
 */
namespace PwdGenerator
{
	public enum PasswordStatus
	{
		Complied = 0, 
		NonComplied = 1,
		ReachMinLengthNonComplied,
		ReachMaxLengthNonComplied,
		NoCompliedButMeetAllMinRequirement
	};

	// This implement the ManagedPasswordFilter Structure

	public struct FilterParameter
	{
		public int minLength;
		public int maxLength;
		public int minNonAlaphaNumericChar;
		public int maxNonAlaphaNumericChar;
		public int minUpperCaseChar;
		public int maxUpperCaseChar;
		public int minDigitChar;
		public int maxDigitChar;
		public string excludsiveChars;
		public string allowedNonAlphaNumericChars;
		public int maxInstance;
	};

}

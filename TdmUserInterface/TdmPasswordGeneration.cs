using PwdGenerator;
using TdmProxy;

namespace TdmUserInterface
{
	/// <summary>
	/// A random drive password for a password encoding: PwdGenerator's filter, no longer than a
	/// scan-code password (PasswordLength.DellScanCode) under a scan-code encoding.
	/// </summary>
	public class TdmPasswordGeneration : PasswordGenerator
	{
		public TdmPasswordGeneration(PwdEncScheme scheme)
			: base(Filter(scheme))
		{
		}

		private static FilterParameter Filter(PwdEncScheme scheme)
		{
			FilterParameter param = new FilterParameter();
			param.minLength = param.maxLength = (scheme == PwdEncScheme.PWD_SCHEME_ASCII) ? 20 : (int)PasswordLength.DellScanCode;
			param.minDigitChar = 1;
			param.maxDigitChar = 3;
			param.minUpperCaseChar = 2;
			param.maxUpperCaseChar = 8;
			param.maxNonAlaphaNumericChar = 1;
			param.maxInstance = 4;
			param.allowedNonAlphaNumericChars = "";
			param.excludsiveChars = "10Oo1iI";
			return param;
		}

		public string GeneratePassword()
		{
			return GetPassword();
		}
	}
}

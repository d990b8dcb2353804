/*
 * Holds UI constants: password length values per encoding, a help action code, and the Win32 error
 * codes the UI checks.
 */
namespace TdmUserInterface
{
	// Password Length
	public enum PasswordLength
	{
		DellScanCode = 8,
		TorritixScanCode = DellScanCode,
		TrustedDrive = 32,
		Windows = 127
	};

	// helpEnum
	internal enum helpEnum
	{
		showHelpFile = 0
	};

    public enum WinError
    {
        ERROR_SUCCESS = 0,
        ERROR_INVALID_ENVIRONMENT = 1805,
        ERROR_PASSWORD_MUST_CHANGE = 1907 
    };
}

using System;
using System.Runtime.InteropServices;

namespace TdmProxy
{
    /// <summary>
    /// Checks a Windows account's password by logging it on.
    /// </summary>
    public class UserUtil
    {
        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(string user, string domain, string password, int logonType, int provider, out IntPtr token);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// True when the password logs the account on; otherwise false with the Win32 error in
        /// win32Err.
        /// </summary>
        public static bool AuthenticateUser(UserAccount user, string password, ref int win32Err)
        {
            IntPtr token;
            if (!LogonUser(user.Name, user.Domain, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
            {
                win32Err = Marshal.GetLastWin32Error();
                return false;
            }
            CloseHandle(token);
            return true;
        }
    }
}

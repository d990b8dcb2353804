/*
 * Converts between string and SecureString. SecureStringToString copies through a BSTR that is
 * zeroed and freed in finally even if the copy fails, and returns an empty string for null.
 * StringToSecureString copies the string character by character and seals the result read-only.
 */
using System;

namespace TdmUtil
{
	public class SecureStringUtil
	{
		public static string SecureStringToString(System.Security.SecureString secure)
		{
			if (secure == null)
			{
				return "";
			}

            IntPtr secureBstr = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(secure);

            string str;
            try
            {
                str = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(secureBstr);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(secureBstr);
            }
			if (str != null)
			{
				return str;
			}
			else
			{
				return "";
			}
		}

		public static System.Security.SecureString StringToSecureString(string unsecure)
		{
			System.Security.SecureString secure = new System.Security.SecureString();
			for (int i = 0; i < unsecure.Length; i++)
			{
				secure.AppendChar(unsecure[i]);
			}
			secure.MakeReadOnly();
			return secure;
		}
	}
}

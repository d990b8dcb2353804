/*
 * Resolves an account name to its SID string, its domain name and an account-type code by calling
 * the Win32 LookupAccountName twice. The first call passes zero sizes and null buffers to learn
 * the sizes it needs. When that call fails with the buffer-too-small code, buffers of those sizes
 * are allocated and the call is repeated. The SID bytes are then copied out of unmanaged memory
 * and converted to their string form.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;

namespace TdmUserInterface {
	internal class SecurityInterop {
		private static readonly int BufferTooSmall = 122;

		[DllImport("Advapi32.dll", SetLastError = true)]
		public static extern int LookupAccountName(string server,
			string principal, IntPtr sid, ref int sidSize,
			StringBuilder domainName, ref int domainNameSize,
			ref Int16 sidUse);

		public static bool LookupAccountName(string server,
			string principal, out string accountSid, out string domainName,
			out Int16 accountType) {

			bool returnValue = false;
			int sidBufferSize = 256;
			int domainNameBufferSize = 256;	
			accountSid = string.Empty;
			domainName = string.Empty;
			accountType = 0;

			// Zeroing the SID size makes the first call fail and report back how many bytes the
			// SID needs.
			sidBufferSize = 0;
			StringBuilder domainNameBuffer = null;
			IntPtr sidOut = IntPtr.Zero;
			int returnVal = LookupAccountName(server, principal,
				sidOut, ref sidBufferSize, domainNameBuffer,
				ref domainNameBufferSize, ref accountType);

			returnValue = (0 != returnVal);
			if (!returnValue) {
				int error = Marshal.GetLastWin32Error();
				// Any other error ends the lookup with false and leaves the out values empty.
				if (SecurityInterop.BufferTooSmall == error) {
					domainNameBuffer = new StringBuilder(domainNameBufferSize);
					sidOut = Marshal.AllocHGlobal(sidBufferSize);
					returnVal = LookupAccountName(server, principal,
						sidOut, ref sidBufferSize, domainNameBuffer,
						ref domainNameBufferSize, ref accountType);
					returnValue = (0 != returnVal);
					if (returnValue) {
						byte[] sidBytes = new byte[sidBufferSize];
						domainName = domainNameBuffer.ToString();
						Marshal.Copy(sidOut, sidBytes, 0, sidBufferSize);
						SecurityIdentifier tempSid = new SecurityIdentifier(sidBytes, 0);
						accountSid = tempSid.Value;
					}
				}
				else {
					returnValue = false;
				}
			}
			// Frees the SID buffer whether or not the second call succeeded.
			Marshal.FreeHGlobal(sidOut);

			return returnValue;
		}
	}
}

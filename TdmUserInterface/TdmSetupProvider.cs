using System;
using System.Management;
using TdmProxy;

namespace TdmUserInterface
{
	/// <summary>
	/// The machine's password settings that decide whether a drive may be initialized.
	/// </summary>
	public class TdmSetupProvider
	{
		/// <summary>
		/// True when a drive's own hard disk password (ATA security) is set.
		/// </summary>
		public static bool isHDDPasswordSet()
		{
			foreach (TDrive drive in TDrive.GetTrustedDrives(50))
			{
				if (drive.AtaIsSet)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when the BIOS asks for its system password at power on (Win32_ComputerSystem's
		/// PowerOnPasswordStatus is 1, enabled).
		/// </summary>
		public static bool isBiosSystemPasswordSet()
		{
			ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
			foreach (ManagementObject computer in searcher.Get())
			{
				return Convert.ToInt32(computer["PowerOnPasswordStatus"]) == 1;
			}
			return false;
		}
	}
}

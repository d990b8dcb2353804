using System;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TdmProxy;
using TdmUtilC;
using Wavx_PluginManagerLib;

namespace TdmUserInterface {

	/// <summary>
	/// COM class queried by the plugin host. The GUID and ProgId identify it in the registry, so
	/// changing them breaks existing registrations.
	/// </summary>
	[
	ComVisible(true),
	ClassInterface(ClassInterfaceType.None),
	Guid("AE0DA502-94A7-49c7-8C82-DBEE0CC09AF1"),
	ProgId("TdmUserInterface.CPluginInfo")
	]
	public class CPluginInfo : IPbmPluginHelper, IPluginInfo, IInitializationStatus {
		/// <summary>
		/// The plugin is hidden when there are no trusted drives, when a ProtectDrive is present,
		/// when the ATA version check fails, or when any exception is thrown.
		/// </summary>
		public bool HidePlugin() {
			bool retVal = true;
			try {
				TdmProxy.TDrive[] trustedDrives = TDrive.GetTrustedDrives(50);
				if(trustedDrives.Length <= 0)
					return true;
				// From here on the plugin is shown unless one of the checks below hides it.
				retVal = false;
				foreach(TDrive td in trustedDrives) {
					// is there a ProtectDrive on the system?
					if(td.DriveType == DriveInstType.PROTECTDRIVE)
						return true;
				}
				if(!StaticTool.CheckAtaVersion())
					retVal = true;
			}
			catch(Exception ) {
				retVal = true;
			}
			return retVal;
		}

		/// <summary>
		/// True only if some drive is both initialized and security-enabled; exceptions yield
		/// false.
		/// </summary>
		public bool IsPrimarySecurityEnabled() {
			bool retVal = false;
			try {
				TDrive[] trustedDrives = TDrive.GetTrustedDrives(50);
				if(trustedDrives.Length > 0) {
					// if drive is initialized we can stop
					foreach(TDrive td in trustedDrives) {
						if(td.Initialized && td.SecurityEnabled) {
							retVal = true;
							break;
						}
					}
				}
			}
			catch(Exception ) {
			}
			return retVal;
		}

		public bool IsPrimaryInitialized() {
			bool retVal = false;
			try {
				TDrive[] trustedDrives = TDrive.GetTrustedDrives(50);
				if(trustedDrives.Length > 0) {
					// if drive is initialized we can stop
					foreach(TDrive td in trustedDrives) {
						if(td.Initialized) {
							retVal = true;
							break;
						}
					}
				}
			}
			catch(Exception ) {
			}
			return retVal;
		}


		/// <returns>true if the drive is initialized or there are no drives. 
		/// If this returns false, the plugin host knows not to allow the initial login
		/// or any other intervention while the drive is unallocated.</returns>
		public bool IsInitialized() {
			// Unlike the methods above, this has no try/catch, so exceptions reach the COM caller.
			TdmProxy.TDrive[] drives = TDrive.GetTrustedDrives(50);
			if(drives == null || drives.Length == 0)
				return true;

			// Only the first drive is examined.
			if(drives[0].DriveType == DriveInstType.PROTECTDRIVE)
				return true;

			if(!TdmUtilC.StaticTool.CheckAtaVersion())
				return true;

			return drives[0].Initialized;
		}

		/// <returns>Whether or not this drive is capable of having the initialization re-done.</returns>
		public bool IsReinitializationPossible() {
			// We can't tell if any user accounts are set before the user UI tells us which account
			// should be the only one on the system, so reinitialization is not allowed
			// when the recovery account is erased via a second call to PbmPluginIntitialize().
			return false;
		}
}

}

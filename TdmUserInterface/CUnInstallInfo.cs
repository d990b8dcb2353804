using System;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TdmProxy;
using TdmUtilC;
using Wavx_PluginManagerLib;

namespace TdmUserInterface
{
	/// <summary>
	/// COM helper the uninstaller consults about drive state and boot-loader updates.
	/// </summary>
	[
	ClassInterface(ClassInterfaceType.None),
	Guid("D8E57C77-86DF-447b-B5ED-21A5DA557685"),
	ComVisible(true),
	ProgId("TdmUserInterface.CUninstallInfo")
	]
	public class CUninstallInfo : ITdmUninstallHelper, IPluginInfo {

		/// <summary>
		/// Hidden whenever some drive is initialized. SomeDriveIsInitialized already catches its
		/// own exceptions and returns false.
		/// </summary>
		public bool HidePlugin() {
			bool retVal = true;
			try {
				retVal = SomeDriveIsInitialized();
			}
			catch(Exception ) {
			}
			return retVal;
		}

		#region ITdmUninstallHelper Members

		public bool SomeDriveIsInitialized() {
			bool retVal = false;
			try {
				TdmProxy.TDrive[] trustedDrives = TDrive.GetTrustedDrives(50);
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

		/// <summary>
		/// Without an initialized drive, uninstall may proceed. Otherwise only a Yes in the warning
		/// dialog allows it, and an exception also allows it.
		/// </summary>
		public bool IsTdmReadyToUninstall() {
			bool retVal = true;
			try {
				if(this.SomeDriveIsInitialized()) {
					using(Form form = new UninitializeWarning()) {
						retVal = (form.ShowDialog() == DialogResult.Yes);
					}
				}
			}
			catch(Exception ) {
			}
			return retVal;
		}

		/// <summary>
		/// Always returns true, so it never blocks uninstall; only the first drive is considered.
		/// </summary>
		public bool PrebootUpdate(bool silent) {
			TDrive[] drives = TDrive.GetTrustedDrives(50);
			if(drives == null || drives.Length == 0)
				return true;

			if(!drives[0].Initialized)
				return true;

			uint errorCode = 0;
			PrebootState state = drives[0].PrebootPending(ref errorCode);
			if(errorCode != 0)
				return true;	// unable to determine - let uninstall procede

			if(state != PrebootState.UPDATE_PENDING) {
				return true;	// no gui "preparation" spinner is necessary
			}

			// drive functions will continue to return preboot-related errors until updating (or ignoring) is done
			//   we set the state via this call so that it authenticate() can check & branch
			TDrive.SetPrebootUpdateReminder(true);

			// The reminder is already set at this point, so remote or silent runs leave it on.
			if(drives[0].RemotelyManaged || silent) {
				// can't interact remotely - proceed with uninstall
				return true;
			}

			// great, we're interactive - ask for MBR update
			DriveAuthenticationDuringInstallation form = new DriveAuthenticationDuringInstallation(drives[0]);
			form.TopLevel = true;
			form.StartPosition = FormStartPosition.CenterScreen;
			if(form.ShowDialog() == DialogResult.OK) {
				// Only a zero result clears the reminder. A failure, or cancelling the dialog,
				// leaves it set.
				errorCode = drives[0].UpdateMBR(form.User, form.Password, "");
				if(errorCode == 0)
					// no need to pester the user - preboot has been updated
					TDrive.SetPrebootUpdateReminder(false);
				else {
					// failure
					NiceOutputForm nf = new NiceOutputForm();
					nf.OutputReturnCode(errorCode);
				}
			}
			form.Dispose();

			return true;
		}

		#endregion
	}
}

using TdmProxy;

namespace TdmUserInterface
{
	/// <summary>
	/// The drive administrator's login before the preboot software is updated, checked against
	/// the drive.
	/// </summary>
	public class PrebootUpdateDriveAuthentication : DriveAuthentication
	{
		public PrebootUpdateDriveAuthentication(TDrive contextDrive)
			: base(contextDrive, Resource.strMessageDrivePassword)
		{
			AuthType = AcccountType.Admin;
		}
	}

	/// <summary>
	/// The same login when the uninstaller asks for the preboot update.
	/// </summary>
	public class DriveAuthenticationDuringInstallation : PrebootUpdateDriveAuthentication
	{
		public DriveAuthenticationDuringInstallation(TDrive contextDrive)
			: base(contextDrive)
		{
		}
	}
}

namespace TdmUserInterface {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
     	internal Resource() {
		}
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TdmUserInterface.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static System.Drawing.Bitmap Banner_bottom {
            get {
                object obj = ResourceManager.GetObject("Banner_bottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap GreenCheck {
            get {
                object obj = ResourceManager.GetObject("GreenCheck", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap RedX {
            get {
                object obj = ResourceManager.GetObject("RedX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap Stop {
            get {
                object obj = ResourceManager.GetObject("Stop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string strApplication {
            get {
                return ResourceManager.GetString("strApplication", resourceCulture);
            }
        }
        internal static string strAskIfProceed {
            get {
                return ResourceManager.GetString("strAskIfProceed", resourceCulture);
            }
        }
        internal static string strBalloonCaption {
            get {
                return ResourceManager.GetString("strBalloonCaption", resourceCulture);
            }
        }
        internal static string strBalloonMessage {
            get {
                return ResourceManager.GetString("strBalloonMessage", resourceCulture);
            }
        }
        internal static string strButtonCaptionDisable {
            get {
                return ResourceManager.GetString("strButtonCaptionDisable", resourceCulture);
            }
        }
        internal static string strButtonCaptionDone {
            get {
                return ResourceManager.GetString("strButtonCaptionDone", resourceCulture);
            }
        }
        internal static string strButtonCaptionEnable {
            get {
                return ResourceManager.GetString("strButtonCaptionEnable", resourceCulture);
            }
        }
        internal static string strButtonCaptionFinish {
            get {
                return ResourceManager.GetString("strButtonCaptionFinish", resourceCulture);
            }
        }
        internal static string strButtonCaptionInit {
            get {
                return ResourceManager.GetString("strButtonCaptionInit", resourceCulture);
            }
        }
        internal static string strButtonCaptionNext {
            get {
                return ResourceManager.GetString("strButtonCaptionNext", resourceCulture);
            }
        }
        internal static string strButtonCaptionSkip {
            get {
                return ResourceManager.GetString("strButtonCaptionSkip", resourceCulture);
            }
        }
        internal static string strButtonCaptionUninit {
            get {
                return ResourceManager.GetString("strButtonCaptionUninit", resourceCulture);
            }
        }
        internal static string strButtonChangeName {
            get {
                return ResourceManager.GetString("strButtonChangeName", resourceCulture);
            }
        }
        internal static string strButtonRemoveUser {
            get {
                return ResourceManager.GetString("strButtonRemoveUser", resourceCulture);
            }
        }
        internal static string strDrivePasswordChanged {
            get {
                return ResourceManager.GetString("strDrivePasswordChanged", resourceCulture);
            }
        }
        internal static string strErrorAtaSecurityOn {
            get {
                return ResourceManager.GetString("strErrorAtaSecurityOn", resourceCulture);
            }
        }
        internal static string strErrorAtaTooOld {
            get {
                return ResourceManager.GetString("strErrorAtaTooOld", resourceCulture);
            }
        }
        internal static string strErrorBackupFailed {
            get {
                return ResourceManager.GetString("strErrorBackupFailed", resourceCulture);
            }
        }
        internal static string strErrorBadDrivePassword {
            get {
                return ResourceManager.GetString("strErrorBadDrivePassword", resourceCulture);
            }
        }
        internal static string strErrorChangeAdmin {
            get {
                return ResourceManager.GetString("strErrorChangeAdmin", resourceCulture);
            }
        }
        internal static string strErrorCspBelowMinimum {
            get {
                return ResourceManager.GetString("strErrorCspBelowMinimum", resourceCulture);
            }
        }
        internal static string strErrorDisableDriveLockingFailed {
            get {
                return ResourceManager.GetString("strErrorDisableDriveLockingFailed", resourceCulture);
            }
        }
        internal static string strErrorDriveAlreadyInit {
            get {
                return ResourceManager.GetString("strErrorDriveAlreadyInit", resourceCulture);
            }
        }
        internal static string strErrorDriveBlocked {
            get {
                return ResourceManager.GetString("strErrorDriveBlocked", resourceCulture);
            }
        }
        internal static string strErrorDriveEraseFailed {
            get {
                return ResourceManager.GetString("strErrorDriveEraseFailed", resourceCulture);
            }
        }
        internal static string strErrorDriveInitFailed {
            get {
                return ResourceManager.GetString("strErrorDriveInitFailed", resourceCulture);
            }
        }
        internal static string strErrorDriveUninitFailed {
            get {
                return ResourceManager.GetString("strErrorDriveUninitFailed", resourceCulture);
            }
        }
        internal static string strErrorEnableDriveLockingFailed {
            get {
                return ResourceManager.GetString("strErrorEnableDriveLockingFailed", resourceCulture);
            }
        }
        internal static string strErrorInjectPrebootFailed {
            get {
                return ResourceManager.GetString("strErrorInjectPrebootFailed", resourceCulture);
            }
        }
        internal static string strErrorInternalDriveError {
            get {
                return ResourceManager.GetString("strErrorInternalDriveError", resourceCulture);
            }
        }
        internal static string strErrorInternalSoftwareError {
            get {
                return ResourceManager.GetString("strErrorInternalSoftwareError", resourceCulture);
            }
        }
        internal static string strErrorInvalidCharsInPwd {
            get {
                return ResourceManager.GetString("strErrorInvalidCharsInPwd", resourceCulture);
            }
        }
        internal static string strErrorInvalidEntry {
            get {
                return ResourceManager.GetString("strErrorInvalidEntry", resourceCulture);
            }
        }
        internal static string strErrorInvalidFileLocation {
            get {
                return ResourceManager.GetString("strErrorInvalidFileLocation", resourceCulture);
            }
        }
        internal static string strErrorInvalidPwd {
            get {
                return ResourceManager.GetString("strErrorInvalidPwd", resourceCulture);
            }
        }
        internal static string strErrorInvalidWindowsPwd {
            get {
                return ResourceManager.GetString("strErrorInvalidWindowsPwd", resourceCulture);
            }
        }
        internal static string strErrorMustBeAdmin {
            get {
                return ResourceManager.GetString("strErrorMustBeAdmin", resourceCulture);
            }
        }
        internal static string strErrorNoHelpFile {
            get {
                return ResourceManager.GetString("strErrorNoHelpFile", resourceCulture);
            }
        }
        internal static string strErrorNotDriveAdmin {
            get {
                return ResourceManager.GetString("strErrorNotDriveAdmin", resourceCulture);
            }
        }
        internal static string strErrorNotValidDomainUser {
            get {
                return ResourceManager.GetString("strErrorNotValidDomainUser", resourceCulture);
            }
        }
        internal static string strErrorNotValidDriveUser {
            get {
                return ResourceManager.GetString("strErrorNotValidDriveUser", resourceCulture);
            }
        }
        internal static string strErrorNotValidWindowsUser {
            get {
                return ResourceManager.GetString("strErrorNotValidWindowsUser", resourceCulture);
            }
        }
        internal static string strErrorOperationUnavailable {
            get {
                return ResourceManager.GetString("strErrorOperationUnavailable", resourceCulture);
            }
        }
        internal static string strErrorPasswordExpired {
            get {
                return ResourceManager.GetString("strErrorPasswordExpired", resourceCulture);
            }
        }
        internal static string strErrorPBMHDDPwdSet {
            get {
                return ResourceManager.GetString("strErrorPBMHDDPwdSet", resourceCulture);
            }
        }
        internal static string strErrorPwdNoMatch {
            get {
                return ResourceManager.GetString("strErrorPwdNoMatch", resourceCulture);
            }
        }
        internal static string strErrorPwdPolicyUnsatisfied {
            get {
                return ResourceManager.GetString("strErrorPwdPolicyUnsatisfied", resourceCulture);
            }
        }
        internal static string strErrorPwdTooSimple {
            get {
                return ResourceManager.GetString("strErrorPwdTooSimple", resourceCulture);
            }
        }
        internal static string strErrorRemoveUserFailed {
            get {
                return ResourceManager.GetString("strErrorRemoveUserFailed", resourceCulture);
            }
        }
        internal static string strErrorResetPwdFailed {
            get {
                return ResourceManager.GetString("strErrorResetPwdFailed", resourceCulture);
            }
        }
        internal static string strErrorUpdateUserPwdFailed {
            get {
                return ResourceManager.GetString("strErrorUpdateUserPwdFailed", resourceCulture);
            }
        }
        internal static string strErrorUserAlreadyAdded {
            get {
                return ResourceManager.GetString("strErrorUserAlreadyAdded", resourceCulture);
            }
        }
        internal static string strErrorUserNotAdded {
            get {
                return ResourceManager.GetString("strErrorUserNotAdded", resourceCulture);
            }
        }
        internal static string strErrorUserNotAddedMaxReached {
            get {
                return ResourceManager.GetString("strErrorUserNotAddedMaxReached", resourceCulture);
            }
        }
        internal static string strErrorWinLogonWrong {
            get {
                return ResourceManager.GetString("strErrorWinLogonWrong", resourceCulture);
            }
        }
        internal static string strErrorWinPwdMustChange {
            get {
                return ResourceManager.GetString("strErrorWinPwdMustChange", resourceCulture);
            }
        }
        internal static string strErrorWinPwdTooLong {
            get {
                return ResourceManager.GetString("strErrorWinPwdTooLong", resourceCulture);
            }
        }
        internal static string strExit {
            get {
                return ResourceManager.GetString("strExit", resourceCulture);
            }
        }
        internal static string strLinkDrives1 {
            get {
                return ResourceManager.GetString("strLinkDrives1", resourceCulture);
            }
        }
        internal static string strLinkDrives2 {
            get {
                return ResourceManager.GetString("strLinkDrives2", resourceCulture);
            }
        }
        internal static string strMessageCanNotChangePwdWhenWpsEnabled {
            get {
                return ResourceManager.GetString("strMessageCanNotChangePwdWhenWpsEnabled", resourceCulture);
            }
        }
        internal static string strMessageCanNotChangePwdWhilePbtPending {
            get {
                return ResourceManager.GetString("strMessageCanNotChangePwdWhilePbtPending", resourceCulture);
            }
        }
        internal static string strMessageCreateNewDrivePwd {
            get {
                return ResourceManager.GetString("strMessageCreateNewDrivePwd", resourceCulture);
            }
        }
        internal static string strMessageDeselectStandbySleep {
            get {
                return ResourceManager.GetString("strMessageDeselectStandbySleep", resourceCulture);
            }
        }
        internal static string strMessageDriveErase {
            get {
                return ResourceManager.GetString("strMessageDriveErase", resourceCulture);
            }
        }
        internal static string strMessageDrivePassword {
            get {
                return ResourceManager.GetString("strMessageDrivePassword", resourceCulture);
            }
        }
        internal static string strMessageHibernationRequired {
            get {
                return ResourceManager.GetString("strMessageHibernationRequired", resourceCulture);
            }
        }
        internal static string strMessageHibernationRequired2 {
            get {
                return ResourceManager.GetString("strMessageHibernationRequired2", resourceCulture);
            }
        }
        internal static string strMessageHibernationSelected {
            get {
                return ResourceManager.GetString("strMessageHibernationSelected", resourceCulture);
            }
        }
        internal static string strMessageMissingPartnerDrive {
            get {
                return ResourceManager.GetString("strMessageMissingPartnerDrive", resourceCulture);
            }
        }
        internal static string strMessageSelectStandbySleep {
            get {
                return ResourceManager.GetString("strMessageSelectStandbySleep", resourceCulture);
            }
        }
        internal static string strMessageStandbySleepAllowed {
            get {
                return ResourceManager.GetString("strMessageStandbySleepAllowed", resourceCulture);
            }
        }
        internal static string strMessageStandbySleepNotAllowed {
            get {
                return ResourceManager.GetString("strMessageStandbySleepNotAllowed", resourceCulture);
            }
        }
        internal static string strNo {
            get {
                return ResourceManager.GetString("strNo", resourceCulture);
            }
        }
        internal static string strNotAvailable {
            get {
                return ResourceManager.GetString("strNotAvailable", resourceCulture);
            }
        }
        internal static string strNoWCRError {
            get {
                return ResourceManager.GetString("strNoWCRError", resourceCulture);
            }
        }
        internal static string strPleaseWait {
            get {
                return ResourceManager.GetString("strPleaseWait", resourceCulture);
            }
        }
        internal static string strPrebootUpdateSuccessful {
            get {
                return ResourceManager.GetString("strPrebootUpdateSuccessful", resourceCulture);
            }
        }
        internal static string strProvideDrivePassword {
            get {
                return ResourceManager.GetString("strProvideDrivePassword", resourceCulture);
            }
        }
        internal static string strRestartReq {
            get {
                return ResourceManager.GetString("strRestartReq", resourceCulture);
            }
        }
        internal static string strSSOEnabled {
            get {
                return ResourceManager.GetString("strSSOEnabled", resourceCulture);
            }
        }
        internal static string strSSOEnabled1 {
            get {
                return ResourceManager.GetString("strSSOEnabled1", resourceCulture);
            }
        }
        internal static string strSSOEnabled2 {
            get {
                return ResourceManager.GetString("strSSOEnabled2", resourceCulture);
            }
        }
        internal static string strSSOPrivilege {
            get {
                return ResourceManager.GetString("strSSOPrivilege", resourceCulture);
            }
        }
        internal static string strStatusDisabled {
            get {
                return ResourceManager.GetString("strStatusDisabled", resourceCulture);
            }
        }
        internal static string strStatusDone {
            get {
                return ResourceManager.GetString("strStatusDone", resourceCulture);
            }
        }
        internal static string strStatusDriveIsInit {
            get {
                return ResourceManager.GetString("strStatusDriveIsInit", resourceCulture);
            }
        }
        internal static string strStatusDriveIsNotInit {
            get {
                return ResourceManager.GetString("strStatusDriveIsNotInit", resourceCulture);
            }
        }
        internal static string strStatusEnabled {
            get {
                return ResourceManager.GetString("strStatusEnabled", resourceCulture);
            }
        }
        internal static string strStatusEstablished {
            get {
                return ResourceManager.GetString("strStatusEstablished", resourceCulture);
            }
        }
        internal static string strStatusFinish {
            get {
                return ResourceManager.GetString("strStatusFinish", resourceCulture);
            }
        }
        internal static string strStatusInited {
            get {
                return ResourceManager.GetString("strStatusInited", resourceCulture);
            }
        }
        internal static string strStatusInitFailed {
            get {
                return ResourceManager.GetString("strStatusInitFailed", resourceCulture);
            }
        }
        internal static string strStatusNotEstablished {
            get {
                return ResourceManager.GetString("strStatusNotEstablished", resourceCulture);
            }
        }
        internal static string strStatusNotInited {
            get {
                return ResourceManager.GetString("strStatusNotInited", resourceCulture);
            }
        }
        internal static string strStatusNotProtected {
            get {
                return ResourceManager.GetString("strStatusNotProtected", resourceCulture);
            }
        }
        internal static string strStatusProtected {
            get {
                return ResourceManager.GetString("strStatusProtected", resourceCulture);
            }
        }
        internal static string strSuccessBackupComplete {
            get {
                return ResourceManager.GetString("strSuccessBackupComplete", resourceCulture);
            }
        }
        internal static string strSuccessDriveAdminChanged {
            get {
                return ResourceManager.GetString("strSuccessDriveAdminChanged", resourceCulture);
            }
        }
        internal static string strSuccessOwnPwdChanged {
            get {
                return ResourceManager.GetString("strSuccessOwnPwdChanged", resourceCulture);
            }
        }
        internal static string strSuccessUserPwdChanged {
            get {
                return ResourceManager.GetString("strSuccessUserPwdChanged", resourceCulture);
            }
        }
        internal static string strSuccessUserRemoved {
            get {
                return ResourceManager.GetString("strSuccessUserRemoved", resourceCulture);
            }
        }
        internal static string strUrlAtaError {
            get {
                return ResourceManager.GetString("strUrlAtaError", resourceCulture);
            }
        }
        internal static string strUrlCspError {
            get {
                return ResourceManager.GetString("strUrlCspError", resourceCulture);
            }
        }
        internal static string strUrlWinLogonError {
            get {
                return ResourceManager.GetString("strUrlWinLogonError", resourceCulture);
            }
        }
        internal static string strWarningTorritixPbm {
            get {
                return ResourceManager.GetString("strWarningTorritixPbm", resourceCulture);
            }
        }
        internal static string strWarningDriveUninit {
            get {
                return ResourceManager.GetString("strWarningDriveUninit", resourceCulture);
            }
        }
        internal static string strWarningPbmDisable {
            get {
                return ResourceManager.GetString("strWarningPbmDisable", resourceCulture);
            }
        }
        internal static string strWarningRemoveUser {
            get {
                return ResourceManager.GetString("strWarningRemoveUser", resourceCulture);
            }
        }
        internal static string strWarningUninstallWithInitializedDrive {
            get {
                return ResourceManager.GetString("strWarningUninstallWithInitializedDrive", resourceCulture);
            }
        }
        internal static string strWizardTagAdmin {
            get {
                return ResourceManager.GetString("strWizardTagAdmin", resourceCulture);
            }
        }
        internal static string strWizardTagBackup {
            get {
                return ResourceManager.GetString("strWizardTagBackup", resourceCulture);
            }
        }
        internal static string strWizardTagDriveUser {
            get {
                return ResourceManager.GetString("strWizardTagDriveUser", resourceCulture);
            }
        }
        internal static string strWizardTagLink {
            get {
                return ResourceManager.GetString("strWizardTagLink", resourceCulture);
            }
        }
        internal static string strWizardTagS3 {
            get {
                return ResourceManager.GetString("strWizardTagS3", resourceCulture);
            }
        }
        internal static string strYes {
            get {
                return ResourceManager.GetString("strYes", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap tdm {
            get {
                object obj = ResourceManager.GetObject("tdm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string TitleWarning {
            get {
                return ResourceManager.GetString("TitleWarning", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap Warning {
            get {
                object obj = ResourceManager.GetObject("Warning", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

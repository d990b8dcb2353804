/*
 * A single shared OutputBoard that shows each non-empty message or error as a popup through
 * CustomErrorMessage, captioned with the application name. It also builds 32-bit result codes from
 * a severity, a facility and a DriveReturnCode. OutputReturnCode maps known result codes to error
 * text.
 */
using System;
using TdmProxy;
using TdmUserInterface;


using System.Windows.Forms;

namespace TdmUserInterface
{
    class PopupOutputBoard : OutputBoard
    {
        /// <summary>
        /// Created once when the class is first used; getInstance hands out this same object, and
        /// the private constructor keeps others from making more.
        /// </summary>
        static PopupOutputBoard instance = new PopupOutputBoard();
        public static readonly UInt32 SEVERITY_ERROR = 1;
        public static readonly UInt32 FACILITY_ITF = 4;
        public static PopupOutputBoard getInstance()
        {
            return instance;
        }
        private PopupOutputBoard() { }

        #region OutputBoard Members

        /// <summary>
        /// There is nothing to clear, because each message is shown as its own popup rather than
        /// accumulated.
        /// </summary>
        public void Clear()
        {
            // no-op
        }

        /// <summary>
        /// Null and empty text are ignored, so a caller can pass an unset string without producing
        /// a blank popup.
        /// </summary>
        public void AppendError(string text)
        {
            if (text != null && !text.Equals(""))
                CustomErrorMessage.ShowErr(text, Resource.strApplication);

        }

        /// <summary>
        /// Messages use the same error popup as AppendError, so the board does not show the two
        /// differently.
        /// </summary>
        public void AppendMessage(string text)
        {
            if (text != null && !text.Equals(""))
                CustomErrorMessage.ShowErr(text, Resource.strApplication);
        }

        #endregion
        public static uint translateErrorCode(DriveReturnCode code)
        {
            return translateErrorCode(SEVERITY_ERROR, FACILITY_ITF, code);
        }

        /// <summary>
        /// Severity goes into bit 31, facility into bits 16 and up, and the code into the low bits,
        /// all ORed together. With the defaults 1 and 4 this gives 0x80040000 | code, so a code of
        /// 5 becomes 0x80040005.
        /// </summary>
        public static uint translateErrorCode(uint sev, uint fac, DriveReturnCode code)
        {
            return (sev << 31) | (fac << 16) | (uint)code;
        }
        /// <summary>
        /// Shows the matching message and returns true. Returns false for unknown codes so the
        /// caller can show its own. Drive codes are compared after translateErrorCode, while the
        /// account and password codes are matched as raw codes with no severity or facility bits.
        /// </summary>
        public Boolean OutputReturnCode(uint retcode)
        {

            // Each check compares against a freshly built value, and the first match shows its
            // message and returns. The order matters only if two checks could produce the same
            // number.
            if (retcode == translateErrorCode(DriveReturnCode.MaximumUserReached))
            {
                AppendError(Resource.strErrorUserNotAddedMaxReached);
                return true;
            }
            if (retcode == (uint)DriveReturnCode.UserNotFound)
            {
                AppendError(Resource.strErrorNotValidWindowsUser);
                return true;
            }
            if (retcode == (uint)DriveReturnCode.PasswordRestriction)
            {
                AppendError(Resource.strErrorPwdTooSimple);
                return true;
            }
            if (retcode == (uint)DriveReturnCode.InsuffAccessRights)
            {
                AppendError(Resource.strErrorMustBeAdmin);
                return true;
            }
            if (retcode == (uint)DriveReturnCode.ERROR_WRONG_PASSWORD)
            {
                AppendError(Resource.strErrorInvalidWindowsPwd);
                return true;
            }
            if (retcode == (uint)DriveReturnCode.DomainNotFound)
            {
                AppendError(Resource.strErrorNotValidDomainUser);
                return true;
            }
            if (retcode == translateErrorCode(DriveReturnCode.DriveBlocked))
            {
                AppendError(Resource.strErrorDriveBlocked);
                return true;
            }
            if (retcode == translateErrorCode(DriveReturnCode.UserExists))
            {
                AppendError(Resource.strErrorUserAlreadyAdded);
                return true;
            }
            if (retcode == translateErrorCode(DriveReturnCode.AccountLockedOut))
            {
                AppendError(Resource.strErrorOperationUnavailable);
                return true;
            }

            // An unknown account and a wrong password both show the same invalid-password message,
            // so the user cannot tell which one was wrong.
            if (retcode == translateErrorCode(DriveReturnCode.FDE_ACCOUNT_NOT_FOUND) || retcode == translateErrorCode(DriveReturnCode.FDE_INVALID_PASSWORD))
            {
                AppendError(Resource.strErrorInvalidPwd);
                return true;
            }

            if (retcode == translateErrorCode(DriveReturnCode.E_FDE_NO_SUCH_USER))
            {
                AppendError(Resource.strErrorNotValidDriveUser);
                return true;
            }
            if (retcode == translateErrorCode(DriveReturnCode.FDE_ATA_SECURITY_ON))
            {
                AppendError(Resource.strErrorAtaSecurityOn);
                return true;
            }

            if (retcode == translateErrorCode(DriveReturnCode.FDE_PWD_COMPLEXITY))
            {
                AppendError(Resource.strErrorPwdPolicyUnsatisfied);
                return true;
            }

            if (retcode == (uint)DriveReturnCode.ERROR_ILL_FORMED_PASSWORD)
            {
                AppendError(Resource.strErrorBadDrivePassword);
                return true;
            }
            // These last three messages are fixed English strings passed straight to AppendError
            // rather than taken from Resource.
            if (retcode == translateErrorCode(DriveReturnCode.E_FDE_INVALID_DRIVE_STATE))
            {
                AppendError("Invalid Drive state detected.");
                return true;
            }
            if (retcode == translateErrorCode(DriveReturnCode.E_FDE_PLATFORM_LOCKED))
            {
                AppendError("Platform Locked. Wait for the Platform Operation to finish.");
                return true;
            }

            if (retcode == translateErrorCode(DriveReturnCode.E_FDE_PLATFORM_REBOOT_REQRD))
            {
                AppendError("Platform state changed.Platform has to Re-boot for proper functioning.");
                return true;
            }
            // No match: nothing is shown, and the caller decides what to display, such as a
            // generic failure message.
            return false;
        }

    }
}

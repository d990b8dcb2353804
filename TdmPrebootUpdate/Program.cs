/*
 * Picks the first cached drive, asks it whether a preboot update is pending, and runs the tray
 * notifier's message loop only for a wave preboot. A pending real preboot instead shows the
 * returned code through NiceOutputForm, and Main then ends without a message loop. Remoting errors
 * and other exceptions are caught and shown as error messages instead of escaping Main.
 */
using System;
using System.Windows.Forms;

namespace TdmPrebootUpdate
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            #region --- Using ICE-3947 TDM2.13 version ---
            try 
            {
                TdmProxy.TDrive contextDrive = getDrive();
                if (contextDrive != null && PrebootUpdateRequired(contextDrive)) 
                {
                    // only display wave if a pbu is required
                    Application.Run(new WavePrebootNotifier(contextDrive));
                }
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                TdmUserInterface.CustomErrorMessage.ShowErr(re.Message, "RemotingException");
            }
            catch (Exception e)
            {
                TdmUserInterface.CustomErrorMessage.ShowErr(e.Message, "Exception");
            }
            #endregion
        }

        private static TdmProxy.TDrive getDrive()
        {
            TdmUserInterface.TDriveCache contextDrive = null;
            TdmUserInterface.TDriveCache[] tds = TdmUserInterface.TDriveCache.GetCacheDrives();
            // Only the first cached drive is used. With none, getDrive returns null and Main does
            // nothing.
            if (tds.Length > 0)
                contextDrive = tds[0];
            return contextDrive != null ? contextDrive.RealDrive : null;
        }

        private static bool PrebootUpdateRequired(TdmProxy.TDrive drive)
        {
            uint returnCode = 0;
            // PrebootPending fills returnCode through ref. It is shown only for the realPreboot
            // state.
            TdmProxy.PrebootState state = drive.PrebootPending(ref returnCode);

            bool wavePrebootDialog = false;
            if (state == TdmProxy.PrebootState.wavePreboot)
            {
                wavePrebootDialog = true;
            }
            else
                if (state == TdmProxy.PrebootState.realPreboot)
                {
                    TdmUserInterface.NiceOutputForm niceOutPut = new TdmUserInterface.NiceOutputForm();
                    niceOutPut.OutputReturnCode(returnCode);
                }

            // Any state other than wavePreboot, including realPreboot, returns false, so no tray
            // icon appears.
            return wavePrebootDialog;
        }

    }
}

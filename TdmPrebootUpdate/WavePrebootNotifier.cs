using System;
using System.Windows.Forms;

namespace TdmPrebootUpdate
{
    /// <summary>
    /// Keeps the message loop alive only while the tray icon is in use. Every path ends in
    /// ExitThread, which ends Application.Run in Main.
    /// </summary>
    internal class WavePrebootNotifier : ApplicationContext
    {
        // 5 seconds
        private const int BALLOON_SHOW_DURATION = 5000;

        #region Class Members
             private TdmProxy.TDrive contextDrive; 
             private bool auth_dlg_visible;
             private System.Windows.Forms.Timer timer;
             private NotifyIcon notifier;
             private ContextMenuStrip menu;
             private ToolStripMenuItem exitSelection;
        #endregion

        public WavePrebootNotifier(TdmProxy.TDrive drive)
        {
            #region --- Using ICE-3947 TDM2.13 version ---
            // Set before the timer starts so that the first tick can hide the icon when the dialog
            // was never opened.
            auth_dlg_visible = false;

            contextDrive = drive;
            notifier = new NotifyIcon();
            notifier.Icon = TdmPrebootUpdate.Properties.Resources.App;
            notifier.MouseClick += new MouseEventHandler(notifier_MouseClick);
            notifier.Visible = true;
            notifier.ShowBalloonTip(BALLOON_SHOW_DURATION, TdmUserInterface.HelperClass.GetStringProperty("strBalloonCaption", TdmPrebootUpdate.Properties.Resources.Culture),
                    TdmUserInterface.HelperClass.GetStringProperty("strBalloonMessage", TdmPrebootUpdate.Properties.Resources.Culture), ToolTipIcon.None);

            menu = new ContextMenuStrip();
            notifier.ContextMenuStrip = menu;
            exitSelection = new ToolStripMenuItem(TdmUserInterface.HelperClass.GetStringProperty("strExit", TdmPrebootUpdate.Properties.Resources.Culture), null, new System.EventHandler(exitSelection_Click));
            menu.Items.Add( exitSelection );

                // Create a timer to automatically remove after some secs that balloon tip
                timer = new System.Windows.Forms.Timer();
                // Twice the balloon duration, so the icon stays a while after the balloon fades
                // before it is removed.
                timer.Interval = 10000; // after this interval of time the icon disappears
                timer.Tick += new EventHandler( timer_TickEvent );
                timer.Start();
            #endregion
        }
        private void exitSelection_Click( object sender, EventArgs e )
        {
            // The timer is stopped first so that a later tick cannot call ExitThread again.
            timer.Stop( );
            notifier.Visible = false;
            ExitThread( );
        }
        private void notifier_MouseClick( object sender, MouseEventArgs e )
        {
            #region --- ICE-3947  & TDM2.13 version ---
            if ( e.Button == MouseButtons.Left )
            {
                // a remotely managed drive is not updated here
                if ( contextDrive.RemotelyManaged )
                    return;

                // issue dialog if not currently visible
                if ( !auth_dlg_visible )
                {
                    // Set before the modal dialog opens, so further clicks and a timer tick during
                    // ShowDialog neither open a second dialog nor end the loop under it.
                    auth_dlg_visible = true;
                    // The icon is hidden while the dialog is open. The loop ends after the dialog
                    // whatever the outcome, so the icon is never shown again.
                    notifier.Visible = false;

                    TdmUserInterface.PrebootUpdateDriveAuthentication dlgpbd = new TdmUserInterface.PrebootUpdateDriveAuthentication( contextDrive );

                    // to display a modal form, the form HAS to be TopLevel, the rest is irrelevant:
                    dlgpbd.TopLevel = true;
                    dlgpbd.HelpButton = false;
                    dlgpbd.StartPosition = FormStartPosition.CenterScreen;

                    if ( dlgpbd.ShowDialog( ) == DialogResult.OK )
                    {
                        // Only an OK result applies the update. A cancelled dialog skips straight
                        // to Dispose and exit.
                        uint ret = contextDrive.UpdateMBR( dlgpbd.User, dlgpbd.Password, "" );

                        if ( ret == 0 )
                        {
                            TdmUserInterface.CustomErrorMessage.ShowErr( TdmUserInterface.HelperClass.GetStringProperty("strPrebootUpdateSuccessful", TdmPrebootUpdate.Properties.Resources.Culture),
                                TdmUserInterface.HelperClass.GetStringProperty("strApplication", TdmPrebootUpdate.Properties.Resources.Culture));
                            // The reminder is cleared only on a return code of zero. Failures keep
                            // it so the prompt can appear again.
                            TdmProxy.TDrive.SetPrebootUpdateReminder( false );
                        }
                        else
                        {
                            TdmUserInterface.NiceOutputForm niceOutPut = new TdmUserInterface.NiceOutputForm();
                            niceOutPut.OutputReturnCode( ret );
                        }
                    }
                    dlgpbd.Dispose( );
                    // Ends the application after a single attempt, whether it succeeded, failed or
                    // was cancelled.
                    ExitThread( );
                }
            }
            #endregion
        }


        private void timer_TickEvent(Object sender, EventArgs e)
        {
            #region --- ICE-3947 TDM2.13 version ---
            // the code inside this method is only executed when the timer interval
            // has elapsed (after 10 seconds) just in case the user does
            // not select within 10 seconds, it stops showing

            // the timer is only needed once
            timer.Stop();
            if (!auth_dlg_visible)
            {
                // no user interaction in the last 10 seconds, so hide symbol
                notifier.Visible = false;
                ExitThread(); // hides the wave symbol and ends the message loop
            }
            #endregion
        }
    }
}

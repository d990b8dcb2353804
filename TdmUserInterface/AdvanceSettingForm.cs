/*
 * Shows one drive's advanced settings: initialization, backup, erase and preboot update, the
 * policy check boxes, a tab for the drive and each partner, and the list of drive users and
 * admins. Drive calls use an account and password that getAuthorizedUser collects once through
 * DriveAuthentication and reuses until a call returns the invalid-password code. When that code
 * comes back, the cache is cleared and the user is asked again. When the form becomes visible with
 * credentials cached, RefreshDisplay rebuilds the drive tabs, then the setting controls, then the
 * user list. The user list is loaded at once, then a background thread fills account details and
 * redraws, with thisLock guarding the shared account arrays. Several handlers set DialogResult to
 * OK to end the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Globalization;

using PolicyType = TdmUtilC.StaticTool.PolicyType;

namespace TdmUserInterface
{
    public class AdvanceSettingForm : NiceOutputForm
    {
        private System.ComponentModel.IContainer components;
        protected GroupBox trustedDriveManagementGroupBox;
        protected Label driveSecurityLabel;
        protected Button buttonDriveInit;
        protected Button buttonErase;
        protected Label driveContentLabel;
        protected Label driveAdministratorLabel;
        protected Button buttonBackup;
        protected Label securityDataLabel;
        protected Label driveLockingLabel;
        protected GroupBox driveUsersGroupBox;
        protected Button addUserButton;
        protected Button removeUserButton;
        protected Button resetPasswordButton;
        protected Button doneButton;
        protected Label cacheBootUserLabel;
        protected Label singleSignonLabel;
        protected TableLayoutPanel trustedDriveManagementTableLayoutPanel;
        protected TableLayoutPanel trustedDriveTableLayoutPanel;
        protected ListView driveUsersListView;
        protected ColumnHeader columnHeader1;
        protected ColumnHeader columnHeader2;
        protected ColumnHeader columnHeader3;
        protected ColumnHeader columnHeader4;
        protected TableLayoutPanel userButtonsTableLayoutPanel;
        protected CheckBox cacheUserCheckBox;
        protected CheckBox windowsSynchCheckBox;
        protected CheckBox ssoCheckBox;
        protected CheckBox enableLockingCheckBox;
        protected TableLayoutPanel tableLayoutPanel1;
        protected Button button1;
        protected Button button2;
        protected Button button3;
        private TabControl tabControl1;
        private TabPage tabPage2;
        private DriveInfo driveInfo1;

        /// <summary>
        /// Drive whose settings are shown. RealDrive is the handle that every drive call goes
        /// through, and its partner lists feed the extra tabs. Only the one-argument constructor
        /// sets it.
        /// </summary>
        protected TDriveCache contextDrive;
        /// <summary>
        /// Account cached by getAuthorizedUser and passed with authorizedPass to every drive call.
        /// Both stay null until the first successful authentication. They are set to null again
        /// when a forced re-login starts, and they are replaced after a successful admin account
        /// change.
        /// </summary>
        protected TdmProxy.UserAccount authorizedUser;
        protected string authorizedPass;
        /// <summary>
        /// Stays UNKNOWN_STATE unless the constructor reads it from a locally managed drive.
        /// UPDATE_PENDING disables most controls and the user list until
        /// buttonUpdatePreboot_Click_1 succeeds and sets NO_UPDATE.
        /// </summary>
        protected TdmProxy.PrebootState preboot_state;

        //
        // lock for not blocking thread graphic thread by the thread UpdateUsersThread 
        //
        //
        protected object thisLock;
        /// <summary>
        /// Filled on the UI thread by RefreshUserManagementDisplay and replaced under thisLock by
        /// FillUserInfo on a worker thread. isAdmin looks up the selected account in admins.
        /// </summary>
        protected TdmProxy.UserAccount[] users;
        /// <summary>
        /// Copies taken in RefreshUserManagementDisplay. For non-Latin cultures, UpdateUsers
        /// reloads these from the drive and displays them, taking the Fullname values from users
        /// and admins.
        /// </summary>
        protected TdmProxy.UserAccount[] usersFromDrive;
        protected TdmProxy.UserAccount[] admins;
        protected TdmProxy.UserAccount[] adminsFromDrive;
        /// <summary>
        /// The most recent thread started by FillUserInfo. Its only work is to run UpdateUsers,
        /// which hands the redraw to the UI thread.
        /// </summary>
        protected Thread updateUserInfoThread;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the controls, applies position, size and text from the form's resources, and
        /// wires the handlers. In the management table each label sits in column 0 and its button
        /// or check box in column 2 or 3 of the same row. The check boxes are wired to MouseClick
        /// rather than CheckedChanged. Because of this, the code elsewhere that sets Checked from
        /// the drive's policy does not re-enter the policy handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvanceSettingForm));
            this.doneButton = new System.Windows.Forms.Button();
            this.trustedDriveManagementGroupBox = new System.Windows.Forms.GroupBox();
            this.trustedDriveManagementTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.driveSecurityLabel = new System.Windows.Forms.Label();
            this.securityDataLabel = new System.Windows.Forms.Label();
            this.driveContentLabel = new System.Windows.Forms.Label();
            this.buttonDriveInit = new System.Windows.Forms.Button();
            this.buttonBackup = new System.Windows.Forms.Button();
            this.buttonErase = new System.Windows.Forms.Button();
            this.driveLockingLabel = new System.Windows.Forms.Label();
            this.enableLockingCheckBox = new System.Windows.Forms.CheckBox();
            this.cacheBootUserLabel = new System.Windows.Forms.Label();
            this.cacheUserCheckBox = new System.Windows.Forms.CheckBox();
            this.ssoCheckBox = new System.Windows.Forms.CheckBox();
            this.windowsSynchCheckBox = new System.Windows.Forms.CheckBox();
            this.singleSignonLabel = new System.Windows.Forms.Label();
            this.driveAdministratorLabel = new System.Windows.Forms.Label();
            this.PrebootUpdateLabel = new System.Windows.Forms.Label();
            this.buttonUpdatePreboot = new System.Windows.Forms.Button();
            this.removeUserButton = new System.Windows.Forms.Button();
            this.resetPasswordButton = new System.Windows.Forms.Button();
            this.driveUsersGroupBox = new System.Windows.Forms.GroupBox();
            this.userButtonsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.addUserButton = new System.Windows.Forms.Button();
            this.driveUsersListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.trustedDriveTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.driveInfo1 = new TdmUserInterface.DriveInfo();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.trustedDriveManagementGroupBox.SuspendLayout();
            this.trustedDriveManagementTableLayoutPanel.SuspendLayout();
            this.driveUsersGroupBox.SuspendLayout();
            this.userButtonsTableLayoutPanel.SuspendLayout();
            this.trustedDriveTableLayoutPanel.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // doneButton
            // 
            resources.ApplyResources(this.doneButton, "doneButton");
            this.doneButton.Name = "doneButton";
            this.doneButton.UseVisualStyleBackColor = true;
            this.doneButton.Click += new System.EventHandler(this.doneButton_Click);
            // 
            // trustedDriveManagementGroupBox
            // 
            this.trustedDriveManagementGroupBox.Controls.Add(this.trustedDriveManagementTableLayoutPanel);
            resources.ApplyResources(this.trustedDriveManagementGroupBox, "trustedDriveManagementGroupBox");
            this.trustedDriveManagementGroupBox.Name = "trustedDriveManagementGroupBox";
            this.trustedDriveManagementGroupBox.TabStop = false;
            // 
            // trustedDriveManagementTableLayoutPanel
            // 
            resources.ApplyResources(this.trustedDriveManagementTableLayoutPanel, "trustedDriveManagementTableLayoutPanel");
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.driveSecurityLabel, 0, 0);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.securityDataLabel, 0, 1);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.driveContentLabel, 0, 2);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.buttonDriveInit, 2, 0);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.buttonBackup, 2, 1);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.buttonErase, 2, 2);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.driveLockingLabel, 0, 5);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.enableLockingCheckBox, 3, 5);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.cacheBootUserLabel, 0, 9);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.cacheUserCheckBox, 3, 9);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.ssoCheckBox, 3, 8);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.windowsSynchCheckBox, 3, 7);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.singleSignonLabel, 0, 8);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.driveAdministratorLabel, 0, 7);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.PrebootUpdateLabel, 0, 3);
            this.trustedDriveManagementTableLayoutPanel.Controls.Add(this.buttonUpdatePreboot, 2, 3);
            this.trustedDriveManagementTableLayoutPanel.Name = "trustedDriveManagementTableLayoutPanel";
            // 
            // driveSecurityLabel
            // 
            resources.ApplyResources(this.driveSecurityLabel, "driveSecurityLabel");
            this.driveSecurityLabel.Name = "driveSecurityLabel";
            // 
            // securityDataLabel
            // 
            resources.ApplyResources(this.securityDataLabel, "securityDataLabel");
            this.securityDataLabel.Name = "securityDataLabel";
            // 
            // driveContentLabel
            // 
            resources.ApplyResources(this.driveContentLabel, "driveContentLabel");
            this.driveContentLabel.Name = "driveContentLabel";
            // 
            // buttonDriveInit
            // 
            resources.ApplyResources(this.buttonDriveInit, "buttonDriveInit");
            this.buttonDriveInit.BackColor = System.Drawing.Color.Transparent;
            this.trustedDriveManagementTableLayoutPanel.SetColumnSpan(this.buttonDriveInit, 2);
            this.buttonDriveInit.Name = "buttonDriveInit";
            this.buttonDriveInit.UseVisualStyleBackColor = false;
            this.buttonDriveInit.Click += new System.EventHandler(this.driveSecurityButton_Click);
            // 
            // buttonBackup
            // 
            resources.ApplyResources(this.buttonBackup, "buttonBackup");
            this.trustedDriveManagementTableLayoutPanel.SetColumnSpan(this.buttonBackup, 2);
            this.buttonBackup.Name = "buttonBackup";
            this.buttonBackup.UseVisualStyleBackColor = true;
            this.buttonBackup.Click += new System.EventHandler(this.buttonBackup_Click);
            // 
            // buttonErase
            // 
            resources.ApplyResources(this.buttonErase, "buttonErase");
            this.trustedDriveManagementTableLayoutPanel.SetColumnSpan(this.buttonErase, 2);
            this.buttonErase.Name = "buttonErase";
            this.buttonErase.UseVisualStyleBackColor = true;
            this.buttonErase.Click += new System.EventHandler(this.driveContentButton_Click);
            // 
            // driveLockingLabel
            // 
            resources.ApplyResources(this.driveLockingLabel, "driveLockingLabel");
            this.driveLockingLabel.Name = "driveLockingLabel";
            // 
            // enableLockingCheckBox
            // 
            resources.ApplyResources(this.enableLockingCheckBox, "enableLockingCheckBox");
            this.enableLockingCheckBox.Name = "enableLockingCheckBox";
            this.enableLockingCheckBox.UseVisualStyleBackColor = true;
            this.enableLockingCheckBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.enableLockingCheckBox_MouseClick);

            // 
            // cacheBootUserLabel
            // 
            resources.ApplyResources(this.cacheBootUserLabel, "cacheBootUserLabel");
            this.cacheBootUserLabel.Name = "cacheBootUserLabel";
            // 
            // cacheUserCheckBox
            // 
            resources.ApplyResources(this.cacheUserCheckBox, "cacheUserCheckBox");
            this.cacheUserCheckBox.Name = "cacheUserCheckBox";
            this.cacheUserCheckBox.UseVisualStyleBackColor = true;
            this.cacheUserCheckBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cacheUserCheckBox_MouseClick);
            // 
            // ssoCheckBox
            // 
            resources.ApplyResources(this.ssoCheckBox, "ssoCheckBox");
            this.ssoCheckBox.Name = "ssoCheckBox";
            this.ssoCheckBox.UseVisualStyleBackColor = true;
            this.ssoCheckBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ssoCheckBox_MouseClick);
            // 
            // windowsSynchCheckBox
            // 
            resources.ApplyResources(this.windowsSynchCheckBox, "windowsSynchCheckBox");
            this.windowsSynchCheckBox.Name = "windowsSynchCheckBox";
            this.windowsSynchCheckBox.UseVisualStyleBackColor = true;
            this.windowsSynchCheckBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.windowsSynchCheckBox_MouseClick);
            // 
            // singleSignonLabel
            // 
            resources.ApplyResources(this.singleSignonLabel, "singleSignonLabel");
            this.singleSignonLabel.Name = "singleSignonLabel";
            // 
            // driveAdministratorLabel
            // 
            resources.ApplyResources(this.driveAdministratorLabel, "driveAdministratorLabel");
            this.driveAdministratorLabel.Name = "driveAdministratorLabel";
            // 
            // PrebootUpdateLabel
            // 
            resources.ApplyResources(this.PrebootUpdateLabel, "PrebootUpdateLabel");
            this.PrebootUpdateLabel.ForeColor = System.Drawing.Color.Red;
            this.PrebootUpdateLabel.Name = "PrebootUpdateLabel";
            // 
            // buttonUpdatePreboot
            // 
            resources.ApplyResources(this.buttonUpdatePreboot, "buttonUpdatePreboot");
            this.trustedDriveManagementTableLayoutPanel.SetColumnSpan(this.buttonUpdatePreboot, 2);
            this.buttonUpdatePreboot.Name = "buttonUpdatePreboot";
            this.buttonUpdatePreboot.UseVisualStyleBackColor = true;
            this.buttonUpdatePreboot.Click += new System.EventHandler(this.buttonUpdatePreboot_Click_1);
            // 
            // removeUserButton
            // 
            resources.ApplyResources(this.removeUserButton, "removeUserButton");
            this.removeUserButton.Name = "removeUserButton";
            this.removeUserButton.UseVisualStyleBackColor = true;
            this.removeUserButton.Click += new System.EventHandler(this.removeUserButton_Click);
            // 
            // resetPasswordButton
            // 
            resources.ApplyResources(this.resetPasswordButton, "resetPasswordButton");
            this.resetPasswordButton.Name = "resetPasswordButton";
            this.resetPasswordButton.UseVisualStyleBackColor = true;
            this.resetPasswordButton.Click += new System.EventHandler(this.resetPasswordButton_Click);
            // 
            // driveUsersGroupBox
            // 
            this.driveUsersGroupBox.Controls.Add(this.userButtonsTableLayoutPanel);
            this.driveUsersGroupBox.Controls.Add(this.driveUsersListView);
            resources.ApplyResources(this.driveUsersGroupBox, "driveUsersGroupBox");
            this.driveUsersGroupBox.Name = "driveUsersGroupBox";
            this.driveUsersGroupBox.TabStop = false;
            // 
            // userButtonsTableLayoutPanel
            // 
            resources.ApplyResources(this.userButtonsTableLayoutPanel, "userButtonsTableLayoutPanel");
            this.userButtonsTableLayoutPanel.Controls.Add(this.removeUserButton, 4, 0);
            this.userButtonsTableLayoutPanel.Controls.Add(this.resetPasswordButton, 2, 0);
            this.userButtonsTableLayoutPanel.Controls.Add(this.addUserButton, 0, 0);
            this.userButtonsTableLayoutPanel.Name = "userButtonsTableLayoutPanel";
            // 
            // addUserButton
            // 
            resources.ApplyResources(this.addUserButton, "addUserButton");
            this.addUserButton.Name = "addUserButton";
            this.addUserButton.UseVisualStyleBackColor = true;
            this.addUserButton.Click += new System.EventHandler(this.addUserButton_Click);
            // 
            // driveUsersListView
            // 
            this.driveUsersListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.driveUsersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            resources.ApplyResources(this.driveUsersListView, "driveUsersListView");
            this.driveUsersListView.MultiSelect = false;
            this.driveUsersListView.Name = "driveUsersListView";
            this.driveUsersListView.ShowGroups = false;
            this.driveUsersListView.UseCompatibleStateImageBehavior = false;
            this.driveUsersListView.View = System.Windows.Forms.View.Details;
            this.driveUsersListView.SelectedIndexChanged += new System.EventHandler(this.driveUsersListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // trustedDriveTableLayoutPanel
            // 
            resources.ApplyResources(this.trustedDriveTableLayoutPanel, "trustedDriveTableLayoutPanel");
            this.trustedDriveTableLayoutPanel.Controls.Add(this.trustedDriveManagementGroupBox, 0, 0);
            this.trustedDriveTableLayoutPanel.Controls.Add(this.tabControl1, 2, 0);
            this.trustedDriveTableLayoutPanel.Name = "trustedDriveTableLayoutPanel";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.White;
            this.tabPage2.Controls.Add(this.driveInfo1);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            // 
            // driveInfo1
            // 
            resources.ApplyResources(this.driveInfo1, "driveInfo1");
            this.driveInfo1.Name = "driveInfo1";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Controls.Add(this.button1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.button2, 1, 0);
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            // 
            // AdvanceSettingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.trustedDriveTableLayoutPanel);
            this.Controls.Add(this.doneButton);
            this.Controls.Add(this.driveUsersGroupBox);
            this.DoubleBuffered = true;
            this.Name = "AdvanceSettingForm";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.AdvanceSettingForm_HelpButtonClicked);
            this.VisibleChanged += new System.EventHandler(this.AdvanceSettingForm_VisibleChanged);
            this.Load += new System.EventHandler(this.AdvanceSettingForm_Load);
            this.trustedDriveManagementGroupBox.ResumeLayout(false);
            this.trustedDriveManagementTableLayoutPanel.ResumeLayout(false);
            this.trustedDriveManagementTableLayoutPanel.PerformLayout();
            this.driveUsersGroupBox.ResumeLayout(false);
            this.userButtonsTableLayoutPanel.ResumeLayout(false);
            this.trustedDriveTableLayoutPanel.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Shown, together with buttonUpdatePreboot, only when the constructor finds a pending
        /// preboot update on a locally managed drive.
        /// </summary>
        protected Label PrebootUpdateLabel;
        protected Button buttonUpdatePreboot;
        /// <summary>
        /// Compares a drive return code with the value that PopupOutputBoard.translateErrorCode
        /// gives for FDE_INVALID_PASSWORD. Every handler uses this test to tell a bad cached
        /// password apart from other failures.
        /// </summary>
        protected bool IsInvalidDrivePassword(uint code)
        {
            return code == PopupOutputBoard.translateErrorCode(TdmProxy.DriveReturnCode.FDE_INVALID_PASSWORD);
        }

        /// <summary>
        /// Clears the cached credentials through getAuthorizedUser(true) and shows the login again.
        /// If that login is cancelled or yields no user, the dialog ends with OK. If it succeeds,
        /// the new credentials are cached, but the action that failed is not repeated.
        /// </summary>
        protected void HandleInvalidDrivePassword()
        {
            // obtained unintialized user, will show err here (so far, refresh button handles and not call this function).
            if (!getAuthorizedUser(true)) // recollect auth user
            {
                DialogResult = DialogResult.OK; // reinit all stuff
            }
        }

        /// <summary>
        /// Stores the drive and creates the lock before any refresh can run, because UpdateUsers,
        /// FillUserInfo and RefreshUserManagementDisplay all lock on it. The preboot query runs
        /// only for drives that are not remotely managed. A remote drive keeps UNKNOWN_STATE, so
        /// the preboot controls stay hidden and no pending-update lock-out applies.
        /// </summary>
        public AdvanceSettingForm(TDriveCache contextDrive)
        {
            this.contextDrive = contextDrive;
            this.thisLock = new object(); // set the semaphore
            InitializeComponent();

            preboot_state = TdmProxy.PrebootState.UNKNOWN_STATE;
            // if drive is locked, preboot update is the last thing.  If not, we don't care because it's still open.
            buttonUpdatePreboot.Visible = false;
            PrebootUpdateLabel.Visible = false;
            if (!contextDrive.RemotelyManaged)
            {
                uint rc = 0;
                // PrebootPending reports failure through rc. The returned state only counts when
                // rc is 0, so a failed query leaves the preboot controls hidden.
                preboot_state = contextDrive.RealDrive.PrebootPending(ref rc);
                if (rc == 0 && preboot_state == TdmProxy.PrebootState.UPDATE_PENDING)
                {
                    buttonUpdatePreboot.Visible = true;
                    PrebootUpdateLabel.Visible = true;
                }
            }
        }
        /// <summary>
        /// Does not call InitializeComponent and leaves thisLock and contextDrive null. The refresh
        /// and drive methods therefore need an instance built with the other constructor.
        /// </summary>
        public AdvanceSettingForm()
        {
            this.thisLock = null;
        }

        #endregion

        /// <summary>
        /// Refreshes each time the form becomes visible, but only while credentials are cached. For
        /// an uninitialized drive, Load skips authentication, authorizedUser stays null, and
        /// nothing is loaded here.
        /// </summary>
        protected virtual void AdvanceSettingForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
            {
                return;
            }
            if (authorizedUser == null)
            {
                return;
            }

          
            RefreshDisplay();
        }

        /// <summary>
        /// Erase goes through four gates in order: missing partners unlinked, credentials obtained,
        /// and two separate confirmation dialogs. Any refusal returns before the drive is touched.
        /// </summary>
        protected virtual void driveContentButton_Click(Object sender, EventArgs e)
        {
            if (!checkPartnerDrives()) {
                return;
            }
            if (!getAuthorizedUser(false))
            {
                return;
            }

            //two warning dialog
            EraseWarning1 eraseW1 = new EraseWarning1();
            if (eraseW1.ShowDialog() != DialogResult.OK)
                return;
            // DoEvents handles pending window messages left by the closed dialog, and the
            // half-second pause comes before the second warning opens.
            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            EraseWarning2 eraseW2 = new EraseWarning2();
            if (eraseW2.ShowDialog() != DialogResult.OK)
                return;

            Application.DoEvents();
            System.Threading.Thread.Sleep(500);


            // The wait message is shown and given a chance to paint with DoEvents. After a
            // three-second pause, the UI thread blocks in Erase. DoneWait removes the message
            // whatever rc is.
            CustomErrorMessage.ShowWait(Resource.strMessageDriveErase);
            Application.DoEvents();
            System.Threading.Thread.Sleep(3000);

            uint rc = contextDrive.RealDrive.Erase(authorizedUser, authorizedPass);
            CustomErrorMessage.DoneWait();
            // Only the invalid-password code gets handling here. That path asks for a new login
            // and may end the dialog.
            if (IsInvalidDrivePassword(rc))
                HandleInvalidDrivePassword();
        }

        /// <summary>
        /// Returns true at once when no partner serial is missing. Otherwise the user must confirm
        /// with OK and authenticate, and then each missing serial is unlinked in turn. The first
        /// nonzero rc stops the loop and returns false, and the serials unlinked before it stay
        /// unlinked. Example: with missing {"A","B"}, if A returns 0 and B returns 5, the result is
        /// false and A is no longer linked. When all unlinks succeed, the tabs are rebuilt so the
        /// missing partners disappear.
        /// </summary>
        private bool checkPartnerDrives() {
            // must unlink drives before de/init.
            String[] missing = contextDrive.missingPartners();
            if (0 == missing.Length) {
                return true;
            }
            DialogResult dr = CustomErrorMessage.ShowErr(Resource.strMessageMissingPartnerDrive, Resource.strApplication, MessageBoxButtons.OKCancel);
            if (dr != DialogResult.OK) {
                return false;
            }
            if (!getAuthorizedUser(false)) {
                return false;
            }
            uint rc;
            foreach (String serial in missing) {
                rc = contextDrive.RealDrive.Unlink(authorizedUser, authorizedPass, serial);
                if (0 != rc) {
                    return false;
                }
            }
            RefreshDriveInfo();
            return true;
        }

        /// <summary>
        /// The user is added inside AddUserForm with the cached credentials. On OK, the current
        /// selection is cleared and a selected item for the returned account is appended.
        /// RefreshDisplay then clears the list, reloads it from the drive and selects the first
        /// row.
        /// </summary>
        protected virtual void addUserButton_Click(object sender, EventArgs e)
        {
            if (!checkPartnerDrives()) {
                return;
            }
            if (!getAuthorizedUser(false))
            {
                return;
            }

            AddUserForm addNewUserForm = new AddUserForm(contextDrive.RealDrive,
                authorizedUser, authorizedPass);

            if (addNewUserForm.ShowDialog() == DialogResult.OK)
            {   // update after  added
                ListView.SelectedIndexCollection ic = driveUsersListView.SelectedIndices;
                if (0 < ic.Count)
                    driveUsersListView.Items[ic[0]].Selected = false;

                ListViewItem item = ListViewItemFromUserAccount(addNewUserForm.User, false);
                item.Selected = true;

                driveUsersListView.Items.Add(item);

                RefreshDisplay();
            }
        }

        /// <summary>
        /// With pwdChanged false, cached credentials are returned without asking. With pwdChanged
        /// true the cache is cleared first, so DriveAuthentication always opens. If the form
        /// returns OK with a User, that user and Password are cached and the result is true. OK
        /// with a null User sets an error and returns false. Any other dialog result returns false
        /// and leaves the cache as it was before this call.
        /// </summary>
        protected virtual bool getAuthorizedUser(bool pwdChanged) {
            if (pwdChanged) {
                authorizedUser = null; // force recheck by setting null
                authorizedPass = null;
            } else if (null != authorizedUser && null != authorizedPass) {
                return true;
            }

            DriveAuthentication driveAuthForm = new DriveAuthentication(contextDrive.RealDrive, pwdChanged);
            if (driveAuthForm.ShowDialog() == DialogResult.OK) {
                // Lets the authentication form's closing be processed, then pauses half a second
                // before the caller's drive call runs.
                Application.DoEvents();
                System.Threading.Thread.Sleep(500);
                TdmProxy.UserAccount frm_user = driveAuthForm.User;
                if (null == frm_user) {
                    SetError(Resource.strErrorInvalidPwd);
                    return false;
                }
                authorizedUser = frm_user;
                authorizedPass = driveAuthForm.Password;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Output board handed to the backup step in buttonBackup_Click for its messages.
        /// </summary>
        public override OutputBoard getBoard()
        {
            return PopupOutputBoard.getInstance();
        }

        /// <summary>
        /// Parameterless signature matching UpdateUsers, so Invoke can run it on the list's UI
        /// thread.
        /// </summary>
        private delegate void UpdateUsersDelegate();
        protected virtual void UsersThreadProcInit()
        {
            UpdateUsers();
        }

        /// <summary>
        /// Rebuilds the user list from the shared arrays. When called from a worker thread, it
        /// re-invokes itself on the list's UI thread and returns. Invoke blocks the worker until
        /// the redraw finishes. If the list's window handle no longer exists, the redraw is
        /// dropped.
        /// </summary>
        protected virtual void UpdateUsers()
        {
            if (driveUsersListView.InvokeRequired == true)
            {
                //
                // call the function by control thread, unless the dialog has closed meanwhile
                //
                UpdateUsersDelegate invoked = this.UpdateUsers;
                if (driveUsersListView.IsHandleCreated)
                    driveUsersListView.Invoke(invoked);
                return;
            }

            // remember prev selected state
            int previousUserIndex = 0;
            if (0 < driveUsersListView.SelectedIndices.Count)
                previousUserIndex = driveUsersListView.SelectedIndices[0];


            driveUsersListView.Items.Clear();

            // put in graphic thread (handling displaying)
            lock (thisLock) //
            {
                // For Latin cultures the arrays filled by FillUserInfo are shown directly. For
                // other cultures both lists are read again from the drive, each drive account
                // takes Fullname from the equal entry in users or admins, and the drive's own
                // objects are displayed.
                if (isLatin())
                {

                    if (null != users)
                    {
                        foreach (TdmProxy.UserAccount user in users)
                        {
                            ListViewItem item = ListViewItemFromUserAccount(user, false);
                            driveUsersListView.Items.Add(item);
                        }

                    }
                    if (null != admins)
                    {
                        foreach (TdmProxy.UserAccount admin in admins)
                        {
                            ListViewItem item = ListViewItemFromUserAccount(admin, true);
                            driveUsersListView.Items.Add(item);
                        }
                    }
                }
                else 
                {
                    //need to get the user fullname from the Drive
                        contextDrive.RealDrive.GetUsers(TdmProxy.AcccountType.User, out usersFromDrive);
                        contextDrive.RealDrive.GetUsers(TdmProxy.AcccountType.Admin, out adminsFromDrive);
                    
                    if (null != usersFromDrive)
                    {
                        foreach (TdmProxy.UserAccount userD in usersFromDrive)
                        {
                            foreach (TdmProxy.UserAccount userL in users)
                            {
                                //compare Sid
                                if (userD.Equals(userL))
                                {
                                    //get the fullname from LOCAL
                                    userD.Fullname = userL.Fullname;
                                    break;
                                }
                            }
                        }

                        foreach (TdmProxy.UserAccount user in usersFromDrive)
                        {
                            ListViewItem item = ListViewItemFromUserAccount(user, false);
                            driveUsersListView.Items.Add(item);
                        }
                    }
                    if (null != adminsFromDrive)
                    {
                        foreach (TdmProxy.UserAccount adminD in adminsFromDrive)
                        {
                            foreach (TdmProxy.UserAccount adminL in admins)
                            {
                                //compare Sid
                                if (adminD.Equals(adminL))
                                {
                                    //get the fullname from LOCAL
                                    adminD.Fullname = adminL.Fullname;
                                    break;
                                }
                            }
                        }

                        foreach (TdmProxy.UserAccount admin in adminsFromDrive)
                        {
                            ListViewItem item = ListViewItemFromUserAccount(admin, true);
                            driveUsersListView.Items.Add(item);
                        }
                    }

                }
            }

            // The selection is restored and the list re-enabled only when no preboot update is
            // pending. RefreshUserManagementDisplay disabled the list before this thread was
            // started.
            if (0 < driveUsersListView.Items.Count) {
                if (this.preboot_state != TdmProxy.PrebootState.UPDATE_PENDING) {
                    driveUsersListView.Items[previousUserIndex].Selected = true;
                    driveUsersListView.Enabled = true;
                } // last preboot update, leave disabled
            }

        }

        //just function for thread
        protected virtual void FillUserInfo()
        {
            // Runs on the background thread started by RefreshUserManagementDisplay. Both account
            // lists are read from the drive under the lock. fillInfo then runs on each account
            // outside the lock, so the UI thread's locked sections are not held up by the lookups.
            // Finally the arrays are published under the lock and a thread is started to redraw
            // the list.
            TdmProxy.UserAccount[] users_ = null;
            TdmProxy.UserAccount[] admins_ = null;
            lock (thisLock)
            {
                contextDrive.RealDrive.GetUsers(TdmProxy.AcccountType.User, out users_);
                contextDrive.RealDrive.GetUsers(TdmProxy.AcccountType.Admin, out admins_);
            }

            foreach (TdmProxy.UserAccount user in users_)
            {
                user.fillInfo();
            }

            foreach (TdmProxy.UserAccount admin in admins_)
            {
                admin.fillInfo();
            }

            lock (thisLock)
            {
                // Replacing users and admins here also changes what isAdmin checks on the UI
                // thread from now on.
                users = users_;
                admins = admins_;

                updateUserInfoThread = new Thread(new ThreadStart(UsersThreadProcInit));
                updateUserInfoThread.Start();
            }

        }

        /// <summary>
        /// RefreshDriveInfo runs first because it calls refresh on the drive. The settings and user
        /// displays that follow then read the refreshed drive state.
        /// </summary>
        protected virtual void RefreshDisplay()
        {
            RefreshDriveInfo();
            RefreshAdvSettingsDisplay();
            RefreshUserManagementDisplay();
        }

        /// <summary>
        /// Refreshes the drive, disposes and removes every tab, then adds tabs in this order: one
        /// for the drive, one for each present partner, and one for each missing partner serial.
        /// Only partner tabs subscribe to InputChanged, and they pass false instead of true to
        /// setMainContextDrive. Each page gets the cached credentials at build time, so pages built
        /// before login hold nulls until the next rebuild.
        /// </summary>
        protected virtual void RefreshDriveInfo()
        {
            contextDrive.RealDrive.refresh();

            // Pages are disposed from the last index down, so removing a page never shifts an
            // index still to be visited. Clear then empties whatever remains.
            for (int i = tabControl1.TabPages.Count - 1; 0 <= i; --i)
                tabControl1.TabPages[i].Dispose();
            tabControl1.TabPages.Clear();

            // placed main tab
            TabPage mainTab = new TabPage(contextDrive.Serial);
            mainTab.BackColor = Color.White;
            DriveInfo mainInfo = new DriveInfo();
            mainInfo.setMainContextDrive(contextDrive, authorizedUser, authorizedPass, true);
            mainTab.Controls.Add(mainInfo);
            tabControl1.TabPages.Add(mainTab);

            // placed tab for each partner
            foreach (TDriveCache tdc in contextDrive.DrivePartners) {
                TabPage tab = new TabPage(tdc.Serial);
                tab.BackColor = Color.White;
                DriveInfo tabInfo = new DriveInfo();
                tabInfo.InputChanged += new EventHandler(sibling_InputChanged);
                tabInfo.setMainContextDrive(contextDrive, authorizedUser, authorizedPass, false);
                tabInfo.setDriveInfo(tdc);
                tab.Controls.Add(tabInfo);
                tabControl1.TabPages.Add(tab);
            }

            foreach (String serial in contextDrive.missingPartners()) {
                TabPage tab = new TabPage(serial);
                tab.BackColor = Color.White;
                DriveInfo tabInfo = new DriveInfo();
                tabInfo.InputChanged += new EventHandler(sibling_InputChanged);
                tabInfo.setMainContextDrive(contextDrive, authorizedUser, authorizedPass, false);
                tabInfo.setDriveInfo(serial);
                tab.Controls.Add(tabInfo);
                tabControl1.TabPages.Add(tab);
            }
        } // end RefreshDriveInfoDisplay

        /// <summary>
        /// Any input change on a partner tab ends this dialog with OK.
        /// </summary>
        private void sibling_InputChanged(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The list stays disabled while it is rebuilt. For an uninitialized drive, Add is turned
        /// off and the method returns with the list empty of new rows. Otherwise users and then
        /// admins are read from the drive under the lock and copied into the FromDrive arrays.
        /// After that the first row is selected, the pending-preboot lock-out is applied, and
        /// FillUserInfo starts. Example: 2 users and 1 admin give 3 rows, with USER, USER, ADMIN in
        /// the third column and row 0 selected.
        /// </summary>
        protected virtual void RefreshUserManagementDisplay()
        {
            driveUsersListView.Enabled = false; // disable to avoid race condition.

            if (!contextDrive.Initialized)
            {
                addUserButton.Enabled = false;
                return;
            }

            if (contextDrive.RemotelyManaged)
            {
                addUserButton.Enabled = false;
            }
            else
            {
                addUserButton.Enabled = true;
            }

            driveUsersListView.Items.Clear();

            lock (thisLock) // put in graphic thread (handling displaying)
            {
                contextDrive.RealDrive.GetUsers(TdmProxy.AcccountType.User, out users);
                // Array.Resize on a null array creates one of the given length. CopyTo copies
                // references, so usersFromDrive holds the same account objects as users.
                Array.Resize(ref usersFromDrive, users.Length);
                users.CopyTo(usersFromDrive, 0);

                if (null != users)
                {
                    foreach (TdmProxy.UserAccount user in users)
                    {
                        ListViewItem item = ListViewItemFromUserAccount(user, false);
                        driveUsersListView.Items.Add(item);
                    }

                }

                contextDrive.RealDrive.GetUsers(TdmProxy.AcccountType.Admin, out admins);
                Array.Resize(ref adminsFromDrive, admins.Length);
                admins.CopyTo(adminsFromDrive, 0);
                if (null != admins)
                {
                    foreach (TdmProxy.UserAccount admin in admins)
                    {
                        ListViewItem item = ListViewItemFromUserAccount(admin, true);
                        driveUsersListView.Items.Add(item);
                    }
                }
            }

            if (0 < driveUsersListView.Items.Count) { // select first item
                driveUsersListView.Items[0].Selected = true;
                driveUsersListView.Enabled = true; // enable it back
            }

            if (this.preboot_state == TdmProxy.PrebootState.UPDATE_PENDING) {
                this.addUserButton.Enabled = false;
                this.resetPasswordButton.Enabled = false;
                this.removeUserButton.Enabled = false;
                if (0 < driveUsersListView.Items.Count)
                    this.driveUsersListView.Items[0].Selected = false; // prevent handler from enabling removeuserbutton
                this.driveUsersListView.Enabled = false; // prevent modification of users.
            }

            // fill user info in background.
            {
                // A background thread does not keep the process alive if the form closes first.
                // DoEvents then handles pending messages before the handler returns.
                Thread fillThread = new Thread(new ThreadStart(this.FillUserInfo));
                fillThread.IsBackground = true;
                fillThread.Start();
                Application.DoEvents();
            }
        }

        protected virtual ListViewItem ListViewItemFromUserAccount(TdmProxy.UserAccount user, bool isAdmin)
        {
            ListViewItem item = new ListViewItem(user.Name);

            item.SubItems.Add(user.Domain);
            if (isAdmin)
                item.SubItems.Add("ADMIN");
            else
                item.SubItems.Add("USER");

            string fullname = user.Caption;
            String[] splitFullname = fullname.Split('\\');
            string suffix = "";
            if (1 < splitFullname.Length)
                suffix = splitFullname[splitFullname.Length - 1];
            else
                suffix = fullname;
            if (suffix.Equals(user.Name))
                suffix = "";

            item.SubItems.Add(suffix);
            item.Tag = new TdmProxy.UserAccount(user.Name, user.Domain, user.Sid, user.Fullname);

            return item;
        }

        /// <summary>
        /// When the drive is initialized, the init button switches to the uninit caption and each
        /// check box shows the drive's policy. Init, backup, erase and locking are disabled for a
        /// remotely managed drive. Each policy check box is enabled only when IsGpoDeployed passes
        /// for its policy. A pending preboot update then disables everything except the init
        /// button. When the drive is not initialized, only the init button is enabled.
        /// </summary>
        protected virtual void RefreshAdvSettingsDisplay()
        {
            if (contextDrive.Initialized)
            {
                buttonDriveInit.Text = Resource.strButtonCaptionUninit;
                enableLockingCheckBox.Checked = contextDrive.SecurityEnabled;
                windowsSynchCheckBox.Checked = contextDrive.RealDrive.GetPolicy(PolicyType.SYNCH);
                ssoCheckBox.Checked = contextDrive.RealDrive.SSOPolicy;
                cacheUserCheckBox.Checked = contextDrive.RealDrive.CachesLastUser;

                TdmProxy.UserAccount[] users = null;
                contextDrive.RealDrive.GetUsers(TdmProxy.AcccountType.RcvrUser, out users);

                if (contextDrive.RemotelyManaged)
                {
                    buttonDriveInit.Enabled = false;
                    buttonBackup.Enabled = false;
                    buttonErase.Enabled = false;
                    enableLockingCheckBox.Enabled = false;
                }
                else
                {
                    buttonDriveInit.Enabled = true;
                    buttonBackup.Enabled = true;
                    buttonErase.Enabled = true;
                    enableLockingCheckBox.Enabled = true;
                }

                // reactivated check boxes as long as the GPO check specified passes
                windowsSynchCheckBox.Enabled = TdmUtilC.StaticTool.IsGpoDeployed(PolicyType.SYNCH);
                ssoCheckBox.Enabled = TdmUtilC.StaticTool.IsGpoDeployed(PolicyType.SSO);
                cacheUserCheckBox.Enabled = TdmUtilC.StaticTool.IsGpoDeployed(PolicyType.CACHE_LAST_USER);

                if (this.preboot_state == TdmProxy.PrebootState.UPDATE_PENDING) {
                    buttonBackup.Enabled = false;
                    buttonErase.Enabled = false;
                    enableLockingCheckBox.Enabled = false;
                    windowsSynchCheckBox.Enabled = false;
                    ssoCheckBox.Enabled = false;
                    cacheUserCheckBox.Enabled = false;
                } // end if

            }
            else
            {
                buttonDriveInit.Text = Resource.strButtonCaptionInit;
                buttonDriveInit.Enabled = true;
                buttonBackup.Enabled = false;
                buttonErase.Enabled = false;
                enableLockingCheckBox.Enabled = false;
                windowsSynchCheckBox.Enabled = false;
                ssoCheckBox.Enabled = false;
                cacheUserCheckBox.Enabled = false;
            }
        }

        /// <summary>
        /// For an initialized drive: missing partners are unlinked, the user confirms with Yes/No,
        /// the form is disabled, credentials are obtained, and Uninitialize runs. Result 0 ends the
        /// dialog with OK, the invalid-password code triggers a new login, and other codes get no
        /// message. For an uninitialized drive, Wizard_Init opens modally. clearUpdate runs on
        /// every path that reaches the end, but not after the early returns.
        /// </summary>
        protected virtual void driveSecurityButton_Click(object sender, EventArgs e)
        {
            if (contextDrive.Initialized)
            {
                if (!checkPartnerDrives()) {
                    return;
                }
                DialogResult dr = CustomErrorMessage.ShowErr(
                        Resource.strWarningDriveUninit,
                        Resource.strApplication,
                        MessageBoxButtons.YesNo);

                // The form is disabled whatever the answer was, and it is re-enabled below once
                // the uninitialize attempt or the No answer has been handled.
                this.Enabled = false;

                if (dr == DialogResult.Yes)
                {
                    if (!getAuthorizedUser(false))
                    {
                        this.Enabled = true;
                        return;
                    }
                   
                    uint rc = contextDrive.RealDrive.Uninitialize(authorizedUser, authorizedPass);

                    if (0 == rc)
                    {
                        DialogResult = DialogResult.OK;
                    }
                    else if (IsInvalidDrivePassword(rc))
                    {
                        HandleInvalidDrivePassword();
                    }
                }

                this.Enabled = true;
            }
            else
            {
                 Wizard_Init driveInitForm = new Wizard_Init(contextDrive);
                driveInitForm.ShowDialog();
            }
            contextDrive.RealDrive.clearUpdate(); 
        } // end driveSecurityButton_Click

        /// <summary>
        /// For an initialized drive, credentials are required before the form is used, and
        /// cancelling the login closes it at once. An uninitialized drive opens without asking.
        /// </summary>
        protected virtual void AdvanceSettingForm_Load(object sender, EventArgs e)
        {

            this.SuspendLayout(); // pause redrawing stuff
            if (contextDrive.Initialized && !getAuthorizedUser(false))
            {
                Close();
                return;
            }

            this.ResumeLayout(); // resume redrawing stuff
        }

        /// <summary>
        /// The selected row's Tag gives the account. For an admin, the button acts as a name
        /// change: the cached account, not the selected row, is changed through ChangeAdminForm and
        /// ChangeAdminAccount. For anyone else, the user confirms with Yes/No and DeleteUser
        /// removes the account. RefreshDisplay runs at the end unless an earlier return skipped it.
        /// </summary>
        protected virtual void removeUserButton_Click(object sender, EventArgs e)
        {
            ListViewItem item = null;
            TdmProxy.UserAccount user = null;

            if (0 < driveUsersListView.SelectedItems.Count)
            {
                user = (TdmProxy.UserAccount)driveUsersListView.SelectedItems[0].Tag;
                item = driveUsersListView.SelectedItems[0];
            }

            if (user != null)
            {
                if (!checkPartnerDrives()) {
                    return;
                }

                // 2nd admin attempt, do change name
                if (isAdmin(user)) {
                    user = authorizedUser;

                    ChangeAdminForm changeForm = new ChangeAdminForm(authorizedUser);
                    changeForm.setPwdScheme(contextDrive.RealDrive.SelectedPasswordEncoding);
                    if (DialogResult.OK != changeForm.ShowDialog()) {
                        return;
                    }
                    
                    if (!getAuthorizedUser(false)) {
                        return;
                    }
                    
                    // changes admin account instead of deletion
                    this.Enabled = false;
                    uint rc = contextDrive.RealDrive.ChangeAdminAccount(authorizedUser, authorizedPass, changeForm.User, changeForm.Password, false);
                    this.Enabled = true;
                    if (0 == rc) {
                        CustomErrorMessage.ShowErr(
                        Resource.strSuccessDriveAdminChanged,
                        Resource.strApplication);
                        // The new account and password are cached before the backup runs, because
                        // buttonBackup_Click reads authorizedUser and authorizedPass.
                        authorizedUser = changeForm.User;
                        authorizedPass = changeForm.Password;
                        this.buttonBackup_Click(null, null);

                    } else if (IsInvalidDrivePassword(rc)) {
                        this.HandleInvalidDrivePassword();
                    } else if (!OutputReturnCode(rc)) {
                        SetError(Resource.strErrorUserNotAdded);
                    }

                } else { // else not admin, just delete it.
                    DialogResult dr = CustomErrorMessage.ShowErr(
                        Resource.strWarningRemoveUser,
                        Resource.strApplication,
                        MessageBoxButtons.YesNo);
                    if (dr == DialogResult.Yes)
                    {
                        this.Enabled = false;
                        uint rc = contextDrive.RealDrive.DeleteUser(
                            authorizedUser, authorizedPass,
                            TdmProxy.AcccountType.User, user);

                        // On success the row is removed and the first remaining row is selected
                        // before the confirmation message appears. RefreshDisplay then rebuilds
                        // the list anyway.
                        if (0 == rc)
                        {
                            this.Enabled = true;
                            if (null != item)
                            {
                                driveUsersListView.Items.Remove(item);
                            }
                            if (0 < driveUsersListView.Items.Count)
                            {   // select first item
                                driveUsersListView.Items[0].Selected = true;
                            }
                            CustomErrorMessage.ShowErr(
                                Resource.strSuccessUserRemoved,
                                Resource.strApplication);

                        }
                        else if (IsInvalidDrivePassword(rc))
                        {
                            this.HandleInvalidDrivePassword();
                        }
                        else if (!OutputReturnCode(rc))
                        {
                            SetError(Resource.strErrorUserNotAdded);
                        }
                        this.Enabled = true;
                    }
                }
            }
            RefreshDisplay();
        }

        /// <summary>
        /// Before any login, the password change is refused when the SYNCH policy is on and the
        /// drive's encoding is not the scan-code scheme, unless the selected row equals the cached
        /// account. Changing your own account goes through ChangeAdminForm and ChangeAdminAccount,
        /// then caches the new credentials and runs a backup. Another user's password goes through
        /// ResetUserForm and ChangePassword. Nothing happens when no row is selected.
        /// </summary>
        protected virtual void resetPasswordButton_Click(object sender, EventArgs e)
        {
            if (!checkPartnerDrives()) {
                return;
            }

            TdmProxy.UserAccount user = null;

            bool itsMySelfandIamadmin = false;
            if (0 < driveUsersListView.SelectedItems.Count)
            {
                user = (TdmProxy.UserAccount)driveUsersListView.SelectedItems[0].Tag;
                if(user.Equals(authorizedUser)){
                    itsMySelfandIamadmin =true;
                }
            }

            if (contextDrive.RealDrive.GetPolicy(PolicyType.SYNCH)
                && contextDrive.RealDrive.SelectedPasswordEncoding != TdmProxy.PwdEncScheme.PWD_SCHEME_TORRITIX_SCANCODE
                && !itsMySelfandIamadmin)
            {
                CustomErrorMessage.ShowErr(Resource.strMessageCanNotChangePwdWhenWpsEnabled, Resource.strApplication);
                return;
            }

            if (0 < driveUsersListView.SelectedItems.Count)
            {
                user = (TdmProxy.UserAccount)driveUsersListView.SelectedItems[0].Tag;
                bool isMe = false;
                if(user.Equals(authorizedUser)) {
                    isMe=true;
                }

                //admin want to change password
                if (isMe)
                {
                    
                    ChangeAdminForm changeFrm = new ChangeAdminForm(authorizedUser);
                    changeFrm.setPwdScheme(contextDrive.RealDrive.SelectedPasswordEncoding);
                    if (DialogResult.OK != changeFrm.ShowDialog())
                        return;

                    
                    if (!getAuthorizedUser(false)) {
                        return;
                    }
                    this.Enabled = false;

                    uint rc = contextDrive.RealDrive.ChangeAdminAccount(
                       authorizedUser, authorizedPass, changeFrm.User, changeFrm.Password, false);
                    
                    this.Enabled = true;
                    if (0 == rc)
                    {
                        CustomErrorMessage.ShowErr(Resource.strSuccessDriveAdminChanged, Resource.strApplication);
                        authorizedUser = changeFrm.User;
                        authorizedPass = changeFrm.Password;
                        this.buttonBackup_Click(null, null);
                        return;
                    }
                    else if (IsInvalidDrivePassword(rc))
                    {
                        this.HandleInvalidDrivePassword();
                        return;
                    }
                    else if (!OutputReturnCode(rc))
                    {
                        SetError(Resource.strErrorUserNotAdded);
                        return;
                    }
                }

                //admin just want to change user NOT himself
                else {
                    ResetUserForm resetUserFrm = new ResetUserForm(user);
                       resetUserFrm.setPwdScheme(contextDrive.RealDrive.SelectedPasswordEncoding);
                    if (DialogResult.OK != resetUserFrm.ShowDialog())
                        return;

                    // The form is disabled only while credentials are obtained, and it is
                    // re-enabled before ChangePassword runs.
                    this.Enabled = false;
                    if (!getAuthorizedUser(false)) {
                        this.Enabled = true;
                        return;
                    }
                    this.Enabled = true;
                    uint rc = contextDrive.RealDrive.ChangePassword(authorizedUser,
                            authorizedPass, user, resetUserFrm.Password, true);

                    if (0 == rc)
                    {
                        CustomErrorMessage.ShowErr(Resource.strSuccessUserPwdChanged,
                            Resource.strApplication);
                    }
                    else if (IsInvalidDrivePassword(rc))
                    {
                        this.HandleInvalidDrivePassword();
                    }
                    else if (!OutputReturnCode(rc))
                    {
                        SetError(Resource.strErrorUpdateUserPwdFailed);
                    }
                }
            }
        }

        /// <summary>
        /// Connects a backup step to the drive and lets it ask for its target. If doButtonAction
        /// returns false, the backup stops there. Otherwise the cached account is added with its
        /// password turned into a SecureString, and done writes its result to the popup board.
        /// </summary>
        protected virtual void buttonBackup_Click(object sender, EventArgs e)
        {
            Wizard_BackupStep _step = new Wizard_BackupStep();
            _step.connectContextDrive(contextDrive.RealDrive);
            if (!_step.doButtonAction()) return;
            _step.addPasswordPair(new UserPasswordPair(authorizedUser,
                TdmUtil.SecureStringUtil.StringToSecureString(authorizedPass)));
            _step.done(getBoard());

            this.Enabled = true;
        }

        protected virtual void doneButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Setting e.Cancel stops the default help-button handling, and the help file is shown
        /// instead.
        /// </summary>
        protected virtual void AdvanceSettingForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowIcon = false;
            e.Cancel = true;

            Help helpForm = new Help();
            helpForm.ShowHelp(this, helpEnum.showHelpFile);
        }

        /// <summary>
        /// Checks the two-letter prefix of the current culture's language code. Codes da, de, en,
        /// es, fr, it, nl, no, pl, pt and sv count as Latin. For example "pt-BR" gives "pt", which
        /// is Latin; the invariant culture gives "iv", which is not.
        /// </summary>
        protected virtual bool isLatin()
        {
            string locale = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();

            // Substring(0, 2) needs at least two characters. A three-letter language code is cut
            // to its first two letters and then tested.
            string shouldBeCommonLanguageLatinCode = locale.Substring(0, 2);

            // full list of iso lang codes in 639.3, which in 639.1 was just 8-ish universal latin chars
            // da, de, en, es, fr, it, nl, no, pl, pt, sv (07-16-2011)
            if (shouldBeCommonLanguageLatinCode[0] == 'd' && shouldBeCommonLanguageLatinCode[1] == 'a'
               || shouldBeCommonLanguageLatinCode[0] == 'd' && shouldBeCommonLanguageLatinCode[1] == 'e'
               || shouldBeCommonLanguageLatinCode[0] == 'e' && shouldBeCommonLanguageLatinCode[1] == 'n'
               || shouldBeCommonLanguageLatinCode[0] == 'e' && shouldBeCommonLanguageLatinCode[1] == 's'
               || shouldBeCommonLanguageLatinCode[0] == 'f' && shouldBeCommonLanguageLatinCode[1] == 'r'
               || shouldBeCommonLanguageLatinCode[0] == 'i' && shouldBeCommonLanguageLatinCode[1] == 't'
               || shouldBeCommonLanguageLatinCode[0] == 'n' && shouldBeCommonLanguageLatinCode[1] == 'l'
               || shouldBeCommonLanguageLatinCode[0] == 'n' && shouldBeCommonLanguageLatinCode[1] == 'o'
               || shouldBeCommonLanguageLatinCode[0] == 'p' && shouldBeCommonLanguageLatinCode[1] == 'l'
               || shouldBeCommonLanguageLatinCode[0] == 'p' && shouldBeCommonLanguageLatinCode[1] == 't'
               || shouldBeCommonLanguageLatinCode[0] == 's' && shouldBeCommonLanguageLatinCode[1] == 'v')
                return true;
            return false;
        }

        /// <summary>
        /// Matches by Sid after makeSidValid has run on the account and on each admin it is
        /// compared with. The result is false when admins has not been loaded. It reflects
        /// whichever admins array FillUserInfo last published.
        /// </summary>
        protected virtual bool isAdmin(TdmProxy.UserAccount account)
        {
            bool found = false;
            account.makeSidValid();
            if (null != admins)
            {
                foreach (TdmProxy.UserAccount admin in admins)
                {
                    admin.makeSidValid();
                    if (admin.Sid.Equals(account.Sid))
                    {
                            found = true;
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// With no selection, both buttons are disabled and the remove caption is restored. A
        /// remotely managed drive disables both buttons. During a pending preboot update the
        /// buttons keep their current state instead of being enabled. For an admin, the remove
        /// button's caption changes to the name-change text, which matches the branch in
        /// removeUserButton_Click.
        /// </summary>
        protected virtual void driveUsersListView_SelectedIndexChanged(Object sender,
            EventArgs e)
        {
            TdmProxy.UserAccount user = null;

            if (0 < driveUsersListView.SelectedItems.Count)
            {
                user = (TdmProxy.UserAccount)driveUsersListView.SelectedItems[0].Tag;
            }

            if (null == user)
            {
                resetPasswordButton.Enabled = false;
                removeUserButton.Enabled = false;
                removeUserButton.Text = Resource.strButtonRemoveUser;
                return;
            }

            if (contextDrive.RemotelyManaged)
            {
                resetPasswordButton.Enabled = false;
                removeUserButton.Enabled = false;
            }
            else if (this.preboot_state != TdmProxy.PrebootState.UPDATE_PENDING) {
                resetPasswordButton.Enabled = true;
                removeUserButton.Enabled = true;
            } // end if

            if (isAdmin(user))
                removeUserButton.Text = Resource.strButtonChangeName;
            else
                removeUserButton.Text = Resource.strButtonRemoveUser;
        }

        /// <summary>
        /// Does nothing on an uninitialized drive. Otherwise it authenticates and writes the
        /// SECURITY policy from the box's new state. Any nonzero rc, not only an invalid password,
        /// leads to a new login. The box is then reset from the drive's policy, so it shows the
        /// drive's real setting even after a failure.
        /// </summary>
        protected virtual void enableLockingCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            this.Enabled = false;
            if (!contextDrive.Initialized)
            {
                this.Enabled = true;
                return;
            }

            if (!getAuthorizedUser(false))
            {
                this.Enabled = true; // re-enable form
                return;
            }
            uint rc = 0;

            rc = contextDrive.RealDrive.SetPolicy(authorizedUser, authorizedPass, 
                PolicyType.SECURITY, enableLockingCheckBox.Checked);

            if (0 != rc) {
                HandleInvalidDrivePassword(); // force relog
            }

            enableLockingCheckBox.Checked = contextDrive.RealDrive.GetPolicy(PolicyType.SECURITY);

            this.Enabled = true;
        }

        /// <summary>
        /// The invalid-environment code gets a dialog with a link. Any other nonzero code is shown
        /// as the system message Win32Exception gives for it, and 0 shows nothing.
        /// </summary>
        protected virtual void showErr(int err)
        {
            if ((int)WinError.ERROR_INVALID_ENVIRONMENT == err)
            {
                TdmErrorFormWithLink msg = new TdmErrorFormWithLink(Resource.strApplication, Resource.strErrorWinLogonWrong, Resource.strUrlWinLogonError);
                msg.ShowDialog();
            }
            else if (0 != err)
            {
                System.ComponentModel.Win32Exception ex = 
                    new System.ComponentModel.Win32Exception(err);
                String errmsg = ex.Message;
                CustomErrorMessage.ShowErr(errmsg, Resource.strApplication);
            }
        }

        /// <summary>
        /// Uses the cached credentials without calling getAuthorizedUser first. An invalid password
        /// leads to a new login, and any other rc goes to showErr, which is silent for 0. The box
        /// is then reset from the drive's SYNCH policy.
        /// </summary>
        protected virtual void windowsSynchCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            this.Enabled = false;
            uint rc = 0;

            rc = contextDrive.RealDrive.SetPolicy(authorizedUser, authorizedPass, PolicyType.SYNCH, windowsSynchCheckBox.Checked);
            if (IsInvalidDrivePassword(rc))
            {
                this.HandleInvalidDrivePassword();
            }
            else
            {
                showErr((int)rc);
            }
            windowsSynchCheckBox.Checked = contextDrive.RealDrive.GetPolicy(PolicyType.SYNCH);

            this.Enabled = true;
        }

        /// <summary>
        /// Writes the SSO policy in the same way as the other check boxes. When SSO ends up on but
        /// secure login is not enabled, the current Windows user must be an administrator to
        /// continue. That user is asked Yes/No, and Yes enables secure login and shows a restart
        /// notice. The drive's SSO policy stays on whichever answer is given.
        /// </summary>
        protected virtual void ssoCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            DialogResult dres; // for replying dialog
            bool privilege = false;

            this.Enabled = false;
            uint rc = 0;

            rc = contextDrive.RealDrive.SetPolicy(authorizedUser, authorizedPass, PolicyType.SSO, ssoCheckBox.Checked);
            if (IsInvalidDrivePassword(rc))
            {
                this.HandleInvalidDrivePassword();
            }
            else
            {
                showErr((int)rc);
            }
            ssoCheckBox.Checked = contextDrive.RealDrive.GetPolicy(PolicyType.SSO);

            this.Enabled = true;

            if (ssoCheckBox.Checked && !new LoginPolicySupport.LoginPolicies().SecureLoginEnabled())
            {
                privilege = JScriptTunnel.IsCurrentUserAnAdmin();
                if (!privilege)
                {
                    CustomErrorMessage.ShowErr(Resource.strSSOPrivilege, Resource.strApplication);
                    return;
                }

                string strSSOTurnOn = Resource.strSSOEnabled1 + " " + Resource.strSSOEnabled2;
                dres = CustomErrorMessage.ShowErr(this, strSSOTurnOn, Resource.strApplication, MessageBoxButtons.YesNo);
                if (dres == DialogResult.Yes)
                {
                    new LoginPolicySupport.LoginPolicies().EnableSecureLogin();
                    CustomErrorMessage.ShowErr(Resource.strRestartReq, Resource.TitleWarning);
                }
            }
        }

        /// <summary>
        /// Writes CACHE_LAST_USER with the cached credentials, reports the result the same way as
        /// the SYNCH box, and resets the box from the drive's policy.
        /// </summary>
        protected virtual void cacheUserCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            this.Enabled = false;
            uint rc = 0;

            rc = contextDrive.RealDrive.SetPolicy(authorizedUser, authorizedPass, PolicyType.CACHE_LAST_USER, cacheUserCheckBox.Checked);
            if (IsInvalidDrivePassword(rc))
            {
                this.HandleInvalidDrivePassword();
            }
            else
            {
                showErr((int)rc);
            }
            cacheUserCheckBox.Checked = contextDrive.RealDrive.GetPolicy(PolicyType.CACHE_LAST_USER);

            this.Enabled = true;
        }

        /// <summary>
        /// Not wired to the button; InitializeComponent attaches buttonUpdatePreboot_Click_1. On
        /// failure the reminder flag is set again.
        /// </summary>
        protected virtual void buttonUpdatePreboot_Click(object sender, EventArgs e)
        {
            this.Enabled = false;
            uint rc = contextDrive.RealDrive.UpdateMBR(authorizedUser, authorizedPass, "");
            if (0 == rc) {
                TdmProxy.TDrive.SetPrebootUpdateReminder(false);
                buttonUpdatePreboot.Visible = false;
                PrebootUpdateLabel.Visible = false;
                this.Enabled = true;
                this.preboot_state = TdmProxy.PrebootState.NO_UPDATE;
                this.RefreshDisplay();
            } else {
                this.Enabled = true;
                NiceOutputForm no = new NiceOutputForm();
                no.OutputReturnCode(rc);
                TdmProxy.TDrive.SetPrebootUpdateReminder(true);
            }

        }

        /// <summary>
        /// Writes the preboot update with the cached credentials. On success the reminder is
        /// cleared and the controls hidden. preboot_state is set to NO_UPDATE before
        /// RefreshDisplay, so that refresh no longer applies the pending-update lock-out. On
        /// failure, the code is shown through a separate NiceOutputForm and the reminder flag is
        /// set again.
        /// </summary>
        private void buttonUpdatePreboot_Click_1(object sender, EventArgs e)
        {
            this.Enabled = false;
            uint rc = contextDrive.RealDrive.UpdateMBR(authorizedUser, authorizedPass, "");
            if (0 == rc) {
                TdmProxy.TDrive.SetPrebootUpdateReminder(false);
                buttonUpdatePreboot.Visible = false;
                PrebootUpdateLabel.Visible = false;
                this.RefreshDriveInfo(); // for each tab
                this.Enabled = true;
                this.preboot_state = TdmProxy.PrebootState.NO_UPDATE;
                this.RefreshDisplay();
            } else {
                this.Enabled = true;
                NiceOutputForm no = new NiceOutputForm();
                no.OutputReturnCode(rc);
                TdmProxy.TDrive.SetPrebootUpdateReminder(true);
            }
        }

    }
}

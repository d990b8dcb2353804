/*
 * Two modal dialogs manage pre-boot accounts on a TDrive. AddUserForm collects a new user and a
 * confirmed password, then calls AddUser with credentials of an already-authorized account.
 * SimpleUpdateUserForm takes an existing user with its current password and a new password typed
 * twice. It checks the drive's admin list to choose between ChangeAdminAccount and ChangePassword.
 * Both forms disable themselves during the drive call and close with DialogResult.OK on return
 * code 0; otherwise they show an error through the inherited OutputReturnCode/SetError. Password
 * fields switch to English input through NonLocalizedTextBoxHelper, and the locale is restored on
 * leave or close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Drawing.Imaging;
using System.Drawing.Text;
using TdmProxy;
using TdmUtil;
using TdmUtilC;

namespace TdmUserInterface
{
    /// <summary>
    /// Form/Dialog to add a user into the PreBoot user account list.
    /// </summary>
    public class AddUserForm : NiceOutputForm
    {
        /// <summary>
        /// Drive that receives the new account; it also supplies the policy and password encoding
        /// read in the constructor.
        /// </summary>
        private TDrive contextDrive;
        /// <summary>
        /// Credentials of an account already allowed to add users, passed unchanged to AddUser as
        /// the authorization.
        /// </summary>
        private TdmProxy.UserAccount authorizedUser;
        private string authorizedPass;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button addButton;
        private LabelOutputBoard labelOutputBoard1;
        private UserAndPasswordWithConfirm userAndPasswordWithConfirm1;
        private System.Windows.Forms.CheckBox chForceUser;

        public AddUserForm(TDrive contextDrive, TdmProxy.UserAccount authorizedUser, string authorizedPass)
        {
            this.contextDrive = contextDrive;
            this.authorizedUser = authorizedUser;
            this.authorizedPass = authorizedPass;
            InitializeComponent();
            // The force-change checkbox is hidden and cleared only when the drive policy already
            // demands a change at next power-up and the encoding is not the scan-code scheme;
            // otherwise it keeps the designer default, which is checked.
            if (contextDrive.GetPolicy(StaticTool.PolicyType.PolicyChangePasswordAtNextPowerup) && contextDrive.SelectedPasswordEncoding != PwdEncScheme.PWD_SCHEME_DELL_SCANCODE)
            {
                this.chForceUser.Checked = false;
                this.chForceUser.Visible = false;
            }
            // The password scheme goes to the input control first, and then any input is cleared.
            this.userAndPasswordWithConfirm1.setPwdScheme(contextDrive.SelectedPasswordEncoding);
            this.userAndPasswordWithConfirm1.ClearAll();
        }

        /// <summary>
        /// Read by the caller after DialogResult.OK to learn which account was added.
        /// </summary>
        public TdmProxy.UserAccount User
        {
            get
            {
                return this.userAndPasswordWithConfirm1.User;
            }
        }

        public string Password
        {
            get
            {
                return this.userAndPasswordWithConfirm1.Password;
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // A password that differs from its confirmation stops the click before any drive call,
            // and focus goes back to the input control.
            if (userAndPasswordWithConfirm1.IsConfirmed == false)
            {
                SetError(Resource.strErrorPwdNoMatch);
                userAndPasswordWithConfirm1.FocusControl();
                return;
            }

            // The form stays disabled for the whole AddUser call, so a second click or an edit
            // cannot start during it.
            this.Enabled = false;
            // The checkbox state becomes the account's PasswordExpires flag before the account is
            // sent to the drive.
            User.PasswordExpires = this.chForceUser.Checked;

            uint returnCode = this.contextDrive.AddUser(authorizedUser, authorizedPass, User, Password, TdmProxy.AcccountType.User);

            this.Enabled = true;

            if (returnCode == 0)
            {
                this.DialogResult = DialogResult.OK; 
            }
            else
            {
                // When OutputReturnCode reports false for this code, the generic already-added
                // message is shown instead; in both cases the dialog stays open for another try.
                if (!OutputReturnCode(returnCode))
                {
                    SetError(Resource.strErrorUserAlreadyAdded);
                }
                userAndPasswordWithConfirm1.FocusControl();
            }
         }

        private void userAndPassword1_InputChanged(object sender, EventArgs e)
        {
            SetMessage("");
            // Any edit clears the previous message, and Add stays enabled only while the input
            // control reports valid data.
            addButton.Enabled = userAndPasswordWithConfirm1.IsDataValid;
        }

        private void AddUserForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowIcon = false;       // Seems that not displaying the icon removes the "Help" button
            // Cancelling the event suppresses the default context-help behaviour; the application
            // help file is opened instead.
            e.Cancel = true;

            Help h = new Help();
            h.ShowHelp(this, helpEnum.showHelpFile);
        }

        private void AddUserForm_Activated(object sender, EventArgs e)
        {
            userAndPasswordWithConfirm1.FocusControl();
        }

        private void AddUserForm_InputLanguageChanged(object sender, InputLanguageChangedEventArgs e)
        {
            // Lets the helper react when the user switches keyboard layout while the dialog is
            // active.
            NonLocalizedTextBoxHelper.InputLanguageChanged();
        }

        private void AddUserForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Restores the user's keyboard locale when the dialog closes, undoing any
            // RequireEnglish still in effect.
            NonLocalizedTextBoxHelper.AllowLocale();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddUserForm));
            this.label1 = new System.Windows.Forms.Label();
            this.addButton = new System.Windows.Forms.Button();
            this.labelOutputBoard1 = new TdmUserInterface.LabelOutputBoard();
            this.userAndPasswordWithConfirm1 = new TdmUserInterface.UserAndPasswordWithConfirm();
            this.chForceUser = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // labelOutputBoard1
            // 
            resources.ApplyResources(this.labelOutputBoard1, "labelOutputBoard1");
            this.labelOutputBoard1.Name = "labelOutputBoard1";
            // 
            // userAndPasswordWithConfirm1
            // 
            this.userAndPasswordWithConfirm1.Browsable = true;
            resources.ApplyResources(this.userAndPasswordWithConfirm1, "userAndPasswordWithConfirm1");
            this.userAndPasswordWithConfirm1.Name = "userAndPasswordWithConfirm1";
            this.userAndPasswordWithConfirm1.WindowPassword = false;
            this.userAndPasswordWithConfirm1.InputChanged += new System.EventHandler(this.userAndPassword1_InputChanged);
            // 
            // chForceUser
            // 
            resources.ApplyResources(this.chForceUser, "chForceUser");
            this.chForceUser.Checked = true;
            this.chForceUser.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chForceUser.Name = "chForceUser";
            this.chForceUser.UseVisualStyleBackColor = true;
            // 
            // AddUserForm
            // 
            this.AcceptButton = this.addButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.chForceUser);
            this.Controls.Add(this.userAndPasswordWithConfirm1);
            this.Controls.Add(this.labelOutputBoard1);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.label1);
            this.Name = "AddUserForm";
            this.InputLanguageChanged += new System.Windows.Forms.InputLanguageChangedEventHandler(this.AddUserForm_InputLanguageChanged);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.AddUserForm_HelpButtonClicked);
            this.Activated += new System.EventHandler(this.AddUserForm_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AddUserForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

    /// <summary>
    /// Form/dialog to change a password.
    /// </summary>
    public class SimpleUpdateUserForm : NiceOutputForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button changeButton;
        private LabelOutputBoard labelOutputBoard1;
        private UserAndPassword userAndPassword1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private NonLocalizedTextBox nonLocalizedTextBoxNewPwd;
        private System.Windows.Forms.Label labelNewPwd;
        private NonLocalizedTextBox nonLocalizedTextBoxNewPwdConfirm;
        private System.Windows.Forms.Label labelNewPwdConfirm;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Drive whose accounts are read and changed when Change is clicked.
        /// </summary>
        TDrive contextDrive;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleUpdateUserForm));
            this.changeButton = new System.Windows.Forms.Button();
            this.labelOutputBoard1 = new TdmUserInterface.LabelOutputBoard();
            this.userAndPassword1 = new TdmUserInterface.UserAndPassword();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelNewPwd = new System.Windows.Forms.Label();
            this.labelNewPwdConfirm = new System.Windows.Forms.Label();
            this.nonLocalizedTextBoxNewPwdConfirm = new TdmUserInterface.NonLocalizedTextBox();
            this.nonLocalizedTextBoxNewPwd = new TdmUserInterface.NonLocalizedTextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // changeButton
            // 
            this.changeButton.AccessibleDescription = null;
            this.changeButton.AccessibleName = null;
            resources.ApplyResources(this.changeButton, "changeButton");
            this.changeButton.BackgroundImage = null;
            this.changeButton.Font = null;
            this.changeButton.Name = "changeButton";
            this.changeButton.UseVisualStyleBackColor = true;
            this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
            // 
            // labelOutputBoard1
            // 
            this.labelOutputBoard1.AccessibleDescription = null;
            this.labelOutputBoard1.AccessibleName = null;
            resources.ApplyResources(this.labelOutputBoard1, "labelOutputBoard1");
            this.labelOutputBoard1.Font = null;
            this.labelOutputBoard1.Name = "labelOutputBoard1";
            // 
            // userAndPassword1
            // 
            this.userAndPassword1.AccessibleDescription = null;
            this.userAndPassword1.AccessibleName = null;
            resources.ApplyResources(this.userAndPassword1, "userAndPassword1");
            this.userAndPassword1.BackgroundImage = null;
            this.userAndPassword1.Browsable = false;
            this.userAndPassword1.Name = "userAndPassword1";
            this.userAndPassword1.WindowPassword = false;
            this.userAndPassword1.InputChanged += new System.EventHandler(this.userAndPassword1_InputChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.tableLayoutPanel1);
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AccessibleDescription = null;
            this.tableLayoutPanel1.AccessibleName = null;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackgroundImage = null;
            this.tableLayoutPanel1.Controls.Add(this.labelNewPwd, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelNewPwdConfirm, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.nonLocalizedTextBoxNewPwdConfirm, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.nonLocalizedTextBoxNewPwd, 1, 0);
            this.tableLayoutPanel1.Font = null;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // labelNewPwd
            // 
            this.labelNewPwd.AccessibleDescription = null;
            this.labelNewPwd.AccessibleName = null;
            resources.ApplyResources(this.labelNewPwd, "labelNewPwd");
            this.labelNewPwd.Name = "labelNewPwd";
            // 
            // labelNewPwdConfirm
            // 
            this.labelNewPwdConfirm.AccessibleDescription = null;
            this.labelNewPwdConfirm.AccessibleName = null;
            resources.ApplyResources(this.labelNewPwdConfirm, "labelNewPwdConfirm");
            this.labelNewPwdConfirm.Name = "labelNewPwdConfirm";
            // 
            // nonLocalizedTextBoxNewPwdConfirm
            // 
            this.nonLocalizedTextBoxNewPwdConfirm.AccessibleDescription = null;
            this.nonLocalizedTextBoxNewPwdConfirm.AccessibleName = null;
            resources.ApplyResources(this.nonLocalizedTextBoxNewPwdConfirm, "nonLocalizedTextBoxNewPwdConfirm");
            this.nonLocalizedTextBoxNewPwdConfirm.BackgroundImage = null;
            this.nonLocalizedTextBoxNewPwdConfirm.Name = "nonLocalizedTextBoxNewPwdConfirm";
            this.nonLocalizedTextBoxNewPwdConfirm.Enter += new System.EventHandler(this.nonLocalizedTextBoxNewPwdConfirm_Enter);
            this.nonLocalizedTextBoxNewPwdConfirm.Leave += new System.EventHandler(this.nonLocalizedTextBoxNewPwdConfirm_Leave);
            this.nonLocalizedTextBoxNewPwdConfirm.TextChanged += new System.EventHandler(this.newPasswordTextBox_TextChanged);
            // 
            // nonLocalizedTextBoxNewPwd
            // 
            this.nonLocalizedTextBoxNewPwd.AccessibleDescription = null;
            this.nonLocalizedTextBoxNewPwd.AccessibleName = null;
            resources.ApplyResources(this.nonLocalizedTextBoxNewPwd, "nonLocalizedTextBoxNewPwd");
            this.nonLocalizedTextBoxNewPwd.BackgroundImage = null;
            this.nonLocalizedTextBoxNewPwd.Name = "nonLocalizedTextBoxNewPwd";
            this.nonLocalizedTextBoxNewPwd.Enter += new System.EventHandler(this.newPasswordTextBox_Enter);
            this.nonLocalizedTextBoxNewPwd.Leave += new System.EventHandler(this.newPasswordTextBox_Leave);
            this.nonLocalizedTextBoxNewPwd.TextChanged += new System.EventHandler(this.newPasswordTextBox_TextChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.userAndPassword1);
            this.groupBox2.ForeColor = System.Drawing.Color.Black;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // SimpleUpdateUserForm
            // 
            this.AcceptButton = this.changeButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelOutputBoard1);
            this.Controls.Add(this.changeButton);
            this.Font = null;
            this.Icon = null;
            this.Name = "SimpleUpdateUserForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdateUserForm_FormClosed);
            this.InputLanguageChanged += new System.Windows.Forms.InputLanguageChangedEventHandler(this.UpdateUserForm_InputLanguageChanged);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.UpdateUserForm_HelpButtonClicked);
            this.Activated += new System.EventHandler(this.UpdateUserForm_Activated);
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

      #endregion

        /// <summary>
        /// Without a password argument, the user must type the current password into
        /// userAndPassword1 before Change can succeed.
        /// </summary>
        public SimpleUpdateUserForm(TDrive contextDrive, UserAccount user)
        {
            InitializeComponent();
            this.contextDrive = contextDrive;
            userAndPassword1.setUser(user);
                userAndPassword1.setPwdScheme(contextDrive.SelectedPasswordEncoding);
                // Under the scan-code encoding, both new-password boxes are capped at the length
                // given by PasswordLength.DellScanCode.
                if (contextDrive.SelectedPasswordEncoding == TdmProxy.PwdEncScheme.PWD_SCHEME_DELL_SCANCODE)
                {
                    this.nonLocalizedTextBoxNewPwdConfirm.MaxLength = (int)PasswordLength.DellScanCode;
                    this.nonLocalizedTextBoxNewPwd.MaxLength = (int)PasswordLength.DellScanCode;
                }

                nonLocalizedTextBoxNewPwd.Text = "";
                nonLocalizedTextBoxNewPwdConfirm.Text = "";
        }

        /// <summary>
        /// This overload pre-fills the current password, so only the new password needs typing.
        /// </summary>
        public SimpleUpdateUserForm(TDrive contextDrive, UserAccount user, string password)
        {
            InitializeComponent();
            this.contextDrive = contextDrive;
            userAndPassword1.setUser(user);
            userAndPassword1.Password = password;
            userAndPassword1.setPwdScheme(contextDrive.SelectedPasswordEncoding);
            if (contextDrive.SelectedPasswordEncoding == TdmProxy.PwdEncScheme.PWD_SCHEME_DELL_SCANCODE)
            {
                this.nonLocalizedTextBoxNewPwdConfirm.MaxLength = (int)PasswordLength.DellScanCode;
                this.nonLocalizedTextBoxNewPwd.MaxLength = (int)PasswordLength.DellScanCode;
            }

            nonLocalizedTextBoxNewPwd.Text = "";
            nonLocalizedTextBoxNewPwdConfirm.Text = "";
        }

        /// <summary>
        /// Holds the typed new password; it is meaningful to the caller only after the dialog
        /// returned OK.
        /// </summary>
        public string NewPassword
        {
            get
            {
                return nonLocalizedTextBoxNewPwd.Text;
            }
        }

        private void changeButton_Click(object sender, EventArgs e)
        {
            bool isAdminAccount = false;
            uint returnCode = 0;
            TdmProxy.UserAccount user;
            TdmProxy.UserAccount[] adminAccounts;
            user = userAndPassword1.User;
            // The SID is made valid before the user is compared with the admin list and sent to
            // the drive.
            user.makeSidValid();

            string newPwd = "";

            // Exact string comparison; on a mismatch the whole new-password text is selected, so
            // retyping replaces it.
            if (nonLocalizedTextBoxNewPwd.Text != nonLocalizedTextBoxNewPwdConfirm.Text)
            {
                SetError(Resource.strErrorPwdNoMatch);
                nonLocalizedTextBoxNewPwd.Focus();
                nonLocalizedTextBoxNewPwd.SelectAll();
                return;
            }
            newPwd = nonLocalizedTextBoxNewPwd.Text; 

            // The admin list decides which drive call applies; membership is tested with
            // UserAccount.Equals.
            contextDrive.GetUsers(TdmProxy.AcccountType.Admin, out adminAccounts);
            foreach (UserAccount acc in adminAccounts)
            {
                if (acc.Equals(user))
                {
                    isAdminAccount = true;
                    break;
                }
            }
            if (isAdminAccount)
            {
                this.Enabled = false;

                // The same account is both the authorizing and the target account: the current
                // password authorizes and newPwd replaces it. The last argument is false here,
                // while the non-admin path passes true.
                returnCode = this.contextDrive.ChangeAdminAccount(user, userAndPassword1.Password, user, newPwd, false);

                this.Enabled = true;

                if (returnCode == 0)
                {
                    // After a successful admin change, the backup wizard step runs; if its button
                    // action returns true, the new password is added as a SecureString pair and
                    // the result is written to this form's board.
                    Wizard_BackupStep wizard = new Wizard_BackupStep();
                    wizard.connectContextDrive(contextDrive);
                    if (wizard.doButtonAction() == true)
                    {
                        wizard.addPasswordPair(new UserPasswordPair(user, SecureStringUtil.StringToSecureString(newPwd)));
                        wizard.done(this.getBoard());
                    }
                }
            }
            else
            {
                this.Enabled = false;

                returnCode = this.contextDrive.ChangePassword(user, userAndPassword1.Password, user, newPwd, true);

                this.Enabled = true;
            }
            // Outcome handling is shared by both paths: success shows a confirmation box, then
            // closes with OK.
            if (returnCode == 0)
            {
                CustomErrorMessage.ShowErr(Resource.strSuccessOwnPwdChanged, Resource.strApplication);
                this.DialogResult = DialogResult.OK;            
            }
            else
            {
                if (!OutputReturnCode(returnCode))
                {
                    SetError(Resource.strErrorInvalidPwd);
                }
                // A code equal to the translated DriveBlocked code closes the dialog with Abort
                // instead of returning focus, so the caller can tell a blocked drive from a wrong
                // password.
                if (returnCode == PopupOutputBoard.translateErrorCode(TdmProxy.DriveReturnCode.DriveBlocked))
                {
                    this.DialogResult = DialogResult.Abort;
                    return;
                }
                userAndPassword1.FocusControl();
            }
        }

        private void userAndPassword1_InputChanged(object sender, EventArgs e)
        {
            SetMessage("");
            updateChangeButton();
        }

        private void UpdateUserForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowIcon = false;       // Seems that not displaying the icon removes the "Help" button
            e.Cancel = true;

            Help h = new Help();
            h.ShowHelp(this, helpEnum.showHelpFile);
        }

        private void UpdateUserForm_Activated(object sender, EventArgs e)
        {
            userAndPassword1.FocusControl();
        }

        private void UpdateUserForm_InputLanguageChanged(object sender, InputLanguageChangedEventArgs e)
        {
            NonLocalizedTextBoxHelper.InputLanguageChanged();
        }

        private void UpdateUserForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            NonLocalizedTextBoxHelper.AllowLocale();
        }

        /// <summary>
        /// Existing text is selected on entry so typing replaces it; RequireEnglish holds until
        /// Leave calls AllowLocale.
        /// </summary>
        private void newPasswordTextBox_Enter(object sender, EventArgs e)
        {
            if (nonLocalizedTextBoxNewPwd.Text != "")
            {
                nonLocalizedTextBoxNewPwd.SelectAll();
            }
            NonLocalizedTextBoxHelper.RequireEnglish();
        }

        private void newPasswordTextBox_Leave(object sender, EventArgs e)
        {
            NonLocalizedTextBoxHelper.AllowLocale();
        }

        private void selChangePwd_CheckedChanged(object sender, EventArgs e)
        {
            SetMessage("");
        }

        private void updateChangeButton()
        {
            // Change is enabled only when the current credentials are valid and both new boxes are
            // non-empty; whether the two new boxes match is checked only on click.
            changeButton.Enabled = userAndPassword1.IsDataValid
                                && nonLocalizedTextBoxNewPwd.Text != ""
                                && nonLocalizedTextBoxNewPwdConfirm.Text != "";
        }

        private void nonLocalizedTextBoxNewPwdConfirm_Enter(object sender, EventArgs e)
        {
            if (nonLocalizedTextBoxNewPwdConfirm.Text != "")
            {
                nonLocalizedTextBoxNewPwdConfirm.SelectAll();
            }
            NonLocalizedTextBoxHelper.RequireEnglish();
        }

        private void nonLocalizedTextBoxNewPwdConfirm_Leave(object sender, EventArgs e)
        {
            NonLocalizedTextBoxHelper.AllowLocale();
        }

        /// <summary>
        /// Wired to the TextChanged event of both new-password boxes.
        /// </summary>
        private void newPasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            updateChangeButton();
        }
    }
}

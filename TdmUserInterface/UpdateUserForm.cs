/*
 * Changes the password of an account on a TDrive in one of two modes chosen by radio button: set a
 * new password typed twice, or synchronize with a Windows password that UserUtil.AuthenticateUser
 * checks first. The radios stay disabled until userAndPassword1 holds valid account data. Choosing
 * a mode clears and enables the matching boxes. Every text change recomputes whether changeButton
 * is enabled. On click the account is looked up among the drive's admins, and ChangeAdminAccount
 * (followed by a backup step) or ChangePassword is called. The return code then closes the form
 * with OK or Abort, or leaves it open for another try.
 */
using System;
using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// Summary description for UpdateUserForm.
	/// </summary>
	public class UpdateUserForm : NiceOutputForm
	{
		/// <summary>
		/// Receives every drive call; the constructor also reads its password encoding, so it must
		/// not be null.
		/// </summary>
		private TdmProxy.TDrive contextDrive;

		/// <summary>
		/// Derived from the Windows-password box's MaxLength, which only the constructor changes,
		/// so this reports TorritixScanCode only under that encoding and TrustedDrive otherwise.
		/// </summary>
		public PasswordLength PasswordMaximumLength
		{
			get
			{
				if (newPasswordTextBoxWndPwd.MaxLength == (int)PasswordLength.TorritixScanCode)
					return PasswordLength.TorritixScanCode;
				else
					return PasswordLength.TrustedDrive;
			}
		}

		private System.Windows.Forms.Button changeButton;
		private LabelOutputBoard labelOutputBoard1;
		private System.Windows.Forms.Label labelWndPwd;
		private UserAndPassword userAndPassword1;
		private NonLocalizedTextBox newPasswordTextBoxWndPwd;
		private System.Windows.Forms.RadioButton selChangePwd;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton selSyncroPwd;
		private System.Windows.Forms.GroupBox groupBox2;
		private NonLocalizedTextBox nonLocalizedTextBoxNewPwd;
		private System.Windows.Forms.Label labelNewPwd;
		private NonLocalizedTextBox nonLocalizedTextBoxNewPwdConfirm;
		private System.Windows.Forms.Label labelNewPwdConfirm;
		/// <summary>
		/// Length of the Windows-password box after the previous TextChanged. It is reset to 0 on
		/// each mode change and used to catch the single edit that pushes the length past the
		/// maximum.
		/// </summary>
		private int currentSynchroPasswordLength;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UpdateUserForm(TdmProxy.TDrive contextDrive, TdmProxy.UserAccount user)
		{
			InitializeComponent();
            this.contextDrive = contextDrive;
            userAndPassword1.setPwdScheme(this.contextDrive.SelectedPasswordEncoding);
			if (contextDrive.SelectedPasswordEncoding == TdmProxy.PwdEncScheme.PWD_SCHEME_TORRITIX_SCANCODE)
			{
				// Under any other scheme the boxes keep their resource-supplied MaxLength, which
				// is what PasswordMaximumLength then reports against.
				newPasswordTextBoxWndPwd.MaxLength = (int)PasswordLength.TorritixScanCode;
				nonLocalizedTextBoxNewPwdConfirm.MaxLength = (int)PasswordLength.TorritixScanCode;
				nonLocalizedTextBoxNewPwd.MaxLength = (int)PasswordLength.TorritixScanCode;
			}
			// The form starts with no mode selected and every new-password input disabled and
			// empty.
			selChangePwd.Checked = false;
			selSyncroPwd.Checked = false;
			selChangePwd.Enabled = false;
			selSyncroPwd.Enabled = false;
			labelNewPwd.Enabled = false;
			labelNewPwdConfirm.Enabled = false;
			labelWndPwd.Enabled  = false;
			newPasswordTextBoxWndPwd.Enabled = false;
			nonLocalizedTextBoxNewPwd.Enabled = false;
			nonLocalizedTextBoxNewPwdConfirm.Enabled = false;
			newPasswordTextBoxWndPwd.Text = "";
			nonLocalizedTextBoxNewPwd.Text = "";
			nonLocalizedTextBoxNewPwdConfirm.Text = "";
			currentSynchroPasswordLength = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateUserForm));
			this.changeButton = new System.Windows.Forms.Button();
			this.labelOutputBoard1 = new LabelOutputBoard();
			this.labelWndPwd = new System.Windows.Forms.Label();
			this.userAndPassword1 = new UserAndPassword();
			this.newPasswordTextBoxWndPwd = new NonLocalizedTextBox();
			this.selChangePwd = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.nonLocalizedTextBoxNewPwd = new NonLocalizedTextBox();
			this.labelNewPwd = new System.Windows.Forms.Label();
			this.nonLocalizedTextBoxNewPwdConfirm = new NonLocalizedTextBox();
			this.labelNewPwdConfirm = new System.Windows.Forms.Label();
			this.selSyncroPwd = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// changeButton
			// 
			resources.ApplyResources(this.changeButton, "changeButton");
			this.changeButton.Name = "changeButton";
			this.changeButton.UseVisualStyleBackColor = true;
			this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
			// 
			// labelOutputBoard1
			// 
			resources.ApplyResources(this.labelOutputBoard1, "labelOutputBoard1");
			this.labelOutputBoard1.Name = "labelOutputBoard1";
			// 
			// labelWndPwd
			// 
			resources.ApplyResources(this.labelWndPwd, "labelWndPwd");
			this.labelWndPwd.Name = "labelWndPwd";
			// 
			// userAndPassword1
			// 
			this.userAndPassword1.Browsable = false;
			resources.ApplyResources(this.userAndPassword1, "userAndPassword1");
			this.userAndPassword1.Name = "userAndPassword1";
			this.userAndPassword1.WindowPassword = false;
			this.userAndPassword1.InputChanged += new System.EventHandler(this.userAndPassword1_InputChanged);
			// 
			// newPasswordTextBoxWndPwd
			// 
			resources.ApplyResources(this.newPasswordTextBoxWndPwd, "newPasswordTextBoxWndPwd");
			this.newPasswordTextBoxWndPwd.Name = "newPasswordTextBoxWndPwd";
			this.newPasswordTextBoxWndPwd.Enter += new System.EventHandler(this.newPasswordTextBoxWndPwd_Enter);
			this.newPasswordTextBoxWndPwd.Leave += new System.EventHandler(this.newPasswordTextBoxWndPwd_Leave);
			this.newPasswordTextBoxWndPwd.TextChanged += new System.EventHandler(this.newPasswordTextBox_TextChanged);
			// 
			// selChangePwd
			// 
			resources.ApplyResources(this.selChangePwd, "selChangePwd");
			this.selChangePwd.ForeColor = System.Drawing.SystemColors.ControlText;
			this.selChangePwd.Name = "selChangePwd";
			this.selChangePwd.TabStop = true;
			this.selChangePwd.UseVisualStyleBackColor = true;
			this.selChangePwd.CheckedChanged += new System.EventHandler(this.selChangePwd_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.nonLocalizedTextBoxNewPwd);
			this.groupBox1.Controls.Add(this.labelNewPwd);
			this.groupBox1.Controls.Add(this.nonLocalizedTextBoxNewPwdConfirm);
			this.groupBox1.Controls.Add(this.labelNewPwdConfirm);
			this.groupBox1.Controls.Add(this.selSyncroPwd);
			this.groupBox1.Controls.Add(this.selChangePwd);
			this.groupBox1.Controls.Add(this.newPasswordTextBoxWndPwd);
			this.groupBox1.Controls.Add(this.labelWndPwd);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.ForeColor = System.Drawing.Color.Black;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// nonLocalizedTextBoxNewPwd
			// 
			resources.ApplyResources(this.nonLocalizedTextBoxNewPwd, "nonLocalizedTextBoxNewPwd");
			this.nonLocalizedTextBoxNewPwd.Name = "nonLocalizedTextBoxNewPwd";
			this.nonLocalizedTextBoxNewPwd.Enter += new System.EventHandler(this.newPasswordTextBox_Enter);
			this.nonLocalizedTextBoxNewPwd.Leave += new System.EventHandler(this.newPasswordTextBox_Leave);
			this.nonLocalizedTextBoxNewPwd.TextChanged += new System.EventHandler(this.newPasswordTextBox_TextChanged);
			// 
			// labelNewPwd
			// 
			resources.ApplyResources(this.labelNewPwd, "labelNewPwd");
			this.labelNewPwd.Name = "labelNewPwd";
			// 
			// nonLocalizedTextBoxNewPwdConfirm
			// 
			resources.ApplyResources(this.nonLocalizedTextBoxNewPwdConfirm, "nonLocalizedTextBoxNewPwdConfirm");
			this.nonLocalizedTextBoxNewPwdConfirm.Name = "nonLocalizedTextBoxNewPwdConfirm";
			this.nonLocalizedTextBoxNewPwdConfirm.Enter += new System.EventHandler(this.nonLocalizedTextBoxNewPwdConfirm_Enter);
			this.nonLocalizedTextBoxNewPwdConfirm.Leave += new System.EventHandler(this.nonLocalizedTextBoxNewPwdConfirm_Leave);
			this.nonLocalizedTextBoxNewPwdConfirm.TextChanged += new System.EventHandler(this.newPasswordTextBox_TextChanged);
			// 
			// labelNewPwdConfirm
			// 
			resources.ApplyResources(this.labelNewPwdConfirm, "labelNewPwdConfirm");
			this.labelNewPwdConfirm.Name = "labelNewPwdConfirm";
			// 
			// selSyncroPwd
			// 
			resources.ApplyResources(this.selSyncroPwd, "selSyncroPwd");
			this.selSyncroPwd.ForeColor = System.Drawing.SystemColors.ControlText;
			this.selSyncroPwd.Name = "selSyncroPwd";
			this.selSyncroPwd.TabStop = true;
			this.selSyncroPwd.UseVisualStyleBackColor = true;
			this.selSyncroPwd.CheckedChanged += new System.EventHandler(this.selChangePwd_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.userAndPassword1);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.ForeColor = System.Drawing.Color.Black;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// UpdateUserForm
			// 
			this.AcceptButton = this.changeButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.labelOutputBoard1);
			this.Controls.Add(this.changeButton);
			this.Name = "UpdateUserForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdateUserForm_FormClosed);
			this.InputLanguageChanged += new System.Windows.Forms.InputLanguageChangedEventHandler(this.UpdateUserForm_InputLanguageChanged);
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.UpdateUserForm_HelpButtonClicked);
			this.Activated += new System.EventHandler(this.UpdateUserForm_Activated);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void changeButton_Click(object sender, System.EventArgs e)
		{
            TdmProxy.UserAccount user = userAndPassword1.User;
			user.makeSidValid();
			int       errCode = 0;
			string password = "";
			if(selSyncroPwd.Checked == true)
			{
				// Text over PasswordMaximumLength is rejected before Windows is asked to
				// authenticate it.
				if((int)PasswordMaximumLength < newPasswordTextBoxWndPwd.Text.Length)
				{
					SetError(Resource.strErrorWinPwdTooLong);
					newPasswordTextBoxWndPwd.Focus();
					newPasswordTextBoxWndPwd.SelectAll();
					return;
				}
				else if(false == TdmProxy.UserUtil.AuthenticateUser(user, newPasswordTextBoxWndPwd.Text, ref errCode))
				{
					// A nonzero errCode is shown as the Win32 system message for that code. A zero
					// code means authentication failed without one, so a generic message is shown.
					if(errCode != 0)
					{
						System.ComponentModel.Win32Exception w32e = new System.ComponentModel.Win32Exception(errCode);
						SetError(w32e.Message);
					}
					else
						SetError(Resource.strErrorInvalidWindowsPwd);
					newPasswordTextBoxWndPwd.Focus();
					newPasswordTextBoxWndPwd.SelectAll();
					return;
				}
				// In sync mode the new drive password is the verified Windows password itself.
				password = newPasswordTextBoxWndPwd.Text;
			}
			else
			{
				// This is an exact, case-sensitive comparison. Empty boxes never reach this point,
				// because isSelChangePwdDataValid keeps the button disabled.
				if(nonLocalizedTextBoxNewPwd.Text != nonLocalizedTextBoxNewPwdConfirm.Text)
				{
					SetError(Resource.strErrorPwdNoMatch);
					nonLocalizedTextBoxNewPwd.Focus();
					nonLocalizedTextBoxNewPwd.SelectAll();
					return;
				}
				password = nonLocalizedTextBoxNewPwd.Text;
			}

			TdmProxy.UserAccount[] admins;
			// Membership is decided by Equals against each returned admin. With no match the
			// account takes the ChangePassword path.
			contextDrive.GetUsers(TdmProxy.AcccountType.Admin, out admins);
			bool isAdmin = false;
			foreach(TdmProxy.UserAccount a in admins)
			{
				if(a.Equals(user))
				{
					isAdmin = true;
					break;
				}
			}

			uint rc = 0;
			if(isAdmin)
			{
				// The form is disabled only for the duration of the drive call and re-enabled
				// right after it.
				this.Enabled = false;
				// The same account is passed as both the old and new account, with the current
				// password from userAndPassword1 and the sync flag last.
				rc = contextDrive.ChangeAdminAccount(
					user,
					userAndPassword1.Password,
					user,
					password,
                    selSyncroPwd.Checked);
				this.Enabled = true;
				if (rc == 0)
				{
					// After a successful admin change a backup step runs on the same drive. If
					// doButtonAction returns true, the account and new password (as a
					// SecureString) are added and the step reports to this form's board.
					Wizard_BackupStep step = new Wizard_BackupStep();
					step.connectContextDrive(contextDrive);
					if (step.doButtonAction())
					{
						step.addPasswordPair(new UserPasswordPair(user, TdmUtil.SecureStringUtil.StringToSecureString(password)));
						step.done(getBoard());
					}
				}
			}
			else
			{
				this.Enabled = false;
				// The last argument is the reverse of the admin path: false in sync mode and true
				// in change mode.
				if(selSyncroPwd.Checked == true)
					rc = contextDrive.ChangePassword(
						user,
						userAndPassword1.Password,
						user,
						password,
						false);
				else
					rc = contextDrive.ChangePassword(
						user,
                        userAndPassword1.Password,
						user,
						password,
						true);
				this.Enabled = true;
			}

			if (rc == 0)
			{
                CustomErrorMessage.ShowErr(Resource.strSuccessOwnPwdChanged, Resource.strApplication);

				this.DialogResult = DialogResult.OK;
				return;
			}
			else if(!OutputReturnCode(rc))
			{
				SetError(Resource.strErrorInvalidPwd);
			}

			// A code matching the translated DriveBlocked value closes the form with Abort. Any
			// other failure keeps it open with focus back on the account control.
			if(rc == PopupOutputBoard.translateErrorCode(TdmProxy.DriveReturnCode.DriveBlocked))
			{
				this.DialogResult = DialogResult.Abort;
				return;
			}

			userAndPassword1.FocusControl();
		}

		private void userAndPassword1_InputChanged(object sender, System.EventArgs e)
		{
			SetMessage("");
			// The reset runs only while no mode is picked, so editing the account after choosing a
			// mode leaves the new-password boxes as they are.
			if ((userAndPassword1.IsDataValid == true)
				&& (selChangePwd.Checked == false)&& (selSyncroPwd.Checked == false))
			{
				selChangePwd.Enabled = true;
				selSyncroPwd.Enabled = true;
				newPasswordTextBoxWndPwd.Enabled = false;
				nonLocalizedTextBoxNewPwd.Enabled = false;
				nonLocalizedTextBoxNewPwdConfirm.Enabled = false;
				labelNewPwd.Enabled = false;
				labelNewPwdConfirm.Enabled = false;
				labelWndPwd.Enabled  = false;
				newPasswordTextBoxWndPwd.Text = "";
				nonLocalizedTextBoxNewPwd.Text = "";
				nonLocalizedTextBoxNewPwdConfirm.Text = "";
			}
			
			updateChangeButton();
		}
		
		private void UpdateUserForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ShowIcon = false;
			e.Cancel = true;
			Help help = new Help();
			help.ShowHelp(this, helpEnum.showHelpFile);
		}

		private void UpdateUserForm_Activated(object sender, System.EventArgs e)
		{
			userAndPassword1.FocusControl();
		}


		private void UpdateUserForm_InputLanguageChanged(object sender, System.Windows.Forms.InputLanguageChangedEventArgs e)
		{
			NonLocalizedTextBoxHelper.InputLanguageChanged();
		}

		private void UpdateUserForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}
		/// <summary>
		/// Wired only to nonLocalizedTextBoxNewPwd. English input is required while focused, and
		/// the paired Leave handler calls AllowLocale.
		/// </summary>
		private void newPasswordTextBox_Enter(object sender, System.EventArgs e)
		{
			if (nonLocalizedTextBoxNewPwd.Text != "")
				nonLocalizedTextBoxNewPwd.SelectAll();
			NonLocalizedTextBoxHelper.RequireEnglish();
		}

		private void newPasswordTextBox_Leave(object sender, System.EventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}

		private void newPasswordTextBox_TextChanged(object sender, System.EventArgs e)
		{
			SetMessage("");
			updateChangeButton();
			// All three boxes share this handler, but the check looks only at the Windows-password
			// box. With a maximum of N, going from N characters to N+1 in one edit raises the
			// error once. A later edit sees a stored length of N+1 and does not raise it again.
			if ((currentSynchroPasswordLength == (int)PasswordMaximumLength) && (newPasswordTextBoxWndPwd.Text.Length == ((int)PasswordMaximumLength + 1)))
			{
				SetError(Resource.strErrorWinPwdTooLong);
				newPasswordTextBoxWndPwd.Focus();
				newPasswordTextBoxWndPwd.SelectAll();
			}
			// Stored after the check so the next event compares against this edit's length.
			currentSynchroPasswordLength = newPasswordTextBoxWndPwd.Text.Length;
		}

		private void updateChangeButton()
		{
			// Both conditions are needed: valid account data and complete input for whichever mode
			// is checked.
			changeButton.Enabled = (userAndPassword1.IsDataValid == true) && isChangeDataValid();
		}

		private bool isChangeDataValid()
		{
			return isSelChangePwdDataValid() || isSelSyncroPwdDataValid();
		}

		private bool isSelChangePwdDataValid()
		{
			bool retVal = false;
			if (selChangePwd.Checked)
			{
				// Only non-emptiness is required here; whether the two entries match is checked
				// when the button is clicked.
				retVal = (nonLocalizedTextBoxNewPwd.Text != "") && (nonLocalizedTextBoxNewPwdConfirm.Text != "");
			}
			return retVal;
		}

		private bool isSelSyncroPwdDataValid()
		{
			bool retVal = false;
			if (selSyncroPwd.Checked)
			{
				// For example, with a maximum of N, an empty box or one holding N+1 characters
				// keeps the button disabled.
				retVal = (newPasswordTextBoxWndPwd.Text != "") && (newPasswordTextBoxWndPwd.Text.Length <= (int)PasswordMaximumLength);
			}
			return retVal;
		}

		/// <summary>
		/// Both radios use this handler, so it runs for the one being unchecked and the one being
		/// checked. Each run clears all three boxes and disables the button until new text arrives.
		/// </summary>
		private void selChangePwd_CheckedChanged(object sender, System.EventArgs e)
		{
			SetMessage("");
			changeButton.Enabled = false;
			currentSynchroPasswordLength = 0;
			if (selChangePwd.Checked == true)
			{
				newPasswordTextBoxWndPwd.Enabled = false;
				nonLocalizedTextBoxNewPwd.Enabled = true;
				nonLocalizedTextBoxNewPwdConfirm.Enabled = true;
				newPasswordTextBoxWndPwd.Text = "";
				nonLocalizedTextBoxNewPwd.Text = "";
				nonLocalizedTextBoxNewPwdConfirm.Text = "";
				labelNewPwd.Enabled = true;
				labelNewPwdConfirm.Enabled = true;
				labelWndPwd.Enabled = false;
			}
			else if(selSyncroPwd.Checked == true)
			{
				newPasswordTextBoxWndPwd.Enabled = true;
				nonLocalizedTextBoxNewPwd.Enabled = false;
				nonLocalizedTextBoxNewPwdConfirm.Enabled = false;
				newPasswordTextBoxWndPwd.Text = "";
				nonLocalizedTextBoxNewPwd.Text = "";
				nonLocalizedTextBoxNewPwdConfirm.Text = "";
				labelNewPwd.Enabled = false;
				labelNewPwdConfirm.Enabled = false;
				labelWndPwd.Enabled  = true;
			}
		}

		/// <summary>
		/// Entering selects any existing text so typing replaces it, then requires English input
		/// until Leave.
		/// </summary>
		private void nonLocalizedTextBoxNewPwdConfirm_Enter(object sender, System.EventArgs e)
		{
			if (nonLocalizedTextBoxNewPwdConfirm.Text != "")
				nonLocalizedTextBoxNewPwdConfirm.SelectAll();
			NonLocalizedTextBoxHelper.RequireEnglish();
		}

		private void nonLocalizedTextBoxNewPwdConfirm_Leave(object sender, System.EventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}

		private void newPasswordTextBoxWndPwd_Enter(object sender, System.EventArgs e)
		{
			if (newPasswordTextBoxWndPwd.Text != "")
				newPasswordTextBoxWndPwd.SelectAll();
			NonLocalizedTextBoxHelper.RequireEnglish();
		}

		private void newPasswordTextBoxWndPwd_Leave(object sender, System.EventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}
	}
}

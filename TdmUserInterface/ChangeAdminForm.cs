/*
 * Shows a dialog that collects an account and a confirmed password through a
 * UserAndPasswordWithConfirm control and hands them back through User and Password. The
 * constructor preloads the account, and the caller may pass a password scheme with setPwdScheme
 * before showing the form. Each input change clears the message and enables addButton when
 * IsDataValid is true. A successful click copies the values out and sets DialogResult to OK.
 */
using System;
using System.Windows.Forms;
using System.Resources;

namespace TdmUserInterface
{
	public class ChangeAdminForm : NiceOutputForm
	{
		private TdmProxy.UserAccount user;
		/// <summary>
		/// Set only after a confirmed click, so it stays null if the dialog closes any other way.
		/// </summary>
		private string password;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button addButton;
		private LabelOutputBoard labelOutputBoard1;
		private UserAndPasswordWithConfirm userAndPassword1;

		public TdmProxy.UserAccount User
		{
			get
			{
				return user;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
		}

		public ChangeAdminForm(TdmProxy.UserAccount user)
		{
			InitializeComponent();
			this.user = user;
			userAndPassword1.setUser(user);
		}

		public void setPwdScheme(TdmProxy.PwdEncScheme scheme)
		{
			userAndPassword1.setPwdScheme(scheme);
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			// The button follows IsDataValid, but the two passwords' agreement (IsConfirmed) is
			// checked only here, so a mismatch is reported on click.
			if (!userAndPassword1.IsConfirmed)
			{
				SetError(Resource.strErrorPwdNoMatch);
				userAndPassword1.FocusControl();
				return;
			}
			
			user = userAndPassword1.User;
			password = userAndPassword1.Password;
			// The password is copied to the field before the control is cleared, so Password still
			// returns it after the dialog closes.
			userAndPassword1.ClearPassword();
			this.DialogResult = DialogResult.OK;
		}

		private void userAndPassword1_InputChanged(object sender, System.EventArgs e)
		{
			SetMessage("");
			addButton.Enabled = userAndPassword1.IsDataValid;
		}
		
		private void ChangeAdminForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ShowIcon = false;
			// Cancelling the event suppresses the default help-cursor mode and shows the help file
			// instead.
			e.Cancel = true;
			Help help = new Help();
			help.ShowHelp(this, helpEnum.showHelpFile);
		}

		private void ChangeAdminForm_Activated(object sender, System.EventArgs e)
		{
			userAndPassword1.FocusControl();
		}

		private void ChangeAdminForm_InputLanguageChanged(object sender, System.Windows.Forms.InputLanguageChangedEventArgs e)
		{
			NonLocalizedTextBoxHelper.InputLanguageChanged();
		}

		private void ChangeAdminForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeAdminForm));
			this.label1 = new System.Windows.Forms.Label();
			this.addButton = new System.Windows.Forms.Button();
			this.labelOutputBoard1 = new LabelOutputBoard();
			this.userAndPassword1 = new UserAndPasswordWithConfirm();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// addButton
			// 
			this.addButton.AccessibleDescription = null;
			this.addButton.AccessibleName = null;
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.BackgroundImage = null;
			this.addButton.Font = null;
			this.addButton.Name = "addButton";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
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
			this.userAndPassword1.Browsable = true;
			this.userAndPassword1.Font = null;
			this.userAndPassword1.Name = "userAndPassword1";
			this.userAndPassword1.WindowPassword = false;
			this.userAndPassword1.InputChanged += new System.EventHandler(this.userAndPassword1_InputChanged);
			// 
			// ChangeAdminForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BackgroundImage = null;
			this.Controls.Add(this.userAndPassword1);
			this.Controls.Add(this.labelOutputBoard1);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.label1);
			this.Font = null;
			this.Icon = null;
			this.Name = "ChangeAdminForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ChangeAdminForm_FormClosed);
			this.InputLanguageChanged += new System.Windows.Forms.InputLanguageChangedEventHandler(this.ChangeAdminForm_InputLanguageChanged);
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ChangeAdminForm_HelpButtonClicked);
			this.Activated += new System.EventHandler(this.ChangeAdminForm_Activated);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}
}

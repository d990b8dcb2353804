using System;
using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// Collects a new drive password for a user that the administrator resets; after OK the
	/// caller reads it through Password.
	/// </summary>
	public class ResetUserForm : NiceOutputForm
	{
		private string password;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button okButton;
		private UserAndPasswordWithConfirm userAndPasswordWithConfirm1;

		public ResetUserForm(TdmProxy.UserAccount user)
		{
			InitializeComponent();
			this.label1.Text = Resource.strMessageCreateNewDrivePwd;
			userAndPasswordWithConfirm1.setUser(user);
			okButton.Enabled = false;
		}

		public void setPwdScheme(TdmProxy.PwdEncScheme scheme)
		{
			userAndPasswordWithConfirm1.setPwdScheme(scheme);
		}

		/// <summary>
		/// Stays null until the dialog is accepted with OK.
		/// </summary>
		public string Password
		{
			get
			{
				return password;
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			if (!userAndPasswordWithConfirm1.IsConfirmed)
			{
				SetError(Resource.strErrorPwdNoMatch);
				userAndPasswordWithConfirm1.ClearPassword();
				return;
			}
			password = userAndPasswordWithConfirm1.Password;
			this.DialogResult = DialogResult.OK;
		}

		private void userAndPasswordWithConfirm1_InputChanged(object sender, EventArgs e)
		{
			okButton.Enabled = userAndPasswordWithConfirm1.IsDataValid;
		}

		private void ResetUserForm_Activated(object sender, EventArgs e)
		{
			userAndPasswordWithConfirm1.FocusControl();
		}

		private void ResetUserForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResetUserForm));
			this.label1 = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.userAndPasswordWithConfirm1 = new TdmUserInterface.UserAndPasswordWithConfirm();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// userAndPasswordWithConfirm1
			// 
			this.userAndPasswordWithConfirm1.Browsable = false;
			resources.ApplyResources(this.userAndPasswordWithConfirm1, "userAndPasswordWithConfirm1");
			this.userAndPasswordWithConfirm1.Name = "userAndPasswordWithConfirm1";
			this.userAndPasswordWithConfirm1.WindowPassword = false;
			this.userAndPasswordWithConfirm1.InputChanged += new System.EventHandler(this.userAndPasswordWithConfirm1_InputChanged);
			// 
			// ResetUserForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.userAndPasswordWithConfirm1);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label1);
			this.Name = "ResetUserForm";
			this.Activated += new System.EventHandler(this.ResetUserForm_Activated);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ResetUserForm_FormClosed);
			this.ResumeLayout(false);
		}
	}
}

/*
 * A dialog that checks a Windows account and password entered in the embedded UserAndPassword
 * control. OK calls UserUtil.AuthenticateUser. On failure it shows the Win32 message for a nonzero
 * code or a generic invalid-password text, and it refocuses the input; on success it sets
 * DialogResult.OK. Layout changes go to NonLocalizedTextBoxHelper.InputLanguageChanged, and
 * closing calls AllowLocale, which restores the layout saved by RequireEnglish.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TdmUserInterface
{
	public class WindowsPasswordForm : NiceOutputForm
	{
		private IContainer components;
		private UserAndPassword userAndPassword1;
		private Button okButton;
		private int authenticateCount = 0;

		override protected void Dispose(Boolean disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowsPasswordForm));
			this.userAndPassword1 = new TdmUserInterface.UserAndPassword();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// userAndPassword1
			// 
			this.userAndPassword1.AccessibleDescription = null;
			this.userAndPassword1.AccessibleName = null;
			resources.ApplyResources(this.userAndPassword1, "userAndPassword1");
			this.userAndPassword1.BackgroundImage = null;
			this.userAndPassword1.Browsable = false;
			this.userAndPassword1.Font = null;
			this.userAndPassword1.Name = "userAndPassword1";
			this.userAndPassword1.WindowPassword = true;
			// 
			// okButton
			// 
			this.okButton.AccessibleDescription = null;
			this.okButton.AccessibleName = null;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.BackgroundImage = null;
			this.okButton.Font = null;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// WindowsPasswordForm
			// 
			this.AcceptButton = this.okButton;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.userAndPassword1);
			this.Font = null;
			this.Icon = null;
			this.Name = "WindowsPasswordForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WindowsPasswordForm_FormClosed);
			this.InputLanguageChanged += new System.Windows.Forms.InputLanguageChangedEventHandler(this.WindowsPasswordForm_InputLanguageChanged);
			this.Activated += new System.EventHandler(this.WindowsPasswordForm_Activated);
			this.ResumeLayout(false);

		}

		public WindowsPasswordForm() {
			InitializeComponent();
		}

		public TdmProxy.UserAccount User {
			get {
				return this.userAndPassword1.User;
			}
			set {
				this.userAndPassword1.setUser(value);
			}
		}

		private void okButton_Click(object sender, EventArgs e) {
			// Post-increment: the first four clicks see counts 0 to 3, so only the fifth and later
			// clicks exceed 3 and set Cancel.
			if (authenticateCount++ > 3)
				this.DialogResult = DialogResult.Cancel;
			
			int errorCode = 0;
			if (!TdmProxy.UserUtil.AuthenticateUser(userAndPassword1.User, userAndPassword1.Password, ref errorCode)) {
				if (errorCode != 0) {
					// gather detail information from Win32Exception
					System.ComponentModel.Win32Exception newE = new System.ComponentModel.Win32Exception(errorCode);

					this.SetError(newE.Message);
				} else {
					this.SetError(Resource.strErrorInvalidWindowsPwd);
				}

				userAndPassword1.FocusControl();
				return;
			}

			this.DialogResult = DialogResult.OK;
		}

		private void WindowsPasswordForm_Activated(object sender, EventArgs e)
		{
			this.userAndPassword1.FocusControl();
		}

		private void WindowsPasswordForm_InputLanguageChanged(object sender, System.Windows.Forms.InputLanguageChangedEventArgs e)
		{
			NonLocalizedTextBoxHelper.InputLanguageChanged();
		}

		private void WindowsPasswordForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}
	}
}

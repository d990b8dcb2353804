/*
 * Collects a user name and password for a drive and, unless ValidateUser is false, checks them
 * against that drive before the dialog closes. The OK button is enabled only while the input
 * control reports valid data, and every input change checks this again. The OK handler sets
 * DialogResult OK on success and Abort when the drive is blocked; otherwise it shows an error and
 * clears the password so the user can retry. Callers then read User and Password from the closed
 * form.
 */
using System;
using TdmProxy;

namespace TdmUserInterface {
	public class DriveAuthentication : NiceOutputForm {
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.Button okButton;
		protected UserAndPassword userAndPassword1;
		private System.ComponentModel.IContainer components;
		
		private System.Windows.Forms.Panel removeInActualBuildPanel;

		protected override void Dispose(bool disposing) {
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DriveAuthentication));
			this.label1 = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.userAndPassword1 = new UserAndPassword();
			this.removeInActualBuildPanel = new System.Windows.Forms.Panel();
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
			// userAndPassword1
			// 
			this.userAndPassword1.Browsable = true;
			resources.ApplyResources(this.userAndPassword1, "userAndPassword1");
			this.userAndPassword1.Name = "userAndPassword1";
			this.userAndPassword1.WindowPassword = false;
			this.userAndPassword1.InputChanged += new System.EventHandler(this.userAndPassword1_InputChanged);
			// 
			// removeInActualBuildPanel
			// 
			resources.ApplyResources(this.removeInActualBuildPanel, "removeInActualBuildPanel");
			this.removeInActualBuildPanel.Name = "removeInActualBuildPanel";
			this.removeInActualBuildPanel.Click += new System.EventHandler(this.removeInActualBuildPanel_Click);
			// 
			// DriveAuthentication
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.removeInActualBuildPanel);
			this.Controls.Add(this.userAndPassword1);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label1);
			this.Name = "DriveAuthentication";
			this.InputLanguageChanged += new System.Windows.Forms.InputLanguageChangedEventHandler(this.DriveAuthentication_InputLanguageChanged);
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.DriveAuthentication_HelpButtonClicked);
			this.Activated += new System.EventHandler(this.DriveAuthentication_Activated);
			this.VisibleChanged += new System.EventHandler(this.DriveAuthentication_VisibleChanged);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DriveAuthentication_FormClosed);
			this.ResumeLayout(false);

		}

		private TDrive contextDrive;
		private TdmProxy.AcccountType validateType;
		private bool isValidate = true;

		public DriveAuthentication(TDrive contextDrive, bool pwdChanged) {
			this.contextDrive = contextDrive;
			InitializeComponent();
			// InitializeComponent must run first because it creates the controls read here.
			this.okButton.Enabled = this.userAndPassword1.IsDataValid;
			if (pwdChanged) {
				this.label1.Text = Resource.strDrivePasswordChanged;
			}
		}
		public DriveAuthentication(TDrive contextDrive, string label) {
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.contextDrive = contextDrive;
			InitializeComponent();
			this.okButton.Enabled = this.userAndPassword1.IsDataValid;
			this.label1.Text = label;
		}

		public bool ValidateUser {
			get {
				return this.isValidate;
			}
			set {
				this.isValidate = value;
			}
		}
		public TdmProxy.AcccountType AuthType {
			get {
				return this.validateType;
			}
			set {
				this.validateType = value;
			}
		}
		public UserAccount User {
			get {
				return this.userAndPassword1.User;
			}
		}

		public string Password {
			get {
				return this.userAndPassword1.Password;
			}
		}

		private void okButton_Click(object sender, EventArgs e) {
			TopMost = false;
			this.BringToFront();
			// The form is disabled during the synchronous ValidateUser call so no further click or
			// edit arrives mid-check. Only the validating path enables it again.
			this.Enabled = false;
			if (!this.isValidate) {
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				return;
			}

			uint r = this.contextDrive.ValidateUser(this.User, this.Password, this.validateType);
			this.Enabled = true;
			if (r == 0) {
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				return;
			} else if (OutputReturnCode(r)) {
				// continue
			} else {
				this.SetError( Resource.strErrorInvalidPwd );
			}

            // Checked after the error has been shown, so a blocked drive reports its message and
            // then closes with Abort instead of allowing another attempt.
            if (r == PopupOutputBoard.translateErrorCode(DriveReturnCode.DriveBlocked))
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
                return;
            }

			this.userAndPassword1.ClearPassword();
		}

		private void userAndPassword1_InputChanged(object sender, EventArgs e) {
			this.okButton.Enabled = this.userAndPassword1.IsDataValid;
			// Enter submits the form only after the first input change, because AcceptButton is
			// assigned here rather than in the designer code.
			this.AcceptButton = this.okButton;
		}

		private void DriveAuthentication_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e) {
			this.ShowIcon = false;
			// Cancelling the event stops the default help-mode cursor, and the help file is opened
			// instead.
			e.Cancel = true;

			Help help = new Help();
			help.ShowHelp(this, helpEnum.showHelpFile);
		}

		private void DriveAuthentication_Activated(object sender, EventArgs e) {
			this.BringToFront();
			this.userAndPassword1.FocusControl();
		}



		private void removeInActualBuildPanel_Click(object sender, EventArgs e) {
			this.okButton.PerformClick();
		}

		private void DriveAuthentication_InputLanguageChanged(object sender, System.Windows.Forms.InputLanguageChangedEventArgs e) {
			NonLocalizedTextBoxHelper.InputLanguageChanged();
		}

		private void DriveAuthentication_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
			// to restore locale for upcoming app
			NonLocalizedTextBoxHelper.AllowLocale();
		}

		private void DriveAuthentication_VisibleChanged(object sender, EventArgs e) {
			if (Visible) {
				// TopMost is cleared again when OK is clicked.
				TopMost = true;
				BringToFront();
				Focus();
			}
		}
	}
}

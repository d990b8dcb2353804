using System;
using System.Windows.Forms;
using TdmProxy;

namespace TdmUserInterface
{
	/// <summary>
	/// A tab of AdvanceSettingForm: one drive's serial, model, logical drives and state. On the tab
	/// of a partner drive (isMain false) the Unlink button unlinks it from the managed drive with
	/// the administrator's login, and InputChanged tells the form.
	/// </summary>
	public class DriveInfo : UserControl
	{
		private System.Windows.Forms.Label serialLabel;
		private System.Windows.Forms.Label serialValueLabel;
		private System.Windows.Forms.Label modelLabel;
		private System.Windows.Forms.Label modelValueLabel;
		private System.Windows.Forms.Label layoutLabel;
		private System.Windows.Forms.Label layoutValueLabel;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Label statusValueLabel;
		private System.Windows.Forms.Button unlinkButton;

		private TDriveCache mainDrive;
		private UserAccount authorizedUser;
		private string authorizedPass;
		private string serial;

		public event EventHandler InputChanged;

		public DriveInfo()
		{
			InitializeComponent();
		}

		public void setMainContextDrive(TDriveCache mainDrive, UserAccount authorizedUser, string authorizedPass, bool isMain)
		{
			this.mainDrive = mainDrive;
			this.authorizedUser = authorizedUser;
			this.authorizedPass = authorizedPass;
			unlinkButton.Visible = !isMain;
			if (isMain)
			{
				setDriveInfo(mainDrive);
			}
		}

		public void setDriveInfo(TDriveCache drive)
		{
			setDriveInfo(drive.Serial);
			modelValueLabel.Text = drive.Model;
			layoutValueLabel.Text = String.Join(", ", drive.DriveLayout);
			statusValueLabel.Text = (drive.Initialized ? Resource.strStatusInited : Resource.strStatusNotInited) + ", "
				+ (drive.SecurityEnabled ? Resource.strStatusProtected : Resource.strStatusNotProtected);
		}

		/// <summary>
		/// A partner drive that is missing from this computer: only its serial is known.
		/// </summary>
		public void setDriveInfo(string serial)
		{
			this.serial = serial;
			serialValueLabel.Text = serial;
			modelValueLabel.Text = Resource.strNotAvailable;
			layoutValueLabel.Text = Resource.strNotAvailable;
			statusValueLabel.Text = Resource.strNotAvailable;
		}

		private void unlinkButton_Click(object sender, EventArgs e)
		{
			uint rc = mainDrive.RealDrive.Unlink(authorizedUser, authorizedPass, serial);
			if (0 != rc)
			{
				PopupOutputBoard.getInstance().OutputReturnCode(rc);
				return;
			}
			if (InputChanged != null) InputChanged(this, e);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DriveInfo));
			this.serialLabel = new System.Windows.Forms.Label();
			this.serialValueLabel = new System.Windows.Forms.Label();
			this.modelLabel = new System.Windows.Forms.Label();
			this.modelValueLabel = new System.Windows.Forms.Label();
			this.layoutLabel = new System.Windows.Forms.Label();
			this.layoutValueLabel = new System.Windows.Forms.Label();
			this.statusLabel = new System.Windows.Forms.Label();
			this.statusValueLabel = new System.Windows.Forms.Label();
			this.unlinkButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// serialLabel
			// 
			resources.ApplyResources(this.serialLabel, "serialLabel");
			this.serialLabel.Name = "serialLabel";
			// 
			// serialValueLabel
			// 
			resources.ApplyResources(this.serialValueLabel, "serialValueLabel");
			this.serialValueLabel.Name = "serialValueLabel";
			// 
			// modelLabel
			// 
			resources.ApplyResources(this.modelLabel, "modelLabel");
			this.modelLabel.Name = "modelLabel";
			// 
			// modelValueLabel
			// 
			resources.ApplyResources(this.modelValueLabel, "modelValueLabel");
			this.modelValueLabel.Name = "modelValueLabel";
			// 
			// layoutLabel
			// 
			resources.ApplyResources(this.layoutLabel, "layoutLabel");
			this.layoutLabel.Name = "layoutLabel";
			// 
			// layoutValueLabel
			// 
			resources.ApplyResources(this.layoutValueLabel, "layoutValueLabel");
			this.layoutValueLabel.Name = "layoutValueLabel";
			// 
			// statusLabel
			// 
			resources.ApplyResources(this.statusLabel, "statusLabel");
			this.statusLabel.Name = "statusLabel";
			// 
			// statusValueLabel
			// 
			resources.ApplyResources(this.statusValueLabel, "statusValueLabel");
			this.statusValueLabel.Name = "statusValueLabel";
			// 
			// unlinkButton
			// 
			resources.ApplyResources(this.unlinkButton, "unlinkButton");
			this.unlinkButton.Name = "unlinkButton";
			this.unlinkButton.UseVisualStyleBackColor = true;
			this.unlinkButton.Click += new System.EventHandler(this.unlinkButton_Click);
			// 
			// DriveInfo
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.unlinkButton);
			this.Controls.Add(this.statusValueLabel);
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.layoutValueLabel);
			this.Controls.Add(this.layoutLabel);
			this.Controls.Add(this.modelValueLabel);
			this.Controls.Add(this.modelLabel);
			this.Controls.Add(this.serialValueLabel);
			this.Controls.Add(this.serialLabel);
			this.Name = "DriveInfo";
			this.ResumeLayout(false);
		}
	}
}

using System;
using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// Wizard step that asks whether the computer may use standby sleep (S3) with the drive.
	/// Chosen, the drive is initialized with its own password encoding, so that the drive
	/// password can be given on resume; otherwise the computer hibernates instead.
	/// </summary>
	public class Wizard_S3SupportStep : Wizard_Step
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox s3CheckBox;
		private System.Windows.Forms.Label s3StatusLabel;

		public Wizard_S3SupportStep()
		{
			InitializeComponent();
			this.label1.Text = Resource.strMessageSelectStandbySleep;
			s3CheckBox_CheckedChanged(this, EventArgs.Empty);
		}

		public override string GetCaption()
		{
			return Resource.strWizardTagS3;
		}

		public bool supportS3()
		{
			return s3CheckBox.Checked;
		}

		private void s3CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (s3CheckBox.Checked)
				s3StatusLabel.Text = Resource.strMessageStandbySleepAllowed + " " + Resource.strMessageDeselectStandbySleep;
			else
				s3StatusLabel.Text = Resource.strMessageStandbySleepNotAllowed + " " + Resource.strMessageHibernationSelected + " " + Resource.strMessageHibernationRequired2;
			invokeInputChange(sender, e);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard_S3SupportStep));
			this.label1 = new System.Windows.Forms.Label();
			this.s3CheckBox = new System.Windows.Forms.CheckBox();
			this.s3StatusLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// s3CheckBox
			// 
			resources.ApplyResources(this.s3CheckBox, "s3CheckBox");
			this.s3CheckBox.Name = "s3CheckBox";
			this.s3CheckBox.UseVisualStyleBackColor = true;
			this.s3CheckBox.CheckedChanged += new System.EventHandler(this.s3CheckBox_CheckedChanged);
			// 
			// s3StatusLabel
			// 
			resources.ApplyResources(this.s3StatusLabel, "s3StatusLabel");
			this.s3StatusLabel.Name = "s3StatusLabel";
			// 
			// Wizard_S3SupportStep
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.s3StatusLabel);
			this.Controls.Add(this.s3CheckBox);
			this.Controls.Add(this.label1);
			this.Name = "Wizard_S3SupportStep";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

using System;
using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// The uninstaller's warning while a drive is still initialized. Yes lets the uninstall go on,
	/// No or Esc stops it.
	/// </summary>
	public class UninitializeWarning : Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button yesButton;
		private System.Windows.Forms.Button noButton;

		public UninitializeWarning()
		{
			InitializeComponent();
			this.Text = Resource.strApplication;
			this.pictureBox1.Image = Resource.Warning;
			this.label1.Text = Resource.strWarningUninstallWithInitializedDrive;
			this.yesButton.Text = Resource.strYes;
			this.noButton.Text = Resource.strNo;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UninitializeWarning));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.yesButton = new System.Windows.Forms.Button();
			this.noButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// yesButton
			// 
			resources.ApplyResources(this.yesButton, "yesButton");
			this.yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.yesButton.Name = "yesButton";
			this.yesButton.UseVisualStyleBackColor = true;
			// 
			// noButton
			// 
			resources.ApplyResources(this.noButton, "noButton");
			this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.noButton.Name = "noButton";
			this.noButton.UseVisualStyleBackColor = true;
			// 
			// UninitializeWarning
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.CancelButton = this.noButton;
			this.Controls.Add(this.noButton);
			this.Controls.Add(this.yesButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UninitializeWarning";
			this.ShowIcon = false;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}

using System;
using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// First erase confirmation, before EraseWarning2. Continue returns OK, and Cancel or Esc
	/// returns Cancel.
	/// </summary>
	public class EraseWarning1 : Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button proceedButton;

		public EraseWarning1()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EraseWarning1));
			this.label1 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.proceedButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// proceedButton
			// 
			resources.ApplyResources(this.proceedButton, "proceedButton");
			this.proceedButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.proceedButton.Name = "proceedButton";
			this.proceedButton.UseVisualStyleBackColor = true;
			// 
			// EraseWarning1
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.proceedButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EraseWarning1";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}
	}
}

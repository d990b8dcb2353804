namespace TdmUserInterface
{
	partial class Wizard_Policies
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ssoCheckBox = new System.Windows.Forms.CheckBox();
			this.wpsCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// ssoCheckBox
			// 
			this.ssoCheckBox.AutoSize = true;
			this.ssoCheckBox.Location = new System.Drawing.Point(71, 64);
			this.ssoCheckBox.Name = "ssoCheckBox";
			this.ssoCheckBox.Size = new System.Drawing.Size(48, 17);
			this.ssoCheckBox.TabIndex = 0;
			this.ssoCheckBox.Text = "SSO";
			this.ssoCheckBox.UseVisualStyleBackColor = true;
			// 
			// wpsCheckBox
			// 
			this.wpsCheckBox.AutoSize = true;
			this.wpsCheckBox.Location = new System.Drawing.Point(71, 108);
			this.wpsCheckBox.Name = "wpsCheckBox";
			this.wpsCheckBox.Size = new System.Drawing.Size(51, 17);
			this.wpsCheckBox.TabIndex = 1;
			this.wpsCheckBox.Text = "WPS";
			this.wpsCheckBox.UseVisualStyleBackColor = true;
			// 
			// Wizard_Policies
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.wpsCheckBox);
			this.Controls.Add(this.ssoCheckBox);
			this.Name = "Wizard_Policies";
			this.Size = new System.Drawing.Size(492, 212);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.CheckBox ssoCheckBox;
		private System.Windows.Forms.CheckBox wpsCheckBox;
	}
}

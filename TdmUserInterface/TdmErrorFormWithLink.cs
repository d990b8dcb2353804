/*
 * An error dialog showing a caption, a message and a link label. Close sets DialogResult to OK,
 * and with no control box that button is how the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;


namespace TdmUserInterface
{
    public class TdmErrorFormWithLink : Form
    {
        private string link;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button closeFormButton;
        private System.Windows.Forms.Label errorDescriptionLabel;
        private System.Windows.Forms.LinkLabel moreInfoLinkLabel;

        /// <summary>
        /// Runs first so resource text cannot overwrite the caption and message set below.
        /// </summary>
        public TdmErrorFormWithLink(string caption, string message, string link)
        {
            InitializeComponent();
            this.Text = caption;
            this.errorDescriptionLabel.Text = message;
            this.link = link;
        }
        /// <summary>
        /// Starts IExplore.exe with the stored link as its argument and disposes the returned
        /// Process handle at once, without waiting for the browser.
        /// </summary>
        void moreInfoLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (Process.Start("IExplore.exe",link)) {
            }
        }

        void closeFormButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TdmErrorFormWithLink));
            this.closeFormButton = new System.Windows.Forms.Button();
            this.errorDescriptionLabel = new System.Windows.Forms.Label();
            this.moreInfoLinkLabel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // closeFormButton
            // 
            resources.ApplyResources(this.closeFormButton, "closeFormButton");
            this.closeFormButton.Name = "closeFormButton";
            this.closeFormButton.UseVisualStyleBackColor = true;
            this.closeFormButton.Click += new System.EventHandler(this.closeFormButton_Click);
            // 
            // errorDescriptionLabel
            // 
            resources.ApplyResources(this.errorDescriptionLabel, "errorDescriptionLabel");
            this.errorDescriptionLabel.Name = "errorDescriptionLabel";
            // 
            // moreInfoLinkLabel
            // 
            resources.ApplyResources(this.moreInfoLinkLabel, "moreInfoLinkLabel");
            this.moreInfoLinkLabel.Name = "moreInfoLinkLabel";
            this.moreInfoLinkLabel.TabStop = true;
            this.moreInfoLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.moreInfoLinkLabel_LinkClicked);
            // 
            // TdmErrorFormWithLink
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.moreInfoLinkLabel);
            this.Controls.Add(this.errorDescriptionLabel);
            this.Controls.Add(this.closeFormButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TdmErrorFormWithLink";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}

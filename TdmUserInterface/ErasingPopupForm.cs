/*
 * Shows a fixed, topmost popup with a wait cursor, no control box and no taskbar entry, holding
 * one label message. The default constructor sets the title and the erase message from resource
 * strings. The string overload chains to it and then replaces only the label text.
 */
namespace TdmUserInterface
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

    /// <summary>
    /// Summary description for ErasingPopupForm.
    /// </summary>
    public class ErasingPopupForm : System.Windows.Forms.Form
    {
        #region Win Form Init
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label erasingLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && null != components)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErasingPopupForm));
            this.erasingLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // erasingLabel
            // 
            resources.ApplyResources(this.erasingLabel, "erasingLabel");
            this.erasingLabel.Name = "erasingLabel";
            this.erasingLabel.UseWaitCursor = true;
            // 
            // ErasingPopupForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.erasingLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErasingPopupForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.UseWaitCursor = true;
            this.ResumeLayout(false);

        }
        #endregion


        public ErasingPopupForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.Text = Resource.strApplication;
            erasingLabel.Text = Resource.strMessageDriveErase;
        }

        /// <summary>
        /// Runs the default constructor first, so the window title still comes from the application
        /// resource string.
        /// </summary>
        public ErasingPopupForm(string message) : this()
        {
            erasingLabel.Text = message;
        }
    }
}

/*
 * A base dialog that sends messages and errors to the OutputBoard returned by getBoard, which by
 * default is the shared PopupOutputBoard. The form shows the please-wait indicator while it is
 * disabled and dismisses it when it is re-enabled or hidden.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TdmProxy;

namespace TdmUserInterface
{
    public class NiceOutputForm : Form
    {
        public NiceOutputForm()
        {
            InitializeComponent();
        }



        #region outputting stuff
        /// <summary>
        /// Virtual so a subclass can route its output to another board; each helper below calls it
        /// anew.
        /// </summary>
        public virtual OutputBoard getBoard()
        {
            return PopupOutputBoard.getInstance();
        }
        /// <summary>
        /// Clears before appending, so the text replaces rather than adds; with PopupOutputBoard
        /// the clear does nothing and each call becomes a popup.
        /// </summary>
        public void SetMessage(string text)
        {
            getBoard().Clear();
            AppendMessage(text);
        }

        public void AppendMessage(string text)
        {
            getBoard().AppendMessage(text);
        }

        public void SetError(string text)
        {
            getBoard().Clear();
            AppendError(text);
        }



        public Boolean OutputReturnCode(UInt32 retcode)
        {
            return getBoard().OutputReturnCode(retcode);
        }

        public void AppendError(String text)
        {
            getBoard().AppendError(text);
        }
        #endregion

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NiceOutputForm));
            this.SuspendLayout();
            // 
            // NiceOutputForm
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this, "$this");
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NiceOutputForm";
            this.ShowInTaskbar = false;
            this.EnabledChanged += new System.EventHandler(this.NiceOutputForm_EnabledChanged);
            this.VisibleChanged += new System.EventHandler(this.NiceOutputForm_VisibleChanged);
            this.ResumeLayout(false);
        }

        private void NiceOutputForm_EnabledChanged(object sender, EventArgs e)
        {
            if (this.Enabled == true)
                CustomErrorMessage.DoneWait();
            else
                CustomErrorMessage.ShowWait(Resource.strPleaseWait);
        }
        private void NiceOutputForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == false)
                CustomErrorMessage.DoneWait();
        }
    }

}

/*
 * A wizard step that adds drive users one at a time, using the administrator name and password
 * from the connected Wizard_AdminStep. It collects each pair that was added in Users.
 * connectWizardAdmin and setContextDrive must be called before Add is clicked, and load swaps in
 * the board that errors are reported to.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using TdmProxy;
using TdmUtilC;

namespace TdmUserInterface
{
    public class Wizard_AddUserStep : Wizard_Step
    {
        private Wizard_AdminStep adminStep = null;
        private TDrive contextDrive = null;
        private ArrayList users = new ArrayList();
        private OutputBoard output = PopupOutputBoard.getInstance();
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button addButton;
        private UserAndPasswordWithConfirm userAndPasswordWithConfirm1;
        private System.Windows.Forms.CheckBox chForceUser;

        public Wizard_AddUserStep()
        {
            InitializeComponent();
            // Moves addButton into the credential control's own table layout at column 3, row 1,
            // so it sits beside the input fields.
            userAndPasswordWithConfirm1.tableLayoutPanel2.Controls.Add(this.addButton, 3, 1);
            userAndPasswordWithConfirm1.ClearAll();
        }
        public override string GetCaption()
        {
            return (Resource.strWizardTagDriveUser);
        }
        public ArrayList Users
        {
            get { return users; }
        }

        public void connectWizardAdmin(Wizard_AdminStep adminStep)
        {
            this.adminStep = adminStep;
        }
        /// <summary>
        /// Always valid, so the wizard can move on even when no user was added.
        /// </summary>
        public override bool IsDataValid
        {
            get { return true; }
        }

        public void setContextDrive(TDrive contextDrive)
        {
            this.contextDrive = contextDrive;
        }

        public override Boolean load(OutputBoard output)
        {
            this.output = output;
            if (contextDrive != null)
            {
                userAndPasswordWithConfirm1.setPwdScheme(contextDrive.SelectedPasswordEncoding);
                // The expiry checkbox is shown and pre-checked only for
                // PWD_SCHEME_TORRITIX_SCANCODE or when password aging is off.
                if ((contextDrive.SelectedPasswordEncoding == PwdEncScheme.PWD_SCHEME_TORRITIX_SCANCODE) || (!contextDrive.GetPolicy(StaticTool.PolicyType.UserPasswordAging)))
                {
                    this.chForceUser.Checked = true;
                    this.chForceUser.Visible = true;
                }
            }
            userAndPasswordWithConfirm1.FocusControl();
            return true;
        }

        public override IButtonControl acceptButton()
        {
            return addButton;
        }

        private void addButton_Click(System.Object sender, System.EventArgs e)
        {
            output.Clear();
            // Invalid input returns quietly and leaves any message to the credential control. A
            // password that differs from its confirmation reports an error.
            if (!userAndPasswordWithConfirm1.IsDataValid)
            {
                return;
            }

            if (!userAndPasswordWithConfirm1.IsConfirmed)
            {
                output.AppendError(Resource.strErrorPwdNoMatch);
                return;
            }
            UserPasswordPair current = userAndPasswordWithConfirm1.UserPasswordValue;

            // The wait indicator stays up only for the AddUser call, which needs the admin
            // credentials and the drive to be set beforehand.
            CustomErrorMessage.ShowWait(Resource.strPleaseWait);
            current.User.PasswordExpires = chForceUser.Checked;
            uint returnCode = contextDrive.AddUser(adminStep.User,
                    adminStep.Password, current.User, current.getPassword(), AcccountType.User);
            CustomErrorMessage.DoneWait();

            // Zero means success, and only then is the pair recorded in Users.
            if (returnCode == 0)
            {
                users.Add(current);
            }
            else
            {
                // Known codes get their own popup; any other code falls back to the generic
                // user-not-added error.
                if (!output.OutputReturnCode(returnCode))
                {
                    output.AppendError(Resource.strErrorUserNotAdded);
                }
            }

            // The inputs are cleared after both success and failure, so a failed entry must be
            // typed again.
            userAndPasswordWithConfirm1.ClearAll();
            // Resets the expiry box to checked when it is visible and unchecked when it is hidden,
            // matching what load set.
            chForceUser.Checked = chForceUser.Visible;
            userAndPasswordWithConfirm1.FocusControl();

        }

        private void userAndPassword1_InputChanged(object sender, EventArgs e)
        {
            // Add is enabled only while the input is valid, and the change is then passed on to
            // the wizard.
            addButton.Enabled = userAndPasswordWithConfirm1.IsDataValid;
            invokeInputChange(sender, e);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard_AddUserStep));
            this.label1 = new System.Windows.Forms.Label();
            this.addButton = new System.Windows.Forms.Button();
            this.userAndPasswordWithConfirm1 = new UserAndPasswordWithConfirm();
            this.chForceUser = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // userAndPasswordWithConfirm1
            // 
            this.userAndPasswordWithConfirm1.Browsable = true;
            resources.ApplyResources(this.userAndPasswordWithConfirm1, "userAndPasswordWithConfirm1");
            this.userAndPasswordWithConfirm1.Name = "userAndPasswordWithConfirm1";
            this.userAndPasswordWithConfirm1.WindowPassword = false;
            this.userAndPasswordWithConfirm1.InputChanged += new System.EventHandler(this.userAndPassword1_InputChanged);
            // 
            // chForceUser
            // 
            resources.ApplyResources(this.chForceUser, "chForceUser");
            this.chForceUser.Checked = false;
            this.chForceUser.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chForceUser.Name = "chForceUser";
            this.chForceUser.UseVisualStyleBackColor = true;
            this.chForceUser.Visible = false;
            // 
            // Wizard_AddUserStep
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chForceUser);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.userAndPasswordWithConfirm1);
            this.Controls.Add(this.label1);
            this.Name = "Wizard_AddUserStep";
            this.Tag = "";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}

/*
 * Collects the drive administrator's user name and a confirmed password on a wizard page, then
 * initializes the context drive with them and stores recovery data. Other wizard code must pass in
 * the drive, the partner serials and the S3 support step through the setter methods before load
 * and done run, because both read those fields. load applies the drive's password encoding when S3
 * support is on. done checks the input, calls Initialize and then InitializeSuper, and turns their
 * results into messages on the output board. Its return value tells the wizard whether it may move
 * on.
 */
namespace TdmUserInterface
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using System.Windows.Forms;
	using PwdGenerator;
	using TdmProxy;
	using TdmUtilC;
	using TdmUtilC.Hero;

    /// <summary>
    /// Summary description for Wizard_AdminStep.
    /// </summary>
    public class Wizard_AdminStep : Wizard_Step
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private UserAndPasswordWithConfirm userAndPasswordWithConfirm1;

        private TDrive contextDrive;
        /// <summary>
        /// Starts as an empty array, so Initialize gets no partners when setPartnersSerial is never
        /// called.
        /// </summary>
        private string[] partnersSerial = new string[0];
        /// <summary>
        /// While this is null, load leaves the password scheme unchanged and done initializes the
        /// drive without the FDE flag.
        /// </summary>
        private Wizard_S3SupportStep S3supportInfo;
        private Wizard_Policies policies;

        #region Win Form Init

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard_AdminStep));
            this.label1 = new System.Windows.Forms.Label();
            this.userAndPasswordWithConfirm1 = new TdmUserInterface.UserAndPasswordWithConfirm();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // userAndPasswordWithConfirm1
            // 
            this.userAndPasswordWithConfirm1.AccessibleDescription = null;
            this.userAndPasswordWithConfirm1.AccessibleName = null;
            resources.ApplyResources(this.userAndPasswordWithConfirm1, "userAndPasswordWithConfirm1");
            this.userAndPasswordWithConfirm1.BackgroundImage = null;
            this.userAndPasswordWithConfirm1.Browsable = true;
            this.userAndPasswordWithConfirm1.Font = null;
            this.userAndPasswordWithConfirm1.Name = "userAndPasswordWithConfirm1";
            this.userAndPasswordWithConfirm1.WindowPassword = false;
            this.userAndPasswordWithConfirm1.InputChanged += new System.EventHandler(this.userAndPassword1_InputChanged);
            // 
            // Wizard_AdminStep
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.userAndPasswordWithConfirm1);
            this.Controls.Add(this.label1);
            this.Font = null;
            this.Name = "Wizard_AdminStep";
            this.Tag = "";
            this.ResumeLayout(false);

        }
        #endregion

		public Wizard_AdminStep()
        {
            InitializeComponent();
        }

		override public string GetCaption()
        {
            return Resource.strWizardTagAdmin;
        }

        /// <summary>
        /// Reflects only the embedded control's own validity check; whether the password matches
        /// its confirmation is checked separately in done.
        /// </summary>
        public override bool IsDataValid
        {
            get
            {
                return this.userAndPasswordWithConfirm1.IsDataValid;
            }
        }

        public UserAccount User
        {
            get
            {
                return this.userAndPasswordWithConfirm1.User;
            }
        }
        public string Password
        {
            get
            {
                return this.userAndPasswordWithConfirm1.Password;
            }
        }

        public void setContextDrive(TDrive contextDrive)
        {
            this.contextDrive = contextDrive;
        }

        public void setPartnersSerial(string[] selectedDrives)
        {
            this.partnersSerial = selectedDrives;
        }


        /// <summary>
        /// Focuses the input control first. The password scheme switches to the drive's supported
        /// encoding only when the S3 step is set, reports support, and a drive has been set.
        /// Otherwise the control keeps its current scheme. The method always returns true.
        /// </summary>
        public override bool load(OutputBoard output)
        {
            this.userAndPasswordWithConfirm1.FocusControl();
            
            // Init FDE Data
            if (S3supportInfo != null && S3supportInfo.supportS3() && contextDrive != null)
            {
                this.userAndPasswordWithConfirm1.setPwdScheme(this.contextDrive.SupportedPasswordEncoding);
            }
            return true;
        }

        public override bool done(OutputBoard output)
        {
            output.Clear();
            // Rejects a password that doesn't match its confirmation before anything touches the
            // drive.
            if (!this.userAndPasswordWithConfirm1.IsConfirmed)
            {
                output.AppendError(Resource.strErrorPwdNoMatch);
                return false;
            }

            // With no drive set, this returns false without writing any message, so the page just
            // stays put.
            if (contextDrive == null)
            {
                return false;
            }


            // Issue the operation
            
            bool isInitFDE = false;
            if (S3supportInfo != null && S3supportInfo.supportS3())
            {
                isInitFDE = true;
            }
            // The FDE flag follows supportS3 as it reads when done runs, not when load ran.
            uint ret = contextDrive.Initialize(this.User, this.Password, partnersSerial, isInitFDE);
            if (ret != 0)
            {
                TdmEventLog.GetLog().WriteLog("Initialization wizard failed", EventLogEntryType.Warning);
                // An invalid drive state gets one extra event log entry and then falls through to
                // the same false return as the other failures.
                if (ret == PopupOutputBoard.translateErrorCode(DriveReturnCode.E_FDE_INVALID_DRIVE_STATE))
                {
                    TdmEventLog.GetLog().WriteLog("Initialization wizard failed: E_FDE_INVALID_DRIVE_STATE returned", EventLogEntryType.Warning);
                    if (!output.OutputReturnCode(ret))
                    {
                        output.AppendError(Resource.strErrorDriveInitFailed);
                    }
                }
                else if (ret == PopupOutputBoard.translateErrorCode(DriveReturnCode.E_FDE_PLATFORM_REBOOT_REQRD))
                {
                    // A reboot-required code is still reported, but the method returns true, so
                    // the wizard treats initialization as finished and finalization goes on.
                    if (!output.OutputReturnCode(ret))
                    {
                        output.AppendError(Resource.strErrorDriveInitFailed);
                    }
                    return true;
                }
                else
                {
                    if (!output.OutputReturnCode(ret))
                    {
                        output.AppendError(Resource.strErrorDriveInitFailed);
                    }
                }
                // Every other failure puts focus back on the input and returns false, which keeps
                // the user on this page.
                this.userAndPasswordWithConfirm1.FocusControl();
                return false; //stop finalization
            }
            else
            {
                // Set Hero manager parameter if init successfully
                Wave_FDEInfo[] fdeInfo;
                // Runs only after a successful Initialize and uses the same credentials. Its
                // outcome never changes the result: done still returns true.
                ret = contextDrive.InitializeSuper(this.User, this.Password, 32, out fdeInfo);
                if (ret == 0)
                {
                    List<DriveDescription> dlist = new List<DriveDescription>();
                    
                    // Each returned drive record becomes one DriveDescription built from its
                    // model, serial and binary data, and all of them are stored in a single call.
                    foreach (Wave_FDEInfo info in fdeInfo)
                    {
                        dlist.Add(new DriveDescription(info.Model, info.Serial, info.BinaryData));
                    }

                    // A failure to store is logged and its message is shown, but it does not stop
                    // finalization.
                    try
                    {
                        Repository.StoreSuperParameters(dlist.ToArray());
                    }
                    catch (Exception e)
                    {
                        TdmEventLog.GetLog().WriteLog("Failed to create recovery XML", EventLogEntryType.Error);                        
                        if (!output.OutputReturnCode(ret))
                        {
                            output.AppendError(e.Message);
                        }
                    }
                    
                }
                else
                {
                    TdmEventLog.GetLog().WriteLog("Failed to establish Recovery Mechanism", EventLogEntryType.Error);
                    if (!output.OutputReturnCode(ret))
                    {
                        output.AppendError(Resource.strStatusNotEstablished + " Recovery mechanism");
                    }
                }

                return true; // finalization is succeed.
            }
        }

        #region password generation

        private string GenerateRandomPasswordByFilter()
        {
            PasswordGenerator pg = new PasswordGenerator();
            return pg.GetPassword();
        }

        private string GenerateRandomPassword(PwdEncScheme pwdEncScheme)
        {
            TdmPasswordGeneration pg = new TdmPasswordGeneration(pwdEncScheme);
            return pg.GeneratePassword();
        }

        private string EncryptPwd(string password, string encryptKeyStr)
        {
            byte[] key = new byte[16];
            // The key is the first 16 bytes of the SHA-256 hash of the UTF-8 key string, so any
            // string yields a 128-bit key. The same bytes are passed as both key and IV.
            Array.Copy(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(encryptKeyStr)), key, key.Length);

            RC2CryptoServiceProvider rc2CSP = new RC2CryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, rc2CSP.CreateEncryptor(key, key), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(cs);
            // WriteLine adds a line terminator, so the encrypted text includes it. Closing the
            // writer and then the crypto stream flushes the final padded block before ms.ToArray
            // reads the bytes.
            sw.WriteLine(password);
            sw.Close();
            cs.Close();

            byte[] data = ms.ToArray();
            ms.Close();

            return Convert.ToBase64String(data, 0, data.Length);
        }
        #endregion

		#region EventHandlers
		/// <summary>
		/// Hands the embedded control's input change on to invokeInputChange from the base step.
		/// </summary>
		private void userAndPassword1_InputChanged(object sender, EventArgs e)
        {
            invokeInputChange(sender, e);
        }

        internal void setS3SupportInfo(Wizard_S3SupportStep wizard_S3SupportStep1)
        {
            this.S3supportInfo = wizard_S3SupportStep1;
        }

        internal void setPolicies(Wizard_Policies wizard_Policies)
        {
            this.policies = wizard_Policies;
        }
        #endregion
    }
}

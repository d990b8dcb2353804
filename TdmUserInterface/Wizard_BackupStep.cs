/*
 * A wizard page that picks a folder and writes a text backup file there. The file holds the
 * context drive's serial and partner serials, the administrator account and password, the keyboard
 * layout and, when available, the drive's recovery account. The constructor preselects the first
 * removable disk reported by WMI, and the browse button replaces it through a folder dialog. The
 * wizard must supply the drive through connectContextDrive, and credentials through
 * connectWizardAdmin or addPasswordPair, before done runs, because done reads both. done writes
 * messages on the output board and returns false on any failure. An empty path returns true
 * without writing anything.
 */
using System;
using System.Security;
using System.Text;
using System.Windows.Forms;
using TdmProxy;
using Tdm.Utils;

namespace TdmUserInterface
{
    public partial class Wizard_BackupStep : Wizard_Step
    {
        /// <summary>
        /// Win32 error codes used only to get the system's localized message text through
        /// Win32Exception.
        /// </summary>
        private class Win32Error
        {
            public static int PathNotFound = 3;
            public static int AccessDenied = 5;
        };

        /// <summary>
        /// Source of credentials when its data is valid; it takes priority over a pair set through
        /// addPasswordPair.
        /// </summary>
        private Wizard_AdminStep adminStep;
        private UserPasswordPair adminPass = null;
        private TdmProxy.TDrive contextDrive;

        public Wizard_BackupStep()
        {
            InitializeComponent();
            // A WMI failure leaves the path empty, which done accepts as "no backup".
            try
            {
                // DriveType 2 selects removable disks. Only the first result is used: the break
                // stops the loop even if that result has no DeviceID.
                System.Management.ManagementObjectSearcher driveDetector =
                    new System.Management.ManagementObjectSearcher(
                    "SELECT * FROM Win32_LogicalDisk where DriveType = 2");

                foreach (System.Management.ManagementObject driveObject in driveDetector.Get())
                {
                    object driveLetter = driveObject["DeviceID"];
                    if (driveLetter != null)
                    {
                        // For DeviceID E: this sets E:\ as both the dialog's start folder and the
                        // displayed path.
                        this.backupLocation.SelectedPath = driveLetter.ToString() + "\\";
                        this.textBox1.Text = backupLocation.SelectedPath;
                    }
                    break;
                }
            }
            catch (System.Exception) { }
        }

        public override string GetCaption()
        {
            return Resource.strWizardTagBackup;
        }

        /// <summary>
        /// Returns false when the dialog is cancelled, leaving the text unchanged.
        /// </summary>
        public bool doButtonAction()
        {
            if (this.backupLocation.ShowDialog() != DialogResult.OK) return false;
            this.textBox1.Text = this.backupLocation.SelectedPath;
            return true;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            doButtonAction();
        }

        public override bool load(OutputBoard output)
        {
            browseButton.Focus();
            return true;
        }
        public void connectContextDrive(TDrive contextDrive)
        {
            this.contextDrive = contextDrive;
        }

        public void connectWizardAdmin(Wizard_AdminStep adminStep)
        {
            this.adminStep = adminStep;
        }

        public void addPasswordPair(UserPasswordPair pair)
        {
            adminPass = pair;
        }

        public override bool done(OutputBoard output)
        {
            // The trimmed value is written back so that the check and the file path below use the
            // same text.
            this.textBox1.Text = this.textBox1.Text.Trim();
            if (this.textBox1.Text == "" )
            {
                return true;
            }

            try
            {
                // Only existence is checked. DirectoryInfo throws on malformed paths, which is
                // reported as path-not-found, while a SecurityException is reported as access
                // denied.
                System.IO.DirectoryInfo PathInfo = new System.IO.DirectoryInfo( this.textBox1.Text);
                if (!PathInfo.Exists)
                {
                    System.ComponentModel.Win32Exception we = new System.ComponentModel.Win32Exception(Win32Error.PathNotFound);
                    output.AppendMessage( we.Message );
                    return false;
                }
            }
            catch (SecurityException _e)
            {
                System.ComponentModel.Win32Exception we = new System.ComponentModel.Win32Exception(Win32Error.AccessDenied);
                output.AppendMessage( we.Message );
                return false;
            }
            catch (System.Exception ex)
            {
                System.ComponentModel.Win32Exception we = new System.ComponentModel.Win32Exception(Win32Error.PathNotFound);
                output.AppendMessage( we.Message );
                return false;
            }

            // Credentials from the admin step, when valid, replace any pair given through
            // addPasswordPair. With neither, done fails without a message.
            if (adminStep != null && adminStep.IsDataValid)
            {
                adminPass = new UserPasswordPair(adminStep.User, TdmUtil.SecureStringUtil.StringToSecureString(adminStep.Password));
            }
            if (adminPass == null)
                return false;

            string filePath;
            try
            {
                // The name carries the current year, month, day, hour and minute without zero
                // padding, each from a separate DateTime.Now call, so month 3 appears as _3_
                // rather than _03_.
                filePath = this.textBox1.Text + "\\" +
                    "contoso_tdm_backup_" + System.DateTime.Now.Year + "_" +
                    System.DateTime.Now.Month + "_" +
                    System.DateTime.Now.Day + "_" +
                    System.DateTime.Now.Hour + "_" +
                    System.DateTime.Now.Minute + "_" +
                    ".txt";
                UserAccount owner = UserAccount.getCurrent();
                owner.makeSidValid();
                // Builds an ACL with inheritance disabled and inherited rules discarded, holding
                // the single rule that grants full control to the current user's SID.
                System.Security.AccessControl.FileSecurity access = new System.Security.AccessControl.FileSecurity();
                access.SetAccessRuleProtection(true, false);
                access.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(owner.Sid),
                    System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                // Create replaces any existing file with the same name, such as a second backup in
                // the same minute. The returned stream is closed at once, and IniFile does the
                // writing.
                System.IO.File.Create(filePath, 4096, System.IO.FileOptions.None, access).Close();
                IniHandler.IniFile iniFile = new IniHandler.IniFile(filePath);
                // The first entry is the drive's own serial, followed by each partner after a
                // comma and two spaces, for example A,  B,  C.
                string drivePartners = contextDrive.Serial;
                string[] SerialPartners = contextDrive.getPartnersSerial();
                foreach (string s in SerialPartners)
                {
                    drivePartners += ",  " + s;
                }
                iniFile.IniWriteValue("DriveSerial", "DriveSerial", drivePartners);
                iniFile.IniWriteValue("DriveAdmin", "SecurityID", adminPass.User.Sid);
                iniFile.IniWriteValue("DriveAdmin", "Name", adminPass.User.Name);
                iniFile.IniWriteValue("DriveAdmin", "Domain", adminPass.User.Domain);
                iniFile.IniWriteValue("DriveAdmin", "Password", '\"' + adminPass.getPassword() + '\"');
                iniFile.IniWriteValue("KeyBoardLayout", "KeyBoardLayout", getKeyboardLayout());
                string recoveryPasswd = null;
                string recoveryName = null;
                // Both recovery values are fetched with the admin credentials, and the section is
                // written only when both come back non-empty.
                contextDrive.GetRecoveryName(adminPass.User, adminPass.getPassword(), ref recoveryName);
                contextDrive.GetRecoveryPassword( adminPass.User, adminPass.getPassword(), ref recoveryPasswd );
                if (recoveryPasswd != null && recoveryName != null && recoveryPasswd.Length != 0 && recoveryName.Length != 0)
                {
                    iniFile.IniWriteValue("DriveRecovery", "Name", recoveryName);
                    iniFile.IniWriteValue("DriveRecovery", "Password", '\"' + recoveryPasswd + '\"');
                }
            }
            catch (System.Exception ex)
            {
                // The exception text is reported as an error and the step fails. A file already
                // created is not removed here.
                output.AppendError( ex.Message );
                return false;
            }

            // Shown only after every write above has succeeded.
            System.Windows.Forms.MessageBox.Show(Resource.strSuccessBackupComplete, Resource.strApplication);
            return true;
        }

        private string DecryptPwd(string encryptedPassword, string decryptKeyStr)
        {

            // MD5 the textual key into bytes          
            System.Security.Cryptography.MD5CryptoServiceProvider Md5Hasher =
                      new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] cryptingKey = Md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(decryptKeyStr));
            // Prepair decryption
            System.Security.Cryptography.RC2CryptoServiceProvider RC2 = new System.Security.Cryptography.RC2CryptoServiceProvider();


            // Derypt
            System.IO.MemoryStream MemStream = new System.IO.MemoryStream(System.Convert.FromBase64String(encryptedPassword));
            System.Security.Cryptography.CryptoStream CryptStream = new System.Security.Cryptography.CryptoStream(MemStream, RC2.CreateDecryptor(cryptingKey, cryptingKey), System.Security.Cryptography.CryptoStreamMode.Read);
            System.IO.StreamReader StrReciver = new System.IO.StreamReader(CryptStream);
            string decryptedPwd = StrReciver.ReadToEnd();

            // Close everything
            StrReciver.Close();
            CryptStream.Close();
            MemStream.Close();

            // Return the unencrypted string
            return decryptedPwd;
        }

        static string ENGLISHLAYOUT = "00000409";
        static string FRENCHLAYOUT = "0000040C";

        /// <summary>
        /// Returns the layout of the first Win32_Keyboard instance that has one, or ENGLISHLAYOUT
        /// when none does or the query throws.
        /// </summary>
        private string getKeyboardLayout()
        {
            try
            {
                    System.Management.ManagementObjectSearcher keyboardDetector =
                    new System.Management.ManagementObjectSearcher(
                    "SELECT * FROM Win32_Keyboard");

                foreach (System.Management.ManagementObject keyboardObject in keyboardDetector.Get())
                {
                    object keyboardLayout = keyboardObject["layout"];
                    if (keyboardLayout != null)
                    {
                        return keyboardLayout.ToString();
                    }
                }
            }
            catch (System.Exception ) { }
            return Wizard_BackupStep.ENGLISHLAYOUT;
        }

        short[] EN2FR = {
 
            32,  49,  55,  51,  52,  53,  55, 249,  57,  48,  56,  43,  59,  41,  58,  33,
            224, 38, 233,  34,  39,  40,  45, 232,  95, 231,  77, 109,  46,  61,  47, 167,
            50,  81,  66,  67,  68,  69,  70,  71,  72,  73,  74,  75,  76,  63,  78,  79,
            80,  65,  82,  83,  84,  85,  86,  90,  88,  89,  87, 239,  42,  36,  54, 176,
            178, 113,  98,  99, 100, 101, 102, 103, 104, 105, 106, 107, 108,  44, 110, 111,
            112,  97, 114, 115, 116, 117, 118, 122, 120, 121, 119, 239, 181, 163, 178
        };

        private string getStrConversion(string mySecret)
        {
            string mStr = "";
            short[] TMP_TABLEPTR = EN2FR;

            if (getKeyboardLayout().Equals(Wizard_BackupStep.FRENCHLAYOUT) == true)
            {
                TMP_TABLEPTR = EN2FR;
            }
            else
            {
                return mySecret;
            }

            for (int i = 0; i < mySecret.Length; i++)
            {
                if (mySecret[i] <= '~')
                {
                    mStr += (char)TMP_TABLEPTR[mySecret[i] - ' '];
                }
            }
            return mStr;
        }


     private string translatePassword(string password)
        {
            if (!getKeyboardLayout().Equals(FRENCHLAYOUT))
                return password;
            return getStrConversion(password);            
        }

        #region Implementation of Wizard_Step

        /// <summary>
        /// Always true, because an empty path is acceptable and done performs the real checks.
        /// </summary>
        public override bool IsDataValid
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Forwards edits to the base step's input-change notification.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            invokeInputChange(sender, e);
        }
    }
}

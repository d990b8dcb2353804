/*
 * A user control that pairs an account name, typed or picked with a browse dialog, with a password
 * box. The UserAccount and the UserPasswordPair built from it are created on first read and
 * cached. Typing in the user box drops the cached account, and the clear methods drop both caches.
 * Text changes in either box are forwarded to InputChanged subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.DirectoryServices;
using TdmUtil;
using TdmUtilC;
using TdmProxy;


namespace TdmUserInterface
{
	public partial class UserAndPassword : UserControl
	{
		private OutputBoard output = PopupOutputBoard.getInstance();
		/// <summary>
		/// Cached account; null means User builds a new one from the text box on its next read.
		/// </summary>
		private UserAccount user;
		private UserPasswordPair authenticatedUser;

		public UserAndPassword()
		{
			InitializeComponent();
			this.userTextBox.Text = UserAccount.getCurrent().ToString();
		}

		/// <summary>
		/// Only this one scheme changes the password box's length limit; for any other scheme the
		/// limit stays as it was.
		/// </summary>
		public virtual void setPwdScheme(PwdEncScheme scheme)
		{
			if (scheme == PwdEncScheme.PWD_SCHEME_TORRITIX_SCANCODE)
			{
                this.passwordTxt.MaxLength = (int)PasswordLength.TorritixScanCode;
			}
        }

		public OutputBoard HumanOutput
		{
			set{
				output = value;
			}
		}

		/// <summary>
		/// A cached account counts as a user even when the user text box is empty.
		/// </summary>
		public virtual bool IsDataValid
		{
			get
			{
				return ((user != null) || (userTextBox.Text != "")) && (passwordTxt.Text != "");
			}
		}

		#region -  UI components -
		/// <summary>
		/// Hiding the browse button also makes the user box read-only, so the account can then be
		/// changed only from code.
		/// </summary>
		public bool Browsable
		{
			set
			{
				browseButton.Visible = value;
				userTextBox.ReadOnly = !value;
			}
			get
			{
				return browseButton.Visible;
			}
		}
		public bool WindowPassword
		{
			set
			{
				windowLabel.Visible = value;
			}
			get
			{
				return windowLabel.Visible;
			}
		}
		#endregion
		
		#region - Data -

		public UserAccount User
		{
			get
			{
				if (user == null){
					user = new UserAccount(userTextBox.Text);
				}
				return user;
			}
		}
		
		public void setUser(UserAccount user)
		{
			this.user = user;
			this.userTextBox.Text = user.ToString();
		}

		public string Password
		{
			get
			{
				return passwordTxt.Text;
			}
			set
			{
				passwordTxt.Text = value;
			}
		}

		public UserPasswordPair UserPasswordValue
		{
			get
			{
				// The pair is built and cached on first read, so later password edits are not seen
				// until ClearPassword or ClearAll resets it.
				if (authenticatedUser == null)
				{
					authenticatedUser = new UserPasswordPair(this.User, SecureStringUtil.StringToSecureString(passwordTxt.Text));
				}
				return authenticatedUser;
			}
		}

		/// <summary>
		/// Both clear methods reset authenticatedUser, so the next UserPasswordValue read picks up
		/// the new text.
		/// </summary>
		public virtual void ClearPassword()
		{
			authenticatedUser = null;
			passwordTxt.Text = "";
			passwordTxt.Focus();
		}

		public virtual void ClearAll()
		{
			user = null;
			authenticatedUser = null;
			userTextBox.Text = "";
			passwordTxt.Text = "";
			FocusControl();
		}

		public void FocusControl()
		{
			if (userTextBox.Text == "")
			{
				userTextBox.Focus();
			}
			else
			{
				passwordTxt.Focus();
			}
		}

		#endregion

		#region -  TdmProxy.UserAccount input event -
		private EventHandler InputChangedEventHandler;
		public virtual event EventHandler InputChanged
		{
			add{ InputChangedEventHandler = (EventHandler)System.Delegate.Combine(InputChangedEventHandler, value); }
			remove{ InputChangedEventHandler = (EventHandler)System.Delegate.Remove(InputChangedEventHandler, value); }
		}

		#endregion

		#region - UI Events -
		
		private void browseButton_Click(System.Object sender, System.EventArgs e)
		{
			TdmUtilC.UserObjectSelect dlg = new TdmUtilC.UserObjectSelect();
			bool chooseOk = dlg.ShowDialog(true);
			if (chooseOk) {
				// A confirmed dialog without a domain or user name leaves the current account
				// unchanged.
				if ((dlg.DomainName != null) && (dlg.UserName != null)) {
					user = new UserAccount(dlg.UserName, dlg.DomainName, dlg.Sid);
					userTextBox.Text = user.ToString();
					passwordTxt.Focus();
				}
			}
		}

		protected void inputTextChanged(System.Object sender, System.EventArgs e)
		{
			if(InputChangedEventHandler != null)InputChangedEventHandler(this, e);
		}
		
		/// <summary>
		/// Any key press in the user box discards the cached account, so User rebuilds it from the
		/// text.
		/// </summary>
		private void userTextBox_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			this.user = null;
		}

		private void UserAndPassword_VisibleChanged(System.Object sender, System.EventArgs e)
		{
			if (this.Visible){
				passwordTxt.Focus();
			}
		}

		/// <summary>
		/// The password box switches input to English while it has focus and restores the locale on
		/// Leave.
		/// </summary>
		private void passwordTxt_Enter(System.Object sender, System.EventArgs e)
		{
			NonLocalizedTextBoxHelper.RequireEnglish();
			passwordTxt.SelectAll();
		}

		private void passwordTxt_Leave(System.Object sender, System.EventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}

		private void passwordTxt_TextChanged(System.Object sender, System.EventArgs e)
		{
			if(InputChangedEventHandler != null)InputChangedEventHandler(this, e);
		}

		#endregion
	}
}

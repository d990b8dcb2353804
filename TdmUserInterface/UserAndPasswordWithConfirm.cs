using System;
using System.Windows.Forms;
using TdmProxy;

namespace TdmUserInterface
{
	/// <summary>
	/// UserAndPassword with a box that confirms the password. Its data is valid once the confirm
	/// box is filled too; IsConfirmed tells whether the two passwords match.
	/// </summary>
	public class UserAndPasswordWithConfirm : UserAndPassword
	{
		internal System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Label confirmLabel;
		private NonLocalizedTextBox confirmTxt;

		public UserAndPasswordWithConfirm()
		{
			InitializeComponent();
		}

		public bool IsConfirmed
		{
			get
			{
				return Password == confirmTxt.Text;
			}
		}

		public override bool IsDataValid
		{
			get
			{
				return base.IsDataValid && (confirmTxt.Text != "");
			}
		}

		public override void setPwdScheme(PwdEncScheme scheme)
		{
			base.setPwdScheme(scheme);
			if (scheme == PwdEncScheme.PWD_SCHEME_TORRITIX_SCANCODE)
			{
				this.confirmTxt.MaxLength = (int)PasswordLength.TorritixScanCode;
			}
		}

		public override void ClearPassword()
		{
			confirmTxt.Text = "";
			base.ClearPassword();
		}

		public override void ClearAll()
		{
			confirmTxt.Text = "";
			base.ClearAll();
		}

		private void confirmTxt_Enter(System.Object sender, System.EventArgs e)
		{
			NonLocalizedTextBoxHelper.RequireEnglish();
			confirmTxt.SelectAll();
		}

		private void confirmTxt_Leave(System.Object sender, System.EventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserAndPasswordWithConfirm));
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.confirmLabel = new System.Windows.Forms.Label();
			this.confirmTxt = new TdmUserInterface.NonLocalizedTextBox();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.confirmLabel, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.confirmTxt, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// confirmLabel
			// 
			resources.ApplyResources(this.confirmLabel, "confirmLabel");
			this.confirmLabel.Name = "confirmLabel";
			// 
			// confirmTxt
			// 
			resources.ApplyResources(this.confirmTxt, "confirmTxt");
			this.confirmTxt.Name = "confirmTxt";
			this.confirmTxt.TextChanged += new System.EventHandler(this.inputTextChanged);
			this.confirmTxt.Enter += new System.EventHandler(this.confirmTxt_Enter);
			this.confirmTxt.Leave += new System.EventHandler(this.confirmTxt_Leave);
			// 
			// UserAndPasswordWithConfirm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tableLayoutPanel2);
			this.Name = "UserAndPasswordWithConfirm";
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}

using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TdmProxy;
using TdmUserInterface;
using Xunit;

namespace TdmUserInterface.Tests
{
	// Opens each dialog of the drive manager under Xvfb, finds the named controls that its users
	// fill and press, and checks that every named control is laid out inside its parent.
	public class DialogTests : DriveState
	{
		// The manage dialog as the page opens it once the administrator has logged in; it fills
		// its user list on a thread of its own, which must end before the dialog closes.
		class LoggedInSettingForm : AdvanceSettingForm
		{
			public readonly ManualResetEvent UsersShown = new ManualResetEvent(false);

			public LoggedInSettingForm(TDriveCache drive) : base(drive) { }

			protected override bool getAuthorizedUser(bool pwdChanged)
			{
				authorizedUser = new UserAccount("root");
				authorizedPass = "Admin#2024";
				return true;
			}

			protected override void UsersThreadProcInit()
			{
				base.UsersThreadProcInit();
				UsersShown.Set();
			}
		}

		static void Pump(Func<bool> until)
		{
			for (int i = 0; i < 200 && !until(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		static void CheckLayout(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				if (control.Name != "")
				{
					Assert.False(control.Bounds == Rectangle.Empty, control.Name + " is not laid out");
					Assert.True(parent.ClientRectangle.Contains(control.Bounds), control.Name + " " + control.Bounds + " lies outside " + parent.Name + " " + parent.ClientRectangle);
				}
				CheckLayout(control);
			}
		}

		static void Open(Form form, params string[] names)
		{
			int rounds = 0;
			form.Show();
			Pump(() => ++rounds > 5);
			foreach (string name in names)
			{
				Assert.True(form.Controls.Find(name, true).Any(c => c.Visible), form.Name + " shows no " + name);
			}
			CheckLayout(form);
			form.Close();
			form.Dispose();
		}

		[Fact]
		public void EachDialogOpensLaidOut()
		{
			State(s => { });
			TDriveCache[] drives = TDriveCache.GetCacheDrives();
			TDrive drive = drives[0].RealDrive;

			Wizard_Init wizard = new Wizard_Init(drives[1]);
			wizard.Show();
			Open(wizard, "s3CheckBox", "skipButton", "nextButton");
			wizard = new Wizard_Init(drives[1]);
			wizard.Show();
			((Button)wizard.Controls.Find("skipButton", true)[0]).PerformClick();
			Open(wizard, "userTextBox", "passwordTxt", "confirmTxt", "nextButton");

			LoggedInSettingForm settings = new LoggedInSettingForm(drives[0]);
			settings.Show();
			Pump(() => settings.UsersShown.WaitOne(0));
			Open(settings, "driveUsersListView", "addUserButton", "resetPasswordButton", "removeUserButton", "buttonDriveInit", "serialValueLabel", "doneButton");

			Open(new DriveAuthentication(drive, false), "userTextBox", "passwordTxt", "okButton");
			Open(new PrebootUpdateDriveAuthentication(drive), "passwordTxt", "okButton");
			Open(new DriveAuthenticationDuringInstallation(drive), "passwordTxt", "okButton");
			Open(new SimpleUpdateUserForm(drive, UserAccount.getCurrent()), "passwordTxt", "nonLocalizedTextBoxNewPwd", "nonLocalizedTextBoxNewPwdConfirm", "changeButton");
			Open(new UpdateUserForm(drive, UserAccount.getCurrent()), "passwordTxt", "selChangePwd", "selSyncroPwd", "changeButton");
			Open(new AddUserForm(drive, new UserAccount("root"), "Admin#2024"), "userTextBox", "passwordTxt", "confirmTxt", "chForceUser", "addButton");
			Open(new ChangeAdminForm(new UserAccount("root")), "userTextBox", "passwordTxt", "confirmTxt", "addButton");
			Open(new ResetUserForm(new UserAccount("alice")), "passwordTxt", "confirmTxt", "okButton");
			Open(new WindowsPasswordForm(), "passwordTxt", "okButton");
			Open(new EraseWarning1(), "proceedButton", "cancelButton");
			Open(new EraseWarning2(), "proceedButton", "cancelButton");
			Open(new UninitializeWarning(), "yesButton", "noButton");
			Open(new TdmErrorFormWithLink("Trusted Drive Manager", "The provider is missing.", "https://www.example.com/"), "moreInfoLinkLabel", "closeFormButton");
			Open(new ErasingPopupForm(), "erasingLabel");
		}
	}
}

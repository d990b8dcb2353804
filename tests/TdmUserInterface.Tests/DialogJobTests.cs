using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using TdmProxy;
using TdmUtilC.Hero.Storage;
using Xunit;
using PolicyType = TdmUtilC.StaticTool.PolicyType;

namespace TdmUserInterface.Tests
{
	// The jobs that open dialogs, as the page script and the uninstaller call them, each dialog
	// answered as its user would; the drive's state is read back through TDrive.
	public class DialogJobTests : DialogJob
	{
		static TDrive Drive(string serial)
		{
			TDrive.RefreshAll();
			return TDrive.GetTrustedDrives(10).First(d => d.Serial == serial);
		}

		static string[] Users(TDrive drive, AcccountType type)
		{
			UserAccount[] users;
			drive.GetUsers(type, out users);
			return users.Select(user => user.Name).ToArray();
		}

		static string Folder()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tdmui-" + Guid.NewGuid().ToString("N"))).FullName;
		}

		static string Backup(string folder)
		{
			string text = File.ReadAllText(Directory.GetFiles(folder).Single());
			Directory.Delete(folder, true);
			return text;
		}

		static Answer Login(string password)
		{
			return On<DriveAuthentication>(form => { Fill(form, "passwordTxt", password); Press(form, "okButton"); });
		}

		// The folder browser of the backup: the folder chosen, then OK.
		static Answer Browse(string folder)
		{
			return On<Form>(form => form.Controls.OfType<TreeView>().Any(), form =>
			{
				((FolderBrowserDialog)form.GetType().GetField("owner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)).SelectedPath = folder;
				form.Controls.OfType<Button>().First(button => button.Text == "OK").PerformClick();
			});
		}

		[Fact]
		public void InitializeDrive()
		{
			State(s => { });
			string backup = Folder();
			Run(() => new JScriptTunnel().initializeDrive("SED9Z8Y7X6"),
				Step(Text("strWizardTagS3"), wizard => { Find<CheckBox>(wizard, "s3CheckBox").Checked = true; Press(wizard, "nextButton"); }),
				Step(Text("strWizardTagAdmin"), wizard => { Fill(wizard, "passwordTxt", "Admin#1", "confirmTxt", "Admin#1"); Press(wizard, "nextButton"); }),
				Step(Text("strWizardTagDriveUser"), wizard => { Fill(wizard, "userTextBox", "alice", "passwordTxt", "User#1", "confirmTxt", "User#1"); Press(wizard, "addButton"); Press(wizard, "nextButton"); }),
				Step(Text("strWizardTagBackup"), wizard => { Fill(wizard, "textBox1", backup); Press(wizard, "nextButton"); }),
				Message(DialogResult.OK),
				On<Wizard_Init>(wizard => { Find<CheckBox>(wizard, "wpsCheckBox").Checked = true; Press(wizard, "nextButton"); }));

			TDrive drive = Drive("SED9Z8Y7X6");
			Assert.True(drive.Initialized);
			Assert.Equal(PwdEncScheme.PWD_SCHEME_DELL_SCANCODE, drive.SelectedPasswordEncoding);
			Assert.Equal(0u, drive.ValidateUser(new UserAccount("root"), "Admin#1", AcccountType.Admin));
			Assert.Equal(0u, drive.ValidateUser(new UserAccount("alice"), "User#1", AcccountType.User));
			Assert.True(drive.GetPolicy(PolicyType.WINDOWS_PASSWORD_SYNC));
			Assert.False(drive.SSOPolicy);
			string key = (string)XElement.Load(Environment.GetEnvironmentVariable("WMI_STATE_FILE")).Elements("Drive").Last().Attribute("SuperKey");
			DataStore store = new DataStore();
			store.ReadXml(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor", "Trusted Drive", "Repository.xml"));
			Assert.Contains(store.Tables["TrustedDrive"].Rows.Cast<DataStore.TrustedDriveRow>(),
				row => row.SerialNumber == "SED9Z8Y7X6" && BitConverter.ToString(row.RecoveryBlob).Replace("-", "") == key);
			Assert.Equal(new[] { Text("strSuccessBackupComplete") }, Messages);
			Assert.Contains("Password=\"Admin#1\"", Backup(backup));
		}

		// With password aging on and no scan codes the expiry box stays hidden: no user added gets it.
		[Fact]
		public void InitializeDriveWithPasswordAging()
		{
			State(s => s.Add(new XElement("Account", new XAttribute("Name", "bob"), new XAttribute("SID", "S-1-5-21-1-2-3-1014"))));
			Run(() => new JScriptTunnel().initializeDrive("SED9Z8Y7X6"),
				Step(Text("strWizardTagS3"), wizard => Press(wizard, "nextButton")),
				Step(Text("strWizardTagAdmin"), wizard =>
				{
					// Initializing clears the drive's policies: aging is turned on as the users' step opens
					Control step = wizard.Controls.Find("wizard_AddUserStep1", true)[0];
					string file = Environment.GetEnvironmentVariable("WMI_STATE_FILE");
					step.VisibleChanged += delegate
					{
						if (step.Visible)
						{
							XElement state = XElement.Load(file);
							state.Elements("Drive").Last().Add(new XElement("Policy", new XAttribute("Type", (int)PolicyType.UserPasswordAging), new XAttribute("Value", true)));
							state.Save(file);
						}
					};
					Fill(wizard, "passwordTxt", "Admin#1", "confirmTxt", "Admin#1");
					Press(wizard, "nextButton");
				}),
				Step(Text("strWizardTagDriveUser"), wizard =>
				{
					Fill(wizard, "userTextBox", "alice", "passwordTxt", "User#1", "confirmTxt", "User#1");
					Press(wizard, "addButton");
					Fill(wizard, "userTextBox", "bob", "passwordTxt", "Bob#1", "confirmTxt", "Bob#1");
					Press(wizard, "addButton");
					Press(wizard, "skipButton");
				}),
				Step(Text("strWizardTagBackup"), wizard => Press(wizard, "skipButton")),
				On<Wizard_Init>(wizard => Press(wizard, "skipButton")));

			UserAccount[] users;
			Drive("SED9Z8Y7X6").GetUsers(AcccountType.User, out users);
			Assert.Equal(new[] { "alice", "bob" }, users.Select(user => user.Name));
			Assert.DoesNotContain(users, user => user.PasswordExpires);
		}

		[Fact]
		public void ManageDriveUsers()
		{
			State(s => s.Add(new XElement("Account", new XAttribute("Name", "bob"), new XAttribute("SID", "S-1-5-21-1-2-3-1014"))));
			string backup = Folder();
			Run(() => new JScriptTunnel().manageDrive("SED0A1B2C3"),
				Login("Admin#2024"),
				On<AdvanceSettingForm>(form => { Assert.Equal("SED0A1B2C3", Find<Label>(form, "serialValueLabel").Text); Press(form, "addUserButton"); }),
				On<AddUserForm>(form => { Fill(form, "userTextBox", "bob", "passwordTxt", "Bob#1", "confirmTxt", "Bob#1"); Press(form, "addButton"); }),
				On<AdvanceSettingForm>(form => Press(form, "driveUsersListView", "alice", "resetPasswordButton")),
				On<ResetUserForm>(form => { Fill(form, "passwordTxt", "User#2", "confirmTxt", "User#2"); Press(form, "okButton"); }),
				Message(DialogResult.OK),
				On<AdvanceSettingForm>(form => Press(form, "driveUsersListView", "bob", "removeUserButton")),
				Message(DialogResult.Yes),
				Message(DialogResult.OK),
				On<AdvanceSettingForm>(form => Press(form, "driveUsersListView", "root", "removeUserButton")),
				On<ChangeAdminForm>(form => { Fill(form, "passwordTxt", "Admin#3", "confirmTxt", "Admin#3"); Press(form, "addButton"); }),
				Message(DialogResult.OK),
				Browse(backup),
				Message(DialogResult.OK),
				// The list is filled by a thread of its own: done once it shows the drive's users
				On<AdvanceSettingForm>(form => Find<ListView>(form, "driveUsersListView").Items.Cast<ListViewItem>().Select(item => item.Text).SequenceEqual(new[] { "alice", "root" }),
					form => Press(form, "doneButton")));

			TDrive drive = Drive("SED0A1B2C3");
			Assert.Equal(new[] { "alice" }, Users(drive, AcccountType.User));
			Assert.Equal(0u, drive.ValidateUser(new UserAccount("alice"), "User#2", AcccountType.User));
			Assert.Equal(0u, drive.ValidateUser(new UserAccount("root"), "Admin#3", AcccountType.Admin));
			Assert.Equal(new[] { Text("strSuccessUserPwdChanged"), Text("strWarningRemoveUser"), Text("strSuccessUserRemoved"),
				Text("strSuccessDriveAdminChanged"), Text("strSuccessBackupComplete") }, Messages);
			Assert.Contains("Password=\"Admin#3\"", Backup(backup));
		}

		[Fact]
		public void ManageDriveSettings()
		{
			// An update that the drive refuses, its administrator's password changed since the
			// login, leaves the dialog usable.
			State(s => s.Elements("Drive").First().SetAttributeValue("PrebootPending", true));
			Run(() => new JScriptTunnel().manageDrive("SED0A1B2C3"),
				Login("Admin#2024"),
				On<AdvanceSettingForm>(form =>
				{
					State(s =>
					{
						s.Elements("Drive").First().SetAttributeValue("PrebootPending", true);
						s.Elements("Drive").First().Element("User").SetAttributeValue("Password", "Admin#9");
					});
					Press(form, "buttonUpdatePreboot");
				}),
				Message(DialogResult.OK),
				On<AdvanceSettingForm>(form => Press(form, "doneButton")));
			State(s => s.Elements("Drive").First().SetAttributeValue("PrebootPending", true));
			string backup = Folder();
			using (RegistryKey gpo = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Policies\NordaRel\Trusted Drive Manager"))
			{
				foreach (PolicyType policy in new[] { PolicyType.SSO, PolicyType.SYNCH, PolicyType.CACHE_LAST_USER })
					gpo.SetValue(((int)policy).ToString(), 1);
			}
			using (RegistryKey secureLogon = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Policies\Wave Systems Corp\Authentication Manager"))
				secureLogon.DeleteValue("Enable Silent Authentication", false);
			Run(() => new JScriptTunnel().manageDrive("SED0A1B2C3"),
				Login("Admin#2024"),
				On<AdvanceSettingForm>(form => Press(form, "buttonUpdatePreboot")),
				On<AdvanceSettingForm>(form => { Click(form, "enableLockingCheckBox"); Click(form, "windowsSynchCheckBox"); Click(form, "cacheUserCheckBox"); Click(form, "ssoCheckBox"); }),
				Message(DialogResult.No),
				On<AdvanceSettingForm>(form => Press(form, "buttonBackup")),
				Browse(backup),
				Message(DialogResult.OK),
				On<AdvanceSettingForm>(form => Press(form, "doneButton")));
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Policies\NordaRel\Trusted Drive Manager");

			TDrive drive = Drive("SED0A1B2C3");
			uint rc = 0;
			Assert.Equal(PrebootState.NO_UPDATE, drive.PrebootPending(ref rc));
			Assert.False(drive.SecurityEnabled);
			Assert.True(drive.GetPolicy(PolicyType.SYNCH));
			Assert.True(drive.CachesLastUser);
			Assert.True(drive.SSOPolicy);
			Assert.Equal(new[] { Text("strErrorInvalidPwd"), Text("strSSOEnabled1") + " " + Text("strSSOEnabled2"), Text("strSuccessBackupComplete") }, Messages);
			Assert.Contains("Password=\"Admin#2024\"", Backup(backup));
		}

		[Fact]
		public void ManageDriveEraseAndUninitialize()
		{
			State(s =>
			{
				XElement second = s.Elements("Drive").Last();
				second.SetAttributeValue("Initialized", true);
				second.Add(new XElement(s.Elements("Drive").First().Element("User")));
			});
			Run(() => new JScriptTunnel().manageDrive("SED0A1B2C3"),
				Login("Admin#2024"),
				On<AdvanceSettingForm>(form => Press(form, "buttonErase")),
				On<EraseWarning1>(form => Press(form, "proceedButton")),
				On<EraseWarning2>(form => Press(form, "proceedButton")),
				On<AdvanceSettingForm>(form => Press(form, "doneButton")));
			Run(() => new JScriptTunnel().manageDrive("SED9Z8Y7X6"),
				Login("Admin#2024"),
				On<AdvanceSettingForm>(form => Press(form, "buttonDriveInit")),
				Message(DialogResult.Yes));

			Assert.False(Drive("SED0A1B2C3").Initialized);
			Assert.DoesNotContain(Drive("SED0A1B2C3").DriveLayout, letter => letter != "");
			Assert.False(Drive("SED9Z8Y7X6").Initialized);
			Assert.Equal(new[] { "D" }, Drive("SED9Z8Y7X6").DriveLayout);
		}

		[Fact]
		public void UninitializeDrive()
		{
			State(s => { });
			Run(() => new JScriptTunnel().uninitializeDrive("SED0A1B2C3"),
				Message(DialogResult.Yes),
				Login("Admin#2024"));
			Assert.Equal(new[] { Text("strWarningDriveUninit") }, Messages);
			Assert.False(Drive("SED0A1B2C3").Initialized);
		}

		[Fact]
		public void UpdateOwnPassword()
		{
			State(s => { });
			string backup = Folder();
			Run(() => new JScriptTunnel().update("SED0A1B2C3"),
				On<SimpleUpdateUserForm>(form => { Fill(form, "passwordTxt", "Admin#2024", "nonLocalizedTextBoxNewPwd", "Admin#6", "nonLocalizedTextBoxNewPwdConfirm", "Admin#6"); Press(form, "changeButton"); }),
				Browse(backup),
				Message(DialogResult.OK),
				Message(DialogResult.OK));
			Assert.Equal(0u, Drive("SED0A1B2C3").ValidateUser(new UserAccount("root"), "Admin#6", AcccountType.Admin));
			Assert.Contains("Password=\"Admin#6\"", Backup(backup));

			State(s => s.Elements("Drive").First().Elements("User").First().SetAttributeValue("AccountType", 4));
			Run(() => new JScriptTunnel().update("SED0A1B2C3"),
				On<SimpleUpdateUserForm>(form => { Fill(form, "passwordTxt", "Admin#2024", "nonLocalizedTextBoxNewPwd", "Root#7", "nonLocalizedTextBoxNewPwdConfirm", "Root#7"); Press(form, "changeButton"); }),
				Message(DialogResult.OK));
			Assert.Equal(0u, Drive("SED0A1B2C3").ValidateUser(new UserAccount("root"), "Root#7", AcccountType.User));
			Assert.Equal(new[] { Text("strSuccessBackupComplete"), Text("strSuccessOwnPwdChanged"), Text("strSuccessOwnPwdChanged") }, Messages);
		}

		[Fact]
		public void UpdateIsBlockedWhilePrebootIsPendingForAnAdminAndWithPasswordSyncForAUser()
		{
			State(s => s.Elements("Drive").First().SetAttributeValue("PrebootPending", true));
			Run(() => new JScriptTunnel().update("SED0A1B2C3"), Message(DialogResult.OK));
			State(s =>
			{
				XElement drive = s.Elements("Drive").First();
				drive.Element("User").SetAttributeValue("AccountType", 4);
				drive.Add(new XElement("Policy", new XAttribute("Type", (int)PolicyType.WINDOWS_PASSWORD_SYNC), new XAttribute("Value", true)));
			});
			Run(() => new JScriptTunnel().update("SED0A1B2C3"), Message(DialogResult.OK));
			Assert.Equal(new[] { Text("strMessageCanNotChangePwdWhilePbtPending"), Text("strMessageCanNotChangePwdWhenWpsEnabled") }, Messages);
		}

		[Fact]
		public void SelectUnlockWithTheChangeOnFirstUse()
		{
			State(s =>
			{
				XElement alice = s.Elements("Drive").First().Elements("User").Last();
				s.Elements("Drive").Last().Add(new XElement(alice));
				alice.SetAttributeValue("MustChange", true);
				foreach (XElement drive in s.Elements("Drive"))
				{
					drive.SetAttributeValue("Initialized", true);
					drive.SetAttributeValue("Locked", true);
				}
			});
			Answer login = On<DriveAuthentication>(form => { Fill(form, "userTextBox", "alice", "passwordTxt", "User#2024"); Press(form, "okButton"); });
			Run(() => new JScriptTunnel().selectUnlock(),
				login,
				On<SimpleUpdateUserForm>(form => { Fill(form, "nonLocalizedTextBoxNewPwd", "User#5", "nonLocalizedTextBoxNewPwdConfirm", "User#5"); Press(form, "changeButton"); }),
				Message(DialogResult.OK),
				login);
			Assert.False(Drive("SED0A1B2C3").Locked);
			Assert.Equal(0u, Drive("SED0A1B2C3").ValidateUser(new UserAccount("alice"), "User#5", AcccountType.User));
			Assert.False(Drive("SED9Z8Y7X6").Locked);
			Assert.Equal(new[] { Text("strSuccessOwnPwdChanged") }, Messages);
		}

		[Fact]
		public void UninstallAsksForThePrebootUpdateAndWarnsOfAnInitializedDrive()
		{
			State(s => s.Elements("Drive").First().SetAttributeValue("PrebootPending", true));
			using (RegistryKey server = Registry.ClassesRoot.CreateSubKey(@"CLSID\{5E656A7A-6072-4b09-9417-A278BD2C1432}\InProcServer32"))
				server.SetValue("", typeof(CUninstallInfo).Assembly.Location);
			// The key of the programs Windows starts at logon, which every Windows has
			RegistryKey run = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
			Func<object> reminder = () => run.GetValue("PrebootUpdateReminder");
			CUninstallInfo info = new CUninstallInfo();
			uint rc = 0;

			Assert.True(info.PrebootUpdate(true));
			Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(CUninstallInfo).Assembly.Location), "TdmPbUpdate.exe"), reminder());
			Assert.Equal(PrebootState.UPDATE_PENDING, Drive("SED0A1B2C3").PrebootPending(ref rc));

			bool result = false;
			Run(() => result = info.PrebootUpdate(false),
				On<DriveAuthenticationDuringInstallation>(form => { Fill(form, "passwordTxt", "Admin#2024"); Press(form, "okButton"); }));
			Assert.True(result);
			Assert.Null(reminder());
			Assert.Equal(PrebootState.NO_UPDATE, Drive("SED0A1B2C3").PrebootPending(ref rc));

			Run(() => result = info.IsTdmReadyToUninstall(), On<UninitializeWarning>(form => Press(form, "noButton")));
			Assert.False(result);
			Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\{5E656A7A-6072-4b09-9417-A278BD2C1432}");
		}

		// A wait window covers no message box, and none stays once its dialog is enabled again.
		[Fact]
		public void WaitWindowLeavesMessageBoxesAndDialogsFree()
		{
			State(s => { });
			Run(() => new JScriptTunnel().manageDrive("SED0A1B2C3"),
				Login("Admin#0"),
				Message(DialogResult.OK),
				Login("Admin#2024"),
				On<AdvanceSettingForm>(form => Press(form, "addUserButton")),
				On<AddUserForm>(form => { Fill(form, "userTextBox", "bob", "passwordTxt", "Bob#1", "confirmTxt", "Bob#2"); Press(form, "addButton"); }),
				Message(DialogResult.OK),
				On<AddUserForm>(form => form.Close()),
				On<AdvanceSettingForm>(form => Press(form, "doneButton")));
			Assert.Equal(new[] { Text("strErrorInvalidPwd"), Text("strErrorPwdNoMatch") }, Messages);
			Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), form => form is ErasingPopupForm);
		}

		// An empty user field keeps Next off; passwords that don't match their confirmation, and a
		// wrong administrator password, get their messages; neither drive changes.
		[Fact]
		public void Mistakes()
		{
			State(s => { });
			Run(() => new JScriptTunnel().initializeDrive("SED9Z8Y7X6"),
				Step(Text("strWizardTagS3"), wizard => Press(wizard, "nextButton")),
				Step(Text("strWizardTagAdmin"), wizard =>
				{
					Fill(wizard, "userTextBox", "", "passwordTxt", "Admin#1", "confirmTxt", "Admin#1");
					Assert.False(Find<Button>(wizard, "nextButton").Enabled);
					Fill(wizard, "userTextBox", "root", "confirmTxt", "Admin#2");
					Press(wizard, "nextButton");
				}),
				Message(DialogResult.OK),
				Step(Text("strWizardTagAdmin"), wizard => wizard.Close()));
			Run(() => new JScriptTunnel().uninitializeDrive("SED0A1B2C3"),
				Message(DialogResult.Yes),
				Login("Admin#0"),
				Message(DialogResult.OK),
				On<DriveAuthentication>(form => form.Close()));
			Assert.Equal(new[] { Text("strErrorPwdNoMatch"), Text("strWarningDriveUninit"), Text("strErrorInvalidPwd") }, Messages);
			Assert.False(Drive("SED9Z8Y7X6").Initialized);
			Assert.True(Drive("SED0A1B2C3").Initialized);
			Assert.Equal(new[] { "alice" }, Users(Drive("SED0A1B2C3"), AcccountType.User));
		}
	}
}

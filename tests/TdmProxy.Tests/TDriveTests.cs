using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TdmProxy;
using Xunit;

namespace TdmProxy.Tests
{
	// The drives and accounts as the drive manager's pages reach them, against the WMI stand-in's
	// sample state: drive SED0A1B2C3 initialized (administrator root, user alice), SED9Z8Y7X6 new.
	public class TDriveTests : IDisposable
	{
		const int timeout = 10;
		const uint wrongPassword = 0x80040000 | (uint)DriveReturnCode.FDE_INVALID_PASSWORD;

		string file = Path.Combine(Path.GetTempPath(), "tdmproxy-" + Guid.NewGuid().ToString("N") + ".xml");

		// Each test starts from its own copy of the sample state, with the drive attributes given.
		void State(params string[] attributes)
		{
			string bin = Path.GetDirectoryName(typeof(TDrive).Assembly.Location);
			XElement state = XElement.Load(Path.Combine(bin, "wmi-state.sample.xml"));
			for (int i = 0; i < attributes.Length; i += 2)
				state.Elements("Drive").First().SetAttributeValue(attributes[i], attributes[i + 1]);
			state.Save(file);
			Environment.SetEnvironmentVariable("WMI_STATE_FILE", file);
			TDrive.RefreshAll();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("WMI_STATE_FILE", null);
			TDrive.RefreshAll();
			File.Delete(file);
		}

		static TDrive Drive(string serial)
		{
			return TDrive.GetTrustedDrives(timeout).Single(d => d.Serial == serial);
		}

		[Fact]
		public void GetTrustedDrivesListsTheDrives()
		{
			State();
			TDrive[] drives = TDrive.GetTrustedDrives(timeout);
			Assert.Equal(new[] { "SED0A1B2C3", "SED9Z8Y7X6" }, drives.Select(d => d.Serial));
			Assert.True(drives[0].Initialized);
			Assert.False(drives[1].Initialized);
			Assert.Equal(new[] { "D" }, drives[1].DriveLayout);
		}

		[Fact]
		public void InitializeThenValidateUser()
		{
			State();
			TDrive drive = Drive("SED9Z8Y7X6");
			Assert.Equal(0u, drive.Initialize(UserAccount.getCurrent(), "New#2024", new string[0], false));
			Assert.True(drive.Initialized);
			Assert.Equal(0u, drive.ValidateUser(UserAccount.getCurrent(), "New#2024", AcccountType.Admin));
			Assert.Equal(wrongPassword, drive.ValidateUser(UserAccount.getCurrent(), "Old#2024", AcccountType.Admin));
		}

		[Fact]
		public void AddUserThenGetUsers()
		{
			State();
			TDrive drive = Drive("SED0A1B2C3");
			UserAccount bob = new UserAccount("bob", Environment.MachineName, "S-1-5-21-1-2-3-1001");
			Assert.Equal(0u, drive.AddUser(new UserAccount("root"), "Admin#2024", bob, "Bob#2024", AcccountType.User));
			UserAccount[] users;
			Assert.Equal(0u, drive.GetUsers(AcccountType.User, out users));
			Assert.Equal(new[] { "alice", "bob" }, users.Select(u => u.Name));
			Assert.Equal(0u, drive.ValidateUser(bob, "Bob#2024", AcccountType.User));
		}

		[Fact]
		public void UnlockWithTheUsersPassword()
		{
			State("Locked", "true");
			TDrive drive = Drive("SED0A1B2C3");
			Assert.True(drive.Locked);
			Assert.Equal(wrongPassword, drive.Unlock(new UserAccount("alice"), "Admin#2024"));
			Assert.Equal(0u, drive.Unlock(new UserAccount("alice"), "User#2024"));
			drive.clearUpdate();
			Assert.False(drive.Locked);
		}

		[Fact]
		public void UpdateMBRClearsThePendingPrebootUpdate()
		{
			State("PrebootPending", "true");
			TDrive drive = Drive("SED0A1B2C3");
			uint code = 1;
			Assert.Equal(PrebootState.UPDATE_PENDING, drive.PrebootPending(ref code));
			Assert.Equal(0u, code);
			Assert.Equal(0u, drive.UpdateMBR(new UserAccount("root"), "Admin#2024", "mbr.bin"));
			Assert.Equal(PrebootState.NO_UPDATE, drive.PrebootPending(ref code));
		}

		[Fact]
		public void NoDriveAndNoUserAreRefused()
		{
			State();
			TDrive missing = new TDrive("\\\\.\\PHYSICALDRIVE9", timeout);
			Assert.Equal(1335u, missing.Initialize(new UserAccount("root"), "x", new string[0], false));
			Assert.Equal(1335u, missing.Unlock(new UserAccount("root"), "x"));
			uint code = 0;
			Assert.Equal(PrebootState.UNKNOWN_STATE, missing.PrebootPending(ref code));
			Assert.Equal(1335u, code);
			TDrive drive = Drive("SED9Z8Y7X6");
			Assert.Equal(1346u, drive.Initialize(null, "x", new string[0], false));
			Assert.Equal(1346u, drive.ValidateUser(null, "x", AcccountType.User));
		}

		[Fact]
		public void CurrentUserGetsTheSidOfItsAccount()
		{
			State();
			UserAccount current = UserAccount.getCurrent();
			Assert.Equal(Environment.UserName, current.Name);
			Assert.Equal(Environment.MachineName, current.Domain);
			Assert.Equal("", current.Sid);
			Assert.Equal(DriveReturnCode.OK, current.makeSidValid());
			Assert.StartsWith("S-1-22-1-", current.Sid);
			Assert.Equal(DriveReturnCode.UserNotFound, new UserAccount("nobody-here").makeSidValid());
		}

		[Fact]
		public void AuthenticateUserRefusesAWrongPassword()
		{
			int error = 0;
			Assert.False(UserUtil.AuthenticateUser(UserAccount.getCurrent(), "not the password", ref error));
			Assert.Equal(1326, error);
		}
	}
}

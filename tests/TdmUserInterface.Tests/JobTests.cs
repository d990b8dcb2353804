using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TdmProxy;
using TdmUserInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TdmUserInterface.Tests
{
	// Each test starts from its own copy of the WMI stand-in's sample state (drive SED0A1B2C3
	// initialized with administrator root and user alice, SED9Z8Y7X6 new), changed as it says.
	public abstract class DriveState : IDisposable
	{
		string file = Path.Combine(Path.GetTempPath(), "tdmui-" + Guid.NewGuid().ToString("N") + ".xml");

		protected void State(Action<XElement> change)
		{
			string bin = Path.GetDirectoryName(typeof(TDrive).Assembly.Location);
			XElement state = XElement.Load(Path.Combine(bin, "wmi-state.sample.xml"));
			change(state);
			state.Save(file);
			Environment.SetEnvironmentVariable("WMI_STATE_FILE", file);
			Refresh();
			// The stand-in writes the registry cache that TDriveCache reads on its first call, as
			// the drive service does when it starts.
			TDrive.GetTrustedDrives(10);
		}

		static void Refresh()
		{
			TDrive.RefreshAll();
			TDriveCache.refresh();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("WMI_STATE_FILE", null);
			Refresh();
			File.Delete(file);
		}
	}

	// The data jobs as the page script, the plugin manager and the uninstaller call them.
	public class JobTests : DriveState
	{
		[Fact]
		public void DrivesList()
		{
			State(s => { });
			Assert.Equal("{\"drivelist\":[\"SED0A1B2C3\",\"SED9Z8Y7X6\"]}", new JScriptTunnel().getDrivesList());
		}

		[Fact]
		public void DriveLayout()
		{
			State(s => s.Elements("Drive").First().SetAttributeValue("DriveLayout", "C,E"));
			Assert.Equal("{\"SED0A1B2C3\":{\"logicals\":[\"C\",\"E\"]}}", new JScriptTunnel().getDriveLayout("SED0A1B2C3"));
		}

		[Fact]
		public void DriveStatus()
		{
			State(s => s.Elements("Drive").First().SetAttributeValue("Locked", "true"));
			string status = new JScriptTunnel().getDriveStatus("SED0A1B2C3");
			Assert.StartsWith("{\"SED0A1B2C3\":{\"isinitialize\":true,\"islockonstartup\":true,\"islock\":true,\"physicaldisk\":\"PHYSICALDRIVE0\",", status);
			Assert.EndsWith("\"isremotemanagement\":false,\"isremoterecovery\":false}}", status);
			Assert.Contains("\"userenrolled\":true,\"iscurrentadmin\":true", status);
			Assert.Contains("\"isinitialize\":false", new JScriptTunnel().getDriveStatus("SED9Z8Y7X6"));

			// A user who is neither an administrator nor on the drive (nobody), through the example
			// host, on a registry and a copy of the state of that user's own; it may read the build
			// wherever it lies
			string bin = Path.GetDirectoryName(typeof(JScriptTunnel).Assembly.Location);
			string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tdmui-" + Guid.NewGuid().ToString("N"))).FullName;
			File.Copy(Environment.GetEnvironmentVariable("WMI_STATE_FILE"), Path.Combine(home, "state.xml"));
			Process.Start("chmod", "-R a+rwX '" + home + "'").WaitForExit();
			ProcessStartInfo start = new ProcessStartInfo("setpriv", "--reuid=65534 --regid=65534 --clear-groups "
				+ "--inh-caps=+dac_read_search --ambient-caps=+dac_read_search xvfb-run -a sh -c "
				+ "'mono ComHost.exe TdmUserInterface.JScriptTunnel refreshDrivesList && mono ComHost.exe TdmUserInterface.JScriptTunnel getDriveStatus SED0A1B2C3'");
			start.WorkingDirectory = bin;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.EnvironmentVariables["HOME"] = home;
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "registry");
			start.EnvironmentVariables["WMI_STATE_FILE"] = Path.Combine(home, "state.xml");
			using (Process process = Process.Start(start))
			{
				status = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
			}
			Directory.Delete(home, true);
			Assert.Contains("{\"SED0A1B2C3\":{\"isinitialize\":true,", status);
			Assert.Contains("\"userenrolled\":false,\"iscurrentadmin\":false", status);
		}

		[Fact]
		public void CurrentUser()
		{
			State(s => { });
			Assert.Equal(Environment.UserName, new JScriptTunnel().currentUser());
		}

		[Fact]
		public void PluginInfo()
		{
			State(s => { });
			CPluginInfo info = new CPluginInfo();
			Assert.False(info.HidePlugin());
			Assert.True(info.IsPrimarySecurityEnabled());
			Assert.True(info.IsPrimaryInitialized());
			Assert.True(info.IsInitialized());
			Assert.False(info.IsReinitializationPossible());
		}

		[Fact]
		public void UninstallInfoHidesWhileADriveIsInitialized()
		{
			State(s => { });
			Assert.True(new CUninstallInfo().HidePlugin());
		}

		[Fact]
		public void NoDrives()
		{
			State(s => s.Elements("Drive").Remove());
			Assert.Equal("{\"drivelist\":[]}", new JScriptTunnel().refreshDrivesList());
			Assert.Equal("{}", new JScriptTunnel().getDriveStatus("SED0A1B2C3"));
			Assert.True(new CPluginInfo().HidePlugin());
			Assert.True(new CPluginInfo().IsInitialized());
			Assert.False(new CUninstallInfo().HidePlugin());
		}
	}
}

using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace ToolkitCustomAction.Tests
{
	// 007 started as the installer starts it: its Main with the command line, then its log.
	public class ToolkitCustomActionTests
	{
		static readonly Assembly app = Assembly.Load("ToolkitCustomAction");
		static readonly string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
			"Northwind Software", "Wave_Toolkit_Install_Log.txt");

		static int Run(out string log, params string[] args)
		{
			long start = File.Exists(logFile) ? new FileInfo(logFile).Length : 0;
			int rc = (int)app.GetType("ToolkitCustomAction.ToolkitCustomActionApp")
				.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
			using (FileStream stream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				stream.Seek(start, SeekOrigin.Begin);
				log = new StreamReader(stream).ReadToEnd();
			}
			return rc;
		}

		static string EmptyDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "tca-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		[Fact]
		public void InstallRunsItsStepsAndReturnsTheFailingStepsCode()
		{
			string dir = EmptyDir();
			string log;
			int rc = Run(out log, "install", "/TARGETDIR=" + dir, "/LibPath=" + dir, "/ForceUninstall=false");
			Assert.Equal(-1, rc);
			Assert.Contains("Command: install", log);
			Assert.Contains("/<LibPath> = <" + dir + ">", log);
			Assert.Contains("Enter ToolkitInstaller.Install()", log);
			Assert.Contains("Enter TcgClientService2Installer.Install()", log);
			Assert.Contains("ERROR", log);
			Assert.Contains("Exit ToolkitInstaller.Install()", log);
			Assert.DoesNotContain("ArchiverLibraryInstaller.Install()", log);
		}

		[Fact]
		public void UsageErrorsReturnInvalidParameter()
		{
			string log;
			Assert.Equal(2, Run(out log, "install", "/TARGETDIR=x"));
			Assert.Contains("'TargetDir' and 'LibPath' values not found/set", log);
			Assert.Equal(2, Run(out log, "install"));
			Assert.Contains("Number of args too few: 1", log);
			Assert.Equal(2, Run(out log, "install", "/TARGETDIR=x", "LibPath=y"));
			Assert.Contains("Unable to Parse Arguments", log);
			Assert.Equal(2, Run(out log, "frobnicate", "/TARGETDIR=x", "/LibPath=y", "/ForceUninstall=false"));
			Assert.Contains("Invalid Command provided: frobnicate", log);
		}

		[Fact]
		public void OnlyForceUninstallTrueRunsTheUninstallSteps()
		{
			string dir = EmptyDir();
			string log;
			Assert.Equal(0, Run(out log, "Uninstall", "/TARGETDIR=" + dir, "/LibPath=" + dir, "/ForceUninstall"));
			Assert.Contains("/<ForceUninstall>", log);
			Assert.DoesNotContain("ERROR", log);
			Assert.Equal(0, Run(out log, "uninstall", "/TARGETDIR=" + dir, "/LibPath=" + dir));
			Assert.Equal(-1, Run(out log, "Uninstall", "/TARGETDIR=" + dir, "/LibPath=" + dir, "/ForceUninstall=true"));
			Assert.Contains("error while uninstalling TcgClientService2", log);
			Assert.Equal(0, Run(out log, "rollback", "/TARGETDIR=" + dir, "/LibPath=" + dir, "/ForceUninstall=false"));
			Assert.Contains("Enter ArchiverLibraryInstaller.Rollback()", log);
		}

		[Fact]
		public void CommitEndsAtTheConfigurationRegistration()
		{
			string log;
			Assert.Equal(-1, Run(out log, "COMMIT", "/TARGETDIR=x", "-LibPath=a=b=c", "/ForceUninstall=false"));
			Assert.Contains("/<LibPath> = <a=b=c>", log);
			Assert.Contains("Enter ArchiverLibraryInstaller.Commit()", log);
			Assert.Contains("failed to register Configuration.dll component", log);
		}
	}
}

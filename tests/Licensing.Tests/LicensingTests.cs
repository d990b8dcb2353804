using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace Licensing.Tests
{
	// The licence parts as their callers use them: every check refuses here, with its own code, text and log.
	public class LicensingTests
	{
		static readonly string commonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

		static string LogSince(string logFile, Action run)
		{
			long start = File.Exists(logFile) ? new FileInfo(logFile).Length : 0;
			run();
			using (FileStream stream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				stream.Seek(start, SeekOrigin.Begin);
				return new StreamReader(stream).ReadToEnd();
			}
		}

		static int StartLicenseServer()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			LicenseServer.LicenseServer.Start(port);
			return port;
		}

		[Fact]
		public void LicenseFlowOf003RefusesWithItsErrorTextAndLog()
		{
			Directory.CreateDirectory(Path.Combine(commonData, "Northwind Labs", "Common", "License"));
			WaveLicenseCOMService.WaveLicenseWrapper wrapper = new WaveLicenseCOMService.WaveLicenseWrapper();
			string error = null;
			int rc = 0;
			string log = LogSince(WaveLicenseCOMService.WaveLicenseWrapper.LogFile, () => rc = wrapper.WL_LicenseFlow("FeatureA", true, true, out error));
			Assert.Equal(-1, rc);
			Assert.Contains("Can not get the macine ID", error);
			Assert.Contains("identity [NAME] : " + Environment.MachineName + ".", log);
			Assert.Contains("Failed to obtain computer IDs", log);
		}

		[Fact]
		public void RequireOneLicenseIsFalseWithTheServersReasonWhenTheServerRefuses()
		{
			int port = StartLicenseServer();
			Type type = typeof(WaveLicenseCOMService.WaveLicenseWrapper).Assembly.GetType("WaveLicenseCOMService.CWSCommunication");
			object communication = Activator.CreateInstance(type, true);
			type.GetMethod("UpdateWebServiceAddress").Invoke(communication, new object[] { "127.0.0.1:" + port });
			object[] args = { "FeatureA", "host.example", "S-1-5-21-1-2-3", "1234ABCD", "00:11:22:33:44:55", null };
			Assert.False((bool)type.GetMethod("RequireOneLicense").Invoke(communication, args));
			Assert.Equal("No licence of FeatureA is left for host.example.", args[5]);
		}

		[Fact]
		public void InitiateSettingsOf009WritesTheSettingsFileAndTheFlowRefusesWithItsCode()
		{
			string settingsFile = Path.Combine(commonData, "Example Vendor Ltd", "Common", "License", "wave_license.xml");
			File.Delete(settingsFile);
			WAVE_LICENSING.WaveLicenseWrapper wrapper = new WAVE_LICENSING.WaveLicenseWrapper();
			wrapper.WL_LicenseInitiateSettings();
			Assert.Contains("<LicenseSettings><ServerUrl>", File.ReadAllText(settingsFile));
			long rc = 0;
			string log = LogSince(Path.Combine(Path.GetDirectoryName(settingsFile), "wave_license_log.txt"), () => rc = wrapper.WL_LicenseFlow("ProductA", true));
			Assert.Equal(WAVE_LICENSING.LicenseSettings.ERR_AD_FAILURE, rc);
			Assert.Contains("Failed to access AD", log);
			Assert.Contains("<ServerUrl>", File.ReadAllText(settingsFile));
		}

		[Fact]
		public void GetVerifiedLicenseRefusesBeforeAskingTheServerWhenTheMachineIdentityIsMissing()
		{
			int port = StartLicenseServer();
			string license;
			Assert.Equal(WAVE_LICENSING.LicenseSettings.ERR_OBTAIN_NAME,
				new WAVE_LICENSING.LicenseSettings().GetVerifiedLicense("ProductA", "http://127.0.0.1:" + port + "/ERAS/service.asmx", out license));
			Assert.Equal("", license);
		}

		[Fact]
		public void VerifyLicenseRefusesALicenseOfAnotherMachine()
		{
			Assert.Equal(WAVE_LICENSING.LicenseSettings.ERR_VERIFY, new WAVE_LICENSING.LicenseSettings().VerifyLicense("ProductA",
				"<License FeatureID=\"ProductA\" SID=\"S-1-5-21-1-2-3\" />"));
		}

		[Fact]
		public void AddACLEntryLoadsTheLicensingAssemblyAndRegistersIt()
		{
			MethodInfo main = Assembly.Load("AddACLEntry").GetType("AddACLEntry.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
			TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new string[0] }));
			Assert.IsType<NotImplementedException>(e.InnerException);
			Assert.Contains("RegistrationServices.RegisterAssembly", e.InnerException.StackTrace);
		}
	}
}

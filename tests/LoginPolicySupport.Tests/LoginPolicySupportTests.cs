using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace LoginPolicySupport.Tests
{
	// 012's LoginPolicies as the installer calls it, on Mono's file-based HKLM and the native log.
	public class LoginPolicySupportTests
	{
		// The keys as LoginPolicies names them: Mono caches a key under the name it was opened by.
		const string winLogon = @"SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\WinLogon";
		const string cadCache = @"SOFTWARE\\Wave Systems Corp.";
		const string sso = @"SOFTWARE\\Policies\\Wave Systems Corp\\Preboot Manager";
		const string authentication = @"SOFTWARE\Policies\Wave Systems Corp\Authentication Manager";
		static readonly string log = Path.Combine(Path.GetTempPath(), "lps-" + Guid.NewGuid().ToString("N") + ".log");

		readonly LoginPolicies policies = new LoginPolicies();

		public LoginPolicySupportTests()
		{
			Environment.SetEnvironmentVariable("ESC_LOG_FILE", log);
		}

		static object Value(string key, string name)
		{
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
				return k == null ? null : k.GetValue(name);
		}

		static void Set(string key, string name, object value)
		{
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
			{
				if (value == null)
					k.DeleteValue(name, false);
				else
					k.SetValue(name, value);
			}
		}

		[Fact]
		public void PreserveCadCachesAndDisablesCadWhenSsoIsOnAndRestoreCadPutsItBack()
		{
			Set(sso, "EnableSSO", "1");
			Set(winLogon, "DisableCAD", 0);
			Set(cadCache, "DisableCAD", null);

			policies.PreserveCAD();
			Assert.Equal("1", Value(winLogon, "DisableCAD").ToString());
			Assert.Equal("0", Value(cadCache, "DisableCAD").ToString());
			Assert.Contains("PreserveCAD: Disabling CAD!", File.ReadAllText(log));

			policies.RestoreCAD();
			Assert.Equal(0, Assert.IsType<int>(Value(winLogon, "DisableCAD")));
			Assert.Null(Value(cadCache, "DisableCAD"));

			policies.RestoreCAD();
			Assert.Equal("0", Value(winLogon, "DisableCAD").ToString());

			// No DisableCAD value yet: cached as 0, and CAD disabled
			Set(winLogon, "DisableCAD", null);
			policies.PreserveCAD();
			Assert.Equal("1", Value(winLogon, "DisableCAD").ToString());
			Assert.Equal("0", Value(cadCache, "DisableCAD").ToString());
		}

		[Fact]
		public void PreserveCadChangesNothingWhenSsoIsOff()
		{
			Set(sso, "EnableSSO", "0");
			Set(winLogon, "DisableCAD", 0);
			Set(cadCache, "DisableCAD", null);

			policies.PreserveCAD();
			Assert.Equal("0", Value(winLogon, "DisableCAD").ToString());
			Assert.Null(Value(cadCache, "DisableCAD"));
		}

		[Fact]
		public void EnableSecureLoginTurnsSilentAuthenticationOn()
		{
			Set(authentication, "Enable Silent Authentication", null);
			Assert.False(policies.SecureLoginEnabled());

			policies.EnableSecureLogin();
			Assert.True(policies.SecureLoginEnabled());
		}

		[Fact]
		public void SetLogonAuthPolicyStoresPasswordAndBiometricLogon()
		{
			Set(authentication, "LogonPolicy", null);
			policies.SetLogonAuthPolicy();
			Assert.Equal("PWD | BIO", Value(authentication, "LogonPolicy"));
		}
	}
}

using Microsoft.Win32;

namespace Wave.SecurityCenter
{
	/// <summary>
	/// Reads the security center's settings under its key in HKEY_LOCAL_MACHINE.
	/// </summary>
	public class RegistryAccess
	{
		private const string ESC_KEY = @"SOFTWARE\Wave Systems Corp.\EMBASSY Security Center";

		/// <summary>
		/// The licensed package's name ("PackageName"), or "" when none is set.
		/// </summary>
		public static string GetPackageName()
		{
			return GetValue("PackageName", "") as string;
		}

		/// <summary>
		/// True when the Lite edition is installed ("Lite" is 1).
		/// </summary>
		public static bool IsLite()
		{
			object lite = GetValue("Lite", 0);
			return lite is int && (int)lite == 1;
		}

		internal static object GetValue(string name, object defaultValue)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(ESC_KEY);
			if (key == null)
			{
				return defaultValue;
			}
			object value = key.GetValue(name, defaultValue);
			key.Close();
			return value;
		}
	}
}

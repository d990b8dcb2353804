/*
 * Reads the subkey names under one machine-wide registry key once, at construction, and reports
 * whether an identifier matches any of them, ignoring case.
 */
using System.Globalization;
using Microsoft.Win32;

namespace Wave.SecurityCenter
{
	/// <summary>
	/// Reads the plugin exclusion list from the registry and checks plugins against it.
	/// </summary>
	public class PluginExcluder
	{
		private const string PLUGIN_EXCLUDE_KEY = @"SOFTWARE\Wave Systems Corp.\EMBASSY Security Center\Plugins\Exclusions";
		private string[] _exclusions;

		public PluginExcluder()
		{
			// A null list means the key was absent or unreadable, and IsExcluded then excludes
			// nothing.
			_exclusions = null;

			RegistryKey localKey = Registry.LocalMachine;

			try
			{
				RegistryKey pluginKey = localKey.OpenSubKey( PLUGIN_EXCLUDE_KEY );
				if( pluginKey != null )
				{
					_exclusions = pluginKey.GetSubKeyNames();
					pluginKey.Close();
				}
			}
			catch 
			{
			}
		}

		public bool IsExcluded( string identifier )
		{
			bool isExcluded = false;
			if( _exclusions == null )
			{
				return false;
			}

			foreach( string exclusion in _exclusions )
			{
				// Invariant, case-insensitive match, so "MyPlugin" matches "MYPLUGIN".
				if( string.Compare( exclusion, identifier, true, CultureInfo.InvariantCulture ) == 0 )
				{
					isExcluded = true;
				}
			}
			
			return isExcluded;
		}
	}
}

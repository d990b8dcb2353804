using System;
using Microsoft.Win32;

namespace Wave.UserInterface.Controls
{
	/// <summary>
	/// A plugin of the security center: a "*.scp.cab" file in the plugins folder, described by the
	/// registry key named after the file (e.g. "Foo.scp") under the security center's Plugins key,
	/// so that the descriptor can be read before the cabinet is extracted.
	/// </summary>
	public class Plugin
	{
		public enum ContainerType
		{
			Browser,
			Control
		}

		private const string PLUGIN_KEY = @"SOFTWARE\Wave Systems Corp.\EMBASSY Security Center\Plugins";

		private string m_fileName;
		private string m_identifier;
		private Version m_version = new Version(0, 0);
		private int m_order;
		private string m_orderNumber = "";
		private ContainerType m_container = ContainerType.Browser;
		private string m_startPage = "";
		private string m_infoProgId = "";
		private bool m_excluded;

		/// <summary>
		/// Reads the descriptor of the plugin file; without one the Identifier stays null.
		/// </summary>
		/// <param name="installPath">The path of the cabinet without ".cab"</param>
		/// <param name="fileName">The name of the cabinet without ".cab", e.g. "Foo.scp"</param>
		public Plugin(string installPath, string fileName)
		{
			m_fileName = fileName;
			RegistryKey key = Registry.LocalMachine.OpenSubKey(PLUGIN_KEY + @"\" + fileName);
			if (key != null)
			{
				m_identifier = (string)key.GetValue("Identifier");
				m_version = new Version((string)key.GetValue("Version", "0.0"));
				m_order = (int)key.GetValue("Order", 0);
				m_container = (ContainerType)Enum.Parse(typeof(ContainerType), (string)key.GetValue("Container", "Browser"), true);
				m_startPage = (string)key.GetValue("StartPage", "");
				m_infoProgId = (string)key.GetValue("InfoProgId", "");
				key.Close();
			}
		}

		public string FileName
		{
			get { return m_fileName; }
		}

		public string Identifier
		{
			get { return m_identifier; }
		}

		public Version Version
		{
			get { return m_version; }
		}

		public int Order
		{
			get { return m_order; }
		}

		public string OrderNumber
		{
			get { return m_orderNumber; }
			set { m_orderNumber = value; }
		}

		public ContainerType Container
		{
			get { return m_container; }
		}

		/// <summary>
		/// The page the plugin opens on, relative to its folder; for a Control plugin, the type
		/// name of its UserControl.
		/// </summary>
		public string StartPage
		{
			get { return m_startPage; }
		}

		/// <summary>
		/// The ProgId of the class the plugin manager asks about the plugin, or "".
		/// </summary>
		public string InfoProgId
		{
			get { return m_infoProgId; }
		}

		public bool Excluded
		{
			get { return m_excluded; }
			set { m_excluded = value; }
		}
	}
}

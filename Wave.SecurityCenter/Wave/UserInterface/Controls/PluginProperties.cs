using System.Runtime.InteropServices;

namespace Wave.UserInterface.Controls
{
	/// <summary>
	/// What the plugin manager reads of a plugin when it registers it.
	/// </summary>
	[ComVisible(true)]
	public class PluginProperties
	{
		private Plugin m_plugin;

		public PluginProperties(Plugin plugin)
		{
			m_plugin = plugin;
		}

		public string Identifier
		{
			get { return m_plugin.Identifier; }
		}

		public string InfoProgId
		{
			get { return m_plugin.InfoProgId; }
		}
	}
}

using System;
using System.Windows.Forms;

namespace Wave.UserInterface.Controls
{
	/// <summary>
	/// The page of one plugin in a BrowserTabControl. Its Url is the start page in the per-user
	/// folder the plugin's cabinet is extracted into.
	/// </summary>
	public class BrowserTabPage : Panel
	{
		private static readonly string PluginsFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
			+ @"\Contoso Ltd\EMBASSY Security Center\plugins";

		private Plugin m_plugin;
		private string m_url;
		private bool m_isUnzipped;

		public BrowserTabPage(Plugin plugin)
		{
			m_plugin = plugin;
			m_url = PluginsFolder + @"\" + plugin.FileName + @"\" + plugin.StartPage;
		}

		public Plugin Plugin
		{
			get { return m_plugin; }
		}

		public string Url
		{
			get { return m_url; }
		}

		public bool IsUnzipped
		{
			get { return m_isUnzipped; }
			set { m_isUnzipped = value; }
		}

		/// <summary>
		/// Called when the page becomes the selected one.
		/// </summary>
		protected internal virtual void OnSelected()
		{
		}
	}
}

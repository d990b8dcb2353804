using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Wave.UserInterface.Controls
{
	/// <summary>
	/// A page showing a plugin's HTML in a WebBrowser. The page's script reaches it as
	/// window.external: SendMessage(text) raises the tab control's PageSentMessage, and Dirty
	/// tells that the page holds changes not saved.
	/// </summary>
	[ComVisible(true)]
	public class HtmlTabPage : BrowserTabPage
	{
		public bool _dirty;
		private WebBrowser m_browser;
		private bool m_navigated;

		public HtmlTabPage(Plugin plugin, ResourceManager resources)
			: base(plugin)
		{
			m_browser = new WebBrowser();
			m_browser.Dock = DockStyle.Fill;
			m_browser.ObjectForScripting = this;
			this.Controls.Add(m_browser);
		}

		public void SendMessage(string message)
		{
			BrowserTabControl tabControl = this.Parent as BrowserTabControl;
			if (tabControl != null)
			{
				tabControl.OnPageSentMessage(message);
			}
		}

		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}

		/// <summary>
		/// Navigates to the url; once the page has been navigated, only when refresh is true.
		/// </summary>
		public void Navigate(string url, bool refresh)
		{
			if (refresh || !m_navigated)
			{
				m_browser.Navigate(url);
				m_navigated = true;
			}
		}

		protected internal override void OnSelected()
		{
			if (IsUnzipped)
			{
				Navigate(Url, false);
			}
		}
	}
}

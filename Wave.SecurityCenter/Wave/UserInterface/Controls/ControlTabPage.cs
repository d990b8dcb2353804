using System;
using System.Windows.Forms;

namespace Wave.UserInterface.Controls
{
	/// <summary>
	/// A page hosting the UserControl whose type name a Control plugin's descriptor gives.
	/// </summary>
	public class ControlTabPage : BrowserTabPage
	{
		public ControlTabPage(Plugin plugin)
			: base(plugin)
		{
			Control control = (Control)Activator.CreateInstance(Type.GetType(plugin.StartPage, true));
			control.Dock = DockStyle.Fill;
			this.Controls.Add(control);
		}
	}
}

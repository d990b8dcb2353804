using System;
using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// A page of the initialization wizard (Wizard_Init). The wizard shows GetCaption as the page's
	/// title, calls load when the page is shown and done when the user moves on (false keeps the
	/// user on the page), and enables its Next button on IsDataValid, read again whenever the page
	/// raises InputChanged.
	/// </summary>
	public abstract class Wizard_Step : UserControl
	{
		public abstract string GetCaption();

		public virtual bool IsDataValid
		{
			get { return true; }
		}

		public virtual bool load(OutputBoard output)
		{
			return true;
		}

		public virtual bool done(OutputBoard output)
		{
			return true;
		}

		/// <summary>
		/// The button that Enter presses on this page; null leaves it to the wizard's Next button.
		/// </summary>
		public virtual IButtonControl acceptButton()
		{
			return null;
		}

		public event EventHandler InputChanged;

		protected void invokeInputChange(object sender, EventArgs e)
		{
			if (InputChanged != null) InputChanged(sender, e);
		}
	}
}

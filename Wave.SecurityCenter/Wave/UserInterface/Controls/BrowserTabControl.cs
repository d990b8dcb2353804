using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Wave.UserInterface.Controls
{
	/// <summary>
	/// A column of tab buttons, on the left or on the right, beside the selected page. The
	/// selected page's button is filled with ButtonActiveColor and written in TextColor; the
	/// others show the control's BackColor in a ButtonInactiveColor frame, written in
	/// TextInactiveColor.
	/// </summary>
	public class BrowserTabControl : Panel
	{
		public enum Positions
		{
			Left,
			Right
		}

		public delegate void PageSentMessageHandler(BrowserTabControl sender, string message);

		/// <summary>
		/// Raised when the script of a page sends a message.
		/// </summary>
		public event PageSentMessageHandler PageSentMessage;

		/// <summary>
		/// The pages in the order of their buttons; adding a page adds its button.
		/// </summary>
		public class BrowserTabPageCollection : ArrayList
		{
			private BrowserTabControl m_owner;

			internal BrowserTabPageCollection(BrowserTabControl owner)
			{
				m_owner = owner;
			}

			public override int Add(object value)
			{
				int index = base.Add(value);
				m_owner.AddPage((BrowserTabPage)value);
				return index;
			}
		}

		private Panel m_buttons;
		private BrowserTabPageCollection m_pages;
		private BrowserTabPage m_selected;
		private Positions m_orientation = Positions.Left;
		private Color m_buttonActiveColor = Color.White;
		private Color m_buttonInactiveColor = Color.White;
		private Color m_textColor = Color.Black;
		private Color m_textInactiveColor = Color.White;
		private bool m_IDEPixelArea;

		public BrowserTabControl(ResourceManager resources)
		{
			m_pages = new BrowserTabPageCollection(this);
			m_buttons = new Panel();
			m_buttons.Width = 150;
			m_buttons.Dock = DockStyle.Left;
			this.Controls.Add(m_buttons);
		}

		public Color ButtonActiveColor
		{
			get { return m_buttonActiveColor; }
			set { m_buttonActiveColor = value; UpdateButtons(); }
		}

		public Color ButtonInactiveColor
		{
			get { return m_buttonInactiveColor; }
			set { m_buttonInactiveColor = value; UpdateButtons(); }
		}

		public Color TextColor
		{
			get { return m_textColor; }
			set { m_textColor = value; UpdateButtons(); }
		}

		public Color TextInactiveColor
		{
			get { return m_textInactiveColor; }
			set { m_textInactiveColor = value; UpdateButtons(); }
		}

		/// <summary>
		/// Whether the designer draws the control's pixel area; kept for the designer.
		/// </summary>
		public bool IDEPixelArea
		{
			get { return m_IDEPixelArea; }
			set { m_IDEPixelArea = value; }
		}

		public Positions Orientation
		{
			get { return m_orientation; }
			set
			{
				m_orientation = value;
				m_buttons.Dock = (value == Positions.Right) ? DockStyle.Right : DockStyle.Left;
			}
		}

		public BrowserTabPageCollection TabPages
		{
			get { return m_pages; }
		}

		public BrowserTabPage SelectedTab
		{
			get { return m_selected; }
		}

		public int SelectedIndex
		{
			get { return m_pages.IndexOf(m_selected); }
			set { MovePageSelection((BrowserTabPage)m_pages[value]); }
		}

		/// <summary>
		/// Shows the page and marks its button as the selected one.
		/// </summary>
		public void MovePageSelection(BrowserTabPage page)
		{
			if (m_selected != null)
			{
				m_selected.Visible = false;
			}
			m_selected = page;
			page.Visible = true;
			UpdateButtons();
			page.OnSelected();
		}

		public BrowserTabPage FindPageByIdentifier(string identifier)
		{
			foreach (BrowserTabPage page in m_pages)
			{
				if (page.Plugin.Identifier == identifier)
				{
					return page;
				}
			}
			return null;
		}

		internal void OnPageSentMessage(string message)
		{
			if (PageSentMessage != null)
			{
				PageSentMessage(this, message);
			}
		}

		private void AddPage(BrowserTabPage page)
		{
			page.Dock = DockStyle.Fill;
			page.Visible = false;
			this.Controls.Add(page);
			// The page fills what the button column leaves, so it is laid out last.
			page.BringToFront();

			Button button = new Button();
			button.Text = page.Plugin.Identifier;
			button.Tag = page;
			button.FlatStyle = FlatStyle.Flat;
			button.Dock = DockStyle.Top;
			button.Height = 40;
			button.Click += new EventHandler(OnButtonClick);
			m_buttons.Controls.Add(button);
			// Buttons docked to the top stack in the order they are added.
			button.BringToFront();
			// As in a tab control, the first page is selected until another one is.
			if (m_selected == null)
			{
				MovePageSelection(page);
			}
			UpdateButtons();
		}

		private void OnButtonClick(object sender, EventArgs e)
		{
			MovePageSelection((BrowserTabPage)((Button)sender).Tag);
		}

		private void UpdateButtons()
		{
			foreach (Button button in m_buttons.Controls)
			{
				bool active = (button.Tag == m_selected);
				button.BackColor = active ? m_buttonActiveColor : this.BackColor;
				button.ForeColor = active ? m_textColor : m_textInactiveColor;
				button.FlatAppearance.BorderColor = active ? m_buttonActiveColor : m_buttonInactiveColor;
			}
		}
	}
}

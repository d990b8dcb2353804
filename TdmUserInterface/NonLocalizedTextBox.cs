/*
 * A TextBox that judges each key by its hardware scan code rather than by the character the active
 * layout produces. PreProcessMessage records the scan code and extended flag of every WM_KEYDOWN.
 * The KeyDown handler turns those values and the modifier keys into a keep-or-drop decision stored
 * in skipKeys, and KeyPress applies the same decision. WM_CONTEXTMENU is dropped, so no context
 * menu opens.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TdmUserInterface
{
	public class NonLocalizedTextBox : TextBox
	{
		const int WM_KEYDOWN = 0x100;
		const int WM_KEYUP = 0x101;
		const int WM_CONTEXTMENU = 0x7B;
		const int WM_SYSKEYDOWN = 0x104;
		const int WM_SYSKEYUP = 0x105;

		/// <summary>
		/// Set per keystroke in KeyDown and read again in KeyPress, so both events of one key share
		/// one decision.
		/// </summary>
		bool skipKeys = false;
		bool isExtended = false;
		int scanCode = 0;

		[DllImport("kernel32.dll")]
		public static extern bool Beep(int freq, int duration);

		public NonLocalizedTextBox()
		{
			InitializeComponent();

			this.KeyDown += new KeyEventHandler(NonLocalizedTextBox_KeyDown);
			this.KeyPress +=new KeyPressEventHandler(NonLocalizedTextBox_KeyPress);
		}

		public override bool PreProcessMessage(ref Message msg)
		{
			if(msg.Msg == WM_KEYDOWN)
			{
				// Bits 16–23 of lParam hold the scan code and bit 24 the extended flag; e.g.
				// 0x011C0001 gives scanCode 28 and isExtended true.
				int lp = msg.LParam.ToInt32();
				isExtended  = (lp & 0x1000000) != 0;
				scanCode    = (lp & 0xff0000) >> 16;

				skipKeys    = false;
			}

			return base.PreProcessMessage(ref msg);
		}

		protected override void WndProc(ref Message m)
		{
			if(m.Msg != WM_CONTEXTMENU)
				base.WndProc(ref m);
		}

		private void NonLocalizedTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// These modifier combinations are dropped whatever the scan code, which also blocks
			// both paste shortcuts.
			if(e.Alt || (e.Shift && e.Control) || (e.Control && (e.KeyCode == Keys.V)) || 
								(e.Shift && (e.KeyCode == Keys.Insert)))
			{
				skipKeys = true;
			}
			else
			{
				skipKeys = !ValidScanCode(scanCode, isExtended);
			}

			if(skipKeys && !e.Alt)
			{
				Beep(500,50);
			}

			e.Handled = skipKeys;
		}
		private void NonLocalizedTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = skipKeys;
		}

		/// <summary>
		/// Matches the plain control list for any key, and the second list only when the extended
		/// flag is set.
		/// </summary>
		private bool IsControlCharacter(int scan_code, Boolean is_extended)
		{
			int[] controlScanCode = { 1, 14, 15, 28, 42, 54, 58 };
			int[] controlScanCodeExted = { 69, 75, 77, 83 };

			Boolean isControlCode = false;

			foreach(int ccode in controlScanCode)
			{
				if(ccode == scan_code)
				{
					isControlCode = true;
					break;
				}
			}

			if(is_extended)
			{
				foreach(int cextedCode in controlScanCodeExted)
				{
					if(cextedCode == scan_code)
					{
						isControlCode = true;
						break;
					}
				}				
			}

			return isControlCode;
		}


		/// <summary>
		/// A key passes if it is a control code; otherwise any extended key fails, and a plain key
		/// passes only inside the listed ranges or as 57.
		/// </summary>
		private bool ValidScanCode(int scan_code, Boolean is_extended)
		{
			if(IsControlCharacter(scan_code, is_extended))
				return true;

			if(is_extended)
				return false;

			if(! (((scan_code >= 2) && (scan_code <=13)) || 
					((scan_code >= 16) && (scan_code <=27)) ||
					((scan_code >= 30) && (scan_code <=41)) ||
					((scan_code >= 43) && (scan_code <=53)) ||
					(scan_code == 57)/*space*/))
					return false;

			return true;
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}

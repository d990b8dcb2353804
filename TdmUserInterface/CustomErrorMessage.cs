using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// The drive manager's message boxes, and its wait window: ShowWait shows a top-most window
	/// with the text until DoneWait closes it, or until a modal dialog's message loop goes idle.
	/// </summary>
	public class CustomErrorMessage
	{
		private static ErasingPopupForm waitForm;

		public static DialogResult ShowErr(string text, string caption)
		{
			return MessageBox.Show(text, caption);
		}

		public static DialogResult ShowErr(string text, string caption, MessageBoxButtons buttons)
		{
			return MessageBox.Show(text, caption, buttons);
		}

		public static DialogResult ShowErr(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
		{
			return MessageBox.Show(owner, text, caption, buttons);
		}

		public static void ShowWait(string text)
		{
			DoneWait();
			waitForm = new ErasingPopupForm(text);
			waitForm.Show();
			waitForm.Refresh();
			// The work waited for holds the thread; a message loop that goes idle meanwhile is a
			// modal dialog's or message box's (Mono disables the other forms for one), which the
			// wait window must not cover.
			Application.Idle += DoneWaitOnIdle;
		}

		private static void DoneWaitOnIdle(object sender, System.EventArgs e)
		{
			DoneWait();
		}

		public static void DoneWait()
		{
			Application.Idle -= DoneWaitOnIdle;
			if (waitForm != null)
			{
				waitForm.Close();
				waitForm = null;
			}
		}
	}
}

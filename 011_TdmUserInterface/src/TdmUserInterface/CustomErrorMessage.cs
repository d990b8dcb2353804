using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// The drive manager's message boxes, and its wait window: ShowWait shows a top-most window
	/// with the text until DoneWait closes it.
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
		}

		public static void DoneWait()
		{
			if (waitForm != null)
			{
				waitForm.Close();
				waitForm = null;
			}
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// An output board shown as a strip of text in its form: errors in red, messages in the
	/// normal colour. It has no text of its own for return codes, so OutputReturnCode leaves them
	/// to the caller.
	/// </summary>
	public class LabelOutputBoard : Label, OutputBoard
	{
		public void Clear()
		{
			Text = "";
		}

		public void AppendError(string text)
		{
			ForeColor = Color.Red;
			Append(text);
		}

		public void AppendMessage(string text)
		{
			ForeColor = SystemColors.ControlText;
			Append(text);
		}

		public bool OutputReturnCode(uint retcode)
		{
			return false;
		}

		private void Append(string text)
		{
			Text = (Text == "") ? text : Text + Environment.NewLine + text;
		}
	}
}

using System.Windows.Forms;

namespace TdmUserInterface
{
	/// <summary>
	/// The strip of text that the drive manager's forms lay out for their output.
	/// </summary>
	public class LabelOutputBoard : Label
	{
	}
}

// Stand-in for the ActiveX web browser's DocumentComplete event arguments. Only an event handler
// that nothing wires names the type, so it holds no members.
namespace AxSHDocVw
{
	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
	}
}

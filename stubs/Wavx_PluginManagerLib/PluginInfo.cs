// Stand-in for the plugin manager's interop library: the interfaces that the plugin manager asks
// of a plugin's info class (created by the ProgId in the plugin's descriptor), written from the
// classes that implement them.
using System.Runtime.InteropServices;

namespace Wavx_PluginManagerLib
{
	/// <summary>
	/// Asked by the plugin manager whether the plugin's tab is shown.
	/// </summary>
	[ComVisible(true)]
	public interface IPluginInfo
	{
		bool HidePlugin();
	}

	/// <summary>
	/// Asked by the plugin manager whether the plugin's device is set up.
	/// </summary>
	[ComVisible(true)]
	public interface IInitializationStatus
	{
		bool IsInitialized();
		bool IsReinitializationPossible();
	}
}

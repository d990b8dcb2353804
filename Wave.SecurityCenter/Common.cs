using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Wave.SecurityCenter
{
	/// <summary>
	/// Helpers shared by the security center's window and status bar.
	/// </summary>
	public class Common
	{
		/// <summary>
		/// True when the TPM is left to Microsoft's CAPI, so the security chip's state is not shown.
		/// </summary>
		public static bool IsMSCAPI()
		{
			object mscapi = RegistryAccess.GetValue("MSCAPI", 0);
			return mscapi is int && (int)mscapi == 1;
		}

		/// <summary>
		/// Shows the help file named by the resources, beside the program, and returns its path;
		/// "" when there is none.
		/// </summary>
		public static string GetHelpFile(ResourceManager rm)
		{
			string helpFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				rm.GetString("resstrHelpFile"));
			if (!File.Exists(helpFile))
			{
				return "";
			}
			Help.ShowHelp(null, helpFile);
			return helpFile;
		}

		public static bool IsRTLCulture(CultureInfo culture)
		{
			return culture.TextInfo.IsRightToLeft;
		}
	}
}

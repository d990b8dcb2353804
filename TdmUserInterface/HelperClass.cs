using System.Globalization;

namespace TdmUserInterface
{
	/// <summary>
	/// The drive manager's strings for the programs beside it, read by their resource names.
	/// </summary>
	public class HelperClass
	{
		public static string GetStringProperty(string name, CultureInfo culture)
		{
			return Resource.ResourceManager.GetString(name, culture);
		}
	}
}

using System;
using System.Collections;

namespace Wave.SecurityCenter
{
	/// <summary>
	/// PluginSorter is the Comparer class used to sort the contents of the collections
	/// (via ArrayList.Sort()) whose elements are Plugin objects.
	/// </summary>
	public class PluginSorter:IComparer
	{
		/// <summary>
		/// PluginSorter constructor
		/// </summary>
		public PluginSorter()
		{
		}

		/// <summary>
		/// Compare orders two Plugin objects by their Order property
		/// </summary>
		/// <param name="x">Plugin object 0</param>
		/// <param name="y">Plugin object 1</param>
		/// <returns>If less than 0, x is to be sorted before y; if 0, positions remain same; if greater than 0, y is to be sorted before x</returns>
		public int Compare(object x, object y)
		{
			// Both arguments must be Plugin objects; any other type throws InvalidCastException,
			// and a null argument throws NullReferenceException. Equal Order values return 0, and
			// ArrayList.Sort is not stable, so such plugins keep no guaranteed relative order.
			Wave.UserInterface.Controls.Plugin lx = (Wave.UserInterface.Controls.Plugin)x;
			Wave.UserInterface.Controls.Plugin ly = (Wave.UserInterface.Controls.Plugin)y;
			if(lx.Order > ly.Order)
				return 1;
			else if(lx.Order < ly.Order)
				return -1;
			return 0;
		}
	}
}

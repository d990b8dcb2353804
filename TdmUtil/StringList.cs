/*
 * Collects strings in an ArrayList and joins them with a separator; join on an empty list returns
 * an empty string.
 */
using System.Collections;

namespace TdmUtil
{
		public class StringList
		{
			protected ArrayList strList = new ArrayList();
			public StringList()
			{
			}
			public void Add(string str)
			{
				strList.Add(str);
			}
			public int count()
			{
				return strList.Count;
			}
			public string join(string separator)
			{
				return string.Join(separator, (string[])strList.ToArray(typeof(string)));
			}
		}
}

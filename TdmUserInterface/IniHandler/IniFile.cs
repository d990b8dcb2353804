using System;
using System.Collections.Generic;
using System.IO;

namespace IniHandler
{
	/// <summary>
	/// A text file of [sections] and key=value lines. IniWriteValue sets one key, adding its
	/// section or key where missing, and keeps the other lines as they are.
	/// </summary>
	public class IniFile
	{
		private string path;

		public IniFile(string INIPath)
		{
			path = INIPath;
		}

		public void IniWriteValue(string Section, string Key, string Value)
		{
			List<string> lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
			int section = lines.FindIndex(line => line.Trim().Equals("[" + Section + "]", StringComparison.OrdinalIgnoreCase));
			if (section < 0)
			{
				lines.Add("[" + Section + "]");
				section = lines.Count - 1;
			}
			int end = lines.FindIndex(section + 1, line => line.TrimStart().StartsWith("["));
			if (end < 0)
				end = lines.Count;
			int key = lines.FindIndex(section + 1, end - section - 1, line => line.Split('=')[0].Trim().Equals(Key, StringComparison.OrdinalIgnoreCase));
			if (key < 0)
				lines.Insert(end, Key + "=" + Value);
			else
				lines[key] = Key + "=" + Value;
			File.WriteAllLines(path, lines.ToArray());
		}
	}
}

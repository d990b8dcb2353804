// Stand-in for the plugin manager server that the security center registers its plugins with.
// For each plugin it creates the plugin's info class, named by ProgId in the plugin's descriptor,
// and asks it whether the plugin is hidden. A plugin with no info class is kept.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Wavx_PluginManagerLib;

namespace Wave.EmbassySecurityCenter
{
	public class PluginManager
	{
		private Hashtable m_infos = new Hashtable();

		/// <summary>
		/// Creates the info class of the plugin; -1 when it is named and found but can't be created.
		/// </summary>
		public int RegisterPlugin(ref object plugin)
		{
			Type infoType = FindProgId(GetProperty(plugin, "InfoProgId") as string);
			if (infoType == null)
			{
				return 0;
			}
			try
			{
				m_infos[GetProperty(plugin, "Identifier")] = Activator.CreateInstance(infoType);
			}
			catch
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Asks the registered info class of the plugin: 1 when it hides the plugin, else 0.
		/// </summary>
		public int IsPluginToBeExcluded(ref object plugin)
		{
			IPluginInfo info = m_infos[GetProperty(plugin, "Identifier")] as IPluginInfo;
			if (info == null)
			{
				return 0;
			}
			return info.HidePlugin() ? 1 : 0;
		}

		private static object GetProperty(object plugin, string name)
		{
			return plugin.GetType().InvokeMember(name, BindingFlags.GetProperty, null, plugin, null);
		}

		// A class is found by its ProgId among the loaded assemblies, then among those beside the program.
		private static Type FindProgId(string progId)
		{
			if (progId == null || progId == "")
			{
				return null;
			}
			Type type = FindLoadedProgId(progId);
			if (type == null)
			{
				foreach (string file in Directory.GetFiles(Path.GetDirectoryName(typeof(PluginManager).Assembly.Location), "*.dll"))
				{
					try
					{
						Assembly.LoadFrom(file);
					}
					catch
					{
					}
				}
				type = FindLoadedProgId(progId);
			}
			return type;
		}

		private static Type FindLoadedProgId(string progId)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch
				{
					continue;
				}
				foreach (Type type in types)
				{
					ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
					if (attribute != null && attribute.Value == progId)
					{
						return type;
					}
				}
			}
			return null;
		}
	}
}

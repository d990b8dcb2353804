// The example host: does the part of the COM client that calls one of the project's COM classes
// (a page's script, the plugin manager, the uninstaller, an installer). It creates the class whose
// ProgId (or, where it has none, full name) is given, calls one method with the arguments
// converted to its parameter types, and prints what it returns and its out values.
//   mono bin/ComHost.exe <ProgId-or-full-type-name> <method> [args...]
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ComHost
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: ComHost <ProgId-or-full-type-name> <method> [args...]");
				return 2;
			}
			Type type = FindClass(args[0]);
			if (type == null)
			{
				Console.Error.WriteLine("no class " + args[0]);
				return 2;
			}
			int count = args.Length - 2;
			MethodInfo method = Array.Find(type.GetMethods(), m => m.Name == args[1]
				&& Array.FindAll(m.GetParameters(), p => !p.IsOut).Length == count);
			if (method == null)
			{
				Console.Error.WriteLine("no method " + args[1] + " of " + count + " arguments");
				return 2;
			}

			ParameterInfo[] parameters = method.GetParameters();
			object[] values = new object[parameters.Length];
			int next = 2;
			for (int i = 0; i < parameters.Length; i++)
				if (!parameters[i].IsOut)
					values[i] = Convert.ChangeType(args[next++], parameters[i].ParameterType, CultureInfo.InvariantCulture);

			object result;
			try
			{
				result = method.Invoke(Activator.CreateInstance(type), values);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
				return 1;
			}
			if (method.ReturnType != typeof(void))
				Console.WriteLine(result);
			for (int i = 0; i < parameters.Length; i++)
				if (parameters[i].IsOut)
					Console.WriteLine(parameters[i].Name + " = " + values[i]);
			return 0;
		}

		static Type FindClass(string name)
		{
			string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			foreach (string file in Directory.GetFiles(folder))
			{
				if (!file.EndsWith(".dll") && !file.EndsWith(".exe"))
					continue;
				Type[] types;
				try
				{
					types = Assembly.LoadFrom(file).GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				catch (Exception)
				{
					continue;
				}
				foreach (Type type in types)
				{
					if (type == null || !type.IsClass || type.IsAbstract)
						continue;
					ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
					if ((progId != null ? progId.Value : type.FullName) == name)
						return type;
				}
			}
			return null;
		}
	}
}

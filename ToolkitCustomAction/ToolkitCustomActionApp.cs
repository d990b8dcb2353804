using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using Wave.Utils;

namespace ToolkitCustomAction
{
	public enum TCA_RC
	{
		OK,
		Error,
		E_InvalidParameter
	}

	
	class ToolkitCustomActionApp
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{

			string useFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Northwind Software\\";
			if (!Directory.Exists(useFolder))
			{
				Directory.CreateDirectory(useFolder);
			}
			string useFile = useFolder + "\\Wave_Toolkit_Install_Log.txt";
			
			Log.Init(Wave.Utils.TraceLevel.Info, useFile, true);
			Log.Info("ToolkitCustomAction.Main()");
			String fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
			Log.Info("Build Version: " + fileVersion);
			int status;
			string verb;

			try
			{
				if (args.Length < 2)
				{
					Log.Error("Number of args too few: {0}", args.Length);
					status = Usage();
					return status;
				}

				verb = args[0].ToLower();
				Log.Info("Command: {0}", args[0]);

				if (!ParseArguments(args, 1))
				{
					Log.Error("Unable to Parse Arguments {0}", args.Length);
					status = Usage();
					return status;
				}
				// Hashtable indexing returns null for a missing key, so both options are checked
				// here before ToString is called on them.
				if ((Options["TARGETDIR"] == null) || (Options["LibPath"] == null))
				{
					Log.Error("'TargetDir' and 'LibPath' values not found/set");
					status =  (int) TCA_RC.E_InvalidParameter;
					return status;
				}
				
				// Only the exact lowercase text "true" turns on forced removal; "/ForceUninstall"
				// with no value is stored as "1" and does not count, nor does an absent option.
				if ((Options["ForceUninstall"] != null) && (Options["ForceUninstall"].ToString() == "true"))
				{
					Global.Initialize(true, Options["TARGETDIR"].ToString(), Options["LibPath"].ToString());
				}
				else
				{
					Global.Initialize(false, Options["TARGETDIR"].ToString(), Options["LibPath"].ToString());
				}
				// The log is closed and opened again on the same file once the options have been
				// applied.
				Log.Uninit();
				Log.Init(Wave.Utils.TraceLevel.Info, useFile, true);

				// verb is lowercased, so this switch already matches the capitalised commands as
				// well and returns from inside it; the second switch below is reached only for
				// words outside these four.
				switch (verb)
				{
					case "install":
						status = ToolkitInstaller.Install();
						return status;
					case "commit":
						status = ToolkitInstaller.Commit();
						return status;
					case "rollback":
						status = ToolkitInstaller.Rollback();
						return status;
					case "uninstall":
						status = ToolkitInstaller.Uninstall();
						return status;
				}			
				
				//wixlib call these methods with capital first letter								
				switch (args[0])
				{
					case "Install":
                        status = ToolkitInstaller.Install();
                        return status;
					case "Commit":
						status = ToolkitInstaller.Rollback();
						return status;
					case "Rollback":
                        status = ToolkitInstaller.Rollback();
                        return status;
					case "Uninstall":
                        status = ToolkitInstaller.Uninstall();
                        return status;
				}

				Log.Error("Invalid Command provided: {0} or {1}", verb, args[0]);
				status = Usage();
			}
			catch (Exception e)
			{
				// Any exception, including one thrown by an installer step, is reported to the
				// caller as E_InvalidParameter rather than Error.
				Log.Error("ToolkitCustomAction Main() exeception: {0}", e.Message);
				Log.Uninit();
				status = (int) TCA_RC.E_InvalidParameter;
			}
			return status;
		}


		/// <summary>
		/// Parse the command line options
		/// </summary>
		/// <param name="args"> array of command line options</param>
		/// <param name="startIndex">starting index from which to processs</param>
		/// <returns>true if every option starts with a switch char</returns>
		private static bool ParseArguments(string[] args, int startIndex)
		{
			// Options are rebuilt on each call; a repeated name keeps its last value, and the
			// names are case-sensitive.
			Options = new Hashtable();

			for (int i = startIndex; i < args.Length; i++)
			{
				string option = args[i];

				// An empty argument makes option[0] throw IndexOutOfRangeException; Main turns
				// that into E_InvalidParameter.
				if (!IsSwitchChar(option[0])) return false;

				string optionStr = option.Remove(0, 1);
				// The split is at the first '=', so "/a=b=c" stores key "a" with value "b=c".
				int index = optionStr.IndexOf('=');
				if (index == -1)
				{
					Log.Info("/<{0}>", optionStr);
					// A bare switch with no '=' is stored as the string "1".
					Options[optionStr]	= "1";

				}
				else
				{
					string arg	= optionStr.Substring(index + 1);
					optionStr	= optionStr.Substring(0, index);
					Log.Info("/<{0}> = <{1}>", optionStr, arg);
					Options[optionStr]	= arg;
				}
			}
			return true;
		}

		/// <summary>
		/// check for akceptable switch char /,-
		/// </summary>
		/// <param name="ch">character for switch</param>
		/// <returns>true if the character is a switch char</returns>
		private static bool IsSwitchChar(char ch)
		{
			return ((ch == '/') || (ch == '-'));
		}

		/// <summary>
		/// show usage
		/// </summary>
		/// <returns>invalid parameter</returns>
		private static int Usage()
		{
			Log.Error("Usage: <app> install/commit/rollback/uninstall /TARGETDIR=... [/name=value]");
			return (int) TCA_RC.E_InvalidParameter;
		}

		/// <summary>
		/// static hash table of options
		/// </summary>
		static Hashtable	Options;
	}
}

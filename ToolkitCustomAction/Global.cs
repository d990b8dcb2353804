/*
 * Holds settings shared by the installer classes; Initialize must run first, since NoUninstall
 * starts true and LibPath null, and it derives the log file path from LibPath.
 */
using System.IO;
using Microsoft.Win32;

namespace ToolkitCustomAction
{
	class Global
	{
		public Global()
		{
		}


		public static bool NoUninstall = true;
		public static string TargetDir;
		public static string LogFileName;
        public static string LibPath;


        public static void Initialize(bool bForceUninstall, string targetDir, string libPath)
		{
			NoUninstall = !bForceUninstall;
			TargetDir	= targetDir;
            LibPath     = libPath;
			LogFileName	= Path.Combine(LibPath,"wave_install_log.txt");
		}

	}
}

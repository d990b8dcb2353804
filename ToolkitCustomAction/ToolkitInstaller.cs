/*
 * Runs each phase across the component installers in a fixed order, calling the next only if the
 * previous returned 0 and returning the first nonzero code. For example, if
 * TcgClientService2Installer.Install returns -1, ArchiverLibraryInstaller.Install is never called
 * and -1 is returned. Only Commit includes ConfigurationInstaller.
 */
using Microsoft.Win32;
using Wave.Utils;

namespace ToolkitCustomAction
{
	class ToolkitInstaller
	{
		public static string		LastError = "";

		/// <summary>
		/// Install
		/// </summary>
		/// <returns>
		/// OK
		/// Error
		/// </returns>
		public static int Install()
		{
			using(new EnterBlock("ToolkitInstaller.Install()"))
			{
				int retVal = TcgClientService2Installer.Install();
				if (retVal == 0)
				{
					retVal = ArchiverLibraryInstaller.Install();
                }
				return retVal;
			}
		}


		/// <summary>
		/// Commit
		/// </summary>
		/// <returns>
		/// OK
		/// Error
		/// </returns>
		public static int Commit()
		{
			using(new EnterBlock("ToolkitInstaller.Commit()"))
			{
				int retVal = TcgClientService2Installer.Commit();
				if (retVal == 0)
				{
					retVal = ArchiverLibraryInstaller.Commit();
				}
                if (retVal == 0)
                {
                    // Configuration is registered last, after both other commits, which as shown
                    // return 0.
                    retVal = ConfigurationInstaller.Commit();
                }
				return retVal;
			}
		}
	


		/// <summary>
		/// Rollback
		/// </summary>
		/// <returns>
		/// OK
		/// Error
		/// </returns>
		public static int Rollback()
		{
			using(new EnterBlock("ToolkitInstaller.Rollback()"))
			{
				int retVal = TcgClientService2Installer.Rollback();
				if (retVal == 0)
				{
					retVal = ArchiverLibraryInstaller.Rollback();
				}
				return retVal;				
			}
		}

		/// <summary>
		/// Uninstall
		/// </summary>
		/// <returns>
		/// OK
		/// Error
		/// </returns>
		public static int Uninstall()
		{
			using(new EnterBlock("ToolkitInstaller.Uninstall()"))
			{
				int retVal = TcgClientService2Installer.Uninstall();
				if (retVal == 0)
				{
					retVal = ArchiverLibraryInstaller.Uninstall();
				}
                return retVal;
			}
		}
	}
}

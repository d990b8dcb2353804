/*
 * Registers the library file in Global.LibPath for COM on install and unregisters it on rollback
 * or uninstall, returning 0 on success or -1 with the message in LastError. Uninstall2 does
 * nothing until Global.Initialize has enabled forced removal. Global.LibPath must be set by then
 * as well, because a null path makes Path.Combine throw.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Wave.Utils;

namespace ToolkitCustomAction
{
	class ArchiverLibraryInstaller
	{
		/// <summary>
		/// Only written on failure, so a later success leaves an earlier message in place.
		/// </summary>
		public static string LastError = "";

		public static string AssemblyFileName
		{
			get { return Path.Combine(Global.LibPath, "ArchiverLibrary.dll"); }
		}

		/// <summary>
		/// Install
		/// </summary>
		/// <returns>
		/// OK
		/// Error
		/// </returns>
		public static int Install()
		{
			using(new EnterBlock("ArchiverLibraryInstaller.Install()"))
			{
				try
				{
					Assembly MyAssembly = Assembly.LoadFrom(AssemblyFileName);

                    if (MyAssembly != null)
                    {
						Log.Info("assembly found");
					}

					// Register the new COM object
					RegistrationServices regsrv = new RegistrationServices();
					// SetCodeBase records the file's path in the registration so COM can load the
					// library from LibPath. A false result becomes an exception so it takes the
					// same -1 path as load errors.
					if (!regsrv.RegisterAssembly(MyAssembly, AssemblyRegistrationFlags.SetCodeBase))
					{
						throw new Exception("cannot register component");
					}
					Log.Info("ArchiverLibrary has been registered");
				}
				catch(Exception e)
				{
					LastError = string.Format("error while installing ArchiverLibrary: [{0}]", e.Message);
					Log.Error(LastError);
					return -1;
				}

				return 0;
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
			using(new EnterBlock("ArchiverLibraryInstaller.Commit()"))
			{
				return 0;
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
			using(new EnterBlock("ArchiverLibraryInstaller.Rollback()"))
			{
				return Uninstall2();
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
			using(new EnterBlock("ArchiverLibraryInstaller.Uninstall()"))
			{
				return Uninstall2();
			}
		}
	
		/// <summary>
		/// Shared by Rollback and Uninstall; with NoUninstall at its default true it returns 0 at
		/// once.
		/// </summary>
		private static int Uninstall2()
		{
			if(Global.NoUninstall)
			{
				return 0;
			}

			try
			{
				Assembly MyAssembly = Assembly.LoadFrom(AssemblyFileName);

				if (MyAssembly != null) 
				{
					Log.Info("assembly found");
				}
	
				// Unregister the COM object
				RegistrationServices regsrv = new RegistrationServices();
				if (! regsrv.UnregisterAssembly(MyAssembly))
				{
					throw new Exception("cannot unregister component");
				}
				Log.Info("ArchiverLibrary has been unregistered");
			}
			catch(Exception e)
			{
				LastError = string.Format("error while uninstalling ArchiverLibrary: [{0}]", e.Message);
				Log.Error(LastError);
				return -1;
			}

			return 0;
		}

	}

}

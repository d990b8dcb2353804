/*
 * Replaces a library's COM registration. Install deletes class keys under HKEY_CLASSES_ROOT\CLSID
 * that ContainsWaveTcgClientServicesClass matches by CodeBase, then registers the library in
 * Global.LibPath for COM and creates two event log sources if they are missing. Rollback and
 * Uninstall share Uninstall2, which unregisters only once Global.Initialize has enabled forced
 * removal. Public methods return 0 on success or -1 on failure.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;
using Wave.Utils;

namespace ToolkitCustomAction
{
    class TcgClientService2Installer
    {
        /// <summary>
        /// Set by Install's outer catch and by Uninstall2; Install's early returns after failing to
        /// open or list CLSID give -1 without changing it.
        /// </summary>
        public static string LastError = "";

        public static string AssemblyFileName
        {
            get { return Path.Combine(Global.LibPath, "Wave.TCG.ClientServices2.dll"); }
        }

        public static string ToolkitEventSourceName = "Wave TCG Client Services";

        private static string WavePlatformSource = "Wave Platform Security";


        /// <summary>
        /// Install
        /// </summary>
        /// <returns>
        /// OK
        /// Error
        /// </returns>
        public static int Install()
        {
            using (new EnterBlock("TcgClientService2Installer.Install()"))
            {
                try
                {
                    RegistryKey obKey;

                    try
                    {
                        // Opened writable because matching class keys are deleted through this
                        // parent key. If the open throws, for example without write rights,
                        // Install stops with -1 before anything is registered.
                        obKey = Registry.ClassesRoot.OpenSubKey("CLSID", true);
                    }
                    catch (Exception objException)
                    {
                        Log.Error("Unable to Open Registry: " + objException.Message);
                        return -1;
                    }

                    string[] saSubKeyNames;
                    try
                    {
                        // The names are captured as an array before the loop, so deleting keys
                        // inside the loop does not disturb the iteration.
                        saSubKeyNames = obKey.GetSubKeyNames();
                    }
                    catch (Exception objException)
                    {
                        Log.Error("Unable to Get SubKeyNames: " + objException.Message);
                        return -1;
                    }

                    try
                    {
                        foreach (string sSubKeyName in saSubKeyNames)
                        {
                            RegistryKey obOpenSubKey;
                            try
                            {
                                // Opened read-only just for inspection; a key that cannot be
                                // opened is skipped with a warning and left in place.
                                obOpenSubKey = obKey.OpenSubKey(sSubKeyName);
                            }
                            catch(Exception objException)
                            {
                                Log.Warn("Unable to open Key: " + sSubKeyName + " Error: " + objException.Message);
                                continue;
                            }
                            // Exceptions from the check, the name test or Close are discarded
                            // without logging so one bad key cannot end the loop.
                            try
                            {
                                bool bContains =  ContainsWaveTcgClientServicesClass(obOpenSubKey);
                                // A class key is removed when the subtree search found a matching
                                // CodeBase or the name test holds. The search is evaluated first,
                                // so it runs for every key.
                                if (obOpenSubKey.Name.StartsWith("Wave.TCG.ClientService") || bContains)
                                {
                                    try
                                    {
                                        // Deleted through the writable parent; a failed delete is
                                        // only logged, so the cleanup and the registration below
                                        // go on.
                                        obKey.DeleteSubKeyTree(sSubKeyName);
                                    }
                                    catch (Exception objException)
                                    {
                                        Log.Error("Failed to Delete key: " + sSubKeyName + " Error: " + objException.Message);
                                    }
                                }
                                obOpenSubKey.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception objException)
                    {
                        Log.Warn("Unable to open key Error: " + objException.Message);
                    }
                    obKey.Close();

                    Log.Info("old registration has been removed");

                    Assembly MyAssembly = Assembly.LoadFrom(AssemblyFileName);

                    if (MyAssembly != null)
                    {
                        Log.Info("assembly found");
                    }

                    // Register the new COM object
                    RegistrationServices regsrv = new RegistrationServices();
                    // SetCodeBase records the file's path in the new registration so COM can load
                    // the library from LibPath. A false result becomes an exception so it follows
                    // the same -1 path as load failures.
                    if (!regsrv.RegisterAssembly(MyAssembly, AssemblyRegistrationFlags.SetCodeBase))
                    {
                        throw new Exception("cannot register component");
                    }
                    Log.Info("TcgClientService2 has been registered");

                    // Create the TCG event log source if it does not exist
                    if (EventLog.SourceExists(ToolkitEventSourceName) == false)
                    {
                        // A null log name places the source in the Application event log. Any
                        // failure creating a source is caught below and returns -1, even though
                        // registration has already succeeded.
                        EventLog.CreateEventSource(ToolkitEventSourceName, null);
                        Log.Info("Toolkit Event Source created");
                    }

                    // Create the platform security event log source if it does not exist
                    if (EventLog.SourceExists(WavePlatformSource) == false)
                    {
                        EventLog.CreateEventSource(WavePlatformSource, null);
                        Log.Info("'Wave Platform Security' Event Source created");
                    }
                }
                catch (Exception e)
                {
                    LastError = string.Format("error while installing TcgClientService2: [{0}]", e.Message);
                    Log.Error(LastError);
                    return -1;
                }

                return 0;
            }
        }


        /// <summary>
        /// Depth-first search of a key and its subkeys for a CodeBase string ending in the file
        /// name below. For example, a CodeBase ending in ClientServices.dll matches, while one
        /// ending in ClientServices2.dll does not, since the compared suffix lacks the 2; so the
        /// registration made by Install survives. The comparison is case-sensitive, and a
        /// non-string CodeBase reads as null and is ignored.
        /// </summary>
        private static bool ContainsWaveTcgClientServicesClass(RegistryKey key)
        {
            string sCodeBase;

            try
            {
                sCodeBase = key.GetValue("CodeBase") as string;
            }
            catch (Exception objException)
            {
                Log.Warn("Unable to open key Error: " + objException.Message);
                return false;
            }

            if (sCodeBase != null)
            {
                if (sCodeBase.EndsWith("Wave.TCG.ClientServices.dll"))
                {
                    return true;
                }
            }

            if (key.SubKeyCount<=0)
            {
                return false;
            }

            try
            {
                foreach (string sSubKeyName in key.GetSubKeyNames())
                {
                    RegistryKey obOpenSubKey;
                    try
                    {
                        obOpenSubKey = key.OpenSubKey(sSubKeyName);
                    }
                    catch (Exception objException)
                    {
                        Log.Warn("Unable to open key: " + sSubKeyName + " Error: " + objException.Message);
                        continue;
                    }
                    try
                    {
                        // Recurses into the nested key; the first match anywhere in the subtree
                        // ends the search with true, and exceptions from one branch are discarded
                        // so the remaining branches are still searched.
                        bool bContains = ContainsWaveTcgClientServicesClass(obOpenSubKey);
                        obOpenSubKey.Close();
                        if (bContains)
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception objException)
            {
                Log.Warn("Unable to process subkey  Error: " + objException.Message);
            }
            return false;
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
            using (new EnterBlock("TcgClientService2Installer.Commit()"))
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
            using (new EnterBlock("TcgClientService2Installer.Rollback()"))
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
            using (new EnterBlock("TcgClientService2Installer.Uninstall()"))
            {
                return Uninstall2();
            }
        }

        private static int Uninstall2()
        {
            // With NoUninstall still at its default true, Rollback and Uninstall return 0 without
            // touching the registration.
            if (Global.NoUninstall)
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
                // Removes the COM registration made for this assembly; a false result is raised as
                // an exception so it is reported through LastError as -1.
                if (!regsrv.UnregisterAssembly(MyAssembly))
                {
                    throw new Exception("cannot unregister component");
                }
                Log.Info("TcgClientService2 has been unregistered");
            }
            catch (Exception e)
            {
                LastError = string.Format("error while uninstalling TcgClientService2: [{0}]", e.Message);
                Log.Error(LastError);
                return -1;
            }
            return 0;
        }
    }
}

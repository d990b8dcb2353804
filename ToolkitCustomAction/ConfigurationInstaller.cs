/*
 * Registers the Configuration assembly for COM during the commit phase only, while Install,
 * Rollback and Uninstall just return 0 inside their EnterBlock scope. Commit loads the assembly by
 * its full display name, so the runtime resolves it through its normal binding rules, not from
 * Global.LibPath. A failed Commit is logged at Info level and returns -1 without setting
 * LastError.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Wave.Utils;

namespace ToolkitCustomAction
{
    class ConfigurationInstaller
    {
        /// <summary>
        /// Assembly.Load binds by this full identity rather than by a file path. If no matching
        /// assembly can be bound the load throws, and Commit returns -1.
        /// </summary>
        private static string assembly = "Configuration, Version=1.0.0.6, Culture=neutral, PublicKeyToken=1c9001346ac57a0c";
        public static string LastError = "";


        /// <summary>
        /// Install
        /// </summary>
        /// <returns>
        /// OK
        /// Error
        /// </returns>
        public static int Install()
        {
            using (new EnterBlock("ConfigurationInstaller.Install()"))
            {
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
            using (new EnterBlock("ConfigurationInstaller.Commit()"))
            {
                // Starts at 0 and is set to -1 on either failure path, so both failures end at the
                // single return below instead of returning from inside the try.
                int retcode = 0;

                try
                {
                    // Register the Configuration COM object
                    Assembly MyAssembly = Assembly.Load(assembly);

                    // MyAssembly.Location is the path the runtime actually loaded from; logging it
                    // shows which copy the name resolved to.
                    Log.Info("assembly " + assembly + " found at " + MyAssembly.Location);
                    RegistrationServices regsrv = new RegistrationServices();
                    // A false result, like a thrown exception, is logged rather than raised and
                    // yields -1.
                    if (!regsrv.RegisterAssembly(MyAssembly, AssemblyRegistrationFlags.SetCodeBase))
                    {
                        Log.Info("failed to register Configuration.dll component");
                        retcode = -1;
                    }
                    else
                    {
                        Log.Info("Configuration.dll has been registered");
                    }
                }
                catch (Exception e)
                {
                    // Errors from loading or registering land here; only the message is logged, at
                    // Info level, and LastError stays unchanged.
                    Log.Info("failed to register Configuration.dll component " + e.Message);
                    retcode = -1;
                }
                return retcode;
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
            using (new EnterBlock("ConfigurationInstaller.Rollback()"))
            {
                return 0;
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
            using (new EnterBlock("ConfigurationInstaller.Uninstall()"))
            {
                return 0;
            }
        }

        private static int Uninstall2()
        {
            using (new EnterBlock("ConfigurationInstaller.Uninstall2()"))
            {
                if (Global.NoUninstall)
                {
                    return 0;
                }

                try
                {
                    Assembly MyAssembly = Assembly.Load(assembly);
                    Log.Info("assembly " + assembly + " found at " + MyAssembly.Location);
                    // Unregister the COM object
                    RegistrationServices regsrv = new RegistrationServices();
                    if (!regsrv.UnregisterAssembly(MyAssembly))
                    {
                        Log.Info("cannot unregister  Configuration component");
                        return -1;
                    }
                    Log.Info("Configuration has been unregistered");
                }
                catch (Exception e)
                {
                    LastError = string.Format("error while uninstalling Configuration: [{0}]", e.Message);
                    Log.Error(LastError);
                    return -1;
                }

                return 0;
            }
        }
    }
}

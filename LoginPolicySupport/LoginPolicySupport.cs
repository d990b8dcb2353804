/*
 * Keeps and restores the Winlogon DisableCAD registry value, and reads or changes authentication
 * manager policies, through a COM-visible interface. PreserveCAD and RestoreCAD share state only
 * through a cached DisableCAD value under a separate HKLM key. When the EnableSSO policy value is
 * "1", PreserveCAD stores the current setting as 0 or 1 and then forces DisableCAD to 1.
 * RestoreCAD reads that cache, deletes it and writes it back, so it has effect only after such a
 * PreserveCAD found the cache key. The other methods load the "Authentication Manager" policy
 * collection from a PolicyManager and act on one policy key.
 */
using System;
using System.Runtime.InteropServices;
using Wave.Configuration;

namespace LoginPolicySupport
{
    /// <summary>
    /// The fixed GUID and DispId values identify the interface and its methods to COM clients, so
    /// changing them breaks callers bound to the old identifiers.
    /// </summary>
    [Guid("931257D0-3B95-4434-A6BA-A77B51306148")]
    public interface ILoginPolicies
    {
        [DispId(1)]
        void PreserveCAD();
        [DispId(2)]
        void RestoreCAD();
        [DispId(3)]
        bool SecureLoginEnabled();
        [DispId(4)]
        void EnableSecureLogin();
        [DispId(5)]
        void SetLogonAuthPolicy();
    }

    /// <summary>
    /// Class GUID under which COM clients create this object.
    /// </summary>
    [Guid("520068DD-3AE1-4a65-A083-D7491D7B0C89")]
    public class LoginPolicies : ILoginPolicies
    {
        /// <summary>
        /// Winlogon key whose DisableCAD value PreserveCAD forces to 1 and RestoreCAD writes back.
        /// </summary>
        const string sDisableCADPath = @"SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\WinLogon";
        /// <summary>
        /// The cache key is opened, never created, so PreserveCAD caches nothing unless this key
        /// already exists.
        /// </summary>
        const string sCADCache = @"SOFTWARE\\Wave Systems Corp.";
        /// <summary>
        /// Policy key whose EnableSSO value decides whether PreserveCAD changes anything.
        /// </summary>
        const string sSSO = @"SOFTWARE\\Policies\\Wave Systems Corp\\Preboot Manager";


        /// <summary>
        /// Native logging entry points; every message is passed as a char array built with
        /// ToCharArray.
        /// </summary>
        [DllImport("Quarodor_ESC_Logging.dll")]
        public static extern void _PrintError(char[] function, int linenumber, char[] formatstring);

        [DllImport("Quarodor_ESC_Logging.dll")]
        public static extern void _PrintEnter(char[] function, char[] formatstring);

        [DllImport("Quarodor_ESC_Logging.dll")]
        public static extern void _PrintExit(char[] function, char[] formatstring);

        [DllImport("Quarodor_ESC_Logging.dll")]
        public static extern void _Print(char[] function, char[] formatstring);

        public LoginPolicies()
        {
        }
        public void PreserveCAD()
        {
            bool bSSO = false;

            Microsoft.Win32.RegistryKey HKLM_Base = Microsoft.Win32.Registry.LocalMachine;
            try
            {
                Microsoft.Win32.RegistryKey HKLM_SSO = HKLM_Base.OpenSubKey(sSSO, true);
                if (HKLM_SSO != null)
                {
                    // A missing EnableSSO value comes back as null, so ToString throws and the
                    // catch logs and returns without touching DisableCAD; only the exact string
                    // "1" counts as enabled.
                    string sSSOEnabled = HKLM_SSO.GetValue("EnableSSO").ToString();
                    if (sSSOEnabled == "1")
                        bSSO = true;
                    else
                        bSSO = false;
                    HKLM_SSO.Close();
                }
            }
            catch
            {
                _Print("EnableSSO".ToCharArray(), "Exception while accessing policies".ToCharArray());
                return;
            }

            // If SSo is enabled then cache current value of the CAD flag and disable it
            if (bSSO)
            {
                // Only 0 or 1 is ever cached, so RestoreCAD's test for "0" maps the cached value
                // back exactly.
                UInt32 DisableCAD = 0;
                try
                {
                    Microsoft.Win32.RegistryKey HKLM_Base1 = Microsoft.Win32.Registry.LocalMachine;

                    Microsoft.Win32.RegistryKey CADPolicyKey = HKLM_Base1.OpenSubKey(sDisableCADPath, true);
                    if (CADPolicyKey != null)
                    {
                        // Values are compared through ToString, so a stored "1" matches whether it
                        // was written as a string or as a number. Anything other than "1", or no
                        // value, is cached as 0.
                        string val = CADPolicyKey.GetValue("DisableCAD", 0).ToString();
                        if(val == "1")
                            DisableCAD = 1;
                        else
                            DisableCAD = 0;

                        // The cache is written before DisableCAD is forced to 1; in the other
                        // order the cache would always hold 1.
                        Microsoft.Win32.RegistryKey CADCacheKey = HKLM_Base1.OpenSubKey(sCADCache, true);
                        if (CADCacheKey != null)
                        {
                            _Print("PreserveCAD".ToCharArray(), "Caching CAD policy!".ToCharArray());
                            CADCacheKey.SetValue("DisableCAD", DisableCAD);
                            CADCacheKey.Close();
                        }
                        _Print("PreserveCAD".ToCharArray(), "Disabling CAD!".ToCharArray());
                        CADPolicyKey.SetValue("DisableCAD", 1);
                    }
                    CADPolicyKey.Close();
                }
                catch (Exception e)
                {
                    // Errors are only logged, so the COM caller is not told that preserving
                    // failed.
                    _Print("PreserveCAD".ToCharArray(), e.StackTrace.ToCharArray());
                }
            }
        }
        public void RestoreCAD()
        {
            try
            {
                Microsoft.Win32.RegistryKey HKLM_Base = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey CADCacheKey = HKLM_Base.OpenSubKey(sCADCache, true);
                if (CADCacheKey != null)
                {
                    Int32 CADVal;
                    // A missing cache value makes ToString throw and the catch logs it, so
                    // RestoreCAD without an earlier PreserveCAD changes nothing; any cached value
                    // other than "0" restores 1.
                    string val = CADCacheKey.GetValue("DisableCAD").ToString();
                    if(val == "0")
                        CADVal = 0;
                    else
                        CADVal = 1;

                    // The cache is deleted before DisableCAD is written, so a second RestoreCAD
                    // call finds no value and does nothing.
                    CADCacheKey.DeleteValue("DisableCAD");
                    CADCacheKey.Close();

                    Microsoft.Win32.RegistryKey CADPolicyKey = HKLM_Base.OpenSubKey(sDisableCADPath, true);
                    if (CADPolicyKey != null)
                    {
                        CADPolicyKey.SetValue("DisableCAD", CADVal);
                        CADPolicyKey.Close();
                    }
                }
            }
            catch
            {
                _Print("RestoreCAD".ToCharArray(), "Exception".ToCharArray());
            }

        }
        public bool SecureLoginEnabled()
        {
            PolicyManager mgr = new PolicyManager();
            bool bSLogon = false;

            if (mgr != null)
            {
                // The collection is loaded outside the try, so errors while loading it reach the
                // caller instead of returning false.
                PolicyCollection col = mgr.GetPolicyCollection("Authentication Manager", PolicyManager.Scope.Default);
                try
                {
                    // Every policy is scanned; if several share the key, the last one decides the
                    // result.
                    foreach (Policy pol in col)
                    {
                        if (pol.Key == "Enable Silent Authentication")
                        {
                            _Print("PreserveCAD".ToCharArray(), "Found Enable Silent Authentication Policy!".ToCharArray());
                            // A policy with this key that is not a BooleanPolicy makes the cast
                            // throw, and the catch then returns false.
                            bSLogon = ((BooleanPolicy)pol).Value;
                        }
                    }
                }
                catch
                {
                    _Print("SecureLoginEnabled".ToCharArray(), "Exception while accessing policies".ToCharArray());
                    return false;
                }

            }

            return bSLogon;
        }
        public void EnableSecureLogin()
        {
            PolicyManager mgr = new PolicyManager();

            if (mgr != null)
            {
                // As in SecureLoginEnabled, loading errors here are not caught.
                PolicyCollection col = mgr.GetPolicyCollection("Authentication Manager", PolicyManager.Scope.Default);
                try
                {
                    foreach (Policy pol in col)
                    {
                        // Each matching policy is set to true; a failed cast is logged and ends
                        // the loop early.
                        if (pol.Key == "Enable Silent Authentication")
                        {
                            _Print("PreserveCAD".ToCharArray(), "Found Enable Silent Authentication Policy!".ToCharArray());
                            ((BooleanPolicy)pol).Value = true;
                        }
                    }
                }
                catch
                {
                    _Print("SecureLoginEnabled".ToCharArray(), "Exception while accessing policies".ToCharArray());
                }

            }

        }
        public void SetLogonAuthPolicy()
        {
            PolicyCollection col;
            PolicyManager mgr = new PolicyManager();
            // Value written into every policy whose key is "LogonPolicy".
            string val = "PWD | BIO";
            // There is no try here, so errors while loading or from the StringPolicy cast
            // propagate to the COM caller.
            col = mgr.GetPolicyCollection("Authentication Manager", PolicyManager.Scope.Default);

            foreach (Policy pol in col)
            {
                if (pol.Key == "LogonPolicy")
                {
                    ((StringPolicy)pol).Value = val;
                }
            }
        }
    }
}

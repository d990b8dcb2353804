/*
 * Lists the physical disks that have an entry under a registry cache key and exposes each drive's
 * cached registry values. GetCacheDrives matches every disk reported by WMI Win32_DiskDrive
 * against the cache subkey names and builds one TDriveCache per match. The sorted result is kept
 * in a static list, shared by all callers under a lock, until refresh clears it. Each property
 * reopens the drive's subkey and reads one value on every access, so it reflects the registry at
 * the time of the call. DrivePartners and similarSibling compare drives within that cached list by
 * their Serial values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tdm.Utils;
using TdmProxy;
using System.Management;

namespace TdmUserInterface
{
    /// <summary>
    /// Instances come only from GetCacheDrives, because the constructor is private.
    /// </summary>
    public class TDriveCache : IComparable
    {
        private const string wmiNamespace = "\\root\\CIMV2";

        private string signature;
        private string physicalDisk;
        private string cacheReg;
        private TDrive realdrive = null;



        /// <summary>
        /// Shared result of the last enumeration. An empty list means it is not loaded yet or
        /// refresh has cleared it, and every access is made under a lock on this list.
        /// </summary>
        static private List<TDriveCache> cacheDrive = new List<TDriveCache>();
        /// <summary>
        /// Filled as a side effect of DrivePartners with partner serials that no cached drive
        /// carries; read through missingPartners.
        /// </summary>
        List<string> missingPartnerSerial = new List<string>();

        private TDriveCache(string signature, string deviceId)
        {
            this.physicalDisk = deviceId;
            this.signature = signature;
            // The signature is the full cache subkey name matched in GetCacheDrives, so this path
            // points at the drive's own values.
            this.cacheReg = "SOFTWARE\\NordaRel\\Trusted Drive Manager\\Cache\\PhysicalDrive\\" + signature;
        }

        /// <summary>
        /// Runs a WQL query in the root\CIMV2 namespace with an enumeration timeout of timeoutsec
        /// seconds.
        /// </summary>
        static private ManagementObjectCollection GetManagementObjectCollection(string sqlQuery, int timeoutsec)
        {
            ManagementPath p = new ManagementPath();
            p.NamespacePath = wmiNamespace;
            ManagementScope s = new ManagementScope(p);

            WqlObjectQuery WMIObjectQuery = new WqlObjectQuery(sqlQuery);
            EnumerationOptions enumerationOptions = new EnumerationOptions();
            enumerationOptions.Timeout = TimeSpan.FromSeconds(timeoutsec);
            ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher(s, WMIObjectQuery, enumerationOptions);
            return searcher.Get();

        }

        /// <summary>
        /// Forces the next GetCacheDrives call to query WMI and the registry again. Arrays that
        /// callers already hold are unaffected.
        /// </summary>
        static public void refresh()
        {
            lock (cacheDrive)
            {
                cacheDrive.Clear();
            }
        }


        static public TDriveCache[] GetCacheDrives()
        {
            lock (cacheDrive)
            {
                // A loaded cache is returned as an array copy, so callers cannot alter the shared
                // list.
                if (cacheDrive.Count > 0)
                {
                    return cacheDrive.ToArray();
                }

                string wqlDiskQuery = "SELECT * FROM Win32_DiskDrive";

                RegKey CachePhysicalDrive =
                    RegKey.OpenRegKey(
                        RegKey.RootType.LocalMachine,
                        "SOFTWARE\\NordaRel\\Trusted Drive Manager\\Cache\\PhysicalDrive",
                        false);

                // These subkey names are the stored signatures that each disk's computed signature
                // is compared against.
                string[] cacheDriveSignatures =
                    CachePhysicalDrive.Key.GetSubKeyNames();

                List<string> allCacheDriveSignatures = new List<string>();
                allCacheDriveSignatures.AddRange(cacheDriveSignatures);

                ManagementObjectCollection diskDrive = GetManagementObjectCollection(wqlDiskQuery, 50);
                // When no disks are found, an empty array is returned and the cache stays empty,
                // so the next call queries again.
                if (diskDrive == null || diskDrive.Count == 0)
                {
                    return new TDriveCache[0];
                }

                List<TDriveCache> listTTDriveCache = new List<TDriveCache>();

                // Builds the signature from the WMI Name followed by the Model, with " ATA Device"
                // removed and the model cut to 20 characters, then turns backslashes and spaces
                // into underscores. For example, Name \\.\PHYSICALDRIVE0 with model "XYZ 500 ATA
                // Device" gives __._PHYSICALDRIVE0XYZ_500.
                foreach (ManagementObject mo in diskDrive)
                {
                    Object moName = mo["Name"];
                    Object moModel = mo["Model"];
                    string signature = "";
                    if (moName != null)
                    {
                        signature = signature + moName.ToString();
                    }
                    if (moModel != null)
                    {
                        string model = moModel.ToString();
                        model = model.Replace(" ATA Device", "");
                        if (model.Length > 20)
                        {
                            model = model.Substring(0, 20);
                        }
                        signature = signature + model;
                    }
                    signature = signature.Replace('\\', '_');
                    signature = signature.Replace(' ', '_');
                    foreach (String cacheSignature in allCacheDriveSignatures)
                    {
                        // A subkey matches when it starts with the disk signature, ignoring case.
                        // Only the first such subkey is used, and subkey names may carry extra
                        // characters after the signature.
                        if (cacheSignature.IndexOf(signature, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            listTTDriveCache.Add(new TDriveCache(cacheSignature, mo["DeviceID"].ToString()));
                            break;
                        }
                    }
                }
                // Sorting goes through CompareTo, which orders drives by their WMI DeviceID
                // string.
                listTTDriveCache.Sort();
                cacheDrive.AddRange(listTTDriveCache);
                return listTTDriveCache.ToArray();
            }
        }




        public string PhysicalDisk
        {
            get { return this.physicalDisk; }
        }

        public string Serial
        {
            get
            {
                // Each read reopens the subkey. Missing values default to an empty string or 0,
                // and the flag properties below count only the integer 1 as true.
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                return (string)CacheDrive.GetValue("Serial", "");
            }
        }

        public int DriveType
        {
            get
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                return (int)CacheDrive.GetValue("DriveType", 0);
            }
        }

        public string[] DriveLayout
        {
            get
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                // An empty Layout value splits into a one-element array holding an empty string,
                // not an empty array.
                string layout = (string)CacheDrive.GetValue("Layout", "");
                char[] separator = { ',' };
                return layout.Split(separator);
            }
        }

        /// <summary>
        /// Splits the comma-separated Partners value into serials. It returns an empty array when
        /// the value is empty or reading the registry throws.
        /// </summary>
        public string[] getPartnersSerial()
        {
            char[] separator = { ',' };
            string[] result = new string[] { };
            try
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                string unsplittedSerialPartners = (string)CacheDrive.GetValue("Partners", "");
                if (unsplittedSerialPartners == "")
                {
                    return result;
                }
                else
                {
                    result = unsplittedSerialPartners.Split(separator);
                }
            }
            catch (Exception e)
            {
                return result;
            }

            return result;
        }

        public string[] missingPartners()
        {
            return missingPartnerSerial.ToArray();
        }

       

        /// <summary>
        /// For each serial in this drive's Partners list, finds the first cached drive with that
        /// serial that is not already collected. That drive is added only if its own Partners list
        /// names this drive's serial back, so partnership must be mutual. Serials with no cached
        /// drive go to missingPartnerSerial. A drive that is found but does not list this one back
        /// is neither added nor reported missing.
        /// </summary>
        public TDriveCache[] DrivePartners
        {
            get
            {
                List<TDriveCache> DrivePartnerList = new List<TDriveCache>();
                // Uses the shared cache, which triggers a full WMI and registry enumeration if it
                // is empty.
                TDriveCache[] DriveList = GetCacheDrives();

                // Cleared on every read, so missingPartners reflects only the latest read of this
                // property.
                missingPartnerSerial.Clear();
                string[] SerialPartners = getPartnersSerial();
                foreach (string s in SerialPartners)
                {
                    bool findSerialPartner = false;
                    foreach (TDriveCache tdc in DriveList)
                    {
                        if (tdc.Serial == s && DrivePartnerList.Contains(tdc) == false)
                        {
                            findSerialPartner = true;
                            string[] PartnersSerialPartners = tdc.getPartnersSerial();
                            foreach (string ss in PartnersSerialPartners)
                            {
                                if (ss == this.Serial)
                                {
                                    DrivePartnerList.Add(tdc);
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    if (!findSerialPartner)
                    {
                        missingPartnerSerial.Add(s);
                    }
                }

                return DrivePartnerList.ToArray();
            }
        }

        /// <summary>
        /// Collects cached drives that have a different serial, the same DriveType and no
        /// Initialize flag. Serial and DriveType are read from the registry again for every
        /// comparison.
        /// </summary>
        public TDriveCache[] similarSibling()
        {
            List<TDriveCache> DrivePartnerList = new List<TDriveCache>();
            TDriveCache[] DriveList = GetCacheDrives();

            foreach (TDriveCache tdc in DriveList)
            {
                if (tdc.Serial != this.Serial
                    && DrivePartnerList.Contains(tdc) == false
                    && tdc.DriveType == this.DriveType
                    && tdc.Initialized == false)
                {
                    DrivePartnerList.Add(tdc);
                }
            }
            return DrivePartnerList.ToArray();
        }

        public string Model
        {
            get
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                return (string)CacheDrive.GetValue("Model", "");
            }
        }

        public bool Initialized
        {
            get
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                return ((int)CacheDrive.GetValue("Initialize", 0)) == 1;
            }
        }

        public bool SecurityEnabled
        {
            get
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                return ((int)CacheDrive.GetValue("Security", 0)) == 1;
            }
        }

        public bool Locked
        {
            get
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                return ((int)CacheDrive.GetValue("Locking", 0)) == 1;
            }
        }

        public bool RemotelyManaged
        {
            get
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                return ((int)CacheDrive.GetValue("RemoteManage", 0)) == 1;
            }
        }

        public bool HasRecoveryUser
        {
            get
            {
                RegKey CacheDrive = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, this.cacheReg, false);
                return ((int)CacheDrive.GetValue("RecoveryUser", 0)) == 1;
            }
        }

        /// <summary>
        /// Creates the TDrive for this disk's DeviceID on first access and reuses it on later
        /// reads.
        /// </summary>
        public TDrive RealDrive
        {
            get
            {
                if (this.realdrive == null)
                    this.realdrive = new TDrive(this.physicalDisk, 50);
                return this.realdrive;
            }
        }

        /// <summary>
        /// For serial S1 with Layout "C,D" this returns "S1 [C,D] ", including the trailing space.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder(this.Serial);
            result.Append(" [");
            bool withSeperator = false;
            foreach (string s in this.DriveLayout)
            {
                if (withSeperator)
                {
                    result.Append(",");
                }
                withSeperator = true;
                result.Append(s);
            }
            result.Append("] ");
            return result.ToString();
        }

        #region IComparable Members

        /// <summary>
        /// Compares by PhysicalDisk, so TDrive and TDriveCache objects for the same device order
        /// alike. Any other object, including null, returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is TDrive)
            {
                TDrive tdrive = (TDrive)obj;
                return this.PhysicalDisk.CompareTo(tdrive.PhysicalDisk);
            }
            else if (obj is TDriveCache)
            {
                TDriveCache tCacheDrive = (TDriveCache)obj;
                return this.PhysicalDisk.CompareTo(tCacheDrive.PhysicalDisk);
            }
            else
                return -1;

        }

        #endregion
    }
}

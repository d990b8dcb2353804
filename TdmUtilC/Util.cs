using System;
using System.Security.Cryptography;
using System.Text;

using TdmUtilC.Hero;
using TdmUtilC.Hero.Storage;

namespace TdmUtilC
{
    // Helpers of StaticTool and Repository: the system version checks and the recovery
    // repository's rows.
    internal class Util
    {
        // ATA pass-through commands need Windows XP (5.1) or later; XP itself only from its
        // second service pack when requireServicePack2 is set.
        public static bool IsAtaVersionSupported(bool requireServicePack2)
        {
            OperatingSystem os = Environment.OSVersion;
            if (requireServicePack2 && os.Version.Major == 5 && os.Version.Minor == 1)
            {
                return String.Compare(os.ServicePack, "Service Pack 2", StringComparison.Ordinal) >= 0;
            }
            return os.Version >= new Version(5, 1);
        }

        // The Winlogon that passes the preboot logon on is the one of Windows XP (5.1) or later.
        public static bool IsWinLogonVersionSupported()
        {
            return Environment.OSVersion.Version >= new Version(5, 1);
        }

        // The group key: SHA-1 of the drives' keys, in hex.
        public static string ComputeGroupKey(string value)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(value));
                return BitConverter.ToString(digest).Replace("-", "");
            }
        }

        public static DataStore.TrustedDriveGroupRow FindOrAddGroup(DataStore.TrustedDriveGroupDataTable table, string key)
        {
            DataStore.TrustedDriveGroupRow group = (DataStore.TrustedDriveGroupRow)table.Rows.Find(key);
            if (group == null)
            {
                group = (DataStore.TrustedDriveGroupRow)table.NewRow();
                group.Key = key;
                table.Rows.Add(group);
            }
            return group;
        }

        // Adds the drive's row to the group, or replaces the blob of the row a former store left.
        public static void StoreDrive(DataStore.TrustedDriveDataTable table, DataStore.TrustedDriveGroupRow group, DriveDescription driveDescription)
        {
            DataStore.TrustedDriveRow drive = null;
            foreach (DataStore.TrustedDriveRow row in table.Rows)
            {
                if (row.GroupKey == group.Key && row.ModelName == driveDescription.ModelName && row.SerialNumber == driveDescription.SerialNumber)
                {
                    drive = row;
                }
            }
            if (drive == null)
            {
                drive = (DataStore.TrustedDriveRow)table.NewRow();
                drive.GroupKey = group.Key;
                drive.ModelName = driveDescription.ModelName;
                drive.SerialNumber = driveDescription.SerialNumber;
                table.Rows.Add(drive);
            }
            drive.RecoveryBlob = driveDescription.RecoveryBlob;
        }

        public static void StoreOperatingSystem(DataStore.OperatingSystemDataTable table)
        {
            DataStore.OperatingSystemRow row = table.Rows.Count > 0
                ? (DataStore.OperatingSystemRow)table.Rows[0]
                : (DataStore.OperatingSystemRow)table.Rows.Add();
            row.Platform = Environment.OSVersion.Platform.ToString();
            row.Version = Environment.OSVersion.Version.ToString();
            row.ServicePack = Environment.OSVersion.ServicePack;
        }
    }
}

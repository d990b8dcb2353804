/*
 * Records a set of drives as one group in the locked repository: the drives' keys, concatenated in
 * array order, feed Util.ComputeGroupKey, the group row is found or added under that key, and each
 * drive is stored against it. All of this runs inside one LockedDataStore, whose disposal at the
 * end of the using block writes the file.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

using TdmUtilC.Hero.Storage;

namespace TdmUtilC.Hero
{
    public class Repository
    {
        public static void StoreSuperParameters(DriveDescription[] driveDescriptions)
        {
            if (driveDescriptions == null || driveDescriptions.Length == 0)
            {
                throw new ArgumentException();
            }

            using (LockedDataStore store = new LockedDataStore())
            {
                StringBuilder value = new StringBuilder();
                // Order matters: the same drives listed in another order build a different string
                // for the group key.
                foreach (DriveDescription driveDescription in driveDescriptions)
                {
                    value.Append(driveDescription.Key);
                }

                string key = Util.ComputeGroupKey(value.ToString());

                DataStore.TrustedDriveGroupDataTable groupTable = (DataStore.TrustedDriveGroupDataTable)store.Tables["TrustedDriveGroup"];
                DataStore.TrustedDriveDataTable driveTable = (DataStore.TrustedDriveDataTable)store.Tables["TrustedDrive"];

                DataStore.TrustedDriveGroupRow group = Util.FindOrAddGroup(groupTable, key);

                foreach (DriveDescription driveDescription in driveDescriptions)
                {
                    Util.StoreDrive(driveTable, group, driveDescription);
                }

                Util.StoreOperatingSystem((DataStore.OperatingSystemDataTable)store.Tables["OperatingSystem"]);
            }
        }

        public static void StoreSuperParameters(DriveDescription driveDescription)
        {
            // Wraps a single drive as a group of one, so its group key comes from that drive's key
            // alone.
            DriveDescription[] driveDescriptions = new DriveDescription[1] { driveDescription };

            StoreSuperParameters(driveDescriptions);
        }
    }
}

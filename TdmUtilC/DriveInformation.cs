using System;

namespace TdmUtilC
{
	// single drive information
	public class DriveInformation
	{
		public DriveInformation(DriveInformation source)
		{
			copy(source);
		}

		public string[] volumes;
		public string id;	// unique drive identifier, same as for corresponding device
		public string driveNumber;	// not used here
		public bool isInitialized;
		public bool isLocked;

		// Creates instance of the class based on values for item's variables
		public DriveInformation(string[] sourceVolumes, string sourceId,
			bool sourceIsInitialized, bool sourceIsLocked)
		{
			unneededLogicalDiskLetterSuffix = ":";
			Array.Resize(ref volumes, sourceVolumes.Length);
			sourceVolumes.CopyTo(volumes, 0);
			// logical disk names come with unnecessary ":" at the end,
			// we need to erase it
			for (int i = 0; i < volumes.Length; i++)
			{
				// Replace drops every ":" in the name, not only a trailing one, so "C:" becomes
				// "C".
				volumes[i] = volumes[i].Replace(unneededLogicalDiskLetterSuffix, "");
			}
			id = sourceId;
			isInitialized = sourceIsInitialized;
			isLocked = sourceIsLocked;
			driveNumber = ""; // not used
		}

		/// <summary>
		/// Overwrites this instance in place and returns it, so every holder of this reference sees
		/// the new values.
		/// </summary>
		public DriveInformation op_Assign(DriveInformation source)
		{
			copy(source);
			return this;
		}

		private void copy(DriveInformation source)
		{
			// Array.Resize also allocates when volumes is still null, as in the copy constructor.
			// The strings are shared, but the array is this instance's own.
			Array.Resize(ref volumes, source.volumes.Length);
			source.volumes.CopyTo(volumes, 0);
			id = source.id;
			driveNumber = source.driveNumber;
			isInitialized = source.isInitialized;
			isLocked = source.isLocked;
		}

		private static string unneededLogicalDiskLetterSuffix;
	}
}

using System;
using System.IO;
using System.Linq;
using TdmUtilC.Hero;
using TdmUtilC.Hero.Storage;
using Xunit;

namespace TdmUtilC.Tests
{
	// The recovery repository as the initialization wizard stores it after InitializeSuper.
	public class RepositoryTests
	{
		static readonly string repository = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
			"Example Vendor", "Trusted Drive", "Repository.xml");

		static DataStore.TrustedDriveRow[] Rows(DataStore store, string serial)
		{
			return store.Tables["TrustedDrive"].Rows.Cast<DataStore.TrustedDriveRow>().Where(row => row.SerialNumber == serial).ToArray();
		}

		[Fact]
		public void StoreSuperParametersWritesTheGroupAndReplacesItsRowsOnTheNextStore()
		{
			string serial = Guid.NewGuid().ToString("N");
			Repository.StoreSuperParameters(new DriveDescription[] {
				new DriveDescription("Model A", serial, new byte[] { 1, 2 }), new DriveDescription("Model B", serial + "B", new byte[] { 3 }) });
			Repository.StoreSuperParameters(new DriveDescription[] {
				new DriveDescription("Model A", serial, new byte[] { 9 }), new DriveDescription("Model B", serial + "B", new byte[] { 3 }) });

			DataStore store = new DataStore();
			store.ReadXml(repository);
			DataStore.TrustedDriveRow[] rows = Rows(store, serial);
			Assert.Single(rows);
			Assert.Equal(new byte[] { 9 }, rows[0].RecoveryBlob);
			Assert.Equal("Model A", rows[0].ModelName);
			Assert.Equal(rows[0].GroupKey, Rows(store, serial + "B").Single().GroupKey);
			Assert.NotNull(store.Tables["TrustedDriveGroup"].Rows.Find(rows[0].GroupKey));
			Assert.Equal(Environment.OSVersion.Version.ToString(), store.Tables["OperatingSystem"].Rows[0]["Version"]);

			Repository.StoreSuperParameters(new DriveDescription("Model A", serial, new byte[] { 5 }));
			store = new DataStore();
			store.ReadXml(repository);
			Assert.Equal(2, Rows(store, serial).Length);
		}

		[Fact]
		public void NoDrivesIsRefused()
		{
			Assert.Throws<ArgumentException>(() => Repository.StoreSuperParameters(new DriveDescription[0]));
		}
	}
}

using System;
using System.Data;

namespace TdmUtilC.Hero.Storage
{
    // The recovery repository: typed tables of drive groups, their drives' recovery blobs
    // and the operating system that stored them.
    public class DataStore : DataSet
    {
        public DataStore()
        {
            this.DataSetName = "DataStore";
            this.Tables.Add(new TrustedDriveGroupDataTable());
            this.Tables.Add(new TrustedDriveDataTable());
            this.Tables.Add(new OperatingSystemDataTable());
        }

        public class TrustedDriveGroupDataTable : DataTable
        {
            public TrustedDriveGroupDataTable()
            {
                this.TableName = "TrustedDriveGroup";
                DataColumn key = this.Columns.Add("Key", typeof(string));
                this.PrimaryKey = new DataColumn[] { key };
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TrustedDriveGroupRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(TrustedDriveGroupRow);
            }
        }

        public class TrustedDriveGroupRow : DataRow
        {
            internal TrustedDriveGroupRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Key
            {
                get { return (string)this["Key"]; }
                set { this["Key"] = value; }
            }
        }

        public class TrustedDriveDataTable : DataTable
        {
            public TrustedDriveDataTable()
            {
                this.TableName = "TrustedDrive";
                this.Columns.Add("GroupKey", typeof(string));
                this.Columns.Add("ModelName", typeof(string));
                this.Columns.Add("SerialNumber", typeof(string));
                this.Columns.Add("RecoveryBlob", typeof(byte[]));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TrustedDriveRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(TrustedDriveRow);
            }
        }

        public class TrustedDriveRow : DataRow
        {
            internal TrustedDriveRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string GroupKey
            {
                get { return (string)this["GroupKey"]; }
                set { this["GroupKey"] = value; }
            }

            public string ModelName
            {
                get { return (string)this["ModelName"]; }
                set { this["ModelName"] = value; }
            }

            public string SerialNumber
            {
                get { return (string)this["SerialNumber"]; }
                set { this["SerialNumber"] = value; }
            }

            public byte[] RecoveryBlob
            {
                get { return (byte[])this["RecoveryBlob"]; }
                set { this["RecoveryBlob"] = value; }
            }
        }

        public class OperatingSystemDataTable : DataTable
        {
            public OperatingSystemDataTable()
            {
                this.TableName = "OperatingSystem";
                this.Columns.Add("Platform", typeof(string));
                this.Columns.Add("Version", typeof(string));
                this.Columns.Add("ServicePack", typeof(string));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OperatingSystemRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(OperatingSystemRow);
            }
        }

        public class OperatingSystemRow : DataRow
        {
            internal OperatingSystemRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Platform
            {
                get { return (string)this["Platform"]; }
                set { this["Platform"] = value; }
            }

            public string Version
            {
                get { return (string)this["Version"]; }
                set { this["Version"] = value; }
            }

            public string ServicePack
            {
                get { return (string)this["ServicePack"]; }
                set { this["ServicePack"] = value; }
            }
        }
    }
}

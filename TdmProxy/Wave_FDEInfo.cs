/*
 * Defines an in-memory ManagementObject with six added properties describing a drive: status,
 * serial, model, a byte array and two free strings. The constructor declares the properties, and
 * the typed accessors read and write them by name.
 */
using System;
using System.Management;

namespace TdmProxy
{
    [Serializable]
    public class Wave_FDEInfo : ManagementObject
    {
        public Wave_FDEInfo()
        {
            this.Properties.Add("Status", CimType.UInt32, false);
            this.Properties.Add("Serial", CimType.String, false);
            this.Properties.Add("Model", CimType.String, false);

            // The true flag declares BinaryData as an array of UInt8, matching the byte[]
            // accessor.
            this.Properties.Add("BinaryData", CimType.UInt8, true);
            this.Properties.Add("StringData1", CimType.String, false);
            this.Properties.Add("StringData2", CimType.String, false);

        }
        public string Model
        {
            get { return this["Model"].ToString(); }
            set { this["Model"] = value; }
        }
        public string Serial
        {
            get { return this["Serial"].ToString(); }
            set { this["Serial"] = value; }
        }
        public string StringData1
        {
            get { return this["StringData1"].ToString(); }
            set { this["StringData1"] = value; }
        }
        
        public string StringData2
        {
            get { return this["StringData2"].ToString(); }
            set { this["StringData2"] = value; }
        }
        
        public UInt32 Status
        {
            // Unboxes the stored value, so Status must be set before it is read; the string
            // getters likewise need a non-null value.
            get { return (UInt32)this["Status"]; }
            set { this["Status"] = value; }
        }

        public byte[] BinaryData
        {
            get { return (byte[])this["BinaryData"]; }
            set { this["BinaryData"] = value; }
        }

    }
}

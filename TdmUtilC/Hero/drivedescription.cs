/*
 * Holds one drive's model name, serial number and recovery data, fixed at construction. Key joins
 * model and serial with no separator, so model "AB" with serial "C1" and model "A" with serial
 * "BC1" give the same key.
 */
namespace TdmUtilC.Hero
{
    public class DriveDescription
    {
        private string m_modelName;
        private string m_serialNumber;
        private byte[] m_recoveryBlob;

        public DriveDescription(string modelName, string serialNumber, byte[] recoveryBlob)
        {
            m_modelName = modelName;
            m_serialNumber = serialNumber;
            m_recoveryBlob = recoveryBlob;
        }

        public string ModelName
        {
            get 
            { 
                return m_modelName; 
            }
        }

        public string SerialNumber
        {
            get 
            { 
                return m_serialNumber; 
            }
        }

        public byte[] RecoveryBlob
        {
            get 
            {
                return  m_recoveryBlob; 
            }
        }

        public string Key
        {
            get
            {
                return m_modelName + m_serialNumber;
            }
        }
    }
}

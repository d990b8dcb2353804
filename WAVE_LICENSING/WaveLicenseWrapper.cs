// The licensing assembly's COM class: writes the licence settings and runs the licence flow for its callers.
using System;

namespace WAVE_LICENSING
{
    public class WaveLicenseWrapper : IWaveLicense
    {
        private LicenseSettings m_LicenseSettings;

        private static string LogFileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseSettings.LS_Path + "\\" + "wave_license_log.txt";

        public WaveLicenseWrapper()
        {
            m_LicenseSettings = new LicenseSettings();
            m_LicenseSettings.Parent = this;
        }

        public void WL_LicenseInitiateSettings()
        {
            LogEvent("In WL_LicenseInitiateSettings() , enter");
            m_LicenseSettings.InitiateSettings();
            LogEvent("In WL_LicenseInitiateSettings() , exit");
        }

        public long WL_LicenseFlow(string ProductName, bool bRunSilent)
        {
            LogEvent("In WL_LicenseFlow() , enter");

            m_LicenseSettings.InitiateSettings();
            long lRetCode = m_LicenseSettings.InstallLicense(ProductName);

            LogEvent("In WL_LicenseFlow() , exit, return code is " + lRetCode);
            return lRetCode;
        }

        public static void LogEvent(string message)
        {
            try
            {
                System.IO.StreamWriter stream = System.IO.File.AppendText(LogFileName);

                DateTime sortableTime = new DateTime(DateTime.Now.Ticks, DateTimeKind.Unspecified);
                string timestamp = sortableTime.ToString("o").Remove(0, 5);

                stream.WriteLine(string.Format("{0}\t{1}", timestamp, message));
                stream.Close();
            }
            catch
            {
                // this process may not write to the log file.
            }
        }
    }
}

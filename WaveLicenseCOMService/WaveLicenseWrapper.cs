using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace WaveLicenseCOMService
{
    [Guid("31F1B3DB-8F97-4f91-9DB1-7E6BB9840DC7")]
    public class WaveLicenseWrapper : IWaveLicense
    {

        private static LicenseSettings m_LicenseSettings;

        private static string LogFileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseSettings.LS_Path + "\\" + "wave_license_log.txt";
        private static bool m_bEnableLog = false;


        public static string LogFile
        {
            get
            {
                return LogFileName;
            }
        }

      public WaveLicenseWrapper()
        {
            LogEvent("In WaveLicenseWrapper() , enter");

            try
            {
                m_LicenseSettings = new LicenseSettings();
                m_LicenseSettings.Parent = this;
            }
            catch (Exception e)
            {
                LogEvent("WaveLicenseWrapper() - exception thrown" + e.Message);
            }

            LogEvent("In WaveLicenseWrapper() , exit");
        }

        public int WL_LicenseFlow(string featureName, bool bEnableLog, bool bRunSilent, out string ErrorString)
        {

            LogEvent("In WL_LicenseFlow() , enter");
            
            // errors strings defaults to empty
            ErrorString = "";

            // error code defaults to general error
            int iRetCode = LicenseSettings.FAIL;


            try
            {
                m_bEnableLog = bEnableLog;

                // initialize license settings with the feature name
                iRetCode = m_LicenseSettings.InitiateSettings(featureName);

                // if an error happens in initialization no need to go further
                if (iRetCode != LicenseSettings.SUCCESS)
                {
                    ErrorString = m_LicenseSettings.sErrorString;
                    return iRetCode;
                }

                // returns true if there is a valid license
                bool bLICSuccessMessage = m_LicenseSettings.VerifyLicense();

                if (bLICSuccessMessage == true)
                {
                    ErrorString = "No error, license is good.";
                    LogEvent("In WL_LicenseFlow()" + ErrorString);
                    // license is valid so return the success code
                    LogEvent("In WL_LicenseFlow() , exit");
                    return LicenseSettings.SUCCESS;
                }
                else
                {
                    ErrorString = m_LicenseSettings.sErrorString;
                    LogEvent("In WL_LicenseFlow() , license is invalid, and can not get a license from the server. error string is" + ErrorString);

                    LogEvent("In WL_LicenseFlow() , exit");
                    return 1;
                }
            }
            catch (Exception e)
            {
                LogEvent("In WL_LicenseFlow() , exception : " + e.Message);
                ErrorString = e.Message;

                return 1;
            }


        }


        public static void LogEvent(string message)
        {
            if (m_bEnableLog == false)
            {
                return;
            }

            try
            {
                // Write the message to the log file...
                System.IO.StreamWriter stream = System.IO.File.AppendText(LogFileName);

                DateTime sortableTime = new DateTime(DateTime.Now.Ticks, DateTimeKind.Unspecified);

                string timestamp = sortableTime.ToString("o").Remove(0, 5);

                // Prepend the timestamp to the message to make it easier to correlate
                // log file entries.
                string entry = string.Format("{0}\t{1}", timestamp, message);

                stream.WriteLine(entry);
                stream.Close();
            }
            catch
            {
                // eat the error. This process doesn't have permissions to write to the log file.
            }
        }


    }
}

/*
 * Asks a license web service to activate a feature for this computer and reduces the reply to true
 * or false plus a reason. The proxy starts at its configured default address, and
 * UpdateWebServiceAddress repoints it at a discovered host before RequireOneLicense sends the
 * request.
 */
using System;

using WaveLicenseCOMService.pif;


namespace WaveLicenseCOMService
{
    class CWSCommunication
    {
        ELSWebService svc;
        /// <summary>
        /// The out parameter of RequireOneLicense has the same name and hides this field inside
        /// that method.
        /// </summary>
        string fail_reason;
        string default_fail_reason = "License server is unavailable or license server returned unknown errror.";
        public CWSCommunication()
        {
            svc = new ELSWebService();
            fail_reason = default_fail_reason;
        }



        public void UpdateWebServiceAddress(string sNewServerAddr)
        {
            svc.Url = @"http://" + sNewServerAddr + @"/ELSWebService/ELSWebService.svc";
        }


     public bool RequireOneLicense(string featureID, string computerName, string computerSID, string DiskSerialNumber, string MacAddr, out string fail_reason)
        {
            WaveLicenseWrapper.LogEvent("In RequireOneLicense(), enter...");
            
            fail_reason = "";
            string szErrorMsg = "";
            int activateRes;
            bool bRes;
            
            try 
            {
                svc.ActivateFeature(featureID, computerName, computerSID, DiskSerialNumber, MacAddr, ref szErrorMsg, out activateRes, out bRes);

            }
            catch(Exception e )
            {
                WaveLicenseWrapper.LogEvent(String.Format("exception occurred: {0}", e.Message));
                // Any exception from the call, such as an unreachable host, becomes a false result
                // with the exception message as the reason.
                fail_reason = e.Message ;
                return false;
            }

            WaveLicenseWrapper.LogEvent("In RequireOneLicense(), exit...");

            // bRes tells whether the reply carried a result. Success needs it set and a result of
            // 0. For example, result 2 with an empty message gives false with default_fail_reason.
            if (!bRes || activateRes != 0)
            {
                fail_reason = String.IsNullOrEmpty(szErrorMsg) ? default_fail_reason : szErrorMsg;
                return false;
            }
             
            return true;
        }


   }
}

/*
 * Decides whether this machine is licensed for a feature. A license is this machine's SID,
 * protected with CKeyProtection and stored in a local XML file. When that copy is missing or
 * doesn't match, the first license server listed in Active Directory receives the machine's name,
 * SID, C: volume serial and MAC address, and a grant is saved to the file. InitiateSettings must
 * succeed before VerifyLicense, because it sets the ID fields, the file path and the loaded
 * document that every later step reads. sErrorString carries the latest failure text back to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Web.Services;
using System.Management;

using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;


namespace WaveLicenseCOMService
{
	[Serializable]
	internal class LicenseSettings
	{
		#region variables
		/// <summary>
		/// The wrapper reads this after a failure. GetLicenseFromServer overwrites it through
		/// RequireOneLicense's out parameter, which sets it to an empty string when the server
		/// grants the license.
		/// </summary>
		public string sErrorString = "No error.";

        /// <summary>
        /// These are status codes shared with the wrapper. GetComputerID uses the same convention,
        /// returning 0 or FAIL.
        /// </summary>
        public const int SUCCESS = 0;
        public const int FAIL = -1;

		//constants
		public static readonly string LS_Path = "\\\\Northwind Labs\\\\Common\\\\License";
		/// <summary>
		/// Holds the directory until InitiateSettings appends LS_Filename. After that it is the
		/// full file path used by Load, Save and the access rule change.
		/// </summary>
		private string LS_Xmlpath;              //will contain full path to file 
		private static readonly string LS_Filename = "\\wave_license.xml"; 
        private static readonly string LICENSE = "License";

		/// <summary>
		/// Null until InitiateSettings loads it, so every method that reads it depends on that call
		/// having succeeded.
		/// </summary>
		private XmlDocument m_LicenseXMLDoc;

        private WaveLicenseWrapper m_Parent;

        private static readonly string LICENSE_SERVICE_NAME = "Embassy License Services";

        /// <summary>
        /// These are placeholder values. InitiateSettings replaces PRODUCTID with the feature name,
        /// and GetComputerID fills MachineDomainName, SID and ComputerName.
        /// </summary>
        private string PRODUCTID = "FeatureID";
        private string MachineDomainName = "";
        private string SID = "SID";
        private string ComputerName = "";

		#endregion

		#region Private XML methods

		//returns the license node in the license XML document
        private XmlNode GetNodeByProductName()
        {
            // Returns the first License element anywhere in the document, whatever the root
            // element is called, or null when there is none.
            XmlNodeList licenseNodes = m_LicenseXMLDoc.GetElementsByTagName(LICENSE);

            if (licenseNodes.Count != 0)
                return licenseNodes[0];

            return null;
        }

		#endregion

		#region private member functions
		#endregion

		#region Public member functions
		//***********************
		//* Constructor
		//***********************
		public LicenseSettings() 
		{
			
		}

		
		//setting the parent wrapper
        public WaveLicenseWrapper Parent
		{ set{ m_Parent = value;} }

        //***********************
        //* InitiateSettings
        //*        The method should 
        //*        1) create the the 
        //*        license file if the license file 
        //*        does not exist
        //*        2) load the license file
        //*        3) open the license file 
        //*        access rights
        //* it returns
        //*  0 - the license file is loaded, proceed to VerifyLicense.
        //* -1 - the machine ID or the license file could not be obtained.
        //*
        //***********************
        public int InitiateSettings(string featureName)
        {
            WaveLicenseWrapper.LogEvent("in InitiateSettings, enter...");
            // GetComputerID sets the SID, name and domain that verification and the server request
            // rely on, so nothing proceeds without them.
            if (GetComputerID() != 0)
            {
                sErrorString = "Error: Can not get the macine ID\n.";
                return FAIL;
            }

            PRODUCTID = featureName;
            
            //get the license file directory
            LS_Xmlpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // The directory is the common application data folder plus LS_Path. A failed Create is
            // only logged, and the file steps below report any resulting failure.
            LS_Xmlpath += LS_Path;
            WaveLicenseWrapper.LogEvent("license file directory is " + LS_Xmlpath);
            DirectoryInfo licDirInfo = new DirectoryInfo(LS_Xmlpath);
            if (!licDirInfo.Exists)
            {
                try
                {
                    licDirInfo.Create();
                }
                catch (Exception e)
                {
                    string szMessage = String.Format("Failed to create folder {0}", LS_Xmlpath);
                    WaveLicenseWrapper.LogEvent(szMessage);
                    szMessage = String.Format("exception : {0}", e.Message);
                    WaveLicenseWrapper.LogEvent(szMessage);
                }
            }
            else
            {
                WaveLicenseWrapper.LogEvent("license file directory is already exist");
            }

            //add a file name to the path
            LS_Xmlpath += LS_Filename;
            m_LicenseXMLDoc = new XmlDocument();

            FileInfo wavelLicFileInfo;
            try
            {
                // FileInfo throws for a malformed or over-long path, which ends initialization
                // with FAIL.
                wavelLicFileInfo = new FileInfo(LS_Xmlpath);
            }
            catch(Exception e)
            {
                WaveLicenseWrapper.LogEvent(String.Format("InitiateSettings - license file from previous installation not found"));
                WaveLicenseWrapper.LogEvent("exception " + e.Message);
                return FAIL;
   
            }

            // A new file gets a root element named after the feature, holding one License element
            // with the text No license. An existing file is kept as it is, even if its root names
            // another feature, because lookups search only for License.
            if (!wavelLicFileInfo.Exists)
            {
                try
                {
                    //create a new license file
                    XmlTextWriter newLicenseFile = new XmlTextWriter(LS_Xmlpath, null);
                    newLicenseFile.Formatting = Formatting.Indented;
                    newLicenseFile.WriteStartDocument();
                    newLicenseFile.WriteStartElement(PRODUCTID);
                    newLicenseFile.WriteElementString(LICENSE, "No license");
                    newLicenseFile.WriteEndElement();
                    newLicenseFile.WriteEndDocument();
                    newLicenseFile.Flush();
                    newLicenseFile.Close();
                }
                catch(Exception e)
                {
                    WaveLicenseWrapper.LogEvent("InitiateSettings - failed to create license file :");
                    WaveLicenseWrapper.LogEvent("exception " + e.Message);
                    return FAIL;
                }
            }

            try
            {
                // A file that is not well-formed XML fails to load and returns FAIL. It is not
                // recreated in that case.
                m_LicenseXMLDoc.Load(LS_Xmlpath);
                WaveLicenseWrapper.LogEvent("license file " + LS_Xmlpath + " has been loaded");
            }
            catch (Exception e)
            {
                WaveLicenseWrapper.LogEvent("Exception " + e.Message);
                return FAIL;
            }

            // Access changes run after every successful load and never change the return value.
            // Their failures are only logged.
            ModifyAccessPriveleges();

            WaveLicenseWrapper.LogEvent("in InitiateSettings, exit...");
			return SUCCESS;
		}

        //***********************
        //* ModifyAccessPriveleges
        //*   make the license file access mode to 
        //*   "Full Control" for both "BuiltinUsersSid" and "WorldSid".
        //*
        //***********************
        private void ModifyAccessPriveleges()
        {
            try
            {
                // The file is opened read-write only to read its ACL, so this step needs write
                // access. Without it, the outer catch logs the error and no rule is applied.
                System.IO.FileStream sr = new System.IO.FileStream(LS_Xmlpath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
                System.Security.AccessControl.FileSecurity sec = sr.GetAccessControl();
                sr.Close();

                // Add the FileSystemAccessRule to the security settings. 
                try
                {
                    // The Users group gets Full Control. The SID is translated to its local
                    // account name, and a failed translation skips only this rule.
                    System.Security.Principal.SecurityIdentifier si = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null);
                    System.Security.Principal.IdentityReference user = si.Translate(typeof(System.Security.Principal.NTAccount));

                    System.Security.AccessControl.FileSystemAccessRule fs = new System.Security.AccessControl.FileSystemAccessRule(
                        user,
                        System.Security.AccessControl.FileSystemRights.FullControl,
                        System.Security.AccessControl.AccessControlType.Allow);

                    sec.AddAccessRule(fs);
                }
                catch (Exception ex)
                {
                    WaveLicenseWrapper.LogEvent(" Setting license file access mode for BuiltinUsersSid, exception thrown:\n" + ex.Message);
                }

                try
                {
                    // Add the FileSystemAccessRule to the security settings. 
                    System.Security.Principal.SecurityIdentifier si2 = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                    System.Security.Principal.IdentityReference user2 = si2.Translate(typeof(System.Security.Principal.NTAccount));

                    System.Security.AccessControl.FileSystemAccessRule fs2 = new System.Security.AccessControl.FileSystemAccessRule(
                        user2,
                        System.Security.AccessControl.FileSystemRights.FullControl,
                        System.Security.AccessControl.AccessControlType.Allow);

                    // Modify the security settings of the file.
                    sec.AddAccessRule(fs2);

                }
                catch (Exception ex)
                {
                    WaveLicenseWrapper.LogEvent(" Setting license file access mode for WorldSid, exception thrown:\n" + ex.Message);
                }

                // Rules added to sec exist only in memory until this call writes the combined ACL
                // back to the file.
                System.IO.File.SetAccessControl(LS_Xmlpath, sec);
            }
            catch (Exception ex)
            {
                WaveLicenseWrapper.LogEvent(" Setting license file access mode, exception thrown:\n" + ex.Message);
            }
        }

        //***********************
        //* VerifyLocalLicense
        //* 1) search license XML file license node
        //* 2) if there is a license, decode the license
        //* 3) if the license is valid, return true, otherwise, return 
        //*    false.
        //*
        //***********************
        private bool VerifyLocalLicense()
        {
            WaveLicenseWrapper.LogEvent("In VerifyLocalLicense(), enter");

            bool bRet = false;
            string szLicense = "";

            try
            {
                //get license node from the license xml file.
                XmlNodeList licenseNotes = m_LicenseXMLDoc.GetElementsByTagName(LICENSE);
                // Exactly one License element is accepted. Zero or several both count as no
                // license.
                if (licenseNotes.Count != 1)
                {
                    WaveLicenseWrapper.LogEvent("Failed to find any license in the license file");
                    return false;
                }

                //decrypt the license data with the machine data protection
                szLicense = CKeyProtection.Unprotect(licenseNotes[0].InnerText);

                //check if the license is for this machine id
                if (szLicense.Equals(SID) && szLicense.Length!= 0 )
                {
                    // The stored text must unprotect to exactly this machine's SID. A fresh file's
                    // No license is not valid Base64, so Unprotect throws and the catch below
                    // returns false. A file copied from another machine unprotects to an empty
                    // string, which the length test rejects.
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                WaveLicenseWrapper.LogEvent("Failed to parse license - " + e.Message);
            }

            WaveLicenseWrapper.LogEvent("In VerifyLocalLicense(), exit...");

            return bRet;
        }

        //***********************
        //* SaveTheLicense
        //* protect the machine id and store it
        //* as the license in the license file
        //***********************
        private void SaveTheLicense()
        {
            WaveLicenseWrapper.LogEvent("In SaveTheLicense(), enter");
            // The license is the machine SID protected for this machine, which VerifyLocalLicense
            // later unprotects and compares. If Protect fails, it returns an empty string and that
            // empty text is what gets written.
            string szEncryptedLicense = CKeyProtection.Protect(SID);

            try
            {
                XmlNode fileStatusNode = GetNodeByProductName();
                // With no License element nothing is saved, yet GetLicenseFromServer still reports
                // success, so the next check asks the server again.
                if (fileStatusNode != null)
                {
                    fileStatusNode.InnerText = szEncryptedLicense;
                    m_LicenseXMLDoc.Save(LS_Xmlpath);
                }
            }
            catch (XmlException e)
            {
                // Only XmlException is caught here. An I/O error from Save propagates out of
                // VerifyLicense.
                sErrorString = "Error in saving the license " + e.Message;
            }

            WaveLicenseWrapper.LogEvent("In SaveTheLicense(), exit");
        }

        //***********************
        //* GetLicenseFromServer
        //* try to retrieve a license from the License Server
        //* Check LS_Xmlpath for path to license file
        //***********************
        private int GetLicenseFromServer()
        {
            WaveLicenseWrapper.LogEvent("In GetLicenseFromServer(), enter");

            string[] arr_ServerList;

            string szLicenseServerName;

            // Only a result of 0 with at least one name counts, and only the first server is used.
            // The empty user name makes the directory lookup run with the process's own
            // credentials.
            long query_result = GetServersByServiceName(LICENSE_SERVICE_NAME, "", "", out arr_ServerList);

            // find the license server's name.
            if (query_result == 0 && arr_ServerList != null && arr_ServerList.Length > 0)
            {
                szLicenseServerName = arr_ServerList[0];
            }
            else
            {
                sErrorString = "Error: Can not locate the license server.";
                WaveLicenseWrapper.LogEvent(sErrorString);
                WaveLicenseWrapper.LogEvent("In GetLicenseFromServer(), exit");
                return FAIL;
            }

            CWSCommunication wsCom = new CWSCommunication();
            wsCom.UpdateWebServiceAddress(szLicenseServerName);

            string DiskSerialNumber;
            WaveLicenseWrapper.LogEvent("In GetLicenseFromServer(), before GetHDDSerialNumber()");
            // GetHDDSerialNumber has no catch, so a WMI failure here throws out of VerifyLicense.
            DiskSerialNumber = GetHDDSerialNumber();
            string macAddr;
            macAddr = FindMACAddress();


            // sErrorString itself is the out argument, so this call always overwrites it, with an
            // empty string on success.
            bool bGetLicenseSucceeded = wsCom.RequireOneLicense(PRODUCTID, ComputerName, SID, DiskSerialNumber, macAddr, out sErrorString);

            if (bGetLicenseSucceeded)
            {
                // The grant is saved locally, so later checks pass VerifyLocalLicense without
                // contacting the server.
                SaveTheLicense();
                WaveLicenseWrapper.LogEvent("In GetLicenseFromServer(), license is retrived, exit");
                return SUCCESS;
            }
            else
            {
                WaveLicenseWrapper.LogEvent("In GetLicenseFromServer(), license request is denied ,exit");
                return FAIL;
            }
        }

        //***********************
        //* VerifyLicense
        //* Check the first
        //* XML license file to see if there is a valid license
        //* for the application. 
        //*
        //* If the license file does not have a valid
        //* license for the application,
        //* request a license from the license server.
        //***********************
        public bool VerifyLicense()
        {
            WaveLicenseWrapper.LogEvent("In VerifyLicense(), enter");

            bool bRet = false;

            // verify the license in the xml file in the local machine.
            if (!VerifyLocalLicense())
            {
                // The server is asked only when the local copy fails. A grant returns true without
                // re-reading the saved file.
                if (GetLicenseFromServer() == SUCCESS)
                {
                    bRet = true;
                    WaveLicenseWrapper.LogEvent("In VerifyLicense(), GetLicenseFromServer() return a good license.");
                }
                else
                {
                    WaveLicenseWrapper.LogEvent("In VerifyLicense(), GetLicenseFromServer() does not return a good license.");
                }
            }
            else
            {
                // the license read from local xml file is valid.
                bRet = true;
            }

            WaveLicenseWrapper.LogEvent("In VerifyLicense(), exit...");

            return bRet;
        }

        //***********************
        //* GetServersByServiceName
        //*  Search Directory Service, to find a service machine;
        //* returns 0, found servers;
        //* returns non-0, error occurred.
        //***********************
        private long GetServersByServiceName(string serviceName, string userName, string userPassword, out string[] serverList)
        {
            WaveLicenseWrapper.LogEvent("In GetServersByServiceName(), enter");

            // Starts at 1 so that every path finding no servers returns non-zero. COM errors
            // return their HRESULT instead.
            long queryRet = 1;
            serverList = null;

            string strDomainName;

            DirectoryEntry searchResult = null;

            try
            {
                //////////////////////////////////////////////////////////////////////////
                // create query string.
                //
                if (MachineDomainName == null || MachineDomainName.Length == 0)
                {
                    // MachineDomainName comes from GetComputerID, so the current domain is queried
                    // only when it is empty. That query throws on a machine outside a domain, and
                    // the generic catch turns this into 1.
                    strDomainName = Domain.GetCurrentDomain().Name;
                }
                else
                {
                    strDomainName = MachineDomainName;
                }

                string strQueryString;
                strQueryString = "CN=";
                strQueryString += serviceName;
                strQueryString += ",CN=Northwind Labs,CN=Program Data,DC=";
                strQueryString += strDomainName.Replace(".", ",DC=");
                strQueryString = "LDAP://"+ strDomainName + "/" + strQueryString;

                if (userName != null && userName.Length > 0)
                {
                    searchResult = new DirectoryEntry(strQueryString, userName, userPassword);
                }
                else
                {
                    searchResult = new DirectoryEntry(strQueryString);
                }

                //
                //
                //////////////////////////////////////////////////////////////////////////

                DirectoryEntries directoryEntries = searchResult.Children;
                List<string> tmpServerList = new List<string>();
                tmpServerList.Clear();
                foreach (DirectoryEntry omSrvMgrEx in directoryEntries)
                {
                    // A child named CN=srv01 loses its three-character prefix, giving srv01, which
                    // becomes the host in the web service address. Names without the prefix are
                    // kept whole.
                    if (omSrvMgrEx.Name.StartsWith("CN=", StringComparison.CurrentCultureIgnoreCase))
                    {
                        tmpServerList.Add(omSrvMgrEx.Name.Substring(3));
                        WaveLicenseWrapper.LogEvent("Wave License Service found : " + omSrvMgrEx.Name.Substring(3));
                    }
                    else
                    {
                        tmpServerList.Add(omSrvMgrEx.Name);
                        WaveLicenseWrapper.LogEvent("Wave License Service found : " + omSrvMgrEx.Name);
                    }
                }

                if (tmpServerList.Count > 0)
                {
                    serverList = tmpServerList.ToArray();
                    queryRet = 0;
                }
                else
                {
                    WaveLicenseWrapper.LogEvent("No Wave License Service found !");
                }

             }
            catch (System.Runtime.InteropServices.COMException com_ex)
            {
                serverList = null;
                // A failure HRESULT has its high bit set and is negative as an int, so callers
                // test for 0 rather than for a positive value.
                queryRet = com_ex.ErrorCode;
                WaveLicenseWrapper.LogEvent("In GetServersByServiceName(), COM exception :" + com_ex.Message);
            }
            catch (Exception ex)
            {
                WaveLicenseWrapper.LogEvent("In GetServersByServiceName(), exception :" + ex.Message);
                serverList = null;
                queryRet = 1;
            }

            if (searchResult != null)
            {
                // The catches above don't return, so the entry is released on every path,
                // including after an exception.
                searchResult.Dispose();
            }

            WaveLicenseWrapper.LogEvent("In GetServersByServiceName(), exit ");
            return queryRet;
        }

        //***********************
        //* FindMACAddress 
        //*  Search the MAC address in the local machine.
        //*
        //***********************
        private string FindMACAddress()
        {
            WaveLicenseWrapper.LogEvent("In FindMACAddress(), enter ");

            string szMACAddress = string.Empty;

            try
            {
                ManagementClass objectClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection objectCollection = objectClass.GetInstances();
                foreach (ManagementObject objectInstance in objectCollection)
                {
                    // Only the first IP-enabled adapter's address is kept, but the loop goes on to
                    // dispose each instance. A null MacAddress throws at the log call before
                    // anything is stored, and the catch then returns an empty string.
                    if (szMACAddress == string.Empty)
                    {
                        if ((Boolean)objectInstance["IPEnabled"] == true)
                        {
                            WaveLicenseWrapper.LogEvent("In FindMACAddress(), MacAddress = " + objectInstance["MacAddress"].ToString());
                            szMACAddress = objectInstance["MacAddress"].ToString();
                        }
                    }
                    objectInstance.Dispose();
                }
            }
            catch (Exception ex)
            {
                WaveLicenseWrapper.LogEvent("In FindMACAddress(), exception message is " + ex.Message.ToString());
            }

            WaveLicenseWrapper.LogEvent("In FindMACAddress(), exit ");

            return szMACAddress;
        }

        //***********************
        //GetHDDSerialNumber
        //***********************
        private string GetHDDSerialNumber()
        {
            WaveLicenseWrapper.LogEvent("GetHDDSerialNumber(), enter...");

            string DriveLetter = "C";
            // Reads the serial of the C: volume, not of a physical disk. There is no catch, so a
            // WMI error reaches the callers.
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + DriveLetter + ":\"");
            disk.Get();
            
            WaveLicenseWrapper.LogEvent("in GetHDDSerialNumber(), disk serial number is " + disk["VolumeSerialNumber"].ToString());

            WaveLicenseWrapper.LogEvent("GetHDDSerialNumber(), exit...");

            return disk["VolumeSerialNumber"].ToString();
        }


        //***********************
        //GetComputerID
        //***********************
        private int GetComputerID()
        {
            int iErrCode = 0;
            WaveLicenseWrapper.LogEvent("GetComputerID(), enter...");

            try
            {
                ManagementClass classInstance = new ManagementClass("root\\cimv2", "Win32_ComputerSystem", null);

                ManagementObjectCollection objectCollection = classInstance.GetInstances();
                foreach (ManagementObject objectInstance in objectCollection)
                {
                    // Only the first Win32_ComputerSystem instance is read. For machine PC01 in
                    // domain sales.example.com, ComputerName becomes PC01.sales.example.com.
                    MachineDomainName = objectInstance.GetPropertyValue("Domain").ToString().Trim();

                    ComputerName = System.Environment.MachineName + "." + objectInstance.GetPropertyValue("Domain").ToString().Trim();
                    WaveLicenseWrapper.LogEvent(" identity [NAME] : " + ComputerName);
                    break;
                }

                // The LA alias is the local Administrator account. Its AccountDomainSid drops the
                // final sub-authority, leaving the machine SID that serves as the license identity
                // and matches the entropy CKeyProtection uses.
                System.Security.Principal.SecurityIdentifier aSID = new System.Security.Principal.SecurityIdentifier("LA");
                SID = string.Empty;
                SID = aSID.AccountDomainSid.ToString();
    
            }
            catch (Exception e)
            {
                // Any failure returns FAIL, and fields set before the exception keep their new
                // values.
                iErrCode = FAIL;
                WaveLicenseWrapper.LogEvent("Failed to obtain computer IDs, exception :\n" + e.Message);
            }

            WaveLicenseWrapper.LogEvent("GetComputerID(), exit...");
            return iErrCode;

        }


		#endregion


       
	} //end class
}

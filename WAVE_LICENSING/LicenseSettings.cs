/*
 * Keeps a per-machine XML store of signed product licenses under the common application data
 * folder, and obtains new licenses from a SOAP licensing service. InitiateSettings must run first.
 * It creates the store file if it is missing, loads it into m_doc and opens up its permissions.
 * The other members then read and change that in-memory document and save it through Write, which
 * rewrites the file while holding a named mutex. InstallLicense keeps a stored license that still
 * verifies. Otherwise it finds the service URL in Active Directory, sends the machine's domain
 * name and SID, checks the returned XML with VerifyLicense and stores it with AddLicense. Most
 * methods report results as the int codes defined below rather than throwing.
 */
using System;
using System.Xml;
using System.DirectoryServices;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Management;
using System.Text;
using System.Threading;

namespace WAVE_LICENSING
{
    [Serializable]
    public class LicenseSettings
    {
        // id/flag error codes
        public const int SUCCESS = 0;
        /// <summary>
        /// Several steps share one code, notably ERR_VERIFY for SID, issuer and signature failures,
        /// so the log line written beside each return is what tells them apart.
        /// </summary>
        public const int ERR_OBTAIN_NAME = -1;
        public const int ERR_OBTAIN_SID = -2;
        public const int ERR_LIMIT_REACHED = -3;
        public const int ERR_UNKNOWN_PRODUCT = -4;
        public const int ERR_NAMESID_MISMATCH = -5;
        public const int ERR_VERIFY = -6;
        public const int ERR_GET_CERTIFICATE = -7;
        public const int ERR_READ_CERTIFICATE = -8;
        public const int ERR_GET_SIGNATURE = -9;
        public const int ERR_PARSE_LICENSE_XML = -10;
        public const int ERR_ADD_LICENSE = -11;
        public const int ERR_WRITE_FILE = -12;
        public const int ERR_READ_FILE = -13;
        public const int ERR_UNKNOWN_SERVER_RESULT = -14;
        public const int ERR_AD_FAILURE = -15;
        public const int ERR_USER_CANCEL = -16;
        public const int ERR_WEB_METHOD = -17;
        public const int ERR_LICENSE_SID = -18;
        public const int ERR_SERVICE_UNDEFINED = -19;

        // Active Directory
        const string LDAP_BASE = "LDAP://";
        /// <summary>
        /// rootDSE is read for the configuration naming context, which LookupLicenseService appends
        /// after PCA_PATH to form the distinguished name of the certification authority object.
        /// </summary>
        const string LDAP_ROOT = "LDAP://rootDSE";
        const string LDAP_NAME_CONTEXT = "configurationNamingContext";
        const string PCA_PATH = "CN=ERAS-PCA,CN=Certification Authorities,CN=Public Key Services,CN=Services,";
        const string LDAP_FILTER = "(&(objectCategory=*))";

        // default settings
        static readonly string LS_Xmlpath;
        /// <summary>
        /// The static constructor appends this to the common application data folder and then adds
        /// LS_Filename, giving the single path LS_Xmlpath that every file operation here uses.
        /// </summary>
        public static readonly string LS_Path = "\\\\Example Vendor Ltd\\\\Common\\\\License";
        static readonly string LS_Filename = "\\wave_license.xml";
        static readonly string LS_Undefined = "";
        static readonly string LS_ServerUrl = "http://licensing.example/Service.asmx";
        public const string SERVICE = "service.asmx";
        /// <summary>
        /// LookupLicenseService replaces each occurrence of STUB in the URL read from the directory
        /// with SERVICE_NAME to reach the web service endpoint.
        /// </summary>
        const string SERVICE_NAME = "ERAS/"+SERVICE;
        const string STUB = "WPCA";
        const string ISSUER = "Example Vendor Ltd.";
        // xml service information
        static readonly string PRODUCTID = "FeatureID";
        /// <summary>
        /// Names used in the license XML: License elements sit under a LicenseSettings root, carry
        /// FeatureID and SID attributes, and contain the certificate and signature elements checked
        /// by VerifyLicense.
        /// </summary>
        static readonly string LICENSE = "License";
        static readonly string SIGNATURE = "Signature";
        static readonly string CERTIFICATE = "X509Certificate";
        static readonly string SETTINGS = "LicenseSettings";
        const string CAWEBURL = "cAWEBURL";
        static readonly string SID = "SID";

        const String mutInstallDemoLicense = "WL_MutexLicense";
        /// <summary>
        /// A named mutex, created unowned, that Write holds while rewriting the store, so writers
        /// in this process and in any other process opening the same name do not interleave.
        /// </summary>
        static private Mutex mutDemoLicense = new Mutex(false, mutInstallDemoLicense);



        public string ServerUrl = LS_ServerUrl;
        public string License = LS_Undefined;
        public string Signature = LS_Undefined;

        // xml document
        private XmlDocument m_doc;

        // parent wrapper
        private WaveLicenseWrapper m_Parent;


        /// <summary>
        /// Runs once, before the class is first used. It builds the directory path, tries to create
        /// the folder and then appends the file name. A failed creation is only logged, so the
        /// problem surfaces later in the file operations.
        /// </summary>
        static LicenseSettings()
        {
            LS_Xmlpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            LS_Xmlpath += LS_Path;

            DirectoryInfo LS_Directory = new DirectoryInfo(LS_Xmlpath);
            if (LS_Directory.Exists == false)
            {
                try
                {
                    LS_Directory.Create();
                }
                catch (Exception e)
                {
                    WaveLicenseWrapper.LogEvent("----------Creating license file directory----------");
                    string InfoString = string.Format("Failed to create folder {0}", LS_Xmlpath);
                    WaveLicenseWrapper.LogEvent(InfoString);

                    InfoString = string.Format("exception : {0}", e.Message);
                    WaveLicenseWrapper.LogEvent(InfoString);
                }
            }


            // The file name is appended only after the directory check, so that the DirectoryInfo
            // above points at the folder and not the file.
            LS_Xmlpath += LS_Filename;
        }

        public LicenseSettings()
        {
        }

        /// <summary>
        /// Serializes m_doc over the store file while holding the mutex and returns SUCCESS or
        /// ERR_WRITE_FILE. It relies on InitiateSettings having created m_doc. Access rules are
        /// added in the finally block, so a file that did not exist beforehand gets them even if
        /// serialization failed.
        /// </summary>
        public int Write()
        {
            // Existence must be checked before the writer opens the path, because XmlTextWriter
            // creates the file and a later check would always find it.
            bool bCreateFile = false;

            if (mutDemoLicense != null)
                mutDemoLicense.WaitOne();

            // check for file
            try
            {
                FileInfo LS_File = new FileInfo(LS_Xmlpath);
                if (LS_File.Exists == false)
                {
                    bCreateFile = true;
                }
            }
            catch (Exception e)
            {
                string InfoString = string.Format("Failed to find license file \n exception : {0}", e.Message);
                WaveLicenseWrapper.LogEvent(InfoString);
            }


            int flag = 0;
            try
            {
                // A null encoding makes XmlTextWriter write UTF-8. WriteContentTo emits every
                // child of the document node, including any XML declaration that was loaded with
                // it.
                XmlTextWriter LS_XmlTextWriter = new XmlTextWriter(LS_Xmlpath, null);
                m_doc.WriteContentTo(LS_XmlTextWriter);
                LS_XmlTextWriter.Close();
            }
            catch (Exception e)
            {
                string InfoString = string.Format("Failed to write license file \n exception : {0}\n", e.Message);
                WaveLicenseWrapper.LogEvent(InfoString);
                flag = ERR_WRITE_FILE;
            }
            finally
            {
                if (bCreateFile == true)
                {
                    ModifyAccessPriveleges();
                }
            }

            // The mutex is released on every path, because both try blocks above and
            // ModifyAccessPriveleges catch all exceptions.
            if (mutDemoLicense != null)
                mutDemoLicense.ReleaseMutex();

            return flag;
        }

        /// <summary>
        /// Must be called before any other instance method. It replaces m_doc with a fresh
        /// document, writes a skeleton store if none exists, loads the file, writes it back through
        /// Write and reapplies the access rules. If the file cannot be located or created, it
        /// returns early with m_doc left empty. A load failure is only logged, and Write then runs
        /// with whatever m_doc holds.
        /// </summary>
        public void InitiateSettings()
        {
            m_doc = new XmlDocument();

            FileInfo LS_File;
            try
            {
                // FileInfo throws here only for an invalid or disallowed path; a file that is
                // merely missing is handled below.
                LS_File = new FileInfo(LS_Xmlpath);
            }
            catch (Exception e1)
            {
                string InfoString = string.Format("InitiateSettings - license file from previous installation not found");
                WaveLicenseWrapper.LogEvent(InfoString);
                WaveLicenseWrapper.LogEvent("exception " + e1.Message);

                return;
            }

            if (LS_File.Exists == false)
            {
                try
                {
                    // The skeleton store is a LicenseSettings root holding one ServerUrl element
                    // with the default URL; AddLicense later appends License elements to this
                    // root.
                    XmlTextWriter LS_XmlTextWriter = new XmlTextWriter(LS_Xmlpath, null);
                    LS_XmlTextWriter.Formatting = Formatting.Indented;
                    LS_XmlTextWriter.WriteStartDocument();
                    LS_XmlTextWriter.WriteStartElement(SETTINGS);
                    LS_XmlTextWriter.WriteElementString("ServerUrl", LS_ServerUrl);
                    LS_XmlTextWriter.WriteEndElement();
                    LS_XmlTextWriter.WriteEndDocument();
                    LS_XmlTextWriter.Flush();
                    LS_XmlTextWriter.Close();
                }
                catch (Exception e2)
                {
                    WaveLicenseWrapper.LogEvent("InitiateSettings - failed to create license file :");
                    WaveLicenseWrapper.LogEvent("exception " + e2.Message);
                    return;
                }
            }

            try
            {
                XmlTextReader LS_XmlTextReader = new XmlTextReader(LS_Xmlpath);
                // A null XmlResolver stops the reader from fetching any external DTD or entity
                // that the file references.
                LS_XmlTextReader.XmlResolver = null;
                m_doc.Load(LS_XmlTextReader);
                LS_XmlTextReader.Close();
            }
            catch (Exception e)
            {
                WaveLicenseWrapper.LogEvent("InitiateSettings - license file from previous installation not found :\n" + e.Message);
                WaveLicenseWrapper.LogEvent("Exception " + e.Message);
            }

            Write();

            // Access rules are applied on every initialisation, not only when Write created the
            // file, so an existing store receives them too.
            ModifyAccessPriveleges();
        }

        /// <summary>
        /// Reads the file's current ACL, adds Allow FullControl entries for the built-in Users
        /// group and for the World SID, and saves the ACL back by path. Each group is added in its
        /// own try block, so a failed SID translation for one still lets the other be applied. A
        /// failure to open the file or to save the ACL is only logged.
        /// </summary>
        void ModifyAccessPriveleges()
        {
            try
            {
                System.Security.AccessControl.FileSecurity access;
                // The FileStream is used only to read the ACL and is disposed before the changed
                // rules are saved through File.SetAccessControl.
                using (FileStream LS_FileStream = new FileStream(LS_Xmlpath, FileMode.Open, FileAccess.ReadWrite))
                {
                    access = LS_FileStream.GetAccessControl();
                }

                try
                {
                    SecurityIdentifier user_sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    // Translation to NTAccount yields the localized group name and throws
                    // IdentityNotMappedException when no mapping exists; the catch below logs
                    // that.
                    IdentityReference user_account = user_sid.Translate(typeof(NTAccount));

                    System.Security.AccessControl.FileSystemAccessRule fsRule = new System.Security.AccessControl.FileSystemAccessRule(user_account,
                        System.Security.AccessControl.FileSystemRights.FullControl,
                        System.Security.AccessControl.AccessControlType.Allow);

                    access.AddAccessRule(fsRule);
                }
                catch (Exception eUser)
                {
                    WaveLicenseWrapper.LogEvent(" Setting license file access mode for BuiltinUsersSid, exception thrown:\n" + eUser.Message);
                }

                try
                {
                    SecurityIdentifier world_sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    IdentityReference world_account = world_sid.Translate(typeof(NTAccount));

                    System.Security.AccessControl.FileSystemAccessRule fsRule = new System.Security.AccessControl.FileSystemAccessRule(world_account,
                        System.Security.AccessControl.FileSystemRights.FullControl,
                        System.Security.AccessControl.AccessControlType.Allow);

                    access.AddAccessRule(fsRule);
                }
                catch (Exception eWorld)
                {
                    WaveLicenseWrapper.LogEvent(" Setting license file access mode for WorldSid, exception thrown:\n" + eWorld.Message);
                }

                System.IO.File.SetAccessControl(LS_Xmlpath, access);
            }
            catch (Exception e)
            {
                WaveLicenseWrapper.LogEvent(" Setting license file access mode, exception thrown:\n" + e.Message);
            }
        }

        /// <summary>
        /// Reloads m_doc from the store file, dropping in-memory changes. It returns ERR_READ_FILE
        /// when the file is missing, unreadable or not well-formed.
        /// </summary>
        public int Read()
        {
            int flag = 0;
            try
            {
                XmlTextReader LS_XmlTextReader = new XmlTextReader(LS_Xmlpath);
                LS_XmlTextReader.XmlResolver = null;
                m_doc.Load(LS_XmlTextReader);
                LS_XmlTextReader.Close();
            }
            catch (Exception e)
            {
                string InfoString = string.Format("Failed to read license file \n exception : {0}\n", e.Message);
                WaveLicenseWrapper.LogEvent(InfoString);
                flag = ERR_READ_FILE;
            }
            return flag;
        }

        /// <summary>
        /// Returns the first element with the given tag anywhere in m_doc, in document order, or
        /// null if there is none.
        /// </summary>
        private XmlNode GetNodeByName(string NodeName)
        {
            XmlNodeList nodeList = m_doc.GetElementsByTagName(NodeName);
            if (nodeList.Count > 0)
                return nodeList[0];
            return null;
        }

        /// <summary>
        /// Scans the License elements in document order and returns the first whose FeatureID
        /// attribute equals ProductName by case-sensitive ordinal comparison. Elements without
        /// FeatureID are skipped, and null means no match. For example, with entries FeatureID="A"
        /// and FeatureID="a", looking up "a" returns the second one.
        /// </summary>
        private XmlNode GetNodeByProductName(string ProductName)
        {
            XmlNodeList nodeList = m_doc.GetElementsByTagName(LICENSE);
            foreach (XmlNode node in nodeList)
            {
                XmlAttributeCollection attribCollection = node.Attributes;
                foreach (XmlAttribute attrib in attribCollection)
                {
                    if (attrib.Name == PRODUCTID)
                    {
                        if (attrib.Value == ProductName)
                        {
                            return node;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Detaches a stored license from the LicenseSettings root and saves the change. node must
        /// be a direct child of that root, or RemoveChild throws ArgumentException. If the root is
        /// missing, nothing is removed or written.
        /// </summary>
        private void RemoveEntry(XmlNode node, string ProductID)
        {
            XmlNode parentNode = GetNodeByName(SETTINGS);
            if (parentNode != null)
            {
                WaveLicenseWrapper.LogEvent("Removing corrupted " + ProductID + " license from license file...");
                parentNode.RemoveChild(node);
                Write();
            }
        }

        /// <summary>
        /// Finds the current Windows user and then this computer in the default Active Directory
        /// domain, and keeps the computer account's SID in display form. The constructor reports
        /// through result: 0 on success, or ERR_OBTAIN_SID if a search finds nothing, a property is
        /// missing or the directory is unreachable. MachineSID stays null unless the computer's SID
        /// was read.
        /// </summary>
        private class ADInfo
        {
            string userDisplayName;
            string userUPN;
            string userSAMN;
            string userDN;
            string machineDN;
            string machineSID;

            public string MachineSID { get { return machineSID; } }

            public ADInfo(out int result)
            {
                // The user's SID is taken in binary form because the LDAP filter below matches
                // objectSid against its escaped bytes.
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                byte[] bytes = new byte[user.User.BinaryLength];
                user.User.GetBinaryForm(bytes, 0);

                DirectoryEntry de = new DirectoryEntry();
                DirectorySearcher ds = new DirectorySearcher(de);

                try
                {
                    // Example: SID bytes 01 05 … become the filter value \01\05…, one
                    // backslash-escaped hex pair per byte, which is the LDAP syntax for matching a
                    // binary attribute.
                    ds.Filter = "(|(objectSid=" + SidBinaryToHexString(bytes) + "))";
                    // FindOne returns null when nothing matches, so GetDirectoryEntry then throws
                    // and the catch reports ERR_OBTAIN_SID. A missing property does the same,
                    // because its Value is null and ToString throws.
                    SearchResult sr = ds.FindOne();
                    DirectoryEntry userdirEntry = sr.GetDirectoryEntry();

                    PropertyCollection pColl = userdirEntry.Properties;
                    userDisplayName = pColl["DisplayName"].Value.ToString();
                    userSAMN = pColl["sAMAccountName"].Value.ToString();
                    userUPN = pColl["userPrincipalName"].Value.ToString();
                    userDN = pColl["distinguishedName"].Value.ToString();

                    // The computer is searched for by its NetBIOS name among Computer objects.
                    // This only runs if the user lookup above succeeded, since both share one try
                    // block.
                    ds.Filter = "(&(objectCategory=Computer)(name=" + Environment.MachineName + "))";
                    sr = ds.FindOne();
                    DirectoryEntry compdirEntry = sr.GetDirectoryEntry();

                    pColl = compdirEntry.Properties;
                    byte[] machineSIDBytes = (byte[])pColl["objectSid"].Value;
                    machineSID = SidBinaryToDisplayString(machineSIDBytes);
                    machineDN = pColl["distinguishedName"].Value.ToString();

                    result = 0;

                    WaveLicenseWrapper.LogEvent(" identity [SID] : " + machineSID);
                }
                catch (Exception e)
                {
                    result = ERR_OBTAIN_SID;
                    WaveLicenseWrapper.LogEvent(user.Name + " - failed to obtain identity [SID], exception : " + e.Message);
                }
            }

            /// <summary>
            /// Formats each byte as a backslash followed by two uppercase hex digits, for example
            /// {0x01, 0xAB} gives \01\AB; an empty array gives an empty string.
            /// </summary>
            string SidBinaryToHexString(byte[] bytes)
            {
                StringBuilder strB = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    strB.AppendFormat(@"\{0}", bytes[i].ToString("X2"));
                }
                return strB.ToString();
            }

            /// <summary>
            /// Builds an S- string from the layout read here. Byte 0 is printed as the revision.
            /// Bytes 1 to 4 form a little-endian number, unless byte 5 or 6 is non-zero, in which
            /// case the hex branch formats bytes 1 to 6. Byte 7 gives the count of further values,
            /// each a little-endian uint32 starting at offset 8 in steps of 4.
            /// </summary>
            string SidBinaryToDisplayString(byte[] sidBytes)
            {
                StringBuilder strSid = new StringBuilder();
                strSid.Append("S-");
                try
                {
                    // Add SID revision.
                    strSid.Append(sidBytes[0].ToString());
                    // Next six bytes are SID authority value.
                    if (sidBytes[6] != 0 || sidBytes[5] != 0)
                    {
                        string strAuth =
                            String.Format
                            ("0x{0:2x}{1:2x}{2:2x}{3:2x}{4:2x}{5:2x}",
                                (Int16)sidBytes[1],
                                (Int16)sidBytes[2],
                                (Int16)sidBytes[3],
                                (Int16)sidBytes[4],
                                (Int16)sidBytes[5],
                                (Int16)sidBytes[6]);
                        strSid.Append("-");
                        strSid.Append(strAuth);
                    }
                    else
                    {
                        Int64 iVal = (Int32)(sidBytes[1]) +
                            (Int32)(sidBytes[2] << 8) +
                            (Int32)(sidBytes[3] << 16) +
                            (Int32)(sidBytes[4] << 24);
                        strSid.Append("-");
                        strSid.Append(iVal.ToString());
                    }

                    // Get sub authority count...
                    int iSubCount = Convert.ToInt32(sidBytes[7]);
                    int idxAuth = 0;
                    // Example: bytes 1,5,0,0,0,0,0,2 followed by 21,0,0,0 and 32,0,0,0 give
                    // S-1-5-21-32. The revision is 1; bytes 5 and 6 are zero, so 5+0+0+0 = 5; the
                    // count is 2; then the values at offsets 8 and 12 are 21 and 32.
                    for (int i = 0; i < iSubCount; i++)
                    {
                        idxAuth = 8 + i * 4;

                        uint iSubAuth = BitConverter.ToUInt32(sidBytes, idxAuth);
                        strSid.Append("-");
                        strSid.Append(iSubAuth.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // An array too short for the count throws in indexing or BitConverter, and the
                    // exception's message is then returned in place of a SID string, so the caller
                    // receives that text as the SID.
                    return ex.Message;
                }

                return strSid.ToString();
            }
        }

        /// <summary>
        /// Checks a signed license XML in a fixed order, each failure with its own code. First,
        /// exactly one License element whose SID attribute equals this computer's current SID
        /// (ERR_VERIFY). Next, exactly one base64 X509Certificate element (ERR_GET_CERTIFICATE,
        /// ERR_READ_CERTIFICATE), then an issuer containing ISSUER (ERR_VERIFY), then exactly one
        /// Signature element (ERR_GET_SIGNATURE), and finally the XML signature against that
        /// certificate. Any other exception, such as malformed XML, yields ERR_PARSE_LICENSE_XML.
        /// ProductID is used only for logging.
        /// </summary>
        public int VerifyLicense(string ProductID, string xmlSignedLicense)
        {
           try
           {
                WaveLicenseWrapper.LogEvent("Verifying license for " + ProductID + " ...");

                // load xml signed data
                XmlDocument LSlicense = new XmlDocument();
                // External DTDs and entities in the license text are not resolved.
                LSlicense.XmlResolver = null;
                LSlicense.LoadXml(xmlSignedLicense);

                // verify SID
                WaveLicenseWrapper.LogEvent(" verifying SID ...");
                XmlNodeList nodes = LSlicense.GetElementsByTagName(LICENSE);
                if (nodes.Count != 1)
                {
                    WaveLicenseWrapper.LogEvent("Failed to find SID in license data");
                    return ERR_VERIFY;
                }

                XmlAttributeCollection attribC = nodes[0].Attributes;
                bool bFound = false;

                // The machine SID is fetched from the directory on every call. If the SID
                // attribute is absent, GetComputerID fails or the values differ, bFound stays
                // false and the license is rejected.
                foreach (XmlAttribute attrib in attribC)
                {
                    if (attrib.Name == SID)
                    {
                        string name, id;
                        if (GetComputerID(out name, out id) != SUCCESS)
                            break;

                        bFound = (id == attrib.Value);
                        break;
                    }
                }

                if (!bFound)
                {
                    WaveLicenseWrapper.LogEvent("Failed to verify SID");
                    return ERR_VERIFY;
                }

                // Load X509 certificate public key
                // We assume that:
                // - the certificate was signed by a ERAS CA trusted by the machine and
                // - signature has not expired

                nodes = LSlicense.GetElementsByTagName(CERTIFICATE);
                WaveLicenseWrapper.LogEvent(" reading certificate data...");
                if (nodes.Count != 1)
                {
                    WaveLicenseWrapper.LogEvent("Failed to find certificate in license data");
                    return ERR_GET_CERTIFICATE;
                }

                byte[] data;
                try
                {
                    data = Convert.FromBase64String(nodes[0].InnerText);
                }
                catch
                {
                    WaveLicenseWrapper.LogEvent("Failed to read certificate");
                    return ERR_READ_CERTIFICATE;
                }

                // Bytes that decode from base64 but are not a valid certificate throw here, and
                // the outer catch turns that into ERR_PARSE_LICENSE_XML.
                X509Certificate2 license_cert = new X509Certificate2(data);

                WaveLicenseWrapper.LogEvent(" verifying issuer ...");
                int i;
                try
                {
                    // The issuer distinguished name must contain ISSUER at an index above 0; both
                    // -1 (absent) and 0 are treated as failure.
                    i = license_cert.Issuer.IndexOf(ISSUER);
                    if (i <= 0)
                    {
                        WaveLicenseWrapper.LogEvent("Unknown certificate issuer");
                        return ERR_VERIFY;
                    }
                }
                catch
                {
                    WaveLicenseWrapper.LogEvent("Unknown certificate issuer");
                    return ERR_VERIFY;
                }


                // Create a new SignedXml object and pass it
                // the XML document class.
                SignedXml signedXml = new SignedXml(LSlicense);
                WaveLicenseWrapper.LogEvent(" verifying signature ...");

                // Retrieve the XML Signature
                nodes = LSlicense.GetElementsByTagName(SIGNATURE);

                if (nodes.Count != 1)
                {
                    WaveLicenseWrapper.LogEvent("Failed to find signature in license data");
                    return ERR_GET_SIGNATURE;
                }

                // Load the Signature node.
                signedXml.LoadXml((XmlElement)nodes[0]);

                // Check the signature and the certificate chain and return the result.
                bool bVerified = signedXml.CheckSignature(license_cert, false);
                // With false as the second argument, CheckSignature validates the signature with
                // the certificate's public key and also builds and checks the certificate chain,
                // so an untrusted or expired certificate fails here.
                if (bVerified)
                {
                    WaveLicenseWrapper.LogEvent("License successfully verified");
                    return SUCCESS;
                }
                
                WaveLicenseWrapper.LogEvent("Failed to verify license");
                return ERR_VERIFY;
           }
           catch (Exception e)
           {
               WaveLicenseWrapper.LogEvent("Failed to parse license - " + e.Message);
               return ERR_PARSE_LICENSE_XML;
           }
        }

        /// <summary>
        /// Keeps a stored license for ProductID if it still passes VerifyLicense, returning SUCCESS
        /// without contacting any service. Otherwise it removes and saves away the stale entry,
        /// reads the service URL from Active Directory, and then fetches, verifies and stores a new
        /// license. Returns the code of the first step that fails. Requires InitiateSettings first,
        /// because the lookup reads m_doc.
        /// </summary>
        public int InstallLicense(string ProductID)
        {
            int flag = 0;
            XmlNode node = GetNodeByProductName(ProductID);
            if (node != null)
            {
                WaveLicenseWrapper.LogEvent("License for " + ProductID + " already exists");

                // check to see if current license is valid
                flag = VerifyLicense(ProductID, node.OuterXml);
                if (flag == SUCCESS)
                {
                    return flag;
                }

                // Removal happens before a new license is obtained, so if the lookup or request
                // then fails, the store is left with no entry for ProductID.
                RemoveEntry(node, ProductID);
                WaveLicenseWrapper.LogEvent("Find license service to acquire new license for " + ProductID + " ...");
            }
            string xmlNewLicense, ServiceUrl;
            flag = LookupLicenseService(out ServiceUrl);
            if (flag != SUCCESS)
            {
                return flag;
            }

            WaveLicenseWrapper.LogEvent("Installing new license for " + ProductID);
            WaveLicenseWrapper.LogEvent(" license service URL -  " + ServiceUrl);

            // get new ssl
            flag = GetVerifiedLicense(ProductID, ServiceUrl, out xmlNewLicense);
            if (flag == SUCCESS)
            {
                flag = AddLicense(ProductID, xmlNewLicense);
            }
            return flag;
        }

        /// <summary>
        /// Same as the path above without the stored-license check and directory lookup: the caller
        /// supplies the service URL, and AddLicense replaces any existing entry only after the new
        /// license verifies.
        /// </summary>
        public int InstallLicense(string ProductID, string ServiceURL)
        {
            WaveLicenseWrapper.LogEvent("Installing new license for " + ProductID);
            WaveLicenseWrapper.LogEvent(" calling license service at -  " + ServiceURL);

            // get new ssl
            int flag;
            string xmlNewLicense;
            flag = GetVerifiedLicense(ProductID, ServiceURL, out xmlNewLicense);
            if (flag == SUCCESS)
            {
                flag = AddLicense(ProductID, xmlNewLicense);
            }
            return flag;
        }

        /// <summary>
        /// Sends this computer's domain name and SID to the service's ActivateLicense call, then
        /// runs VerifyLicense on the returned XML. A non-SUCCESS result can therefore come from the
        /// identity lookup, the server, the web call or the verification. xmlNewLicense starts
        /// empty and holds the server's reply even when the result is not SUCCESS.
        /// </summary>
        public int GetVerifiedLicense(string ProductID, string ServiceUrl, out string xmlNewLicense)
        {
            int flag = SUCCESS;
            xmlNewLicense = string.Empty;

            string name, sid;
            flag = GetComputerID(out name, out sid);
            if (flag != SUCCESS)
            {
                return flag;
            }

            WaveLicenseWrapper.LogEvent("Requesting new license for " + ProductID + ", parameters :");
            WaveLicenseWrapper.LogEvent(" identity : " + name + ", " + sid);
            WaveLicenseWrapper.LogEvent(" license service at = " + ServiceUrl);

            Wave.LicenseManager.ekms_tester.ErasWebService objWsProxy =
               new Wave.LicenseManager.ekms_tester.ErasWebService();

            objWsProxy.Url = ServiceUrl;

            try
            {
                long servResult = objWsProxy.ActivateLicense(ProductID, name, sid, out xmlNewLicense);

                // Any server code outside 0 to 3, for example 7, becomes
                // ERR_UNKNOWN_SERVER_RESULT. A thrown transport or SOAP fault becomes
                // ERR_WEB_METHOD instead.
                switch (servResult)
                {
                    case 0: flag = SUCCESS; break;
                    case 1: flag = ERR_LIMIT_REACHED; break;
                    case 2: flag = ERR_UNKNOWN_PRODUCT; break;
                    case 3: flag = ERR_NAMESID_MISMATCH; break;
                    default: flag = ERR_UNKNOWN_SERVER_RESULT; break;
                }
            }
            catch (Exception e)
            {
                WaveLicenseWrapper.LogEvent("ActivateLicense() - exception thrown : ");
                WaveLicenseWrapper.LogEvent(e.Message);
                flag = ERR_WEB_METHOD;
            }

            if (flag != SUCCESS)
            {
                WaveLicenseWrapper.LogEvent("Failed to recieve license for " + ProductID);
                return flag;
            }

            WaveLicenseWrapper.LogEvent("New license for " + ProductID + " received");

            // Verification compares the SID attribute with this computer again, so a license
            // issued for a SID other than the one just sent is rejected.
            flag = VerifyLicense(ProductID, xmlNewLicense);
            return flag;
        }

        /// <summary>
        /// Replaces any stored entry for ProductID with the License element from xmlLicense and
        /// writes the store. It does not verify the license itself; both InstallLicense paths pass
        /// only XML that VerifyLicense accepted. Returns Write's code, or ERR_ADD_LICENSE if
        /// parsing fails, the text has no License element or the store has no LicenseSettings root.
        /// </summary>
        public int AddLicense(string ProductID, string xmlLicense)
        {
            int flag = SUCCESS;

            WaveLicenseWrapper.LogEvent("Adding new license for " + ProductID + " ...");

            try
            {
                // remove license if it already exists
                XmlNode node = GetNodeByProductName(ProductID);
                // Only the first entry with this FeatureID is removed, so where duplicates exist
                // an older one remains beside the newly appended element.
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }

                // clone the node to move it to the new doc
                XmlDocument xmlLicenseDoc = new XmlDocument();
                xmlLicenseDoc.XmlResolver = null;
                xmlLicenseDoc.LoadXml(xmlLicense);

                XmlNodeList nodes = xmlLicenseDoc.GetElementsByTagName(LICENSE);
                // If the text contains no License element, nodes[0] is null and the attribute loop
                // below throws, which ends in ERR_ADD_LICENSE.
                XmlNode oldLicense = nodes[0];

                // create new license element 
                XmlElement newLicense = m_doc.CreateElement(LICENSE);

                // set attribute
                XmlAttributeCollection attribC = oldLicense.Attributes;
                // The element is rebuilt inside m_doc because a node owned by another XmlDocument
                // cannot be appended to it directly. Attributes are copied by name and value, and
                // child content is copied through InnerXml.
                foreach (XmlAttribute attrib in attribC)
                {
                    newLicense.SetAttribute(attrib.Name, attrib.Value);
                }
                
                // copy inner xml
                newLicense.InnerXml = oldLicense.InnerXml;

                // insert new license
                node = GetNodeByName(SETTINGS);
                // If m_doc has no LicenseSettings root, node is null and this throws, which is
                // reported as ERR_ADD_LICENSE.
                node.AppendChild(newLicense);

                flag = Write();

            }
            catch (Exception e)
            {
                WaveLicenseWrapper.LogEvent("Failed to add new license for " + ProductID);
                WaveLicenseWrapper.LogEvent("exception : " + e.Message);
                flag = ERR_ADD_LICENSE;
            }

            if (flag == SUCCESS)
            {
                WaveLicenseWrapper.LogEvent("New license for " + ProductID + " added");
            }

            return flag;
        }

        /// <summary>
        /// Makes three directory reads. rootDSE gives the configuration naming context; that
        /// context is appended to PCA_PATH to address the certification authority object; and that
        /// object's cAWEBURL attribute supplies the base URL. Example: with a naming context of
        /// CN=Configuration,DC=corp,DC=local, the bound path is LDAP_BASE + PCA_PATH + that
        /// context. Any failure, including a missing attribute, leaves ServiceUrl empty and returns
        /// ERR_AD_FAILURE.
        /// </summary>
        private int LookupLicenseService(out string ServiceUrl)
        {
            int flag = ERR_AD_FAILURE;
            DirectoryEntry rootEntry = null;

            string path = string.Empty;
            ServiceUrl = string.Empty;

            WaveLicenseWrapper.LogEvent("Searching AD for license service ...");

            try
            {
                // 1
                rootEntry = new DirectoryEntry(LDAP_ROOT);
                string nameContext = rootEntry.Properties[LDAP_NAME_CONTEXT].Value.ToString();

                // 2
                path = LDAP_BASE + PCA_PATH + nameContext;  // LDAP://CN=ERAS-PCA,CN=Certification Authorities,...
              
                // 3
                rootEntry = new DirectoryEntry(path);
                // Replace substitutes every occurrence of STUB; if the directory value does not
                // contain it, the URL is used unchanged.
                ServiceUrl = rootEntry.Properties[CAWEBURL].Value.ToString().Replace(STUB, SERVICE_NAME);

                flag = SUCCESS;

                WaveLicenseWrapper.LogEvent("License service found at " + ServiceUrl);
            }
            catch (Exception e)
            {
                WaveLicenseWrapper.LogEvent("Failed to access AD - ");
                WaveLicenseWrapper.LogEvent(" root - " + LDAP_ROOT);
                WaveLicenseWrapper.LogEvent(" path - " + path);
                WaveLicenseWrapper.LogEvent(" exception : " + e.Message);
            }

            return flag;
        }

        /// <summary>
        /// Produces the identity that is sent to and checked against the license service. name
        /// becomes the Domain property of the first Win32_ComputerSystem instance, or the machine
        /// name plus a trailing dot if WMI returns none, and SID comes from ADInfo. Returns
        /// ADInfo's result, or ERR_OBTAIN_NAME if WMI throws, in which case SID stays empty and the
        /// directory is not queried. Being static, it does not touch m_doc.
        /// </summary>
        static private int GetComputerID(out string name, out string SID)
        {
            name = Environment.MachineName + ".";
            int flag = SUCCESS;
            SID = string.Empty;

            WaveLicenseWrapper.LogEvent("Establishing identity [NAME] and [SID]...");

            try
            {
                ManagementClass oManCls = new ManagementClass("root\\cimv2:Win32_ComputerSystem");
                foreach (ManagementObject mo in oManCls.GetInstances())
                {
                    name = mo.GetPropertyValue("Domain").ToString().Trim();
                    WaveLicenseWrapper.LogEvent(" identity [NAME] : " + name);
                    break;
                }
                // flag is overwritten here with ADInfo's result, so a directory failure returns
                // ERR_OBTAIN_SID even though the name was found.
                ADInfo ad = new ADInfo(out flag);
                SID = ad.MachineSID;
            }
            catch (Exception e)
            {
                flag = ERR_OBTAIN_NAME;
                WaveLicenseWrapper.LogEvent("Failed to obtain identity [NAME], exception :\n" + e.Message);
            }

            return flag;
        }

        public WaveLicenseWrapper Parent
        {
            set { m_Parent = value; }
        }

    }
}

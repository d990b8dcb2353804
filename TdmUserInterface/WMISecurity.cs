/*
 * Grants or revokes one account's access to a WMI namespace by editing the namespace's security
 * descriptor. Run reads the binary descriptor through the GetSD method of __SystemSecurity and
 * converts it to an SDDL string with Advapi32. It then removes the account's entry and, for add,
 * appends a new allow entry, converts the string back to binary and writes it with SetSD. Failures
 * are written to the console, and a GetSD failure also sets the process exit code.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;

namespace TdmUserInterface
{
    class WMISecurity
    {

        /// <summary>
        /// Bit flags that choose which parts of a descriptor the conversion includes; they are
        /// combined with |.
        /// </summary>
        [Flags]
        private enum SecurityInformation : uint
        {
            OWNER_SECURITY_INFORMATION = 0x00000001,
            GROUP_SECURITY_INFORMATION = 0x00000002,
            DACL_SECURITY_INFORMATION = 0x00000004,
            SACL_SECURITY_INFORMATION = 0x00000008,
            PROTECTED_DACL_SECURITY_INFORMATION = 0x80000000,
            PROTECTED_SACL_SECURITY_INFORMATION = 0x40000000,
            UNPROTECTED_DACL_SECURITY_INFORMATION = 0x20000000,
            UNPROTECTED_SACL_SECURITY_INFORMATION = 0x10000000
        };

        /// <summary>
        /// On failure this returns false; SetLastError = true lets the caller read the error
        /// through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ConvertSecurityDescriptorToStringSecurityDescriptor(
                [In] byte[] SecurityDescriptor,
                [In] int RequestedStringSDRevision,
                [In] SecurityInformation SecurityInformation,
                out IntPtr StringSecurityDescriptor,
                out int StringSecurityDescriptorLen
                );

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(
                [In] string StringSecurityDescriptor,
                [In] uint StringSDRevision,
                out IntPtr SecurityDescriptor,
                out int SecurityDescriptorSize
                );

        static readonly string eventLog = "Application";
        static readonly string eventSource = "TdmInstaller";

        private String BELNODEX_namespace = @"Root\CIMV2\Security\BelnoDex";

        public void Run(string operation, string username, string domainname)
        {
            IntPtr stringSD_ptr = System.IntPtr.Zero;
            IntPtr sd_ptr = System.IntPtr.Zero;
            int sd_size = 0;
            int stringSD_size = 0;

            // The path names the __SystemSecurity class of the namespace, whose GetSD and SetSD
            // methods read and write the namespace's descriptor.
            ManagementClass systemSecurityClass = new ManagementClass(BELNODEX_namespace + ":__SystemSecurity");
            Show(systemSecurityClass, "ManagementClass object obtained from namespace " + BELNODEX_namespace + ":__SystemSecurity");

            // Get security desciptor 
            ManagementBaseObject outParams = systemSecurityClass.InvokeMethod("GetSD", null, null);
            Show(outParams, "returned from invoking GetSD on ManagementClass object");

            //Check error 
            if ((uint)outParams["ReturnValue"] != 0)
            {
                Console.WriteLine("GetSD returns an error: " + outParams["ReturnValue"]);
                System.Environment.ExitCode = (int)(uint)outParams["ReturnValue"];
                return;
            }

            //Convert to string
            ConvertSDtoStringSD((byte[])outParams["SD"], out stringSD_ptr, out stringSD_size);
            Show(stringSD_ptr, "output from ConvertSDtoStringSD");
            Show(stringSD_size, "output length from ConvertSDtoStringSD");

            //marshal to a std .NET string. .NET still doesn't handle allocation/deallocatio of the memory
            string stringSD = Marshal.PtrToStringAuto(stringSD_ptr);
            Marshal.FreeHGlobal(stringSD_ptr);
            Show(stringSD, "marshalled security descriptor");

            //get SID of user 
            string SID = GetUserSID(username, domainname);
            Show(SID, "SID");

            //Add or remove 
            if ((string.Compare(operation, "add", true) == 0))
            {
                stringSD = AddStringSecurityDescriptor(stringSD, SID);
                Show(stringSD, "descriptor after add");
            }
            else if (string.Compare(operation, "remove", true) == 0)
            {
                stringSD = RemoveStringSecurityDescriptor(stringSD, SID);
            }
            else
            {
                Console.WriteLine("Only 'add' or 'remove' operation is supported.");
                return;
            }

            //convert back
            ConvertStringSDtoSD(stringSD, out sd_ptr, out sd_size);
            //marshal to a byte array
            byte[] newSD = new byte[sd_size];
            Marshal.Copy(sd_ptr, newSD, 0, sd_size);
            Marshal.FreeHGlobal(sd_ptr);

            //prepare for set operation
            ManagementBaseObject inParams = systemSecurityClass.GetMethodParameters("SetSD");
            inParams["SD"] = newSD;

            //setSD 
            outParams = systemSecurityClass.InvokeMethod("SetSD", inParams, null);
            //Check error 
            if ((uint)outParams["ReturnValue"] != 0)
            {
                Console.WriteLine("SetSD returns error: " + outParams["ReturnValue"]);
                return;
            }
        }

        /// <summary>
        /// Removing first means adding the same SID twice leaves a single entry. Example:
        /// "D:(A;;CC;;;WD)" with SID AU gives "D:(A;;CC;;;WD)(A;;CCDCLCSWRPWP;;;AU)".
        /// </summary>
        public string AddStringSecurityDescriptor(String sd, String SID)
        {
            //There are several corner cases we don't deal with:
            //   1) deny ACE
            //   2) ACE on dangling objects such as Net Logon service
            //First step: remove ACE for this SID 
            String result = RemoveStringSecurityDescriptor(sd, SID);
            Show(result, "SD after removal");

            // A marks an allow entry, and the empty flags field means the entry is not inherited
            // by child namespaces.
            String aceToAdd = "(A;;CCDCLCSWRPWP;;;" + SID + ")";

            //WBEM_CC_CONNECT           WBEM_REMOTE_ACCESS              Setting any ACE on WMI @ top level scope
            //WBEM_CC_CONNECT           WBEM_CC_CONNECT                 Enabling account for remote enumeration of namespaces or enumerations on Services (like Net Logon) that keep open sessions while running
            //WBEM_CC_FULLWRITE         WBEM_CC_FULLWRITE | METHOD_EXECUTE(0x20)  Setting specfic security on a class
            //WBEM_CC_FULLWRITE         WBEM_CC_FULLWRITE               Setting specfic security on an instance

            //SDDL mapping: CC=CreateClass, CI=CreateInst, DC=DeleteClass, DI=DeleteInst, LC=EnableAccount, RP=ReadProp, WP=WriteProp, RC=ReadControl, WD=WriteDAC, MD=MethodExec, ES=RemoteEnable 

            result = result + aceToAdd;
            Show(result, "SD after grant");
            return result;
        }

        //For wildcard SID, SID can be WD(everyone) or AU (authenticated). See 
        //http://msdn.microsoft.com/library/default.asp?url=/library/en-us/security/security/security_identifier_strings.asp

        public string RemoveStringSecurityDescriptor(String sd, String SID)
        {
            //Remove the fullwrite ACE added for this user/group 
            string sidMandate = SID + ")";
            // Splitting on '(' leaves each entry without its opening parenthesis. The first
            // element containing SID + ")" past position 0 is dropped, and the rest are rejoined
            // with '('. With no match, i ends at aces.Length and the string comes back unchanged.
            // Example: "D:(A;;CC;;;WD)(A;;RP;;;AU)" with AU splits into "D:", "A;;CC;;;WD)" and
            // "A;;RP;;;AU)", and returns "D:(A;;CC;;;WD)".
            string[] aces = sd.Split(new char[] { '(' });
            int i = 0;

            for (i = 0; i < aces.Length; i++)
            {
                if (aces[i].IndexOf(sidMandate) > 0)
                    break;
            }

            string newsd = string.Empty;
            int j;
            for (j = 0; j < aces.Length; j++)
            {
                if (j != i)
                {
                    newsd = newsd + aces[j] + "(";
                }
            }

            // Drops the '(' added after the last kept element.
            newsd = newsd.Remove(newsd.Length - 1, 1);
            return newsd;
        }

        /// <summary>
        /// Requests owner, group, DACL and SACL in revision 1 SDDL; the caller owns the unmanaged
        /// buffer returned through the pointer.
        /// </summary>
        public void ConvertSDtoStringSD(byte[] securityDescriptor, out IntPtr stringSecurityDescriptorPtr, out int stringSecurityDescriptorSize)
        {
            // Convert string binary security descriptor to WMI namespace security 
            // result is of the format "O:ORG:BAG:BAD:(A;;CCDCLCSWRPWPRC;;;S-x.x.x.x-xxxxxxxxxx-x)(A;;CCDCRP;;;S-x-x-xx-x-xxxxxxxxxx-xxxxxxxxxx-xxxxxxxxxx-xxxx)(A;CI;CCDCLCSWRPWPRC;;;S-x-x-xx-x-xxxxxxxxxx-xxxxxxxxxx-xxxxxxxxxx-xxxx)(A;CIIO;CCDCLCSWRPWPRC;;;S-x-x-xx-x-xxxxxxxxxx-xxxxxxxxxx-xxxxxxxxxx-xxxx)(A;CI;CC;;;S-x-x-xx-x-xxxxxxxxxx-xxxxxxxxxx-xxxxxxxxxx-xxxx)(A;CI;CCWP;;;S-x-x-xx-x-xxxxxxxxxx-xxxxxxxxxx-xxxxxxxxxx-xxxx)(A;;;CCDCLCSWRPWPRC;;;S-x.x.x.x-xxxxxxxxxx-x)S-x-x-xx-x-xxxxxxxxxx-xxxxxxxxxx-xxxxxxxxxx-xxxx).
            bool status = ConvertSecurityDescriptorToStringSecurityDescriptor(
                    securityDescriptor,
                    1, /*SDDL_REVISION_1*/
                    SecurityInformation.OWNER_SECURITY_INFORMATION | SecurityInformation.GROUP_SECURITY_INFORMATION | SecurityInformation.DACL_SECURITY_INFORMATION | SecurityInformation.SACL_SECURITY_INFORMATION,
                    out stringSecurityDescriptorPtr,
                    out stringSecurityDescriptorSize);
            // A failed conversion throws Win32Exception with the last error, so Run stops before
            // the descriptor is changed.
            if (!status)
            {
                Console.WriteLine("Fail to convert SD to string SD:");
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public void ConvertStringSDtoSD(string stringSecurityDescriptor, out IntPtr securityDescriptorPtr, out int securityDescriptorSize)
        {
            bool status = ConvertStringSecurityDescriptorToSecurityDescriptor(
                        stringSecurityDescriptor,
                        1, /* SDDL_REVISION_1*/
                        out securityDescriptorPtr,
                        out securityDescriptorSize);
            if (!status)
            {
                Console.WriteLine("Fail to convert string SD to SD:");
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public string GetUserSID(string userName, string domainName)
        {
            string sid;
            string accountDomain;
            short accountType;
            SecurityInterop.LookupAccountName(null, domainName + @"\" + userName, out sid, out accountDomain, out accountType);
            return sid;
        }

        public void Show(object obj, string info)
        {
        }

        /// <summary>
        /// Logs with the Error entry type.
        /// </summary>
        public static void Log(string msg)
        {
            Log(msg, EventLogEntryType.Error);
        }

        /// <summary>
        /// Registers the event source under the Application log if it does not exist yet, then
        /// writes the entry with event ID 0. Any exception is swallowed, so logging does not
        /// interrupt the caller.
        /// </summary>
        public static void Log(string msg, EventLogEntryType eventType)
        {
            try
            {
                //register window event viewer source: Application.TdmInstaller 
                if (false == EventLog.SourceExists(eventSource))
                {
                    EventLog.CreateEventSource(eventSource, eventLog);
                }

                EventLog.WriteEntry(eventSource, msg, eventType, 0);
            }
            catch (Exception)
            {
            }
        }

    }
    }

/*
 * Wraps a WMI Win32_UserAccount object and resolves it to a real account with a SID. An instance
 * starts either as a blank template filled from a name, domain or SID, or from an object that came
 * from WMI or a drive listing, which counts as already resolved. makeSidValid does the resolving:
 * the overload taking a TDrive first matches against the drive's admin and user lists, and both
 * then try a WMI query, by SID when no name is set and otherwise by name and domain, and finally a
 * WinNT directory lookup. Each successful lookup fills or replaces the wrapped object and sets
 * isSanitized, so later calls return at once.
 */
using System;
using System.DirectoryServices;

using System.IO;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security;
using System.Runtime.InteropServices;

using TdmUtilC;

namespace TdmProxy
{
    [Serializable]
    public class UserAccount
    {
        /// <summary>
        /// True once the wrapped object came from WMI, a drive listing or a directory entry; while
        /// true, lookups report success without querying again.
        /// </summary>
        bool  isSanitized = false; //didn't pickup user info yet
        /// <summary>
        /// The object every property reads from and writes to; successful lookups may swap it for a
        /// different object.
        /// </summary>
        private ManagementBaseObject userAccount;
        /// <summary>
        /// Getters call ToString on the stored value, so a property holding null makes them throw;
        /// the default constructor gives each of these properties a value.
        /// </summary>
        public string Name { get { return userAccount["Name"].ToString(); } }
        public string Domain { get { return userAccount["Domain"].ToString(); } }
        public string Fullname { get { return userAccount["FullName"].ToString(); } set { userAccount["FullName"] = value; } }
        public string Caption { get { return userAccount["Caption"].ToString(); } }
        public string Sid { get { return userAccount["Sid"].ToString(); } }
        public bool PasswordExpires
        {
            // Convert.ToBoolean turns a null value into false.
            get { return Convert.ToBoolean(userAccount["PasswordExpires"]); }
            set { userAccount["PasswordExpires"] = value; }
        }

        public static UserAccount getCurrent()
        {
            WindowsPrincipal currentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return new UserAccount(currentPrincipal.Identity.Name);
        }
        public UserAccount()
        {
            using (new WaveTrace("TDMPROXY::UserAccount::UserAccount() - ENTER"))
            {
                // Builds a blank Win32_UserAccount instance from the class definition, fetched
                // with a 50-second timeout, and gives every property used here a value so the
                // getters never see null.
                ObjectGetOptions prefetchOptions = new ObjectGetOptions();
                prefetchOptions.Timeout = TimeSpan.FromSeconds(50);
                ManagementClass userClass = new ManagementClass("\\root\\CIMV2", "Win32_UserAccount", prefetchOptions);

                userAccount = userClass.CreateInstance();

                userAccount["Name"] = "";
                userAccount["Domain"] = "";
                userAccount["AccountType"] = 512;
                userAccount["Caption"] = "";
                userAccount["Description"] = "";
                userAccount["Disabled"] = false;
                userAccount["FullName"] = "";
                userAccount["InstallDate"] = "20061010123000.000000+000";
                userAccount["LocalAccount"] = false;
                userAccount["Lockout"] = false;
                userAccount["PasswordChangeable"] = false;
                userAccount["PasswordExpires"] = false;
                userAccount["PasswordRequired"] = false;
                userAccount["SID"] = "";
                userAccount["SIDType"] = 1;
                userAccount["Status"] = "OK";
            }

        }
        public UserAccount(string strname) : this() //constructor calling constructor
        {
            using (new WaveTrace("TDMPROXY::UserAccount::UserAccount - ENTER"))
            {
                // Example: "CORP\alice" gives Domain "CORP" and Name "alice"; with more
                // backslashes only the last two parts are kept, so "a\b\c" gives Domain "b" and
                // Name "c".
                string[] s = strname.Split('\\');
                if (s.Length >= 2)
                {
                    userAccount["Domain"] = s[s.Length - 2];
                    userAccount["Name"] = s[s.Length - 1];
                }
                else
                {
                    // Without a backslash the whole string is the name and the local machine is
                    // taken as domain; an empty string gives an empty name.
                    userAccount["Name"] = strname;
                    userAccount["Domain"] = System.Environment.MachineName;
                }
            }
        }
        /// <summary>
        /// The three- to five-argument constructors start from the blank template and overwrite
        /// only the fields they are given; the rest keep their defaults.
        /// </summary>
        public UserAccount(string _name, string _domain, string _sid) : this() //constructor calling constructor
        {
            using (new WaveTrace("TDMPROXY::UserAccount::UserAccount2 - ENTER"))
            {
                userAccount["Name"] = _name;
                userAccount["Domain"] = _domain;
                userAccount["SID"] = _sid;
            }
        }

        public UserAccount(string _name, string _domain, string _sid, string _fullname ) : this() //constructor calling constructor
        {
            using (new WaveTrace("TDMPROXY::UserAccount::UserAccount3 - ENTER"))
            {
                userAccount["Name"] = _name;
                userAccount["Domain"] = _domain;
                userAccount["SID"] = _sid;
                userAccount["FullName"] = _fullname;
            }
        }

        /// <summary>
        /// displayname goes into Caption, which ToString prefers over Domain\Name when it is
        /// non-empty.
        /// </summary>
        public UserAccount(string _name, string _domain, string _sid, string _fullname, string displayname) : this() //constructor calling constructor
        {
            using (new WaveTrace("TDMPROXY::UserAccount::UserAccount4 - ENTER"))
            {
                userAccount["Name"] = _name;
                userAccount["Domain"] = _domain;
                userAccount["SID"] = _sid;
                userAccount["FullName"] = _fullname;
                userAccount["Caption"] = displayname;
            }
        }

        /// <summary>
        /// Adopts an existing object as it is, without the default template, so its properties must
        /// already hold values; the account counts as resolved.
        /// </summary>
        public UserAccount(ManagementBaseObject userAccount) 
        {
            isSanitized = true;
            this.userAccount = userAccount;
        }
        /// <summary>
        /// Returns the wrapped object itself, so changes made through it show up in this account.
        /// </summary>
        public ManagementBaseObject getWin32UserAccount()
        {
            return userAccount;
        }

        /// <summary>
        /// Makes a value fit inside a double-quoted WQL string: backslashes are doubled and quotes
        /// get a backslash, so CORP\a"b becomes CORP\\a\"b; null becomes empty.
        /// </summary>
        private static string escapeWql(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Runs the query against root\CIMV2 with a 40-second timeout and adopts only the first
        /// object returned. Returns false when nothing matches or the query throws; the exception
        /// is only logged.
        /// </summary>
        private bool getUserFromQuery(WqlObjectQuery query)
        {
            using (WaveTrace wt = new WaveTrace("TDMPROXY::UserAccount::getUserFromQuery() - ENTER"))
            {
                if (isSanitized) //If we are sanitized already, just assume its a match
                {
                    wt.info("TDMPROXY::UserAccount::getUserFromQuery - INFO - user info is already sane");
                    return true;
                }
                try
                {
                    ManagementPath managementPath = new ManagementPath();
                    managementPath.NamespacePath = "\\root\\CIMV2";
                    ManagementScope scope = new ManagementScope(managementPath);

                    EnumerationOptions enOptions = new EnumerationOptions();
                    enOptions.Timeout = TimeSpan.FromSeconds(40);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query, enOptions);
                    ManagementObjectCollection mos = searcher.Get();
                    foreach (ManagementObject w32userAccount in mos)
                    {
                        // Replacing the wrapped object drops values set on the template, such as a
                        // FullName or PasswordExpires set by the caller.
                        userAccount = w32userAccount;
                        isSanitized = true;  
                        return true;
                    }
                }
                catch (Exception e)
                {
                    wt.info("TDMPROXY::UserAccount::getUserFromQuery - ERROR - exception: " + e.Message);
                }
                return false;
            }
        }
        private bool fillInfoFromSid(string sidstr)
        {
            // An empty or missing SID cannot be queried, so no query is run.
            if (sidstr == null || sidstr == "")
            {
                return false;
            }
            using (new WaveTrace("TDMPROXY::UserAccount::fillInfoFromSid() - ENTER sid:" + sidstr))
            {
                WqlObjectQuery query = new WqlObjectQuery("SELECT * from Win32_UserAccount where SID = \"" + escapeWql(sidstr) + "\"");
                return getUserFromQuery(query);
            }
        }
        public bool fillInfo()
        {
            using (new WaveTrace("TDMPROXY::UserAccount::fillInfo() - ENTER"))
            {
                // An empty domain is filled with the machine name before querying and stays set on
                // the object even if the query fails.
                if (this.Domain == "")
                {
                    this.userAccount["Domain"] = System.Environment.MachineName;
                }

                if ((this.Name == "")) //get it from sid
                {
                    return fillInfoFromSid(this.Sid);
                }
                else
                {
                    // Both values are escaped to sit inside the double-quoted WQL literals.
                    WqlObjectQuery query = new WqlObjectQuery("SELECT * From Win32_UserAccount where Name = \"" + escapeWql(Name) + "\" and domain=\"" + escapeWql(Domain) + "\"");
                    return getUserFromQuery(query); 
                }
            }
        }
        /// <summary>
        /// Tries the cheapest checks first and falls back step by step: already resolved, SID
        /// already set, WMI lookup, then the WinNT directory. Returns OK, DomainNotFound or
        /// UserNotFound.
        /// </summary>
        public DriveReturnCode makeSidValid()
        {
            using (WaveTrace wt = new WaveTrace("TDMPROXY::UserAccount::makeSidValid() - ENTER"))
            {
                if (isSanitized)
                {
                    return DriveReturnCode.OK;
                }
                if (this.Sid != null && this.Sid != "")	//sid is already valid
                {
                    return DriveReturnCode.OK;
                }
                if (fillInfo()) //try existing user to get sid
                {
                    return DriveReturnCode.OK;
                }
                try
                {
                    // checkAndUpdateUser only ever returns true; a failed directory lookup shows
                    // up as an exception instead.
                    if (checkAndUpdateUser())
                    {
                        return DriveReturnCode.OK;
                    }
                }
                catch (COMException Ce)
                {
                    // Only this one COM error code maps to DomainNotFound; any other COMException
                    // ends as UserNotFound, and exception types not caught here reach the caller.
                    if (Ce.ErrorCode == -2147023665)
                    {
                        return DriveReturnCode.DomainNotFound;
                    }
                }
                catch (UriFormatException)
                {
                    // Mono's directory has no WinNT provider: the user is not found there either
                }

                wt.info("TDMPROXY::UserAccount::makeSidValid() -- user not found");
                return DriveReturnCode.UserNotFound;
            }
        }
        /// <summary>
        /// Looks for a case-insensitive match on name and domain among the drive's admins, then its
        /// users, before falling back to makeSidValid().
        /// </summary>
        public DriveReturnCode makeSidValid(TDrive drive)
        {
            using (WaveTrace wt = new WaveTrace("TDMPROXY::UserAccount::makeSidValid(drive) - ENTER"))
            {
                if (isSanitized)
                {
                    return DriveReturnCode.OK;
                }
                if (this.Sid != null && this.Sid != "")	//sid is already valid
                {
                    return DriveReturnCode.OK;
                }
                // PasswordExpires is saved because adopting a drive account's object replaces it;
                // the saved value is written back afterwards in every case.
                bool oldPasswordExpires = this.PasswordExpires;

                UserAccount[] WinAdmins ;
                drive.GetUsers(AcccountType.Admin, out WinAdmins);
                if (WinAdmins !=  null)
                {
                    foreach (UserAccount account in WinAdmins)
                    {
                        wt.info("TDMPROXY::UserAccount::makeSidValid(drive) compare " + account.Domain + "\\" + account.Name + " has sid: " + account.Sid);
                        // The loop does not stop on a match, so when several accounts match, the
                        // last one is kept, with users checked after admins.
                        if ((account.Name.ToLower() == this.Name.ToLower()) && (account.Domain.ToLower() == this.Domain.ToLower()))
                        {
                            wt.info("TDMPROXY::UserAccount::makeSidValid(drive) found sid " + account.Sid);
                            userAccount = account.userAccount;
                            isSanitized = true;
                        }
                    }
                }

                UserAccount[] WinUsers;
                drive.GetUsers(AcccountType.User, out WinUsers);
                if (WinUsers != null)
                {
                    foreach (UserAccount account in WinUsers)
                    {
                        wt.info("TDMPROXY::UserAccount::makeSidValid(drive) compare " + account.Domain + "\\" + account.Name + " has sid: " + account.Sid);
                        if ((account.Name.ToLower() == this.Name.ToLower()) && (account.Domain.ToLower() == this.Domain.ToLower()))
                        {
                            wt.info("TDMPROXY::UserAccount::makeSidValid(drive) found sid " + account.Sid);
                            userAccount = account.userAccount;
                            isSanitized = true;
                        }
                    }
                }

                // After a match this writes into the adopted object; without one it puts back the
                // same value.
                this.PasswordExpires = oldPasswordExpires;

                if (isSanitized)
                {
                    return DriveReturnCode.OK;
                }
                wt.info("TDMPROXY::UserAccount::makeSidValid(drive) cannot find sid from drive user window method");
                return this.makeSidValid();
            }
        }
        /// <summary>
        /// Copies domain, full name, name and SID from a directory entry. The domain comes from the
        /// parent entry's name; if reading the parent fails, the domain is left unchanged. The
        /// account is marked resolved even when no SID is present.
        /// </summary>
        private void setProperty(DirectoryEntry de)
        {
            DirectoryEntry parent = null;
            try
            {
                parent = de.Parent;
                userAccount["Domain"] = parent.Name;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (parent != null) parent.Dispose();
            }
            PropertyCollection props = de.Properties;
            object objectSid = props["objectSid"].Value;
            this.userAccount["FullName"] = (String)props["FullName"].Value;
            this.userAccount["Name"] = (String)props["Name"].Value;
            if (objectSid != null)
            {
                // objectSid holds the binary SID, which is converted to its S-1-... string form.
                SecurityIdentifier sid = new SecurityIdentifier((byte[])objectSid, 0);
                this.userAccount["SID"] = sid.ToString();
            }
            isSanitized = true;
        }

        private DirectoryEntry GetDirectoryEntry()
        {
            return new DirectoryEntry("WinNT://" + this.Domain + "/" + this.Name);
        }

        private bool checkAndUpdateUser()
        {
            using (new WaveTrace("TDMPROXY::UserAccount::checkAndUpdateUser - ENTER"))
            {

                // The entry is disposed only after setProperty has read everything it needs from
                // it.
                using (DirectoryEntry de = GetDirectoryEntry())
                {
                    setProperty(de);
                }

                return true;
            }
        }
        /// <summary>
        /// Does the same copy as the WinNT lookup but from any directory path; errors are logged
        /// and swallowed, so the caller cannot tell whether the update worked.
        /// </summary>
        public void updateFromDirectory(string adpath)
        {
            using (WaveTrace wt = new WaveTrace("TDMPROXY::UserAccount::updateFromDirectory - ENTER"))
            {
                try
                {
                    using (DirectoryEntry ade = new DirectoryEntry(adpath))
                    {
                        setProperty(ade);
                    }
                }
                catch (Exception e)
                {
                    wt.info("TDMPROXY::UserAccount::updateFromDirectory - ERROR - exception: " + e.Message);
                }
            }
        }
        /// <summary>
        /// Uses Caption when non-empty, else Domain\Name, or just Name when there is no domain:
        /// Caption "" with Domain CORP and Name alice gives CORP\alice.
        /// </summary>
        public override string ToString()
        {
            string ret = Caption;
            if (ret == null) ret = ""; 
            if (ret != "")
            {
                return ret;
            }
            if (Domain != null && Domain != "")
            {
                ret += Domain + "\\";
            }
            if (Name != null)
            {
                ret += Name;
            }

            return ret;
        }
        /// <summary>
        /// Two accounts that both have a SID are equal only when the SIDs match; otherwise their
        /// ToString texts are compared, case-sensitively.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is UserAccount))
                return false;
            UserAccount that = (UserAccount)obj;
            if (Sid != null && Sid != "" && that.Sid != null && that.Sid != "")
                return Sid == that.Sid; //uniquely identiefies an account
            else
                return ToString() == that.ToString();
        }
        /// <summary>
        /// Hashes the ToString text, the same text that the fallback path of Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}

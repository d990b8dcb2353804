using System;
using System.Resources;
using System.Windows.Forms;
using System.Net;
using TdmUtilC;
using System.Diagnostics;
using System.Collections.Generic;
using System.Management;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace TdmUtilC
{
	public class StaticTool
	{
        public static bool CheckAtaVersion()
        {
            return Util.IsAtaVersionSupported(false);
        }

        public static bool CheckWinLogonVersion()
        {
            return Util.IsWinLogonVersionSupported();
        }

		public static string GetMachineIP()
		{
            IPAddress[] addrs = Dns.GetHostEntry(
				"").AddressList;

            String localIp = "";
			if (addrs.Length > 0)
				localIp = addrs[0].ToString();
			return localIp;
		}

        // Whether the enhanced cryptographic provider can be opened by its name.
        public static bool hasEnhancedMSCSP()
        {
            try
            {
                using (new RSACryptoServiceProvider(new CspParameters(1, "Microsoft Enhanced Cryptographic Provider v1.0")))
                {
                    return true;
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        // Whether group policy has deployed a value for the policy, named by its number.
        public static bool IsGpoDeployed(PolicyType policyType)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Policies\\NordaRel\\Trusted Drive Manager"))
            {
                return key != null && key.GetValue(((int)policyType).ToString()) != null;
            }
        }

		public enum PolicyType
		{
            Security = 0,
            Sso = 1,
            Wps = 2,
			CacheLastUser = 3,
            UserPasswordAging = 4,
            PolicyChangePasswordAtNextPowerup = 5,
            SECURITY = Security,
            SSO = Sso,
            SYNCH = Wps,
            WINDOWS_PASSWORD_SYNC = Wps,
            CACHE_LAST_USER = CacheLastUser
		}
	}


    public class TdmEventLog
    {
        // Internals

        // The newly created event log is placed in the category “Application”
        // and uses the source named “Trusted Drive Manager” to identify entries
        // that was issued by that application
        // Event sources are somewhat special. They can be seen as
        // log category actually.Every message that is written to the Windows
        // event log is marked with an event source to identify the component
        // that wrote it
        private static string _logName = "Application";
        private static string _source = "Trusted Drive Manager";
        private static TdmEventLog _theLog = new TdmEventLog();

        private TdmEventLog()
        {
            if (!EventLog.SourceExists(_source))
            {
                EventLog.CreateEventSource(_source, _logName);
            }
        }

        public static TdmEventLog GetLog()
        {
            return _theLog;
        }

        public void WriteLog(string message, EventLogEntryType type)
        {
            EventLog.WriteEntry(_source, message, type);
        }
    }



	public class UserObjectSelect : IDisposable
	{
		public UserObjectSelect()
		{
			string fullnull = "";
			username = fullnull;
			domainname = fullnull;
			domainnameDns = fullnull;
			adpath = fullnull;
			sidstr = fullnull;
		}

		public string UserName
		{
			get { return username; }
		}

		public string DomainName
		{
			get { return domainname; }
		}

		public string DomainNameDns
		{
			get { return domainnameDns; }
		}

		public string ADPath
		{
			get { return adpath; }
		}

		public string Sid
		{
			get { return sidstr; }
		}

		// Lists the machine's accounts from WMI, as UserAccount looks them up, for the user to
		// pick one; with localOnly, only the accounts of this machine's domain.
		public bool ShowDialog(bool localOnly)
		{
			ManagementPath managementPath = new ManagementPath();
			managementPath.NamespacePath = "\\root\\CIMV2";
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ManagementScope(managementPath),
				new WqlObjectQuery("SELECT * FROM Win32_UserAccount"));
			List<ManagementBaseObject> accounts = new List<ManagementBaseObject>();
			using (Form form = new Form())
			{
				ListBox list = new ListBox();
				list.Dock = DockStyle.Fill;
				foreach (ManagementObject account in searcher.Get())
				{
					if (localOnly && String.Compare((string)account["Domain"], Environment.MachineName, true) != 0)
						continue;
					accounts.Add(account);
					list.Items.Add(account["Domain"] + "\\" + account["Name"]);
				}
				Button ok = new Button();
				ok.Text = "OK";
				ok.Dock = DockStyle.Bottom;
				ok.DialogResult = DialogResult.OK;
				list.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
				form.Text = "Select User";
				form.AcceptButton = ok;
				form.Controls.Add(list);
				form.Controls.Add(ok);
				if (form.ShowDialog() != DialogResult.OK || list.SelectedIndex < 0)
					return false;
				ManagementBaseObject selected = accounts[list.SelectedIndex];
				username = (string)selected["Name"];
				domainname = (string)selected["Domain"];
				sidstr = (string)selected["SID"];
				return true;
			}
		}

		private void DisposeInternal()
		{
		}
		protected virtual void Dispose ( bool disposing )
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		private string username;
		private string domainname;
		private string domainnameDns;
		private string adpath;
		private string sidstr;
	}

	// WaveTrace
	public class WaveTrace : IDisposable
	{
		public WaveTrace(string info)
		{
		}

		public void info(string info)
		{
			Trace.WriteLine(info);
		}

		private void DisposeInternal()
		{
		}
		protected virtual void Dispose ( bool disposing )
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
}

using System;
using System.Resources;
using System.Windows.Forms;
using System.Net;
using TdmUtilC;
using System.Diagnostics;

namespace TdmUtilC
{
	public class StaticTool
	{
        public static bool CheckAtaVersion()
        {
            return Util.cdt(false);
        }

        public static bool CheckWinLogonVersion()
        {
            return Util.cds();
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

		public enum PolicyType
		{
            Security = 0,
            Sso = 1,
            Wps = 2,
			CacheLastUser = 3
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

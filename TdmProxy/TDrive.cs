/*
 * Wraps disk drives that a full-disk-encryption service exposes as WMI objects, and lets callers
 * read their state and run operations on them. GetTrustedDrives enumerates the drive class once,
 * keeps one object per DeviceId, sorts them by serial and keeps the result in a static cache until
 * RefreshAll clears it. Each TDrive binds its ManagementObject lazily through refresh(), which
 * re-queries by DeviceId with retries. Members call refresh whenever that object is null.
 * State-changing operations check the accounts, fill the WMI method parameters and call through
 * InvokeMethod. On success most of them drop the binding, so the next access reads fresh state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Management;
using System.Collections;
using System.IO;
using TdmUtilC;
using Tdm.Utils;

namespace TdmProxy
{
	public class TDrive : IComparable {
		/// <summary>
		/// Sent as the CALL_CONTEXT entry in the context of every query and method call this class
		/// makes.
		/// </summary>
		const int LOCAL_CALLCONTEXT = 0;

		/// <summary>
		/// Process-wide cache of enumerated drives, guarded by locking the list itself.
		/// GetTrustedDrives fills it and RefreshAll empties it. The TDrive instances in it are
		/// shared, so a binding dropped by one caller's operation is dropped for every holder.
		/// </summary>
		private static List<TDrive> cachedDrive = new List<TDrive>();

		/// <summary>
		/// Number of query attempts in refresh. A one-second sleep follows each failed attempt
		/// except the last, so a drive that keeps failing costs about four seconds before the last
		/// exception is rethrown.
		/// </summary>
		private const int MAX_RETRIES = 5;
		private const string wmiNamespace = "\\root\\CIMV2\\security\\belnodex";

		/// <summary>
		/// DeviceId of the drive, set by both constructors and never changed. refresh uses it to
		/// find the drive's WMI object again.
		/// </summary>
		private string physicalDisk;
		private int timeoutsec;
		/// <summary>
		/// The bound WMI object. Null means either never bound or deliberately dropped after a
		/// change, and in both cases the next member access calls refresh. mOptions is set and
		/// cleared together with it.
		/// </summary>
		private ManagementObject mObject;
		private InvokeMethodOptions mOptions;
		TDrive[] sibling;


		/// <summary>
		/// When the cache is non-empty, returns a copy of it and ignores timeoutsec. Otherwise it
		/// enumerates, builds and sorts the drives, then stores them. Any exception, including one
		/// from the WMI query or from reading a serial during the sort, yields an empty array and
		/// leaves the cache as it was.
		/// </summary>
		public static TDrive[] GetTrustedDrives(int timeoutsec)
		{
		 try
		 {
			lock (cachedDrive)
			{
				// The check here and the fill below take the lock separately, so two threads can
				// both enumerate. Because the later fill does Clear before AddRange, the cache
				// ends up with one thread's set, not both.
				if (cachedDrive.Count > 0)
				{
					return cachedDrive.ToArray();
				}
			}

			ManagementObjectCollection mObjCollection = GetFdeManagementObjectCollection("SELECT * FROM Wave_FdeDiskDrive", timeoutsec);
            if (mObjCollection == null || mObjCollection.Count == 0)
            {
                // No match, or a null collection, returns an empty array without touching the
                // cache, so the next call queries again.
                return new TDrive[0];
            }

			// Keyed by DeviceId, so only the first object for each id is kept. For example, two
			// objects with the same id become one TDrive. Hashtable order is unspecified, which is
			// why the array is sorted afterwards.
			Hashtable collection = new Hashtable();
			foreach (ManagementObject mObj in mObjCollection) {
				if (!collection.ContainsKey(mObj["DeviceId"].ToString())) {
					collection.Add(mObj["DeviceId"].ToString(), mObj);
				}
			}

			TDrive[] drives = new TDrive[collection.Count];
			int i = 0;
			foreach (DictionaryEntry de in collection) {
				drives[i++] = new TDrive((ManagementObject)de.Value, timeoutsec);
			}
			// The sort goes through CompareTo, which reads Serial. These drives were built from a
			// ManagementObject, so each serial comes from the already bound object without a new
			// query.
			Array.Sort(drives);			

			lock (cachedDrive)
			{
				cachedDrive.Clear();
				cachedDrive.AddRange(drives);
				// Returns a copy so callers can't change the cached list, but the TDrive objects
				// inside are the same shared instances.
				return cachedDrive.ToArray();
			}
		 }
		 catch (Exception)
		 {
		 }

		 return new TDrive[0];
		}

		List<string> missingPartnerSerial = new List<string>();
		/// <summary>
		/// Cached result of Serial. The empty string means not yet read, or read as empty.
		/// </summary>
		string serial = "";


		/// <summary>
		/// Creates an unbound drive without any WMI call. The first member that needs data triggers
		/// refresh with this id and timeout.
		/// </summary>
		public TDrive(string deviceID, int timeoutsec) {
			this.physicalDisk = deviceID;
			this.timeoutsec = timeoutsec;
			mObject = null;
			mOptions = null;
		}

		/// <summary>
		/// Creates an already bound drive. DeviceId must be a string property of the given object,
		/// and the call options are created at once so methods can be invoked without a refresh.
		/// </summary>
		public TDrive(ManagementObject mObject, int timeoutsec) {
			physicalDisk = (string)mObject["DeviceId"];
			this.timeoutsec = timeoutsec;
			this.mObject = mObject;
			mOptions = CreateLocalContextOption();
		}

		/// <summary>
		/// Queries the custom namespace on the local machine with the given WQL text. The
		/// enumeration timeout comes from timeoutsec, and the local call context is attached. Both
		/// the cache fill and refresh go through here.
		/// </summary>
		private static ManagementObjectCollection GetFdeManagementObjectCollection(string sqlQuery, int timeoutsec)
		{
			ManagementPath path = new ManagementPath();
			path.NamespacePath = wmiNamespace;
			ManagementScope ms = new ManagementScope(path);
			WqlObjectQuery query = new WqlObjectQuery(sqlQuery);
			EnumerationOptions enumOptions = new EnumerationOptions();
			enumOptions.Timeout = TimeSpan.FromSeconds(timeoutsec);
			enumOptions.Context = CreateLocalContext();
			
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(ms, query, enumOptions);
			return searcher.Get();
		}

		public string PhysicalDisk {
			get { return physicalDisk; }
		}

		/// <summary>
		/// The serial is cached after the first non-empty read; an empty or null value is read
		/// again on each access. If refresh finds nothing, mObject stays null and the serial is
		/// empty.
		/// </summary>
		public string Serial {
			get {
				if (this.serial != null && this.serial != "") {
					return this.serial;
				}
				if (mObject == null) {
					refresh();
				}
				// A missing SerialNumber is turned into "" so CompareTo never compares against
				// null.
				serial = (mObject == null) ? "" : (string)mObject["SerialNumber"];
				if (serial == null) {
					serial = "";
				}
				return serial;
			}
		}

		public string[] DriveLayout 
		{
			get
			{
				string drive = "";
					// Never calls refresh. An unbound drive gives "" and so a one-element array
					// holding "". A bound value such as "C:,D:" gives ["C:", "D:"].
					if (mObject != null) {
							drive = mObject["DriveLayout"].ToString();
					}
					return drive.Split(new char[1] { ',' });
			}
		}

		public string[] missingPartners()
		{
			return missingPartnerSerial.ToArray();
		}

		/// <summary>
		/// Splits the DrivePartners property on commas, so "S1,S2" gives ["S1", "S2"] and "" gives
		/// an empty array. Any exception returns the empty array, including refresh giving up after
		/// its retries or the drive not being found.
		/// </summary>
		public string[] getPartnersSerial()
		{
			char[] delimiterChars = new char[] { ',' };
			string[] partners = new string[0];
			try {
				string drivePartners = "";
				if (mObject == null) {
					refresh();
				}
				drivePartners = mObject["DrivePartners"].ToString();
				if (drivePartners == "") {
					return partners;
				}
				else {
					partners = drivePartners.Split(delimiterChars);
				}
			}
			catch (Exception) {
				return partners;
			}
			return partners;
		}

		/// <summary>
		/// Unlike FirmwareRevision and the others that test for null, this getter and the bool and
		/// enum getters below read mObject directly. A drive that can't be found therefore reaches
		/// the caller as an exception, not as a default value.
		/// </summary>
		public string Model {
			get {
				if (mObject == null) {
					refresh();
				}
				return (string)mObject["Model"];
			}
		}

		public string FirmwareRevision {
			get {
				if (mObject == null) {
					refresh();
				}
				// Returns "" when refresh found no drive, so this property never throws for a
				// missing drive. The same holds for SecurityFirmwareRevision.
				return (mObject == null) ? "" : (string)mObject["FirmwareRevision"];
			}
		}

		public string SecurityFirmwareRevision {
			get {
				if (mObject == null) {
					refresh();
				}
				return (mObject == null) ? "" : (string)mObject["SecurityFirmwareRevision"];
			}
		}

		public bool Initialized {
			get {
				if (mObject == null) {
					refresh();
				}
				return (bool)mObject["Initialized"];
			}
		}

		public bool SecurityEnabled {
			get {
				if (mObject == null) {
					refresh();
				}
				return (bool)mObject["SecurityEnabled"];
			}
		}

		public bool Locked {
			get {
				if (mObject == null) {
					refresh();
				}
				return (bool)mObject["Locked"];
			}
		}

		public bool RemotelyManaged {
			get {
				if (mObject == null) {
					refresh();
				}
				return (bool)mObject["RemotelyManaged"];
			}
		}

		/// <summary>
		/// Asks the drive for its recovery accounts through GetUsers. GetUsers always assigns at
		/// least an empty array, so any failure code from it simply reads as false here.
		/// </summary>
		public bool HasRecoveryUser {
			get {
				if (mObject == null) {
					refresh();
				}
				UserAccount[] users;
				this.GetUsers(AcccountType.RcvrUser, out users);
				return users != null && users.Length > 0;
			}
		}

		/// <summary>
		/// Reports only whether a WMI object is bound right now, without triggering refresh. It
		/// reads false after any operation that dropped the binding, until some member binds again.
		/// </summary>
		public bool WMIConnected {
			get {
				return mObject != null;
			}
		}

		public PwdEncScheme SupportedPasswordEncoding {
			get {
				if (mObject == null) {
					refresh();
				}
				// The WMI property is unboxed as uint before the enum cast, so it must arrive as a
				// 32-bit unsigned value. The same holds for SelectedPasswordEncoding and
				// DriveType.
				return (PwdEncScheme)(uint)mObject["SupportedPasswordEncoding"];
			}
		}

		public PwdEncScheme SelectedPasswordEncoding {
			get {
				if (mObject == null) {
					refresh();
				}
				return (PwdEncScheme)(uint)mObject["SelectedPasswordEncoding"];
			}
		}

		public DriveInstType DriveType {
			get {
				if (mObject == null) {
					refresh();
				}
				return (DriveInstType)(uint)mObject["DriveType"];
			}
		}

		public bool AtaIsSet {
			get {
				if (mObject == null) {
					refresh();
				}
				return (bool)mObject["AtaSecurityIsSet"];
			}
		}

		public bool CachesLastUser {
			get {
				if (mObject == null) {
					refresh();
				}
				return (mObject == null)? false : (bool)mObject["CachesLastUser"];
			}
			// Does nothing when the drive can't be found. The return code of SetCachesLastUser
			// isn't checked, and the binding is dropped in every case so the next get reads the
			// value from WMI again.
			set {
				if (mObject == null) {
					refresh();
				}

				if (mObject == null)
					return;

				using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::CachesLastUser - ENTER"))
				{
					ManagementBaseObject ins = mObject.GetMethodParameters("SetCachesLastUser");
					ins["cachesLastUser"] = value;
					InvokeMethod("SetCachesLastUser", ins);
					this.mObject = null;
					this.mOptions = null;
				}
			}
		}

		public bool SSOPolicy
		{
			get
			{
				if (mObject == null)
				{
					refresh();
				}
				return (mObject == null) ? false : (bool)mObject["SSOPolicy"];
			}
		}

		/// <summary>
		/// The local machine is rebooted through the local scope; any other machine through its
		/// own, connecting with username and password.
		/// </summary>
		public static void RebootSystem(string machineName, string username, string password){
			ManagementScope scope = null;           
			ConnectionOptions options = null;
			ObjectQuery query = null;
			ManagementObjectSearcher searcher = null;
			try{                                													
			    options = new ConnectionOptions();
				// Impersonate together with EnablePrivileges lets the shutdown privilege that
				// Reboot needs be enabled on the call.
				options.Impersonation = ImpersonationLevel.Impersonate;
				options.EnablePrivileges = true;
				//get machine name and check local
			    string localName = System.Environment.MachineName;
			    if(machineName.ToUpper() == localName.ToUpper()){
				  scope = new ManagementScope("\\ROOT\\CIMV2" , options);
			    }
			    else {
				  options.Username = username;
				  options.Password = password;
				  scope = new ManagementScope("\\\\" + machineName + "\\ROOT\\CIMV2" , options);
			    }
			    scope.Connect();
				query = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
				searcher = new ManagementObjectSearcher(scope, query);
				foreach(ManagementObject os in searcher.Get()) {
					os.InvokeMethod("Reboot", null, null);
				}
						
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Returns the layout of the current binding. Nothing is re-queried, so after a dropped
		/// binding the result is [""].
		/// </summary>
		public string[] UpdatePartitionLayout()
		{
			return this.DriveLayout;
		}

		/// <summary>
		/// Binds if needed, checks the admin account, then calls the WMI Initialize. Partner
		/// serials are joined with commas, so {"A1", "B2"} becomes "A1,B2" and an empty list
		/// becomes "". A ReturnValue of success drops the binding so later reads show the
		/// initialized state.
		/// </summary>
		public uint Initialize(UserAccount admin, string password, string[] serialPartnerList, bool s3Support) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::Initialize - ENTER"))
			{
				if (admin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}

				// Here the admin account is checked with the overload that takes no drive, unlike
				// most operations below, which pass this drive.
				DriveReturnCode hret = admin.makeSidValid();
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				string partners = "";
				for (int i = 0; i < serialPartnerList.Length; i++)
				{
					if(i > 0)
						partners += ",";
					partners += serialPartnerList[i];
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("Initialize");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				// With s3Support the drive's own supported encoding is passed, otherwise 0. The
				// value is sent as uint either way.
				inParams["EncodingScheme"] = s3Support ? (uint)mObject["SupportedPasswordEncoding"] : 0;
				inParams["partners"] = partners;
				ManagementBaseObject outParams = InvokeMethod("Initialize", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					this.mObject = null;
					this.mOptions = null;
				}
				return uretcode;
			}
		}

		/// <summary>
		/// outputRecoveryBlob is an empty array unless the call succeeds. On success each embedded
		/// recoveryBlob object becomes one Wave_FDEInfo holding the same fields. Unlike Initialize,
		/// this method keeps the current binding afterwards.
		/// </summary>
		public uint InitializeSuper(UserAccount admin, string password, uint checkBits, out Wave_FDEInfo[] outputRecoveryBlob) {

			if (mObject == null) {
				refresh();
			}
			outputRecoveryBlob = new Wave_FDEInfo[0];
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::InitializeSuper - ENTER"))
			{
				if (admin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}

				DriveReturnCode hret = admin.makeSidValid();
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("InitializeSuper");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				inParams["checkBits"] = checkBits;
				ManagementBaseObject outParams = InvokeMethod("InitializeSuper", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					ManagementBaseObject[] tmpRecoveryBlob = (ManagementBaseObject[])outParams["recoveryBlob"];
					outputRecoveryBlob = new Wave_FDEInfo[tmpRecoveryBlob.Length];
					int i = 0;
					foreach (ManagementBaseObject mbo in tmpRecoveryBlob) {
						outputRecoveryBlob[i] = new Wave_FDEInfo();
						outputRecoveryBlob[i].Model           = mbo["Model"].ToString();
						outputRecoveryBlob[i].Serial          = mbo["Serial"].ToString();
						outputRecoveryBlob[i].StringData1     = mbo["StringData1"].ToString();
						outputRecoveryBlob[i].StringData2     = mbo["StringData2"].ToString();
						outputRecoveryBlob[i].Status          = (uint)mbo["Status"];
						outputRecoveryBlob[i].BinaryData      = (byte[]) mbo["BinaryData"];
						i++;
					}
				}

				return uretcode;
			}
		}

		public uint RequestSuperChallenge(out string challenge) {
			if (mObject == null) {
				refresh();
			}
			// challenge stays "" unless ReturnValue is success.
			challenge = "";
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::RequestSuperChallenge - ENTER"))
			{
				ManagementBaseObject inParams = mObject.GetMethodParameters("RequestSuperChallenge");
				ManagementBaseObject outParams = InvokeMethod("RequestSuperChallenge", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					challenge = (string)outParams["challenge"];
				}
				return uretcode;
			}
		}

		/// <summary>
		/// The response is only sent. The ref parameter is never written back.
		/// </summary>
		public uint ValidateSuperResponse(ref string response) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::ValidateSuperResponse - ENTER"))
			{
				ManagementBaseObject inParams = mObject.GetMethodParameters("ValidateSuperResponse");
				inParams["response"] = response;
				ManagementBaseObject outParams = InvokeMethod("ValidateSuperResponse", inParams);
				return (uint)outParams["ReturnValue"];
			}
		}

		/// <summary>
		/// On success this uses clearUpdate, which also clears sibling along with the binding.
		/// </summary>
		public uint Uninitialize(UserAccount admin, string password) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::Uninitialize - ENTER"))
			{
				if (admin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}

				ManagementBaseObject inParams = mObject.GetMethodParameters("Uninitialize");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				ManagementBaseObject outParams = InvokeMethod("Uninitialize", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					clearUpdate();
				}
				return uretcode;
			}
		}

		public uint EnableSecurity(UserAccount admin, string password) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::EnableSecurity - ENTER"))
			{
				if (admin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("EnableSecurity");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				ManagementBaseObject outParams = InvokeMethod("EnableSecurity", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					this.mObject = null;
					this.mOptions = null;
				}
				return uretcode;
			}
		}

		/// <summary>
		/// The policy type goes out as its Int32 value. On success the binding is dropped so
		/// SSOPolicy and similar reads are fresh.
		/// </summary>
		public uint SetPolicy(UserAccount admin, string password, StaticTool.PolicyType policyType, bool policy)
		{
			if (mObject == null)
			{
				refresh();
			}
			if (mObject == null)
			{
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::EnableSecurity - ENTER"))
			{
				if (admin == null)
				{
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS)
				{
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("SetPolicy");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				inParams["policyType"] = Convert.ToInt32(policyType);
				inParams["policy"] = policy;
				ManagementBaseObject outParams = InvokeMethod("SetPolicy", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS)
				{
					this.mObject = null;
					this.mOptions = null;
				}
				return uretcode;
			}
		}

		/// <summary>
		/// Reads the PrebootVersion string attribute through the generic GetStringAttribute method.
		/// admin and password aren't sent. mbrVersion keeps the caller's value unless the call
		/// succeeds.
		/// </summary>
		public uint GetMBRVersion(UserAccount admin, string password, ref string mbrVersion)
		{
			if (mObject == null)
			{
				refresh();
			}
			if (mObject == null)
			{
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::GetMBRVersion - ENTER"))
			{
				ManagementBaseObject inParams = mObject.GetMethodParameters("GetStringAttribute");
				inParams["attributeName"] = "PrebootVersion";
				ManagementBaseObject outParams = InvokeMethod("GetStringAttribute", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS)
				{
					mbrVersion = (string)outParams["attribute"];
				}
				return uretcode;
			}
		}

		/// <summary>
		/// The same GetStringAttribute call, but authenticated with the admin account and password
		/// and asking for RecoveryName. rcvrName changes only on success. GetRecoveryPassword below
		/// follows this same pattern for RecoveryPassword.
		/// </summary>
		public uint GetRecoveryName(UserAccount admin, string password, ref string rcvrName)
		{
			if (mObject == null)
			{
				refresh();
			}
			if (mObject == null)
			{
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::GetRecoveryName - ENTER"))
			{
				if (admin == null)
				{
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS)
				{
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("GetStringAttribute");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				inParams["attributeName"] = "RecoveryName";
				ManagementBaseObject outParams = InvokeMethod("GetStringAttribute", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS)
				{
					rcvrName = (string)outParams["attribute"];
				}
				return uretcode;
			}
		}

		public uint GetRecoveryPassword(UserAccount admin, string password, ref string rcvrPwd)
		{
			if (mObject == null)
			{
				refresh();
			}
			if (mObject == null)
			{
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::GetRecoveryPassword - ENTER"))
			{
				if (admin == null)
				{
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS)
				{
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("GetStringAttribute");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				inParams["attributeName"] = "RecoveryPassword";
				ManagementBaseObject outParams = InvokeMethod("GetStringAttribute", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS)
				{
					rcvrPwd = (string)outParams["attribute"];
				}
				return uretcode;
			}
		}

		/// <summary>
		/// Returns false when the drive can't be found. Otherwise the WMI ReturnValue is unboxed
		/// directly as a bool, not as a uint code.
		/// </summary>
		public bool GetPolicy(StaticTool.PolicyType policyType)
		{
			if (mObject == null)
			{
				refresh();
			}
			if (mObject == null)
			{
				return false;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::GetPolicy - ENTER"))
			{
				ManagementBaseObject inParams = mObject.GetMethodParameters("SetPolicy");
				inParams["policyType"] = Convert.ToInt32(policyType);
				ManagementBaseObject outParams = InvokeMethod("GetPolicy", inParams);
				return (bool)outParams["ReturnValue"];
			}
		}

		public uint DisableSecurity(UserAccount admin, string password) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::DisableSecurity - ENTER"))
			{
				if (admin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("DisableSecurity");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				ManagementBaseObject outParams = InvokeMethod("DisableSecurity", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					this.mObject = null;
					this.mOptions = null;
				}
				return uretcode;
			}
		}

		/// <summary>
		/// Unlike the other changing operations, Erase leaves the binding in place after success.
		/// </summary>
		public uint Erase(UserAccount admin, string password) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::Erase - ENTER"))
			{
				if (admin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("Erase");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				ManagementBaseObject outParams = InvokeMethod("Erase", inParams);
				return (uint)outParams["ReturnValue"];
			}
		}

		/// <summary>
		/// Recovery accounts skip the SID check on newUser, while other account types must pass it.
		/// PasswordExpires is saved before the checks and put back after them, so whatever
		/// makeSidValid leaves there is replaced by the caller's original value. A successful add
		/// drops the binding.
		/// </summary>
		public uint AddUser(UserAccount admin, string adminPassword, UserAccount newUser, string newPassword, AcccountType newAccountType) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::AddUser - ENTER"))
			{
				if (admin == null || newUser == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}

				bool expPwd = newUser.PasswordExpires;
				if (!newAccountType.Equals(AcccountType.RcvrUser)) {
					DriveReturnCode hret = newUser.makeSidValid();
					if (hret != DriveReturnCode.SUCCESS) {
						return (uint)hret;
					}
				}
				DriveReturnCode hret2 = admin.makeSidValid(this);
				if (hret2 != DriveReturnCode.SUCCESS) {
					return (uint)hret2;
				}
				newUser.PasswordExpires = expPwd;
				ManagementBaseObject inParams = mObject.GetMethodParameters("AddUser");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["adminPassword"] = adminPassword;
				inParams["newAccountType"] = (uint)newAccountType;
				inParams["newUser"] = newUser.getWin32UserAccount();
				inParams["newPassword"] = newPassword;
				ManagementBaseObject outParams = InvokeMethod("AddUser", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					this.mObject = null;
					this.mOptions = null;
				}
				return uretcode;
			}
		}

		public uint DeleteUser(UserAccount admin, string password, AcccountType accountType, UserAccount user) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::DeleteUser - ENTER"))
			{
				if (admin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("DeleteUser");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["adminPassword"] = password;
				inParams["accountType"] = (uint)accountType;
				inParams["user"] = user.getWin32UserAccount();
				ManagementBaseObject outParams = InvokeMethod("DeleteUser", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					this.mObject = null;
					this.mOptions = null;
				}
				return uretcode;
			}
		}

		/// <summary>
		/// Both accounts are checked against this drive before the call. Success leaves the binding
		/// in place, as in ChangeAdminAccount, ValidateUser and Unlock.
		/// </summary>
		public uint ChangePassword(UserAccount admin, string adminPassword, UserAccount user, string newPassword, bool checkUser) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::ChangePassword - ENTER"))
			{
				if (admin == null || user == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				hret = user.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("ChangeUserPassword");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["adminPassword"] = adminPassword;
				inParams["user"] = user.getWin32UserAccount();
				inParams["newPassword"] = newPassword;
				ManagementBaseObject outParams = InvokeMethod("ChangeUserPassword", inParams);
				return (uint)outParams["ReturnValue"];
			}
		}

		public uint ChangeAdminAccount(UserAccount admin, string adminPassword, UserAccount newAdmin, string newPassword, bool syncWindowsPass) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::ChangeAdminAccount - ENTER"))
			{
				if (admin == null || newAdmin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = admin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				hret = newAdmin.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("ChangeAdminAccount");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["adminPassword"] = adminPassword;
				inParams["newAdmin"] = newAdmin.getWin32UserAccount();
				inParams["newPassword"] = newPassword;
				ManagementBaseObject outParams = InvokeMethod("ChangeAdminAccount", inParams);
				return (uint)outParams["ReturnValue"];
			}
		}

		public uint ValidateUser(UserAccount user, string password, AcccountType accountType) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::ValidateUser - ENTER"))
			{
				if (user == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = user.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
                ManagementBaseObject inParams = mObject.GetMethodParameters("ValidateUser");
                inParams["user"] = user.getWin32UserAccount();
                inParams["password"] = password;
                inParams["accountType"] = (uint)accountType;
                ManagementBaseObject outParams = InvokeMethod("ValidateUser", inParams);
				return (uint)outParams["ReturnValue"];
			}
		}

		public uint Unlock(UserAccount user, string password) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::Unlock - ENTER"))
			{
				if (user == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
                DriveReturnCode hret = user.makeSidValid(this);
                if (hret != DriveReturnCode.SUCCESS)
                {
                    return (uint)hret;
                }
                ManagementBaseObject inParams = mObject.GetMethodParameters("Unlock");
				inParams["user"] = user.getWin32UserAccount();
				inParams["password"] = password;
				ManagementBaseObject outParams = InvokeMethod("Unlock", inParams);
				return (uint)outParams["ReturnValue"];
			}
		}

		/// <summary>
		/// Unlink sends the user account in the admin parameter, along with the serial of the drive
		/// to unlink. On success clearUpdate drops the binding and sibling.
		/// </summary>
		public uint Unlink(UserAccount user, string password, string targetDriveSerial)
		{
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::Unlock - ENTER"))
			{
				if (user == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				DriveReturnCode hret = user.makeSidValid(this);
				if (hret != DriveReturnCode.SUCCESS) {
					return (uint)hret;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("Unlink");
				inParams["admin"] = user.getWin32UserAccount();          
				inParams["password"] = password;
				inParams["targetserial"] = targetDriveSerial;
				ManagementBaseObject outParams = InvokeMethod("Unlink", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					clearUpdate();
				}
				return uretcode;
			}
		}

		/// <summary>
		/// users is always assigned: an empty array on a missing drive or a failure code, otherwise
		/// one UserAccount per embedded WMI object, in the order WMI returns them.
		/// </summary>
		public uint GetUsers(AcccountType accountType, out UserAccount[] users) {
			if (mObject == null) {
				refresh();
			}
			users = new UserAccount[0];
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::GetUsers - ENTER"))
			{
				ManagementBaseObject inParams = mObject.GetMethodParameters("GetUsers");
				inParams["accountType"] = (uint)accountType;
				ManagementBaseObject outParams = InvokeMethod("GetUsers", inParams);
				uint uretcode = (uint)outParams["ReturnValue"];
				if (uretcode == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					ManagementBaseObject[] userList = (ManagementBaseObject[])outParams["users"];
					users = new UserAccount[userList.Length];
					int i = 0;
					foreach (ManagementBaseObject user in userList) {
						users[i++] = new UserAccount(user);
					}
				}
				return uretcode;
			}
		}

		/// <summary>
		/// Returns false when no drive is found, otherwise the method's bool ReturnValue. Any
		/// exception, including refresh giving up, returns true.
		/// </summary>
		public bool S3Notify() {
			try {
				if (mObject == null) {
					refresh();
				}

				if (mObject == null)
					return false;

				using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::GetUsers - ENTER"))
				{
					ManagementBaseObject inParams = mObject.GetMethodParameters("S3Notify");
					ManagementBaseObject outParams = InvokeMethod("S3Notify", inParams);
					return (bool)outParams["ReturnValue"];
				}
			}
			catch (Exception) {
				return true;
			}
		}

		/// <summary>
		/// Only empties the static list. TDrive objects already handed out keep their bindings, and
		/// the next GetTrustedDrives builds new instances.
		/// </summary>
		public static void RefreshAll() {
			lock (cachedDrive) {
				cachedDrive.Clear();
			}
		}

		public void clearUpdate() {
			sibling = null;
			mObject = null;
			mOptions = null;
		}

		/// <summary>
		/// Escapes backslashes and double quotes so the DeviceId fits inside a WQL string literal.
		/// For example, \\.\PHYSICALDRIVE0 becomes \\\\.\\PHYSICALDRIVE0. The first matching object
		/// is bound. An exception triggers a retry after one second, and the last exception is
		/// rethrown.
		/// </summary>
		public void refresh() {
			for (int i = 0; i < MAX_RETRIES; i++) {
				try {
					sibling = null;
					String resolvedId = physicalDisk.Replace("\\", "\\\\").Replace("\"", "\\\"");
					String queryString = "SELECT * FROM Wave_FDEDiskDrive where DeviceId=\"" + resolvedId + "\"";
					ManagementObjectCollection mObjCollection = GetFdeManagementObjectCollection(queryString, timeoutsec);
					if (mObjCollection == null || mObjCollection.Count == 0) {
						// No match ends the loop without touching mObject. Callers only refresh
						// when it is null, so it stays null and they report DriveNotFound.
						break;
					}
					int size = mObjCollection.Count;
					foreach (ManagementObject mObj in mObjCollection) {
						mObject = mObj;
						mOptions = CreateLocalContextOption();
						break;
					}
				}
				catch (Exception e) {
					if (i < MAX_RETRIES - 1) {
						Thread.Sleep(1000);
					}
					else {
						throw (e);
					}
					continue;
				}
				// Reached after a successful query, so no further attempts are made.
				break;
			}
		}

		public PrebootState PrebootPending(ref uint error_code) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				error_code = (uint)DriveReturnCode.DriveNotFound;
                return PrebootState.UNKNOWN_STATE;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::PrebootPending - ENTER"))
			{
				ManagementBaseObject inParams = mObject.GetMethodParameters("GetIntAttribute");
				inParams["attributeName"] = "PrebootPending";
				ManagementBaseObject outParams = InvokeMethod("GetIntAttribute", inParams);
				error_code = (uint)outParams["ReturnValue"];
				PrebootState state = PrebootState.UNKNOWN_STATE;
				if (error_code == DRIVE_MANAGER_RETURN_CODE.SUCCESS) {
					// An attribute value of 1 means UPDATE_PENDING and any other value means
					// NO_UPDATE. A failure code gives UNKNOWN_STATE, with the code returned in
					// error_code.
					state = (uint)outParams["attribute"] == 1 ? PrebootState.UPDATE_PENDING : PrebootState.NO_UPDATE;
				}
				return state;
			}
		}

		/// <summary>
		/// Only checks that admin is non-null, with no SID check. The file path is passed through
		/// unchanged.
		/// </summary>
		public uint UpdateMBR(UserAccount admin, string password, string mbrUncFilePath) {
			if (mObject == null) {
				refresh();
			}
			if (mObject == null) {
				return (uint)DriveReturnCode.DriveNotFound;
			}
			using (new TdmUtilC.WaveTrace("TDMPROXY::TDrive::UpdateMBR - ENTER"))
			{
				if (admin == null) {
					return (uint)DriveReturnCode.UserNotFound;
				}
				ManagementBaseObject inParams = mObject.GetMethodParameters("UpdateMBR");
				inParams["admin"] = admin.getWin32UserAccount();
				inParams["password"] = password;
				inParams["mbrUncFilePath"] = mbrUncFilePath;
				ManagementBaseObject outParams = InvokeMethod("UpdateMBR", inParams);
				return (uint)outParams["ReturnValue"];
			}
		}


		/// <summary>
		/// Enabling writes a PrebootUpdateReminder value under the machine-wide Run key. The value
		/// points to TdmPbUpdate.exe in the folder of the DLL registered for the given class id. If
		/// that registration is missing it returns without writing anything. Disabling deletes the
		/// value, and every exception is swallowed.
		/// </summary>
		public static void SetPrebootUpdateReminder(bool enable)
		{
			try
			{
				// Set pre-boot update reminder.
				RegKey key = RegKey.OpenRegKey(RegKey.RootType.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
				if (key != null)
				{
					if (enable)
					{
						RegKey serverKey = RegKey.OpenRegKey(RegKey.RootType.ClassesRoot, "CLSID\\{5E656A7A-6072-4b09-9417-A278BD2C1432}\\InProcServer32", false);
						if (serverKey == null)
							return;
						string uiDll = Path.GetDirectoryName(serverKey.GetValue((string)null).ToString());
						uiDll += Path.DirectorySeparatorChar + "TdmPbUpdate.exe";
						key.SetValue("PrebootUpdateReminder", uiDll);
					}
					else
					{
						key.DeleteValue("PrebootUpdateReminder");
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds the serial, then the layout entries in brackets separated by commas, then a
		/// trailing space. For example, serial "XYZ" with layout "C:,D:" gives "XYZ [C:,D:] ".
		/// Serial is read first and may bind the drive, so DriveLayout then sees the bound object.
		/// </summary>
		public override string ToString() {
			StringBuilder builder = new StringBuilder(this.Serial);
			builder.Append(" [");
			bool first = false;
			foreach (string layout in DriveLayout) {
				if (first) {
					builder.Append(",");
				}
				first = true;
				builder.Append(layout);
			}
			builder.Append("] ");
			return builder.ToString();
		}

		/// <summary>
		/// Runs a WMI method on the bound object with the local call context. Every caller binds
		/// and null-checks mObject first.
		/// </summary>
		private ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParams) {
			return mObject.InvokeMethod(methodName, inParams, this.mOptions);
		}

		private InvokeMethodOptions CreateLocalContextOption() {
			InvokeMethodOptions options = new InvokeMethodOptions();
			options.Context = CreateLocalContext();
			return options;
		}

		/// <summary>
		/// A new collection is built on each call, so options objects never share one context.
		/// </summary>
		private static ManagementNamedValueCollection CreateLocalContext() {
			ManagementNamedValueCollection context = new ManagementNamedValueCollection();
			context.Add("CALL_CONTEXT", LOCAL_CALLCONTEXT);
			return context;
		}

		private static DriveReturnCode RetCode(Int32 hret) {
			return (DriveReturnCode)hret;
		}

		// IComparable
		public int CompareTo(object obj) {
			if (!(obj is TDrive)) {
				return -1;
			}
			TDrive b = (TDrive)obj;
			return Serial.CompareTo(b.Serial);
		}
	}
}

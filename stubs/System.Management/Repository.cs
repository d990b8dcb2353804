// The WMI stand-in's repository: the state file, the WQL the parts send, the classes of
// \root\CIMV2, and the registry cache that the drives' service keeps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Win32;

namespace System.Management {
	internal static class Repository {
		/// <summary>
		/// Names the state file; unset, the state is wmi-state.xml beside this assembly. A missing
		/// state file starts as a copy of wmi-state.sample.xml beside this assembly.
		/// </summary>
		internal const string StateVariable = "WMI_STATE_FILE";
		internal const string Cimv2 = "root\\cimv2";
		internal const string Belnodex = "root\\cimv2\\security\\belnodex";
		private const string CacheKey = "SOFTWARE\\NordaRel\\Trusted Drive Manager\\Cache\\PhysicalDrive\\";

		private static readonly object sync = new object();
		private static readonly Regex select = new Regex(@"^\s*select\s+\*\s+from\s+(\w+)\s*(?:\s+where\s+(.*?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex condition = new Regex(@"\G\s*(\w+)\s*=\s*(?:""((?:[^""\\]|\\.)*)""|'((?:[^'\\]|\\.)*)'|(\w+))\s*(?:and\b|$)", RegexOptions.IgnoreCase);

		private static string Folder {
			get { return Path.GetDirectoryName(typeof(Repository).Assembly.Location); }
		}

		internal static string StatePath {
			get {
				string path = Environment.GetEnvironmentVariable(StateVariable);
				return string.IsNullOrEmpty(path) ? Path.Combine(Folder, "wmi-state.xml") : path;
			}
		}

		internal static string Namespace(string path) {
			return path == null ? Cimv2 : path.Replace('/', '\\').TrimStart('\\').ToLowerInvariant();
		}

		internal static void CheckNamespace(string path) {
			string ns = Namespace(path);
			if (ns != Cimv2 && ns != Belnodex) {
				throw new ArgumentException("Invalid namespace: " + path);
			}
		}

		private static XElement Load() {
			string path = StatePath;
			if (!File.Exists(path)) {
				File.Copy(Path.Combine(Folder, "wmi-state.sample.xml"), path);
			}
			XElement state = XElement.Load(path);
			WriteCache(state);
			return state;
		}

		private static void Save(XElement state) {
			state.Save(StatePath);
			WriteCache(state);
		}

		internal static List<ManagementObject> Query(string namespacePath, string wql) {
			Match match = select.Match(wql);
			if (!match.Success) {
				throw new ArgumentException("Invalid query: " + wql);
			}
			List<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
			string where = match.Groups[2].Value;
			for (int at = 0; at < where.Length; ) {
				Match term = condition.Match(where, at);
				if (!term.Success || term.Length == 0) {
					throw new ArgumentException("Invalid query: " + wql);
				}
				string value = term.Groups[2].Success ? term.Groups[2].Value : term.Groups[3].Success ? term.Groups[3].Value : term.Groups[4].Value;
				conditions.Add(new KeyValuePair<string, string>(term.Groups[1].Value, Regex.Replace(value, @"\\(.)", "$1")));
				at = term.Index + term.Length;
			}
			lock (sync) {
				return Instances(Load(), Namespace(namespacePath), match.Groups[1].Value).FindAll(delegate(ManagementObject instance) {
					return conditions.TrueForAll(delegate(KeyValuePair<string, string> c) {
						return string.Equals(Convert.ToString(instance[c.Key], CultureInfo.InvariantCulture), c.Value, StringComparison.OrdinalIgnoreCase);
					});
				});
			}
		}

		internal static ManagementBaseObject Invoke(ManagementBaseObject target, string method, ManagementBaseObject inParameters) {
			lock (sync) {
				XElement state = Load();
				ManagementBaseObject result;
				string className = (target.ClassName ?? "").ToLowerInvariant();
				if (className == "wave_fdediskdrive") {
					XElement drive = state.Elements("Drive").FirstOrDefault(d => (string)d.Attribute("DeviceId") == (string)target["DeviceId"]);
					if (drive == null) {
						throw new ArgumentException("Not found: " + target["DeviceId"]);
					}
					result = DriveService.Invoke(state, drive, method, inParameters ?? new ManagementBaseObject());
				} else if (className == "win32_operatingsystem" && method == "Reboot") {
					// Recorded, not done; the drives see a power cycle, which clears their failed tries.
					state.SetAttributeValue("Reboots", ((int?)state.Attribute("Reboots") ?? 0) + 1);
					foreach (XElement drive in state.Elements("Drive")) {
						drive.SetAttributeValue("FailedAttempts", null);
					}
					result = new ManagementBaseObject();
					result["ReturnValue"] = 0u;
				} else {
					throw new ArgumentException("Invalid method: " + target.ClassName + "." + method);
				}
				Save(state);
				return result;
			}
		}

		internal static ManagementObject Instance(string namespacePath, string className, params object[] properties) {
			ManagementObject instance = new ManagementObject();
			instance.NamespacePath = namespacePath;
			instance.ClassName = className;
			for (int i = 0; i < properties.Length; i += 2) {
				instance[(string)properties[i]] = properties[i + 1];
			}
			return instance;
		}

		internal static string Text(XElement element, string name) {
			return (string)element.Attribute(name) ?? "";
		}

		/// <summary>
		/// A user or account without a Domain in the state file belongs to this machine.
		/// </summary>
		internal static string Domain(XElement element) {
			return (string)element.Attribute("Domain") ?? Environment.MachineName;
		}

		internal static ManagementObject Account(XElement account, bool passwordExpires) {
			return Instance(Cimv2, "Win32_UserAccount",
				"Name", Text(account, "Name"), "Domain", Domain(account), "SID", Text(account, "SID"),
				"FullName", Text(account, "FullName"), "Caption", Domain(account) + "\\" + Text(account, "Name"),
				"PasswordExpires", passwordExpires);
		}

		private static List<ManagementObject> Instances(XElement state, string ns, string className) {
			List<ManagementObject> instances = new List<ManagementObject>();
			string name = ns + ":" + className.ToLowerInvariant();
			if (name == Belnodex + ":wave_fdediskdrive") {
				foreach (XElement drive in state.Elements("Drive")) {
					instances.Add(DriveService.Instance(drive));
				}
			} else if (name == Cimv2 + ":win32_diskdrive") {
				foreach (XElement drive in state.Elements("Drive")) {
					instances.Add(Instance(Cimv2, "Win32_DiskDrive", "Name", Text(drive, "DeviceId"), "DeviceID", Text(drive, "DeviceId"), "Model", Text(drive, "Model")));
				}
			} else if (name == Cimv2 + ":win32_useraccount") {
				// The machine's accounts, with the SIDs that map Unix users (S-1-22-1-uid), then
				// those the state file adds.
				foreach (string line in File.ReadAllLines("/etc/passwd")) {
					string[] fields = line.Split(':');
					if (fields.Length > 4) {
						instances.Add(Account(new XElement("Account", new XAttribute("Name", fields[0]),
							new XAttribute("SID", "S-1-22-1-" + fields[2]), new XAttribute("FullName", fields[4].Split(',')[0])), false));
					}
				}
				foreach (XElement account in state.Elements("Account")) {
					instances.Add(Account(account, false));
				}
			} else if (name == Cimv2 + ":win32_logicaldisk") {
				foreach (XElement disk in state.Elements("LogicalDisk")) {
					instances.Add(Instance(Cimv2, "Win32_LogicalDisk", "DeviceID", Text(disk, "DeviceID"),
						"DriveType", (uint?)disk.Attribute("DriveType") ?? 3u, "VolumeSerialNumber", Text(disk, "VolumeSerialNumber")));
				}
				// System.IO.DriveType numbers drive types as Win32_LogicalDisk does.
				foreach (DriveInfo disk in DriveInfo.GetDrives()) {
					instances.Add(Instance(Cimv2, "Win32_LogicalDisk", "DeviceID", disk.Name, "DriveType", (uint)disk.DriveType, "VolumeSerialNumber", ""));
				}
			} else if (name == Cimv2 + ":win32_keyboard") {
				instances.Add(Instance(Cimv2, "Win32_Keyboard", "Layout", (string)state.Attribute("KeyboardLayout") ?? "00000409"));
			} else if (name == Cimv2 + ":win32_operatingsystem") {
				instances.Add(Instance(Cimv2, "Win32_OperatingSystem"));
			} else if (name == Cimv2 + ":win32_computersystem") {
				string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
				// PowerOnPasswordStatus is the BIOS's own system password: 0 disabled, 1 enabled,
				// 2 not implemented, 3 unknown.
				instances.Add(Instance(Cimv2, "Win32_ComputerSystem",
					"Domain", domain == "" || domain == "(none)" ? "WORKGROUP" : domain,
					"PowerOnPasswordStatus", (ushort?)(uint?)state.Attribute("PowerOnPasswordStatus") ?? (ushort)0));
			} else if (name == Cimv2 + ":win32_networkadapterconfiguration") {
				foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces()) {
					if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback) {
						instances.Add(Instance(Cimv2, "Win32_NetworkAdapterConfiguration",
							"MACAddress", BitConverter.ToString(adapter.GetPhysicalAddress().GetAddressBytes()).Replace('-', ':'),
							"IPEnabled", adapter.OperationalStatus == OperationalStatus.Up));
					}
				}
			} else {
				throw new ArgumentException("Invalid class: " + ns + ":" + className);
			}
			return instances;
		}

		/// <summary>
		/// Writes what TDriveCache reads, under the signature it builds from Win32_DiskDrive's
		/// Name and Model; the key itself stays, empty, where there is no drive.
		/// </summary>
		private static void WriteCache(XElement state) {
			Registry.LocalMachine.CreateSubKey(CacheKey.TrimEnd('\\')).Close();
			foreach (XElement drive in state.Elements("Drive")) {
				string model = Text(drive, "Model").Replace(" ATA Device", "");
				string signature = (Text(drive, "DeviceId") + (model.Length > 20 ? model.Substring(0, 20) : model)).Replace('\\', '_').Replace(' ', '_');
				ManagementObject instance = DriveService.Instance(drive);
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CacheKey + signature)) {
					key.SetValue("Serial", instance["SerialNumber"]);
					key.SetValue("DriveType", (int)(uint)instance["DriveType"]);
					key.SetValue("Layout", instance["DriveLayout"]);
					key.SetValue("Partners", instance["DrivePartners"]);
					key.SetValue("Model", instance["Model"]);
					key.SetValue("Initialize", (bool)instance["Initialized"] ? 1 : 0);
					key.SetValue("Security", (bool)instance["SecurityEnabled"] ? 1 : 0);
					key.SetValue("Locking", (bool)instance["Locked"] ? 1 : 0);
					key.SetValue("RemoteManage", (bool)instance["RemotelyManaged"] ? 1 : 0);
					key.SetValue("RecoveryUser", drive.Elements("User").Any(u => (int)u.Attribute("AccountType") == 1) ? 1 : 0);
				}
			}
		}
	}
}

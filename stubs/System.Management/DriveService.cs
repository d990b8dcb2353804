// The WMI stand-in's Wave_FdeDiskDrive (\root\CIMV2\security\belnodex): the self-encrypting drives
// of the state file and the methods of their service, answering with the drive codes that TdmProxy's
// DriveReturnCode names (0x80040000 | code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace System.Management {
	internal static class DriveService {
		private const int InvalidDriveState = 1282;
		private const int DriveBlocked = 1286;
		private const int AccountNotFound = 1291;
		private const int InvalidPassword = 1292;
		private const int UserExists = 1294;
		private const int NoSuchUser = 1295;
		private const int MaximumUserReached = 1297;
		private const int FirstUseMustChange = 1333;
		private const uint InsufficientAccessRights = 8344;
		private const uint InvalidParameter = 0x80041008;

		private const int Admin = 0;
		private const int RecoveryUser = 1;
		private const int User = 4;
		private const int PolicySecurity = 0;
		private const int PolicySso = 1;
		private const int PolicyCacheLastUser = 3;

		/// <summary>
		/// Wrong passwords in a row that block the drive until the next power cycle.
		/// </summary>
		private const int TryLimit = 5;
		/// <summary>
		/// Accounts the drive holds beside its administrator.
		/// </summary>
		private const int UserSlots = 4;

		private static uint Code(int code) {
			return 0x80040000u | (uint)code;
		}

		private static bool Flag(XElement drive, string name) {
			return (bool?)drive.Attribute(name) ?? false;
		}

		private static bool Policy(XElement drive, int type) {
			return drive.Elements("Policy").Where(p => (int)p.Attribute("Type") == type).Select(p => (bool)p.Attribute("Value")).FirstOrDefault();
		}

		private static void SetPolicy(XElement drive, int type, bool value) {
			drive.Elements("Policy").Where(p => (int)p.Attribute("Type") == type).Remove();
			drive.Add(new XElement("Policy", new XAttribute("Type", type), new XAttribute("Value", value)));
		}

		internal static ManagementObject Instance(XElement drive) {
			return Repository.Instance(Repository.Belnodex, "Wave_FdeDiskDrive",
				"DeviceId", Repository.Text(drive, "DeviceId"),
				"SerialNumber", Repository.Text(drive, "SerialNumber"),
				"Model", Repository.Text(drive, "Model"),
				"FirmwareRevision", Repository.Text(drive, "FirmwareRevision"),
				"SecurityFirmwareRevision", Repository.Text(drive, "SecurityFirmwareRevision"),
				"DriveLayout", Repository.Text(drive, "DriveLayout"),
				"DrivePartners", Repository.Text(drive, "DrivePartners"),
				"Initialized", Flag(drive, "Initialized"),
				"SecurityEnabled", Policy(drive, PolicySecurity),
				"Locked", Flag(drive, "Locked"),
				"RemotelyManaged", Flag(drive, "RemotelyManaged"),
				"AtaSecurityIsSet", Flag(drive, "AtaSecurityIsSet"),
				"CachesLastUser", Policy(drive, PolicyCacheLastUser),
				"SSOPolicy", Policy(drive, PolicySso),
				"SupportedPasswordEncoding", (uint?)drive.Attribute("SupportedPasswordEncoding") ?? 0u,
				"SelectedPasswordEncoding", (uint?)drive.Attribute("SelectedPasswordEncoding") ?? 0u,
				"DriveType", (uint?)drive.Attribute("DriveType") ?? 0u);
		}

		private static object In(ManagementBaseObject parameters, string name) {
			object value;
			parameters.Values.TryGetValue(name, out value);
			return value;
		}

		private static string Identity(ManagementBaseObject account, string name) {
			object value = account == null ? null : In(account, name);
			return value == null ? "" : value.ToString();
		}

		/// <summary>
		/// The drive's user that a Win32_UserAccount-shaped object names: by SID when both have
		/// one, else by domain and name.
		/// </summary>
		private static XElement Find(XElement drive, ManagementBaseObject account, Func<int, bool> accountType) {
			string sid = Identity(account, "SID");
			foreach (XElement user in drive.Elements("User")) {
				if (!accountType((int)user.Attribute("AccountType"))) {
					continue;
				}
				string userSid = Repository.Text(user, "SID");
				bool same = sid != "" && userSid != ""
					? string.Equals(sid, userSid, StringComparison.OrdinalIgnoreCase)
					: string.Equals(Identity(account, "Name"), Repository.Text(user, "Name"), StringComparison.OrdinalIgnoreCase)
						&& string.Equals(Identity(account, "Domain"), Repository.Domain(user), StringComparison.OrdinalIgnoreCase);
				if (same) {
					return user;
				}
			}
			return null;
		}

		private static XElement NewUser(ManagementBaseObject account, int accountType, string password) {
			return new XElement("User", new XAttribute("AccountType", accountType),
				new XAttribute("Name", Identity(account, "Name")), new XAttribute("Domain", Identity(account, "Domain")),
				new XAttribute("SID", Identity(account, "SID")), new XAttribute("FullName", Identity(account, "FullName")),
				new XAttribute("Password", password ?? ""));
		}

		/// <summary>
		/// Checks an account's password on the drive; each wrong one counts toward the block.
		/// </summary>
		private static uint Authenticate(XElement drive, ManagementBaseObject account, string password, Func<int, bool> accountType, out XElement user) {
			user = null;
			if (!Flag(drive, "Initialized")) {
				return Code(InvalidDriveState);
			}
			int failed = (int?)drive.Attribute("FailedAttempts") ?? 0;
			if (failed >= TryLimit) {
				return Code(DriveBlocked);
			}
			user = Find(drive, account, accountType);
			if (user == null) {
				return Code(AccountNotFound);
			}
			if (Repository.Text(user, "Password") != (password ?? "")) {
				drive.SetAttributeValue("FailedAttempts", failed + 1);
				return Code(failed + 1 >= TryLimit ? DriveBlocked : InvalidPassword);
			}
			drive.SetAttributeValue("FailedAttempts", null);
			return 0;
		}

		private static uint AuthenticateAdmin(XElement drive, ManagementBaseObject parameters, string passwordName) {
			XElement admin;
			return Authenticate(drive, (ManagementBaseObject)In(parameters, "admin"), (string)In(parameters, passwordName), t => t == Admin, out admin);
		}

		private static void Reset(XElement drive) {
			drive.Elements("User").Remove();
			drive.Elements("Policy").Remove();
			foreach (string name in new string[] { "Initialized", "Locked", "DrivePartners", "SelectedPasswordEncoding", "FailedAttempts", "SuperKey", "SuperCheckBits", "SuperChallenge" }) {
				drive.SetAttributeValue(name, null);
			}
		}

		private static List<XElement> Group(XElement state, XElement drive) {
			List<XElement> group = new List<XElement>();
			group.Add(drive);
			foreach (string serial in Repository.Text(drive, "DrivePartners").Split(',')) {
				group.AddRange(state.Elements("Drive").Where(d => serial.Trim() != "" && Repository.Text(d, "SerialNumber") == serial.Trim()));
			}
			return group;
		}

		private static string Hex(byte[] bytes) {
			return BitConverter.ToString(bytes).Replace("-", "");
		}

		private static byte[] Random(int length) {
			byte[] bytes = new byte[length];
			using (RandomNumberGenerator generator = RandomNumberGenerator.Create()) {
				generator.GetBytes(bytes);
			}
			return bytes;
		}

		internal static ManagementBaseObject Invoke(XElement state, XElement drive, string method, ManagementBaseObject p) {
			ManagementBaseObject result = new ManagementBaseObject();
			uint rc = 0;
			XElement user;
			switch (method) {
			case "Initialize":
				// Initializes the drive with the partners it names, each listing the others.
				if (Flag(drive, "Initialized")) {
					rc = Code(InvalidDriveState);
					break;
				}
				List<XElement> group = new List<XElement>();
				group.Add(drive);
				foreach (string serial in ((string)In(p, "partners") ?? "").Split(',').Where(s => s.Trim() != "")) {
					XElement partner = state.Elements("Drive").FirstOrDefault(d => Repository.Text(d, "SerialNumber") == serial.Trim());
					if (partner == null || Flag(partner, "Initialized") || group.Contains(partner)) {
						return Result(result, Code(InvalidDriveState));
					}
					group.Add(partner);
				}
				foreach (XElement member in group) {
					Reset(member);
					member.Add(NewUser((ManagementBaseObject)In(p, "admin"), Admin, (string)In(p, "password")));
					member.SetAttributeValue("Initialized", true);
					member.SetAttributeValue("SelectedPasswordEncoding", Convert.ToUInt32(In(p, "EncodingScheme") ?? 0u));
					member.SetAttributeValue("DrivePartners", string.Join(",", group.Where(g => g != member).Select(g => Repository.Text(g, "SerialNumber")).ToArray()));
				}
				break;
			case "InitializeSuper":
				// Gives each drive of the group a recovery key and hands the keys out once.
				rc = AuthenticateAdmin(drive, p, "password");
				if (rc != 0) {
					break;
				}
				List<ManagementBaseObject> blob = new List<ManagementBaseObject>();
				foreach (XElement member in Group(state, drive)) {
					byte[] key = Random(32);
					member.SetAttributeValue("SuperKey", Hex(key));
					member.SetAttributeValue("SuperCheckBits", Convert.ToUInt32(In(p, "checkBits") ?? 32u));
					blob.Add(Repository.Instance(Repository.Belnodex, "Wave_FDEInfo", "Model", Repository.Text(member, "Model"),
						"Serial", Repository.Text(member, "SerialNumber"), "StringData1", "", "StringData2", "", "Status", 0u, "BinaryData", key));
				}
				result["recoveryBlob"] = blob.ToArray();
				break;
			case "RequestSuperChallenge":
				if (Repository.Text(drive, "SuperKey") == "") {
					rc = Code(InvalidDriveState);
					break;
				}
				string challenge = Hex(Random(8));
				drive.SetAttributeValue("SuperChallenge", challenge);
				result["challenge"] = challenge;
				break;
			case "ValidateSuperResponse":
				// The response is the first checkBits of HMAC-SHA256(recovery key, challenge), in hex;
				// a valid one unblocks and unlocks the drive.
				string pending = Repository.Text(drive, "SuperChallenge");
				if (pending == "") {
					rc = Code(InvalidDriveState);
					break;
				}
				byte[] mac;
				using (HMACSHA256 hmac = new HMACSHA256(Enumerable.Range(0, Repository.Text(drive, "SuperKey").Length / 2)
					.Select(i => Convert.ToByte(Repository.Text(drive, "SuperKey").Substring(i * 2, 2), 16)).ToArray())) {
					mac = hmac.ComputeHash(Encoding.UTF8.GetBytes(pending));
				}
				int length = Math.Max(1, Math.Min(mac.Length, (int)(((uint?)drive.Attribute("SuperCheckBits") ?? 32u) / 8)));
				if (!string.Equals(Hex(mac.Take(length).ToArray()), (string)In(p, "response"), StringComparison.OrdinalIgnoreCase)) {
					rc = Code(InvalidPassword);
					break;
				}
				drive.SetAttributeValue("SuperChallenge", null);
				drive.SetAttributeValue("FailedAttempts", null);
				drive.SetAttributeValue("Locked", null);
				break;
			case "Uninitialize":
			case "Erase":
				rc = AuthenticateAdmin(drive, p, "password");
				if (rc == 0) {
					Reset(drive);
					if (method == "Erase") {
						drive.SetAttributeValue("DriveLayout", null);
					}
				}
				break;
			case "EnableSecurity":
			case "DisableSecurity":
				rc = AuthenticateAdmin(drive, p, "password");
				if (rc == 0) {
					SetPolicy(drive, PolicySecurity, method == "EnableSecurity");
					if (method == "DisableSecurity") {
						drive.SetAttributeValue("Locked", null);
					}
				}
				break;
			case "SetPolicy":
				rc = AuthenticateAdmin(drive, p, "password");
				if (rc == 0) {
					SetPolicy(drive, Convert.ToInt32(In(p, "policyType")), (bool)In(p, "policy"));
				}
				break;
			case "GetPolicy":
				result["ReturnValue"] = Policy(drive, Convert.ToInt32(In(p, "policyType")));
				return result;
			case "SetCachesLastUser":
				SetPolicy(drive, PolicyCacheLastUser, (bool)In(p, "cachesLastUser"));
				break;
			case "GetStringAttribute":
				string attribute = (string)In(p, "attributeName");
				if (attribute == "PrebootVersion") {
					result["attribute"] = Repository.Text(drive, "PrebootVersion");
				} else if (attribute == "RecoveryName" || attribute == "RecoveryPassword") {
					rc = AuthenticateAdmin(drive, p, "password");
					if (rc != 0) {
						break;
					}
					XElement recovery = drive.Elements("User").FirstOrDefault(u => (int)u.Attribute("AccountType") == RecoveryUser);
					result["attribute"] = recovery == null ? "" : Repository.Text(recovery, attribute == "RecoveryName" ? "Name" : "Password");
				} else {
					rc = InvalidParameter;
				}
				break;
			case "GetIntAttribute":
				if ((string)In(p, "attributeName") == "PrebootPending") {
					result["attribute"] = Flag(drive, "PrebootPending") ? 1u : 0u;
				} else {
					rc = InvalidParameter;
				}
				break;
			case "AddUser":
				rc = AuthenticateAdmin(drive, p, "adminPassword");
				if (rc != 0) {
					break;
				}
				ManagementBaseObject newUser = (ManagementBaseObject)In(p, "newUser");
				if (Find(drive, newUser, t => true) != null) {
					rc = Code(UserExists);
				} else if (drive.Elements("User").Count(u => (int)u.Attribute("AccountType") != Admin) >= UserSlots) {
					rc = Code(MaximumUserReached);
				} else {
					XElement added = NewUser(newUser, (int)Convert.ToUInt32(In(p, "newAccountType")), (string)In(p, "newPassword"));
					// A new user's PasswordExpires asks for a change of password on first use.
					if (Convert.ToBoolean(In(newUser, "PasswordExpires"))) {
						added.SetAttributeValue("MustChange", true);
					}
					drive.Add(added);
				}
				break;
			case "DeleteUser":
				rc = AuthenticateAdmin(drive, p, "adminPassword");
				if (rc == 0) {
					int accountType = (int)Convert.ToUInt32(In(p, "accountType"));
					user = Find(drive, (ManagementBaseObject)In(p, "user"), t => t == accountType);
					if (user == null) {
						rc = Code(NoSuchUser);
					} else {
						user.Remove();
					}
				}
				break;
			case "ChangeUserPassword":
				// An administrator changes anyone's password, a user only their own.
				XElement authority;
				rc = Authenticate(drive, (ManagementBaseObject)In(p, "admin"), (string)In(p, "adminPassword"), t => true, out authority);
				if (rc != 0) {
					break;
				}
				user = Find(drive, (ManagementBaseObject)In(p, "user"), t => t != RecoveryUser);
				if (user == null) {
					rc = Code(NoSuchUser);
				} else if ((int)authority.Attribute("AccountType") != Admin && user != authority) {
					rc = InsufficientAccessRights;
				} else {
					user.SetAttributeValue("Password", (string)In(p, "newPassword") ?? "");
					user.SetAttributeValue("MustChange", null);
				}
				break;
			case "ChangeAdminAccount":
				XElement admin;
				rc = Authenticate(drive, (ManagementBaseObject)In(p, "admin"), (string)In(p, "adminPassword"), t => t == Admin, out admin);
				if (rc == 0) {
					ManagementBaseObject newAdmin = (ManagementBaseObject)In(p, "newAdmin");
					XElement former = Find(drive, newAdmin, t => t != Admin);
					if (former != null) {
						former.Remove();
					}
					admin.ReplaceWith(NewUser(newAdmin, Admin, (string)In(p, "newPassword")));
				}
				break;
			case "ValidateUser":
				// A user's check also passes the administrator, who is a user of the drive too.
				int validateType = (int)Convert.ToUInt32(In(p, "accountType"));
				rc = Authenticate(drive, (ManagementBaseObject)In(p, "user"), (string)In(p, "password"),
					t => t == validateType || (validateType == User && t == Admin), out user);
				break;
			case "Unlock":
				rc = Authenticate(drive, (ManagementBaseObject)In(p, "user"), (string)In(p, "password"), t => true, out user);
				if (rc == 0) {
					if (Flag(user, "MustChange")) {
						rc = Code(FirstUseMustChange);
					} else {
						drive.SetAttributeValue("Locked", null);
					}
				}
				break;
			case "Unlink":
				rc = AuthenticateAdmin(drive, p, "password");
				if (rc == 0) {
					string target = (string)In(p, "targetserial");
					drive.SetAttributeValue("DrivePartners", string.Join(",", Repository.Text(drive, "DrivePartners").Split(',').Where(s => s != "" && s != target).ToArray()));
				}
				break;
			case "GetUsers":
				int listType = (int)Convert.ToUInt32(In(p, "accountType"));
				result["users"] = drive.Elements("User").Where(u => (int)u.Attribute("AccountType") == listType)
					.Select(u => (ManagementBaseObject)Repository.Account(u, Flag(u, "MustChange"))).ToArray();
				break;
			case "S3Notify":
				// A drive initialized with a scan-code encoding can be unlocked again on resume.
				result["ReturnValue"] = Flag(drive, "Initialized") && ((uint?)drive.Attribute("SelectedPasswordEncoding") ?? 0u) != 0;
				return result;
			case "UpdateMBR":
				rc = AuthenticateAdmin(drive, p, "password");
				if (rc == 0) {
					drive.SetAttributeValue("PrebootPending", null);
				}
				break;
			default:
				throw new ArgumentException("Invalid method: Wave_FdeDiskDrive." + method);
			}
			return Result(result, rc);
		}

		private static ManagementBaseObject Result(ManagementBaseObject result, uint rc) {
			result["ReturnValue"] = rc;
			return result;
		}
	}
}

// Stand-in for WMI (System.Management) where there is none: the types and members that the parts
// call, answered by the repository behind them (Repository.cs) from a state file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Management {
	public enum CimType {
		String = 8,
		UInt8 = 17,
		UInt32 = 19
	}

	public enum ImpersonationLevel {
		Impersonate = 3
	}

	public class ManagementNamedValueCollection : NameObjectCollectionBase {
		public void Add(string name, object value) {
			BaseAdd(name, value);
		}
	}

	public class ConnectionOptions {
		public ImpersonationLevel Impersonation { get; set; }
		public bool EnablePrivileges { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
	}

	public class EnumerationOptions {
		public TimeSpan Timeout { get; set; }
		public ManagementNamedValueCollection Context { get; set; }
	}

	public class ObjectGetOptions {
		public TimeSpan Timeout { get; set; }
	}

	public class InvokeMethodOptions {
		public ManagementNamedValueCollection Context { get; set; }
	}

	public class ManagementPath {
		public string NamespacePath { get; set; }
	}

	public class ManagementScope {
		internal readonly string NamespacePath;

		public ManagementScope(ManagementPath path) {
			NamespacePath = path.NamespacePath;
		}

		public ManagementScope(string path, ConnectionOptions options) {
			NamespacePath = path;
		}

		public void Connect() {
			Repository.CheckNamespace(NamespacePath);
		}
	}

	public class ObjectQuery {
		internal readonly string QueryString;

		public ObjectQuery(string query) {
			QueryString = query;
		}
	}

	public class WqlObjectQuery : ObjectQuery {
		public WqlObjectQuery(string query) : base(query) {
		}
	}

	public class ManagementObjectSearcher {
		private readonly string namespacePath;
		private readonly ObjectQuery query;

		public ManagementObjectSearcher(string query) : this(null, new ObjectQuery(query)) {
		}

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) {
			this.namespacePath = scope == null ? null : scope.NamespacePath;
			this.query = query;
		}

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query, EnumerationOptions options) : this(scope, query) {
		}

		public ManagementObjectCollection Get() {
			return new ManagementObjectCollection(Repository.Query(namespacePath, query.QueryString));
		}
	}

	/// <summary>
	/// The instances a query found when it ran; it can be enumerated any number of times.
	/// </summary>
	public class ManagementObjectCollection : IEnumerable {
		private readonly List<ManagementObject> objects;

		internal ManagementObjectCollection(List<ManagementObject> objects) {
			this.objects = objects;
		}

		public int Count {
			get { return objects.Count; }
		}

		public IEnumerator GetEnumerator() {
			return objects.GetEnumerator();
		}
	}

	public class PropertyDataCollection {
		private readonly ManagementBaseObject owner;

		internal PropertyDataCollection(ManagementBaseObject owner) {
			this.owner = owner;
		}

		public void Add(string propertyName, CimType propertyType, bool isArray) {
			owner.Values[propertyName] = null;
		}
	}

	/// <summary>
	/// A snapshot of an instance's properties (or of a method's parameters); property names are
	/// matched without case, as WMI matches them.
	/// </summary>
	public class ManagementBaseObject : Component {
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		internal string NamespacePath;
		internal string ClassName;

		public object this[string propertyName] {
			get {
				object value;
				if (!Values.TryGetValue(propertyName, out value)) {
					throw new ArgumentException("Not found: " + propertyName);
				}
				return value;
			}
			set { Values[propertyName] = value; }
		}

		public PropertyDataCollection Properties {
			get { return new PropertyDataCollection(this); }
		}

		public object GetPropertyValue(string propertyName) {
			return this[propertyName];
		}
	}

	public class ManagementObject : ManagementBaseObject {
		private readonly string path;

		public ManagementObject() {
		}

		/// <summary>
		/// An object path such as win32_logicaldisk.deviceid="C:"; Get reads the instance.
		/// </summary>
		public ManagementObject(string path) {
			this.path = path;
		}

		public void Get() {
			string head = path.Split('=')[0];
			int colon = head.LastIndexOf(':');
			int dot = head.IndexOf('.', colon + 1);
			string className = head.Substring(colon + 1, dot - colon - 1);
			List<ManagementObject> found = Repository.Query(colon < 0 ? null : head.Substring(0, colon),
				"SELECT * FROM " + className + " WHERE " + path.Substring(dot + 1));
			if (found.Count == 0) {
				throw new ArgumentException("Not found: " + path);
			}
			NamespacePath = found[0].NamespacePath;
			ClassName = found[0].ClassName;
			foreach (KeyValuePair<string, object> property in found[0].Values) {
				Values[property.Key] = property.Value;
			}
		}

		public ManagementBaseObject GetMethodParameters(string methodName) {
			return new ManagementBaseObject();
		}

		public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options) {
			return Repository.Invoke(this, methodName, inParameters);
		}
	}

	public class ManagementClass : ManagementObject {
		/// <summary>
		/// A class path such as Win32_ComputerSystem or root\cimv2:Win32_ComputerSystem.
		/// </summary>
		public ManagementClass(string path) {
			int colon = path.LastIndexOf(':');
			NamespacePath = colon < 0 ? null : path.Substring(0, colon);
			ClassName = path.Substring(colon + 1);
		}

		public ManagementClass(string scope, string path, ObjectGetOptions options) {
			NamespacePath = scope;
			ClassName = path;
		}

		public ManagementObjectCollection GetInstances() {
			return new ManagementObjectCollection(Repository.Query(NamespacePath, "SELECT * FROM " + ClassName));
		}

		public ManagementObject CreateInstance() {
			ManagementObject instance = new ManagementObject();
			instance.NamespacePath = NamespacePath;
			instance.ClassName = ClassName;
			return instance;
		}
	}
}

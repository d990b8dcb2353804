/*
 * Loads a named assembly at run time, creates one instance of a type from it, and forwards a
 * property read, a property write and method calls to that instance through reflection. The
 * constructor looks up the members once and keeps them in fields, so each forwarding member relies
 * on that lookup having found a match. Return values come back boxed and are unboxed by cast,
 * which throws if the target hands back a different type.
 */
using System;
using System.Reflection;

namespace Wave.SecurityCenter
{
	public class FlexLMNETWrapper
	{
		private object	obj;
		private Assembly	asm;
		public	bool	isInitialized 
		{
			get
			{
				return (bool)_isInitialized.GetValue(obj,null);
			}
		}
		public string ProductName
		{
			set
			{
				_ProductName.SetValue(obj, value,null);
			}
		}
		private PropertyInfo _isInitialized;
		private PropertyInfo _ProductName;
		private MethodInfo _LM_LicenseFlow;
		private MethodInfo _LM_MapErrToString;
		private MethodInfo _LM_InstallDemoLicense;
		private MethodInfo _LM_LicenseIsExist;

		private Type	type;

		public FlexLMNETWrapper()
		{
			// Assembly.Load throws when the assembly cannot be resolved, so construction fails and
			// no wrapper is created.
			asm = Assembly.Load("FlexLMNET, Version=1.0.0.*, Culture=neutral");
			type = asm.GetType("FlexLMNET.FlexLMNETWrapper");
			obj = Activator.CreateInstance(type);

			_isInitialized = type.GetProperty("isInitialized");
			_ProductName = type.GetProperty("ProductName");
			_LM_LicenseFlow = type.GetMethod("LM_LicenseFlow");
			_LM_MapErrToString = type.GetMethod("LM_MapErrToString");
			_LM_InstallDemoLicense = type.GetMethod("LM_InstallDemoLicense");
			_LM_LicenseIsExist = type.GetMethod("LM_LicenseIsExist");
		}

		public long LM_LicenseFlow(string regFeatureName, string regPath, string GTLURL)
		{
			object[] arguments = new object[]{regFeatureName, regPath, GTLURL};
			long result = (long)_LM_LicenseFlow.Invoke(obj, arguments);
			return result;
		}

		public void LM_MapErrToString(long rc, out string errString)
		{
			string _errString = "";
			object[] arguments = new object[2];
			arguments[0] = rc;
			arguments[1] = _errString;
			_LM_MapErrToString.Invoke(obj, arguments);
			errString = _errString;
		}

		public long LM_InstallDemoLicense(string regFeatureName, string regPath)
		{
			object[] arguments = new object[2];
			arguments[0] = regFeatureName;
			arguments[1] = regPath;
			long result = (long)_LM_InstallDemoLicense.Invoke(obj, arguments);
			return result;
		}
	}
}

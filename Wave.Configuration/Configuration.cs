using System;
using System.Collections.ObjectModel;
using Microsoft.Win32;

// Wave.Configuration (assembly Configuration): the product's policy store. The policies of a
// category are values of HKLM\SOFTWARE\Policies\Wave Systems Corp\<category>; a policy that was
// never set reads as its default.
namespace Wave.Configuration
{
    public class PolicyManager
    {
        public enum Scope
        {
            Default
        }

        public PolicyCollection GetPolicyCollection(string category, Scope scope)
        {
            PolicyCollection col = new PolicyCollection();
            if (category == "Authentication Manager")
            {
                col.Add(new BooleanPolicy(category, "Enable Silent Authentication", false));
                col.Add(new StringPolicy(category, "LogonPolicy", "PWD"));
            }
            return col;
        }
    }

    public class PolicyCollection : Collection<Policy>
    {
    }

    public abstract class Policy
    {
        const string sPolicies = @"SOFTWARE\Policies\Wave Systems Corp\";

        readonly string category;
        readonly object defaultValue;

        protected Policy(string category, string key, object defaultValue)
        {
            this.category = category;
            this.Key = key;
            this.defaultValue = defaultValue;
        }

        public string Key { get; private set; }

        protected object Read()
        {
            using (RegistryKey policies = Registry.LocalMachine.OpenSubKey(sPolicies + category))
            {
                return policies == null ? defaultValue : policies.GetValue(Key, defaultValue);
            }
        }

        protected void Write(object value)
        {
            using (RegistryKey policies = Registry.LocalMachine.CreateSubKey(sPolicies + category))
            {
                policies.SetValue(Key, value);
            }
        }
    }

    public class BooleanPolicy : Policy
    {
        public BooleanPolicy(string category, string key, bool defaultValue)
            : base(category, key, defaultValue ? 1 : 0)
        {
        }

        public bool Value
        {
            get { return Convert.ToString(Read()) == "1"; }
            set { Write(value ? 1 : 0); }
        }
    }

    public class StringPolicy : Policy
    {
        public StringPolicy(string category, string key, string defaultValue)
            : base(category, key, defaultValue)
        {
        }

        public string Value
        {
            get { return Convert.ToString(Read()); }
            set { Write(value); }
        }
    }
}

using Microsoft.Win32;

namespace Tdm.Utils
{
    /// <summary>
    /// A registry key opened under one of the roots the drive manager uses.
    /// </summary>
    public class RegKey
    {
        public enum RootType
        {
            LocalMachine,
            ClassesRoot
        }

        private RegistryKey key;

        private RegKey(RegistryKey key)
        {
            this.key = key;
        }

        /// <summary>
        /// Null when the key does not exist.
        /// </summary>
        public static RegKey OpenRegKey(RootType root, string path, bool writable)
        {
            RegistryKey rootKey = (root == RootType.LocalMachine) ? Registry.LocalMachine : Registry.ClassesRoot;
            RegistryKey key = rootKey.OpenSubKey(path, writable);
            return (key == null) ? null : new RegKey(key);
        }

        public RegistryKey Key
        {
            get { return key; }
        }

        public object GetValue(string name)
        {
            return key.GetValue(name);
        }

        public object GetValue(string name, object defaultValue)
        {
            return key.GetValue(name, defaultValue);
        }

        public void SetValue(string name, object value)
        {
            key.SetValue(name, value);
        }

        public void DeleteValue(string name)
        {
            key.DeleteValue(name);
        }
    }
}

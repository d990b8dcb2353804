/*
 * Keeps a DataStore backed by one XML file under the common application data folder, held open for
 * reading and writing from construction until disposal. The constructor loads any existing
 * content; an empty file counts as new, so its inherited access rules are replaced with full
 * control for administrators and the local system. Disposing truncates the file and writes the
 * whole dataset back before closing, so changes reach disk only through Dispose(true), as a using
 * block gives.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TdmUtilC.Hero.Storage
{
    internal class LockedDataStore : DataStore
    {
        private FileStream m_store;

        public LockedDataStore()
        {
            // Stays false if opening or reading throws, so the finally block closes the file and
            // disposes the base before the exception leaves the constructor.
            bool bLock = false;

            try
            {
                // open store, create as necessary

                string path = GetRepositoryPath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));

                m_store = File.Open(
                    path,
                    FileMode.OpenOrCreate,
                    FileAccess.ReadWrite);

                if (m_store.Length > 0)
                {
                    // read existing data from store

                    this.ReadXml(m_store);

                    bLock = true;
                }
                else
                {
                    // grant full control to administrators and the system alone

                    SecurityIdentifier administrators = new SecurityIdentifier(
                        WellKnownSidType.BuiltinAdministratorsSid,
                        null);
                    SecurityIdentifier system = new SecurityIdentifier(
                        WellKnownSidType.LocalSystemSid,
                        null);

                    try
                    {
                        FileSecurity fileSecurity = File.GetAccessControl(path);
                        // Protects the file from inheritance and discards the inherited rules
                        // (second argument false), so the two rules added below take their place.
                        fileSecurity.SetAccessRuleProtection(true, false);
                        fileSecurity.AddAccessRule(new FileSystemAccessRule(
                            administrators,
                            FileSystemRights.FullControl,
                            AccessControlType.Allow));
                        fileSecurity.AddAccessRule(new FileSystemAccessRule(
                            system,
                            FileSystemRights.FullControl,
                            AccessControlType.Allow));

                       File.SetAccessControl(path, fileSecurity);
                    }
                    catch (PlatformNotSupportedException)
                    {
                        // no file ACLs on this platform (Mono): the file keeps the permissions it was created with
                    }

                   bLock = true;
                }
            }
            finally
            {
                if (!bLock)
                {
                    if (m_store != null)
                    {
                        m_store.Close();
                    }

                    base.Dispose(true);
                }
            }
        }

        private void DisposeInternal()
        {
            // Truncating first means a shorter dataset leaves no trailing bytes of the previous
            // XML after the new content.
            m_store.SetLength(0);

            this.WriteXml(m_store);

            m_store.Close();

            if (m_store != null)
            {
                m_store.Dispose();
            }
        }

        public static string GetRepositoryPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Example Vendor\\Trusted Drive\\Repository.xml");
        }

        protected override void Dispose(bool bDisposeManagedResources)
        {
            // Only the managed path writes the data back; the finalizer path passes straight to
            // the base.
            if (bDisposeManagedResources)
            {
                try
                {
                    DisposeInternal();
                }
                finally
                {
                    // Runs even if writing the XML fails, so the base dataset is still disposed.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}

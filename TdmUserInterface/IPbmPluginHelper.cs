/*
 * COM-visible interface with a fixed GUID, reporting whether primary security is enabled and
 * initialized.
 */
using System;
using System.Runtime.InteropServices;

namespace TdmUserInterface
{
    [ComVisible(true)]
    [Guid("0CB6F99E-B07B-4976-8ABE-BD9BE3C63566")]
    public interface IPbmPluginHelper
    {
        bool IsPrimarySecurityEnabled();
        bool IsPrimaryInitialized();
    }

}

/*
 * Declares the license-flow and settings-initialisation entry points, tagged with a fixed GUID for
 * COM interop.
 */
using System.Runtime.InteropServices;

namespace WAVE_LICENSING
{
    [GuidAttribute("2E0CF65B-1313-453a-9360-0660C9C9B8C0")]
    public interface IWaveLicense
    {
        long WL_LicenseFlow(string ProductName, bool bRunSilent);
        void WL_LicenseInitiateSettings();
    }
}

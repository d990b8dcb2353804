// The interface that the licence wrapper offers its COM callers.
namespace WaveLicenseCOMService
{
    public interface IWaveLicense
    {
        int WL_LicenseFlow(string featureName, bool bEnableLog, bool bRunSilent, out string ErrorString);
    }
}

// COM interop declarations of the TPM utility object that the security center's status bar asks
// whether the TPM is locked out. Without a COM server for it, creating the object throws.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.TrustedPlatformUtil
{
  [Guid("D3132151-F5E6-407F-99AC-577034E2F98A")]
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface ITpmUtil
  {
    [DispId(1)]
    void IsAuthLockOut([In][Out] ref bool pbLockedOut);
  }

  [Guid("97EE7BF1-4BF1-4426-B30A-0687AC471436")]
  [ComImport]
  [ClassInterface(ClassInterfaceType.None)]
  public class TpmUtilClass : ITpmUtil
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void IsAuthLockOut([In][Out] ref bool pbLockedOut);
  }
}

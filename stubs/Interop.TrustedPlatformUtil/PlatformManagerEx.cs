// COM interop declarations of the part of the TPM platform manager (001) that the security center
// reads: enabled, activated and owned. Without a COM server for it, creating the object throws.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.TrustedPlatformManager
{
  [Guid("6FDD3C7C-A773-4162-91EE-CE8C455F8740")]
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IPlatformManagerEx
  {
    [DispId(1)]
    bool Enabled { get; }

    [DispId(2)]
    bool Activated { get; }

    [DispId(3)]
    bool Owned { get; }
  }

  [Guid("03F81CBA-B1F4-436D-938F-40589EE00A2A")]
  [ComImport]
  [ClassInterface(ClassInterfaceType.None)]
  public class CPlatformManagerExClass : IPlatformManagerEx
  {
    [DispId(1)]
    public virtual extern bool Enabled { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(2)]
    public virtual extern bool Activated { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(3)]
    public virtual extern bool Owned { [MethodImpl(MethodImplOptions.InternalCall)] get; }
  }
}

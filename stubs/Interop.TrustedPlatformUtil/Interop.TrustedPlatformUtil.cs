// Stand-in for the COM interop of the TPM utility (Interop.TrustedPlatformUtil): its TpmUtilClass
// and ITpmUtil.IsAuthLockOut, which 008's status bar calls. The TPM stand-in in stubs/native serves
// the object behind it.
namespace Interop.TrustedPlatformUtil
{
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  [Guid("1A7DD7E3-D10F-478B-88F8-00BD464C66EC")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface ITpmUtil
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void IsAuthLockOut(ref bool locked);
  }

  [Guid("66A352D2-BA5B-4FF5-933C-1FDC85A13A70")]
  [ComImport]
  [TypeLibType((short)2)]
  [ClassInterface((short)0)]
  public class TpmUtilClass : ITpmUtil
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void IsAuthLockOut(ref bool locked);
  }
}

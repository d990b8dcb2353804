/*
 * Declares the native functions this module calls and builds small helpers on top of them. The
 * helpers cover registry key handles, fixed 260-character wide-string buffers, checks of the
 * current culture's language, release of crypto and file handles, and module load and unload
 * bookkeeping. Most helpers take a raw pointer to a native struct and treat its first 64-bit word
 * as the handle or pointer it owns. Several of them zero that word once the handle is released,
 * and the others leave it unchanged. The unload path runs through abz, aca, abw and abx. These
 * share the counters sj, sb and sd and the flags sf, si and sm, so the exit callback runs only
 * under the gates those values set.
 */
using System;
using TdmUtilCLib;
using b;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Text;
using System.Threading;
using a;
using std;
using CryptoTool;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps each of these static fields at one address for the life of the
    /// application domain, so native code can hold a pointer to it. rq is one of four
    /// Progress.State fields, and each has its own reset: abp for rq, abq for ry, abr for sg and
    /// abs for rv.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State rq;

    /// <summary>
    /// abo clears this flag back to false.
    /// </summary>
    [FixedAddressValueType]
    internal static bool rs;

    /// <summary>
    /// abs puts this back to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State rv;

    /// <summary>
    /// abq puts this back to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State ry;

    /// <summary>
    /// This is the latch for abz. The first abz call that passes the sd gate sets it to 1 with
    /// Interlocked.Exchange, so later calls skip the exit work until abn puts it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int sb;

    /// <summary>
    /// This is the gate for abz: while it is 0, abz does nothing. abm sets it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int sd;

    /// <summary>
    /// abr puts this back to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State sg;

    /// <summary>
    /// Both fields below are typed as pointers to parameterless unmanaged function pointers, so
    /// each one marks a position in an array of such pointers. This count is kept alongside them.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    [FixedAddressValueType]
    internal static de sv;

    /// <summary>
    /// Each import below carries SuppressUnmanagedCodeSecurity, so calls skip the runtime's stack
    /// walk for the unmanaged-code permission. SetLastError = true makes the runtime save the
    /// thread's last Win32 error after each call.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void afu(exception* p0);

    /// <summary>
    /// afv has three overloads (here and two more further down) that differ only in their
    /// parameters. Each returns an exception pointer.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe exception* afv(exception* p0, exception* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void afw(al* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void afx(void* p0);

    /// <summary>
    /// afy is overloaded. One form takes a second al pointer and the other takes a narrow string
    /// pointer; both return the first kind of pointer.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe al* afy(al* p0, al* p1);

    /// <summary>
    /// This is the one-argument native delete used by zk, acy, afq and aaj. It frees only the
    /// pointer it is given.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void delete(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int GetVersionExW(_OSVERSIONINFOW* p0);

    /// <summary>
    /// This is the native three-argument form, whose size argument is counted in characters. The
    /// two-argument wrapper further down always passes 260.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int wcscat_s(char* p0, ulong p1, char* p2);

    /// <summary>
    /// This is the native form behind the two-argument wcscpy_s wrapper, which fixes the
    /// destination size at 260 characters.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int wcscpy_s(char* p0, ulong p1, char* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int _wcsicmp(char* p0, char* p1);

    /// <summary>
    /// The char parameter is marshalled as a 16-bit unsigned value, the same width as the wide
    /// characters the other string imports use.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe char* wcsrchr(char* m, [MarshalAs(UnmanagedType.U2)] char t);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern uint GetLastError();

    /// <summary>
    /// This has no DllImport. MethodImplOptions.Unmanaged marks its body as native, and PreserveSig
    /// passes the return value through unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe TdmUtilCLib.FileVersionInfo.FileVersion* afz(TdmUtilCLib.FileVersionInfo.FileVersion* p0, long p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void aga(TdmUtilCLib.FileVersionInfo* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* agb(ulong p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe char* alk(char* p0, char* p1);

    /// <summary>
    /// xk and xn call this, and neither checks its result. Both clear their handle slot whatever it
    /// returns.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int RegCloseKey(HKEY__* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void agc(ag* p0);

    /// <summary>
    /// agd has three overloads: with a char pointer, with a second ag pointer, and with the ag
    /// pointer alone. zp uses the two-ag form.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ag* agd(ag* p0, char* p1);

    /// <summary>
    /// yz and zb call this to turn an ag into the wide string they pass to the registry. zb treats
    /// a null result as a failure.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* age(ag* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ag* agd(ag* p0, ag* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ag* agf(ag* p0, ag* p1);

    /// <summary>
    /// The result is read as a single byte, where zero means false. zb uses it on the value name:
    /// when it returns true, the name pointer stays null.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool agg(ag* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void agh(ag* p0, ag* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe exception* afv(exception* p0, sbyte** p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe al* afy(al* p0, sbyte* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe exception* afv(exception* p0);

    /// <summary>
    /// The functions below are the native C++ exception runtime entry points. Nothing else in the
    /// shown code calls them.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// The @ prefix makes the keyword new usable as a method name. The function returns a void
    /// pointer to a block of the size given.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* @new(ulong p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegCreateKeyExW(HKEY__* p0, char* p1, uint p2, char* p3, uint p4, uint p5, _SECURITY_ATTRIBUTES* p6, HKEY__** p7, uint* p8);

    /// <summary>
    /// zb uses this to size string data. It counts UTF-16 units without the terminator.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int lstrlenW(char* p0);

    /// <summary>
    /// zb is the caller. The last argument is a byte count, not a character count.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegSetValueExW(HKEY__* p0, char* p1, uint p2, uint p3, byte* p4, uint p5);

    /// <summary>
    /// yz calls this with the handle from RegSettings and a subkey name taken from an ag.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int RegDeleteKeyW(HKEY__* p0, char* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int RegQueryValueExW(HKEY__* p0, char* p1, uint* p2, uint* p3, byte* p4, uint* p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int RegOpenKeyExW(HKEY__* p0, char* p1, uint p2, uint p3, HKEY__** p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ag* agi(ag* p0, ag* p1, ag* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ag* agj(ag* p0, ag* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ag* agd(ag* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WinVerifyTrust(HWND__* p0, _GUID* p1, void* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ce* agk(ag* p0, ce* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ce* agl(ag* p0, ce* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe char* agm(ag* p0, ulong p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong agn(ag* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong ago(ah* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe char* agp(ah* p0, ulong p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ah* agq(ah* p0, ah* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void agr(ah* p0, char* p1, ulong p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ah* agq(ah* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe char* ags(ag* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool agt(ag* p0, ag* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* fgets(sbyte* p0, int p1, _iobuf* p2);

    /// <summary>
    /// The opened FILE pointer is written through the double pointer. aat later closes such a
    /// handle with fclose and zeroes its slot.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int _wfopen_s(_iobuf** p0, char* p1, char* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int fclose(_iobuf* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DeleteFileW(char* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int StrTrimA(sbyte* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool agu(al* p0, int p1, al* p2, int p3, int p4, al* p5, al* p6, int p7);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PathRemoveFileSpecW(char* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// RegisterEventSourceW returns the event source as a void pointer. That pointer is what
    /// ReportEventW takes first and what DeregisterEventSource finally releases.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ReportEventW(void* p0, ushort p1, ushort p2, uint p3, void* p4, ushort p5, uint p6, char** p7, void* p8);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DeregisterEventSource(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* RegisterEventSourceW(char* p0, char* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// agv has two overloads, one with a message only and one with a message plus an exception. acb
    /// uses the second to report a failed load.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void agv(string p0, System.Exception p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void agv(string p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void agw();

    /// <summary>
    /// aca passes two exceptions here: the original load failure first, then the one raised during
    /// its own cleanup.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void agx(System.Exception p0, System.Exception p1);

    /// <summary>
    /// This takes an EventHandler, the same signature abz has.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void agy(EventHandler p0);

    /// <summary>
    /// abx calls this only while sm is set.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void _cexit();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void terminate();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* _encoded_null();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memmove_s(void* p0, ulong p1, void* p2, ulong p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* aha(exception* p0);

    /// <summary>
    /// acq calls this with flags 0 on the handle stored in WCryptoProvider.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CryptReleaseContext(ulong p0, ulong p1);

    /// <summary>
    /// Crypto handles are carried as ulong in these imports, which is the same type acq and aei
    /// read from their structs.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int CryptDecrypt(ulong p0, ulong p1, int p2, uint p3, byte* p4, uint* p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CryptEncrypt(ulong p0, ulong p1, int p2, uint p3, byte* p4, uint* p5, uint p6);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CryptGenRandom(ulong p0, uint p1, byte* p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ahb(BorderMarker* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe BorderMarker* ahc(BorderMarker* p0, al* p1, int p2, al* p3, al* p4);

    /// <summary>
    /// The new context handle is written through the ulong pointer in the first argument.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CryptAcquireContextW(ulong* p0, char* p1, char* p2, uint p3, uint p4);

    /// <summary>
    /// Each WCR_ function returns a tag_WCR_Status.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe tag_WCR_Status WCR_Pbkdf2Compute(byte* p0, ulong p1, byte* p2, ulong p3, ulong p4, byte* p5, ulong p6);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe tag_WCR_Status WCR_AesEncrypt(tag_WCR_Aes* p0, tag_WCRI_Stream* p1, tag_WCRI_Stream* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe tag_WCR_Status WCR_StreamPosition(tag_WCRI_Stream* p0, ulong* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe tag_WCR_Status WCR_AesDecrypt(tag_WCR_Aes* p0, tag_WCRI_Stream* p1, tag_WCRI_Stream* p2);

    /// <summary>
    /// WCR_AesCreate and WCR_StreamCreateOnBuffer return their objects through the last,
    /// double-pointer argument. WCR_AesDestroy and WCR_StreamDestroy each take one back.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe tag_WCR_Status WCR_AesCreate(tag_WCR_AesCipherMode p0, tag_WCR_AesPaddingMode p1, byte* p2, ulong p3, byte* p4, ulong p5, tag_WCR_Aes** p6);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe tag_WCR_Status WCR_StreamCreateOnBuffer(void* p0, ulong p1, uint p2, tag_WCRI_Stream** p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe tag_WCR_Status WCR_StreamDestroy(tag_WCRI_Stream* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe tag_WCR_Status WCR_AesDestroy(tag_WCR_Aes* p0);

    /// <summary>
    /// adp uses this to wipe key bytes. Unlike a plain memset, this wipe is not dropped by the
    /// optimiser even if the memory is freed right after.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* RtlSecureZeroMemory(void* p0, ulong p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern int _purecall();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* LocalFree(void* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _com_issue_error(int p0);

    /// <summary>
    /// aei calls this on the nonzero hash handle stored in WCryptoHash.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern int CryptDestroyHash(ulong p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int CryptDeriveKey(ulong p0, uint p1, ulong p2, uint p3, ulong* p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int CryptHashData(ulong p0, byte* p1, uint p2, uint p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int CryptCreateHash(ulong p0, uint p1, ulong p2, uint p3, ulong* p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int OleRun(IUnknown* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int CLSIDFromString(char* p0, _GUID* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _com_issue_errorex(int p0, IUnknown* p1, _GUID* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int CoInitialize(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int SafeArrayUnaccessData(tagSAFEARRAY* p0);

    /// <summary>
    /// SafeArrayAccessData locks the array and writes its data pointer through the void double
    /// pointer. Each successful call needs a matching SafeArrayUnaccessData before the array is
    /// destroyed.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int SafeArrayAccessData(tagSAFEARRAY* p0, void** p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe tagSAFEARRAY* SafeArrayCreateVector(ushort p0, int p1, uint p2);

    /// <summary>
    /// This treats the ao buffer as 260 wide characters and copies _Source into it, terminator
    /// included. A source of 260 characters or more does not fit, and the native call fails instead
    /// of writing past the buffer.
    /// </summary>
    internal unsafe static int wcscpy_s(ao* _Dest, char* _Source)
    {
        return wcscpy_s((char*)_Dest, 260uL, _Source);
    }

    internal unsafe static int wcscat_s(ao* _Dest, char* _Source)
    {
        // Appends into the same 260-character buffer as wcscpy_s. The combined length plus
        // terminator must fit in 260 chars or wcscat_s fails.
        return wcscat_s((char*)_Dest, 260uL, _Source);
    }


    internal unsafe static char* wcsstr(char* _Str, char* _SubStr) => alk(_Str, _SubStr);

    /// <summary>
    /// Writes the event id into the first four bytes of the TdmSecurityEvent and returns the same
    /// pointer, so the call can sit inside an expression. For example, xf(buf, id) yields buf with
    /// its leading int set to (int)id, and the rest of the struct is left untouched.
    /// </summary>
    internal unsafe static TdmSecurityEvent* xf(TdmSecurityEvent* i, TdmSecurityEvent.TdmEventId m)
    {
        *(int*)i = (int)m;
        return i;
    }

    /// <summary>
    /// The WspEventLog pointer is passed to aba as a TdmUtilCLib.EventLog, so aba reads this memory
    /// through the EventLog layout.
    /// </summary>
    internal unsafe static void xh(WspEventLog* i) => aba((TdmUtilCLib.EventLog*)i);

    /// <summary>
    /// The key handle lives in the first eight bytes of RegSettings, and zero there means no key is
    /// open. After RegCloseKey, the slot is zeroed so that a repeat call does nothing and that yz
    /// and zb afterwards take their no-key path and return 2.
    /// </summary>
    internal unsafe static void xk(RegSettings* i)
    {
        ulong num = (ulong)(*(long*)i);
        if (num != 0)
        {
            RegCloseKey((HKEY__*)num);
            *(long*)i = 0L;
        }
    }

    /// <summary>
    /// This follows the same rule as xk, applied to the handle stored at the start of an
    /// ATL.CRegKey: close it only when it is nonzero, then zero the slot.
    /// </summary>
    internal unsafe static void xn(ATL.CRegKey* i)
    {
        ulong num = (ulong)(*(long*)i);
        if (num != 0)
        {
            RegCloseKey((HKEY__*)num);
            *(long*)i = 0L;
        }
    }

    /// <summary>
    /// Ignores its argument and returns 0. yp below does the same with 2 for a RegCommonPath.
    /// </summary>
    internal unsafe static ulong yj(RegFixedPath* i) => 0uL;

    internal unsafe static ulong yp(RegCommonPath* i) => 2uL;

    /// <summary>
    /// Puts a RegSettings into the no-key state by zeroing its handle slot, and returns the
    /// pointer. Run this first on fresh memory, because xk, yz and zb read whatever sits in that
    /// slot as a key handle.
    /// </summary>
    internal unsafe static RegSettings* yv(RegSettings* i)
    {
        *(long*)i = 0L;
        return i;
    }

    /// <summary>
    /// Deletes the subkey named by key under the open handle and returns RegDeleteKeyW's status.
    /// When no handle is open, it returns 2 without calling the registry.
    /// </summary>
    internal unsafe static int yz(RegSettings* i, ag* key)
    {
        if (*(long*)i != 0)
        {
            char* subKey = age(key);
            return RegDeleteKeyW((HKEY__*)(*(long*)i), subKey);
        }

        return 2;
    }

    /// <summary>
    /// Writes value as string data under name in the open key and returns RegSetValueExW's status.
    /// When no key is open, it returns 2 and the registry is not touched.
    /// </summary>
    internal unsafe static int zb(RegSettings* i, ag* name, ag* value)
    {
        if (*(long*)i != 0)
        {
            char* ptr;
            char* valueName = null;
            // An empty name leaves valueName null, so RegSetValueExW writes the key's default value
            // instead of a named one.
            if (!agg(name))
            {
                valueName = age(name);
            }

            // A null string from value is handed to zr with a fixed error code before any write is
            // tried.
            ptr = age(value);
            if (ptr == null)
            {
                zr(-2147467259);
            }

            // The size is in bytes and counts the terminator. lstrlenW counts UTF-16 units, so
            // "abc" gives (3 + 1) * 2 = 8 bytes. The data passed is the string's own memory,
            // reinterpreted as bytes.
            return RegSetValueExW((HKEY__*)(*(long*)i), valueName, 0u, 1u, (byte*)ptr, (uint)((lstrlenW(ptr) + 1) * 2));
        }

        return 2;
    }

    /// <summary>
    /// The element count is ignored: only the pointer reaches the native delete.
    /// </summary>
    internal unsafe static void zk(bz* i, ag* _Ptr, ulong __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Fills the slot at _Ptr from _Val through the two-ag form of agd, and does nothing when _Ptr
    /// is null. flag becomes true on both paths that finish normally, so the finally block reaches
    /// its delete call only when agd throws.
    /// </summary>
    internal unsafe static void zp(bz* i, ag* _Ptr, ag* _Val)
    {
        ag* ptr = _Ptr;
        bool flag = false;
        try
        {
            if (ptr == null)
            {
                flag = true;
                return;
            }

            agd(_Ptr, _Val);
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal unsafe static void delete(void* i, void* m)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsFrench()
    {
        // Takes the first two letters of the current culture name in lower case, so "fr-CA" gives
        // "fr". A name shorter than two characters, such as the invariant culture's empty name, is
        // padded with spaces and matches no language.
        string name = System.Globalization.CultureInfo.CurrentCulture.Name.PadRight(2).Substring(0, 2).ToLower();
        int m;
        // Both letters must match after lower-casing. So "FR-fr" and "fr-CA" pass, while "fy-NL"
        // fails on the second letter.
        if (name[0] == 'f' && name[1] == 'r')
        {
            m = 1;
        }
        else
        {
            m = 0;
        }
        return (byte)m != 0;
    }

    /// <summary>
    /// Returns true when the culture's two-letter prefix is one of the seventeen codes tested
    /// below. Any other language gives false. For example, "de-AT" matches through "de" and "ja-JP"
    /// matches nothing. "fr" is in the list, so every culture for which IsFrench returns true also
    /// passes here.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool aaf()
    {
        // Same two-letter prefix rule as IsFrench, with the same padding of a name shorter than two
        // characters.
        string name = System.Globalization.CultureInfo.CurrentCulture.Name.PadRight(2).Substring(0, 2).ToLower();
        int m;
        if ((name[0] == 'c' && name[1] == 's')
            || (name[0] == 'd' && name[1] == 'a')
            || (name[0] == 'd' && name[1] == 'e')
            || (name[0] == 'e' && name[1] == 'n')
            || (name[0] == 'e' && name[1] == 's')
            || (name[0] == 'f' && name[1] == 'i')
            || (name[0] == 'f' && name[1] == 'r')
            || (name[0] == 'i' && name[1] == 't')
            || (name[0] == 'n' && name[1] == 'b')
            || (name[0] == 'n' && name[1] == 'l')
            || (name[0] == 'n' && name[1] == 'n')
            || (name[0] == 'n' && name[1] == 'o')
            || (name[0] == 'p' && name[1] == 'l')
            || (name[0] == 'p' && name[1] == 't')
            || (name[0] == 'r' && name[1] == 'o')
            || (name[0] == 's' && name[1] == 'v')
            || (name[0] == 't' && name[1] == 'r'))
        {
            m = 1;
        }
        else
        {
            m = 0;
        }
        return (byte)m != 0;
    }

    /// <summary>
    /// Hands the pointer stored in the first eight bytes of cf to the native delete. Unlike xk and
    /// aat, it leaves that slot unchanged, so each cf must go through this only once.
    /// </summary>
    internal unsafe static void aaj(cf* i)
    {
        delete((void*)(*(long*)i));
    }

    /// <summary>
    /// The FILE handle sits in the first eight bytes of SimpleFile. A nonzero handle is closed and
    /// the slot is then zeroed, so a second call finds zero and does nothing.
    /// </summary>
    internal unsafe static void aat(SecuredConfig.SimpleFile* i)
    {
        ulong num = (ulong)(*(long*)i);
        if (0uL != num)
        {
            fclose((_iobuf*)num);
            *(long*)i = 0L;
        }
    }

    /// <summary>
    /// Passes aay's address to _atexit_m; aay itself is not called here.
    /// </summary>
    internal unsafe static void aax()
    {
        _atexit_m(&aay);
    }

    /// <summary>
    /// Returns true when __native_dllmain_reason is still uint.MaxValue, when
    /// __native_vcclrit_reason differs from uint.MaxValue, or when the dllmain reason is neither 0
    /// nor 1. It returns false only when the dllmain reason is 0 or 1 and the vcclrit reason is
    /// still uint.MaxValue.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool abh()
    {
        int m;
        int t;
        int i;
        if (__native_dllmain_reason != uint.MaxValue)
        {
            m = 1;
        }
        else
        {
            m = 0;
        }

        if ((byte)m == 0)
        {
            return true;
        }

        if (__native_vcclrit_reason != uint.MaxValue)
        {
            t = 1;
        }
        else
        {
            t = 0;
        }

        if ((byte)t != 0)
        {
            return true;
        }

        // Example: a dllmain reason of 1, with the vcclrit reason at uint.MaxValue, reaches this
        // test and yields false. A reason of 2 yields true.
        if (__native_dllmain_reason != 1 && __native_dllmain_reason != 0)
        {
            i = 1;
        }
        else
        {
            i = 0;
        }

        return (byte)i != 0;
    }

    /// <summary>
    /// Has the same cookie signature as abx and returns 0 without reading cookie.
    /// </summary>
    internal unsafe static int abi(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when abj holds and sf is still false, or when abk holds, si is false and native startup
    /// is still __uninitialized. &amp;&amp; binds tighter than ||, so each pair is tested as one
    /// group. abx clears sf and si and can reset the startup state, which lets this turn true
    /// again.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool abl()
    {
        int num;
        if ((abj() && !sf) || (abk() && !si && __native_startup_state == __enative_startup_state.__uninitialized))
        {
            num = 1;
        }
        else
        {
            num = 0;
        }

        return (byte)num != 0;
    }

    /// <summary>
    /// abm through abs each put one shared field back to its start value: 0 for the counters, false
    /// for rs and NotStarted for the Progress.State fields. Setting sd to 0 closes abz's gate.
    /// </summary>
    internal static void abm()
    {
        sd = 0;
    }

    /// <summary>
    /// Setting sb to 0 re-arms abz's latch, so the next abz call that passes the sd gate runs the
    /// exit work again.
    /// </summary>
    internal static void abn()
    {
        sb = 0;
    }

    internal static void abo()
    {
        rs = false;
    }

    internal static void abp()
    {
        rq = Progress.State.NotStarted;
    }

    internal static void abq()
    {
        ry = Progress.State.NotStarted;
    }

    internal static void abr()
    {
        sg = Progress.State.NotStarted;
    }

    internal static void abs()
    {
        rv = Progress.State.NotStarted;
    }

    /// <summary>
    /// aca reaches _app_exit_callback through this method, while abz calls it directly.
    /// </summary>
    internal static void abw()
    {
        _app_exit_callback();
    }


    /// <summary>
    /// Runs the exit callback and clears sf. When sm is set, it also runs the C runtime's _cexit,
    /// puts the native startup state back to __uninitialized and clears sm, so a repeat call skips
    /// that block. si is cleared last, and cookie is not read.
    /// </summary>
    internal unsafe static int abx(void* cookie)
    {
        _exit_callback();
        sf = false;
        if (sm)
        {
            _cexit();
            // Going back to __uninitialized lets the second condition in abl hold again once si is
            // false.
            __native_startup_state = __enative_startup_state.__uninitialized;
            sm = false;
        }

        si = false;
        return 0;
    }

    /// <summary>
    /// Has the EventHandler signature, matching agy's parameter type, and ignores both arguments.
    /// ReliabilityContract and PrePrepareMethod have the runtime prepare the method ahead of time,
    /// so it can run inside a constrained execution region without first needing JIT work.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void abz(object source, EventArgs arguments)
    {
        // The work runs only while sd is nonzero, and only for the caller that flips sb from 0 to
        // 1. Interlocked.Exchange makes that test and set atomic, so two threads racing here
        // cannot both run the callback.
        if (sd != 0 && Interlocked.Exchange(ref sb, 1) == 0)
        {
            // sj is decremented before the callback runs, and aby follows only when the count
            // reaches zero. For example, sj going from 1 to 0 runs aby, while 2 to 1 does not.
            bool flag = Interlocked.Decrement(ref sj) == 0;
            _app_exit_callback();
            if (flag)
            {
                aby();
            }
        }
    }

    /// <summary>
    /// acb calls this when loading fails after sj was incremented. It gives that increment back,
    /// runs the exit callback through abw and calls aby when the count reaches zero. An exception
    /// thrown during this cleanup goes to agx together with the original failure, innerException,
    /// and is not rethrown here.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal unsafe static void aca(LanguageSupport* i, System.Exception innerException)
    {
        try
        {
            // If acb raised sj from 0 to 1, the decrement returns 0 and aby runs.
            bool flag = Interlocked.Decrement(ref sj) == 0;
            abw();
            if (flag)
            {
                aby();
            }
        }
        catch (System.Exception ex)
        {
            agx(innerException, ex);
        }
    }

    /// <summary>
    /// Stores the load-failure message in the handle at i, increments sj and then calls abv. The
    /// increment sits in an empty try with the work in finally, because a finally block is not cut
    /// short by a thread abort; that keeps the counter change and flag in step.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal unsafe static void acb(LanguageSupport* i)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            acd((da*)i, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref sj);
                flag = true;
            }

            abv(i);
        }
        catch (System.Exception ex)
        {
            // The increment is undone only if it happened, which keeps sj balanced when the
            // failure came before it.
            if (flag)
            {
                aca(i, ex);
            }

            // ace reads back the message stored earlier, so agv receives that text together with
            // the exception.
            agv(ace((da*)i), ex);
        }
    }

    /// <summary>
    /// The first eight bytes of LanguageSupport hold a GCHandle stored as an IntPtr. This frees the
    /// handle and zeroes the slot, so acd and ace must not be called on the struct afterwards.
    /// </summary>
    internal unsafe static void acc(LanguageSupport* i)
    {
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)(IntPtr)(*(long*)i);
        gCHandle.Free();
        *(long*)i = 0L;
    }

    /// <summary>
    /// Replaces the handle's target with t and returns i, so the call can be chained, as in acb.
    /// The slot must hold a live handle; acc frees it and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static da* acd(da* i, string t)
    {
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)(IntPtr)(*(long*)i);
        gCHandle.Target = t;
        return i;
    }

    /// <summary>
    /// Returns the handle's target as a string. A null target gives null, and a target of another
    /// type makes the cast throw InvalidCastException.
    /// </summary>
    internal unsafe static string ace(da* i)
    {
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)(IntPtr)(*(long*)i);
        return (string)gCHandle.Target;
    }

    /// <summary>
    /// Releases the crypto context whose handle sits in the first eight bytes of WCryptoProvider,
    /// passing flags 0. The slot is left unchanged, so each provider must be released only once.
    /// </summary>
    internal unsafe static void acq(WCryptoProvider* i)
    {
        ulong num = (ulong)(*(long*)i);
        if (num != 0)
        {
            CryptReleaseContext(num, 0uL);
        }
    }

    /// <summary>
    /// As in zk, the count is ignored and only the pointer is freed.
    /// </summary>
    internal unsafe static void acy(bm* i, byte* _Ptr, ulong __unnamed001)
    {
        delete(_Ptr);
    }


    /// <summary>
    /// Zeroes the key pointer, so that adp later sees nothing to wipe or release. Run it on fresh
    /// memory before ado or adp.
    /// </summary>
    internal unsafe static WDesCryptoProvider* adn(WDesCryptoProvider* i)
    {
        *(long*)i = 0L;
        return i;
    }

    internal unsafe static void ado(WDesCryptoProvider* i)
    {
        adp(i);
    }

    /// <summary>
    /// The first eight bytes hold a pointer to a key block. The block's first 8 bytes are wiped
    /// before afx receives the pointer, so those key bytes are cleared before the block is handed
    /// on. The slot itself is not reset, so a second call would wipe and pass the same pointer
    /// again.
    /// </summary>
    internal unsafe static void adp(WDesCryptoProvider* i)
    {
        ulong num = (ulong)(*(long*)i);
        if (num != 0)
        {
            RtlSecureZeroMemory((void*)num, 8uL);
            afx((void*)(*(long*)i));
        }
    }

    /// <summary>
    /// Destroys the hash whose handle sits in the first eight bytes of WCryptoHash when that handle
    /// is nonzero. The slot is not cleared, so this must run once per hash.
    /// </summary>
    internal unsafe static void aei(WCryptoHash* i)
    {
        ulong num = (ulong)(*(long*)i);
        if (num != 0)
        {
            CryptDestroyHash(num);
        }
    }

    /// <summary>
    /// Overwrites every element of buffer with bytes from the cryptographic random number
    /// generator. An empty array is left as it is, and a null array makes GetBytes throw
    /// ArgumentNullException.
    /// </summary>
    internal static void GetRandomBytes(byte[] buffer)
    {
        new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(buffer);
    }

    /// <summary>
    /// The count is ignored, as in zk and acy, and only the pointer reaches the native delete.
    /// </summary>
    internal unsafe static void afq(ec* i, SimpleASN1** _Ptr, ulong __unnamed001)
    {
        delete(_Ptr);
    }
}

// The interfaces, coclass interfaces, events and enums of the TPM platform manager's type library
// that its classes implement and take.
namespace Interop.TrustedPlatformManager
{
  using System;
  using System.Threading;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  public enum ST_TYPE
  {
  }

  public enum PLATFORM_MANAGER_ERRORS
  {
  }

  [Guid("CD594562-3AEB-4DB6-A227-FB70BFDD35B1")]
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  [TypeLibType((short)4096)]
  public interface IPlatformManagerEvents
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void OwnershipTaken();
  }

  [ComVisible(false)]
  public delegate void IPlatformManagerEvents_OwnershipTakenEventHandler();

  [ComEventInterface(typeof(IPlatformManagerEvents), typeof(IPlatformManagerEvents_EventProvider))]
  [ComVisible(false)]
  [TypeLibType((short)16)]
  public interface IPlatformManagerEvents_Event
  {
    event IPlatformManagerEvents_OwnershipTakenEventHandler OwnershipTaken;
  }

  internal sealed partial class IPlatformManagerEvents_EventProvider
  {
    event IPlatformManagerEvents_OwnershipTakenEventHandler IPlatformManagerEvents_Event.OwnershipTaken
    {
      add { add_OwnershipTaken(value); }
      remove { remove_OwnershipTaken(value); }
    }

    /// <summary>
    /// Unadvises every sink still connected and releases the connection point.
    /// </summary>
#pragma warning disable 465
    private void Finalize()
    {
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint != null)
        {
          foreach (IPlatformManagerEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
          {
            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
          }
          Marshal.ReleaseComObject(m_ConnectionPoint);
          m_ConnectionPoint = null;
          m_aEventSinkHelpers = null;
        }
      }
      finally
      {
        Monitor.Exit(this);
      }
    }
#pragma warning restore 465
  }

  [Guid("A15D092D-A6A1-4831-9C3F-195BF3C8424E")]
  [ComImport]
  [CoClass(typeof(CDelegationClass))]
  public interface CDelegation : IDelegation
  {
  }

  [Guid("455A0075-D348-43B5-9162-6B52DBC18EA6")]
  [ComImport]
  [CoClass(typeof(CDelegationCollectionClass))]
  public interface CDelegationCollection : IDelegationCollection
  {
  }

  [Guid("3990212F-D7E4-4D91-B19F-2A52833C2DB6")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IDelegationEnum
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    CDelegation Next();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    void Reset();
  }

  [Guid("3990212F-D7E4-4D91-B19F-2A52833C2DB6")]
  [ComImport]
  [CoClass(typeof(CDelegationEnumClass))]
  public interface CDelegationEnum : IDelegationEnum
  {
  }

  [Guid("B29DCE51-3042-4461-B24B-382073CF2C13")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IDelegationStoreManager
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    void DownloadDelegation([In][MarshalAs(UnmanagedType.BStr)] string id, [MarshalAs(UnmanagedType.BStr)][Out] out string response);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    void UploadDelegation([In][MarshalAs(UnmanagedType.BStr)] string Delegator, [In][MarshalAs(UnmanagedType.BStr)] string Delegatee, [In][MarshalAs(UnmanagedType.BStr)] string inUUID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(3)]
    void QueryDelegations([In] int max, [MarshalAs(UnmanagedType.BStr)][Out] out string response);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(6)]
    void DeleteDelegation([In][MarshalAs(UnmanagedType.BStr)] string UUID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(7)]
    void Dummy([In] DELEGATION_STORE_ERRORS error);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(8)]
    void CreateDelegationStore([In][MarshalAs(UnmanagedType.BStr)] string location);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(9)]
    void FindDelegation([In][MarshalAs(UnmanagedType.BStr)] string id, [MarshalAs(UnmanagedType.BStr)][Out] out string Delegatee, [MarshalAs(UnmanagedType.BStr)][Out] out string Delegator, [MarshalAs(UnmanagedType.BStr)][Out] out string storageTime);
  }

  [Guid("B29DCE51-3042-4461-B24B-382073CF2C13")]
  [ComImport]
  [CoClass(typeof(CDelegationStoreManagerClass))]
  public interface CDelegationStoreManager : IDelegationStoreManager
  {
  }

  [Guid("83E8721D-4195-4F4A-A043-5D699D97C67B")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IDictionaryAttack
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    void EnableWarning();

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void DisableWarning();
  }

  [Guid("83E8721D-4195-4F4A-A043-5D699D97C67B")]
  [ComImport]
  [CoClass(typeof(CDictionaryAttackClass))]
  public interface CDictionaryAttack : IDictionaryAttack
  {
  }

  [Guid("3E693F8C-6ECD-4D57-B908-F031B82B1154")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IDelegationManager
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(1)]
    CDelegation CreateDelegation(
              [In] ST_TYPE st,
              [In] ulong ordinal,
              [In][MarshalAs(UnmanagedType.BStr)] string label,
              [In][MarshalAs(UnmanagedType.BStr)] string Delegatee,
              [In][MarshalAs(UnmanagedType.BStr)] string Delegator);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    void DeleteDelegation(
              [In][MarshalAs(UnmanagedType.Interface)] CDelegation @delegate);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(3)]
    CDelegationCollection GetDelegationCollection();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    void Dispose();

    [DispId(5)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int CheckTPMOwnerPassword();
  }

  [Guid("3E693F8C-6ECD-4D57-B908-F031B82B1154")]
  [ComImport]
  [CoClass(typeof(CDelegationManagerClass))]
  public interface CDelegationManager : IDelegationManager
  {
  }

  [Guid("D6863B65-1FF3-47F7-852E-6D048363A1BF")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IDelegationManagerEx
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    CDelegation CreateDelegation(
              [In][MarshalAs(UnmanagedType.BStr)] string bstrOwnerPassword,
              [In][MarshalAs(UnmanagedType.BStr)] string bstrDelegationPassword,
              [In] ST_TYPE StorageType,
              [In] ulong ordinal,
              [In][MarshalAs(UnmanagedType.BStr)] string label,
              [In][MarshalAs(UnmanagedType.BStr)] string Delegatee,
              [In][MarshalAs(UnmanagedType.BStr)] string Delegator);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    void DeleteDelegation(
              [In][MarshalAs(UnmanagedType.BStr)] string UUID,
              [In][MarshalAs(UnmanagedType.BStr)] string bstrOwnerPassword);

    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    CDelegationCollection GetDelegationCollection();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    void Dispose();
  }

  [Guid("D6863B65-1FF3-47F7-852E-6D048363A1BF")]
  [ComImport]
  [CoClass(typeof(CDelegationManagerExClass))]
  public interface CDelegationManagerEx : IDelegationManagerEx
  {
  }

  [Guid("180D4E1A-6A97-4ED2-96D6-DA40AC77B5B8")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IPlatformManagerExEx
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void EnableTPM([In][MarshalAs(UnmanagedType.BStr)] string OwnerPassword, [In] bool bEnabled);
  }

  [Guid("180D4E1A-6A97-4ED2-96D6-DA40AC77B5B8")]
  [ComImport]
  [CoClass(typeof(CPlatformManagerExExClass))]
  public interface CPlatformManagerExEx : IPlatformManagerExEx
  {
  }

  [Guid("FC208201-71B6-4DE2-B47F-1247746E19F1")]
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IPlatformManagerExEx2
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool FIPSMode();
  }

  [Guid("42A0B9BC-8802-4EA0-9C98-EDEFD29DCC30")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IPlatformManagerEx3
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool IsAuthLockOut();

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void ResetAuthLockOut([In][MarshalAs(UnmanagedType.BStr)] string OwnerPassword);
  }

  [Guid("42A0B9BC-8802-4EA0-9C98-EDEFD29DCC30")]
  [ComImport]
  [CoClass(typeof(CPlatformManagerEx3Class))]
  public interface CPlatformManagerEx3 : IPlatformManagerEx3
  {
  }

  [Guid("49AF83A5-D0FB-4D11-BF82-8C804D887407")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IPlatformManager
  {
    [DispId(7)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void TakeOwnership();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(8)]
    void ChangeOwnership();

    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Dummy([In] PLATFORM_MANAGER_ERRORS Dummy);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(13)]
    void ClearOwnership();

    [DispId(14)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void ExtendPCR([In][MarshalAs(UnmanagedType.Struct)] object hash, [In][MarshalAs(UnmanagedType.Struct)] object pcrs);

    [DispId(15)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object ReadPCR([In][MarshalAs(UnmanagedType.Struct)] object pcrs);
  }

  [Guid("49AF83A5-D0FB-4D11-BF82-8C804D887407")]
  [ComImport]
  [CoClass(typeof(CPlatformManagerClass))]
  public interface CPlatformManager : IPlatformManager, IPlatformManagerEvents_Event
  {
  }

  [Guid("20787485-5306-441D-B7EA-C938B5C83E8F")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IPlatformManagerEx
  {
    [DispId(1)]
    bool Enabled
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(1)]
      get;
    }

    [DispId(2)]
    bool Activated
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(2)]
      get;
    }

    [DispId(3)]
    bool Owned
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(3)]
      get;
    }

    [DispId(9)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int TakeTpmOwnership();

    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int ChangeTpmOwnership();

    [DispId(11)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int ClearTpmOwnership();

    [DispId(12)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void TakeTpmOwnershipEx([In][MarshalAs(UnmanagedType.BStr)] string pwd);

    [DispId(13)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void ChangeTpmOwnershipEx([In][MarshalAs(UnmanagedType.BStr)] string old_pwd, [In][MarshalAs(UnmanagedType.BStr)] string new_pwd);

    [DispId(14)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool NeedsRestoreKeys();
  }

  [Guid("20787485-5306-441D-B7EA-C938B5C83E8F")]
  [ComImport]
  [CoClass(typeof(CPlatformManagerExClass))]
  public interface CPlatformManagerEx : IPlatformManagerEx
  {
  }

  [Guid("8D12F49F-65F5-44B9-B770-FD356A2FC179")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface ITPMOwnerPassword
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void IsAuthorizedForArchiving([In][MarshalAs(UnmanagedType.BStr)] string password, out bool authorized, out bool isDelegatePassword);
  }

  [Guid("8D12F49F-65F5-44B9-B770-FD356A2FC179")]
  [ComImport]
  [CoClass(typeof(CTPMOwnerPasswordClass))]
  public interface CTPMOwnerPassword : ITPMOwnerPassword
  {
  }

  [Guid("1F073929-3454-49C9-974A-ADBAFFF57883")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface ITrustedPlatformManager2
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetTpmVendorID();

    [DispId(2)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    string GetTssVendorID();
  }

  [Guid("1F073929-3454-49C9-974A-ADBAFFF57883")]
  [ComImport]
  [CoClass(typeof(CTrustedPlatformManager2Class))]
  public interface CTrustedPlatformManager2 : ITrustedPlatformManager2
  {
  }

  [Guid("63E0BE2C-CDB4-40B5-A03F-FD9115437F4F")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface ITrustedPlatformManagerW8
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void ChangeTPMOwnerAuth(
      [In][MarshalAs(UnmanagedType.BStr)] string old_pwd,
      [In] bool is_opwd_SHA1hashed,
      [In][MarshalAs(UnmanagedType.BStr)] string new_pwd,
      [In] bool is_npwd_SHA1hashed);
  }

  [Guid("63E0BE2C-CDB4-40B5-A03F-FD9115437F4F")]
  [ComImport]
  [CoClass(typeof(CTrustedPlatformManagerW8Class))]
  public interface CTrustedPlatformManagerW8 : ITrustedPlatformManagerW8
  {
  }
}

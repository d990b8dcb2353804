/*
 * Exposes COM classes and interfaces for platform ownership, PCR, lockout and delegation
 * operations to .NET callers, and connects the COM OwnershipTaken event to .NET delegates. Each
 * ComImport class carries a class ID, and the runtime forwards its extern InternalCall members to
 * the COM object, marshaling BStr strings, VARIANT objects and out parameters in both directions.
 * For events, the provider looks up the connection point on the first subscription and advises one
 * sink helper per handler. It keeps those helpers in a list so that each helper's cookie can be
 * unadvised on removal. The connection point is released when the last helper is removed.
 */
namespace Interop.TrustedPlatformManager
{
  using System;
  using System.Threading;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Sink object handed to the COM source through Advise. ClassInterfaceType.None stops the runtime
  /// from generating a class interface, so COM sees only IPlatformManagerEvents.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [TypeLibType(TypeLibTypeFlags.FHidden)]
  public sealed class IPlatformManagerEvents_SinkHelper : IPlatformManagerEvents
  {
    /// <summary>
    /// Handler to invoke when the source fires. add_OwnershipTaken sets it after Advise returns,
    /// and remove_OwnershipTaken compares it with Equals to find this helper.
    /// </summary>
    public IPlatformManagerEvents_OwnershipTakenEventHandler m_OwnershipTakenDelegate;
    /// <summary>
    /// Cookie returned by Advise. Unadvise needs the same value to detach this exact sink, so it is
    /// stored before the helper joins the list.
    /// </summary>
    public int m_dwCookie;

    /// <summary>
    /// Forwards the COM call to the stored handler. If no handler is set yet, it does nothing,
    /// which also covers a call that arrives between Advise and the handler assignment.
    /// </summary>
    public void OwnershipTaken()
    {
      if (m_OwnershipTakenDelegate != null)
      {
        m_OwnershipTakenDelegate();
        return;
      }
      return;
    }

    /// <summary>
    /// Internal, so only code in this assembly creates helpers. Both fields start empty and are
    /// filled after Advise succeeds.
    /// </summary>
    internal IPlatformManagerEvents_SinkHelper()
    {
      m_dwCookie = 0;
      m_OwnershipTakenDelegate = null;
    }
  }

  internal sealed partial class IPlatformManagerEvents_EventProvider : IPlatformManagerEvents_Event, IDisposable
  {
    /// <summary>
    /// Set from the constructor argument. Init asks it for the connection point, so it must be
    /// non-null before the first subscription.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
    /// <summary>
    /// Holds one helper per subscribed handler, in subscription order. It is null before the first
    /// add and again after the last remove.
    /// </summary>
    private System.Collections.ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// Null means not initialized. add_OwnershipTaken tests it to decide whether Init must run, and
    /// remove_OwnershipTaken sets it back to null after releasing the last connection.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// Finds the connection point for the interface ID built from the byte array below and creates
    /// an empty helper list. It runs under the lock taken by add_OwnershipTaken.
    /// </summary>
    private void Init()
    {
      System.Runtime.InteropServices.ComTypes.IConnectionPoint iConnectionPoint = null;
      Guid guid = new Guid(
          new Byte[]
              {
                  0x62,
                  0x45,
                  0x59,
                  0xcd,
                  0xeb,
                  0x3a,
                  0xb6,
                  0x4d,
                  0xa2,
                  0x27,
                  0xfb,
                  0x70,
                  0xbf,
                  0xdd,
                  0x35,
                  0xb1,
              });
      // FindConnectionPoint throws a COM exception if the object has no connection point for that
      // ID, and the subscription then never reaches Advise.
      m_ConnectionPointContainer.FindConnectionPoint(ref guid, out iConnectionPoint);
      m_ConnectionPoint = iConnectionPoint;
      // A fresh list is made each time Init runs. Remove clears the list and the connection point
      // together, so a later add starts from empty state.
      m_aEventSinkHelpers = new System.Collections.ArrayList();
      return;
    }

    public void add_OwnershipTaken(IPlatformManagerEvents_OwnershipTakenEventHandler pHandler)
    {
      // Locks on the provider instance, so concurrent add and remove calls run one at a time and
      // see the list and connection point together.
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null)
        {
          Init();
        }

        // A separate helper per handler lets each one be detached by its own cookie without
        // touching the others. For example, adding handlers A and B gives two helpers with two
        // cookies.
        IPlatformManagerEvents_SinkHelper iPlatformManagerEvents_SinkHelper = new IPlatformManagerEvents_SinkHelper();
        int cookie = 0;
        // Advise gives the sink to the COM source. If it throws, the helper is never added to the
        // list and the finally block still releases the lock.
        m_ConnectionPoint.Advise(iPlatformManagerEvents_SinkHelper, out cookie);

        iPlatformManagerEvents_SinkHelper.m_dwCookie = cookie;
        iPlatformManagerEvents_SinkHelper.m_OwnershipTakenDelegate = pHandler;
        m_aEventSinkHelpers.Add(iPlatformManagerEvents_SinkHelper);
      }
      finally
      {
        Monitor.Exit(this);
      }

      return;
    }

    /// <summary>
    /// Removes only the first helper whose handler equals pHandler and unadvises its cookie. A
    /// handler added twice needs two removes, and a handler that was never added is ignored.
    /// </summary>
    public void remove_OwnershipTaken(IPlatformManagerEvents_OwnershipTakenEventHandler pHandler)
    {
      Monitor.Enter(this);
      try
      {
        // The list is null before any add and after the last remove, so a remove at those times
        // does nothing.
        if (m_aEventSinkHelpers != null)
        {
          int index = 0;
          // count is read once before any removal and never updated. The loop breaks right after
          // RemoveAt, so it never indexes into the shortened list.
          int count = m_aEventSinkHelpers.Count;
          if (0 < count)
          {
            do
            {
              IPlatformManagerEvents_SinkHelper iPlatformManagerEvents_SinkHelper = (IPlatformManagerEvents_SinkHelper)m_aEventSinkHelpers[index];
              // Delegate Equals compares target and method, so a new delegate for the same method
              // on the same object matches the stored one.
              if ((iPlatformManagerEvents_SinkHelper.m_OwnershipTakenDelegate != null) && iPlatformManagerEvents_SinkHelper.m_OwnershipTakenDelegate.Equals(pHandler))
              {
                m_aEventSinkHelpers.RemoveAt(index);
                // Unadvise runs after RemoveAt, so the helper is already out of the list when its
                // cookie is detached.
                m_ConnectionPoint.Unadvise(iPlatformManagerEvents_SinkHelper.m_dwCookie);

                // count is the size before removal, so this branch runs only when the removed
                // helper was the last one. With A and B subscribed, removing A sees count 2 and
                // keeps the connection; removing B next sees count 1 and releases it.
                if (count <= 1)
                {
                  // Releases the runtime callable wrapper's reference to the connection point.
                  // Both fields are then cleared so that the next add runs Init again.
                  Marshal.ReleaseComObject(m_ConnectionPoint);
                  m_ConnectionPoint = null;
                  m_aEventSinkHelpers = null;
                }

                break;
              }

              index = index + 1;
            }
            while (index < count);
          }
        }
      }
      finally
      {
        Monitor.Exit(this);
      }

      return;
    }

    /// <summary>
    /// The cast throws InvalidCastException if pCPC does not implement IConnectionPointContainer. A
    /// null argument passes the cast and fails only later, in Init.
    /// </summary>
    public IPlatformManagerEvents_EventProvider(object pCPC)
    {
      m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pCPC;
    }

    /// <summary>
    /// Runs the finalization cleanup now and then tells the garbage collector not to run the
    /// finalizer, so the cleanup happens only once.
    /// </summary>
    public void Dispose()
    {
      Finalize();
      GC.SuppressFinalize(this);
      return;
    }
  }
  
  /// <summary>
  /// The class ID lets new CDelegationClass() create the COM object, and the runtime routes
  /// get_Ordinal to it. Its DispId of 6 matches the one on IDelegation.
  /// </summary>
  [ComImport]
  [TypeLibType((short)1026)]
  [ClassInterface(ClassInterfaceType.None)]
  [Guid("7DF4DA51-F7DC-44A7-AF9B-FDC91420DE0A")]
  public class CDelegationClass : IDelegation, CDelegation
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(6)]
    public virtual extern ulong get_Ordinal();
  }

  /// <summary>
  /// Item's argument is marshaled as a VARIANT, and Find takes a BStr string. Each method returns
  /// or accepts COM interface pointers wrapped by the runtime.
  /// </summary>
  [ComImport]
  [ClassInterface(ClassInterfaceType.None)]
  [TypeLibType((short)1026)]
  [Guid("11EEC70B-7A6F-423C-B0A0-F8B2018DAF1B")]
  public class CDelegationCollectionClass : IDelegationCollection, CDelegationCollection
  {
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610743809)]
    public virtual extern CDelegation Item([In][MarshalAs(UnmanagedType.Struct)] object v);

    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610743810)]
    public virtual extern CDelegationEnum Enum();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610743811)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern CDelegation Find([In][MarshalAs(UnmanagedType.BStr)] string UUID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610743812)]
    public virtual extern void Remove([In][MarshalAs(UnmanagedType.Interface)] CDelegation @delegate);
  }

  /// <summary>
  /// Results come back as BStr out parameters converted to .NET strings. Nothing in this class
  /// parses them.
  /// </summary>
  [ComImport]
  [ClassInterface(ClassInterfaceType.None)]
  [Guid("44A2CF3A-22A1-4827-9383-7F741586BDF1")]
  [TypeLibType((short)1026)]
  public class CDelegationStoreManagerClass : IDelegationStoreManager, CDelegationStoreManager
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    public virtual extern void DownloadDelegation([In][MarshalAs(UnmanagedType.BStr)] string id, [MarshalAs(UnmanagedType.BStr)][Out] out string response);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    public virtual extern void UploadDelegation([In][MarshalAs(UnmanagedType.BStr)] string Delegator, [In][MarshalAs(UnmanagedType.BStr)] string Delegatee, [In][MarshalAs(UnmanagedType.BStr)] string inUUID);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(3)]
    public virtual extern void QueryDelegations([In] int max, [MarshalAs(UnmanagedType.BStr)][Out] out string response);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(6)]
    public virtual extern void DeleteDelegation([In][MarshalAs(UnmanagedType.BStr)] string UUID);
    
    /// <summary>
    /// Takes a DELEGATION_STORE_ERRORS value, which ties that enum type to this COM signature.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(7)]
    public virtual extern void Dummy([In] DELEGATION_STORE_ERRORS error);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(8)]
    public virtual extern void CreateDelegationStore([In][MarshalAs(UnmanagedType.BStr)] string location);

    /// <summary>
    /// Returns three strings through out parameters in a single call, each converted from a BStr.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(9)]
    public virtual extern void FindDelegation([In][MarshalAs(UnmanagedType.BStr)] string id, [MarshalAs(UnmanagedType.BStr)][Out] out string Delegatee, [MarshalAs(UnmanagedType.BStr)][Out] out string Delegator, [MarshalAs(UnmanagedType.BStr)][Out] out string storageTime);
  }

  [Guid("CC041A1A-6E63-4628-B00C-C093379F6AD2")]
  [ComImport]
  [ClassInterface(ClassInterfaceType.None)]
  [TypeLibType((short)2)]
  public class CDictionaryAttackClass : IDictionaryAttack, CDictionaryAttack
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    public virtual extern void EnableWarning();

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void DisableWarning();
  }

  /// <summary>
  /// Four consecutive values, each one more than the one before. As 32-bit signed integers they are
  /// negative, so the high bit is set.
  /// </summary>
  public enum DELEGATION_STORE_ERRORS
  {
    DELEGATION_STORE_ERROR_NO_DELEGATION_STORE = -2147219456,
    DELEGATION_STORE_ERROR_GENERIC_ERROR = -2147219455,
    DELEGATION_STORE_ERROR_INVALID_STORE_LOCATION = -2147219454,
    DELEGATION_STORE_ERROR_INV_UUID = -2147219453,
  }

  /// <summary>
  /// Dispatch interface identified by its GUID. Its DispId of 6 is the same one CDelegationClass
  /// declares for get_Ordinal.
  /// </summary>
  [Guid("A15D092D-A6A1-4831-9C3F-195BF3C8424E")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IDelegation
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(6)]
    ulong get_Ordinal();
  }
  
  /// <summary>
  /// Interface counterpart of CDelegationCollectionClass. Its member DispIds match the class's
  /// members, so either path reaches the same COM method.
  /// </summary>
  [Guid("455A0075-D348-43B5-9162-6B52DBC18EA6")]
  [ComImport]
  [TypeLibType((short)4160)]
  public interface IDelegationCollection
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610743809)]
    [return: MarshalAs(UnmanagedType.Interface)]
    CDelegation Item([In][MarshalAs(UnmanagedType.Struct)] object v);

    [DispId(1610743810)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    CDelegationEnum Enum();

    [DispId(1610743811)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    CDelegation Find([In][MarshalAs(UnmanagedType.BStr)] string UUID);

    [DispId(1610743812)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Remove([In][MarshalAs(UnmanagedType.Interface)] CDelegation @delegate);
  }

  [ComImport]
  [TypeLibType((short)1026)]
  [Guid("E89872B9-2872-4316-9089-8034E893BE1F")]
  [ClassInterface(ClassInterfaceType.None)]
  public class CDelegationEnumClass : IDelegationEnum, CDelegationEnum
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern CDelegation Next();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    public virtual extern void Reset();
  }

  /// <summary>
  /// CheckTPMOwnerPassword returns an int straight from the COM object. Dispose here is the COM
  /// method with DispId 4; this class does not implement IDisposable.
  /// </summary>
  [ComImport]
  [TypeLibType((short)1026)]
  [Guid("2B30C3FA-E4F8-4602-AA1E-D566EE719352")]
  [ClassInterface(ClassInterfaceType.None)]
  public class CDelegationManagerClass : IDelegationManager, CDelegationManager
  {
    /// <summary>
    /// Strings are marshaled as BStr and ST_TYPE as its underlying value. The new delegation comes
    /// back as a CDelegation interface.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(1)]
    public virtual extern CDelegation CreateDelegation(
              [In] ST_TYPE st, 
              [In] ulong ordinal, 
              [In][MarshalAs(UnmanagedType.BStr)] string label, 
              [In][MarshalAs(UnmanagedType.BStr)] string Delegatee, 
              [In][MarshalAs(UnmanagedType.BStr)] string Delegator);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    public virtual extern void DeleteDelegation(
              [In][MarshalAs(UnmanagedType.Interface)] CDelegation @delegate);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(3)]
    public virtual extern CDelegationCollection GetDelegationCollection();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    public virtual extern void Dispose();

    [DispId(5)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern int CheckTPMOwnerPassword();
  }

  /// <summary>
  /// Passwords are passed as BStr arguments on each call, and the .NET wrapper keeps no copy of
  /// them.
  /// </summary>
  [Guid("6242D52B-4023-475D-9CA3-527CA76354D3")]
  [ComImport]
  [TypeLibType((short)2)]
  [ClassInterface(ClassInterfaceType.None)]
  public class CDelegationManagerExClass : IDelegationManagerEx, CDelegationManagerEx
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern CDelegation CreateDelegation(
              [In][MarshalAs(UnmanagedType.BStr)] string bstrOwnerPassword, 
              [In][MarshalAs(UnmanagedType.BStr)] string bstrDelegationPassword, 
              [In] ST_TYPE StorageType, 
              [In] ulong ordinal, 
              [In][MarshalAs(UnmanagedType.BStr)] string label, 
              [In][MarshalAs(UnmanagedType.BStr)] string Delegatee, 
              [In][MarshalAs(UnmanagedType.BStr)] string Delegator);

    /// <summary>
    /// Identifies the delegation by a UUID string rather than by object, unlike
    /// CDelegationManagerClass.DeleteDelegation.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    public virtual extern void DeleteDelegation(
              [In][MarshalAs(UnmanagedType.BStr)] string UUID, 
              [In][MarshalAs(UnmanagedType.BStr)] string bstrOwnerPassword);
    
    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern CDelegationCollection GetDelegationCollection();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    public virtual extern void Dispose();
  }

  /// <summary>
  /// Implements three interfaces on one COM object. EnableTPM passes the password and the bool flag
  /// as given.
  /// </summary>
  [Guid("96FEC49D-C17D-47A5-B6AE-FC1678B1F303")]
  [ComImport]
  [TypeLibType((short)2)]
  [ClassInterface(ClassInterfaceType.None)]
  public class CPlatformManagerExExClass : IPlatformManagerExEx, CPlatformManagerExEx, IPlatformManagerExEx2
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void EnableTPM([In][MarshalAs(UnmanagedType.BStr)] string OwnerPassword, [In] bool bEnabled);

    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern bool FIPSMode();
  }

  [Guid("7C69F79F-426C-41EC-90F1-896303CC13EC")]
  [ComImport]
  [ClassInterface(ClassInterfaceType.None)]
  [TypeLibType((short)2)]
  public class CPlatformManagerEx3Class : IPlatformManagerEx3, CPlatformManagerEx3
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern bool IsAuthLockOut();

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void ResetAuthLockOut([In][MarshalAs(UnmanagedType.BStr)] string OwnerPassword);
  }

  /// <summary>
  /// ComSourceInterfaces names the outgoing interface in a null-separated list that ends with a
  /// double null. It lets the runtime connect the OwnershipTaken event to the object's connection
  /// point.
  /// </summary>
  [Guid("9ED7A942-19F2-4B4E-A591-5F76FE2DBCD4")]
  [ComImport]
  [TypeLibType((short)2)]
  [ClassInterface(ClassInterfaceType.None)]
  [ComSourceInterfaces("Interop.TrustedPlatformManager.IPlatformManagerEvents\0\0")]
  public class CPlatformManagerClass : IPlatformManager, CPlatformManager, IPlatformManagerEvents_Event
  {
    [DispId(7)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void TakeOwnership();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(8)]
    public virtual extern void ChangeOwnership();

    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void Dummy([In] PLATFORM_MANAGER_ERRORS Dummy);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(13)]
    public virtual extern void ClearOwnership();
    
    /// <summary>
    /// Both arguments are marshaled as VARIANTs and converted by the runtime. ReadPCR returns its
    /// result the same way.
    /// </summary>
    [DispId(14)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void ExtendPCR([In][MarshalAs(UnmanagedType.Struct)] object hash, [In][MarshalAs(UnmanagedType.Struct)] object pcrs);

    [DispId(15)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    public virtual extern object ReadPCR([In][MarshalAs(UnmanagedType.Struct)] object pcrs);

    /// <summary>
    /// An extern event: add and remove have no managed body here and are supplied by the runtime
    /// for COM events.
    /// </summary>
    public virtual extern event IPlatformManagerEvents_OwnershipTakenEventHandler OwnershipTaken;
  }

  /// <summary>
  /// Enabled, Activated and Owned are read-only properties. Each read is a new call to the COM
  /// object, so values are not cached.
  /// </summary>
  [Guid("03F81CBA-B1F4-436D-938F-40589EE00A2A")]
  [ComImport]
  [TypeLibType((short)1026)]
  [ClassInterface(ClassInterfaceType.None)]
  public class CPlatformManagerExClass : IPlatformManagerEx, CPlatformManagerEx
  {
    [DispId(1)]
    public virtual extern bool Enabled
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(1)]
      get;
    }

    [DispId(2)]
    public virtual extern bool Activated
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(2)]
      get;
    }

    [DispId(3)]
    public virtual extern bool Owned
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(3)]
      get;
    }

    /// <summary>
    /// The int results of these three calls are returned unchanged from the COM object.
    /// </summary>
    [DispId(9)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern int TakeTpmOwnership();

    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern int ChangeTpmOwnership();

    [DispId(11)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern int ClearTpmOwnership();

    /// <summary>
    /// These Ex methods take passwords as BStr arguments and return nothing. The runtime turns a
    /// failing HRESULT into an exception.
    /// </summary>
    [DispId(12)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void TakeTpmOwnershipEx([In][MarshalAs(UnmanagedType.BStr)] string pwd);

    [DispId(13)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void ChangeTpmOwnershipEx([In][MarshalAs(UnmanagedType.BStr)] string old_pwd, [In][MarshalAs(UnmanagedType.BStr)] string new_pwd);
    
    [DispId(14)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern bool NeedsRestoreKeys();
  }

  /// <summary>
  /// Reports two separate bool results through out parameters rather than a return value.
  /// </summary>
  [Guid("9A377D3A-B33B-4E03-A0FC-7B0315790A62")]
  [ComImport]
  [TypeLibType((short)2)]
  [ClassInterface(ClassInterfaceType.None)]
  public class CTPMOwnerPasswordClass : ITPMOwnerPassword, CTPMOwnerPassword
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void IsAuthorizedForArchiving([In][MarshalAs(UnmanagedType.BStr)] string password, out bool authorized, out bool isDelegatePassword);
  }

  /// <summary>
  /// Both getters return their results as BStr strings converted to .NET strings.
  /// </summary>
  [Guid("71BA94EC-A2A5-4A8F-B5CE-77D47F8642F2")]
  [ComImport]
  [TypeLibType((short)2)]
  [ClassInterface(ClassInterfaceType.None)]
  public class CTrustedPlatformManager2Class : ITrustedPlatformManager2, CTrustedPlatformManager2
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    [return: MarshalAs(UnmanagedType.BStr)]
    public virtual extern string GetTpmVendorID();
    
    [DispId(2)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern string GetTssVendorID();
  }

  /// <summary>
  /// Each password has its own bool flag passed with it, so the old and new passwords can be
  /// flagged differently.
  /// </summary>
  [Guid("68FF3DE2-1B79-447D-B670-DD2B338C4971")]
  [ComImport]
  [TypeLibType((short)2)]
  [ClassInterface(ClassInterfaceType.None)]
  public class CTrustedPlatformManagerW8Class : ITrustedPlatformManagerW8, CTrustedPlatformManagerW8
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void ChangeTPMOwnerAuth(
      [In][MarshalAs(UnmanagedType.BStr)] string old_pwd, 
      [In] bool is_opwd_SHA1hashed, 
      [In][MarshalAs(UnmanagedType.BStr)] string new_pwd, 
      [In] bool is_npwd_SHA1hashed);
  }
}

namespace MigrationManager
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;
    
    /// <summary>
    ///     Class IMigrationManagerEvents_SinkHelper
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class IMigrationManagerEvents_SinkHelper : IMigrationManagerEvents
    {
        #region Constructors and Destructors
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="IMigrationManagerEvents_SinkHelper"/> class.
        /// </summary>
        internal IMigrationManagerEvents_SinkHelper()
        {
            // A new sink starts with no cookie and no handlers. The provider sets the cookie after
            // Advise and then sets exactly one of the two delegates.
            this.m_dwCookie = 0;
            this.m_KeyGeneratedDelegate = null;
            this.m_KeyAuthChangedDelegate = null;
        }

        #endregion
        
        #region Public Methods
        
        /// <summary>
        ///     The key generated.
        /// </summary>
        /// <param name="value">
        ///     The event value.
        /// </param>
        public void KeyGenerated(string value)
        {
            // Every sink on the connection point receives both events, but each sink carries only
            // one handler. This check makes a sink created for KeyAuthChanged ignore KeyGenerated,
            // and it also covers the gap between Advise and delegate assignment.
            if (this.m_KeyGeneratedDelegate != null)
            {
                this.m_KeyGeneratedDelegate(value);
            }
        }
        
        /// <summary>
        ///     The key auth changed.
        /// </summary>
        /// <param name="value">
        ///     The event value.
        /// </param>
        public void KeyAuthChanged(string value)
        {
            // Same filter as in KeyGenerated: a sink created for KeyGenerated has no
            // KeyAuthChanged delegate and ignores this event.
            if (this.m_KeyAuthChangedDelegate != null)
            {
                this.m_KeyAuthChangedDelegate(value);
            }
        }

        #endregion
        
        #region Fields
        
        /// <summary>
        ///     The m_ key generated delegate.
        /// </summary>
        public IMigrationManagerEvents_KeyGeneratedEventHandler m_KeyGeneratedDelegate;
        
        /// <summary>
        ///     The m_ key auth changed delegate.
        /// </summary>
        public IMigrationManagerEvents_KeyAuthChangedEventHandler m_KeyAuthChangedDelegate;
        
        /// <summary>
        ///     The m_dw cookie.
        /// </summary>
        public int m_dwCookie;

        #endregion
    }
    
    /// <summary>
    ///     Class IMigrationManagerEvents_EventProvider
    /// </summary>
    internal sealed partial class IMigrationManagerEvents_EventProvider : IMigrationManagerEvents_Event, IDisposable
    {
        #region Constructors and Destructors
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="IMigrationManagerEvents_EventProvider"/> class.
        /// </summary>
        /// <param name="connectionPointContainer">
        ///     The connection point container.
        /// </param>
        public IMigrationManagerEvents_EventProvider(object connectionPointContainer)
        {
            // The cast throws InvalidCastException here if the object does not implement
            // IConnectionPointContainer. No connection point is requested until the first add.
            this.m_ConnectionPointContainer = (IConnectionPointContainer)connectionPointContainer;
        }

        #endregion
        
        #region Public Methods
        
        /// <summary>
        ///     The add_ key generated.
        /// </summary>
        /// <param name="handler">
        ///     The handler.
        /// </param>
        public void add_KeyGenerated(IMigrationManagerEvents_KeyGeneratedEventHandler handler)
        {
            // Adds and removes for both events all lock on the provider instance itself. They
            // serialise against each other, so Init runs at most once for each open connection
            // point.
            Monitor.Enter(this);
            try
            {
                // The connection point is looked up lazily on the first subscription. It is looked
                // up again after the last unsubscribe has released it.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                
                // Each subscription gets its own sink and cookie, even when the same handler is
                // added twice. Each add therefore needs its own matching remove.
                var sinkHelper = new IMigrationManagerEvents_SinkHelper();
                var num = 0;
                // Advise runs before the delegate is attached, so a KeyGenerated callback that
                // arrives in this gap finds a null delegate in the sink and is dropped rather than
                // throwing.
                this.m_ConnectionPoint.Advise(sinkHelper, out num);
                // Kept on the sink so remove can hand the same cookie to Unadvise.
                sinkHelper.m_dwCookie = num;
                sinkHelper.m_KeyGeneratedDelegate = handler;
                // Only reached when Advise succeeded, so every sink in the list holds a cookie
                // from this connection point.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                // Exit sits in finally, so the lock is released even when Init, Advise or Add
                // throws.
                Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///     The remove_ key generated.
        /// </summary>
        /// <param name="handler">
        ///     The handler.
        /// </param>
        public void remove_KeyGenerated(IMigrationManagerEvents_KeyGeneratedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                // The list is null before the first add and after the last sink has been removed.
                // In that state, or when the handler was never added, remove changes nothing.
                if (this.m_aEventSinkHelpers != null)
                {
                    var count = this.m_aEventSinkHelpers.Count;
                    var index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IMigrationManagerEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                            // Delegate equality compares target and method, so only the first sink
                            // holding an equal handler is removed. A second subscription of the
                            // same handler stays until another remove. A sink made for
                            // KeyAuthChanged has a null delegate here and is skipped.
                            if (sinkHelper.m_KeyGeneratedDelegate != null &&
                                sinkHelper.m_KeyGeneratedDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                // This is the cookie Advise returned for this sink; Unadvise stops
                                // the component from calling this sink.
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // count was read before RemoveAt, so count > 1 means other sinks
                                // are still advised and the shared connection point must stay open
                                // for them.
                                if (count > 1)
                                {
                                    // Stop right after the removal, because the list has shifted
                                    // and count is stale.
                                    break;
                                }

                                // Only reached when the removed sink was the last one. Releasing
                                // the connection point and nulling both fields returns the
                                // provider to its starting state, so the next add runs Init again
                                // instead of advising on a released object.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }

                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///     The add_ key auth changed.
        /// </summary>
        /// <param name="handler">
        ///     The handler.
        /// </param>
        public void add_KeyAuthChanged(IMigrationManagerEvents_KeyAuthChangedEventHandler handler)
        {
            // Same instance lock as the other add and remove methods, so subscriptions to both
            // events serialise together.
            Monitor.Enter(this);
            try
            {
                // Shares the connection point with KeyGenerated subscriptions; whichever event is
                // subscribed first triggers Init.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                
                var sinkHelper = new IMigrationManagerEvents_SinkHelper();
                var num = 0;
                // As in add_KeyGenerated, Advise precedes the delegate assignment, and the null
                // check in KeyAuthChanged covers the gap.
                this.m_ConnectionPoint.Advise(sinkHelper, out num);
                sinkHelper.m_dwCookie = num;
                // Only the KeyAuthChanged delegate is set, so this sink ignores KeyGenerated.
                sinkHelper.m_KeyAuthChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                // Released in finally so a throwing Init or Advise does not leave the provider
                // locked.
                Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///     The remove_ key auth changed.
        /// </summary>
        /// <param name="handler">
        ///     The handler.
        /// </param>
        public void remove_KeyAuthChanged(IMigrationManagerEvents_KeyAuthChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                // Null list means nothing is advised; removing then is a no-op.
                if (this.m_aEventSinkHelpers != null)
                {
                    var count = this.m_aEventSinkHelpers.Count;
                    var index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IMigrationManagerEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                            // A sink made for KeyGenerated has a null delegate here and is
                            // skipped. Only the first equal handler is removed.
                            if (sinkHelper.m_KeyAuthChangedDelegate != null &&
                                sinkHelper.m_KeyAuthChangedDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // count predates the removal, so a value above one means other
                                // sinks still use the connection point.
                                if (count > 1)
                                {
                                    // Stop right after the removal, because the list has shifted
                                    // and count is stale.
                                    break;
                                }

                                // The last sink is gone: release the connection point and clear
                                // both fields so the next add starts over with Init.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }

                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///     The dispose.
        /// </summary>
        public void Dispose()
        {
            // The finalizer's work runs directly here. SuppressFinalize afterwards keeps the
            // garbage collector from running it again for this object.
            this.Finalize();
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods
        
        /// <summary>
        ///     The init.
        /// </summary>
        private void Init()
        {
            IConnectionPoint ppCP = null;
            // Guid(byte[]) requires exactly 16 bytes; these identify the source interface
            // requested from the container.
            var guid = new Guid(new byte[]
                            {
                                0x6e, 0xcc, 0x4b, 0x39, 0x19, 0xc, 0x8f, 0x46, 0x81, 0x21, 0x5d, 0x3f, 0xd1, 0x3f, 0xe, 
                                0x5b
                            });
            
            // A failing HRESULT surfaces as an exception here, before either field is assigned.
            // The provider then stays uninitialised and the next add tries again.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
            // The connection point and the sink list are set together. The add path relies on a
            // non-null connection point meaning a non-null list.
            this.m_ConnectionPoint = ppCP;
            // A fresh list is created on every Init, so sinks from an earlier, released connection
            // point are never mixed with new ones.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        #endregion

        #region Fields
        
        /// <summary>
        ///     The m_ connection point container.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        ///     The m_a event sink helpers.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        ///     The m_ connection point.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        #endregion
    }
    
    /// <summary>
    ///     Class CEndorsementKeyClass
    /// </summary>
    [ComImport]
    [Guid("C598722C-A20E-4CE6-A218-968A27AC7725")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CEndorsementKeyClass : ITrustedKey, CEndorsementKey
    {
        /// <summary>
        ///     The CreateNew.
        /// </summary>
        /// <returns>
        ///     ITrustedKey.
        /// </returns>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKey CreateNew();

        /// <summary>
        ///     The Certify.
        /// </summary>
        /// <param name="tkCertifier">
        ///     The tk Certifier.
        /// </param>
        /// <param name="pswd">
        ///     The pswd.
        /// </param>
        [DispId(17), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Certify(
            [In, MarshalAs(UnmanagedType.Interface)] ITrustedKey tkCertifier, 
            [In, MarshalAs(UnmanagedType.BStr)] string pswd);

        /// <summary>
        ///     The Dummy.
        /// </summary>
        /// <param name="error">
        ///     The error.
        /// </param>
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Dummy([In] TK_TCGLIB_ERRORS error);
    }
    
    /// <summary>
    ///     Class CManagerClass
    /// </summary>
    [ComImport]
    [ComSourceInterfaces("MigrationManager.IMigrationManagerEvents\0\0")]
    [Guid("DC7F166E-9074-4AE1-9894-57E993A553EF")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CManagerClass : IManager, CManager, IMigrationManagerEvents_Event, IManager2, IMonitorThread
    {
        /// <summary>
        ///     The ImportMigrationPackage.
        /// </summary>
        /// <param name="tk">
        ///     The tk.
        /// </param>
        /// <param name="mp">
        ///     The mp.
        /// </param>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ImportMigrationPackage(
            [In, MarshalAs(UnmanagedType.Interface)] ITrustedKey tk, 
            [In, MarshalAs(UnmanagedType.Interface)] CMigrationPackage mp);

        /// <summary>
        ///     The ExportMigrationPackage.
        /// </summary>
        /// <param name="UUID">
        ///     The UUID.
        /// </param>
        /// <param name="Label">
        ///     The Label.
        /// </param>
        /// <param name="flags">
        ///     The flags.
        /// </param>
        /// <returns>
        ///     CMigrationPackage.
        /// </returns>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CMigrationPackage ExportMigrationPackage(
            [In, MarshalAs(UnmanagedType.BStr)] string UUID, 
            [In, MarshalAs(UnmanagedType.BStr)] string Label, 
            [In] int flags);

        /// <summary>
        ///     The SetMigrationKey.
        /// </summary>
        /// <param name="type">
        ///     The type.
        /// </param>
        /// <param name="Blob">
        ///     The Blob.
        /// </param>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetMigrationKey(
            [In] MIGRATION_KEY_TYPE type, 
            [In, MarshalAs(UnmanagedType.BStr)] string Blob);

        /// <summary>
        ///     The SetMigrationTicket.
        /// </summary>
        /// <param name="ticket">
        ///     The ticket.
        /// </param>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetMigrationTicket([In, MarshalAs(UnmanagedType.Interface)] CMigrationTicket ticket);

        /// <summary>
        ///     The SetMigrationKeyWithURL.
        /// </summary>
        /// <param name="type">
        ///     The type.
        /// </param>
        /// <param name="Blob">
        ///     The Blob.
        /// </param>
        /// <param name="URL">
        ///     The URL.
        /// </param>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetMigrationKeyWithURL(
            [In] MIGRATION_KEY_TYPE type, 
            [In, MarshalAs(UnmanagedType.BStr)] string Blob, 
            [In, MarshalAs(UnmanagedType.BStr)] string URL);

        /// <summary>
        ///     The ExportMigrationPackage2.
        /// </summary>
        /// <param name="tk">
        ///     The tk.
        /// </param>
        /// <param name="Label">
        ///     The Label.
        /// </param>
        /// <param name="flags">
        ///     The flags.
        /// </param>
        /// <returns>
        ///     CMigrationPackage.
        /// </returns>
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CMigrationPackage ExportMigrationPackage2(
            [In, MarshalAs(UnmanagedType.Interface)] ITrustedKey tk, 
            [In, MarshalAs(UnmanagedType.BStr)] string Label, 
            [In] int flags);

        /// <summary>
        ///     The GetTrustedKeyCollection.
        /// </summary>
        /// <returns>
        ///     ITrustedKeyCollection.
        /// </returns>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKeyCollection GetTrustedKeyCollection();

        /// <summary>
        ///     The GetMigrationTicketCollection.
        /// </summary>
        /// <returns>
        ///     CMigrationTicketCollection.
        /// </returns>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CMigrationTicketCollection GetMigrationTicketCollection();

        /// <summary>
        ///     The Dummy.
        /// </summary>
        /// <param name="error">
        ///     The error.
        /// </param>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Dummy([In] MIGRATION_MANAGER_ERRORS error);

        /// <summary>
        ///     The ExportPubKey.
        /// </summary>
        /// <param name="cert">
        ///     The cert.
        /// </param>
        /// <returns>
        ///     The public key.
        /// </returns>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ExportPubKey([In, MarshalAs(UnmanagedType.BStr)] string cert);

        /// <summary>
        ///     The SetMigrationKeyWithURLForAllUsers.
        /// </summary>
        /// <param name="type">
        ///     The type.
        /// </param>
        /// <param name="Blob">
        ///     The Blob.
        /// </param>
        /// <param name="URL">
        ///     The URL.
        /// </param>
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetMigrationKeyWithURLForAllUsers(
            [In] MIGRATION_KEY_TYPE type, 
            [In, MarshalAs(UnmanagedType.BStr)] string Blob, 
            [In, MarshalAs(UnmanagedType.BStr)] string URL);

        /// <summary>
        ///     The ImportMigrationPackageMakeNewUUID.
        /// </summary>
        /// <param name="tk">
        ///     The tk.
        /// </param>
        /// <param name="mp">
        ///     The mp.
        /// </param>
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ImportMigrationPackageMakeNewUUID(
            [In, MarshalAs(UnmanagedType.Interface)] ITrustedKey tk, 
            [In, MarshalAs(UnmanagedType.Interface)] CMigrationPackage mp);

        /// <summary>
        ///     The GetTrustedKeyCollection2.
        /// </summary>
        /// <returns>
        ///     ITrustedKeyCollection.
        /// </returns>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKeyCollection GetTrustedKeyCollection2();

        /// <summary>
        ///     The StartKeyFileMonitorThread.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void StartKeyFileMonitorThread();
    }
    
    /// <summary>
    ///     Class CMigrationPackageClass
    /// </summary>
    [ComImport]
    [Guid("7DABD7C6-6604-4D5F-934E-DCA6FCAFC6B1")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CMigrationPackageClass : IMigrationPackage, CMigrationPackage, ITrustedKeyCollection, ITrustedKeyEnum
    {
        /// <summary>
        ///     The GetKeyList.
        /// </summary>
        /// <returns>
        ///     ITrustedKeyCollection.
        /// </returns>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKeyCollection GetKeyList();

        /// <summary>
        ///     The Find.
        /// </summary>
        /// <param name="UUID">
        ///     The UUID.
        /// </param>
        /// <returns>
        ///     ITrustedKey.
        /// </returns>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKey Find([In, MarshalAs(UnmanagedType.BStr)] string UUID);

        /// <summary>
        ///     The Enum.
        /// </summary>
        /// <returns>
        ///     ITrustedKeyEnum.
        /// </returns>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKeyEnum Enum();

        /// <summary>
        ///     The Item.
        /// </summary>
        /// <param name="v">
        ///     The v.
        /// </param>
        /// <returns>
        ///     ITrustedKey.
        /// </returns>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKey Item([In, MarshalAs(UnmanagedType.Struct)] object v);

        /// <summary>
        ///     The Remove.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Remove([In, MarshalAs(UnmanagedType.Interface)] ITrustedKey key);

        /// <summary>
        ///     The Lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Lock();

        /// <summary>
        ///     The Unlock.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Unlock();

        /// <summary>
        ///     The Next.
        /// </summary>
        /// <returns>
        ///     ITrustedKey.
        /// </returns>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKey Next();

        /// <summary>
        ///     The Reset.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Reset();
    }
    
    /// <summary>
    ///     Class CMigrationPackageRequestClass
    /// </summary>
    [ComImport]
    [Guid("8AF0D04A-F6EE-4710-A194-A3DA38D23085")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CMigrationPackageRequestClass : IMigrationPackageRequest, CMigrationPackageRequest
    {
        /// <summary>
        ///     The CreateMigrationPackageRequest.
        /// </summary>
        /// <param name="signer">
        ///     The signer.
        /// </param>
        /// <param name="parent">
        ///     The parent.
        /// </param>
        /// <param name="certifyinfo">
        ///     The certifyinfo.
        /// </param>
        /// <param name="signature">
        ///     The signature.
        /// </param>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CreateMigrationPackageRequest(
            [In, MarshalAs(UnmanagedType.Interface)] ITrustedKey signer, 
            [In, MarshalAs(UnmanagedType.Interface)] ITrustedKey parent, 
            [MarshalAs(UnmanagedType.BStr)] out string certifyinfo, 
            [MarshalAs(UnmanagedType.BStr)] out string signature);
    }
    
    /// <summary>
    ///     Class CMigrationTicketCollectionClass
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E04F4262-69EF-4595-B9B8-415C7E82BCAE")]
    public class CMigrationTicketCollectionClass : IMigrationTicketCollection, CMigrationTicketCollection
    {
        /// <summary>
        ///     The Find.
        /// </summary>
        /// <param name="UUID">
        ///     The UUID.
        /// </param>
        /// <returns>
        ///     CMigrationTicket.
        /// </returns>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CMigrationTicket Find([In, MarshalAs(UnmanagedType.BStr)] string UUID);

        /// <summary>
        ///     The Enum.
        /// </summary>
        /// <returns>
        ///     CMigrationTicketEnum.
        /// </returns>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CMigrationTicketEnum Enum();

        /// <summary>
        ///     The Item.
        /// </summary>
        /// <param name="v">
        ///     The v.
        /// </param>
        /// <returns>
        ///     CMigrationTicket.
        /// </returns>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CMigrationTicket Item([In, MarshalAs(UnmanagedType.Struct)] object v);

        /// <summary>
        ///     The Remove.
        /// </summary>
        /// <param name="ticket">
        ///     The ticket.
        /// </param>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Remove([In, MarshalAs(UnmanagedType.Interface)] CMigrationTicket ticket);
    }
    
    /// <summary>
    ///     Class CMigrationTicketEnumClass
    /// </summary>
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D22642E7-A101-44C2-8718-9119FFB32C68")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CMigrationTicketEnumClass : IMigrationTicketEnum, CMigrationTicketEnum
    {
        /// <summary>
        ///     The Next.
        /// </summary>
        /// <returns>
        ///     CMigrationTicket.
        /// </returns>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CMigrationTicket Next();

        /// <summary>
        ///     The Reset.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Reset();
    }
    
    /// <summary>
    ///     Class CTrustedKeyClass
    /// </summary>
    [ComImport]
    [Guid("7A458BD6-3D9E-4F65-B96A-9BD825C73B69")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CTrustedKeyClass : ITrustedKey, CTrustedKey
    {
        /// <summary>
        ///     The CreateNew.
        /// </summary>
        /// <returns>
        ///     ITrustedKey.
        /// </returns>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKey CreateNew();

        /// <summary>
        ///     The Certify.
        /// </summary>
        /// <param name="tkCertifier">
        ///     The tk Certifier.
        /// </param>
        /// <param name="pswd">
        ///     The pswd.
        /// </param>
        [DispId(17), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Certify(
            [In, MarshalAs(UnmanagedType.Interface)] ITrustedKey tkCertifier, 
            [In, MarshalAs(UnmanagedType.BStr)] string pswd);

        /// <summary>
        ///     The Dummy.
        /// </summary>
        /// <param name="error">
        ///     The error.
        /// </param>
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Dummy([In] TK_TCGLIB_ERRORS error);
    }
    
    /// <summary>
    ///     Class CTrustedKeyCollectionClass
    /// </summary>
    [ComImport]
    [Guid("C5671AC7-A0EA-46E9-BC27-0E2BF5E6F7A6")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CTrustedKeyCollectionClass : ITrustedKeyCollection, CTrustedKeyCollection
    {
        /// <summary>
        ///     The Find.
        /// </summary>
        /// <param name="UUID">
        ///     The UUID.
        /// </param>
        /// <returns>
        ///     ITrustedKey.
        /// </returns>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKey Find([In, MarshalAs(UnmanagedType.BStr)] string UUID);

        /// <summary>
        ///     The Enum.
        /// </summary>
        /// <returns>
        ///     ITrustedKeyEnum.
        /// </returns>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKeyEnum Enum();

        /// <summary>
        ///     The Item.
        /// </summary>
        /// <param name="v">
        ///     The v.
        /// </param>
        /// <returns>
        ///     ITrustedKey.
        /// </returns>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKey Item([In, MarshalAs(UnmanagedType.Struct)] object v);

        /// <summary>
        ///     The Remove.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Remove([In, MarshalAs(UnmanagedType.Interface)] ITrustedKey key);

        /// <summary>
        ///     The Lock.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Lock();

        /// <summary>
        ///     The Unlock.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Unlock();
    }
    
    /// <summary>
    ///     Class CTrustedKeyEnumClass
    /// </summary>
    [ComImport]
    [Guid("1032AD10-FDA3-4020-B666-CE8AA599D802")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CTrustedKeyEnumClass : ITrustedKeyEnum, CTrustedKeyEnum
    {
        /// <summary>
        ///     The Next.
        /// </summary>
        /// <returns>
        ///     ITrustedKey.
        /// </returns>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ITrustedKey Next();

        /// <summary>
        ///     The Reset.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Reset();
    }
}

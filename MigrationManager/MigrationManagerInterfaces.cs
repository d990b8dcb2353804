/*
 * Declares managed views of a native COM component whose methods take and return migration
 * packages, migration keys and tickets, trusted keys, and collections and enumerators over keys
 * and tickets. Every interface here is a ComImport declaration with no managed body, so the
 * runtime forwards each call to the native object, finding the interface by the IID in its Guid
 * attribute. Collection interfaces hand out enumerators, and enumerators hand out single items,
 * which callers can then pass back into the manager's methods. The enums name the integer
 * arguments and result codes, and only their numeric values cross the boundary.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MigrationManager
{
	/// <summary>
	/// Dual interface with no InterfaceType attribute. Early-bound calls use vtable slots in
	/// declaration order after the IDispatch methods, while late-bound calls use the DispId values.
	/// Members must therefore not be reordered, inserted or renumbered unless the native interface
	/// changes the same way. PreserveSig is not set, so a failing result from any method is thrown
	/// as an exception rather than returned.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("B4B8A34A-82F5-44E5-A931-01976CE573C6")]
	[ComImport]
	public interface IManager
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void ImportMigrationPackage([In][MarshalAs(UnmanagedType.Interface)] ITrustedKey tk, [In][MarshalAs(UnmanagedType.Interface)] CMigrationPackage mp);

		/// <summary>
		/// UUID and Label are marshaled as BSTRs and flags as a 32-bit int. The returned interface
		/// pointer is wrapped in a runtime callable wrapper owned by the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CMigrationPackage ExportMigrationPackage([In][MarshalAs(UnmanagedType.BStr)] string UUID, [In][MarshalAs(UnmanagedType.BStr)] string Label, [In] int flags);

		/// <summary>
		/// type crosses the boundary as its underlying int, so for example KEYUUID arrives as 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void SetMigrationKey([In] MIGRATION_KEY_TYPE type, [In][MarshalAs(UnmanagedType.BStr)] string Blob);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
		void SetMigrationTicket([In][MarshalAs(UnmanagedType.Interface)] CMigrationTicket ticket);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
		void SetMigrationKeyWithURL([In] MIGRATION_KEY_TYPE type, [In][MarshalAs(UnmanagedType.BStr)] string Blob, [In][MarshalAs(UnmanagedType.BStr)] string URL);

		/// <summary>
		/// Same return type as ExportMigrationPackage, but the key is given as an ITrustedKey
		/// object instead of a UUID string.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CMigrationPackage ExportMigrationPackage2([In][MarshalAs(UnmanagedType.Interface)] ITrustedKey tk, [In][MarshalAs(UnmanagedType.BStr)] string Label, [In] int flags);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITrustedKeyCollection GetTrustedKeyCollection();

		[MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CMigrationTicketCollection GetMigrationTicketCollection();

		/// <summary>
		/// This is the only member whose signature uses MIGRATION_MANAGER_ERRORS.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
		void Dummy([In] MIGRATION_MANAGER_ERRORS error);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ExportPubKey([In][MarshalAs(UnmanagedType.BStr)] string cert);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
		void SetMigrationKeyWithURLForAllUsers([In] MIGRATION_KEY_TYPE type, [In][MarshalAs(UnmanagedType.BStr)] string Blob, [In][MarshalAs(UnmanagedType.BStr)] string URL);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
		void ImportMigrationPackageMakeNewUUID([In][MarshalAs(UnmanagedType.Interface)] ITrustedKey tk, [In][MarshalAs(UnmanagedType.Interface)] CMigrationPackage mp);
	}

	/// <summary>
	/// A separate IID with a single method. Casting a wrapper to this interface triggers a
	/// QueryInterface, and the cast throws InvalidCastException if the native object does not
	/// support it.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("6AC6A758-4D81-4A31-BBC8-89B3BBA17A35")]
	[ComImport]
	public interface IManager2
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITrustedKeyCollection GetTrustedKeyCollection2();
	}

	/// <summary>
	/// Dispatch-only interface: calls go through IDispatch::Invoke by DispId alone, so the DispIds
	/// must match the native side while declaration order does not matter.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("394BCC6E-0C19-468F-8121-5D3FD13F0E5B")]
	[ComImport]
	public interface IMigrationManagerEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void KeyGenerated([In][MarshalAs(UnmanagedType.BStr)] string UUID);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void KeyAuthChanged([In][MarshalAs(UnmanagedType.BStr)] string UUID);
	}

	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("A677E93C-0425-469F-8AA9-35D01959A00A")]
	[ComImport]
	public interface IMigrationPackage
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITrustedKeyCollection GetKeyList();
	}

	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("26718A62-6605-42BE-B054-DAECE83FB8D3")]
	[ComImport]
	public interface IMigrationPackageRequest
	{
		/// <summary>
		/// The two results come back through out parameters. The marshaler turns each returned BSTR
		/// into a managed string and frees the native copy.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void CreateMigrationPackageRequest([In][MarshalAs(UnmanagedType.Interface)] ITrustedKey signer, [In][MarshalAs(UnmanagedType.Interface)] ITrustedKey parent, [MarshalAs(UnmanagedType.BStr)] out string certifyinfo, [MarshalAs(UnmanagedType.BStr)] out string signature);
	}

	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("074D3C51-5D08-40B4-9E6C-FFBC2AFA0447")]
	[ComImport]
	public interface IMigrationTicketCollection
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CMigrationTicket Find([In][MarshalAs(UnmanagedType.BStr)] string UUID);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CMigrationTicketEnum Enum();

		/// <summary>
		/// v is marshaled as a VARIANT, so any value convertible to one can be passed. Which kinds
		/// of value the native collection accepts is decided on the native side.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CMigrationTicket Item([In][MarshalAs(UnmanagedType.Struct)] object v);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		void Remove([In][MarshalAs(UnmanagedType.Interface)] CMigrationTicket ticket);
	}

	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("5FBD4ED3-680F-4F59-8B55-0D7BAEA0EED3")]
	[ComImport]
	public interface IMigrationTicketEnum
	{
		/// <summary>
		/// Next takes no index, so the walk position lives inside the native enumerator and is
		/// shared by everyone holding this wrapper.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CMigrationTicket Next();

		/// <summary>
		/// Resets the native position so a later Next begins a new walk.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void Reset();
	}

	/// <summary>
	/// Dispatch-only like IMigrationManagerEvents, so only the DispId identifies the method.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("A0EF7F77-8CDE-49A8-B947-01DCDC56BD20")]
	[ComImport]
	public interface IMonitorThread
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void StartKeyFileMonitorThread();
	}

	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("22930A7E-94B2-4A88-BBCC-0E6C00ED5AA1")]
	[ComImport]
	public interface ITrustedKey
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITrustedKey CreateNew();

		/// <summary>
		/// tkCertifier crosses the boundary as an interface pointer and pswd as a BSTR.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(17)]
		void Certify([In][MarshalAs(UnmanagedType.Interface)] ITrustedKey tkCertifier, [In][MarshalAs(UnmanagedType.BStr)] string pswd);

		/// <summary>
		/// This is the only member whose signature uses TK_TCGLIB_ERRORS.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
		void Dummy([In] TK_TCGLIB_ERRORS error);
	}

	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("670E2083-3382-4AAB-BE60-7F9474296FC4")]
	[ComImport]
	public interface ITrustedKeyCollection
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITrustedKey Find([In][MarshalAs(UnmanagedType.BStr)] string UUID);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITrustedKeyEnum Enum();

		/// <summary>
		/// Same VARIANT marshaling as IMigrationTicketCollection.Item, but this one returns a key.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITrustedKey Item([In][MarshalAs(UnmanagedType.Struct)] object v);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		void Remove([In][MarshalAs(UnmanagedType.Interface)] ITrustedKey key);

		/// <summary>
		/// Lock and Unlock take no arguments and return nothing, so any pairing between them is up
		/// to the caller. Because failures throw, a try/finally is needed to reach Unlock after a
		/// failing call made in between.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
		void Lock();

		[MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
		void Unlock();
	}

	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("DA57BD6F-70AD-46A3-BD86-3EBCA19E73D4")]
	[ComImport]
	public interface ITrustedKeyEnum
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITrustedKey Next();

		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void Reset();
	}

	/// <summary>
	/// The implicit values are 0, 1 and 2 in declaration order and are passed as ints, so
	/// reordering members changes what native code receives.
	/// </summary>
	public enum MIGRATION_KEY_TYPE
	{
		PUBKEYBLOB,
		KEYUUID,
		PUBKEYMODULUS
	}

	/// <summary>
	/// Every value is explicit, so member order does not affect it. Adding a member needs its own
	/// explicit value.
	/// </summary>
	public enum MIGRATION_MANAGER_ERRORS
	{
		MIGRATION_ERROR_INVALID_PASSWORD = -2147024810,
		MIGRATION_ERROR_PASSWORD_CANCELLED = -2147220736,
		MIGRATION_ERROR_GENERIC_ERROR = -2147220735,
		MIGRATION_ERROR_TRUSTEDKEYCOLLECTION = -2147220734,
		MIGRATION_ERROR_MIGRATIONTICKETCOLLECTION = -2147220733,
		MIGRATION_ERROR_XML_ADD = -2147220732,
		MIGRATION_ERROR_XML = -2147220731,
		MIGRATION_ERROR_NOT_IMPLEMENTED = -2147220730,
		MIGRATION_ERROR_MIGRATION_TICKET_ENUM = -2147220729,
		MIGRATION_ERROR_NO_CONTAINER = -2147220728,
		MIGRATION_ERROR_ASN1 = -2147220727,
		MIGRATION_ERROR_BAD_MIGRATIONTICKET = -2147220726,
		MIGRATION_ERROR_MIGRATION_BLOB_DECRYPT_ERROR = -2147220725,
		MIGRATION_ERROR_TRUSTEDKEY_EXISTS_OK_TO_DELETE_ERROR = -2147220724,
		MIGRATION_ERROR_TRUSTEDKEY_EXISTS_ERROR = -2147220723
	}

	/// <summary>
	/// The implicit values are NONE 0, USER 1 and SYSTEM 2, the same numbering as TK_STORAGE_TYPE.
	/// </summary>
	public enum STORAGE_TYPE
	{
		NONE,
		USER,
		SYSTEM
	}

	/// <summary>
	/// The implicit values run 0 through 6 in declaration order, for example TK_BINDING is 4 and
	/// TK_UNKNOWN is 6.
	/// </summary>
	public enum TK_KEY_USAGE
	{
		TK_SIGNING,
		TK_STORAGE,
		TK_IDENTITY,
		TK_AUTHCHANGE,
		TK_BINDING,
		TK_BOTH,
		TK_UNKNOWN
	}

	/// <summary>
	/// The implicit values are 0, 1 and 2, matching STORAGE_TYPE member for member.
	/// </summary>
	public enum TK_STORAGE_TYPE
	{
		TK_NONE,
		TK_USER,
		TK_SYSTEM
	}

	/// <summary>
	/// The values are explicit and not in declaration order: TK_TCGLIB_ERROR_DECRYPT1 sits
	/// numerically below TK_TCGLIB_ERROR_DECRYPT, and TK_TCGLIB_ERROR_SIGNATURE_SCHEME is declared
	/// near the end. Look members up by value, not by position.
	/// </summary>
	public enum TK_TCGLIB_ERRORS
	{
		TK_TCGLIB_ERROR_TSPI_GENERIC_ERROR = -2147220224,
		TK_TCGLIB_ERROR_TCPA_AUTHFAIL = -2147220223,
		TK_TCGLIB_ERROR_TCPA_BADINDEX = -2147220222,
		TK_TCGLIB_ERROR_TCPA_BAD_PARAMETER = -2147220221,
		TK_TCGLIB_ERROR_TCPA_AUTH2FAIL = -2147220195,
		TK_TCGLIB_ERROR_NO_OWNER_AUTHORIZATION_DATA = -2147220000,
		TK_TCGLIB_ERROR_ASN1 = -2147219999,
		TK_TCGLIB_ERROR_ASN1_OID = -2147219998,
		TK_TCGLIB_ERROR_DECRYPT = -2147219997,
		TK_TCGLIB_ERROR_DECRYPT1 = -2147220193,
		TK_TCGLIB_ERROR_MIGRATION_TICKET_FILE = -2147219996,
		TK_TCGLIB_ERROR_ENV_VARIABLE_WINDIR = -2147219995,
		TK_TCGLIB_ERROR_KEY_NOT_FOUND = -2147219984,
		TK_TCGLIB_ERROR_INV_UUID = -2147219983,
		TK_TCGLIB_ERROR_KEY_ALREADY_EXISTS = -2147219982,
		TK_TCGLIB_ERROR_INV_STORAGETYPE = -2147219981,
		TK_TCGLIB_ERROR_INV_LENGTH = -2147219980,
		TK_TCGLIB_ERROR_NO_PARENTKEY = -2147219979,
		TK_TCGLIB_ERROR_NO_TSS_CONTEXT = -2147219978,
		TK_TCGLIB_ERROR_NO_KEYHANDLE = -2147219977,
		TK_TCGLIB_ERROR_NO_MIGRATIONTICKET = -2147219976,
		TK_TCGLIB_ERROR_EXPONENT_LENGTH = -2147219975,
		TK_TCGLIB_ERROR_ENCODING_SCHEME = -2147219974,
		TK_TCGLIB_ERROR_RSA_ENCRYPT = -2147219973,
		TK_TCGLIB_ERROR_RSA_DECRYPT = -2147219972,
		TK_TCGLIB_ERROR_MODULUS_LENGTH = -2147219971,
		TK_TCGLIB_ERROR_INVALID_CALL = -2147219970,
		TK_TCGLIB_ERROR_GENERIC_ERROR = -2147219969,
		TK_WCLIENTDLL_ERROR_GENERIC_ERROR = -2147219968,
		TK_WCLIENTDLL_ERROR_NO_CERTCONTEXT = -2147219967,
		TK_WCLIENTDLL_ERROR_INV_LENGTH = -2147219966,
		TK_WCLIENTDLL_ERROR_INV_CONTAINER_SERVER = -2147219965,
		TK_WCLIENTDLL_ERROR_CONTAINERNAME_EXISTS = -2147219964,
		TK_WCLIENTDLL_ERROR_CONTAINERNAME_DOESNT_EXIST = -2147219963,
		TK_WCLIENTDLL_ERROR_NO_ENV_VARIABLE_ALLUSERSPROFILE = -2147219962,
		TK_WCLIENTDLL_ERROR_FILE_OPEN = -2147219960,
		TK_WCLIENTDLL_ERROR_FILE_READ = -2147219959,
		TK_WCLIENTDLL_ERROR_FILE_WRITE = -2147219958,
		TK_WCLIENTDLL_ERROR_FILE_CLOSE = -2147219957,
		TK_WCLIENTDLL_ERROR_FILE_EMPTY = -2147219956,
		TK_WCLIENTDLL_ERROR_NO_MUTEX_HANDLE = -2147219955,
		TK_WCLIENTDLL_ERROR_LOCK_MUTEX = -2147219954,
		TK_WCLIENTDLL_ERROR_UUID_LENGTH = -2147219953,
		TK_WCLIENTDLL_ERROR_UUID = -2147219952,
		TK_TCGLIB_ERROR_SIGNATURE_SCHEME = -2147219994,
		TK_WCLIENTDLL_ERROR_CREATE_UUID = -2147219951
	}
}

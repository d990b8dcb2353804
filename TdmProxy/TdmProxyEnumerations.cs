/*
 * Holds the numeric codes shared between the proxy and its callers: drive vendors, password
 * encoding schemes, drive and service return codes, preboot states and recovery kinds. Several
 * members are aliases that share a value with another member, so a value read back cannot tell
 * such names apart.
 */
namespace TdmProxy
{
    public enum DriveInstType
    {
        SEAGATE = 0,
        FUJITSU,
        TOSHIBA,
        DANBURY,
        PROTECTDRIVE
    }
    public enum PwdEncScheme
    {
        PWD_SCHEME_ASCII = 0,
        PWD_SCHEME_DELL_SCANCODE,
        PWD_SCHEME_BIOS2_SCANCODE,
        /// <summary>
        /// Shares the value of PWD_SCHEME_DELL_SCANCODE, so both names compare equal wherever a
        /// scheme is checked.
        /// </summary>
        PWD_SCHEME_TORRITIX_SCANCODE = PWD_SCHEME_DELL_SCANCODE
    }

    public enum DriveReturnCode
    {
        OK = 0,
        /// <summary>
        /// Alias of OK; comparing against either name gives the same result.
        /// </summary>
        SUCCESS = OK,
        // TD errors
        PasswordRestriction = 1325,  //PasswordRestriction
        ERROR_WRONG_PASSWORD = 1323, //Security Auth: Bad Password
        ERROR_ILL_FORMED_PASSWORD = 1324,
        InsuffAccessRights = 8344,
        E_FDE_INVALID_DRIVE_STATE = 1282, //E_FDE_NOT_CONFIGURED
        DriveBlocked = 1286,	//Security Auth: Drive Locked or Frozen
        FDE_ACCOUNT_NOT_FOUND = 1291,	//E_FDE_ACCOUNT_NOT_FOUND
        FDE_INVALID_PASSWORD = 1292,	//E_FDE_WRONG_PASSWORD
        UserExists = 1294,	//UserExists
        E_FDE_NO_SUCH_USER = 1295, //E_FDE_NO_SUCH_USER
        AccountLockedOut = 1296,
        MaximumUserReached = 1297,
        FDE_ATA_SECURITY_ON = 1300,
        FDE_PWD_COMPLEXITY = 1304, //PasswordTooComplex
        InvalidWinLogonVersion = 1315,	//Invalid Win login version
        E_FDE_PLATFORM_LOCKED = 1329,
        E_FDE_PLATFORM_REBOOT_REQRD = 1330,
        E_FDE_PWD_COMPLEXITY_DT = 1331,
        E_FDE_FIRST_USED_MUST_CHANGE = 1333,   //E_FDE_FIRST_USED_MUST_CHANGE

        // Additional TDM-only errors
        SanityCheckError = 1334,
        DriveNotFound = 1335,
        IssuanceFailed = 1336,
        InjectMBRFailed = 1337,
        AuthorizationFailed = 1338,
        NotIssued = 1339,
        UnknownError = 1340,

        // TDM UI Layer Error
        BusyPleaseWait = 1341,
        PasswordConfirmationCheckFailed = 1342,
        UnableToUninitialize = 1343,
        EraseDriveFailed = 1344,
        UserAdded = 1345,
        UserNotFound = 1346,
        DomainNotFound = 1347,
    };

    /// <summary>
    /// The service's return values, as TDrive compares them.
    /// </summary>
    public static class DRIVE_MANAGER_RETURN_CODE
    {
        /// <summary>
        /// Kept as a uint constant so it compares directly with the service's unsigned return
        /// values without a cast to DriveReturnCode.
        /// </summary>
        public const uint SUCCESS = 0;
    }

    public enum PrebootState
    {
        NO_UPDATE = 0,
        UPDATE_PENDING = 1,
        UNKNOWN_STATE = 2,
        /// <summary>
        /// wavePreboot and realPreboot reuse the values 1 and 2, so they equal UPDATE_PENDING and
        /// UNKNOWN_STATE respectively.
        /// </summary>
        wavePreboot = UPDATE_PENDING,
        realPreboot = UNKNOWN_STATE
    }

    public enum RecoveryType
    {
        NoRecoveryMethod = 0,
        StaticRecovery = 1,
        SuperHeroStatic = 2,
        SuperHeroDynamic = 3,
    }
}

/*
 * Declares the integer-backed enumerations for backup set kinds, database, user and registration
 * states, per-item inclusion, cloud targets, logging and case options; it holds no logic.
 */
namespace rClient
{
    public enum BackupSetType
    {
        Default = 0,
        VMBackup = 1,
        HyperV = 2,
        FullImageBackup = 3
    }

    public enum DBType
    {
        MS_Access = 0,
        MS_SQL = 1
    }

    public enum UserStatus
    {
        Active = 0,
        Suspended = 1,
        Deleted = 2
    }

    public enum RegistrationStatus
    {
        NotRegistered = 0,
        Registered = 1,
        RunRegWizard = 2,
        RunRecovery = 3,
    }

    public enum BackupStatus
    {
        bsNotChecked = 0x0,

        bsexcluded = 0x1,

        /// <summary>
        /// The members after bsexcluded are numbered implicitly, from bsincluded at 2 up to
        /// bsIncludedPermissions at 5, so inserting a member shifts every value after it.
        /// </summary>
        bsincluded,

        bsPartlyExcluded,

        bsPartlyIncluded,

        bsIncludedPermissions
    }

    public enum CLOUD_TYPE
    {
        /// <summary>
        /// These are numbered implicitly from 0 to 4 in declaration order, so reordering them
        /// changes their values.
        /// </summary>
        AWS_S3,
        GOOGLE_DRIVE,
        MAP_DRIVE,
        WASABI,
        DROPBOX,
    }

    public enum ErrHandlingStatus
    {
        Fixed = 0,
        Active = 1
    }

    public enum LOG_LEVEL
    {
        STANDARD = 0,
        DETAILED = 1,
        VERBOSE = 2,
        TRACE = 3
    }

    public enum LOG_TYPE
    {
        LOG_SESSION_ONLY = 0,
        LOG_BACKUP_ONLY = 1,
        LOG_BOTH = 2
    }

    public enum ObjectType
    {
        /// <summary>
        /// Numbering starts at 1, so default(ObjectType), which is 0, names no member.
        /// </summary>
        otRegEntry = 1,
        otFolder = 2,
        otFile = 3,
        otDisk = 4
    }

    public enum eCaseType
    {
        ecaseLowercase = 1,
        ecaseUppercase = 2,
        ecaseMixedcase = 3
    };

    internal enum ecpExpand
    {
        Schedule,
        Settings,
        Purge
    };
}

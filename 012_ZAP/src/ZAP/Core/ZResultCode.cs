namespace ZAP.Core
{
    /// <summary>
    /// Values are grouped by hundreds: 100s for media player faults, 200s for player state.
    /// </summary>
    public enum ZResultCode : int
    {
        Success = 0,
        MediaPlayerInitializationFailure = 100,
        MediaPlayerAlreadyInitialized = 101,
        MediaPlayerFailed = 102,
        PlayerNotInitialized = 200,
        /// <summary>
        /// The smallest int value (0x80000000), below every other code.
        /// </summary>
        LAST = -2147483648, // 0x80000000

        /// <summary>
        /// OK and BASE share 0; any negative value is a failure.
        /// </summary>
        OK = 0,
        BASE = 0,
        /// <summary>
        /// Each errno code here is ERRNOBASE minus the errno number, for example EIO is -1000 - 5 =
        /// -1005. Gaps such as -1015 are errno numbers that have no member.
        /// </summary>
        ERRNOBASE = -1000,
        EPERM = -1001,
        ENOENT = -1002,
        ESRCH = -1003,
        EINTR = -1004,
        EIO = -1005,
        ENXIO = -1006,
        E2BIG = -1007,
        ENOEXEC = -1008,
        EBADF = -1009,
        ECHILD = -1010,
        EAGAIN = -1011,
        ENOMEM = -1012,
        EACCES = -1013,
        EFAULT = -1014,
        EBUSY = -1016,
        EEXIST = -1017,
        EXDEV = -1018,
        ENODEV = -1019,
        ENOTDIR = -1020,
        EISDIR = -1021,
        EINVAL = -1022,
        ENFILE = -1023,
        EMFILE = -1024,
        ENOTTY = -1025,
        EFBIG = -1027,
        ENOSPC = -1028,
        ESPIPE = -1029,
        EROFS = -1030,
        EMLINK = -1031,
        EPIPE = -1032,
        EDOM = -1033,
        ERANGE = -1034,
        EDEADLK = -1036,
        ENAMETOOLONG = -1038,
        ENOLCK = -1039,
        ENOSYS = -1040,
        ENOTEMPTY = -1041,
        EILSEQ = -1042,


        // ZAP-specific error codes.
        ENDOFSTREAM = -20,
        /// <summary>
        /// STRUNCATE uses the errno-style range, unlike the small codes that follow.
        /// </summary>
        STRUNCATE = -1080,
        OUTOFMEMORY = -3,
        NOTIMPL = -2,
        INVALIDARG = -4,
        FAIL = -1,
        NOTINITIALIZED = -5,
        OVERFLOW = -6,
        NOBUFS = -7,
        NOTENOUGHDATA = -8,
        NOTQUEUED = -9,
        DRM_FAILURE = -10,
        BAD_SIGNATURE = -11,
        ASF_UNSUPPORTED_PAYLOAD=-12,
        UNSUPPORTED_SAMPLERATE = -13,
        BATTERY_INSUFFICIENT = -14,
        BATTERY_OVERTEMP = -15,
        CANCELLED = -16,

        /// <summary>
        /// The media is locked because the device is powered off.
        /// Do not perform any operations that would access the media and return
        /// failure because it's locked.
        /// </summary>
        MEDIA_LOCKED = -17,

        /// <summary>
        /// The media has been deleted.
        /// For example, if the chunk file deletion policy is enabled,
        /// we return this error if an older chunk file has been deleted.
        /// </summary>
        MEDIA_DELETED = -18,
        /// <summary>
        /// The codes from -1 to -21 are unique, but they are not declared in order.
        /// </summary>
        CORRUPTDATA = -19,
        UNSUPPORTED_VIDEO_FORMAT = -21,
        DeviceDisabled = -22,
        MediaProviderServiceUpdating = -23,
        FailedNoDialog = -24,
        
    }
}

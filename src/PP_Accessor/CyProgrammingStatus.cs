namespace PP_Accessor
{
    /// <summary>
    /// This enumerated type defines the possible states of the programmer.
    /// </summary>
    public enum CyProgrammingStatus
    {

        /// <summary>
        /// Initial state in raw. PrivoNo is reset.
        /// </summary>
        CONNECT = 0,

        /// <summary>
        /// PrivoNo is being acquired.
        /// </summary>
        ACQUIRE,

        /// <summary>
        /// PrivoNo is being ID checked.
        /// </summary>
        ID_CHECK,

        /// <summary>
        /// PrivoNo is being erased.
        /// </summary>
        ERASE,

        /// <summary>
        /// PrivoNo Nonvolatile latches (NVLs) are being programmed.
        /// </summary>
        PROGRAM_NVL,

        /// <summary>
        /// PrivoNo is being programmed.
        /// </summary>
        PROGRAM,

        /// <summary>
        /// PrivoNo is being verified.
        /// </summary>
        VERIFY,

        /// <summary>
        /// Ready/Finished state.
        /// </summary>
        FINISHED,


        /* ---------- Old state definitions ---------------------------------- */

        /// <summary>
        /// Failed/Finished state - due partID check failure.
        /// </summary>
        FAILED_ID_CHECK_OLD = 11,

        /// <summary>
        /// Failed/Finished state - due erase failure.
        /// </summary>
        FAILED_ERASE_OLD = 13,

        /// <summary>
        /// Failed/Finished state - due program failure.
        /// </summary>
        FAILED_PROGRAM_OLD,

        /// <summary>
        /// Failed/Finished state - due checksum check failure.
        /// </summary>
        FAILED_CHECKSUM_OLD = 16,

        /* ---------- New state definitions ---------------------------------- */

        /// <summary>
        /// Programmer run time exception/generic error.
        /// </summary>
        ERROR_UNKNOWN = 100,
        
        /// <summary>
        /// Failed/Finished state - due partID check failure.
        /// </summary>
        FAILED_ID_CHECK = 101,

        /// <summary>
        /// Failed/Finished state - due erase failure.
        /// </summary>
        FAILED_ERASE = 102,

        /// <summary>
        /// Failed/Finished state - due program failure.
        /// </summary>
        FAILED_PROGRAM = 103,

        /// <summary>
        /// Failed/Finished state - due checksum check failure.
        /// </summary>
        FAILED_CHECKSUM = 104,

        /* ---------- Names of the steps as the port-channel code reports them ---------- */
        Initializing = 0,
        LoadingFirmware = 1,
        Erasing = 2,
        VerifyingErased = 3,
        Programming = 4,
        ProtectingFlash = 5,
        StartingTarget = 6,
        Finished = 7,
        ProgrammingError = ERROR_UNKNOWN,
    }
}

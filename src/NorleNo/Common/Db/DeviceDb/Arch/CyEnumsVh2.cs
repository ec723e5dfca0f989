using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Db.DeviceDb.Arch
{
    #region enums

    /// <summary>
    /// Defines the word size of configuration bits.
    /// </summary>
    [CyTypeMapper]
    [Guid("C7F913C3-63EF-47d4-B7AD-0BFD4C172F07")]
    public enum ConfigBitsWordSize
    {
        /// <summary>
        /// Members carry explicit values starting at zero, so renumbering changes what an existing
        /// stored or mapped value means.
        /// </summary>
        BYTE = 0,
        SHORT = 1,
        INT = 2
    }

    /// <summary>
    /// Defines possible values of Port Direction.
    /// </summary>
    [CyTypeMapper]
    [Guid("95A13AD2-4444-4f91-8D3A-703447DA92E1")]
    public enum CyDirection
    {
        /// <summary>
        /// IN is zero, so a direction masked with MASK that yields zero reads as IN.
        /// </summary>
        IN = 0,
        OUT = 1,
        INOUT = 2,
        BUFFER = 3,
        /// <summary>
        /// used to mask the bits of the Direction.
        /// </summary>
        MASK = CyDirection.INOUT | CyDirection.BUFFER
    }

    /// <summary>
    /// Defines the possible values for a Signal Type
    /// </summary>
    [CyTypeMapper]
    [Guid("3287C08A-5DA2-4c0f-90EE-89F1B89E3450")]
    public enum CySignalType
    {
        /// <summary>
        /// Undefined - the allowable signal type for this resource is not known yet.
        /// </summary>
        UNDEFINED = 0x00,

        /// <summary>
        /// An digital signal
        /// </summary>
        DIGITAL = 0x01,

        /// <summary>
        /// An analog signal
        /// </summary>
        ANALOG = 0x02,


        /// <summary>
        /// Either an Analog signal or a digital signal
        /// </summary>
        EITHER = (0x01 + 0x02),

    };

    /// <summary>
    ///  Data type to specify where coexisting device who owns the global jack belongs.
    ///  It can be on the left, top, right or bottom of the parent component.
    /// </summary>
    [CyTypeMapper]
    [Guid("09B21277-9918-4855-BFB5-9CCE65EDF68F")]
    public enum CyAxis
    {
        /// <summary>
        /// The axis of the jack has not been specified
        /// </summary>
        UNSPECIFIED,

        /// <summary>
        /// A global jack that is horizontal
        /// </summary>
        HORIZONTAL,

        /// <summary>
        /// A global jack that is vertical
        /// </summary>
        VERTICAL
    }

    /// <summary>
    /// Defines the device sections.
    /// </summary>
    public enum CyDevSection
    {
        /// <summary>
        /// This enum has no CyTypeMapper or Guid attribute, unlike most enums in this file.
        /// </summary>
        SCB = 0,
        HSIOM = 1,
        IO = 2,
        SmartIO = 3,
        PRTDSI = 4,
        UWRK = 5,
        /// <summary>
        /// UCFG and UDBDSI share the value 6, so the two cannot be told apart at run time, and
        /// converting 6 to a name yields only one of them.
        /// </summary>
        UCFG = 6,
        UDBDSI = 6,
        ANAIF = 7,
        FASTCLK = 8,
        SLOWCLK = 9,
        CLKDIST = 10,
        BOOST = 11,
        PWRSYS = 12,
        PM = 13,
        INTC = 14,
        PICU = 15,
        MFGCFG = 16,
        RESET = 17,
        SPC = 18,
        CACHE = 19,
        I2C = 20,
        DEC = 21,
        TMR = 22,
        EMIF = 23,
        USB = 24,
        PHUB = 25,
        EE = 26,
        CAN = 27,
        DFB = 28,
        SWV = 29,
        IDMUX = 30,
        CRAM = 31,
        IRAM = 32,
        SFR = 33,
        TC = 34,
        DOC = 35,
        P3BA = 36,
        ECC = 37,
        FLSHID = 38,
        FLS = 39,
        EXTMEM = 40,
        SRAM = 41
    }

    /// <summary>
    /// Defines possible values of a signal polarity. Used to describe polarity setting
    /// of such signals as Enable, Clock etc.
    /// </summary>
    [CyTypeMapper]
    [Guid("144ED548-E522-4cf9-8D34-5CEA0895AC8C")]
    public enum CyPolarity
    {
        /// <summary>
        /// FALSE and TRUE are aliases of NEGATIVE and POSITIVE, so a boolean-style setting maps to
        /// 0 or 1 with no extra values.
        /// </summary>
        NEGATIVE = 0x00,
        POSITIVE = 0x01,
        FALSE = NEGATIVE,
        TRUE = POSITIVE
    };

    /// <summary>
    /// Defines the possible enable types.
    /// </summary>
    [CyTypeMapper]
    [Guid("44AD1A92-D4B4-46c9-B155-4E5722875466")]
    public enum CyEnableType
    {
        /// <summary>
        /// UNDEFINED is zero, so a default-initialised field of this type reads as UNDEFINED rather
        /// than as LEVEL.
        /// </summary>
        UNDEFINED = 0x00,
        LEVEL = 0x01,
        RISING_EDGE = 0x02
    }

    /// <summary>
    /// Optimization goal - speed or area
    /// </summary>
    [CyTypeMapper]
    [Guid("99E6B110-70F6-4b94-A190-90E2E6E45F65")]
    public enum CyOptimizeGoal
    {
        /// <summary>
        /// Combine all configuration into the smallest possible number of PTs and macrocells
        /// while still respecting the input and output sync settings.
        /// </summary>
        SPEED = 0x00,

        /// <summary>
        /// Combine all pins into the smallest number of PTs and macrocells, without regard
        /// to speed.
        /// </summary>
        AREA
    }

    /// <summary>
    /// Optimization level - 0,1 or 2 (highest)
    /// </summary>
    [CyTypeMapper]
    [Guid("F290AE4E-2EA2-4719-BD7E-EBF300AD2373")]
    public enum CyOptimizeLevel
    {
        /// <summary>
        /// The numeric value equals the level number, so a level can be cast to or from an int
        /// directly.
        /// </summary>
        LEVEL_0 = 0x00,
        LEVEL_1 = 0x01,
        LEVEL_2 = 0x02
    }

    /// <summary>
    /// Defines the Disabled states for ports
    /// </summary>
    [CyTypeMapper]
    [Guid("DC5BCDE8-8081-4a8c-84D0-44C2F26582D1")]
    public enum CyDisabled
    {
        /// <summary>
        /// The resource MIGHT be disabled.
        /// </summary>
        NOWAY = 0x00,
        /// <summary>
        /// The resource MUST be disabled.
        /// </summary>
        FORSURE = 0x01,
        /// <summary>
        /// This resource has its disabled state dictated by another resource.
        /// </summary>
        OWNER = -1
    }

    // ESP defines
    public enum CyEspStatus
    {
        /// <summary>
        /// Only SUCCESS is zero, so a nonzero status means a read or write failure.
        /// </summary>
        SUCCESS = 0,
        WRITE_FAILED = 1,
        READ_FAILED = 2
    };

    /// <summary>
    /// Defines the clock capabilities of a port definition.
    /// </summary>
    [Flags]
    public enum PortDefClockFlags
    {
        /// <summary>
        /// Each capability holds its own bit, so any mix can be combined with bitwise OR.
        /// </summary>
        CanHaveGlobal = 0x01,
        CanHaveNonGlobal = 0x02,
        IsAnalogClock = 0x04,
        CanBeInverted = 0x08,
        CanHaveSystemClock = 0x10,
        /// <summary>
        /// A combined mask; HasFlag on this value is true only when both bits are set, while a test
        /// like (flags &amp; CanHaveGlobalOrSystemClock) != 0 is true when either is set.
        /// </summary>
        CanHaveGlobalOrSystemClock = CanHaveGlobal | CanHaveSystemClock
    }

    #endregion

    #region interfaces

    /// <summary>
    /// This interface works with a logging entity (ControlFile) to report errors or warnings
    /// that arise during the execution of the framework with respect to the DRC checks.
    /// </summary>
    public interface ICyControlFileLog
    {
        /// <summary>
        /// Logs an error with the control file
        /// </summary>
        /// <param name="err">Error to be logged</param>
        /// <returns>Error when occurred; o/w CyErr.OK</returns>
        CyErr LogError(CyErr err);

        /// <summary>
        /// Logs a warning with the control file
        /// </summary>
        /// <param name="err">Warning to be logged</param>
        /// <returns>Error when occurred; o/w CyErr.OK</returns>
        CyErr LogWarning(CyErr err);
    }

    /// <summary>
    /// Exchange with a text stream; each method reports its outcome as a CyEspStatus rather than
    /// throwing.
    /// </summary>
    public interface ICyEspressoIO
    {
        /// <summary>
        /// Success is reported as CyEspStatus.SUCCESS; a failed write returns WRITE_FAILED.
        /// </summary>
        CyEspStatus WriteToEspresso(System.IO.TextWriter tw);
        /// <summary>
        /// A failed read returns READ_FAILED.
        /// </summary>
        CyEspStatus ReadFromEspresso(System.IO.TextReader tr);
    };

    /// <summary>
    /// Enumerating a wire owner yields its CyWire objects.
    /// </summary>
    [CyTypeMapper]
    [Guid("10214370-B34C-422e-9A83-652DE3A4AEF6")]
    public interface ICyWireOwner : System.Collections.Generic.IEnumerable<CyWire>
    {

        /// <summary>
        /// This method allows one to add wires in which the wire owner has control over. If
        /// trackIdx is less than zero, then the wire owner must figure out which trackgroup
        /// and track offset; if trackidx >= 0 then the trackidx is respected.
        /// </summary>
        /// <param name="wire"></param>
        /// <returns>The track index assigned to this wire</returns>
        int AddOwnedWire(CyWire wire, int trackIdx);

        /// <summary>
        /// Within a wire owner, there may be multiple wires that are assigned to named
        /// or unnamed tracks. You need to be able to count these wires.
        /// </summary>
        /// <returns></returns>
        int OwnedWireCount { get; }

        /// <summary>
        /// A wire owner may have one or multiple tracks within it. This method returns
        /// the collection of wires that ride the same track (either named or unnamed).
        /// </summary>
        /// <param name="trackIdx"></param>
        /// <returns>The wire at the given track and track offset</returns>
        System.Collections.Generic.ICollection<CyWire> GetTrackAt(int trackIdx);

        /// <summary>
        /// A wire owner may be able to instantiate wires.
        /// </summary>
        /// <param name="trackIdx"></param>
        /// <param name="trackOffset"></param>
        /// <returns>The wire at the given track and track offset</returns>
        CyWire GetOwnedWireAt(int trackIdx, int trackOffset);

        /// <summary>
        /// Get the local (to this Arch) name of a wire owned by this WireOwner
        /// </summary>
        /// <param name="trackIdx"></param>
        /// <param name="trackOffset"></param>
        /// <returns></returns>
        string GetOwnedWireName(int trackIdx, int trackOffset);

        /// <summary>
        /// The track index of the first wire owned by this owner.
        /// </summary>
        int OwnedTrackStart { get; }

        /// <summary>
        /// The track index of the last wire owned by this owner.
        /// In cases where no wires are owned, endIndex = 0, start = 1.
        /// </summary>
        int OwnedTrackEnd { get; }
    }

    /// <summary>
    /// Enumerating a jack owner yields its CyJack objects.
    /// </summary>
    [CyTypeMapper]
    [Guid("D63860F1-8F65-4f2e-A4EF-0C3E86F3EA48")]
    public interface ICyJackOwner : IEnumerable<CyJack>
    {
        /// <summary>
        /// This method is called to add jacks in which the owner has jurisdiction over.
        /// </summary>
        /// <param name="jack"></param>
        /// <param name="jackIdx"></param>
        void AddOwnedJack(CyJack jack, int jackIdx);

        /// <summary>
        /// Removes the jack stored at jackIdx, the same index used by AddOwnedJack and
        /// GetOwnedJackAt.
        /// </summary>
        void RemoveOwnedJack(int jackIdx);

        /// <summary>
        /// This method provides a count of the number of jacks the owner owns.
        /// </summary>
        int OwnedJackCount { get; }

        /// <summary>
        /// This method returns the jack object associated with the given jack port.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        CyJack GetOwnedJackForPort(CyPort port);

        /// <summary>
        /// Unlike GetOwnedJackForPort, this returns a collection, for the case where more than one
        /// owned jack is tied to the port.
        /// </summary>
        ICollection<CyJack> GetOwnedJacksForPort(CyPort port);

        /// <summary>
        /// This method returns the jack at the given array offset.
        /// </summary>
        /// <param name="jackIdx"></param>
        /// <returns></returns>
        CyJack GetOwnedJackAt(int jackIdx);

        /// <summary>
        /// This method returns which side of the component the jack lies.
        /// </summary>
        /// <param name="jackIdx"></param>
        /// <returns></returns>
        CyAxis GetOwnedJackSide(int jackIdx);

        /// <summary>
        /// This method retrieves the name of the jack.
        /// </summary>
        /// <param name="jackIdx"></param>
        /// <returns></returns>
        string GetOwnedJackName(int jackIdx);

        /// <summary>
        /// Returns the signal currently set on the jack at jackIdx; it pairs with
        /// SetOwnedJackSignal.
        /// </summary>
        CySignal GetOwnedJackSignal(int jackIdx);

        /// <summary>
        /// The same owner viewed as a CyBox.
        /// </summary>
        CyBox JackOwnerAsBox { get; }

        /// <summary>
        /// Sets the signal for the jack at jackIdx; the index matches the other jack accessors.
        /// </summary>
        void SetOwnedJackSignal(int jackIdx, CySignal cySignal);

        /// <summary>
        /// This method returns whether the jack owner has been disabled.
        /// </summary>
        /// <returns></returns>
        bool IsDisabled { get; }
    }

    #endregion

}

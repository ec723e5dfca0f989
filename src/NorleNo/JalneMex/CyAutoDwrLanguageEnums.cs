using System;
using System.Linq;
using System.Diagnostics;


namespace NorleNo.JalneMex
{
    /// <summary>
    /// Object read-off of the design-wide information of type <c>CyAutoDwrDirectiveType.String</c> or <c>CyAutoDwrDirectiveType.Numeric</c>.
    /// </summary>
    /// <remarks>
    /// The class currently is not doing any kind of error checking at the constructor to make sure that the accompanying type attribute
    /// is correct for the constructor being called. Not a safe programming practice.
    /// </remarks>
    [Serializable]
    public class CyAutoDwrDirectiveInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Name of the design-wide resource.
        /// </summary>
        public readonly string Name;
        /// <summary>
        /// The type of the design-wide resource. Accompanying the Type attribute could be hints on the correct constructor
        /// to use. Constructor must match up the CyAutoDwrDirectiveType property.
        /// </summary>
        public readonly CyAutoDwrDirectiveType Type;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <param name="type">type of the property</param>
        /// <param name="value">Value of the property.</param>
        public CyAutoDwrDirectiveInfo(string name, CyAutoDwrDirectiveType type, string value)
        {
            // No check ties the value's format to the given type.
            Name = name;
            Type = type;
            Value = value;
        }
        /// <summary>
        /// Value of the design-wide resource/property type.
        /// </summary>
        public readonly string Value;
    }
    /// <summary>
    /// Contains information that accompanies the design-wide parameter for the clock capabilities on a PrivoNo 3 or 4 device that have a digital synchronized input 
    /// for generating a high-frequency clock.
    /// </summary>
    /// <remarks>
    /// This class is currently used by CyP35ClockCapabilities to pass on clock <c>Enum</c>s that are not likely to
    /// be used by the Automation clients for direct clock specification. For deriving meaning from the struct objects look at
    /// the file in which they are defined.
    /// </remarks>
    [Serializable]
    public class CyAutoDwrClockP35DesignWideInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Specified by the synchdomain's getter or by the digital peripheral.
        /// </summary>
        public readonly ICyAutoDwrClock SourceClock = null;
        /// <summary>
        /// Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.
        /// </summary>
        public readonly string SignalName;
        /// <summary>
        /// Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.
        /// </summary>
        public readonly double SignalFrequency = 0;
        /// <summary>
        /// Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.
        /// </summary>
        public readonly double SignalPlusAccuracy = 0;
        /// <summary>
        /// Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.
        /// </summary>
        public readonly double SignalMinusAccuracy = 0;
        /// <summary>
        /// Specified by the cpapbilties object on an IDW.
        /// </summary>
        public readonly CyAutoDwrClockFrequencyUnit SignalUnit = CyAutoDwrClockFrequencyUnit.MHz;
        /// <summary>
        /// Specified by the user on the clock's configuration.
        /// </summary>
        public readonly uint DesiredDivider = 0;
        /// <summary>
        /// Specified by the user on the clock's configuration on the clock.
        /// </summary>
        public readonly double DesiredFrequency = 0;
        /// <summary>
        /// Specified by the user on the clock's configuration on the clock. Specified by the desired frequency.
        /// </summary>
        public readonly CyAutoDwrClockFrequencyUnit DesiredUnit = CyAutoDwrClockFrequencyUnit.MHz;
        /// <summary>
        /// This specifies whether or not to use a matching clock derived from the user's tolerance parameters.
        /// </summary>
        public readonly bool IsToleranceUsed = false;
        /// <summary>
        /// Specified by the tolerance struct on the clock.
        /// </summary>
        public readonly double PlusTolerance = 0;
        /// <summary>
        /// Specified by the tolerance struct on the clock.
        /// </summary>
        public readonly double MinusTolerance = 0;
        /// <summary>
        /// Is the clock in auto-source mode.  This property is true by default and is only false if a signalname and sourceclock
        /// has been set.
        /// </summary>
        public bool IsAuto { get { return SourceClock == null && String.IsNullOrEmpty(SignalName); } }
        /// <summary>
        /// Is the clock in named divider mode.  This property is false by default and is only true if a signalname, sourceclock and
        /// divider have been set.
        /// </summary>
        public bool IsNamedDivider { get { return !IsAuto && DesiredDivider != 0; } }
        /// <summary>
        /// Is the clock in named frequency mode.  This property is false by default and is only true if a signalname, sourceclock and
        /// frequency have been set.
        /// </summary>
        public bool IsNamedFrequency { get { return !IsAuto && DesiredDivider == 0; } }
        /// <summary>
        /// Should the clock be rising edge synchronized to the source clock or not.
        /// </summary>
        public readonly bool SyncWithMasterClock = true;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="desiredFrequency">Specified by the user on the clock's configuration.</param>
        /// <param name="desiredUnit">Specified by the user on the clock's configuration.</param>
        /// <param name="plusTolerance">Specified by the tolerance struct on the clock.</param>
        /// <param name="minusTolerance">Specified by the tolerance struct on the clock.</param>
        /// <param name="syncWithMasterClock">Specified by the user on the clock's configuration.</param>
        public CyAutoDwrClockP35DesignWideInfo(double desiredFrequency, CyAutoDwrClockFrequencyUnit desiredUnit, double plusTolerance, double minusTolerance, bool syncWithMasterClock)
        {
            // The assert runs only when tracing is enabled, and a failure reports without stopping
            // construction.
            Trace.Assert(desiredFrequency > 0);

            DesiredFrequency = desiredFrequency;
            DesiredUnit = desiredUnit;
            SyncWithMasterClock = syncWithMasterClock;
            // Only this constructor sets IsToleranceUsed, so the other ones leave the tolerance
            // fields at zero.
            IsToleranceUsed = true;
            PlusTolerance = plusTolerance;
            MinusTolerance = minusTolerance;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="desiredFrequency">Specified by the user on the clock's configuration.</param>
        /// <param name="desiredUnit">Specified by the user on the clock's configuration.</param>
        /// <param name="syncWithMasterClock">Specified by the user on the clock's configuration.</param>
        public CyAutoDwrClockP35DesignWideInfo(double desiredFrequency, CyAutoDwrClockFrequencyUnit desiredUnit, bool syncWithMasterClock)
        {
            // Same check as above; tolerance stays off here.
            Trace.Assert(desiredFrequency > 0);

            DesiredFrequency = desiredFrequency;
            DesiredUnit = desiredUnit;
            SyncWithMasterClock = syncWithMasterClock;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="srcClock">Specified by the user via the SynchDomain or Digital Peripheral object.</param>
        /// <param name="desiredFrequency">Specified by the user on the clock's configuration.</param>
        /// <param name="desiredUnit">Specified by the user on the clock's configuration.</param>
        /// <param name="syncWithMasterClock">Specified by the user on the clock's configuration.</param>
        public CyAutoDwrClockP35DesignWideInfo(ICyAutoDwrClock srcClock, double desiredFrequency, CyAutoDwrClockFrequencyUnit desiredUnit, bool syncWithMasterClock)
        {
            // With a source clock set, IsAuto is false, and a zero DesiredDivider makes this a
            // named-frequency setup.
            SourceClock = srcClock;
            DesiredFrequency = desiredFrequency;
            DesiredUnit = desiredUnit;
            SyncWithMasterClock = syncWithMasterClock;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="srcClock">Specified by the user via the SynchDomain or Digital Peripheral object.</param>
        /// <param name="desiredDivider">Specified by the user on the clock's configuration.</param>
        /// <param name="syncWithMasterClock">Specified by the user on the clock's configuration.</param>
        public CyAutoDwrClockP35DesignWideInfo(ICyAutoDwrClock srcClock, uint desiredDivider, bool syncWithMasterClock)
        {
            // A divider of 0 here makes IsNamedDivider false and IsNamedFrequency true, so zero
            // does not mean a divider setup.
            SourceClock = srcClock;
            DesiredDivider = desiredDivider;
            SyncWithMasterClock = syncWithMasterClock;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="signalName">Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.</param>
        /// <param name="signalFrequency">Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.</param>
        /// <param name="signalUnit">Specified by the cpapbilties object on an IDW.</param>
        /// <param name="signalPlusAccuracy">Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.</param>
        /// <param name="signalMinusAccuracy">Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.</param>
        /// <param name="desiredDivider">Specified by the user on the clock's configuration.</param>
        /// <param name="syncWithMasterClock">Specified by the user on the clock's configuration.</param>
        public CyAutoDwrClockP35DesignWideInfo(string signalName, double signalFrequency, CyAutoDwrClockFrequencyUnit signalUnit, double signalPlusAccuracy, double signalMinusAccuracy, uint desiredDivider, bool syncWithMasterClock)
        {
            // A non-empty signal name, with or without a source clock, takes the clock out of auto
            // mode.
            SignalName = signalName;
            SignalFrequency = signalFrequency;
            SignalUnit = signalUnit;
            SignalPlusAccuracy = signalPlusAccuracy;
            SignalMinusAccuracy = signalMinusAccuracy;
            // A non-zero divider selects named-divider mode; zero falls back to named-frequency
            // mode.
            DesiredDivider = desiredDivider;
            SyncWithMasterClock = syncWithMasterClock;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="signalName">Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.</param>
        /// <param name="signalFrequency">Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.</param>
        /// <param name="signalUnit">Specified by the cpapbilties object on an IDW.</param>
        /// <param name="signalPlusAccuracy">Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.</param>
        /// <param name="signalMinusAccuracy">Specified by the P35ClockCapabilities while setting up of the <c>ICyAutoDwrClockInfo</c> providing clock capabilities.</param>
        /// <param name="desiredFrequency">Specified by the user on the clock's configuration.</param>
        /// <param name="desiredUnit">Specified by the user on the clock's configuration.</param>
        /// <param name="syncWithMasterClock">Specified by the user on the clock's configuration.</param>
        public CyAutoDwrClockP35DesignWideInfo(string signalName, double signalFrequency, CyAutoDwrClockFrequencyUnit signalUnit, double signalPlusAccuracy, double signalMinusAccuracy, double desiredFrequency, CyAutoDwrClockFrequencyUnit desiredUnit, bool syncWithMasterClock)
        {
            // DesiredDivider stays 0 here, so this setup always counts as named-frequency unless
            // the signal name is empty.
            SignalName = signalName;
            SignalFrequency = signalFrequency;
            SignalUnit = signalUnit;
            SignalPlusAccuracy = signalPlusAccuracy;
            SignalMinusAccuracy = signalMinusAccuracy;
            DesiredFrequency = desiredFrequency;
            DesiredUnit = desiredUnit;
            SyncWithMasterClock = syncWithMasterClock;
        }
    }
}

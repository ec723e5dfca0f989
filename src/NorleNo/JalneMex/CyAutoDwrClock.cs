/*
 * Read-only views of clock configuration. A common clock interface carries enable state, scope,
 * derivation, periods, divider, accuracy and tolerance figures, and a Source link to another
 * clock. Each derived interface adds the settings of one clock type from a device family, such as
 * crystal, PLL, FLL, selector or timer clocks. Source returns another ICyAutoDwrClock, so callers
 * can follow it from clock to clock. Several derived interfaces redeclare Source with new, so the
 * member that gets read depends on the static type in hand.
 */
using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Every member is a getter, so no clock setting can be changed through these interfaces.
    /// </summary>
    public interface ICyAutoDwrClock
    {
        bool Enabled { get; }
        bool StartOnReset { get; }
        CyAutoDwrClockScope Scope { get; }

        CyAutoDwrClockDeriveType DeriveType { get; }

        /// <summary>
        /// DesiredPeriod and ActualPeriod are separate doubles, so the two can differ. Compare them
        /// with a tolerance rather than with ==.
        /// </summary>
        double DesiredPeriod { get; }

        double ActualPeriod { get; }

        UInt32 Divider { get; }

        /// <summary>
        /// Accuracy and tolerance each come as a separate plus and minus percentage, so a band that
        /// is not symmetric needs both values of its pair.
        /// </summary>
        double PlusAccuracyPercent { get; }

        double MinusAccuracyPercent { get; }

        double PlusTolerancePercent { get; }

        double MinusTolerancePercent { get; }

        /// <summary>
        /// These are two separate flags: one records that checking was asked for, the other whether
        /// the clock supports it. Read both before relying on a tolerance check.
        /// </summary>
        bool UserWantsToleranceChecked { get; }

        bool ClockSupportsToleranceChecks { get; }

        ICyAutoDwrClock Source { get; }

        string DisplayName { get; }

        bool IsSynchronous { get; }

        CyAutoDwrClockDomains Domain { get; }
    }

    public interface ICyAutoDwrClockM0S8BleEco : ICyAutoDwrClock
    {
        UInt32 CapacitanceTrimIn { get; }
        UInt32 CapacitanceTrimOut { get; }
    }

    public interface ICyAutoDwrClockM0S8DigSig : ICyAutoDwrClock
    {
        /// <summary>
        /// Redeclared with new, this hides the base Source. An implementation may return different
        /// objects depending on whether the caller holds this type or ICyAutoDwrClock.
        /// </summary>
        new ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockM0S8ExtClk : ICyAutoDwrClock
    {
        Int32 PortNumber { get; }
        Int32 PortOffset { get; }
    }

    public interface ICyAutoDwrClockM0S8HfClk : ICyAutoDwrClock
    {
        /// <summary>
        /// Returns a value of the nested Source enum, not a clock object. The inherited Source
        /// property still gives the ICyAutoDwrClock.
        /// </summary>
        CyAutoDwrClockM0S8HfClkInfo.Source HfClkSource { get; }
    }

    public interface ICyAutoDwrClockM0S8Imo : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8ImoInfo.CyAutoDwrTrim TrimmedWith { get; }
    }

    public interface ICyAutoDwrClockM0S8LfClk : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8LfClkInfo.Source LfClkSource { get; }
    }

    public interface ICyAutoDwrClockM0S8Pll : ICyAutoDwrClock
    {
        Int32 P { get; }
        Int32 Q { get; }
        bool PQEnteredManually { get; }
    }

    public interface ICyAutoDwrClockM0S8PllDPllDirectSel : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8PllDPllDirectSelInfo.Source SelSource { get; }
    }

    public interface ICyAutoDwrClockM0S8RtcSel : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8RtcSelInfo.Source RtcSelSource { get; }
    }

    /// <summary>
    /// Here DriveLevel, ESR and LoadCapacitance are Int32, while the P35 crystal reports
    /// LoadCapacitance as a double. Code shared across families has to convert between them.
    /// </summary>
    public interface ICyAutoDwrClockM0S8SrssEco : ICyAutoDwrClock
    {
        Int32 DriveLevel { get; }
        Int32 ESR { get; }
        Int32 LoadCapacitance { get; }
    }

    public interface ICyAutoDwrClockM0S8Timer : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8TimerInfo.WdtMode WdtMode { get; }
        /// <summary>
        /// DividerIdx is an unsigned value kept apart from the inherited Divider.
        /// </summary>
        UInt32 DividerIdx { get; }
    }

    public interface ICyAutoDwrClockM0S8TimerSel : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8TimerSelInfo.Source TimerSelSource { get; }
    }

    public interface ICyAutoDwrClockM0S8Wco : ICyAutoDwrClock
    {
        bool HighPower { get; }
    }

    public interface ICyAutoDwrClockM0S8WdtIsr : ICyAutoDwrClock
    {
        bool GenerateIsr { get; }
    }

    public interface ICyAutoDwrClockMxS40DigSig : ICyAutoDwrClock
    {
        new ICyAutoDwrClock Source { get; }
    }

    /// <summary>
    /// This crystal names its members CLoad and Esr, unlike LoadCapacitance and ESR on the M0S8
    /// crystal. The two interfaces share no crystal members beyond the base.
    /// </summary>
    public interface ICyAutoDwrClockMxS40Eco : ICyAutoDwrClock
    {
        Int32 CLoad { get; }
        Int32 Esr { get; }
        Int32 DriveLevel { get; }
    }

    /// <summary>
    /// Mult, DivReference and LockTolerance are integers. DividersSetManually is a separate flag
    /// beside them.
    /// </summary>
    public interface ICyAutoDwrClockMxS40Fll : ICyAutoDwrClock
    {
        Int32 Mult { get; }
        Int32 DivReference { get; }
        bool UseDivOutput { get; }
        Int32 LockTolerance { get; }
        bool DividersSetManually { get; }
    }

    public interface ICyAutoDwrClockMxS40Ilo : ICyAutoDwrClock
    {
        bool RunInHibernation { get; }
    }

    public interface ICyAutoDwrClockMxS40Imo : ICyAutoDwrClock
    {
        CyAutoDwrClockMxS40ImoTrim TrimmedWith { get; }
    }

    public interface ICyAutoDwrClockMxS40Pll : ICyAutoDwrClock
    {
        Int32 FeedbackDiv { get; }
        Int32 ReferenceDiv { get; }
        Int32 OutputDiv { get; }
        bool DividersSetManually { get; }
        /// <summary>
        /// Optimization gives the solver choice alongside the three integer dividers.
        /// </summary>
        CyAutoPLLSolverOptimization Optimization { get; }
    }

    public interface ICyAutoDwrClockMxS40TimerClk : ICyAutoDwrClock
    {
        /// <summary>
        /// HF0Div and TimerDiv are two unsigned dividers reported apart from the base Divider.
        /// </summary>
        UInt32 HF0Div { get; }
        UInt32 TimerDiv { get; }
    }

    public interface ICyAutoDwrClockMxS40Wco : ICyAutoDwrClock
    {
        bool Bypass { get; }
    }

    /// <summary>
    /// Every P35 interface except Usb redeclares Source with new.
    /// </summary>
    public interface ICyAutoDwrClockP35DigSig : ICyAutoDwrClock
    {
        new ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Ilo : ICyAutoDwrClock
    {
        new ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Imo : ICyAutoDwrClock
    {
        new ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Master : ICyAutoDwrClock
    {
        new ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Pll : ICyAutoDwrClock
    {
        new ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Usb : ICyAutoDwrClock
    {
        bool Imo2xInUse { get; }
    }

    public interface ICyAutoDwrClockP35Xtal : ICyAutoDwrClock
    {
        new ICyAutoDwrClock Source { get; }

        bool EnableAutomaticGainControl { get; }
        bool EnableFaultRecovery { get; }

        /// <summary>
        /// For reference levels, the feedback and watchdog bytes each come as a custom and an
        /// actual value. The custom value may therefore differ from the one reported as actual.
        /// </summary>
        bool UseCustomReferenceLevel { get; }
        byte CustomReferenceFeedback { get; }
        byte CustomReferenceWatchdog { get; }
        byte ActualReferenceFeedback { get; }
        byte ActualReferenceWatchdog { get; }

        bool HaltOnEcoStartupError { get; }
        bool UseOscillatorVoltPumps { get; }
        double LoadCapacitance { get; }
        double ShuntCapacitance { get; }

        /// <summary>
        /// Gain follows the same pattern of a Use flag, a custom byte and an actual byte.
        /// </summary>
        bool UseCustomAmplifierGain { get; }
        byte CustomAmplifierGain { get; }
        byte ActualAmplifierGain { get; }

        /// <summary>
        /// Timeouts are uint, unlike the byte-sized gain and reference fields.
        /// </summary>
        bool UseCustomTimeout { get; }
        uint CustomTimeout { get; }
        uint ActualTimeout { get; }
    }

    public interface ICyAutoDwrClockP35Xtal32kHz : ICyAutoDwrClock
    {
        new ICyAutoDwrClock Source { get; }
    }
}

/*
 * Declares the design-wide query a component can ask about its design: clocks, display
 * preferences, voltage and other references, global analog lines, pin assignments, bootloader
 * communication components, the application type and the pump clock mode. Small enums used by
 * these answers and a callback type taking instance and terminal queries sit alongside.
 * DesignInfoAvailable is a flag a caller can read before the other members. Several clock members
 * are marked obsolete and still compile with a warning.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// True is 0, so an unset field of this type reads as True, not Unknown.
    /// </summary>
    public enum CyTriStateBoolean
    {
        True,
        False,
        Unknown,
    }

    public enum CyPumpClockMode_v1
    {
        HighPerformance,
        LowPower,
        Manual
    }

    /// <summary>
    /// NONE is 0 and so the default of an unset value.
    /// </summary>
    public enum CyCodeSharingMode_v1
    {
        NONE,
        EXPORT,
        IMPORT
    };

    /// <summary>
    /// Normal is 0 and so the default of an unset value.
    /// </summary>
    public enum CyApplicationType_v1
    {
        Normal,
        Bootloader,
        Bootloadable,
        MultiAppBootloader
    }

    public delegate void DralaLixUpdated_v1(ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery);

    public interface IDralaLixQuery_v1
    {
        bool DesignInfoAvailable { get; }

        #region Clocks
        /// <summary>
        /// These overloads differ only by the clock data interface; since v3 extends v2 and v2
        /// extends v1, the compiler picks the most derived interface the argument's static type
        /// provides, so data typed as v3 yields an ICyClockControl_v3 and data typed as v1 yields
        /// only an ICyClockControl_v1.
        /// </summary>
        ICyClockControl_v1 CreateClockCustomizerControl<Tedit>(ICyClockControlData_v1<Tedit> clockData, Tedit instEdit);
        ICyClockControl_v2 CreateClockCustomizerControl<Tedit>(ICyClockControlData_v2<Tedit> clockData, Tedit instEdit);
        ICyClockControl_v3 CreateClockCustomizerControl<Tedit>(ICyClockControlData_v3<Tedit> clockData, Tedit instEdit);
        ICyAdvClockControl_v1 CreateClockCustomizerAdvControl<Tedit>(ICyAdvClockControlData_v1<Tedit> clockData, Tedit instEdit);
        IEnumerable<string> ClockIDs { get; }
        string GetClockName(string clkID);
        [Obsolete("This method has been replaced by IsClockDesignWide due to Global clocks being renamed to Design-wide clocks.")]
        bool IsClockGlobal(string clkID);
        [Obsolete("This method has been replaced by IsClockSystem due to Built-in clocks being renamed to System clocks.")]
        bool IsClockBuiltin(string clkID);
        bool IsClockDesignWide(string clkID);
        bool IsClockSystem(string clkID);
        bool IsClockLocal(string clkID);
        bool IsClockSourceOnly(string clkID);
        bool IsValidClockID(string clkID);
        bool IsClockSolved(string clkID);
        /// <summary>
        /// The frequency comes back as a double and a byte through out parameters, with the bool
        /// result as the success answer.
        /// </summary>
        bool GetClockActualFreq(string clkID, out double freq, out byte exp);
        uint GetClockDivider(string clkID);
        bool GetClockEnabled(string clkID);
        double GetClockPlusAccuracyPercent(string clkID);
        double GetClockMinusAccuracyPercent(string clkID);
        string GetClockAPIPrefix(string clkID);
        CyTriStateBoolean GetClockSyncWithMasterClk();
        bool IsClockDigital(string clkID);
        bool IsClockAnalog(string clkID);
        bool IsClockFF(string clkID);
        bool IsClockPlacementAuto(string clkID);
        string GetDefaultExistingClkID();
        string GetDefaultPhaseAlignClkID();
        bool IsClockStartedOnReset(string clkID);
        [Obsolete("This has been replaced by IsValidNewLocalReference and IsValidExistingLocalReference.")]
        bool IsValidLocalReference(string clkID);
        bool IsValidNewLocalReference(string clkID);
        bool IsValidPhaseAlignReference(string clkID);
        bool IsValidExistingLocalReference(string clkID);
        #endregion
        #region Colors
        IDralaLixEntryPrefs_v1 Preferences { get; }
        #endregion
        #region VRef
        IEnumerable<string> VRefIDs { get; }
        string GetVRefName(string vRefID);
        string VRefDefaultID { get; }
        #endregion
        #region Programmable Reference
        IEnumerable<Tuple<int, string>> GetProgrammableReferenceSources();
        IEnumerable<Tuple<int, string>> GetProgrammableReferenceTapPoints(int reference);
        #endregion
        #region GSRefs
        /// <summary>
        /// GS references follow the same pattern as VRef and global analog lines: a list of IDs,
        /// lookups of name and other text by ID, and a default ID.
        /// </summary>
        IEnumerable<string> GSRefIDs { get; }
        string GetGSRefName(string gsRefID);
        string GetGSRefAbbr(string gsRefID);
        string GetGSRefDescription(string gsRefID);
        string GSRefDefaultID { get; }
        #endregion
        #region Global Analog Lines
        IEnumerable<string> GblAnaLocIDs { get; }
        string GetGblAnaLocName(string guid);
        string GetGblAnaLocAbbr(string guid);
        string GblAnaLocDefaultID { get; }
        #endregion
        #region Pins
        List<CyPinAssignmentInfo_v1> GetPinAssignmentInfo_v1(int index);
        #endregion
        #region Connections
        IEnumerable<string> GetBootloaderCommunicationComponents();
        #endregion
        #region 
        CyApplicationType_v1 ApplicationType { get; }
        #endregion
        /// <summary>
        /// Unlike the other members this reports a CyCustErr status and hands the mode back by out
        /// parameter; C# requires the out value to be assigned even when the status reports an
        /// error, so read the status first.
        /// </summary>
        CyCustErr GetPumpClockMode(out CyPumpClockMode_v1 pumpMode);
    }
}

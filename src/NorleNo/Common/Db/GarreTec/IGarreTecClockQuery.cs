/*
 * Clock queries keyed by a clock ID string. Callers enumerate ClockIDs or test IsKnownClockID,
 * then ask for a clock's display and API names, scope, derive type, digital, analog or FF kind,
 * period, frequency, divider, accuracy, placement, reset start, master sync, source clock and
 * error. Desired and actual period and frequency are separate members. Reference checks cover new
 * and existing local references and phase-align references, each kind with a default ID getter.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public interface IGarreTecClockQuery
    {
        /// <summary>
        /// Returns a sequence, so one clock ID can map to zero or more document locations.
        /// </summary>
        IEnumerable<CyDocLoc>   CreateDocLoc                (string clkID);
        IEnumerable<string>     ClockIDs                    { get; }
        bool                    IsKnownClockID              (string clkID);
        bool                    GetClockEnabled             (string clkID);
        bool                    IsValidNewLocalReference    (string clkID);
        bool                    IsValidExistingLocalReference(string clkID);
        bool                    IsValidPhaseAlignReference  (string clkID);
        string                  GetClockDisplayName         (string clkID);
        CyClockScope            GetClockScope               (string clkID);
        CyClockDeriveType       GetClockDeriveType          (string clkID);     
        bool                    IsClockDigital              (string clkID);
        bool                    IsClockAnalog               (string clkID);
        bool                    IsClockFF                   (string clkID);
        double                  GetClockActualPeriod        (string clkID);
        string                  GetClockAPIName             (string clkID);
        string                  GetDefaultExistingClkID     ();
        string                  GetDefaultPhaseAlignClkID   ();
        /// <summary>
        /// The two GetClockActualFreq overloads differ in form: one returns a CyFrequency, the
        /// other returns a bool and passes the value back as a double and a byte unit through out
        /// parameters.
        /// </summary>
        CyFrequency             GetClockActualFreq          (string clkID);
        bool                    GetClockActualFreq          (string clkID, out double freq, out byte unit);
        uint                    GetClockDivider             (string clkID);
        /// <summary>
        /// Plus and minus accuracy are separate percentages, so a tolerance can differ on each
        /// side.
        /// </summary>
        double                  GetClockPlusAccuracyPercent (string clkID);
        double                  GetClockMinusAccuracyPercent(string clkID);
        double                  GetClockDesiredPeriod       (string clkID);
        CyFrequency             GetClockDesiredFreq         (string clkID);
        CyClockPlacement        GetDesiredClockPlacement    (string clkID);
        bool                    GetStartedOnReset           (string clkID);
        CyErr                   GetClockError               (string clkID);
        bool                    GetClockSyncWithMasterClk   (string clkID);
        /// <summary>
        /// A single property, not a query per clock ID.
        /// </summary>
        string                  SynthWithMasterClkName      { get; }                   
        bool                    HasSourceClockID            (string clkID);
        string                  GetSourceClockId            (string clkID);
        /// <summary>
        /// Takes no clock ID; it hands back the mode through an out parameter and its status as a
        /// CyErr.
        /// </summary>
        CyErr                   GetPumpClockMode            (out CyPumpClockMode_v1 clockMode);
    }
}

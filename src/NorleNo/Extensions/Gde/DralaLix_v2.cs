/*
 * Declares both sides of the clock editing controls. The data interfaces, generic over the editing
 * handle Tedit, supply current values, validate text and receive changes. The control interfaces
 * push new values into the shown control through their Update methods. The basic pair covers
 * frequency, divider, source clock, tolerance and fractional divider; the advanced pair covers
 * sync and an analog/digital output option.
 */
using System.Windows.Forms;

using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// Each Is…Valid method takes the raw string from the control and answers with a CyCustErr,
    /// while the matching On…Changed method receives the already typed value.
    /// </summary>
    public interface ICyClockControlData_v1<Tedit>
    {
        bool GetIsNewFreqClock(Tedit data);
        bool GetIsNewDividerClock(Tedit data);
        bool GetIsExistingClock(Tedit data);
        double GetPlusTolerance(Tedit data);
        double GetMinusTolerance(Tedit data);
        bool GetCheckTolerance(Tedit data);
        double GetFrequencyValue(Tedit data);
        /// <summary>
        /// Frequency is split into a double value and a byte unit, the same pair OnFreqChanged and
        /// UpdateDisplayedFrequency use.
        /// </summary>
        byte GetFrequencyUnit(Tedit data);
        uint GetDivider(Tedit data);
        string GetSrcClkID(Tedit data);
        string GetSrcClkName(Tedit data);
        bool GetFractDividerUsed(Tedit data);
        uint GetFractDividerNumerator(Tedit data);
        uint GetFractDividerDenominator(Tedit data);
        CyCustErr IsFreqValid(Tedit data, string value);
        CyCustErr IsFreqUnitValid(Tedit data, string value);
        CyCustErr IsDividerValid(Tedit data, string value);
        CyCustErr IsSourceClkIdValid(Tedit data, string value);
        CyCustErr IsPlusToleranceValid(Tedit data, string value);
        CyCustErr IsMinusToleranceValid(Tedit data, string value);
        void OnFreqChanged(Tedit data, double frequencyValue, byte frequencyUnit);
        void OnDividerChanged(Tedit data, uint divider);
        void OnSourceClkChanged(Tedit data, string srcClkID, string srcClkName);
        void OnUseFreqChanged(Tedit data, bool isNewFreqClock);
        void OnIsNewChanged(Tedit data, bool isExistingClock);
        void OnUseDividerChanged(Tedit data, bool isNewDividerClock);
        void OnPlusToleranceChanged(Tedit data, double plusTolerance);
        void OnMinusToleranceChanged(Tedit data, double minusTolerance);
        void OnCheckToleranceChanged(Tedit data, bool checkTolerance);
        /// <summary>
        /// Both fractional divider callbacks carry the denominator, so the receiver gets the whole
        /// fraction in a single call.
        /// </summary>
        void OnFractDividerUsedChanged(Tedit data, bool used, uint denominator);
        void OnFractDividerNumeratorChanged(Tedit data, uint numerator, uint denominator);
    }

    public interface ICyClockControl_v1
    {
        Control DisplayControl { get; }
        void UpdateDisplayedFrequency(double value, byte unit);
        void UpdateDisplayedDivider(uint divider);
        /// <summary>
        /// Clock type goes out as three separate bools, mirroring GetIsNewFreqClock,
        /// GetIsNewDividerClock and GetIsExistingClock.
        /// </summary>
        void UpdateDisplayedClockType(bool isNewFreqClock, bool isNewDividerClock, bool isExistingClock);
        void UpdateDisplayedToleranceInfo(double plusTolerancePercent, double minusTolerancePercent, bool checkTolerance);
        void UpdateDisplayedSourceClockInfo(string srcClkID, string srcClkName);
    }

    public interface ICyAdvClockControlData_v1<Tedit>
    {
        bool GetSync(Tedit data);
        bool GetUseAnalogDigitalOutput(Tedit data);
        void OnSyncChanged(Tedit data, bool value);
        void OnUseAnalogDigitalOutputChanged(Tedit data, bool value);
    }

    public interface ICyAdvClockControl_v1
    {
        Control DisplayControl { get; }
        void UpdateSync(bool value);
        void UpdateUseAnalogDigitalOutput(bool value);
    }
}

/*
 * Declares the clock types, interfaces and clock model contract, plus a helper that ties a text
 * box to a percentage value. The helper subscribes to the box's Validating event when constructed
 * and unsubscribes in Dispose. The Percent setter writes formatted text into the box, and
 * validation parses the text back into the stored value only when parsing succeeds and the sign is
 * allowed. Its static methods format a minus/plus range and parse percentage text.
 */
using System;
using System.Collections.Generic;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using System.Globalization;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    /// <summary>Shape of a solved clock's signal, when the solver knows it.</summary>
    public enum CyClockWaveform
    {
        UNKNOWN,
    }

    /// <summary>Unit of a clock accuracy.</summary>
    public enum CyUnit
    {
        Pct,
        PPM,
    }

    /// <summary>A control that shows the sources a clock can be taken from.</summary>
    public interface ICyClockSourceControl : IDisposable
    {
        Control DisplayControl { get; }
        void UpdateDisplay(CySchematic elabedSchematic);
        /// <summary>
        /// A settable delegate rather than an event, so the host assigns one callback and assigning
        /// again replaces it.
        /// </summary>
        MethodInvoker SelectedSourceClockChanged { get; set; }
        string SelectedSourceClockID { get; set; }
        string SelectedSourceClockName { get; }
        string SelectedSourceClockNetListName { get; }
        bool SupportsExpandingCollapsing { get; }
        void CollapseAll();
        void ExpandAll();
        bool GetSourceClkInfoFromName(string srcClkName, out string srcClkId, out string srcClkNetlistName);
    }

    /// <summary>A clock that is phase aligned to another clock.</summary>
    public interface ICyAlignedClockInfoQuery : ICyClockInfoQuery
    {
        string AlignedClkID { get; }
        string AlignedClkName { get; }
    }

    /// <summary>A control that edits the input of a clock multiplexer.</summary>
    public interface ICyClkMuxInputControl
    {
    }

    /// <summary>
    /// Shows a percentage in a text box and reads it back; also formats and parses percentages.
    /// </summary>
    public class CyPercentTextBoxHelper : IDisposable
    {
        /// <summary>
        /// Up to three decimals with trailing zeros dropped, e.g. 12.50 shows as "12.5" and 0.1234
        /// as "0.123", using the current culture's decimal separator.
        /// </summary>
        private const string DEFAULT_FORMAT = "0.###";
        private readonly TextBox m_textBox;
        private readonly string m_format;
        private readonly bool m_allowNegative;
        private double m_percent;

        public CyPercentTextBoxHelper(TextBox textBox, string format, bool allowNegative)
        {
            m_textBox = textBox;
            // A null or empty format falls back to DEFAULT_FORMAT.
            m_format = string.IsNullOrEmpty(format) ? DEFAULT_FORMAT : format;
            m_allowNegative = allowNegative;
            // The handler keeps the text box and this helper linked until Dispose removes it.
            m_textBox.Validating += TextBox_Validating;
        }

        /// <summary>The value shown, in percent.</summary>
        public double Percent
        {
            get { return m_percent; }
            set
            {
                // The setter does no sign or range check, so a negative value is stored and shown
                // even when allowNegative is false.
                m_percent = value;
                m_textBox.Text = value.ToString(m_format, CultureInfo.CurrentCulture);
            }
        }

        private void TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            double pct;
            var err = ConvertToPercent(m_textBox.Text, out pct);
            // Unparsable text, or a negative number when negatives are not allowed, leaves
            // m_percent at its previous value. The event is not cancelled, so the box keeps the
            // typed text, e.g. "-5" with allowNegative false still reads back the old Percent.
            if (err.IsOk && (m_allowNegative || pct >= 0))
            {
                m_percent = pct;
            }
        }

        /// <summary>"a%" when both sides are equal, else "-a/+b" (without the percent sign).</summary>
        public static string GetPercentRangeDisplay(double minusPercent, double plusPercent, string format)
        {
            // Exact double equality picks the symmetric form, e.g. 2 and 2 with "0.#" give "±2",
            // while 1 and 2 give "-1/+2".
            if (minusPercent == plusPercent)
            {
                return "±" + plusPercent.ToString(format, CultureInfo.CurrentCulture);
            }
            // The numbers are formatted in the current culture, and the "-" and "/+" around them
            // are fixed text.
            return string.Format("-{0}/+{1}", minusPercent.ToString(format, CultureInfo.CurrentCulture),
                                 plusPercent.ToString(format, CultureInfo.CurrentCulture));
        }

        /// <summary>Reads a percentage, with or without a trailing percent sign.</summary>
        public static CyErr ConvertToPercent(string text, out double percent)
        {
            // Null is treated as empty, surrounding whitespace is removed, and all trailing
            // percent signs are stripped, e.g. " 12.5 %% " becomes "12.5". Empty text then fails
            // to parse.
            var trimmed = (text ?? string.Empty).Trim().TrimEnd('%').Trim();
            // NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
            // whitespace but no group separators, so "1,000" fails under a culture that uses a
            // comma for grouping.
            if (double.TryParse(trimmed, NumberStyles.Float, CultureInfo.CurrentCulture, out percent))
            {
                return CyErr.Ok;
            }
            // The message quotes the caller's original text, not the trimmed form.
            return new CyErr(string.Format("'{0}' is not a valid percentage.", text));
        }

        public void Dispose()
        {
            // Without this removal the text box would keep calling into the helper after it is
            // disposed.
            m_textBox.Validating -= TextBox_Validating;
        }
    }
}

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    /// <summary>A clock as the editors, the solver and the build read it.</summary>
    public interface ICyClockInfoQuery
    {
        double ActualPeriod { get; }
        bool CheckTolerance { get; }
        CyClockDeriveType DeriveType { get; }
        double DesiredPeriod { get; }
        string DisplayName { get; }
        uint Divider { get; }
        bool Enabled { get; }
        string GetToolTip();
        string Id { get; }
        bool IsSynchronous(ICyClockModel model);
        double MinusAccuracyPercent { get; }
        double MinusTolerancePercent { get; }
        string NetlistName { get; }
        double PlusAccuracyPercent { get; }
        double PlusTolerancePercent { get; }
        CyClockScope Scope { get; }
        bool ShowInDWR { get; }
        string SrcClkID { get; }
        string SrcClkName { get; }
        bool StartOnReset { get; }
    }
}

namespace NorleNo.Device.FitLib.DesignWideResources
{
    /// <summary>The clock model as the editors, the other models and the build read it.</summary>
    public interface ICyClockModel : ICyResourceModel
    {
        int ActiveClockSolver { get; set; }
        IEnumerable<string> ClockIDs { get; }
        IEnumerable<string> ConfigurableClockIDs { get; }
        bool GetCanSetStartOnReset( string clkID );
        CyFrequency GetClockActualFreq( string clkID );
        /// <summary>
        /// Overload that reports the actual frequency through out parameters and a success flag
        /// instead of returning a CyFrequency.
        /// </summary>
        bool GetClockActualFreq( string clkID, out double freq, out byte unit );
        bool GetClockCheckTolerance( string clkID );
        CyFrequency GetClockDesiredFreq( string clkID );
        string GetClockDisplayName( string clkID );
        uint GetClockDivider( string clkID );
        CyClockDomains GetClockDomain( string clkID );
        bool GetClockEnabled( string clkID );
        ICyClockInfoQuery GetClockInfoQueryByID( string clkID );
        bool GetClockIsDirectConnect( string clkID );
        bool GetClockIsToleranceUsed( string clkID );
        double GetClockMinusAccuracyPercent( string clkID );
        double GetClockMinusTolerancePercent( string clkID );
        double GetClockPlusAccuracyPercent( string clkID );
        double GetClockPlusTolerancePercent( string clkID );
        CyClockScope GetClockScope( string clkID );
        string GetDesignWideClockCompName();
        Tuple<string, CyVersion> GetDesignWideClockPDLInfo();
        string GetErrorMsg(string id);
        uint GetFractDividerNumerator( string clkID );
        bool GetFractDividerUsed( string clkID );
        string GetInfoMsg( string clkID );
        CyInst GetInstance(string instGuidPath);
        string GetSourceDisplayName( string clkID );
        string GetStartOnResetToolTip( string clkID );
        bool GetStartedOnReset( string clkID );
        string GetWarningMsg( string clkID );
        bool IsClockRemovable( string clkID );
        bool IsKnownClockID( string clkID );
        bool IsKnownClockName( string clkname );
        bool IsPreservedClockName( string clkname );
        bool IsScBoostPumpClk( string clkID );
        bool IsSynchronous( string clkID );
        bool IsValidExistingDesignWideReference( string clkID );
        bool IsValidNewDesignWideReference( string clkID );
        uint NumClockSolvers { get; }
        CyErr RemoveClock( string clkID  );
        bool ReservedForClockUse( CyPad pad, out string clkName );
        void SetStartOnReset( string clkID, bool startOnReset );
        /// <summary>
        /// Overload that applies one start-on-reset flag to several clock IDs at once.
        /// </summary>
        void SetStartOnReset( IEnumerable<string> clkIDs, bool startOnReset );
    }
}

using System;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;

using CyResourceEntryDict = NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.Db.DeviceDb.Catalog.CyResourceEntry>;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    /// <summary>
    /// A clock of an M0S8 device. A clock without a source is an oscillator running at its desired
    /// frequency (IMO, ILO). A clock with a source runs at the source divided by an integer: the
    /// divider is fixed for a divider clock, and chosen to come nearest the desired frequency
    /// otherwise.
    /// </summary>
    public class CyM0S8ClockInfo : CyClockInfo
    {
        public CyM0S8ClockInfo(string clkID, string name, CyClockInfoDefaults defaults)
            : base(clkID, name, defaults.NetlistName, 0, 0, defaults)
        {
        }

        public CyM0S8ClockInfo(string clkID, CyResourceEntryDict config, CyClockInfoDefaults defaults)
            : base(clkID, defaults.Name, defaults.NetlistName, 0, 0, config, defaults)
        {
        }

        private CyM0S8ClockInfo(CyM0S8ClockInfo src)
            : base(src)
        {
        }

        /// <summary>
        /// System clocks with a source (HFCLK, SYSCLK) feed the peripheral dividers, so they are
        /// sources for design-wide clocks as well as the design-wide clocks themselves.
        /// </summary>
        public override bool IsValidNewDividedDesignWideClkSrc
        {
            get { return Scope == CyClockScope.DesignWide || (Scope == CyClockScope.System && HasSrcClk); }
        }

        public override bool IsValidNewDividedLocalClkSrc
        {
            get { return IsValidNewDividedDesignWideClkSrc; }
        }

        /// <summary>Takes the settings the design-wide clock dialog returned.</summary>
        public void Apply(DralaLixWideClockEditorResultInfo result)
        {
            m_name.Value = result.ClkName;
            m_netlistName.Value = result.ClkName;
            DeriveType = result.UseFreq ? CyClockDeriveType.AUTO : CyClockDeriveType.Divider;
            DesiredFrequency = result.ClkFreq;
            SrcClkID = result.SrcID;
            SrcClkName = result.SrcName;
            Divider = Math.Max(1u, result.Divider);
            m_plusTolerancePercent.Value = result.PlusTolerance;
            m_minusTolerancePercent.Value = result.MinusTolerance;
            m_checkTolerance.Value = result.CheckTolerance;
            StartOnReset = result.StartOnReset;
        }

        public override bool DidDWREditorChange(CyClockInfo model)
        {
            return !CyResourceEntry.IsEquivalent(CreateConfigDict(), model.CreateConfigDict());
        }

        public override CyClockInfo CloneForEditor()
        {
            return new CyM0S8ClockInfo(this);
        }

        public override void CheckDRCs(ICyClockModel model, CyElabInfo info)
        {
            if (DRC_Enabled(model) || !HasSrcClk || !UseTolerance || !CheckTolerance || ActualPeriod <= 0)
            {
                return;
            }

            // The error in percent of the desired frequency, positive when the clock runs fast.
            double desired = DesiredFrequency.GetFrequencyIn(CyFrequency.FRQ_HZ);
            double actual = CyFrequency.PeriodToFreq(ActualPeriod).GetFrequencyIn(CyFrequency.FRQ_HZ);
            double errPercent = (desired == 0) ? 0 : 100.0 * (actual - desired) / desired;
            if (errPercent > PlusTolerancePercent || -errPercent > MinusTolerancePercent)
            {
                ((CyClockModel<CyM0S8ClockInfo>)model).AddClockLevelError(this, string.Format("Clock '{0}' runs at {1}, outside the tolerance of {2}.",
                    DisplayName, CyFrequency.PeriodToFreq(ActualPeriod),
                    CyPercentTextBoxHelper.GetPercentRangeDisplay(MinusTolerancePercent, PlusTolerancePercent, "0.###")));
            }
        }

        public override void ResetSolution()
        {
            // An oscillator's frequency is its own setting; every other clock is solved anew.
            if (HasSrcClk)
            {
                ActualPeriod = 0;
            }
            else
            {
                ActualPeriod = DesiredPeriod;
            }
        }

        protected override void PerformSolve(ICyClockModel model)
        {
            if (!HasSrcClk)
            {
                SetSolution(string.Empty, string.Empty, 1, DesiredPeriod, Waveform);
                return;
            }

            ICyClockInfoQuery src = model.GetClockInfoQueryByID(SrcClkID);
            if (src == null || src.ActualPeriod <= 0)
            {
                SetError(model, string.Format(ralrilor.DWR_Error_ReferenceNotFound, SrcClkName, DisplayName), CyClkSolutionParts.ActualPeriod);
                return;
            }

            uint divider = Divider;
            if (DeriveType != CyClockDeriveType.Divider || divider == 0)
            {
                // The divider that brings the source nearest the desired frequency.
                divider = (uint)Math.Max(1, Math.Round(DesiredPeriod / src.ActualPeriod));
            }
            SetSolution(SrcClkID, src.DisplayName, divider, src.ActualPeriod * divider, Waveform);
        }

        protected override void UpdateCalculatedAccuracy(ICyClockModel model)
        {
            if (HasSrcClk)
            {
                SetAccuracyBasedOnRefClk(this, model);
            }
        }

        protected override void SetError(ICyClockModel model, string msg, CyClkSolutionParts partsToClear)
        {
            ClearSolution(partsToClear);
            ((CyClockModel<CyM0S8ClockInfo>)model).AddClockLevelError(this, msg);
        }
    }
}

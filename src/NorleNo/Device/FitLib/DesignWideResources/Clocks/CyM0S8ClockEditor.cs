using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    /// <summary>
    /// The clock table of an M0S8 device: type, name, desired and actual frequency, accuracy,
    /// tolerance, divider, start on reset and input clock.
    /// </summary>
    public class CyM0S8ClockTV : CyClockTV
    {
        public override void SetupColumns()
        {
            var comparer = new CyClockColumnComparer((c1, c2) => string.Compare(Convert.ToString(c1.Value), Convert.ToString(c2.Value), StringComparison.CurrentCultureIgnoreCase));
            SetupTypeColumn();
            SetupNameColumn(comparer);
            SetupDesiredFreqColumn(null);
            SetupActualFreqColumn(null);
            SetupAccuracyColumn(null, comparer);
            SetupToleranceColumn(null, comparer);
            SetupDividerColumn(null, comparer);
            SetupStartOnResetColumn(comparer);
            SetupInputClkColumn(comparer);
        }

        protected override CyTableViewRow CreateRow()
        {
            return new CyTableViewRow(new CyTableViewCell[]
            {
                CreateTypeCell(), CreateNameCell(), CreateDesiredFreqCell(), CreateActualFreqCell(), CreateAccuracyCell(),
                CreateToleranceCell(), CreateDividerCell(), CreateStartOnRestCell(), CreateInputClkCell()
            });
        }
    }

    /// <summary>
    /// The clock editor of an M0S8 device. Design-wide clocks are added and changed through the
    /// design-wide clock dialog; the system clocks are shown in the same dialog, read only.
    /// </summary>
    public class CyM0S8ClockEditor : CyClockEditor<CyM0S8ClockModel, CyM0S8ClockTV>
    {
        public static Tuple<string, Image, CyDwrEditorCreator> SetupInfo
        {
            get
            {
                return new Tuple<string, Image, CyDwrEditorCreator>(ralrilor.Clocks, ralrilor.ClockImage,
                    (dwrMgr, fwk) => new CyM0S8ClockEditor(dwrMgr, fwk));
            }
        }

        private CyM0S8ClockEditor(ICyResourceEditorMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework, new CyM0S8ClockTV(), CyResourceType.Clock)
        {
        }

        protected override void AddDesignWideClock()
        {
            var result = new DralaLixWideClockEditorHelper(ResModel).AddDesignWideClock(clk => false, string.Empty, string.Empty, false, ViewerSources(), null);
            if (result != null)
            {
                ResModel.SetDesignWideClock(result);
            }
        }

        protected override void EditDesignWideClock(string clkID)
        {
            var result = new DralaLixWideClockEditorHelper(ResModel).EditDesignWideClock(clkID, false, clk => false, string.Empty, string.Empty, false, ViewerSources(), null);
            if (result != null)
            {
                ResModel.SetDesignWideClock(result);
            }
        }

        /// <summary>
        /// The sources a design-wide clock can take besides the other clocks: a clock signal of the
        /// design or a clock pin, each picked in its clock source viewer.
        /// </summary>
        private IEnumerable<CyPair<object, CyClockControl.CyGetClockDelegate>> ViewerSources()
        {
            return new[]
            {
                new CyPair<object, CyClockControl.CyGetClockDelegate>("Signal...", () => PickSource(CyClockSourceViewer.CreateSignalViewer(ResModel.DWRMgr))),
                new CyPair<object, CyClockControl.CyGetClockDelegate>("Pin...", () => PickSource(CyClockSourceViewer.CreatePinViewer(ResModel.DWRMgr))),
            };
        }

        private static CyInputClock PickSource(CyClockSourceViewer viewer)
        {
            using (viewer)
            {
                if (viewer.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(viewer.SourceClockID))
                {
                    return null;
                }
                return new CyInputClock(viewer.SourceClockName, viewer.SourceClockID, viewer.SourceClockFreq, 1, viewer.PlusAccuracyPercent,
                    viewer.MinusAccuracyPercent, CyClockInfo.CreateClockAPIPrefix(viewer.SourceClockName, CyClockScope.Global), true);
            }
        }

        /// <summary>The system clocks of an M0S8 follow the device: they are shown, not changed.</summary>
        protected override void EditSystemClocks(string clkId)
        {
            MessageBox.Show(string.Format("{0}: {1} ({2})", ResModel.GetClockDisplayName(clkId), ResModel.GetClockActualFreq(clkId),
                            ResModel.GetSourceDisplayName(clkId)), ralrilor.Clocks, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}

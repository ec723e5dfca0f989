using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    /// <summary>
    /// The clocks of an M0S8 device: the system clocks (the IMO and ILO oscillators, HFCLK taken
    /// from the IMO and SYSCLK from HFCLK) and the design-wide clocks the user adds, each one a
    /// peripheral divider of HFCLK or of another clock. The settings are kept under the clock key of
    /// the design-wide resources.
    /// </summary>
    public class CyM0S8ClockModel : CyClockModel<CyM0S8ClockInfo>
    {
        public const string IMO_ID = "IMO";
        public const string ILO_ID = "ILO";
        public const string HFCLK_ID = "HFCLK";
        public const string SYSCLK_ID = "SYSCLK";

        private const double ILO_KHZ = 32;

        /// <summary>Peripheral clock dividers of the device; 0 when the device data names none.</summary>
        private int m_numDividers;

        public CyM0S8ClockModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework)
        {
        }

        private CyM0S8ClockModel(CyM0S8ClockModel src)
            : base(src)
        {
            m_numDividers = src.m_numDividers;
            foreach (var clk in src.m_clocks.Values)
            {
                m_clocks.Add(clk.Id, (CyM0S8ClockInfo)clk.CloneForEditor());
            }
        }

        #region Loading and changing the clocks

        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
            int? dividers = device.IpBlocks == null ? null :
                device.IpBlocks.GetIPBlockParamValue(CyHardwareIPBlockType.M0S8_CLOCK_PERI, 0, CyHardwareIPBlockType.M0S8_CLOCK_PERI_PARAM_CLK_DIV_16);
            m_numDividers = dividers ?? 0;
        }

        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
            ICyDcDevice device = DeviceQuery.SelectedDevice;
            CyDictionary<string, CyResourceEntry> stored = GetStoredData(CyResourceDWRKey.Clock);
            CyDictionary<string, CyResourceEntry> systemClks = GetGroup(stored, KEY_SYSTEM_CLKS);

            m_clocks.Clear();
            double imoMHz = (device == null || device.DeviceParams == null || device.DeviceParams.DefaultImoFreq == 0) ? 24 : device.DeviceParams.DefaultImoFreq;
            AddSystemClock(systemClks, IMO_ID, imoMHz, CyFrequency.FRQ_MHZ, null);
            AddSystemClock(systemClks, ILO_ID, ILO_KHZ, CyFrequency.FRQ_KHZ, null);
            AddSystemClock(systemClks, HFCLK_ID, imoMHz, CyFrequency.FRQ_MHZ, IMO_ID);
            AddSystemClock(systemClks, SYSCLK_ID, imoMHz, CyFrequency.FRQ_MHZ, HFCLK_ID);

            foreach (var kvp in GetGroup(stored, KEY_DESIGN_WIDE_CLKS))
            {
                if (kvp.Value.IsType<CyDictionary<string, CyResourceEntry>>())
                {
                    var clk = new CyM0S8ClockInfo(kvp.Key, kvp.Value.GetValueAs<CyDictionary<string, CyResourceEntry>>(),
                                                  CreateDefaults(string.Empty, CyClockScope.DesignWide, 0, 0, null));
                    m_clocks[clk.Id] = clk;
                }
            }

            SolveClocks();
        }

        private static CyDictionary<string, CyResourceEntry> GetGroup(CyDictionary<string, CyResourceEntry> stored, string key)
        {
            CyResourceEntry entry;
            if (stored.TryGetValue(key, out entry) && entry.IsType<CyDictionary<string, CyResourceEntry>>())
            {
                return entry.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            }
            return new CyDictionary<string, CyResourceEntry>();
        }

        private void AddSystemClock(CyDictionary<string, CyResourceEntry> systemClks, string id, double freq, byte unit, string srcID)
        {
            var defaults = CreateDefaults(id, CyClockScope.System, freq, unit, srcID);
            CyResourceEntry entry;
            CyM0S8ClockInfo clk = (systemClks.TryGetValue(id, out entry) && entry.IsType<CyDictionary<string, CyResourceEntry>>())
                ? new CyM0S8ClockInfo(id, entry.GetValueAs<CyDictionary<string, CyResourceEntry>>(), defaults)
                : new CyM0S8ClockInfo(id, id, defaults);
            m_clocks[id] = clk;
        }

        private static CyClockInfoDefaults CreateDefaults(string name, CyClockScope scope, double freq, byte unit, string srcID)
        {
            return new CyClockInfoDefaults(name, name, true, scope,
                srcID == null ? CyClockDeriveType.Fixed : CyClockDeriveType.Divider, 1, freq, unit,
                srcID ?? string.Empty, srcID ?? string.Empty, 0, 0, false);
        }

        /// <summary>
        /// Adds the design-wide clock the dialog described, or changes the one with its ID, and
        /// stores the clocks.
        /// </summary>
        public void SetDesignWideClock(DralaLixWideClockEditorResultInfo result)
        {
            CyM0S8ClockInfo clk;
            if (!m_clocks.TryGetValue(result.ClkID, out clk))
            {
                clk = new CyM0S8ClockInfo(result.ClkID, result.ClkName, CreateDefaults(result.ClkName, CyClockScope.DesignWide, 0, 0, HFCLK_ID));
                m_clocks[result.ClkID] = clk;
            }
            clk.Apply(result);
            SolveClocks();
            PublishDwrClockInfo();
            OnModelChanged(EventArgs.Empty);
        }

        public override CyErr RemoveClock(string clkID)
        {
            CyErr err = base.RemoveClock(clkID);
            if (err.IsOk)
            {
                SolveClocks();
                PublishDwrClockInfo();
            }
            return err;
        }

        #endregion

        #region CyClockModel

        public override string DividerSourceClockId
        {
            get { return HFCLK_ID; }
        }

        /// <summary>The M0S8 has no boost or pump clock.</summary>
        protected override string BoostClockId
        {
            get { return string.Empty; }
        }

        public override bool GetClockSyncWithMasterClk(string clkID)
        {
            return false;
        }

        /// <summary>No pin of an M0S8 is taken by a clock of this model.</summary>
        public override bool ReservedForClockUse(CyPad pad, out string clkName)
        {
            clkName = null;
            return false;
        }

        public override bool IsPreservedClockName(string clkname)
        {
            return new[] { IMO_ID, ILO_ID, HFCLK_ID, SYSCLK_ID }.Contains(clkname, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The system clocks reach every part of the chip; a divided clock drives the fixed
        /// function and digital blocks.
        /// </summary>
        public override CyClockDomains GetClockDomain(string clkID)
        {
            return GetClockScope(clkID) == CyClockScope.System ? CyClockDomains.All : (CyClockDomains.Digital | CyClockDomains.FF);
        }

        public override string GetWarningMsg(string clkID)
        {
            return GetMessage(clkID, CyStsMsgType.Warning);
        }

        public override string GetErrorMsg(string id)
        {
            return GetMessage(id, CyStsMsgType.Error);
        }

        private string GetMessage(string clkID, CyStsMsgType type)
        {
            var msgs = NoticeSet.Msgs.Where(msg => msg.MsgType == type && msg.Agent != null && msg.Agent.ToString() == clkID)
                                     .Select(msg => msg.MsgSummary);
            return string.Join(Environment.NewLine, msgs);
        }

        public override bool GetClockIsDirectConnect(string clkID)
        {
            return false;
        }

        public override int GetMaxDividersByDomain(CyClockDomains domain)
        {
            return m_numDividers;
        }

        /// <summary>Each enabled design-wide or local clock takes one peripheral divider.</summary>
        public override int GetCurrentDividerCountByDomain(CyClockDomains domain)
        {
            return m_clocks.Values.Count(clk => clk.Enabled && clk.Scope != CyClockScope.System && (GetClockDomain(clk.Id) & domain) != 0);
        }

        public override CyClockModel<CyM0S8ClockInfo> CloneForEditor()
        {
            return new CyM0S8ClockModel(this);
        }

        /// <summary>More design-wide clocks than the device has dividers can't be built.</summary>
        protected override void CheckDRCs(CyElabInfo info)
        {
            int used = GetCurrentDividerCountByDomain(CyClockDomains.All);
            if (m_numDividers > 0 && used > m_numDividers)
            {
                AddModelLevelError(string.Format("The design uses {0} clock dividers; the device has {1}.", used, m_numDividers), CreateDWRDocLoc());
            }
        }

        protected override void LogClocks()
        {
            LogClocks(CyApp.Current.LogFileMsgMgr);
        }

        /// <summary>The notices are the clock solution's: solving again rebuilds them.</summary>
        protected override void UpdateErrors()
        {
            SolveClocks();
        }

        #endregion
    }
}

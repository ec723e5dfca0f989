/*
 * Supplies the device-specific settings for a system model whose debug choice is only SWD or
 * disabled. The base class calls AddConfigInfos to register the heap size, stack size and unused
 * bonded IO settings. It takes every default from GetDefaultValue, which also serves the debug and
 * voltage settings. Heap and stack sizes are stored as text and read back as 16-bit numbers, in
 * decimal or in hex with a 0x prefix. While debugging is on, SWD pads are reported as reserved.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    /// <summary>
    /// The system settings of an M0S8 device: debug select (SWD or none, the Cortex-M0 has no
    /// JTAG), heap and stack size, the treatment of unused bonded IO and the supply voltages.
    /// </summary>
    public class CyM0S8SystemModel : CySystemModel, ICySRAMConfigurationQuery
    {
        public const string HeapSizeInfo = "CYDEV_HEAP_SIZE";
        public const string StackSizeInfo = "CYDEV_STACK_SIZE";

        public CyM0S8SystemModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework)
        {
        }

        protected override void AddConfigInfos(ICyDcDevice device)
        {
            // The validator rejects values that do not fit in 16 bits, so both 65536 and 0x10000
            // fail.
            AddOrReplaceDataInfo(HeapSizeInfo, new CySystemDataInfo("Configuration/Heap Size (bytes)", CyExprKind.UINT16,
                GetDefaultValue(HeapSizeInfo, device), false, "Size of the heap the linker reserves.", ValidateUint16Val));
            AddOrReplaceDataInfo(StackSizeInfo, new CySystemDataInfo("Configuration/Stack Size (bytes)", CyExprKind.UINT16,
                GetDefaultValue(StackSizeInfo, device), false, "Size of the stack the linker reserves.", ValidateUint16Val));
            // This enum info takes its AllowButWarn default from GetDefaultValue, like the other
            // settings.
            AddOrReplaceDataInfo(UnusedBondedIOInfo, CreateUnusedBondedIOInfo(device));
        }

        protected override string GetDefaultValue(string infoOfficialName, ICyDcDevice device)
        {
            switch (infoOfficialName)
            {
                case HeapSizeInfo:
                    return "0x80";
                case StackSizeInfo:
                    return "0x0400";
                case UnusedBondedIOInfo:
                    return CyUnusedBondedIOsOption.AllowButWarn.ToString();
                case DebugDPSInfo:
                    return ZalroVioDPS.SWD.ToString();
                // Any other name, including the voltage config name that AddVoltageInfos passes,
                // gets 3.3 volts, which that method then clamps into the device's voltage range.
                default:
                    // The supply voltages.
                    return "3.3";
            }
        }

        protected override IDictionary<string, string> GetDebugDPSOptions(ICyDcDevice device)
        {
            return new Dictionary<string, string>
            {
                { ZalroVioDPS.SWD.ToString(), ralrilor.DPSSWDValue },
                { ZalroVioDPS.Disable.ToString(), ralrilor.DPSDisableValue }
            };
        }

        /// <summary>The settings take effect through the stored data alone.</summary>
        protected override void OnSettingSystemData(string officialName, CyDictionary<string, CyResourceEntry> data3)
        {
        }

        /// <summary>While debugging is on, the SWD pins belong to the debugger.</summary>
        public override bool IsReservedForSystem(CyPad pad, out string sysUse)
        {
            sysUse = null;
            // IsDebugEnabled gives false when the debug setting cannot be read, so no pad is
            // reserved in that case.
            if (pad.IsSwd && IsDebugEnabled())
            {
                sysUse = ralrilor.DebugDPSName;
                return true;
            }
            return false;
        }

        public override CyDocLoc CreateDocLoc(CySystemModelDocLocIssue reason)
        {
            // The only issue is the debug setting.
            return CreateDocLoc(DebugDPSInfo);
        }

        public override CyErr GetDebugEnabled(out bool enabled, out string settingName)
        {
            // Any selection except Disable counts as enabled. An invalid stored value falls back
            // to the default key, which is SWD.
            enabled = GetDebugSelectValue(out settingName) != ZalroVioDPS.Disable;
            return CyErr.Ok;
        }

        public override string GetVoltageConfigName()
        {
            return "CYDEV_VDD";
        }

        #region ICySRAMConfigurationQuery

        public bool HeapSizeSupported
        {
            get { return true; }
        }

        public ushort HeapSize
        {
            // A missing or unparsable value reads as 0. The default 0x80 reads as 128.
            get { return GetValueAsUshort(HeapSizeInfo); }
        }

        public bool StackSizeSupported
        {
            get { return true; }
        }

        public ushort StackSize
        {
            // The default 0x0400 reads as 1024.
            get { return GetValueAsUshort(StackSizeInfo); }
        }

        #endregion
    }
}

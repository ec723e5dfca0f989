using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>The design-wide resources the timing analyzer reads.</summary>
    public static class CyResourceTypes
    {
        /// <summary>The system settings (supply voltages of the pins).</summary>
        public const CyResourceType SystemDWRResourceId = CyResourceType.System;
    }
}

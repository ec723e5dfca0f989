using System.Collections.Generic;
using System.Globalization;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>Groups of the resource meter, shown in this order.</summary>
    public enum CyUsedResourceCategory
    {
        DIGITAL,
        ANALOG,
        COMMUNICATION,
        SYSTEM,
        MEMORY,
        INTERNAL,
    }

    /// <summary>Whether a resource fits on the device.</summary>
    public enum CyUsedResourceLoad
    {
        GOOD,
        OVER_USED,
    }

    /// <summary>What a resource's count depends on being up to date.</summary>
    public enum CyStaleFactor
    {
        NONE,
        HAS_MAPPED_DATA,
        BUILD_UP_TO_DATE,
    }

    /// <summary>
    /// Use of one kind of device resource by the design: how many are used of how many the device
    /// has, with the finer resources it is made of.
    /// </summary>
    public class CyUsedResourceData
    {
        public readonly string DisplayName;
        public readonly CyUsedResourceCategory Category;
        public readonly int Used;
        public readonly int Max;
        public readonly CyStaleFactor StaleFactor;
        public readonly List<CyUsedResourceData> SubData;

        public CyUsedResourceData(string displayName, CyUsedResourceCategory category, int used, int max,
                                  CyStaleFactor staleFactor, IEnumerable<CyUsedResourceData> subData)
        {
            DisplayName = displayName;
            Category = category;
            Used = used;
            Max = max;
            StaleFactor = staleFactor;
            SubData = subData == null ? new List<CyUsedResourceData>() : new List<CyUsedResourceData>(subData);
        }

        public int Free
        {
            get { return Max - Used; }
        }

        public CyUsedResourceLoad Load
        {
            get { return Used > Max ? CyUsedResourceLoad.OVER_USED : CyUsedResourceLoad.GOOD; }
        }

        /// <summary>Used share of the device's resources, in percent (0 when the device has none).</summary>
        public int MeterPercent
        {
            get { return Max <= 0 ? (Used > 0 ? 100 : 0) : (int)System.Math.Round(100.0 * Used / Max); }
        }

        /// <summary>"used / max" as the meter shows it.</summary>
        public string MeterDisplayValue
        {
            get { return string.Format(CultureInfo.CurrentCulture, "{0} / {1}", Used, Max); }
        }

        public string LogTextUsed
        {
            get { return Used.ToString(CultureInfo.InvariantCulture); }
        }

        public string LogTextFree
        {
            get { return Free.ToString(CultureInfo.InvariantCulture); }
        }

        public string LogTextMax
        {
            get { return Max.ToString(CultureInfo.InvariantCulture); }
        }

        public string LogTextPercentUsed
        {
            get { return Max <= 0 ? "N/A" : (100.0 * Used / Max).ToString("0.000", CultureInfo.InvariantCulture) + " %"; }
        }
    }
}

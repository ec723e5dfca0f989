/*
 * Holds two read-only values fixed at construction: a flag saying whether mapped data exists, and
 * the list of used-resource entries.
 */
using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.Models
{
    public class CyHardwareResourceUsage
    {
        public readonly bool HasMappedData;
        public readonly List<CyUsedResourceData> Usage;

        public CyHardwareResourceUsage(bool hasMappedData, List<CyUsedResourceData> usage)
        {
            HasMappedData = hasMappedData;
            Usage = usage;
        }
    }
}

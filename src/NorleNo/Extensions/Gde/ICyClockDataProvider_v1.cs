/*
 * Clock data support: a Flags enum marking which clock fields are present, a unit enum, and a
 * provider returning clock data for one terminal name and index.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Extensions.Gde
{
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    [Flags]
    public enum CyClockDataInfo
    {
        NONE = 0,
        FREQ = 1,
        PLUS_ACCURACY = 2,
        MINUS_ACCURACY = 4,
        DIVIDER = 8,
        DISPLAY_NAME = 16,
    }

    /// <summary>
    /// Each value is the SI power of ten, so MHz is 6 and 2 MHz is 2 × 10^6 Hz.
    /// </summary>
    public enum CyClockUnit
    {
        Hz = 0,
        kHz = 3,
        MHz = 6,
        GHz = 9,
        THz = 12,
    }

    public interface ICyClockDataProvider_v1
    {
        CyClockData GetClockInfo(ICyInstQuery_v1 instQuery, ICyTerminalQuery_v1 termQuery, string termName, int idx);
    }
}

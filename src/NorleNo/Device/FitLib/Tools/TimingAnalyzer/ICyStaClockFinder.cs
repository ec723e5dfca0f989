/*
 * Declares queries that relate ports to clock signals and merge several clocks into one, with
 * CombineClocks overloads for an array, a sequence and timing-design signals.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    using System.Collections.Generic;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb.Arch;
    
    
    public interface ICyStaClockFinder
    {
        bool IsClockedBy(CyPort port, CySignal clock);

        CySignal CommonClock(CyPort port);
        /// <summary>
        /// A call with nothing after allowSync binds here with an empty array.
        /// </summary>
        CySignal CombineClocks(bool allowSync, params CySignal[] srcClocks);
        CySignal CombineClocks(bool allowSync, IEnumerable<CySignal> srcClocks);
        CyStaSignal CombineClocks(bool allowSync, IEnumerable<CyStaSignal> srcClocks, CyStaDesign design);
    }
}

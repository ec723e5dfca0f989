/*
 * Clock-tree access for one device family. Each clock block is exposed as a read-only property
 * paired with a Configure method that takes an info object holding the new settings. Callers read
 * the current block through the property and apply changes through the matching Configure call,
 * which returns a CyAutoErr status.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategoryClockM0S8 : ICyAutoDwrCategoryClock, ICyAutoDwrCategory
    {
        ICyAutoDwrClockM0S8BleEco BleEco { get; }
        CyAutoErr ConfigureBleEco(CyAutoDwrClockM0S8BleEcoInfo info);

        ICyAutoDwrClockM0S8SrssEco SrssEco { get; }
        CyAutoErr ConfigureSrssEco(CyAutoDwrClockM0S8SrssEcoInfo info);
        
        ICyAutoDwrClockM0S8Imo Imo { get; }
        CyAutoErr ConfigureImo(CyAutoDwrClockM0S8ImoInfo info);

        ICyAutoDwrClockM0S8ExtClk ExtClk { get; }
        CyAutoErr ConfigureExtClk(CyAutoDwrClockM0S8ExtClkInfo info);
        IEnumerable<Tuple<int, int>> ValidExtClkPins { get; }

        /// <summary>
        /// The same index selects the digital signal in both GetDigSig and ConfigureDigSig.
        /// </summary>
        ICyAutoDwrClockM0S8DigSig GetDigSig(int index);
        CyAutoErr ConfigureDigSig(int index, CyAutoDwrClockM0S8DigSigInfo info);

        /// <summary>
        /// All four selectors share one interface type and one info type, so only the chosen
        /// Configure method decides which selector changes. Passing an info object to the wrong one
        /// alters a different selector.
        /// </summary>
        ICyAutoDwrClockM0S8PllDPllDirectSel DirectSel { get; }
        ICyAutoDwrClockM0S8PllDPllDirectSel Pll0Sel { get; }
        ICyAutoDwrClockM0S8PllDPllDirectSel Pll1Sel { get; }
        ICyAutoDwrClockM0S8PllDPllDirectSel DPllSel { get; }
        CyAutoErr ConfigureDirectSel(CyAutoDwrClockM0S8PllDPllDirectSelInfo info);
        CyAutoErr ConfigurePll0Sel(CyAutoDwrClockM0S8PllDPllDirectSelInfo info);
        CyAutoErr ConfigurePll1Sel(CyAutoDwrClockM0S8PllDPllDirectSelInfo info);
        CyAutoErr ConfigureDPllSel(CyAutoDwrClockM0S8PllDPllDirectSelInfo info);

        /// <summary>
        /// The two PLLs follow the same pattern, sharing one type and one info type, with separate
        /// Configure methods.
        /// </summary>
        ICyAutoDwrClockM0S8Pll Pll0 { get; }
        ICyAutoDwrClockM0S8Pll Pll1 { get; }
        CyAutoErr ConfigurePll0(CyAutoDwrClockM0S8PllInfo info);
        CyAutoErr ConfigurePll1(CyAutoDwrClockM0S8PllInfo info);

        ICyAutoDwrClockM0S8HfClk HfClk { get; }
        CyAutoErr ConfigureHfClk(CyAutoDwrClockM0S8HfClkInfo info);
        /// <summary>
        /// These are the divider values offered beside HfClk, listed separately from
        /// ConfigureHfClk.
        /// </summary>
        IEnumerable<uint> ValidHfClkDividers { get; }

        /// <summary>
        /// SysClk and Ilo are typed as the base ICyAutoDwrClock, unlike most blocks here, which use
        /// family-specific types.
        /// </summary>
        ICyAutoDwrClock SysClk { get; }
        CyAutoErr ConfigureSysClk(CyAutoDwrClockM0S8SysClkInfo info);
        
        ICyAutoDwrClock Ilo { get; }
        CyAutoErr ConfigureIlo(CyAutoDwrClockM0S8IloInfo info);

        ICyAutoDwrClockM0S8LfClk LfClk { get; }
        CyAutoErr ConfigureLfClk(CyAutoDwrClockM0S8LfClkInfo info);
        
        ICyAutoDwrClockM0S8Wco Wco { get; }
        CyAutoErr ConfigureWco(CyAutoDwrClockM0S8WcoInfo info);
        
        ICyAutoDwrClockM0S8WdtIsr WdtIsr { get; }
        CyAutoErr ConfigureWdtIsr(CyAutoDwrClockM0S8WdtIsrInfo info);
        
        ICyAutoDwrClockM0S8TimerSel TimerSel { get; }
        CyAutoErr ConfigureTimerSel(CyAutoDwrClockM0S8TimerSelInfo info);
        
        /// <summary>
        /// Timer0, Timer1, Timer2 and TimerLite all share ICyAutoDwrClockM0S8Timer and
        /// CyAutoDwrClockM0S8TimerInfo; only the method name picks the timer.
        /// </summary>
        ICyAutoDwrClockM0S8Timer Timer0 { get; }
        CyAutoErr ConfigureTimer0(CyAutoDwrClockM0S8TimerInfo info);

        ICyAutoDwrClockM0S8Timer Timer1 { get; }
        CyAutoErr ConfigureTimer1(CyAutoDwrClockM0S8TimerInfo info);
        
        ICyAutoDwrClockM0S8Timer Timer2 { get; }
        CyAutoErr ConfigureTimer2(CyAutoDwrClockM0S8TimerInfo info);
        
        ICyAutoDwrClockM0S8Timer TimerLite { get; }
        CyAutoErr ConfigureTimerLite(CyAutoDwrClockM0S8TimerInfo info);
        
        ICyAutoDwrClockM0S8RtcSel RtcSel { get; }
        CyAutoErr ConfigureRtcSel(CyAutoDwrClockM0S8RtcSelInfo info);
    }
}

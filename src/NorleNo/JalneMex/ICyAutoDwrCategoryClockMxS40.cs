/*
 * Clock-tree access for another family. It is configured with plain arguments instead of info
 * objects, so each Configure call states every setting it changes. ConfigurePathMux picks a source
 * for a numbered path, and ConfigureHfClk then selects its input by that path number through
 * sourcePathIndex. Several blocks are reached by index (PathMux, Pll, HfClk, GetDigSig) rather
 * than by property.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategoryClockMxS40 : ICyAutoDwrCategoryClock, ICyAutoDwrCategory
    {
        ICyAutoDwrClockMxS40Imo Imo { get; }
        /// <summary>
        /// The trim argument is either NONE or USB.
        /// </summary>
        CyAutoErr ConfigureImo(Boolean enabled, CyAutoDwrClockMxS40ImoTrim trim);

        ICyAutoDwrClockMxS40Eco Eco { get; }
        /// <summary>
        /// The newer overload inserts c0 between cLoad and esr. When moving a positional call from
        /// the obsolete form, add c0 in that slot, or esr's value lands in c0.
        /// </summary>
        [Obsolete("Use the version with the C0 argument")]
        CyAutoErr ConfigureEco(Boolean enabled, Double frequencyInMHz, Double plusAccuracy, Double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit, Int32 cLoad, Int32 esr, Int32 maxAmplitude);
        CyAutoErr ConfigureEco(Boolean enabled, Double frequencyInMHz, Double plusAccuracy, Double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit, Int32 cLoad, Int32 c0, Int32 esr, Int32 maxAmplitude);

        ICyAutoDwrClockMxS40ExtClk ExtClk { get; }
        IEnumerable<Tuple<Int32, Int32>> ValidExtClkPins { get; }
        /// <summary>
        /// Frequency is given with its own unit, and both accuracy values share accuracyUnit, for
        /// example 24 with MHz and 50/50 with PPM.
        /// </summary>
        CyAutoErr ConfigureExtClk(Boolean enabled, Int32 portNumber, Int32 portOffset, Double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit
                                 , Double plusAccuracy, Double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit);

        ICyAutoDwrClock AltHf { get; }
        /// <summary>
        /// Parameters go in an int-keyed dictionary of untyped values, so the compiler checks
        /// neither the keys nor the value types.
        /// </summary>
        CyAutoErr ConfigureAltHF(Boolean enabled, Dictionary<int, object> parameterValues);

        ICyAutoDwrClockMxS40Ilo Ilo { get; }
        CyAutoErr ConfigureIlo(Boolean enabled, Boolean runInHibernate);

        ICyAutoDwrClock Pilo { get; }
        CyAutoErr ConfigurePilo(Boolean enabled);

        ICyAutoDwrClockMxS40Wco Wco { get; }
        CyAutoErr ConfigureWco(Boolean enabled, Double plusAccuracy, Double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit, Boolean singleEnded);

        ICyAutoDwrClock AltLf { get; }
        CyAutoErr ConfigureAltLf(Boolean enabled, Dictionary<int, object> parameterValues);

        ICyAutoDwrClockMxS40DigSig GetDigSig(int index);
        /// <summary>
        /// Unlike ExtClk, the accuracy arguments carry no unit argument; their names fix them as
        /// percent.
        /// </summary>
        CyAutoErr ConfigureDigSig(Boolean enabled, Int32 index, String signalName, Double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit
                                 , Double plusAccuracyPercent, Double minusAccuracyPercent);

        /// <summary>
        /// A path source can be named either by the CyAutoDwrClockMxS40Source enum or by a clock
        /// object.
        /// </summary>
        ICyAutoDwrClock PathMux(Int32 pathmuxIndex);
        CyAutoErr ConfigurePathMux(Int32 pathmuxIndex, CyAutoDwrClockMxS40Source sourceClk);
        CyAutoErr ConfigurePathMux(Int32 pathmuxIndex, ICyAutoDwrClock sourceClk);

        ICyAutoDwrClockMxS40Fll Fll { get; }
        /// <summary>
        /// The FLL is set either by a target frequency or by an explicit multiplier and reference
        /// divider; both forms take the lock tolerance.
        /// </summary>
        CyAutoErr ConfigureFll(Boolean enabled, Double frequencyInMHz, Boolean useDivOutput, Int32 lockTolerance);
        CyAutoErr ConfigureFll(Boolean enabled, Int32 mult, Int32 divRef, Boolean useDivOutput, Int32 lockTolerance);

        ICyAutoDwrClockMxS40Pll Pll(Int32 pllIndex);
        /// <summary>
        /// These overloads take enabled before pllIndex, while ConfigureHfClk takes its index
        /// first, so swapped positional arguments of the same type can still compile.
        /// </summary>
        CyAutoErr ConfigurePll(Boolean enabled, Int32 pllIndex, Double frequencyInMHz);
        CyAutoErr ConfigurePll(Boolean enabled, Int32 pllIndex, Int32 feedbackDiv, Int32 referenceDiv, Int32 outputDiv);

        ICyAutoDwrClock HfClk(Int32 hfclkIndex);
        /// <summary>
        /// The divider is unsigned, and the source is a path number rather than a clock object.
        /// </summary>
        CyAutoErr ConfigureHfClk(Int32 hfclkIndex, Boolean enabled, Int32 sourcePathIndex, UInt32 divider);

        ICyAutoDwrClock FastClk { get; }
        CyAutoErr ConfigureFastClk(UInt32 divider);

        ICyAutoDwrClock PeriClk { get; }
        CyAutoErr ConfigurePeriClk(UInt32 divider);

        ICyAutoDwrClock SlowClk { get; }
        CyAutoErr ConfigureSlowClk(UInt32 divider);

        ICyAutoDwrClockMxS40TimerClk TimerClk { get; }
        /// <summary>
        /// The timer clock uses two dividers, hf0Div and timerDiv, together with an explicit source
        /// clock.
        /// </summary>
        CyAutoErr ConfigureTimerClk(Boolean enabled, ICyAutoDwrClock sourceClk, UInt32 hf0Div, UInt32 timerDiv);

        ICyAutoDwrClock PumpClk { get; }
        CyAutoErr ConfigurePumpClk(ICyAutoDwrClock sourceClk, UInt32 divider);

        ICyAutoDwrClock SysTick { get; }
        CyAutoErr ConfigureSysTick(ICyAutoDwrClock sourceClk);

        ICyAutoDwrClock LfClk { get; }
        /// <summary>
        /// LfClk and BakClk accept either an enum source or a clock object.
        /// </summary>
        CyAutoErr ConfigureLfClk(CyAutoDwrClockMxS40Source sourceClk);
        CyAutoErr ConfigureLfClk(ICyAutoDwrClock sourceClk);

        ICyAutoDwrClock BakClk { get; }
        CyAutoErr ConfigureBakClk(CyAutoDwrClockMxS40Source sourceClk);
        CyAutoErr ConfigureBakClk(ICyAutoDwrClock sourceClk);
    }
}

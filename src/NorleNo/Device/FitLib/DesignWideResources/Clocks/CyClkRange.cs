/*
 * Models a clock as a nominal period with a minus and plus percentage tolerance, and precomputes
 * the shortest period (m_min) and longest period (m_max) from that tolerance. The tolerance is
 * applied to frequency: plus raises the frequency and so shortens the period. CreateMaxLegalRange
 * builds a range from frequency bounds. The comparison members test periods against m_min, m_max
 * or the nominal period. The ToString variants render frequencies and percentages. AdjustFromPlus
 * and AdjustFromMinus rewrite the nominal period and percentages from the stored m_min and m_max.
 */
using System;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    [DebuggerDisplay("{ToString()}")]
    public class CyClkRange
    {
        public double Period { get { return m_period; } }
        public double PlusPercent { get { return m_plusPercent; } }
        public double MinusPercent { get { return m_minusPercent; } }
        /// <summary>
        /// MinPeriod is the highest-frequency edge and MaxPeriod the lowest-frequency edge.
        /// </summary>
        public double MinPeriod { get { return m_min; } }
        public double MaxPeriod { get { return m_max; } }

        private double m_period;
        private double m_minusPercent;
        private double m_plusPercent;
        private double m_min;
        private double m_max;

        /// <summary>
        /// Up to three decimal places, with trailing zeros dropped.
        /// </summary>
        public const string DEFAULT_ACC_PRECISION_FORMAT = "0.###";

        public CyClkRange(double period, double minusPercent, double plusPercent)
        {
            m_period = period;
            m_minusPercent = minusPercent;
            m_plusPercent = plusPercent;

            // Plus raises the frequency, which gives the shorter period, so it sets m_min; minus
            // is negated to lower the frequency and set m_max.
            m_min = CalcAdjustedPeriod(m_period, m_plusPercent);
            m_max = CalcAdjustedPeriod(m_period, -1 * m_minusPercent);
        }

        /// <summary>
        /// Scales the frequency in Hz by (1 + adjustmentPercent/100) and converts back to a period.
        /// For example, 1 MHz with +10 becomes 1.1 MHz, a shorter period. A result that compares at
        /// or below zero becomes double.MaxValue, leaving that edge unbounded.
        /// </summary>
        private static double CalcAdjustedPeriod(double period, double adjustmentPercent)
        {
            var freqInHz = CyFrequency.PeriodToFreq(period);
            var hz = freqInHz.GetFrequencyIn(CyFrequency.FRQ_HZ);
            var newFreq = new CyFrequency((hz + (hz * (adjustmentPercent / 100))), CyFrequency.FRQ_HZ);
            double adjustedPeriod = CyFrequency.FreqToPeriod(newFreq.GetFrequencyIn(CyFrequency.FRQ_HZ), CyFrequency.FRQ_HZ);
            if (CyBasic.CompareDoubles(adjustedPeriod, 0) <= 0)
            {
                return double.MaxValue;
            }

            return adjustedPeriod;
        }

        /// <summary>
        /// Uses the slowest edge of min and the fastest edge of max as the frequency bounds.
        /// </summary>
        public static CyClkRange CreateMaxLegalRange(CyFrequency desiredFreq, CyClkRange min, CyClkRange max)
        {
            var minFreq = CyFrequency.PeriodToFreq(min.MaxPeriod);
            var maxFreq = CyFrequency.PeriodToFreq(max.MinPeriod);
            return CreateMaxLegalRange(desiredFreq, minFreq, maxFreq);
        }

        /// <summary>
        /// Returns null when desiredFreq lies outside [minFreq, maxFreq] or when either bound
        /// converts to a zero period. Worked example: desired 1 MHz, min 0.9 MHz, max 1.2 MHz gives
        /// minus -100*(0.9-1) = 10 and plus 100*(1.2-1) = 20. The constructor then puts m_max at
        /// 0.9 MHz and m_min at 1.2 MHz.
        /// </summary>
        public static CyClkRange CreateMaxLegalRange(CyFrequency desiredFreq, CyFrequency minFreq, CyFrequency maxFreq)
        {
            // Quick pre-check to see if the range can be satisfied
            if (minFreq.CompareTo(desiredFreq) > 0 || desiredFreq.CompareTo(maxFreq) > 0)
            {
                return null;
            }

            var desiredPeriod = desiredFreq.ToPeriodfs();
            var desiredMinPeriod = minFreq.ToPeriodfs();
            var desiredMaxPeriod = maxFreq.ToPeriodfs();

            if (desiredMinPeriod == 0 || desiredMaxPeriod == 0)
            {
                return null;
            }

            // Both percentages pass through CyMath.Ceiling before the range is built.
            var minmapM1 = CyMath.Ceiling(-100 * (((desiredPeriod / desiredMinPeriod) - 1)), 3);
            var maxmapM1 = CyMath.Ceiling((100 * ((desiredPeriod / desiredMaxPeriod) - 1)), 3);

            var clkRange = new CyClkRange(desiredFreq.ToPeriodfs(), minmapM1, maxmapM1);

            return clkRange;
        }

        // P1 == frequency specified
        // P-fs == period specified
        public void AdjustFromPlus(double plusPercent)
        {
            // From http://www.wolframalpha.com/input/?i=n*+%28%28n+%2B+n+*+x%2F100%29+%2F+n%29+*+100+-+100
            double period = (100 * m_min + m_min * plusPercent) / 100;
            // Worked example: with m_min 80 and plusPercent 25, period is 100; with m_max 125,
            // minusPercent is 100 - 80 = 20. m_min and m_max themselves are left unchanged.
            double minusPercent = 100 - (100 * period) / m_max;

            m_period = period;
            m_minusPercent = minusPercent;
            m_plusPercent = plusPercent;
        }

        // P1 == frequency specified
        // P-fs == period specified
        public void AdjustFromMinus(double minusPercent)
        {
            // From http://www.wolframalpha.com/input/?i=n*+%28%28n+-+n+*+x%2F100%29+%2F+n%29+*+100+-+100
            double period = (100 * m_max - m_max * minusPercent) / 100;
            // Mirror of AdjustFromPlus. With m_max 125 and minusPercent 20, period is 100; with
            // m_min 80, plusPercent is 125 - 100 = 25.
            double plusPercent = (100 * period) / m_min - 100;

            m_period = period;
            m_plusPercent = plusPercent;
            m_minusPercent = minusPercent;
        }

        /// <summary>
        /// Closed-interval overlap test on periods; ranges that only touch at an edge count as
        /// intersecting.
        /// </summary>
        public bool IntersectsWith(CyClkRange range)
        {
            return m_min <= range.m_max && range.m_min <= m_max;
        }

        public bool Contains(CyClkRange range)
        {
            return m_min <= range.m_min && range.m_max <= m_max;
        }

        public bool Contains(double period)
        {
            return m_min <= period && period <= m_max;
        }

        /// <summary>
        /// Strict comparisons: a period equal to the bound returns false from each of these four
        /// tests.
        /// </summary>
        public bool IsSlowerThanMax(double period)
        {
            return period < m_max;
        }

        public bool IsFasterThanMin(double period)
        {
            return m_min < period;
        }

        public bool IsSlowerThanNominal(double period)
        {
            return period < m_period;
        }

        public bool IsFasterThanNominal(double period)
        {
            return m_period < period;
        }

        private string ToStringInternal(bool errMsgFormat, bool showRange, bool showRangeOnly = false, bool freqAndRangeOnly = false, string freqFormat = DEFAULT_ACC_PRECISION_FORMAT, string accFormat = DEFAULT_ACC_PRECISION_FORMAT)
        {
            // freqPlus comes from the longest period, so the range text runs from the lowest
            // frequency to the highest.
            CyFrequency freqNominal = CyFrequency.PeriodToFreq(m_period);
            CyFrequency freqPlus = CyFrequency.PeriodToFreq(m_max);
            CyFrequency freqMinus = CyFrequency.PeriodToFreq(m_min);

            string percentString = errMsgFormat ? GetPercentString(accFormat).Replace("±", "+/-") : GetPercentString(accFormat);

            // A zero-width range prints only the frequency, whatever the flags ask for.
            if (CyBasic.DoubleEquals(m_period, m_min) && CyBasic.DoubleEquals(m_min, m_max))
            {
                return freqNominal.ToString(freqFormat);
            }

            // freqAndRangeOnly and showRangeOnly matter only when showRange is true; showRangeOnly
            // wins if both are set.
            if (showRange)
            {
                string rangeStr = String.Format("{0} - {1}", freqPlus.ToString(freqFormat), freqMinus.ToString(freqFormat));
                
                if (showRangeOnly)
                {
                    return rangeStr;
                }
                else if (freqAndRangeOnly)
                {
                    return String.Format("{0} ({1})", freqNominal.ToString(freqFormat), rangeStr);
                }
                else
                {
                    return String.Format("{0} {1}, ({2})", freqNominal.ToString(freqFormat), percentString, rangeStr);
                }
            }

            return String.Format("{0} {1}", freqNominal.ToString(freqFormat), percentString);
        }

        public override string ToString()
        {
            return ToStringInternal(false, true);
        }

        public string ToStringSimple()
        {
            return ToStringInternal(false, false);
        }

        public string ToStringSimpleErrorMsgFormat(string freqFormat = DEFAULT_ACC_PRECISION_FORMAT, string accFormat = DEFAULT_ACC_PRECISION_FORMAT)
        {
            return ToStringInternal(true, false, false, false, freqFormat, accFormat);
        }

        public string ToStringErrMsgFormat()
        {
            return ToStringInternal(true, true);
        }

        public string ToStringRangeOnly()
        {
            return ToStringInternal(false, true, true);
        }

        public string ToStringFreqAndRangeOnly(string freqFormat = DEFAULT_ACC_PRECISION_FORMAT, string accFormat = DEFAULT_ACC_PRECISION_FORMAT)
        {
            return ToStringInternal(false, true, false, true, freqFormat, accFormat);
        }
        
        /// <summary>
        /// Equal percentages print as "± x%"; error-message formatting later swaps ± for "+/-".
        /// </summary>
        private string GetPercentString(string accFormat = DEFAULT_ACC_PRECISION_FORMAT)
        {
            if (Common.Base.CyBasic.DoubleEquals(m_minusPercent, m_plusPercent))
            {
                return string.Format("{0} {1}%", "±", m_minusPercent.ToString(accFormat));
            }

            return string.Format("-{0}% +{1}%", m_minusPercent.ToString(accFormat), m_plusPercent.ToString(accFormat));
        }


        /// <summary>
        /// Checks only freq's nominal period: it returns true when max.MinPeriod &lt;= freq.Period
        /// &lt;= min.MaxPeriod. freq's own tolerance is ignored.
        /// </summary>
        public static bool RangeContains(CyClkRange min, CyClkRange max, CyClkRange freq)
        {
            if(freq.IsSlowerThanNominal(min.MaxPeriod) || freq.IsFasterThanNominal(max.MinPeriod))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the nominal periods of min and max. The percentage suffix is added only when min's
        /// minus or max's plus tolerance is non-zero.
        /// </summary>
        public static string RangeToString(CyClkRange min, CyClkRange max)
        {
            CyFrequency freqPlus = CyFrequency.PeriodToFreq(min.Period);
            CyFrequency freqMinus = CyFrequency.PeriodToFreq(max.Period);
            
            if (CyBasic.DoubleEquals(min.MinusPercent, 0) && CyBasic.DoubleEquals(max.PlusPercent, 0))
            {
                return String.Format("{0} - {1}", freqPlus, freqMinus);
            }

            string percentString = CyPercentTextBoxHelper.GetPercentRangeDisplay(min.MinusPercent, max.PlusPercent, DEFAULT_ACC_PRECISION_FORMAT) + "%";

            return String.Format("{0} - {1} {2}", freqPlus, freqMinus, percentString);
        }

        /// <summary>
        /// Picks the range with the smaller MinPeriod, which is the higher top frequency. On a tie,
        /// range1 is chosen only when its PlusPercent is below range2's; otherwise range2 is
        /// returned.
        /// </summary>
        public static CyClkRange Max(CyClkRange range1, CyClkRange range2)
        {
            CyClkRange maxRange;

            int periodCompare = range1.MinPeriod.CompareTo(range2.MinPeriod);

            // If the period compares equal, then the larger tolerance range is greater
            if ((periodCompare == 0 && range1.PlusPercent < range2.PlusPercent) || periodCompare < 0)
            {
                maxRange = range1;
            }
            else
            {
                maxRange = range2;
            }

            return maxRange;
        }

        public static CyClkRange Min(CyClkRange range1, CyClkRange range2)
        {
            // Returns whichever argument Max did not pick, comparing by reference; passing the
            // same instance twice returns it.
            return Max(range1, range2) == range1 ? range2 : range1;
        }
    }
}

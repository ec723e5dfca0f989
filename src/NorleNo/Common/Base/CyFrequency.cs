using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A clock frequency: a value and a unit, the unit being the power of ten of Hz it counts
    /// (FRQ_HZ, FRQ_KHZ, FRQ_MHZ). Periods are in femtoseconds.
    /// </summary>
    public class CyFrequency : IComparable<CyFrequency>
    {
        public const byte FRQ_HZ = 0;
        public const byte FRQ_KHZ = 3;
        public const byte FRQ_MHZ = 6;

        private const double FS_PER_SECOND = 1e15;
        private static readonly Regex s_parse = new Regex(@"^\s*([-+]?[0-9]*\.?[0-9]+(?:[eE][-+]?[0-9]+)?)\s*(hz|khz|mhz)?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The frequency that is not known.
        /// </summary>
        public static readonly CyFrequency UndefinedFreq = new CyFrequency();

        private CyFrequency()
        {
            Undefined = true;
            Unit = FRQ_MHZ;
        }

        public CyFrequency(double value, byte unit)
        {
            if (!IsValidUnit(unit))
            {
                throw new ArgumentOutOfRangeException("unit");
            }
            FreqValue = value;
            Unit = unit;
        }

        public double FreqValue { get; private set; }
        public byte Unit { get; private set; }
        public bool Undefined { get; private set; }

        public static bool IsValidUnit(byte unit)
        {
            return unit == FRQ_HZ || unit == FRQ_KHZ || unit == FRQ_MHZ;
        }

        public double GetFrequencyIn(byte unit)
        {
            return FreqValue * Math.Pow(10, Unit - unit);
        }

        /// <summary>
        /// The period in femtoseconds (0 for no frequency).
        /// </summary>
        public double ToPeriodfs()
        {
            return FreqToPeriod(FreqValue, Unit);
        }

        public static double FreqToPeriod(double freq, byte unit)
        {
            double hz = freq * Math.Pow(10, unit);
            return hz == 0 ? 0 : FS_PER_SECOND / hz;
        }

        /// <summary>
        /// The frequency of a period in femtoseconds, in the largest unit that keeps the value at
        /// least 1.
        /// </summary>
        public static void PeriodToFreq(double period, out double freq, out byte unit)
        {
            double hz = period == 0 ? 0 : FS_PER_SECOND / period;
            unit = hz >= 1e6 ? FRQ_MHZ : hz >= 1e3 ? FRQ_KHZ : FRQ_HZ;
            freq = hz / Math.Pow(10, unit);
        }

        public static CyFrequency PeriodToFreq(double period)
        {
            double freq;
            byte unit;
            PeriodToFreq(period, out freq, out unit);
            return new CyFrequency(freq, unit);
        }

        /// <summary>
        /// Reads "24", "24 MHz", "32.768kHz" ... (no unit means MHz).
        /// </summary>
        public static CyErr TryParse(string text, out CyFrequency freq)
        {
            freq = UndefinedFreq;
            Match m = s_parse.Match(text ?? string.Empty);
            double value;
            if (!m.Success || !double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return new CyErr("\"{0}\" is not a frequency.", text);
            }
            string unit = m.Groups[2].Value.ToLowerInvariant();
            freq = new CyFrequency(value, unit == "hz" ? FRQ_HZ : unit == "khz" ? FRQ_KHZ : FRQ_MHZ);
            return CyErr.Ok;
        }

        /// <summary>
        /// Orders by frequency; an undefined or missing frequency comes first.
        /// </summary>
        public static int CompareFreqs(CyFrequency a, CyFrequency b)
        {
            bool aNone = a == null || a.Undefined;
            bool bNone = b == null || b.Undefined;
            if (aNone || bNone)
            {
                return aNone == bNone ? 0 : (aNone ? -1 : 1);
            }
            return CyBasic.CompareDoubles(a.GetFrequencyIn(FRQ_HZ), b.GetFrequencyIn(FRQ_HZ));
        }

        public int CompareTo(CyFrequency other)
        {
            return CompareFreqs(this, other);
        }

        public override string ToString()
        {
            return ToString("0.###");
        }

        /// <summary>The value written with the numeric format given, then the unit.</summary>
        public string ToString(string format)
        {
            if (Undefined)
            {
                return "?";
            }
            string unit = Unit == FRQ_MHZ ? "MHz" : Unit == FRQ_KHZ ? "kHz" : "Hz";
            return FreqValue.ToString(format, CultureInfo.InvariantCulture) + " " + unit;
        }
    }
}

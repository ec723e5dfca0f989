using System.Globalization;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Holds an early (best-case) and late (worst-case) delay pair in ns; instances are immutable,
    /// so every arithmetic operation returns a new object.
    /// </summary>
    public class CyStaDelay
    {   /// <summary>A CyStaDelay with Early and Late set to 0.0</summary>
        public static CyStaDelay Zero {
            get {
                return ZERO;
            }
        }

        /// <summary>
        /// Shared instance built by the protected constructor, so both fields keep their default of
        /// 0.0.
        /// </summary>
        private static readonly CyStaDelay ZERO = new CyStaDelay();

        /// <summary>
        /// The 'early' delay.
        /// </summary>
        private readonly double m_early;

        /// <summary>
        /// The 'late' delay.
        /// </summary>
        private readonly double m_late;

        /// <summary>
        /// Get the 'early' delay, in ns.
        /// </summary>
        public virtual double Early {
            get {
                return m_early;
            }
        }

        /// <summary>
        /// Get the 'late' delay, in ns.
        /// </summary>
        public virtual double Late {
            get {
                return m_late;
            }
        }

        /// <summary>
        /// Zero-filled constructor.
        /// </summary>
        protected CyStaDelay() 
        {

        }

        /// <summary>
        /// Initialize a CyStaDelay to contain a single value
        /// </summary>
        /// <param name="value">The late and early delay</param>
        public CyStaDelay(double value) : this(value, value)
        {

        }

        /// <summary>
        /// Initialize a CyStaDelay with separate early and late delays.
        /// </summary>
        /// <param name="early">The time at the earliest corner</param>
        /// <param name="late">The time at the latest corner</param>
        public CyStaDelay(double early, double late) 
        {
            m_early = early;
            m_late = late;
        }

        /// <summary>
        /// Initialize a CyStaDelay based on the value of a string.  If one value is specified, it
        /// is used as both early and late.  If two values are specified, they are used as early and late respectively.
        /// The values are separated by a colon (:).
        /// </summary>
        /// <param name="value">A rational value, possibly containing a colon.</param>
        public CyStaDelay(string value) 
        {
            // Start at opposite infinities so the first parsed value becomes both early and late;
            // the smallest value wins early and the largest wins late, whatever the order in the
            // string.
            double early = double.PositiveInfinity;
            double late = double.NegativeInfinity;
            
            // RemoveEmptyEntries drops empty pieces, so "1.5:" and ":1.5" both parse like "1.5".
            // With three or more values only the minimum and maximum are kept, e.g. "3:1:2" gives
            // early 1, late 3.
            foreach(string str in value.Split(new[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries)) {
                if(str.Length == 0) {
                    continue;
                }
                // Invariant culture keeps '.' as the decimal mark regardless of machine locale; a
                // non-numeric piece throws FormatException.
                double delay = double.Parse(str, CultureInfo.InvariantCulture);
                if(delay < early) {
                    early = delay;
                }
                if(delay > late) {
                    late = delay;
                }
            }
            // An empty string or one made only of colons leaves both bounds infinite, and this
            // maps them to 0.0.
            m_early = double.IsInfinity(early) ? 0d : early;
            m_late = double.IsInfinity(late) ? 0d : late;
        }

        /// <summary>
        /// Returns a string representing this CyStaDelay object.  If the early and late times are equal,
        /// only one value is returned.  If they are different, two values are returned, with a colon separating them.
        /// </summary>
        /// <returns>A string containing the values of these objects, all formatted uniformly.</returns>
        public override string ToString() {
            // The tolerant comparison decides the one- or two-value form, so nearly equal early
            // and late print as a single value, e.g. 1.0 and 1.0000001 give "1.000".
            if (Common.Base.CyBasic.CompareDoubles(Early, Late) != 0) {
                return Early.ToString("0.000", CultureInfo.InvariantCulture) + ":" + Late.ToString("0.000", CultureInfo.InvariantCulture);
            }
            return Early.ToString("0.000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compare two CyStaDelay objects for equality.
        /// </summary>
        /// <param name="obj">The other object.</param>
        /// <returns>True if the objects are equal.</returns>
        public override bool Equals(object obj) {
            if(object.ReferenceEquals(obj, this)) {
                return true;
            }
            CyStaDelay delay = obj as CyStaDelay;
            // Equality is exact on both doubles, unlike the tolerant comparison in ToString, so
            // two delays can print alike yet be unequal.
            return delay != null && delay.Early == this.Early && delay.Late == this.Late;      
        }

        /// <summary>
        /// Generate a hash code for this object.
        /// </summary>
        /// <returns>A number containing information about this object.</returns>
        public override int GetHashCode() {
            // Multiplying by 3 keeps a swapped pair such as (1,2) and (2,1) from always hashing
            // the same, which a plain XOR would do.
            return Early.GetHashCode() ^ (3 * Late.GetHashCode());
        }

        /// <summary>
        /// Create a new CyStaDelay which contains the sum of this CyStaDelay and another one.
        /// </summary>
        /// <param name="other">The other delay.</param>
        /// <returns>A new delay containing the sum of the two.</returns>
        public CyStaDelay Add(CyStaDelay other) {
            return new CyStaDelay(Early + other.Early, Late + other.Late);
        }

        /// <summary>
        /// Create a new CyStaDelay which contains the difference of this CyStaDelay and another one.
        /// </summary>
        /// <param name="other">The other delay.</param>
        /// <returns>A new delay containing the difference of the two.</returns>
        public CyStaDelay Subtract(CyStaDelay other) {
            // Interval subtraction: the earliest result pairs this early with the other late. For
            // example (2:5) minus (1:3) gives (-1:4), so early never exceeds late when both inputs
            // are ordered.
            return new CyStaDelay(Early - other.Late, Late - other.Early);
        }

        /// <summary>
        /// Subtract another CyStaDelay from this and return the result, but clamp the values to zero
        /// rather than letting them go negative.
        /// </summary>
        /// <param name="other">The other delay.</param>
        /// <returns>A new CyStaDelay containing the difference of the two.</returns>
        public CyStaDelay SubtractAndClamp(CyStaDelay other) {
            // Uses the same cross pairing as Subtract, then raises each bound to at least 0, e.g.
            // (2:5) minus (1:3) gives (0:4).
            return new CyStaDelay(System.Math.Max(Early - other.Late, 0),System.Math.Max(Late - other.Early, 0));
        }

        /// <summary>
        /// Create a new CyStaDelay which contains this delay times a scalar.
        /// </summary>
        /// <param name="factor">The scalar.</param>
        /// <returns>A new delay containing the product of this and the factor.</returns>
        public CyStaDelay Scale(double factor) {
            // A negative factor reverses the order, so early and late swap to keep early at or
            // below late. For example (1:2) times -2 gives (-4:-2).
            if(factor < 0d) {
                return new CyStaDelay(Late * factor, Early * factor);
            }
            
            return new CyStaDelay(Early * factor, Late * factor);
        }
    }
}

/*
 * Holds a timing edge's minimum and maximum delay and the name of the signal it belongs to. The
 * delays can be read back as a fresh CyStaDelay, and the edge can be copied with the copy
 * constructor or with Clone.
 */
using System.Diagnostics;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    [DebuggerDisplay("delay={MinDelay},{MaxDelay} signal={SignalName}")]
    public class CyStaEdge
    {
        public double MinDelay { get; set; }
        public double MaxDelay { get; set; }

        /// <summary>
        /// Each read builds a new CyStaDelay from the current MinDelay and MaxDelay, so later
        /// changes to the edge do not show up in a value that was read earlier.
        /// </summary>
        public CyStaDelay Delay
        {
            get
            {
                return new CyStaDelay(MinDelay, MaxDelay);
            }
        }
        public string SignalName { get; set; }

        /// <summary>
        /// A single delay gives a zero-width range: MinDelay and MaxDelay are both set to the same
        /// value.
        /// </summary>
        public CyStaEdge(double delay)
        {
            MinDelay = delay;
            MaxDelay = delay;
        }

        public CyStaEdge(double minDelay, double maxDelay)
        {
            MinDelay = minDelay;
            MaxDelay = maxDelay;
        }

        public CyStaEdge(double minDelay, double maxDelay, string signalName): this(minDelay, maxDelay)
        {
            SignalName = signalName;
        }

        /// <summary>
        /// Copies both delays and SignalName from obj.
        /// </summary>
        public CyStaEdge(CyStaEdge obj)
        {
            MinDelay = obj.MinDelay;
            MaxDelay = obj.MaxDelay;
            SignalName = obj.SignalName;
        }

        /// <summary>
        /// Virtual, so derived edge types can override it to copy their own data.
        /// </summary>
        public virtual CyStaEdge Clone()
        {
            return new CyStaEdge(MinDelay, MaxDelay, SignalName);
        }
    }
}

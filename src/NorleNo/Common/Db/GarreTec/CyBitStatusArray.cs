using System;
using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// For each bit of a signal, how many schematic and instance terminals of each direction use
    /// it, and how many connection points (terminals and sheet connectors) it has. Worked out
    /// again by CalcBitStatus whenever the signal changed.
    /// </summary>
    public class CyBitStatusArray
    {
        private static readonly int StatusCount = Enum.GetValues(typeof(CyBitStatus)).Length;

        private readonly CySignal m_signal;
        private readonly Dictionary<int, int[]> m_bits = new Dictionary<int, int[]>();

        public CyBitStatusArray(CySignal signal)
        {
            m_signal = signal;
        }

        /// <summary>
        /// The number of users of the bit with the status (0 for a bit the signal lacks).
        /// </summary>
        public int GetBitStatus(int bitPos, CyBitStatus status)
        {
            int[] counts;
            return m_bits.TryGetValue(bitPos, out counts) ? counts[(int)status] : 0;
        }

        public void CalcBitStatus(GarreTecName fullName)
        {
            m_bits.Clear();
            for (int bit = fullName.MinIndex; bit <= fullName.MaxIndex; bit++)
            {
                m_bits[bit] = new int[StatusCount];
            }
            foreach (CySigSeg seg in m_signal.SigSegs)
            {
                GarreTecName segName = new GarreTecName(seg.Name);
                for (int bit = segName.MinIndex; bit <= segName.MaxIndex; bit++)
                {
                    int[] counts;
                    if (!m_bits.TryGetValue(bit, out counts))
                    {
                        counts = new int[StatusCount];
                        m_bits[bit] = counts;
                    }
                    foreach (CyTerminal term in seg.Terminals)
                    {
                        counts[(int)GetStatus(term)]++;
                        counts[(int)CyBitStatus.CONN_POINT]++;
                    }
                    foreach (ICyConnectable c in seg.Connectables)
                    {
                        if (c.IsSheetConn)
                        {
                            counts[(int)CyBitStatus.CONN_POINT]++;
                        }
                    }
                }
            }
        }

        private static CyBitStatus GetStatus(CyTerminal term)
        {
            bool inst = term.IsInstTerminal;
            switch (term.Direction)
            {
                case CyTermDir.INPUT:
                    return inst ? CyBitStatus.INSTANCE_INPUT : CyBitStatus.SCHEMATIC_INPUT;
                case CyTermDir.OUTPUT:
                    return inst ? CyBitStatus.INSTANCE_OUTPUT : CyBitStatus.SCHEMATIC_OUTPUT;
                case CyTermDir.INOUT:
                    return inst ? CyBitStatus.INSTANCE_INOUT : CyBitStatus.SCHEMATIC_INOUT;
                default:
                    return CyBitStatus.NONE;
            }
        }
    }
}

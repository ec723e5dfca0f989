/*
 * Holds one block of disassembly, as source lines and instructions, in the form the cache stores,
 * with an address range taken from its instructions alone. The cache asks ShouldMerge whether two
 * blocks overlap or touch, joins them with Merge, which interleaves both arrays by address and
 * then recomputes the range, and cuts out sub-blocks with Region. Merge keeps the arrays sorted
 * only if both inputs are already sorted by address.
 */
using System;
using NorleNo.Common.Debugger;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Cache;
using System.Diagnostics;

namespace NorleNo.Common.Debugger
{
    [DebuggerDisplay("*Location={Location}, *Lines={Lines.Length}, *Assembly={Assembly.Length}")]
    public class CyCachedDisassembly : ICyCacheData<CyCachedDisassembly, CyAddressLocation>
    {
        private QualaTecLine[] m_lines;
        private CyAsmInstr[] m_asm;
        private CyAddressLocation m_loc;

        /// <summary>
        /// Setting Lines leaves Location as it was, because the range is computed from Assembly
        /// only.
        /// </summary>
        public QualaTecLine[] Lines
        {
            get { return m_lines; }
            set { m_lines = value; }
        }

        public CyAsmInstr[] Assembly
        {
            get { return m_asm; }
        }

        public CyCachedDisassembly(QualaTecLine[] lines, CyAsmInstr[] asm)
        {
            m_lines = lines;
            m_asm = asm;

            // The range is computed here and again at the end of each Merge. It is not recomputed
            // anywhere else.
            m_loc = UpdateLocation();
        }

        public CyCachedDisassembly(CyReturnedDisassembly dis) :
            this(dis.Lines, dis.Assembly) {}

        public CyAddressLocation Location
        {
            get { return m_loc; }
        }

        /// <summary>
        /// Merge changes this block in place and only reads the argument. Example: lines at 0x10
        /// and 0x14 here and at 0x14 and 0x18 in data give 0x10, this block's 0x14, then 0x18.
        /// </summary>
        public CyErr Merge(CyCachedDisassembly data)
        {
            CyVector<QualaTecLine> lines = new CyVector<QualaTecLine>();
            CyVector<CyAsmInstr> asm = new CyVector<CyAsmInstr>();

            Int32 lnmax = m_lines.Length;
            Int32 lnmax2 = data.Lines.Length;
            Int32 ln = 0;
            Int32 ln2 = 0;
            // This is a sorted merge by address. When both sides have an entry at the same
            // address, this block's entry is kept.
            while (ln < lnmax || ln2 < lnmax2)
            {
                if (ln < lnmax && ln2 < lnmax2 && m_lines[ln].Address == data.Lines[ln2].Address)
                {
                    lines.Add(m_lines[ln++]);
                    ln2++;
                }
                else if (ln < lnmax && ln2 >= lnmax2 || ln < lnmax && ln2 < lnmax2 && m_lines[ln].Address < data.Lines[ln2].Address)
                {
                    lines.Add(m_lines[ln++]);
                }
                else
                {
                    lines.Add(data.Lines[ln2++]);
                }
            }
            m_lines = lines.ToArray();


            // The same counters are reused to merge the instruction arrays, with the same tie rule
            // as the lines.
            lnmax = m_asm.Length;
            lnmax2 = data.Assembly.Length;
            ln = 0;
            ln2 = 0;
            while (ln < lnmax || ln2 < lnmax2)
            {
                if (ln < lnmax && ln2 < lnmax2 && m_asm[ln].Address == data.Assembly[ln2].Address)
                {
                    asm.Add(m_asm[ln++]);
                    ln2++;
                }
                else if (ln < lnmax && ln2 >= lnmax2 || ln < lnmax && ln2 < lnmax2 && m_asm[ln].Address < data.Assembly[ln2].Address)
                {
                    asm.Add(m_asm[ln++]);
                }
                else
                {
                    asm.Add(data.Assembly[ln2++]);
                }
            }
            m_asm = asm.ToArray();

            // Recomputing the range makes it cover both blocks, so later ShouldMerge, Contains and
            // Exclude checks in the cache use the merged bounds.
            m_loc = UpdateLocation();

            return CyErr.Ok;
        }

        /// <summary>
        /// Returns null when there is no overlap. Both bounds are inclusive, so an entry at exactly
        /// loc.End is kept.
        /// </summary>
        public CyCachedDisassembly Region(CyAddressLocation loc)
        {
            if (!Location.Overlaps(loc))
                return null;

            CyVector<QualaTecLine> lines = new CyVector<QualaTecLine>();
            foreach (QualaTecLine line in m_lines)
            {
                if (line.Address >= loc.Start && line.Address <= loc.End)
                    lines.Add(line);
            }

            CyVector<CyAsmInstr> asm = new CyVector<CyAsmInstr>();
            foreach (CyAsmInstr instr in m_asm)
            {
                if (instr.Address >= loc.Start && instr.Address <= loc.End)
                    asm.Add(instr);
            }

            // The new block derives its own range from the filtered instructions, so it can be
            // narrower than loc. It is empty when no instruction falls inside.
            return new CyCachedDisassembly(lines.ToArray(), asm.ToArray());
        }

        /// <summary>
        /// Blocks that only touch also count, so adjacent ranges such as 0x100..0x105 and
        /// 0x106..0x10F are joined into one block.
        /// </summary>
        public bool ShouldMerge(CyCachedDisassembly data)
        {
            return Location.Overlaps(data.Location) || Location.Borders(data.Location);
        }

        private CyAddressLocation UpdateLocation()
        {
            CyAddressLocation ret;
            if(m_asm.Length > 0)
            {
                UInt64 addr = m_asm[0].Address;
                // The instruction size is taken from the gap between the first two instructions,
                // and 1 when there is only one. Example: 0x100, 0x102, 0x104 gives size 2 and the
                // range 0x100..0x105.
                UInt64 instrSize = (m_asm.Length>1) ? (m_asm[1].Address-m_asm[0].Address): 1;
                // This value is the exclusive end address, and the next line turns it into a
                // length by subtracting the start.
                UInt64 size = m_asm[m_asm.Length - 1].Address + instrSize;
                ret = new CyAddressLocation(addr, size - addr);
            }
            else
            {                
                // With no instructions the location is empty, and Overlaps and Borders then reject
                // it as an argument.
                ret = new CyAddressLocation(0, 0);
            }
            return ret;
        }
    }
}

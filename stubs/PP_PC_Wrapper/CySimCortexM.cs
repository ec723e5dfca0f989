// Stands in for the device behind the probe: one Cortex-M0 core (ARMv6-M Thumb) with flash, SRAM,
// its debug access port (SW-DP and AHB-AP), the debug registers (DHCSR, DCRSR, DCRDR, DEMCR, AIRCR),
// the breakpoint unit (FPB, 4 comparators) and the watchpoint unit (DWT, 2 comparators). The flash
// is kept in a file, so a program written by one process is there for the next, as on a chip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PP_PC_Wrapper
{
    internal class CySimCortexM
    {
        public const uint IDCODE = 0x0BB11477;
        public const uint SILICON_ID = 0x04C81193;
        public const uint SILICON_ID_ADDR = 0x0FFFF000;
        public const uint FLASH_SIZE = 0x8000;
        public const uint SRAM_BASE = 0x20000000;
        public const uint SRAM_SIZE = 0x4000;

        private const uint DHCSR = 0xE000EDF0, DCRSR = 0xE000EDF4, DCRDR = 0xE000EDF8, DEMCR = 0xE000EDFC;
        private const uint CPUID = 0xE000ED00, AIRCR = 0xE000ED0C, DFSR = 0xE000ED30;
        private const uint FP_CTRL = 0xE0002000, FP_COMP0 = 0xE0002008, DWT_CTRL = 0xE0001000, DWT_COMP0 = 0xE0001020;
        private const int NUM_FPB = 4, NUM_DWT = 2;
        private const uint DFSR_HALTED = 1, DFSR_BKPT = 2, DFSR_DWTTRAP = 4;

        private readonly object m_lock = new object();
        private readonly string m_flashFile;
        private readonly byte[] m_flash = new byte[FLASH_SIZE];
        private readonly byte[] m_sram = new byte[SRAM_SIZE];
        private readonly Dictionary<uint, byte> m_other = new Dictionary<uint, byte>();

        // debug port and access port
        private uint m_ctrlStat, m_select, m_csw, m_tar, m_apRead;

        // core and debug registers
        private readonly uint[] m_r = new uint[16];
        private uint m_xpsr, m_otherSp, m_primask, m_control;
        private uint m_dhcsr, m_dcrdr, m_demcr, m_dfsr, m_fpCtrl;
        private readonly uint[] m_fpComp = new uint[NUM_FPB];
        private readonly uint[] m_dwtComp = new uint[NUM_DWT], m_dwtMask = new uint[NUM_DWT], m_dwtFunc = new uint[NUM_DWT];
        private bool m_halted;
        private bool m_watchHit;
        private bool m_resumed;
        private uint m_next;
        private Thread m_runner;

        public CySimCortexM(string flashFile)
        {
            m_flashFile = flashFile;
            if (File.Exists(flashFile))
            {
                byte[] saved = File.ReadAllBytes(flashFile);
                Array.Copy(saved, m_flash, Math.Min(saved.Length, m_flash.Length));
            }
            WriteWordRaw(SILICON_ID_ADDR, SILICON_ID);
            Reset(true);
        }

        #region Probe side

        /// <summary>
        /// Resets the device; halt keeps the core halted at the reset vector (acquire), else it
        /// runs unless DEMCR asks for a halt on reset.
        /// </summary>
        public void Reset(bool halt)
        {
            lock (m_lock)
            {
                Array.Clear(m_r, 0, m_r.Length);
                m_r[13] = Read32(0) & ~3u;
                m_r[14] = 0xFFFFFFFF;
                m_r[15] = Read32(4) & ~1u;
                m_xpsr = 0x01000000;
                m_otherSp = m_primask = m_control = 0;
                m_dfsr = 0;
                // DEMCR bit 0 alone makes the core stay halted after reset here. On a real core
                // this reset vector catch also needs C_DEBUGEN set in DHCSR, and it sets
                // DFSR.VCATCH, which this model never sets because DFSR is simply cleared.
                halt = halt || (m_demcr & 1) != 0;
                m_dhcsr = (m_dhcsr & 1) | (halt ? 2u : 0u);
                m_halted = true;
                if (!halt)
                {
                    Run();
                }
            }
        }

        public void EraseFlash()
        {
            lock (m_lock)
            {
                Array.Clear(m_flash, 0, m_flash.Length);
            }
        }

        public void ProgramFlash(uint address, byte value)
        {
            lock (m_lock)
            {
                if (address < FLASH_SIZE)
                {
                    m_flash[address] = value;
                }
            }
        }

        public void SaveFlash()
        {
            lock (m_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_flashFile));
                File.WriteAllBytes(m_flashFile, m_flash);
            }
        }

        /// <summary>
        /// One SWD transfer to the debug port (ap false) or the access port; addr is A[3:2].
        /// Access port reads are posted: they return the previous access port read.
        /// </summary>
        public bool Transfer(bool ap, bool read, int addr, ref uint value)
        {
            lock (m_lock)
            {
                if (!ap)
                {
                    switch (addr)
                    {
                        // Writes to ABORT at address 0 are ignored here. No sticky error flag is
                        // ever raised, because Transfer never reports a failed access.
                        case 0: if (read) value = IDCODE; break;
                        case 1:
                            if (read) value = m_ctrlStat | ((m_ctrlStat & 0x50000000) << 1);
                            else m_ctrlStat = value;
                            break;
                        // A DP read of address 2 gives 0 here; on an SW-DP that read is RESEND,
                        // which returns the last AP or RDBUFF read again.
                        case 2: if (read) value = 0; else m_select = value; break;
                        case 3: if (read) value = m_apRead; break;
                    }
                    return true;
                }

                uint reg = ((m_select >> 4) & 0xF) * 0x10 + (uint)addr * 4;
                uint result = 0;
                if ((m_select >> 24) != 0)
                {
                    result = 0;
                }
                else if (reg == 0x00)
                {
                    if (read) result = m_csw | 0x40; else m_csw = value & 0x3F;
                }
                else if (reg == 0x04)
                {
                    if (read) result = m_tar; else m_tar = value;
                }
                else if (reg == 0x0C)
                {
                    if (read) result = ReadLanes(m_tar); else WriteLanes(m_tar, value);
                    // Only single auto-increment moves TAR here; the packed mode (0x20 in CSW)
                    // leaves TAR where it is, unlike an AHB-AP, which advances TAR in that mode
                    // too.
                    if ((m_csw & 0x30) == 0x10) m_tar += 1u << (int)(m_csw & 3);
                }
                else if (reg >= 0x10 && reg <= 0x1C)
                {
                    uint a = (m_tar & ~0xFu) + (reg - 0x10);
                    if (read) result = ReadWord(a); else WriteWord(a, value);
                }
                else if (reg == 0xF8)
                {
                    result = 0xE00FF003;
                }
                else if (reg == 0xFC)
                {
                    result = 0x04770021;
                }
                if (read)
                {
                    value = m_apRead;
                    m_apRead = result;
                }
                return true;
            }
        }

        private uint ReadLanes(uint address)
        {
            return ReadWord(address & ~3u);
        }

        private void WriteLanes(uint address, uint value)
        {
            uint size = m_csw & 3;
            if (size == 2)
            {
                WriteWord(address & ~3u, value);
                return;
            }
            int count = size == 1 ? 2 : 1;
            for (int i = 0; i < count; i++)
            {
                uint a = address + (uint)i;
                Write8(a, (byte)(value >> (int)(8 * (a & 3))));
            }
        }

        #endregion

        #region Memory and debug registers

        private uint ReadWord(uint a)
        {
            if (a >= 0xE0000000)
            {
                return ReadReg(a);
            }
            return Read32(a);
        }

        private void WriteWord(uint a, uint v)
        {
            if (a >= 0xE0000000)
            {
                WriteReg(a, v);
                return;
            }
            WriteWordRaw(a, v);
        }

        private uint ReadReg(uint a)
        {
            switch (a)
            {
                // S_REGRDY (bit 16) always reads 1 because DCRSR transfers finish at once; on a
                // real core a DCRSR write clears it until the transfer is done. S_RESET_ST and
                // S_RETIRE_ST are never reported, though a real core sets S_RESET_ST after a
                // reset.
                case DHCSR: return (m_dhcsr & 0xF) | (m_halted ? (1u << 17) | 2u : 0u) | (1u << 16);
                case DCRDR: return m_dcrdr;
                case DEMCR: return m_demcr;
                case CPUID: return 0x410CC200;
                case AIRCR: return 0xFA050000;
                case DFSR: return m_dfsr;
                case FP_CTRL: return (m_fpCtrl & 1) | (NUM_FPB << 4);
                case DWT_CTRL: return (uint)NUM_DWT << 28;
            }
            if (a >= FP_COMP0 && a < FP_COMP0 + 4 * NUM_FPB)
            {
                return m_fpComp[(a - FP_COMP0) / 4];
            }
            if (a >= DWT_COMP0 && a < DWT_COMP0 + 16 * NUM_DWT)
            {
                int n = (int)(a - DWT_COMP0) / 16;
                switch ((a - DWT_COMP0) % 16)
                {
                    case 0: return m_dwtComp[n];
                    case 4: return m_dwtMask[n];
                    case 8:
                        uint f = m_dwtFunc[n];
                        m_dwtFunc[n] &= ~(1u << 24);
                        return f;
                }
                return 0;
            }
            // Addresses at or above 0xE0000000 that are not matched above, such as SysTick or the
            // NVIC, only store and read back values and have no effect on the core.
            return Read32(a);
        }

        private void WriteReg(uint a, uint v)
        {
            switch (a)
            {
                case DHCSR:
                    if ((v >> 16) != 0xA05F) return;
                    // C_HALT and C_STEP act here whatever bit 0 (C_DEBUGEN) holds; a real core
                    // ignores them while C_DEBUGEN is clear.
                    m_dhcsr = v & 0xF;
                    if ((v & 2) != 0) Halt(DFSR_HALTED);
                    else if ((v & 4) != 0) Step();
                    else Run();
                    return;
                // Core register transfers also work while the core runs here; the architecture
                // defines DCRSR transfers only for a halted core.
                case DCRSR: TransferCoreRegister(v & 0x1F, (v & 0x10000) != 0); return;
                case DCRDR: m_dcrdr = v; return;
                case DEMCR: m_demcr = v; return;
                case AIRCR: if ((v >> 16) == 0x05FA && (v & 4) != 0) Reset(false); return;
                case DFSR: m_dfsr &= ~v; return;
                case FP_CTRL: if ((v & 2) != 0) m_fpCtrl = v & 1; return;
            }
            if (a >= FP_COMP0 && a < FP_COMP0 + 4 * NUM_FPB)
            {
                m_fpComp[(a - FP_COMP0) / 4] = v;
                return;
            }
            if (a >= DWT_COMP0 && a < DWT_COMP0 + 16 * NUM_DWT)
            {
                int n = (int)(a - DWT_COMP0) / 16;
                switch ((a - DWT_COMP0) % 16)
                {
                    case 0: m_dwtComp[n] = v; break;
                    case 4: m_dwtMask[n] = v & 0x1F; break;
                    case 8: m_dwtFunc[n] = v & 0xF; break;
                }
                return;
            }
            WriteWordRaw(a, v);
        }

        /// <summary>
        /// DCRSR: 0-12 r0-r12, 13 sp, 14 lr, 15 pc, 16 xPSR, 17 MSP, 18 PSP, 20 CONTROL and
        /// PRIMASK.
        /// </summary>
        private void TransferCoreRegister(uint sel, bool write)
        {
            bool psp = (m_control & 2) != 0;
            if (write)
            {
                uint v = m_dcrdr;
                if (sel <= 15) m_r[sel] = sel == 15 ? v & ~1u : v;
                else if (sel == 16) m_xpsr = v;
                else if (sel == 17) { if (psp) m_otherSp = v; else m_r[13] = v; }
                else if (sel == 18) { if (psp) m_r[13] = v; else m_otherSp = v; }
                else if (sel == 20) { m_primask = v & 1; m_control = (v >> 24) & 3; }
            }
            else
            {
                if (sel <= 15) m_dcrdr = m_r[sel];
                else if (sel == 16) m_dcrdr = m_xpsr;
                else if (sel == 17) m_dcrdr = psp ? m_otherSp : m_r[13];
                else if (sel == 18) m_dcrdr = psp ? m_r[13] : m_otherSp;
                else if (sel == 20) m_dcrdr = m_primask | (m_control << 24);
                else m_dcrdr = 0;
            }
        }

        private byte Read8(uint a)
        {
            if (a < FLASH_SIZE) return m_flash[a];
            if (a - SRAM_BASE < SRAM_SIZE) return m_sram[a - SRAM_BASE];
            byte b;
            // Unmapped addresses read as 0, or as the value last written there, and never fault; a
            // chip answers such accesses with a bus error, giving the core a HardFault and the
            // access port a sticky error.
            return m_other.TryGetValue(a, out b) ? b : (byte)0;
        }

        private void Write8(uint a, byte v)
        {
            // Stores by the core and writes through the access port change flash directly here,
            // and these changes are kept only if SaveFlash runs later. On a chip, plain bus writes
            // do not program flash.
            if (a < FLASH_SIZE) m_flash[a] = v;
            else if (a - SRAM_BASE < SRAM_SIZE) m_sram[a - SRAM_BASE] = v;
            else m_other[a] = v;
        }

        private uint Read32(uint a)
        {
            return (uint)(Read8(a) | (Read8(a + 1) << 8) | (Read8(a + 2) << 16) | (Read8(a + 3) << 24));
        }

        private void WriteWordRaw(uint a, uint v)
        {
            for (int i = 0; i < 4; i++)
            {
                Write8(a + (uint)i, (byte)(v >> (8 * i)));
            }
        }

        private ushort Read16(uint a)
        {
            return (ushort)(Read8(a) | (Read8(a + 1) << 8));
        }

        #endregion

        #region Run control

        private void Halt(uint reason)
        {
            m_halted = true;
            m_dhcsr |= 2;
            m_dfsr |= reason;
        }

        private void Step()
        {
            if (m_halted)
            {
                Execute();
                m_dhcsr |= 2;
                m_dfsr |= DFSR_HALTED;
            }
        }

        private void Run()
        {
            if (!m_halted)
            {
                return;
            }
            m_halted = false;
            m_resumed = true;
            if (m_runner == null || !m_runner.IsAlive)
            {
                m_runner = new Thread(RunLoop) { IsBackground = true, Name = "Simulated Cortex-M" };
                m_runner.Start();
            }
        }

        private void RunLoop()
        {
            while (true)
            {
                lock (m_lock)
                {
                    for (int i = 0; i < 2000 && !m_halted; i++)
                    {
                        // The instruction the core resumes at runs even when a breakpoint is on it.
                        if (!m_resumed && (m_fpCtrl & 1) != 0 && IsBreakpoint(m_r[15]))
                        {
                            Halt(DFSR_BKPT);
                            break;
                        }
                        m_resumed = false;
                        Execute();
                    }
                    if (m_halted)
                    {
                        return;
                    }
                }
                Thread.Sleep(0);
            }
        }

        private bool IsBreakpoint(uint pc)
        {
            foreach (uint comp in m_fpComp)
            {
                if ((comp & 1) != 0 && (comp & 0x1FFFFFFC) == (pc & ~3u))
                {
                    uint replace = comp >> 30;
                    if (replace == 3 || (replace == 1 && (pc & 2) == 0) || (replace == 2 && (pc & 2) != 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void CheckWatch(uint address, bool write)
        {
            for (int n = 0; n < NUM_DWT; n++)
            {
                uint f = m_dwtFunc[n] & 0xF;
                uint mask = ~((1u << (int)m_dwtMask[n]) - 1);
                if ((f == 7 || (f == 6 && write) || (f == 5 && !write)) && (address & mask) == (m_dwtComp[n] & mask))
                {
                    m_dwtFunc[n] |= 1u << 24;
                    m_watchHit = true;
                }
            }
        }

        #endregion

        #region Thumb (ARMv6-M) execution

        private bool N { get { return (m_xpsr & 0x80000000) != 0; } }
        private bool Z { get { return (m_xpsr & 0x40000000) != 0; } }
        private bool C { get { return (m_xpsr & 0x20000000) != 0; } }
        private bool V { get { return (m_xpsr & 0x10000000) != 0; } }

        private void SetFlag(uint bit, bool on)
        {
            m_xpsr = on ? m_xpsr | bit : m_xpsr & ~bit;
        }

        private void SetNZ(uint r)
        {
            SetFlag(0x80000000, (r & 0x80000000) != 0);
            SetFlag(0x40000000, r == 0);
        }

        private void SetC(bool c)
        {
            SetFlag(0x20000000, c);
        }

        private uint AddWithCarry(uint a, uint b, uint carry, bool setFlags)
        {
            ulong u = (ulong)a + b + carry;
            uint r = (uint)u;
            if (setFlags)
            {
                SetNZ(r);
                SetC(u > 0xFFFFFFFF);
                SetFlag(0x10000000, ((a ^ r) & (b ^ r) & 0x80000000) != 0);
            }
            return r;
        }

        private uint Reg(int n, uint pc)
        {
            return n == 15 ? pc + 4 : m_r[n];
        }

        private uint Load(uint a, int size, bool signed)
        {
            // Unaligned halfword and word accesses are served byte by byte here; ARMv6-M takes a
            // HardFault on any unaligned halfword or word access.
            CheckWatch(a, false);
            if (size == 4) return ReadWord(a);
            if (size == 2) { uint h = Read16(a); return signed ? (uint)(short)h : h; }
            uint b = Read8(a);
            return signed ? (uint)(sbyte)b : b;
        }

        private void Store(uint a, uint v, int size)
        {
            CheckWatch(a, true);
            if (size == 4) WriteWord(a, v);
            else if (size == 2) { Write8(a, (byte)v); Write8(a + 1, (byte)(v >> 8)); }
            else Write8(a, (byte)v);
        }

        private bool Condition(int cond)
        {
            switch (cond)
            {
                case 0: return Z;
                case 1: return !Z;
                case 2: return C;
                case 3: return !C;
                case 4: return N;
                case 5: return !N;
                case 6: return V;
                case 7: return !V;
                case 8: return C && !Z;
                case 9: return !C || Z;
                case 10: return N == V;
                case 11: return N != V;
                case 12: return !Z && N == V;
                case 13: return Z || N != V;
                default: return true;
            }
        }

        private static uint SignExtend(uint value, int bits)
        {
            int shift = 32 - bits;
            return (uint)(((int)(value << shift)) >> shift);
        }

        /// <summary>
        /// Shift by a register amount (LSL 0, LSR 1, ASR 2, ROR 3), setting the carry.
        /// </summary>
        private uint Shift(int type, uint x, int n)
        {
            if (n == 0) return x;
            switch (type)
            {
                case 0:
                    SetC(n <= 32 && ((n == 32 ? x : x >> (32 - n)) & 1) != 0);
                    return n >= 32 ? 0 : x << n;
                case 1:
                    SetC(n <= 32 && ((x >> (n - 1)) & 1) != 0);
                    return n >= 32 ? 0 : x >> n;
                case 2:
                    if (n >= 32) { SetC((x >> 31) != 0); return (uint)((int)x >> 31); }
                    SetC(((x >> (n - 1)) & 1) != 0);
                    return (uint)((int)x >> n);
                default:
                    int m = n & 31;
                    uint r = m == 0 ? x : (x >> m) | (x << (32 - m));
                    SetC((r >> 31) != 0);
                    return r;
            }
        }

        /// <summary>
        /// Executes the instruction at pc; halts on BKPT, an undefined instruction or a watchpoint.
        /// </summary>
        private void Execute()
        {
            uint pc = m_r[15];
            ushort op = Read16(pc);
            m_next = pc + 2;
            m_watchHit = false;
            bool ok = (op & 0xF800) >= 0xE800 ? Execute32(op, Read16(pc + 2), pc) : Execute16(op, pc);
            if (!ok)
            {
                // An undefined instruction halts the core as if it were a breakpoint here, since
                // this model has no exceptions; a real ARMv6-M core takes a HardFault instead.
                // PRIMASK is stored but masks nothing, because no interrupt is ever raised.
                Halt(DFSR_BKPT);
                return;
            }
            m_r[15] = m_next;
            if (m_watchHit)
            {
                Halt(DFSR_DWTTRAP);
            }
        }

        private bool Execute16(ushort op, uint pc)
        {
            int rd = op & 7, rm = (op >> 3) & 7, rn = (op >> 3) & 7;
            int imm5 = (op >> 6) & 31;
            uint imm8 = (uint)(op & 0xFF);
            switch (op >> 11)
            {
                case 0:
                case 1:
                case 2:
                    {
                        uint x = m_r[rm];
                        uint r = imm5 == 0 && (op >> 11) == 0 ? x : Shift(op >> 11, x, imm5 == 0 ? 32 : imm5);
                        m_r[rd] = r;
                        SetNZ(r);
                        return true;
                    }
                case 3:
                    {
                        uint b = (op & 0x400) != 0 ? (uint)imm5 & 7 : m_r[imm5 & 7];
                        m_r[rd] = (op & 0x200) != 0 ? AddWithCarry(m_r[rn], ~b, 1, true) : AddWithCarry(m_r[rn], b, 0, true);
                        return true;
                    }
                case 4: m_r[(op >> 8) & 7] = imm8; SetNZ(imm8); return true;
                case 5: AddWithCarry(m_r[(op >> 8) & 7], ~imm8, 1, true); return true;
                case 6: m_r[(op >> 8) & 7] = AddWithCarry(m_r[(op >> 8) & 7], imm8, 0, true); return true;
                case 7: m_r[(op >> 8) & 7] = AddWithCarry(m_r[(op >> 8) & 7], ~imm8, 1, true); return true;
                case 8:
                    if ((op & 0x400) == 0) return DataProcessing((op >> 6) & 15, rd, rm);
                    return SpecialData(op, pc);
                case 9:
                    m_r[(op >> 8) & 7] = Load(((pc + 4) & ~3u) + imm8 * 4, 4, false);
                    return true;
                case 10:
                case 11:
                    {
                        uint a = m_r[rn] + m_r[(op >> 6) & 7];
                        switch ((op >> 9) & 7)
                        {
                            case 0: Store(a, m_r[rd], 4); break;
                            case 1: Store(a, m_r[rd], 2); break;
                            case 2: Store(a, m_r[rd], 1); break;
                            case 3: m_r[rd] = Load(a, 1, true); break;
                            case 4: m_r[rd] = Load(a, 4, false); break;
                            case 5: m_r[rd] = Load(a, 2, false); break;
                            case 6: m_r[rd] = Load(a, 1, false); break;
                            case 7: m_r[rd] = Load(a, 2, true); break;
                        }
                        return true;
                    }
                case 12: Store(m_r[rn] + (uint)imm5 * 4, m_r[rd], 4); return true;
                case 13: m_r[rd] = Load(m_r[rn] + (uint)imm5 * 4, 4, false); return true;
                case 14: Store(m_r[rn] + (uint)imm5, m_r[rd], 1); return true;
                case 15: m_r[rd] = Load(m_r[rn] + (uint)imm5, 1, false); return true;
                case 16: Store(m_r[rn] + (uint)imm5 * 2, m_r[rd], 2); return true;
                case 17: m_r[rd] = Load(m_r[rn] + (uint)imm5 * 2, 2, false); return true;
                case 18: Store(m_r[13] + imm8 * 4, m_r[(op >> 8) & 7], 4); return true;
                case 19: m_r[(op >> 8) & 7] = Load(m_r[13] + imm8 * 4, 4, false); return true;
                case 20: m_r[(op >> 8) & 7] = ((pc + 4) & ~3u) + imm8 * 4; return true;
                case 21: m_r[(op >> 8) & 7] = m_r[13] + imm8 * 4; return true;
                case 22:
                case 23:
                    return Miscellaneous(op, pc);
                case 24:
                case 25:
                    {
                        int n = (op >> 8) & 7;
                        uint a = m_r[n];
                        bool load = (op & 0x800) != 0;
                        for (int i = 0; i < 8; i++)
                        {
                            if ((op & (1 << i)) != 0)
                            {
                                if (load) m_r[i] = Load(a, 4, false); else Store(a, m_r[i], 4);
                                a += 4;
                            }
                        }
                        if (!load || (op & (1 << n)) == 0) m_r[n] = a;
                        return true;
                    }
                case 26:
                case 27:
                    {
                        int cond = (op >> 8) & 15;
                        if (cond == 14) return false;
                        // Condition 15 is SVC, which does nothing here instead of taking the
                        // SVCall exception.
                        if (cond != 15 && Condition(cond)) m_next = pc + 4 + SignExtend(imm8 << 1, 9);
                        return true;
                    }
                case 28:
                    m_next = pc + 4 + SignExtend((uint)(op & 0x7FF) << 1, 12);
                    return true;
            }
            return false;
        }

        private bool DataProcessing(int opc, int rdn, int rm)
        {
            uint a = m_r[rdn], b = m_r[rm], r;
            switch (opc)
            {
                case 0: r = a & b; SetNZ(r); m_r[rdn] = r; break;
                case 1: r = a ^ b; SetNZ(r); m_r[rdn] = r; break;
                case 2: r = Shift(0, a, (int)(b & 0xFF)); SetNZ(r); m_r[rdn] = r; break;
                case 3: r = Shift(1, a, (int)(b & 0xFF)); SetNZ(r); m_r[rdn] = r; break;
                case 4: r = Shift(2, a, (int)(b & 0xFF)); SetNZ(r); m_r[rdn] = r; break;
                case 5: m_r[rdn] = AddWithCarry(a, b, C ? 1u : 0u, true); break;
                case 6: m_r[rdn] = AddWithCarry(a, ~b, C ? 1u : 0u, true); break;
                case 7: r = Shift(3, a, (int)(b & 0xFF)); SetNZ(r); m_r[rdn] = r; break;
                case 8: SetNZ(a & b); break;
                case 9: m_r[rdn] = AddWithCarry(~b, 0, 1, true); break;
                case 10: AddWithCarry(a, ~b, 1, true); break;
                case 11: AddWithCarry(a, b, 0, true); break;
                case 12: r = a | b; SetNZ(r); m_r[rdn] = r; break;
                case 13: r = a * b; SetNZ(r); m_r[rdn] = r; break;
                case 14: r = a & ~b; SetNZ(r); m_r[rdn] = r; break;
                default: r = ~b; SetNZ(r); m_r[rdn] = r; break;
            }
            return true;
        }

        private bool SpecialData(ushort op, uint pc)
        {
            int rd = ((op >> 4) & 8) | (op & 7);
            int rm = (op >> 3) & 15;
            switch ((op >> 8) & 3)
            {
                case 0:
                    {
                        uint r = Reg(rd, pc) + Reg(rm, pc);
                        if (rd == 15) m_next = r & ~1u; else m_r[rd] = r;
                        return true;
                    }
                case 1:
                    AddWithCarry(Reg(rd, pc), ~Reg(rm, pc), 1, true);
                    return true;
                case 2:
                    {
                        uint r = Reg(rm, pc);
                        if (rd == 15) m_next = r & ~1u; else m_r[rd] = r;
                        return true;
                    }
                default:
                    {
                        uint target = Reg(rm, pc);
                        if ((op & 0x80) != 0) m_r[14] = (pc + 2) | 1;
                        // A target with bit 0 clear is taken as an even Thumb address here; a real
                        // core clears its T bit and faults on the next instruction. The same holds
                        // for POP into pc.
                        m_next = target & ~1u;
                        return true;
                    }
            }
        }

        private bool Miscellaneous(ushort op, uint pc)
        {
            int rd = op & 7, rm = (op >> 3) & 7;
            if ((op & 0xFF00) == 0xB000)
            {
                uint imm = (uint)(op & 0x7F) * 4;
                m_r[13] = (op & 0x80) != 0 ? m_r[13] - imm : m_r[13] + imm;
                return true;
            }
            if ((op & 0xFF00) == 0xB200)
            {
                uint x = m_r[rm];
                switch ((op >> 6) & 3)
                {
                    case 0: m_r[rd] = (uint)(short)x; break;
                    case 1: m_r[rd] = (uint)(sbyte)x; break;
                    case 2: m_r[rd] = x & 0xFFFF; break;
                    default: m_r[rd] = x & 0xFF; break;
                }
                return true;
            }
            if ((op & 0xFE00) == 0xB400)
            {
                int count = CountBits(op & 0x1FF);
                uint a = m_r[13] - (uint)(4 * count);
                m_r[13] = a;
                for (int i = 0; i < 8; i++)
                {
                    if ((op & (1 << i)) != 0) { Store(a, m_r[i], 4); a += 4; }
                }
                if ((op & 0x100) != 0) Store(a, m_r[14], 4);
                return true;
            }
            if ((op & 0xFFEF) == 0xB662)
            {
                m_primask = (uint)((op >> 4) & 1);
                return true;
            }
            if ((op & 0xFF00) == 0xBA00)
            {
                uint x = m_r[rm];
                switch ((op >> 6) & 3)
                {
                    case 0: m_r[rd] = (x >> 24) | ((x >> 8) & 0xFF00) | ((x << 8) & 0xFF0000) | (x << 24); return true;
                    case 1: m_r[rd] = ((x >> 8) & 0x00FF00FF) | ((x << 8) & 0xFF00FF00); return true;
                    case 3: m_r[rd] = (uint)(short)(((x >> 8) & 0xFF) | ((x & 0xFF) << 8)); return true;
                }
                return false;
            }
            if ((op & 0xFE00) == 0xBC00)
            {
                uint a = m_r[13];
                for (int i = 0; i < 8; i++)
                {
                    if ((op & (1 << i)) != 0) { m_r[i] = Load(a, 4, false); a += 4; }
                }
                if ((op & 0x100) != 0) { m_next = Load(a, 4, false) & ~1u; a += 4; }
                m_r[13] = a;
                return true;
            }
            if ((op & 0xFF00) == 0xBF00)
            {
                // WFI, WFE, SEV, YIELD and NOP all do nothing here; on a chip WFI sleeps until an
                // interrupt, and this model raises none.
                return true;
            }
            return false;
        }

        private bool Execute32(ushort op, ushort op2, uint pc)
        {
            m_next = pc + 4;
            if ((op & 0xF800) == 0xF000 && (op2 & 0xD000) == 0xD000)
            {
                uint s = (uint)(op >> 10) & 1;
                uint i1 = ~(((uint)op2 >> 13) ^ s) & 1;
                uint i2 = ~(((uint)op2 >> 11) ^ s) & 1;
                uint imm = (s << 24) | (i1 << 23) | (i2 << 22) | ((uint)(op & 0x3FF) << 12) | ((uint)(op2 & 0x7FF) << 1);
                m_r[14] = (pc + 4) | 1;
                m_next = pc + 4 + SignExtend(imm, 25);
                return true;
            }
            if ((op & 0xFFF0) == 0xF380 && (op2 & 0xD000) == 0x8000)
            {
                uint v = m_r[op & 15];
                switch (op2 & 0xFF)
                {
                    case 0: case 1: case 2: case 3: m_xpsr = (m_xpsr & 0x0FFFFFFF) | (v & 0xF0000000); break;
                    case 8: if ((m_control & 2) != 0) m_otherSp = v; else m_r[13] = v; break;
                    case 9: if ((m_control & 2) != 0) m_r[13] = v; else m_otherSp = v; break;
                    case 16: m_primask = v & 1; break;
                    case 20: m_control = v & 3; break;
                }
                return true;
            }
            if (op == 0xF3EF && (op2 & 0xD000) == 0x8000)
            {
                uint sysm = (uint)(op2 & 0xFF);
                uint v = sysm < 8 ? m_xpsr : sysm == 8 ? ((m_control & 2) != 0 ? m_otherSp : m_r[13])
                    : sysm == 9 ? ((m_control & 2) != 0 ? m_r[13] : m_otherSp) : sysm == 16 ? m_primask : sysm == 20 ? m_control : 0;
                m_r[(op2 >> 8) & 15] = v;
                return true;
            }
            if (op == 0xF3BF && (op2 & 0xFF00) == 0x8F00)
            {
                return true;
            }
            return false;
        }

        private static int CountBits(int v)
        {
            int n = 0;
            for (; v != 0; v &= v - 1) n++;
            return n;
        }

        #endregion
    }
}

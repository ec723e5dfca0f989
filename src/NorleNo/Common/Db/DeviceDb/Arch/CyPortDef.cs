/*
 * Describes a port of a component definition: its name, direction, width, signal type, clock
 * attributes and flag bits. Width comes from a width name or a fixed count, and IsWide records
 * whether either is present. A generated definition starts unfinished, and TellKnownWidth grows
 * its fixed width from the offsets seen. pvt_FinishGenerating, reached through
 * CyPort.FinishGenerating, then makes it a single-bit port when only one bit was seen. The
 * AllowSetSignal flag is set on construction and cleared by ClearAllowSetSignal, and it decides
 * whether CyPort's Signal setter takes effect.
 */
#region Using Directives

using System;
using System.IO;
using System.Diagnostics;

using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CyTypeMapper]
    [DebuggerDisplay("Name={Name}, Direction={Direction}, IsWide={IsWide}, Type={SignalType}")]
    [CySerializable(Version = 1)]
    [System.Runtime.InteropServices.Guid("6F30EF8A-A01D-4307-AF5B-436D57309848")]
    public class CyPortDef
    {
        [CyTypeMapper]
        [Flags]
        [System.Runtime.InteropServices.Guid("92B3A966-572A-467b-A870-7B7BE65A5BE6")]
        protected enum PortDefFlags
        {
            ePortDefIsAllowSetSignal = (1 << 0),
            ePortDefIsExternalPort = (1 << 1)
        }

        private string m_name;

        private CyDirection m_direction;
        PortDefFlags m_flags;

        private string m_widthName;
        private int m_fixedWidth;
        private bool m_isWide;
        private bool m_isGenerated; // Generated really means, can be overridden.

        private bool m_isFinished;
        private bool m_isOpenAndGenerated; // this is for the special case for a widened open port that was dynamically generated.

        private UInt32 m_clkAttribs;

        private CySignalType m_sigType;

        protected CyPortDef(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyPortDef(string name, CyDirection direction, string widthName, int fixedWidth, bool isGenerated, CySignalType sigType)
        {
            m_name = name;
            m_direction = direction;
            m_widthName = widthName;
            m_fixedWidth = fixedWidth;
            // The port is wide when a width name is given or the fixed width is positive; zero or
            // a negative width with no name means a single bit.
            m_isWide = (widthName != null) || fixedWidth > 0;
            m_isGenerated = isGenerated;
            // Non-generated definitions are finished from the start, so pvt_FinishGenerating
            // leaves them unchanged.
            m_isFinished = !isGenerated;
            m_isOpenAndGenerated = false;
            m_sigType = sigType;
            m_clkAttribs = 0;
            // Signals can be set through CyPort's Signal setter until ClearAllowSetSignal is
            // called.
            SetFlag(PortDefFlags.ePortDefIsAllowSetSignal);
        }

        public string Name { get { return m_name; } }

        public CyDirection Direction { get { return m_direction; } }

        public string WidthName { get { return m_widthName; } }

        public bool IsAllowSetSignal { get { return GetFlag(PortDefFlags.ePortDefIsAllowSetSignal); } }

        public int FixedWidth { get { return m_fixedWidth; } }

        public bool IsWide { get { return m_isWide; } }

        public bool IsImplicitWidth
        {
            get
            {
                return WidthName != null &&
                       WidthName == "CY__ImplicitWidth__"; // not localized
            }
        }

        public bool IsFixedWidth
        {
            // True for a wide port whose width comes only from FixedWidth, meaning it has no width
            // name at all.
            get { return IsWide && !IsImplicitWidth && WidthName == null; }
        }

        public string WidthValue
        {
            get
            {
                // Generated or fixed-width ports give their count, such as "8"; the others give
                // the width name, such as "N".
                if (IsGenerated || IsFixedWidth)
                {
                    return m_fixedWidth.ToString();
                }
                return WidthName;
            }
        }

        internal void TellKnownWidth(int offset)
        {
            // The offset is a zero-based bit index, so the width must reach offset+1; for example,
            // offsets 0 and 3 leave FixedWidth at 4. The width only grows.
            offset++;
            if (offset > m_fixedWidth)
            {
                m_fixedWidth = offset;
            }
        }

        public bool IsClockPort { get { return m_clkAttribs != 0; } }

        public bool IsDigitalClockPort
        {
            // A clock port is any port with a nonzero attribute word; it is digital when the
            // analog-clock bit is clear.
            get { return IsClockPort && ((m_clkAttribs & Convert.ToUInt32(PortDefClockFlags.IsAnalogClock)) == 0); }
        }

        public bool IsAnalogClockPort
        {
            get { return ((m_clkAttribs & Convert.ToUInt32(PortDefClockFlags.IsAnalogClock)) != 0); }
        }

        public bool CanHaveGlobalClock { get { return ((m_clkAttribs & Convert.ToUInt32(PortDefClockFlags.CanHaveGlobal)) != 0); } }

        public bool CanHaveNonGlobalClock { get { return ((m_clkAttribs & Convert.ToUInt32(PortDefClockFlags.CanHaveNonGlobal)) != 0); } }

        public bool CanHaveSystemClock { get { return ((m_clkAttribs & Convert.ToUInt32(PortDefClockFlags.CanHaveSystemClock)) != 0); } }

        public PortDefClockFlags ClockFlags
        {
            get
            {
                return (PortDefClockFlags)m_clkAttribs;
            }
            set
            {
                // Stores the raw flag bits; any nonzero value makes IsClockPort true.
                m_clkAttribs = Convert.ToUInt32(value);
            }
        }

        public void ClearAllowSetSignal()
        {
            ClearFlag(PortDefFlags.ePortDefIsAllowSetSignal);
        }

        public void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintIndent(dst, style);
            dst.Write(Name + " : " + CyArchBasic.ToString(Direction));
            dst.Write(" bit");
            if (IsWide)
            {
                // Prints, for example, "bus : <direction> bit(8-1 DOWNTO 0) : <type>".
                dst.Write("(" + WidthValue + "-1 DOWNTO 0)");
            }
            dst.Write(" : " + CyArchBasic.ToString(SignalType));
        }

        protected void SetFlag(PortDefFlags f)
        {
            m_flags |= f;
        }

        protected void ClearFlag(PortDefFlags f)
        {
            m_flags &= ~f;
        }

        protected bool GetFlag(PortDefFlags f)
        {
            // True only when every bit of f is set.
            return ((m_flags & f) == f);
        }

        public bool IsGenerated { get { return m_isGenerated; } }

        public bool IsDigital { get { return (SignalType & CySignalType.DIGITAL) != 0; } }

        public bool IsAnalog { get { return (SignalType & CySignalType.ANALOG) != 0; } }

        public CySignalType SignalType { get { return m_sigType; } }

        #region Internal Accessors

        internal bool pvt_IsFinishedGenerating { get { return m_isFinished; } }

        internal void pvt_FinishGenerating()
        {
            if (!m_isFinished)
            {
                m_isFinished = true;
                // A generated port that only ever saw bit 0 has width 1 and becomes scalar, with
                // width -1 and no width name; an open, dynamically generated port keeps its width.
                if (!pvt_IsOpenAndGenerated && FixedWidth == 1)
                {
                    m_isWide = false;
                    m_fixedWidth = -1;
                    m_widthName = null;
                }
            }
        }

        internal bool pvt_IsOpenAndGenerated { get { return m_isOpenAndGenerated; } }

        internal void pvt_SetOpenAndGenerated(bool val)
        {
            m_isOpenAndGenerated = val;
        }

        #endregion
    }
}

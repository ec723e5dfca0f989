/*
 * Defines placeholder targets, one per transport interface: JTAG, SWD, SWV, ISSP and I2C. Each
 * passes the channel, name and silicon ID to CyUnsupportedTarget. The JTAG variant also stores
 * instruction and data register sizes, which are fixed at construction and exposed read-only. The
 * other four add no members of their own.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport
{
    public class CyUnsupportedJtagTarget : CyUnsupportedTarget, ICyJtagTarget
    {
        private int m_irSize;
        private int m_drSize;

        public CyUnsupportedJtagTarget(IBrinoVexChannel channel, string name, uint siliconID, int irSize, int drSize)
            : base(channel, name, siliconID)
        {
            m_irSize = irSize;
            m_drSize = drSize;
        }

        public int InstrRegisterSize
        {
            get { return m_irSize; }
        }

        public int DataRegisterSize
        {
            get { return m_drSize; }
        }
    }

    /// <summary>
    /// Declares no members of its own. It only satisfies ICySwdTarget on top of the shared base.
    /// </summary>
    public class CyUnsupportedSwdTarget : CyUnsupportedTarget, ICySwdTarget
    {
        public CyUnsupportedSwdTarget(IBrinoVexChannel channel, string name, uint siliconId)
            : base(channel, name, siliconId)
        {
        }
    }

    public class CyUnsupportedSwvTarget : CyUnsupportedTarget, ICySwvTarget
    {
        public CyUnsupportedSwvTarget(IBrinoVexChannel channel, string name, uint siliconId)
            : base(channel, name, siliconId)
        {
        }
    }

    public class CyUnsupportedIsspTarget : CyUnsupportedTarget, ICyIsspTarget
    {
        public CyUnsupportedIsspTarget(IBrinoVexChannel channel, string name, uint siliconId)
            : base(channel, name, siliconId)
        {
        }
    }

    public class CyUnsupportedI2cTarget : CyUnsupportedTarget, ICyI2cTarget
    {
        public CyUnsupportedI2cTarget(IBrinoVexChannel channel, string name, uint siliconId)
            : base(channel, name, siliconId)
        {
        }
    }
}

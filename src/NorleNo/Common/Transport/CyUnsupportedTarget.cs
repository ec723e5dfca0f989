/*
 * Describes chain devices that no debugger drives: they are listed with CanUse false. Handle
 * follows the same pattern as the bus target: Initialize stores the handle, and UnInitialize
 * resets it to -1. The JTAG and SWD subclasses add only what their chain interfaces need;
 * SoftReset does nothing. CyUnknownTarget reuses this base for an unrecognised silicon ID. It is
 * usable, uses a fixed instruction register size, and has a description without a name.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A device found on a chain that no debugger drives. It is listed but cannot be used.
    /// </summary>
    public class CyUnsupportedTarget : ICyUsableTarget
    {
        private readonly string m_name;

        public CyUnsupportedTarget(IBrinoVexChannel channel, string name, uint siliconID)
        {
            Channel = channel;
            m_name = name;
            SiliconID = siliconID;
            Handle = -1;
            // The setter is public, so a subclass or caller may turn CanUse back on, as
            // CyUnknownTarget does.
            CanUse = false;
        }

        public string DisplayName
        {
            get { return m_name; }
        }

        public virtual string Description
        {
            // Fills the resource format with the name as {0} and the silicon ID as {1}.
            get { return string.Format(resource.UnsupportedDeviceDesc, m_name, SiliconID); }
        }

        public string Serialize
        {
            // The silicon ID is written as eight upper-case hex digits. For example, 0x1234 gives
            // a suffix of ":00001234".
            get { return Channel.Serialize + ":" + SiliconID.ToString("X8"); }
        }

        public IBrinoVexChannel Channel { get; private set; }

        public uint SiliconID { get; private set; }

        public bool IsEnumerated
        {
            get { return true; }
        }

        public long Handle { get; private set; }

        public bool CanUse { get; set; }

        public CyErr Initialize(long handle)
        {
            Handle = handle;
            return CyErr.Ok;
        }

        public CyErr UnInitialize()
        {
            Handle = -1;
            return CyErr.Ok;
        }

        public CyErr Startup()
        {
            return CyErr.Ok;
        }
    }

    public class CyUnsupportedJtagTarget : CyUnsupportedTarget, ICyJtagTarget
    {
        /// <summary>
        /// The index and irSize are stored exactly as the caller passes them.
        /// </summary>
        public CyUnsupportedJtagTarget(IBrinoVexChannel channel, int index, string name, uint siliconID, int irSize)
            : base(channel, name, siliconID)
        {
            Index = index;
            InstrRegisterSize = irSize;
        }

        public int InstrRegisterSize { get; private set; }

        public int Index { get; private set; }

        /// <summary>
        /// Nothing is reset, and the result is always Ok.
        /// </summary>
        public CyErr SoftReset()
        {
            return CyErr.Ok;
        }
    }

    public class CyUnsupportedSwdTarget : CyUnsupportedTarget, ICySwdTarget
    {
        public CyUnsupportedSwdTarget(IBrinoVexChannel channel, string name, uint siliconID)
            : base(channel, name, siliconID)
        {
        }
    }

    /// <summary>
    /// A device whose silicon ID nothing recognised yet. A debugger may replace it through
    /// ICyTargetProvider.TryRefineTargets; until then it can be used, and on a JTAG chain it is
    /// taken to have a 4-bit instruction register.
    /// </summary>
    public class CyUnknownTarget : CyUnsupportedTarget, ICyJtagTarget, ICySwdTarget
    {
        private const int DEFAULT_IR_SIZE = 4;

        public CyUnknownTarget(IBrinoVexChannel channel, int index, uint siliconID)
            : base(channel, resource.UnknownTargetName, siliconID)
        {
            Index = index;
            CanUse = true;
        }

        /// <summary>
        /// Unlike the base, the description shows only the silicon ID.
        /// </summary>
        public override string Description
        {
            get { return string.Format(resource.UnknownTargetDesc, SiliconID); }
        }

        /// <summary>
        /// Every unknown device reports 4 here. CyPPIOChannel.SwitchTo sends this value for each
        /// enumerated chain device.
        /// </summary>
        public int InstrRegisterSize
        {
            get { return DEFAULT_IR_SIZE; }
        }

        public int Index { get; private set; }

        public CyErr SoftReset()
        {
            return CyErr.Ok;
        }
    }
}

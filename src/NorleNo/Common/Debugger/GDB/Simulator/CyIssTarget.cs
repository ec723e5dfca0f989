/*
 * Represents the simulator channel's only target. Its state is a handle, which Initialize sets and
 * UnInitialize resets to -1, and a CanUse flag that starts true. Its serialized form is the
 * channel's serialized name followed by ":0". Startup does no work, and each lifecycle call
 * returns Ok.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.GDB.Simulator
{
    /// <summary>
    /// The one target of the instruction set simulator channel. GDB simulates it itself
    /// ("target sim"), so the target only tracks whether the channel has handed it out.
    /// </summary>
    public class CyIssTarget : ICyUsableTarget
    {
        /// <summary>
        /// OpenTarget reads the number after the last colon as the position and passes position - 1
        /// to Skip. With 0, Skip(-1) skips nothing, so the channel's first target is selected.
        /// </summary>
        private const string PATH_IDENTIFIER = ":0";

        private readonly CyIssChannel m_channel;

        public CyIssTarget(CyIssChannel channel)
        {
            m_channel = channel;
            // A handle of -1 means not initialized, and UnInitialize restores this value.
            Handle = -1;
            CanUse = true;
        }

        public string DisplayName
        {
            get { return resource.IssChannelName; }
        }

        public string Description
        {
            get { return resource.IssChannelStatus; }
        }

        public string Serialize
        {
            get { return ((IBrinoVexChannel)m_channel).Serialize + PATH_IDENTIFIER; }
        }

        public IBrinoVexChannel Channel
        {
            get { return m_channel; }
        }

        public uint SiliconID
        {
            get { return 0; }
        }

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
}

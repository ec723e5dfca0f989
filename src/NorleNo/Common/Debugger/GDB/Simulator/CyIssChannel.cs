/*
 * Presents a channel for debugging on the ISS that owns exactly one target, created in the
 * constructor and handed out by Targets. Most interface members return fixed answers: the channel
 * reports itself as always acquired, and configuration, enumeration and port calls succeed without
 * doing anything. The real state change happens in Acquire and Unacquire. They drive the own
 * target through Initialize/Startup and UnInitialize, then check success by comparing its Handle
 * with 1 and -1. ResetDevices then requires the released handle.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.JalneMex;
using System.Collections.Generic;


namespace NorleNo.Common.Debugger.GDB.Simulator
{
    /// <summary>
    /// IBrinoVexChannel implementation used for debugging on the ISS
    /// </summary>
    public class CyIssChannel : IBrinoVexChannel
    {
        private const string PATH_IDENTIFIER = ":0";

        /// <summary>
        /// The single target of this channel; it receives this channel in its constructor and is
        /// compared by reference in Acquire and Unacquire.
        /// </summary>
        private readonly CyIssTarget m_device;

        private readonly ICyChannelMgr m_hardware;

        public CyIssChannel(CyIssHardware hardware)
        {
            m_device = new CyIssTarget(this);
            m_hardware = hardware;
        }

        string IBrinoVexChannel.Name
        {
            get
            {
                return resource.IssChannelName;
            }
        }
        string IBrinoVexChannel.Serialize
        {
            get
            {
                // Appends ":0" to the hardware's serialized form, so a hardware string H yields
                // H:0 as this channel's path.
                return m_hardware.Serialize + PATH_IDENTIFIER;
            }
        }
        bool IBrinoVexChannel.IsAcquired
        {
            get
            {
                return true;
            }
        }
        ICyChannelMgr IBrinoVexChannel.ChannelMgr
        {
            get
            {
                return m_hardware;
            }
        }
        int IBrinoVexChannel.NumberOfTargets
        {
            get
            {
                return 1;
            }
        }
        IEnumerable<IBrinoVexTarget> IBrinoVexChannel.Targets
        {
            get
            {
                // Yields the same stored instance on every enumeration, matching NumberOfTargets
                // of 1.
                yield return m_device;
            }
        }
        ICyProgrammer IBrinoVexChannel.CreateProgrammer()
        {
            return new CyIssProgrammer();
        }
        IEnumerable<CyAutoDbgProtocol> IBrinoVexChannel.SupportedTransferTypes
        {
            get
            {
                // Lists JTAG and the enumeration's default value, yet SetActiveTransferType still
                // rejects every protocol.
                return new [] { CyAutoDbgProtocol.JTAG, default(CyAutoDbgProtocol) };
            }
        }
        CyErr IBrinoVexChannel.SetActiveTransferType(CyAutoDbgProtocol protocol)
        {
            // The format placeholder is filled with this channel's name.
            return new CyErr(string.Format("Channel '{0}' does not support setting the active protocol.",
                ((IBrinoVexChannel)this).Name));
        }
        bool IBrinoVexChannel.VisualIdentify
        {
            get
            {
                return false;
            }
            // Assignments are ignored, so the getter keeps returning false.
            set
            {}
        }
        double IBrinoVexChannel.OperatingFrequency
        {
            get
            {
                return 0;
            }
        }
        BrinoVexPowered IBrinoVexChannel.TargetInterfacePowered
        {
            get
            {
                return BrinoVexPowered.INDETERMINANT;
            }
        }
        bool IBrinoVexChannel.IsStreamingBased
        {
            get
            {
                return false;
            }
        }
        string IBrinoVexChannel.GetStatusReport(bool justVersion)
        {
            return resource.IssChannelStatus;
        }
        bool IBrinoVexChannel.ConfigureProperties()
        {
            return false;
        }
        CyErr IBrinoVexChannel.ApplyAllProperties()
        {
            return CyErr.Ok;
        }
        bool IBrinoVexChannel.SetProperty(string prop, int value)
        {
            return false;
        }
        CyErr IBrinoVexChannel.EnumerateDevices(bool detailedSearch, out bool changed)
        {
            changed = false;
            return CyErr.Ok;
        }
        CyErr IBrinoVexChannel.PortAcquire(CyPortAcquireData portAcquireData)
        {
            return CyErr.Ok;
        }
        void IBrinoVexChannel.TryUpdateUnknownTargets()
        {}
        bool IBrinoVexChannel.IsTransportActive<T>()
        {
            return false;
        }
        CyErr IBrinoVexChannel.AcquireChannel()
        {
            return CyErr.Ok;
        }
        CyErr IBrinoVexChannel.UnacquireChannel()
        {
            return CyErr.Ok;
        }
        /// <summary>
        /// Handle values the target must report after Acquire and after Unacquire; any other value
        /// is returned as an error.
        /// </summary>
        private const long VALID_HANDLE = 1;
        private const long RELEASED_HANDLE = -1;
        CyErr IBrinoVexChannel.Acquire(ICyUsableTarget target)
        {
            // Only the channel's own target is initialized with handle 1 and started. Any other
            // target is left untouched and passes only if its Handle already equals 1.
            if (target == m_device)
            {
                target.Initialize(VALID_HANDLE);
                target.Startup();
            }
            if (target.Handle != VALID_HANDLE)
            {
                return new CyErr("Invalid handle");
            }
            return CyErr.Ok;
        }
        CyErr IBrinoVexChannel.Unacquire(ICyUsableTarget target)
        {
            // Only the own target is uninitialized; the check below expects UnInitialize to leave
            // its Handle at -1 and returns an error otherwise.
            if (target == m_device)
            {
                target.UnInitialize();
            }
            if (target.Handle != RELEASED_HANDLE)
            {
                return new CyErr("Unable to release handle");
            }
            return CyErr.Ok;
        }
        CyErr IBrinoVexChannel.ResetDevices()
        {
            // Succeeds only once the own target's Handle is -1, so Unacquire must run after any
            // Acquire; nothing is actually reset here.
            if (m_device.Handle != RELEASED_HANDLE)
            {
                return new CyErr("Device is still acquired, must be released before reset");
            }
            return CyErr.Ok;
        }
    }
}

/*
 * SWD channel with SWV trace, configured by clock and encoding and read either by request with a
 * timeout or through OnPacketsReceived.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport
{
    public interface ICySwvChannel : ICySwdChannel
    {
        event EventHandler<CySwvEventArgs> OnPacketsReceived;

        bool ConfigureSwvSettings(int clock, CySwvEncoding encoding);

        CyErr RequestSwvPackets(out byte[] result, uint timeout);

        void ForceSync();
    }
}

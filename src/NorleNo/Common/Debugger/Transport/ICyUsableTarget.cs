using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport
{
    public interface ICyUsableTarget : IBrinoVexTarget
    {
        /// <summary>
        /// A long, so it can hold BrinoVexConstants.INVALID_HANDLE.
        /// </summary>
        long Handle { get; }

        CyErr Initialize(long handle);

        CyErr UnInitialize();

        // Resets core host program and base memory regions to their defaults
        // Not supported for all parts
        CyErr Startup();

        bool CanUse { get; set; }
    }
}

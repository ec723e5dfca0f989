using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Specifies an interface that should be implemented by any target device that
    /// can be acquired by a transport channel
    /// </summary>
    public interface ICyUsableTarget : IBrinoVexTarget
    {
        /// <summary>
        /// The handle of the device when the transport channel has acquired it.
        /// </summary>
        long Handle { get; }

        /// <summary>
        /// Initialize the device from an open handle.
        /// </summary>
        /// <param name="handle">The handle of the device.</param>
        /// <returns>CyErr to indicate success or error</returns>
        CyErr Initialize(long handle);

        /// <summary>
        /// Uninitialize the target
        /// </summary>
        /// <returns>Returns the results of the uninitialization</returns>
        CyErr UnInitialize();

        /// <summary>
        /// Do any startup actions in order to configure the device for communication.
        /// </summary>
        /// <returns>Returns failure if the communication does not start successfully</returns>
        CyErr Startup();

        /// <summary>
        /// Gets or sets whether or not this target can be used.  This is used
        /// during target resolution within CyChannelMgr.  It is sort of
        /// hackish but isn't really gethashcode worthy so it's safe as long
        /// as CyChannelMng resets it properly.  It really would be better to be
        /// able store a boolean per channel mgr/target pair instead of per
        /// target itself.
        ///
        /// Note that this was reversed to be CanUse instead of CannotUse to
        /// stay in style with Enumerated. FB 178900.
        /// </summary>
        bool CanUse { get; set; }
    }
}

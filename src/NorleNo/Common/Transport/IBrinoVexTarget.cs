namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Interface for target devices that can be targets for a transport channel
    /// </summary>
    public interface IBrinoVexTarget
    {
        /// <summary>
        /// Display name of the target, uses the transport names to help create a UI display for the devices.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Description of the target, uses the transport GUID and device name.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Serialized string describing this target, for use when no longer available
        /// </summary>
        string Serialize { get; }

        /// <summary>
        /// The transport channel handling this target.
        /// </summary>
        IBrinoVexChannel Channel { get; }

        /// <summary>
        /// ID of the device.
        /// </summary>
        uint SiliconID { get; }

        /// <summary>
        /// This property flags a device as being physically present for use under a given channel or not.  
        /// Devices that are gracefully "no longer there" should not show up on this list.  If they are no longer
        /// there, user should be made aware by receiving an error from the system but the error is still informative
        /// about which device was not found.
        /// </summary>
        bool IsEnumerated { get; }
    }
}

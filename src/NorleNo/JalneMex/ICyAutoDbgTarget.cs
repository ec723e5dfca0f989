namespace NorleNo.JalneMex
{
    /// <summary>
    /// Describes one debug target part by name, silicon ID and byte order.
    /// </summary>
    public interface ICyAutoDbgTarget
    {
        /// <summary>
        /// The part name
        /// </summary>
        string PartName{get;}

        /// <summary>
        /// The description
        /// </summary>
        string Description{get;}

        /// <summary>
        /// The serialize name
        /// </summary>
        string SerializeName{get;}

        /// <summary>
        /// The silicon ID
        /// </summary>
        uint SiliconID{get;}

        /// <summary>
        /// Indicates if this target is little endian
        /// </summary>
        bool IsLittleEndian{get;}
    }
}

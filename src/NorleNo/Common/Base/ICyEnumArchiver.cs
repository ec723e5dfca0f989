using System;
using System.Linq;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Supports conversion to and from enums (as strings).
    /// </summary>
    public interface ICyEnumArchiver
    {
        /// <summary>
        /// the type to which this archiver applies
        /// </summary>
        Type ForType { get; }

        /// <summary>
        /// the version at which this archiver is valid.  will can also use it to implement multiple formats
        /// </summary>
        ushort Version { get; }

        /// <summary>
        /// converts the object to an xml file format.  the object will have type identical to
        /// the type provided in desc
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        string Serialize(object obj);

        /// <summary>
        /// instantiate the object from a serialize call.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        object DeSerialize (string str, ushort version);
    }
}

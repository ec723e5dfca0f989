using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;

namespace NorleNo.Framework
{
    /// <summary>
    /// Converts errors both ways, copying ErrorId, StackTrace, WrappedException and Message. If a
    /// field is added, change both methods together.
    /// </summary>
    public static class CyCustHost
    {
        /// <summary>
        /// Creates the instance of the CyErr from a CyCustErr instance
        /// </summary>
        /// <param name="err">The CyCustErr instance which must be converted to CyErr</param>
        /// <returns>The CyErr instance corresponding to CyCustErr instance</returns>
        public static CyErr CreateCyErr(CyCustErr err)
        {
            // A null argument throws NullReferenceException in either method.
            return CyErr.pvt_MakeErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
        }

        /// <summary>
        /// Creates the instance of the CyCustErr from a CyErr instance
        /// </summary>
        /// <param name="err">The CyErr instance which must be converted to CyCustErr</param>
        /// <returns>The CyCustErr instance corresponding to CyErr instance</returns>
        public static CyCustErr CreateCyCustErr(CyErr err)
        {
            return CyCustErr.CreateFromCyErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
        }
    }
}

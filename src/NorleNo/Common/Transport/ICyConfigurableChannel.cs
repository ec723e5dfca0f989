using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Parameters are addressed by protocol and setting names, and all values are passed as
    /// strings.
    /// </summary>
    public interface ICyConfigurableChannel
    {
        /// <summary>
        /// Set multiple parameters
        /// </summary>
        /// <param name="parameters">Dictionary of key protocol-setting, value+</param>
        /// <returns>CyErr success or error</returns>
        CyErr SetParameters(IDictionary<string, string> parameters);

        /// <summary>
        /// Set a specific parameter
        /// </summary>
        /// <param name="protocol">The protocol the setting lives in</param>
        /// <param name="setting">The setting to change</param>
        /// <param name="value">The new value of the setting</param>
        /// <returns>CyErr success or error</returns>
        CyErr SetParameter(string protocol, string setting, string value);
    }
}

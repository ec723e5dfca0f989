using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Tuner for one instance, returned by LaunchTuner; set communications before use.
    /// </summary>
    public interface ICyAutoGdeTuner : ICyAutoGdeTunerBase
    {
        /// <summary>
        /// Names of com ports available for use by the tuner.
        /// </summary>
        IEnumerable<String> PortNames { get; }

        /// <summary>
        /// See NorleNo.Data.Bindi.Symbol.TunerCommunicationModel for valid
        /// parameters names and values.
        /// </summary>
        CyAutoErr ConfigureCommunications(String portName, Dictionary<String, String> parameters);
    }
}

/*
 * Device facts a component can read: silicon revision, family, part number, JTAG ID and
 * architecture, per-family info queries, and feature, resource and fixed-function pin lookups.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Extensions.Gde
{
    public interface ICyDeviceQuery_v1
    {
        /// <summary>
        /// Each …Available flag goes with the property after it; read SiliconRevision,
        /// DeviceFamily, PartNumber or JTagID only once its flag is true.
        /// </summary>
        bool SiliconRevisionAvailable { get; }
        int SiliconRevision { get; }

        bool DeviceFamilyAvailable { get; }
        string DeviceFamily { get; }
        bool IsPrivoNo3 { get; }
        bool IsPrivoNo4 { get; }
        bool IsPrivoNo5 { get; }
        bool IsPrivoNo6 { get; }
        bool IsTSG4 { get; }

        bool PartNumberAvailable { get; }
        string PartNumber { get; }
        bool JTagIDAvailable { get; }
        uint JTagID { get; }
        /// <summary>
        /// Architecture and ArchFamilyMember have no Available flag.
        /// </summary>
        string Architecture { get; }
        string ArchFamilyMember { get; }
        ITelteTia3DeviceInfoQuery_v1 PrivoNo3DeviceInfoQueryV1 { get; }
        ITelteTia4DeviceInfoQuery_v1 PrivoNo4DeviceInfoQueryV1 { get; }
        ITelteTia5DeviceInfoQuery_v1 PrivoNo5DeviceInfoQueryV1 { get; }
        ITelteTia6DeviceInfoQuery_v1 PrivoNo6DeviceInfoQueryV1 { get; }

        /// <summary>
        /// Feature count and parameter lookups come in pairs, the Die form taking the same
        /// arguments.
        /// </summary>
        int GetFeatureVersion(string feature);
        int GetFeatureCount(string feature);
        int GetFeatureCountDie(string feature);
        int GetFeatureParameter(string feature, string parameter);
        int GetFeatureParameterDie(string feature, string parameter);
        int GetResourcePinCount(string resource, int blockIndex, string function);
        /// <summary>
        /// Each fixed-function connection of a port and pin is a name paired with its terminal
        /// type.
        /// </summary>
        IEnumerable<Tuple<string, CyCompDevTermType>> GetPinFixedFunctionConnections(int port, int pin);
    }
}

/*
 * Defines a component contract of four calls, each fed its own args interface. IsSupported sees a
 * device query; IsValid sees component names, versions and a fitter query; GetDRCs sees the device
 * query with instance, version, origin and property-bundle lookups; CustomizeAPIs sees those
 * lookups plus the fitter query and the current APIs. Versions are System.Version values.
 */
using System;
using System.Collections.Generic;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Gde
{
    public interface ICyDWComponentSupportedArgs_v1
    {
        ICyDeviceQuery_v1 DeviceQureyV1 { get; }
    }

    public interface ICyDWComponentValidArgs_v1
    {
        IDictionary<string, IList<string>> CompNames { get; }

        Version GetVersion(string compName);

        ICyAPIFitterQuery_v2 ApiFitterQueryV2 { get; }
    }

    /// <summary>
    /// The DRC and API args share five lookup members with the same signatures, so code written
    /// against one set of lookups fits both calls.
    /// </summary>
    public interface ICyDWComponentDRCArgs_v1
    {
        ICyDeviceQuery_v1 DeviceQueryV1 { get; }

        IList<string> GetInstNamesFor(string compNameBaseName);

        string GetCompNameWithVersion(string instName);

        Version GetVersion(string compName);

        string GetOrigin(string instName);

        IList<CyPropertyBundle> GetPropertyBundlesFor(string bundleID);
    }

    public interface ICyDWComponentAPIArgs_v1
    {
        ICyAPIFitterQuery_v2 ApiFitterQueryV2 { get; }
        ICyDeviceQuery_v1 DeviceQueryV1 { get; }

        IList<string> GetInstNamesFor(string compBaseName);

        string GetCompNameWithVersion(string instName);

        Version GetVersion(string compName);

        string GetOrigin(string instName);

        IList<CyPropertyBundle> GetPropertyBundlesFor(string bundleID);

        IEnumerable<CyAPICustomizer> Apis { get; }
    }

    public interface ICyDWComponent_v1
    {
        /// <summary>
        /// Support and validity come back as CyCustErr statuses, while DRCs and APIs come back as
        /// sequences.
        /// </summary>
        CyCustErr IsSupported(ICyDWComponentSupportedArgs_v1 args);

        CyCustErr IsValid(ICyDWComponentValidArgs_v1 args);

        IEnumerable<CyDRCInfo_v1> GetDRCs(ICyDWComponentDRCArgs_v1 args);

        IEnumerable<CyAPICustomizer> CustomizeAPIs(ICyDWComponentAPIArgs_v1 args);
    }
}

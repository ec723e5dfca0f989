/*
 * Passed to plugins through ICySCC_v1.InitPlugin, and lets them read and store string key-value
 * settings kept apart by each plugin's Guid.
 */
using System;
using System.Collections.Generic;

using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Scc
{
    public interface ICySCCMgr
    {
        IDictionary<string, string> GetSCCSettings(Guid sccPluginGuid);
        void SetSCCSettings(Guid sccPluginGuid, IDictionary<string,string> settings);
		
    } //ICySCCMgr
}

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
    public enum CyRfrMgrAction
    {
        AppRefresh,
        PathRefresh,
        LibRefresh,
        ComponentUpdated,
        SymbolUpdated,
        LibQueryUpdated,
        PTCRefresh,
        InstsRequireRefresh,
        SchemUpdated,
        DeviceChanged,
        PrjGlblSettingsUpdated,
        CyExplorerNodeStateChange,
        BtldrDataUpdated,
        ProjectBuildComplete,
        ToolChainContextUpdated,
        CompCatalgContextChanged,
    }

    /// <summary>
    /// Item that gets queued up with RfrMgr... specific - broken out cause use in client
    /// </summary>
    public interface ICyRfrTkt
    {
        CyRfrMgrAction RfrAction { get; }
        ICyProjectMarker Project { get; }
        String ComponentName { get; }
    }

    public interface ICyRfrReceivingClient
    {
        /// <summary>
        /// "Refresh the semantic knowledge of this project's instances"
        /// </summary>
        void ProcessTkt(List<ICyRfrTkt> rfrInfos);
    }
}

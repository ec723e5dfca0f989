/*
 * Declares the contracts for automatic device selection and DWR data fixups. A selector receives a
 * client through Start. It reads the candidate devices, grouped by container, and the project and
 * build settings from that client. It reports back through the client's per-device result and
 * completion callbacks.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public interface ICyAutoDevSelClient
    {
        Dictionary<ICyDcContainer, List<ICyDcDevice>> CandidateDevices { get; }
        string ProjectFileName { get; }
        CyStsMsgMgr MessageManager { get; }
        string CurrentBuildConfig { get; }
        void UpdateAutoDeviceSelectionResults(ICyDcDevice dev, CyAutoDevSelectorResult result);
        void FinishedAutoSelection();
    }

    public interface ICyAutoDevSelector
    {
        void Start(ICyAutoDevSelClient client);
        void Cancel();
        // event notification here
        event EventHandler AutoSelectStateStopped;
    }


    public interface ICyDWRDataFixup
    {
        void FixupAssociatedData(CyResourceType resourceType, CyResourceDWRKey key, CyDictionary<string, CyResourceEntry> data);
        /// <summary>
        /// This overload takes the associated data as one string rather than as a keyed dictionary
        /// of entries.
        /// </summary>
        void FixupAssociatedData(CyResourceType resourceType, CyResourceDWRKey key, string data);

        void RemoveAssociatedData(CyResourceType resourceType, CyResourceDWRKey key);

        int DataVersion { get; }
    }
}

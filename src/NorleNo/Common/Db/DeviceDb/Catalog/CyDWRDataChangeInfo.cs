/*
 * Bundles, read-only, what a listener needs about one changed resource: its type and key, the
 * entry tree keyed by name, a map from instance GUID to hierarchical name, and a callback to
 * invoke. All five values are set once in the constructor, and the object holds no other state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{

    public class CyDWRDataChangeInfo
    {
        public readonly CyResourceType ResourceType;
        public readonly CyResourceDWRKey ResourceKey;

        public readonly CyDictionary<string, CyResourceEntry> Data;
        public readonly Dictionary<string, string> InstGuidToHierName;

        public readonly MethodInvoker DataChangedCallback;

        public CyDWRDataChangeInfo(CyResourceType resourceType, CyResourceDWRKey resourceKey, 
                                    CyDictionary<string, CyResourceEntry> data, 
                                    Dictionary<string, string> instGuidToHierName,
                                    MethodInvoker dataChangedCallback)
        {
            ResourceType = resourceType;
            ResourceKey = resourceKey;
            Data = data;
            InstGuidToHierName = instGuidToHierName;
            DataChangedCallback = dataChangedCallback;
        }
    }
}

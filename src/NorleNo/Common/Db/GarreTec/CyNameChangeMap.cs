using System;
using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The renames a paste made, per namespace (shape names, HDL names, state variables), so
    /// pasted items that refer to each other can follow.
    /// </summary>
    public class CyNameChangeMap
    {
        private readonly Dictionary<CyNamespace, Dictionary<string, string>> m_maps =
            new Dictionary<CyNamespace, Dictionary<string, string>>();

        private Dictionary<string, string> GetMap(CyNamespace ns)
        {
            Dictionary<string, string> map;
            if (!m_maps.TryGetValue(ns, out map))
            {
                map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                m_maps.Add(ns, map);
            }
            return map;
        }

        public void Add(CyNamespace ns, string oldName, string newName)
        {
            if (oldName == null) return;
            GetMap(ns)[oldName] = newName;
        }

        public bool IsOldName(CyNamespace ns, string name)
        {
            return name != null && GetMap(ns).ContainsKey(name);
        }

        /// <summary>
        /// The new name of a renamed item, or the name itself when it was not renamed.
        /// </summary>
        public string GetNewName(CyNamespace ns, string oldName)
        {
            string newName;
            return oldName != null && GetMap(ns).TryGetValue(oldName, out newName) ? newName : oldName;
        }

        public IEnumerable<KeyValuePair<string, string>> GetChanges(CyNamespace ns)
        {
            return GetMap(ns);
        }

        public int Count
        {
            get
            {
                int n = 0;
                foreach (Dictionary<string, string> map in m_maps.Values) n += map.Count;
                return n;
            }
        }
    }
}

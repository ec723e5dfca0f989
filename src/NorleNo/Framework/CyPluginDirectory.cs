using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Class that contains and organizes loaded plugins
    /// </summary>
    public class CyPluginDirectory : ICyEnumerable<ICyPlugin>
    {
        private List<ICyPlugin> m_plugins;
        private CyDictionary<Type, ICyPlugin> m_pluginsByType;
        private CyDictionary<Guid, ICyPlugin> m_pluginsByGuid;

        /// <summary>
        /// Constructor
        /// </summary>
        public CyPluginDirectory()
        {
            m_plugins = new List<ICyPlugin>();
            m_pluginsByGuid = new CyDictionary<Guid, ICyPlugin>();
            m_pluginsByType = new CyDictionary<Type, ICyPlugin>();
        }

        /// <summary>
        /// Constructor that accepts a list of <see cref="ICyPlugin"/>
        /// </summary>
        /// <param name="plugins">The plugins to store, this duplicates the list</param>
        public CyPluginDirectory(ICollection<ICyPlugin> plugins)
        {
            // The list keeps every plugin given, duplicates included, but the lookups hold only
            // the first plugin for each type and GUID, so Count can exceed the number of plugins
            // found by lookup.
            m_plugins = new List<ICyPlugin>(plugins);
            m_pluginsByGuid = new CyDictionary<Guid, ICyPlugin>();
            m_pluginsByType = new CyDictionary<Type, ICyPlugin>();

            foreach (ICyPlugin plugin in plugins)
            {
                // A plugin is skipped if either its type or its GUID is already present, which
                // keeps the two maps the same size.
                if (m_pluginsByType.ContainsKey(plugin.GetType()) || m_pluginsByGuid.ContainsKey(plugin.PluginInfo.Guid))
                    continue;
                m_pluginsByType.Add(plugin.GetType(), plugin);
                m_pluginsByGuid.Add(plugin.PluginInfo.Guid, plugin);
            }
        }

        /// <summary>
        /// Quereys for an plugin by index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ICyPlugin this[int index]
        {
            get { return m_plugins[index]; }
        }

        /// <summary>
        /// Count of all plugins in the directory
        /// </summary>
        public int Count
        {
            get { return m_plugins.Count; }
        }

        /// <summary>
        /// Determines if a type has an entry in the directory.
        /// </summary>
        /// <param name="key">The type being searched for in the directory.</param>
        /// <returns>True if the type is in the directory, false otherwise.</returns>
        public bool ContainsKey(Type key)
        {
            if (m_pluginsByType == null)
                return false;
            return m_pluginsByType.ContainsKey(key);
        }

        /// <summary>
        /// Determines if a plugin's guid has an entry in the directory.
        /// </summary>
        /// <param name="key">Guid of a plugin being searched for in the directory.</param>
        /// <returns>True if a plugin with that guid exists in the directory.</returns>
        public bool ContainsKey(Guid key)
        {
            if (m_pluginsByGuid == null)
                return false;
            return m_pluginsByGuid.ContainsKey(key);
        }

        /// <summary>
        /// Gets a <see cref="ICyPlugin"/> based on its type
        /// </summary>
        /// <param name="key">The type of the plugin</param>
        /// <param name="plugin">The plugin, may be null if false is returned</param>
        /// <returns>True if the key exists in this directory</returns>
        public bool TryGetValue(Type key, out ICyPlugin plugin)
        {
            plugin = null;
            if (m_pluginsByType == null)
                return false;
            return m_pluginsByType.TryGetValue(key, out plugin);
        }

        /// <summary>
        /// Gets a <see cref="ICyPlugin"/> based on its guid
        /// </summary>
        /// <param name="key">The guid of the plugin</param>
        /// <param name="plugin">The plugin, may be null if false is returned</param>
        /// <returns>True if the key exists in this directory</returns>
        public bool TryGetValue(Guid key, out ICyPlugin plugin)
        {
            plugin = null;
            if (m_pluginsByGuid == null)
                return false;
            return m_pluginsByGuid.TryGetValue(key, out plugin);
        }

        /// <summary>
        /// Unlike the list constructor, a duplicate here is not added to the list either, so list
        /// and lookups stay in step.
        /// </summary>
        internal void pvt_Add(ICyPlugin plugin)
        {
            if (m_pluginsByType.ContainsKey(plugin.GetType()) || m_pluginsByGuid.ContainsKey(plugin.PluginInfo.Guid))
                return;
            m_plugins.Add(plugin);
            m_pluginsByGuid.Add(plugin.PluginInfo.Guid, plugin);
            m_pluginsByType.Add(plugin.GetType(), plugin);
        }

        #region ICyEnumerable<ICyPlugin> Members

        /// <summary>
        /// Enumerates in insertion order; changing the directory while enumerating throws.
        /// </summary>
        public IEnumerator<ICyPlugin> GetEnumerator()
        {
            return m_plugins.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_plugins.GetEnumerator();
        }

        #endregion
    }
}

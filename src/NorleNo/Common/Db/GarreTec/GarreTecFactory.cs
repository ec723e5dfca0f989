/*
 * Design database plugin holding three file caches (schematics, symbols, schematic macros) and a
 * registry that maps file names, compared without case, to models open in editors. A single trial
 * slot holds a model still being finished after loading. GetAppPlugin finds or creates the
 * instance kept in the current application's data repository under the plugin GUID.
 * LookupTranslatorRegistry checks the trial slot before the registry. Closed flushes the three
 * caches, Init and PostPluginsLoadedInit do nothing, and Closing always allows.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The design database plugin: the caches of schematics, symbols and macros read from
    /// files, and the registry of documents open in editors (so readers see their unsaved
    /// state instead of the file).
    /// </summary>
    public class GarreTecFactory : ICyPlugin
    {
        /// <summary>
        /// This GUID is both the plugin identity and, as a string, the repository key that
        /// GetAppPlugin uses.
        /// </summary>
        private static readonly Guid m_guid = new Guid("4D7E1A92-3B6C-4F58-8E20-9A1C5D7B3F64");

        private readonly CyPluginInfo m_info;
        private readonly CySchematicCache m_schematicCache = new CySchematicCache();
        private readonly CySymbolCache m_symbolCache = new CySymbolCache();
        private readonly CySchematicMacroCache m_schMacroCache = new CySchematicMacroCache();
        /// <summary>
        /// Keys ignore case, so names differing only in case share one entry. Every access is done
        /// under a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<string, CySsModel> m_translatorRegistry =
            new Dictionary<string, CySsModel>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The trial slot holds one file at a time. A new UpdateTranslatorTrial call replaces the
        /// previous pair.
        /// </summary>
        private string m_trialPath;
        private CySsModel m_trialModel;

        public GarreTecFactory()
        {
            m_info = new CyPluginInfo(GetType(), m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                "Design Database", "Galdenia Semiconductor",
                "Schematics, symbols and the other design documents.");
        }

        /// <summary>
        /// The instance of the running application (made on first use when no plugin list
        /// made it).
        /// </summary>
        public static GarreTecFactory GetAppPlugin()
        {
            object retVal;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out retVal))
            {
                // If the stored entry is not a GarreTecFactory, this returns null rather than
                // making a new instance.
                return retVal as GarreTecFactory;
            }
            GarreTecFactory factory = new GarreTecFactory();
            // Without a current app nothing is stored, so each such call returns a fresh factory
            // with empty caches.
            if (app != null) app.DataRepository[m_guid.ToString()] = factory;
            return factory;
        }

        public CySchematicCache SchematicFactory { get { return m_schematicCache; } }
        public CySymbolCache SymbolFactory { get { return m_symbolCache; } }
        public CySchematicMacroCache SchMacroFactory { get { return m_schMacroCache; } }

        #region Documents open in editors
        public void UpdateTranslatorCache(string canonicalFileName, CySsModel model)
        {
            if (string.IsNullOrEmpty(canonicalFileName)) return;
            // Assigning through the indexer adds or replaces the entry. A null model can be
            // stored, and lookups for that name then return false.
            lock (m_translatorRegistry) m_translatorRegistry[canonicalFileName] = model;
        }

        public void RemoveTranslatorCache(string canonicalFileName)
        {
            if (string.IsNullOrEmpty(canonicalFileName)) return;
            lock (m_translatorRegistry) m_translatorRegistry.Remove(canonicalFileName);
        }

        /// <summary>
        /// The open (or being loaded) document of the file, if any.
        /// </summary>
        public bool LookupTranslatorRegistry<T>(string canonicalFileName, out T model) where T : CySsModel
        {
            model = null;
            if (string.IsNullOrEmpty(canonicalFileName)) return false;
            // A trial match ends the lookup even when the type test fails, so the registry is not
            // consulted for that name.
            if (m_trialModel != null && string.Equals(m_trialPath, canonicalFileName, StringComparison.OrdinalIgnoreCase))
            {
                model = m_trialModel as T;
                return model != null;
            }
            CySsModel found;
            lock (m_translatorRegistry)
            {
                // Only the dictionary read happens under the lock. The type test runs after the
                // lock is released.
                if (!m_translatorRegistry.TryGetValue(canonicalFileName, out found)) return false;
            }
            // An entry of another model type gives false with model set to null.
            model = found as T;
            return model != null;
        }

        /// <summary>
        /// Registers a document while it is being finished after loading, so lookups during the
        /// fixup find it.
        /// </summary>
        public void UpdateTranslatorTrial(string canonicalFileName, CySsModel model)
        {
            // The pair stays in effect until RemoveTranslatorTrial or the next call here.
            m_trialPath = canonicalFileName;
            m_trialModel = model;
        }

        public void RemoveTranslatorTrial()
        {
            m_trialPath = null;
            m_trialModel = null;
        }
        #endregion

        #region ICyPlugin
        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        public void Init(WellaTo framework)
        {
        }

        public void PostPluginsLoadedInit()
        {
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Allow;
        }

        public void Closed()
        {
            // Empties all three caches once the application has closed.
            m_schematicCache.FlushEntries();
            m_symbolCache.FlushEntries();
            m_schMacroCache.FlushEntries();
        }
        #endregion
    }
}

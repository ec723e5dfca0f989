/*
 * Routes source-control operations on items to whichever loaded plugin claims each item, and falls
 * back to an anonymous plugin when none does. Init scans the install's plugins/scc folder for
 * DLLs, creates every concrete ICySCC_v1 type, calls InitPlugin on each, and registers the ones
 * that succeed, then registers the anonymous plugin last. Registering pairs each plugin with the
 * shared standard GUI and indexes it by its properties GUID. Each operation resolves a plugin
 * through the cached FindSCCPlugin, checks that plugin's capability flag, and hands the items and
 * the plugin's delegate to the GUI. It then converts the CyCustErr results into CyErr values keyed
 * by item name. The static CheckoutIfNeeded helper finds the manager stored in the current app's
 * data repository so it can check out read-only files before they are written.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Extensions.Scc;
using NorleNo.Extensions.Gde;
using NorleNo.Extensions.Common;

namespace NorleNo.Framework.SCCMgr
{
    public class CySCCMgr : ICyPlugin, ICySCCMgr
    {
        /// <summary>
        /// Plugins in registration order. FindSCCPlugin asks them in this order, so the first one
        /// whose OwnItem returns true wins; Init appends the anonymous plugin last.
        /// </summary>
        private readonly List<ICySCC_v1> m_sccPlugins;
        /// <summary>
        /// Maps a context path to the plugin chosen for it, including the anonymous fallback.
        /// Nothing here removes entries, so a path keeps its first answer for the life of the
        /// manager.
        /// </summary>
        private readonly CyDictionary<string, ICySCC_v1> m_itemCache;
        /// <summary>
        /// Every operation looks up the GUI for the resolved plugin here; RegisterSCCPlugin maps
        /// each plugin to the single m_stdGui.
        /// </summary>
        private readonly CyDictionary<ICySCC_v1, ICySCCGUI_v1> m_sccGuiMap;
        /// <summary>
        /// Lets GetSCCSettings and SetSCCSettings reach a plugin by its PropertiesGuid.
        /// </summary>
        private readonly CyDictionary<Guid, ICySCC_v1> m_guidPropMap;
        private readonly CySCCStdGUI m_stdGui;
        /// <summary>
        /// Returned by FindSCCPlugin when no registered plugin owns a path, so callers always get a
        /// plugin to ask.
        /// </summary>
        private readonly CySCCAnon m_anonymousSCC;
        private readonly CyPluginInfo m_info;
        private string m_pluginDirPath;
        private CySCCSettings m_settings;
        /// <summary>
        /// Replaced with a fresh tree on each CreateOptionsNode call.
        /// </summary>
        private CyOptionsTreeNode m_settingsPages;
        private CyStsMsgMgr m_msgMgr;
        private WellaTo m_framework;

        /// <summary>
        /// Fetched from CyApp on first use and kept, so every LogSCCActions check after that reads
        /// the same settings object.
        /// </summary>
        protected CySCCSettings Settings
        {
            get
            {
                if (m_settings == null) m_settings = CyApp.AquireSettings<CySCCSettings>();
                return m_settings;
            }
        }
        /// <summary>
        /// Only creates empty lookups and the fixed plugin info; no plugin is registered until Init
        /// runs.
        /// </summary>
        public CySCCMgr()
        {
            m_sccPlugins = new List<ICySCC_v1>();
            m_itemCache = new CyDictionary<string, ICySCC_v1>();
            m_sccGuiMap = new CyDictionary<ICySCC_v1, ICySCCGUI_v1>();
            m_stdGui = new CySCCStdGUI();
            m_anonymousSCC = new CySCCAnon();
            m_guidPropMap = new CyDictionary<Guid, ICySCC_v1>();


            // The description is formatted with the running application's product name, and the
            // version comes from this class's assembly.
            m_info = new CyPluginInfo(typeof(CySCCMgr), m_guid,
                CyPluginInfo.GetAssemblyVersion((Assembly.GetAssembly(GetType()))),
                Resource1.SCCManagerName, Resource1.Galdenia,
                string.Format(Resource1.SCCManagerDescStringFormat, Application.ProductName));
            // Captured once at construction; the logging calls use this manager, while the load
            // and init failure reports in Init read CyApp.CurrentMsgMgr at that moment.
            m_msgMgr = CyApp.CurrentMsgMgr;
        }

        /// <summary>
        /// Converts each plugin result through CyCustHost.CreateCyErr and keeps the item name as
        /// the key. A name that appears twice makes Dictionary.Add throw ArgumentException.
        /// </summary>
        Dictionary<string, CyErr> CreateCyErrDict(IEnumerable<KeyValuePair<string, CyCustErr>> custErrs)
        {
            var errDict = new Dictionary<string, CyErr>();
            CyErr err;
            foreach (var custErr in custErrs)
            {
                err = CyCustHost.CreateCyErr(custErr.Value);
                errDict.Add(custErr.Key, err);
            }
            return errDict;
        }
        /// <summary>
        /// Adds the plugin to all three lookups, so it becomes visible to FindSCCPlugin, to the GUI
        /// lookup used by every operation, and to the settings accessors together.
        /// </summary>
        void RegisterSCCPlugin(ICySCC_v1 plugin)
        {
            m_sccPlugins.Add(plugin);
            m_sccGuiMap.Add(plugin, m_stdGui);
            m_guidPropMap.Add(plugin.PropertiesGuid, plugin);
        }

        #region ICySCCMgr Members

        /// <summary>
        /// Resolving the plugin here primes m_itemCache for the workspace project path, so later
        /// calls with that path skip the OwnItem search; the event is logged only when logging is
        /// on.
        /// </summary>
        public void WorkspaceProjectOpened(string wrkspcPrjPath)
        {
            ICySCC_v1 dummy = FindSCCPlugin(wrkspcPrjPath);
            if(Settings.LogSCCActions)
            {
                scc.WorkspaceProjectOpened(m_msgMgr, wrkspcPrjPath);

            }

        }
        /// <summary>
        /// On a cache miss it asks each plugin in order whether it owns the path and caches the
        /// answer, including the anonymous fallback. Example: if the second of two plugins claims
        /// "x", the first call checks both and caches the second, and a later call for "x" returns
        /// it from the cache without calling OwnItem.
        /// </summary>
        private ICySCC_v1 FindSCCPlugin(string path)
        {
            if (Settings.LogSCCActions)
                scc.FindAssociatedPlugin(m_msgMgr, path);
            ICySCC_v1 plugin;
            if (!m_itemCache.TryGetValue(path, out plugin))
            {
                plugin = null;
                foreach (ICySCC_v1 plug in m_sccPlugins)
                {
                    if (plug.OwnItem(path))
                    {
                        plugin = plug;
                        // Both branches leave the loop at the first owner; the logging branch only
                        // writes one message before its break.
                        if (!Settings.LogSCCActions) break;
                        scc.PluginFoundForItem(m_msgMgr, plugin.Name, path);
                        break;
                    }
                }
                // No plugin claimed the path, so the anonymous plugin stands in and is cached like
                // any other answer.
                if (plugin == null)
                {
                    plugin = m_anonymousSCC;
                    if (Settings.LogSCCActions) scc.NoPluginFoundForItem(m_msgMgr, path);
                }
                m_itemCache.Add(path, plugin);
            }
            else if (Settings.LogSCCActions) scc.UsingCachedPluginForItem(m_msgMgr, plugin.Name, path);
            return plugin;
        }
        /// <summary>
        /// Goes through the same cached lookup, so asking for the name also fixes which plugin
        /// later operations on this path use.
        /// </summary>
        public string GetSCCPluginName(string path)
        {
            ICySCC_v1 plugin = FindSCCPlugin(path);
            return plugin.Name;
        }
        #region checkout

        /// <summary>
        /// Treats each item as its own context, so items may go to different plugins, with one GUI
        /// call per item. Example: ["a","b"] becomes Checkout("a",["a"]) and Checkout("b",["b"]),
        /// and the two single-entry results are merged. The cancel flag from the inner overload is
        /// not passed out.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> Checkout(IEnumerable<string> canItemNames, bool userInitiated )
        {
            IEnumerable<KeyValuePair<string, CyErr>> itemResults;
            Dictionary<string, CyErr> results = new Dictionary<string, CyErr>();
            foreach (string val in canItemNames)
            {
                itemResults = Checkout(val, new string[] { val }, userInitiated);
                foreach (KeyValuePair<string, CyErr> keyVal in itemResults)
                {
                    results.Add(keyVal.Key, keyVal.Value);
                }
            }
            return results;
        }

        /// <summary>
        /// Same as the full overload for callers that do not need to know whether the user
        /// declined.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> Checkout(string sccCntxt, IEnumerable<string> canItemNames, bool userInitiated)
        {
            bool dummy;
            return Checkout(sccCntxt, canItemNames, userInitiated, out dummy);
        }

        /// <summary>
        /// Resolves the plugin for the context, rejects the whole list if the plugin cannot check
        /// out, and otherwise lets the GUI drive plugin.Checkout. It then reports failures and maps
        /// the results, or marks every item declined when a prompt was refused.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> Checkout(string sccCntxt, IEnumerable<string> canItemNames, bool userInitiated, out bool userCanceled)
        {
            userCanceled = false;
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);
            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            // Unsupported checkout yields one SCCActionUnsupported error per requested item, and
            // neither the GUI nor the plugin is called.
            if (!plugin.CanCheckout)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, plugin.CheckoutActionName, plugin.Name);

                Dictionary<string, CyErr> errDict = new Dictionary<string, CyErr>();
                foreach (string canonName in canItemNames)
                {
                    errDict.Add(canonName, new CyErr(string.Format(Resource1.SCCActionUnsupported, plugin.CheckoutActionName, plugin.Name)));
                }
                return errDict;
            }
            if ( Settings.LogSCCActions) foreach (string name in canItemNames) scc.PerformingAction(m_msgMgr, "Checkout", sccCntxt, plugin.Name, name);

            bool userApproval;
            // The GUI receives plugin.Checkout as a delegate along with the action name, and it
            // reports through userApproval whether the user agreed when it asked.
            IEnumerable<KeyValuePair<string, CyCustErr>> results = sccGui.Checkout(canItemNames,
                plugin.Checkout, plugin.CheckoutActionName, userInitiated , out userApproval );
            
            // Failure messages go out here only when the GUI does not report errors itself, and
            // they do not depend on the LogSCCActions setting.
            if(!sccGui.GUIHandlesErrors) foreach(KeyValuePair<string, CyCustErr> result in results)
            {
                if (result.Value.IsNotOk) scc.SCCActionFailed(m_msgMgr, plugin.CheckoutActionName, result.Value.Message);
            }

            Dictionary<string, CyErr> cyErrResults = new Dictionary<string, CyErr>();
            // Only for calls the user did not start: a refused prompt turns every requested item
            // into a UserDeclinedPermission error, whatever the plugin returned, and sets
            // userCanceled for CheckoutIfNeeded. When userInitiated is true the approval flag is
            // not consulted.
            if (!userInitiated && !userApproval)
            {
                userCanceled = true;
                //create the cy err but dont display it. Reason its not a displayable error is because
                // the gui was hidden and we had already presented a dialog to the user
                foreach (string canonName in canItemNames)
                {
                    cyErrResults.Add(canonName, new CyErr(Resource1.UserDeclinedPermission));
                }
            }
            else
            {
                // Keys come from the GUI's results, so an item the GUI left out has no entry in
                // the returned dictionary.
                foreach (KeyValuePair<string, CyCustErr> result in results)
                {
                    cyErrResults.Add(result.Key, CyCustHost.CreateCyErr(result.Value));
                }
            }            
            return cyErrResults;
        }
        #endregion
        #region Undo Checkout
        /// <summary>
        /// Same per-item split as multi-item Checkout: each name is its own context, and a repeated
        /// name throws when the results are merged.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> UndoCheckout(IEnumerable<string> canItemNames, bool userInitiated)
        {
            IEnumerable<KeyValuePair<string, CyErr>> itemResults;
            Dictionary<string, CyErr> results = new Dictionary<string, CyErr>();
            foreach (string val in canItemNames)
            {
                itemResults = UndoCheckout( val , new string[] { val } , userInitiated);
                foreach (KeyValuePair<string, CyErr> keyVal in itemResults)
                {
                    results.Add(keyVal.Key, keyVal.Value);
                }
            }
            return results;
        }

        /// <summary>
        /// Same path as Checkout: resolve the plugin, reject every item when undo checkout is
        /// unsupported, run plugin.UndoCheckout through the GUI, report failures unless the GUI
        /// handles them, and convert the results per item.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> UndoCheckout(string sccCntxt, IEnumerable<string> canItemNames, bool userInitiated)
        {
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);

            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            if (!plugin.CanUndoCheckout)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, plugin.UndoCheckoutActionName, plugin.Name);
                Dictionary<string, CyErr> errDict = new Dictionary<string, CyErr>();
                foreach (string canonName in canItemNames)
                {
                    errDict.Add(canonName, new CyErr(string.Format(Resource1.SCCActionUnsupported ,plugin.UndoCheckoutActionName , plugin.Name))) ;
                }
                return errDict;
            }
            if (Settings.LogSCCActions) foreach (string name in canItemNames) scc.PerformingAction(m_msgMgr, "Undo Checkout", sccCntxt, plugin.Name, name);

            bool userApproval;
            IEnumerable<KeyValuePair<string, CyCustErr>> results = sccGui.UndoCheckout(canItemNames,
                plugin.UndoCheckout, plugin.UndoCheckoutActionName, userInitiated, out userApproval );

            if (!sccGui.GUIHandlesErrors) foreach (KeyValuePair<string, CyCustErr> result in results)
            {
                if (result.Value.IsNotOk) scc.SCCActionFailed(m_msgMgr, plugin.UndoCheckoutActionName, result.Value.Message);
            }            

            return CreateCyErrDict(results);
        }
        #endregion
        /// <summary>
        /// The item name is also used as the context that selects the plugin.
        /// </summary>
        public CySCCItemStatus GetItemStatus(string canItemName , out CyErr err)
        {
            return GetItemStatus(canItemName, canItemName, out err);
        }

        /// <summary>
        /// Asks the plugin directly rather than going through the GUI, which is consulted only for
        /// GUIHandlesErrors. When unsupported it returns NA with an error naming the action and
        /// plugin.
        /// </summary>
        public CySCCItemStatus GetItemStatus(string sccCntxt, string canItemName, out CyErr err)
        {
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);
            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            if (!plugin.CanGetItemStatus)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, plugin.GetItemStatusActionName, plugin.Name);
                err = new CyErr(string.Format(Resource1.SCCActionUnsupported, plugin.GetItemStatusActionName, plugin.Name));

                return CySCCItemStatus.NA;
            }
            if (Settings.LogSCCActions) scc.PerformingAction(m_msgMgr, "Get Item Status", sccCntxt, plugin.Name, canItemName);

            CyCustErr custErr;
            CySCCItemStatus status = plugin.GetItemStatus(canItemName, out custErr);

            if (!sccGui.GUIHandlesErrors && custErr.IsNotOk) scc.SCCActionFailed(m_msgMgr, plugin.GetItemStatusActionName, custErr.Message);
            
            // err is always set from the plugin's CyCustErr, including when the status call
            // succeeded.
            err = CyCustHost.CreateCyErr(custErr);
            return status;
        }


        #region add
        /// <summary>
        /// Splits the list so each item is added under its own context, then merges the per-item
        /// results.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> AddItems(IEnumerable<string> canItemNames, bool userInitiated)
        {
            IEnumerable<KeyValuePair<string, CyErr>> itemResults;
            Dictionary<string, CyErr> results = new Dictionary<string, CyErr>();
            foreach (string val in canItemNames)
            {
                itemResults = AddItems(val, new string[] { val }, userInitiated);
                foreach (KeyValuePair<string, CyErr> keyVal in itemResults)
                {
                    results.Add(keyVal.Key, keyVal.Value);
                }
            }
            return results;
        }
        /// <summary>
        /// Resolves the plugin, rejects every item when adding is unsupported, runs plugin.AddItems
        /// through the GUI, and converts each result to a CyErr keyed by item.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> AddItems(string sccCntxt, IEnumerable<string> canItemNames, bool userInitiated)
        {
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);
            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            if (!plugin.CanAddItems)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, plugin.AddActionName, plugin.Name);

                Dictionary<string, CyErr> errDict = new Dictionary<string, CyErr>();
                foreach (string canonName in canItemNames)
                {
                    errDict.Add(canonName, new CyErr(string.Format(Resource1.SCCActionUnsupported, plugin.AddActionName, plugin.Name)));
                }
                return errDict;
            }
            if (Settings.LogSCCActions) foreach (string name in canItemNames) scc.PerformingAction(m_msgMgr , "Add", sccCntxt, plugin.Name, name);

            bool userApproval;
            IEnumerable<KeyValuePair<string, CyCustErr>> results = sccGui.AddItems(canItemNames,
                plugin.AddItems , plugin.AddActionName, userInitiated , out userApproval);

            if (!sccGui.GUIHandlesErrors) foreach (KeyValuePair<string, CyCustErr> result in results)
            {
                if (result.Value.IsNotOk) scc.SCCActionFailed(m_msgMgr, plugin.AddActionName, result.Value.Message);
            }            

            return CreateCyErrDict(results);
        }
        #endregion
        #region delete
        /// <summary>
        /// Splits the list so each item is deleted under its own context; a duplicate name throws
        /// during the merge.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> DeleteItems(IEnumerable<string> canItemNames, bool userInitiated)
        {
            IEnumerable<KeyValuePair<string, CyErr>> itemResults;
            Dictionary<string, CyErr> results = new Dictionary<string, CyErr>();
            foreach (string val in canItemNames)
            {
                itemResults = DeleteItems( val , new string[] { val } , userInitiated);
                foreach (KeyValuePair<string, CyErr> keyVal in itemResults)
                {
                    results.Add(keyVal.Key, keyVal.Value);
                }
            }
            return results;
        }
        /// <summary>
        /// Same flow as AddItems, using the plugin's delete capability, delegate and action name.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> DeleteItems(string sccCntxt, IEnumerable<string> canItemNames, bool userInitiated)
        {
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);
            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            if (!plugin.CanDeleteItems)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, plugin.DeleteActionName, plugin.Name);
                Dictionary<string, CyErr> errDict = new Dictionary<string, CyErr>();
                foreach (string canonName in canItemNames)
                {
                    errDict.Add(canonName, new CyErr(string.Format(Resource1.SCCActionUnsupported ,plugin.DeleteActionName , plugin.Name)));
                }
                return errDict;
            }
            if (Settings.LogSCCActions) foreach (string name in canItemNames) scc.PerformingAction(m_msgMgr, "Delete", sccCntxt, plugin.Name, name);

            bool userApproval;
            IEnumerable<KeyValuePair<string, CyCustErr>> results = sccGui.DeleteItems(canItemNames,
                plugin.DeleteItems , plugin.DeleteActionName, userInitiated , out userApproval);

            if (!sccGui.GUIHandlesErrors) foreach (KeyValuePair<string, CyCustErr> result in results)
            {
                if (result.Value.IsNotOk) scc.SCCActionFailed(m_msgMgr, plugin.DeleteActionName, result.Value.Message);
            }            

            return CreateCyErrDict(results);
        }

        #endregion
        /// <summary>
        /// The item also serves as its own context.
        /// </summary>
        public void DisplayItemsProperties(string canItemName)
        {
            DisplayItemsProperties(canItemName, canItemName);
        }

        /// <summary>
        /// Returns quietly when the plugin cannot show properties, so the caller gets no error;
        /// otherwise the GUI runs plugin.GetProperties.
        /// </summary>
        public void DisplayItemsProperties(string sccCntxt, string canItemName)
        {
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);
            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            if (!plugin.CanGetProperties)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, plugin.GetPropertiesActionName, plugin.Name);
                return;
            }
            if (Settings.LogSCCActions) scc.PerformingAction(m_msgMgr, "Display Properties", sccCntxt, plugin.Name, canItemName);

            sccGui.GetProperties(canItemName, plugin.GetProperties, plugin.GetPropertiesActionName);
        }
        #region rename
        /// <summary>
        /// The current name doubles as the context that picks the plugin.
        /// </summary>
        public CyErr RenameFile(string currentCanName, string newName)
        {
            return RenameFile(currentCanName, currentCanName, newName);
        }
        /// <summary>
        /// Returns CyErr.Ok when the plugin cannot rename files, so callers treat an unsupported
        /// rename like a successful one; CanRenameFile lets them ask in advance. The action name
        /// comes from resources rather than from the plugin.
        /// </summary>
        public CyErr RenameFile(string sccCntxt, string currentCanName, string newName)
        {
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);
            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            if (!plugin.CanRenameFile)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, Resource1.RenameFile, plugin.Name);
                return CyErr.Ok;
            }
            if (Settings.LogSCCActions) scc.PerformingAction(m_msgMgr, "Rename File", sccCntxt, plugin.Name, currentCanName);

            CyCustErr result = sccGui.RenameFile(currentCanName, newName,
                plugin.RenameFile, Resource1.RenameFile);

            if(!sccGui.GUIHandlesErrors && result.IsNotOk) scc.SCCActionFailed(m_msgMgr, Resource1.RenameFile, result.Message);
           
            // Success maps to the shared CyErr.Ok instead of being converted.
            if (result.IsOk) return CyErr.Ok;
            return CyCustHost.CreateCyErr(result);
        }
        /// <summary>
        /// The current name doubles as the context that picks the plugin.
        /// </summary>
        public CyErr RenameDir(string currentCanName, string newName)
        {
            return RenameDir(currentCanName, currentCanName, newName);
        }
        /// <summary>
        /// Works like RenameFile: unsupported returns CyErr.Ok, and a plugin result is converted
        /// only when it is not Ok.
        /// </summary>
        public CyErr RenameDir(string sccCntxt, string currentCanName, string newName)
        {
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);
            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            if (!plugin.CanRenameDir)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, Resource1.RenameDir, plugin.Name);
                return CyErr.Ok;
            }
            if (Settings.LogSCCActions) scc.PerformingAction(m_msgMgr, "Rename Directory", sccCntxt, plugin.Name, currentCanName);
            CyCustErr result = sccGui.RenameDir(currentCanName, newName,
                plugin.RenameDir, Resource1.RenameDir);
            if (result.IsOk) return CyErr.Ok;
            return CyCustHost.CreateCyErr(result);
        }
        #endregion
        #region hijack
        /// <summary>
        /// Splits the list so each item is hijacked under its own context, then merges the per-item
        /// results.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> HijackItems(IEnumerable<string> canItemNames, bool userInitiated)
        {
            IEnumerable<KeyValuePair<string, CyErr>> itemResults;
            Dictionary<string, CyErr> results = new Dictionary<string, CyErr>();
            foreach (string val in canItemNames)
            {
                itemResults = HijackItems( val , new string[] { val } , userInitiated) ;
                foreach (KeyValuePair<string, CyErr> keyVal in itemResults)
                {
                    results.Add(keyVal.Key, keyVal.Value);
                }
            }
            return results;
            }

        /// <summary>
        /// Resolves the plugin, rejects every item when hijack is unsupported, runs
        /// plugin.HijackItems through the GUI, and converts the results.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyErr>> HijackItems(string sccCntxt, IEnumerable<string> canItemNames, bool userInitiated)
        {
            ICySCC_v1 plugin = FindSCCPlugin(sccCntxt);
            ICySCCGUI_v1 sccGui = m_sccGuiMap[plugin];
            if (!plugin.CanHijack)
            {
                if (Settings.LogSCCActions) scc.SCCActionUnsupported(m_msgMgr, plugin.HijackActionName, plugin.Name);
                Dictionary<string, CyErr> errDict = new Dictionary<string, CyErr>();
                foreach (string canonName in canItemNames)
                {
                    errDict.Add(canonName, new CyErr(string.Format(Resource1.SCCActionUnsupported ,plugin.HijackActionName , plugin.Name)));
                }
                return errDict;
            }
            if (Settings.LogSCCActions) foreach (string name in canItemNames) scc.PerformingAction(m_msgMgr, "Hijack", sccCntxt, plugin.Name, name);

            bool userApproval;
            IEnumerable<KeyValuePair<string, CyCustErr>> results = sccGui.HijackItems(canItemNames,
                plugin.HijackItems , plugin.HijackActionName, userInitiated , out userApproval);

            if (!sccGui.GUIHandlesErrors) foreach (KeyValuePair<string, CyCustErr> result in results)
            {
                if (result.Value.IsNotOk) scc.SCCActionFailed(m_msgMgr, plugin.HijackActionName, result.Value.Message);
            }            

            return CreateCyErrDict(results);
        }
        #endregion
        #endregion
        #region AppPlugins
        /// <summary>
        /// Returns null when there is no current app, when the repository has no entry under this
        /// class's GUID string, or when that entry is not a CySCCMgr.
        /// </summary>
        public static CySCCMgr GetAppPlugin()
        {
            object obj;
            CyApp curApp = CyApp.GetCurrentApp();
            if (curApp != null && curApp.DataRepository.TryGetValue(m_guid.ToString(),out obj))
                return obj as CySCCMgr;
            return null;
        }

        /// <summary>
        /// False when the owning plugin reports NA status for the file; otherwise the plugin's
        /// CanRenameFile flag decides. The status error is not returned to the caller.
        /// </summary>
        public bool CanRenameFile(string sccCntxt, string file)
        {
            ICySCC_v1 scc = FindSCCPlugin(sccCntxt);
            CyCustErr err;
            CySCCItemStatus status = scc.GetItemStatus(file, out err);
            if (status == CySCCItemStatus.NA) return false;

            return scc.CanRenameFile;
        }

        /// <summary>
        /// Same check as CanRenameFile, using the plugin's CanRenameDir flag.
        /// </summary>
        public bool CanRenameDir(string sccContext, string directory)
        {
            ICySCC_v1 scc = FindSCCPlugin(sccContext);
            CyCustErr err;
            CySCCItemStatus status = scc.GetItemStatus(directory, out err);
            if (status == CySCCItemStatus.NA) return false;
            return scc.CanRenameDir;
        }
       
        #endregion

        #region ICyPlugin Members

        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        /// <summary>
        /// Must run before any operation, because only Init registers plugins and fills
        /// m_sccGuiMap. It loads plugins in file-listing order and then type order, and that order
        /// sets their priority in FindSCCPlugin.
        /// </summary>
        public void Init(WellaTo framework)
        {
            m_framework = framework;
			CyApp app = CyApp.GetCurrentApp();
            CyBasicPath.Combine(app.InstallLocation, "plugins/scc", out m_pluginDirPath);
            string[] pluginPaths;
            CyDirectory.GetFiles(m_pluginDirPath, out pluginPaths );
            List<ICySCC_v1> plugins = new List<ICySCC_v1>();
            foreach (string path in pluginPaths)
            {
                // The comparison is ordinal, so only files whose extension is exactly ".dll" in
                // lowercase are loaded.
                if (Path.GetExtension(path) != ".dll") continue;
                if (Settings.LogSCCActions) scc.LoadingPluginFromFile(m_msgMgr, path);
                Assembly asm;
                Type[] types;
                // A file that fails to load, or whose types cannot be listed, is reported with the
                // inner exception's message when there is one and then skipped.
                try
                {
                    asm = Assembly.LoadFile(path);
                    types = asm.GetTypes();
                }
                catch(Exception e)
                {
                    string msg = e.InnerException != null ? e.InnerException.Message : e.Message;
                    fmk.AssemblyLoadFailed(CyApp.CurrentMsgMgr, path, msg);
                    continue;
                }
                foreach (Type type in types)
                {
                    // Only concrete classes that implement ICySCC_v1 are created. CreateInstance
                    // needs a public parameterless constructor, and a type that fails is reported
                    // and skipped while other types in the same assembly are still tried.
                    if (typeof(ICySCC_v1).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
                    {
                        ICySCC_v1 plg;
                        try
                        {
                            plg = (ICySCC_v1)Activator.CreateInstance(type);
                        }
                        catch (Exception e)
                        {
                            string msg = e.InnerException != null ? e.InnerException.Message : e.Message;
                            fmk.AssemblyLoadFailed(CyApp.CurrentMsgMgr, path, msg);
                            continue;
                        }
                        plugins.Add(plg);
                        if (Settings.LogSCCActions) scc.LoadingPlugin(m_msgMgr, plg.Name);
                    
                    }
                }
            }        

            // Each plugin gets this manager in InitPlugin; one that returns an error is reported
            // and left unregistered, so it is never chosen for a path.
            CyCustErr initErr;
            foreach (ICySCC_v1 plugin in plugins)
            {
                initErr = plugin.InitPlugin(this);
                if (initErr.IsNotOk)
                {
                    fmk.PluginInitException(CyApp.CurrentMsgMgr, plugin.ToString(), plugin.PropertiesGuid.ToString(), initErr.Message);
                }
                else RegisterSCCPlugin(plugin);
            }
            // Registered after all loaded plugins so every real plugin is asked first, and so the
            // fallback also has a GUI mapping and a settings entry.
            RegisterSCCPlugin(m_anonymousSCC);
        }

        /// <summary>
        /// Tools > Options asks for the source control pages each time it opens (it disposes the
        /// pages it showed).
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            m_framework.RegisterOptionsPage(CreateOptionsNode);
        }

        /// <summary>
        /// Builds a new tree on each call: the root, then a General page that edits Settings, then
        /// one page for each registered plugin that supplies a PropertyPage, titled by the page
        /// control's Name. The anonymous plugin is included and gets a page only if it supplies
        /// one.
        /// </summary>
        private CyOptionsTreeNode CreateOptionsNode(WellaTo fwk)
        {
            m_settingsPages = new CyOptionsTreeNode(Resource1.SCCSettings, "understanding_norleno/framework/source_control_options.htm");
            m_settingsPages.Nodes.Add(new CyOptionsTreeNode(Resource1.General, new CySCCPropertyEditor(Settings),
                "understanding_norleno/framework/source_control_options.htm"));
            foreach (ICySCC_v1 plugin in m_sccPlugins)
            {
                ICyExtOptionControl_v1 page = plugin.PropertyPage;
                if(page != null) m_settingsPages.Nodes.Add(new CyOptionsTreeNode(page.Control.Name,
                    new CySCCPluginOptionsControl(page), plugin.HelpTopic));
            }
            return m_settingsPages;
        }

        /// <summary>
        /// Nothing is held that would block closing, so it always answers Ok.
        /// </summary>
        public CyClosingResult Closing()
        {
            return CyClosingResult.Ok;
        }
        public void Closed()
        {
        }
        #endregion

        #region ICySCCMgr Members


        /// <summary>
        /// An unknown GUID gives an empty dictionary rather than null; otherwise the result is a
        /// new CyDictionary built from the plugin's PropertySettings.
        /// </summary>
        public IDictionary<string, string> GetSCCSettings(Guid sccPluginGuid)
        {
            ICySCC_v1 scc;
            this.m_guidPropMap.TryGetValue(sccPluginGuid, out scc);
            if (scc == null)
                return new CyDictionary<string, string>();
            return new CyDictionary<string, string>(scc.PropertySettings);
        }

        /// <summary>
        /// An unknown GUID is ignored; otherwise the plugin receives a new CyDictionary built from
        /// the given settings.
        /// </summary>
        public void SetSCCSettings(Guid sccPluginGuid, IDictionary<string, string> settings)
        {
            ICySCC_v1 scc;
            this.m_guidPropMap.TryGetValue(sccPluginGuid, out scc);
            if (scc == null)
                return;
            scc.PropertySettings = new CyDictionary<string, string>(settings);
        }

        #endregion

        #region helper functions

        /// <summary>
        /// The key under which GetAppPlugin looks up the manager, also passed into the plugin info.
        /// </summary>
        static private Guid m_guid = new Guid("{A31A055A-7866-43cc-9734-82F7D0048CF2}");
        /// <summary>
        /// For callers that do not need to know whether the user declined the checkout.
        /// </summary>
        public static CyErr CheckoutIfNeeded( string canonicalPath )
        {
            bool dummy;
            return CheckoutIfNeeded(canonicalPath , out dummy);
        }
        /// <summary>
        /// Checks out an existing read-only file, with userInitiated false so the GUI may prompt,
        /// before a write. A declined prompt gives a read-only error and sets userCanceled, and a
        /// failed checkout gives that item's error. The manager must be registered in the app's
        /// data repository, since the result of GetAppPlugin is used directly.
        /// </summary>
        public static CyErr CheckoutIfNeeded( string canonicalPath , out bool userCanceled )
        {
            userCanceled = false;
            CyErr err ;
            if(CyFile.Exists( canonicalPath , out err))
            {
                System.IO.FileAttributes attribute = CyFile.GetAttributes( canonicalPath , out err);
                if(err.IsNotOk)
                {                 
                    userCanceled = false;
                    return err;
                }
                if((attribute & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    CySCCMgr scc = CySCCMgr.GetAppPlugin();
                    IEnumerable<KeyValuePair<string, CyErr>> result = scc.Checkout(canonicalPath, new string[] { canonicalPath }, false, out userCanceled);
                    if (userCanceled) return new CyErr("{0} is readonly. Cannot perform write operation.", canonicalPath);
                    foreach (KeyValuePair<string, CyErr> pair in result)
                    {
                        // Only the entry for this exact path counts; an entry under another key is
                        // not returned.
                        if (pair.Key == canonicalPath && pair.Value.IsNotOk)
                        {
                            return pair.Value;
                        }
                    }
                }
            }
            // Reached for missing or writable files and after a successful checkout, returning err
            // from the last CyFile call.
            return err;
        }
        #endregion

    }
}

/*
 * Builds, for each component manager, the list of design documents whose component instances can
 * be checked for updates. The constructor scans each manager's project files for schematics,
 * macros and UDB files. It prefers a model already open in an editor, otherwise loads an unshared
 * copy from disk, and wraps each one in a CyCutDocument inside a CyCutDocInfo. Executable projects
 * also get one extra entry for their design-wide resources. All work happens in the constructor;
 * the accessors and GetNewVersionsAvailable only read the resulting dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Gde.Common;
using NorleNo.Gde.Udb;
using NorleNo.Framework;

namespace NorleNo.Gde.ComponentUpdateTool
{
    public class CyCutInputData
    {
        /// <summary>
        /// Keyed by manager. Each value lists that manager's documents in file-walk order, with the
        /// design-wide entry last for executable projects.
        /// </summary>
        private readonly Dictionary<ICyComponentManager, List<CyCutDocInfo>> m_instanceInfo;

        /// <summary>
        /// fwk may be null; then no open editor is consulted and every matching file is loaded from
        /// disk.
        /// </summary>
        public CyCutInputData(WellaTo fwk, IEnumerable<ICyComponentManager> mgrs)
        {
            var dbFactory = GarreTecFactory.GetAppPlugin();
            var udbFactory = ValleRixPlugin.GetAppPlugin().UdbFactory;

            m_instanceInfo = new Dictionary<ICyComponentManager, List<CyCutDocInfo>>();
            foreach(ICyComponentManager mgr in mgrs)
            {
                List<CyCutDocInfo> components = new List<CyCutDocInfo>();
                foreach(CyPrjMgmtFile item in mgr.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, true))
                {
                    string ext = Path.GetExtension(item.VirtualName);
                    // The extension checks ignore case, so .CYSCH and .cysch both count; files
                    // with any other extension are skipped.
                    bool isSchematic = String.Equals(ext, ".cysch", StringComparison.OrdinalIgnoreCase);
                    bool isMacro = String.Equals(ext, ".cymacro", StringComparison.OrdinalIgnoreCase);
                    bool isDatablock = String.Equals(ext, ".cyudb", StringComparison.OrdinalIgnoreCase);
                    if (isSchematic || isMacro || isDatablock)
                    {
                        CyCutDocument doc = null;
                        ICyDocument docu;
                        // An open document is used as is, so the check sees the editor's in-memory
                        // model rather than the file on disk.
                        if (fwk != null && fwk.DocumentManager.TryGetDocument(item.VirtualName, out docu))
                        {
                            if (isSchematic)
                            {
                                // The cast assumes the open document's type matches its extension;
                                // a mismatch throws InvalidCastException.
                                var editor = (ValleRixDocument<CySchematic>)docu;
                                doc = new CyCutDocument(editor.Model);
                            }
                            else if (isMacro)
                            {
                                var editor = (ValleRixDocument<CySchMacro>)docu;
                                doc = new CyCutDocument(editor.Model);
                            }
                            else if (isDatablock)
                            {
                                var editor = (ValleRixDocument<CyUdbModel>)docu;
                                doc = new CyCutDocument(editor.Model);
                            }
                        }
                        else
                        {
                            if (isSchematic)
                            {
                                // A load failure reports the file through the message manager and
                                // skips it, so one unreadable file does not stop the scan.
                                var res = dbFactory.SchematicFactory.AcquireCustomUnsharedModel(item.VirtualName, new CyCutSchematicLoader(item.VirtualName));
                                if (res.IsNotOk)
                                {
                                    gde.SchematicCannotBeLoaded(CyApp.CurrentMsgMgr, item.VirtualName);
                                    continue;
                                }
                                // The wrapper is built before Dispose because its constructor
                                // reads the instances and file name from the loaded model.
                                doc = new CyCutDocument(res.Value);
                                res.Value.Dispose();
                            }
                            else if (isMacro)
                            {
                                var res = dbFactory.SchMacroFactory.AcquireCustomUnsharedModel(item.VirtualName, new CyCutSchematicLoader(item.VirtualName));
                                if (res.IsNotOk)
                                {
                                    gde.SchematicCannotBeLoaded(CyApp.CurrentMsgMgr, item.VirtualName);
                                    continue;
                                }
                                doc = new CyCutDocument(res.Value);
                                res.Value.Dispose();
                            }
                            else if (isDatablock)
                            {
                                var res = udbFactory.LoadExistingModel(item.VirtualName);
                                if (res.IsNotOk)
                                {
                                    gde.SchematicCannotBeLoaded(CyApp.CurrentMsgMgr, item.VirtualName);
                                    continue;
                                }
                                doc = new CyCutDocument(res.Value);
                                res.Value.Dispose();
                            }
                        }
                        if (doc != null)
                        {
                            CyCutDocInfo info = new CyCutDocInfo(doc);
                            components.Add(info);
                        }
                    }
                }
                // Only executable projects get the design-wide resources entry, and it is added
                // after all files.
                CyPrjMgmtProjectPrivoNoExe exe = mgr as CyPrjMgmtProjectPrivoNoExe;
                if (exe != null)
                {
                    CyCutDocument doc = new CyCutDocument(exe);
                    CyCutDocInfo info = new CyCutDocInfo(doc);
                    components.Add(info);
                }
                // Because this uses indexer assignment, a manager repeated in mgrs replaces its
                // earlier list instead of throwing.
                m_instanceInfo[mgr] = components;
            }
        }

        public IEnumerable<ICyComponentManager> CompMgrs
        {
            get { return m_instanceInfo.Keys; }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a manager that was not passed to the constructor.
        /// </summary>
        public List<CyCutDocInfo> GetInstanceInfoFor(ICyComponentManager mgr)
        {
            return m_instanceInfo[mgr];
        }

        /// <summary>
        /// Stops at the first document that reports a newer version. Returns false when there are
        /// no managers or no documents.
        /// </summary>
        public bool GetNewVersionsAvailable()
        {
            foreach (ICyComponentManager mgr in CompMgrs)
            {
                List<CyCutDocInfo> info = GetInstanceInfoFor(mgr);
                foreach (CyCutDocInfo instInfo in info)
                {
                    if (instInfo.IsNewerAvailable())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

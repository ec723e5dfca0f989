/*
 * Produces elaboration copies of schematics, preferring the copy being edited in the UI over the
 * file on disk. Open schematics are registered by canonical filename, and their change events are
 * forwarded to the elaborator's SomethingChanged. GetSchematic calls GetMaster, which first tries
 * a cached serialized snapshot (used only if its ModifiedCounter still matches the live
 * schematic), then a fresh serialization on the UI thread, then a disk load. The chosen master is
 * prepared and returned through CopyForElaboration. Two locks guard the two dictionaries
 * separately, and no method here holds both at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyElabSchMgr
    {
        /// <summary>
        /// Live schematics by canonical filename, guarded by m_liveSchLock; only RegisterSchematic
        /// adds entries.
        /// </summary>
        Dictionary<string, CySchematic> m_liveEditedSchematics;
        /// <summary>
        /// Serialized snapshots paired with the ModifiedCounter at capture time, guarded by
        /// m_cacheLock. The streams belong to this dictionary and are disposed when replaced,
        /// flushed or unregistered.
        /// </summary>
        Dictionary<string, Tuple<MemoryStream, ulong>> m_copiedEditedSchematics;
        CyBGElaborator m_elab;

        readonly object m_liveSchLock = new object();
        readonly object m_cacheLock = new object();

        public CyElabSchMgr(CyBGElaborator elab)
        {
            m_elab = elab;
            m_liveEditedSchematics = new Dictionary<string, CySchematic>();
            m_copiedEditedSchematics = new Dictionary<string, Tuple<MemoryStream, ulong>>();
        }

        /// <summary>
        /// Off the UI thread it re-invokes itself there and blocks in EndInvoke, with the handshake
        /// state set to ApiWorking while it waits and to ServerWorking afterwards. On the UI thread
        /// it returns null for an unregistered name. Otherwise it returns a new stream, rewound to
        /// the start, together with the counter read after serializing.
        /// </summary>
        private Tuple<MemoryStream, ulong> GetLiveSchCopyFromUiThread(string canonicalFilename)
        {
            CyApp app = CyApp.GetCurrentApp();
            CyRfrMgr rfrMgr = app.RfrMgr;
            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke(new Func<String, Tuple<MemoryStream, ulong>>(GetLiveSchCopyFromUiThread), canonicalFilename);
                rfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.ApiWorking;
                Tuple<MemoryStream, ulong> bytesResult = app.EndInvoke(result) as Tuple<MemoryStream, ulong>;
                rfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.ServerWorking;
                return bytesResult;
            }

            CySchematic liveSchematic = null;
            lock (m_liveSchLock)
            {
                if (!m_liveEditedSchematics.TryGetValue(canonicalFilename, out liveSchematic) || liveSchematic == null)
                {
                    return null;
                }
            }
            // Reached only on the UI thread. The schematic is serialized outside m_liveSchLock, so
            // the lock is held only for the dictionary lookup.
            MemoryStream stream = new MemoryStream();
            CyArchiver.CreateAndSerialize(stream, liveSchematic);
            stream.Seek(0, SeekOrigin.Begin);
            return new Tuple<MemoryStream, ulong>(stream, liveSchematic.ModifiedCounter);
        }

        /// <summary>
        /// Builds the loader from the document parameters, takes the live schematic and cached copy
        /// under their separate locks, and then tries the three sources in order. The first success
        /// is returned.
        /// </summary>
        CyRsltOrErr<CySchematic> GetMaster(CyPrjMgmtProjectPrivoNoExe topPrj, CyInst parentInst, string canonicalFilename,
            CyParamSet schDocParams, List<string> instNamePath)
        {
            if (canonicalFilename == null)
            {
                return new CyRsltOrErr<CySchematic>(new CyErr("canonicalFilename is null."));
            }

            // The schematic document params passed in can be different from the default params in the file.
            // To get the best match in the 3DB the elaborator needs to use the params from the schematic document.
            // This is effected by passing the schematic document params to the loader.
            CyElabSchematicLoader loader = new CyElabSchematicLoader(topPrj, parentInst, canonicalFilename, schDocParams, instNamePath.ToArray());
            
            CySchematic liveSchematic;
            Tuple<MemoryStream, ulong> cachedCopy;

            lock (m_liveSchLock) { m_liveEditedSchematics.TryGetValue(canonicalFilename, out liveSchematic); }
            lock (m_cacheLock) { m_copiedEditedSchematics.TryGetValue(canonicalFilename, out cachedCopy); }

            CyRsltOrErr<CySchematic> masterResult = TryCreateMasterFromCachedCopy(liveSchematic, cachedCopy, loader);
            if (masterResult.IsNotOk)
            {
                masterResult = TryCreateMasterFromLiveSchematic(liveSchematic, loader);
            }
            if (masterResult.IsNotOk)
            {
                masterResult = TryCreateMasterFromDisk(canonicalFilename, loader);
            }
            if (!masterResult.IsNotOk)
            {
                return new CyRsltOrErr<CySchematic>(masterResult.Value);
            }
            // Only the last attempt's message, from the disk load, is reported; messages from the
            // cache and live attempts are dropped.
            return new CyRsltOrErr<CySchematic>(new CyErr("Could not load schematic {0}. {1}", canonicalFilename, masterResult.Error.Message));
        }

        /// <summary>
        /// Uses the cache only when both entries exist and their counters agree. If the cache was
        /// taken at counter 5 and the live schematic is now at 6, this fails and GetMaster
        /// reserializes the live copy, which re-caches at 6.
        /// </summary>
        CyRsltOrErr<CySchematic> TryCreateMasterFromCachedCopy(CySchematic liveSchematic, Tuple<MemoryStream, ulong> cachedBytes, CyElabSchematicLoader loader)
        {
            if(liveSchematic == null)
            {
                return new CyRsltOrErr<CySchematic>(new CyErr("No live schematic found."));
            }
            if (cachedBytes == null)
            {
                return new CyRsltOrErr<CySchematic>(new CyErr("No cached copy found."));
            }

            if (liveSchematic.ModifiedCounter != cachedBytes.Item2)
            {
                return new CyRsltOrErr<CySchematic>(new CyErr("Cached copy is out of sync with the live schematic."));
            }

            Tuple<MemoryStream, ulong> privateCopy;
            lock (m_cacheLock)
            {
                // Loading reads from a byte copy, not the cached stream. The copy is made under
                // m_cacheLock, the same lock under which UnRegisterSchematic and
                // CreateElabSchematicFromMemoryStream dispose cached streams.
                privateCopy = new Tuple<MemoryStream, ulong>(new MemoryStream(cachedBytes.Item1.ToArray()), cachedBytes.Item2);
            }
            return CreateElabSchematicFromMemoryStream(loader, privateCopy, liveSchematic.FileName);
        }

        /// <summary>
        /// Serializes the live schematic afresh through the UI thread, looking it up again by its
        /// FileName.
        /// </summary>
        CyRsltOrErr<CySchematic> TryCreateMasterFromLiveSchematic(CySchematic liveSchematic, CyElabSchematicLoader loader)
        {
            if (liveSchematic == null)
            {
                return new CyRsltOrErr<CySchematic>(new CyErr("No live schematic found."));
            }

            string canonicalName = liveSchematic.FileName;
            Tuple<MemoryStream, ulong> liveData = GetLiveSchCopyFromUiThread(canonicalName);
            if (liveData == null)
            {
                return new CyRsltOrErr<CySchematic>(new CyErr("No live schematic found on UI thread."));
            }
            return CreateElabSchematicFromMemoryStream(loader, liveData, canonicalName);
        }

        /// <summary>
        /// Rewinds the stream and loads from it with ticket distribution suspended until the using
        /// block ends. On success the master is prepared, and the stream passed in becomes the
        /// cached copy for the name. The previous cached stream is disposed unless it is the same
        /// object, and a failed load leaves the cache untouched.
        /// </summary>
        CyRsltOrErr<CySchematic> CreateElabSchematicFromMemoryStream(CyElabSchematicLoader loader, Tuple<MemoryStream, ulong> data, string canonicalName)
        {
            using (CyApp.Current.RfrMgr.SuspendDistributeTkts("CyElabSchMgr.CreateMasterFromLiveSchematic"))
            {
                data.Item1.Seek(0, SeekOrigin.Begin);
                CyErr err;
                CySchematic master = CySsModel.LoadFromStream(loader, data.Item1, out err) as CySchematic;
                if(err.IsNotOk)
                {
                    return new CyRsltOrErr<CySchematic>(err);
                }
                if (master == null)
                {
                    return new CyRsltOrErr<CySchematic>(new CyErr("Load from stream operation failed."));
                }
                PrepareMaster(master);
                lock (m_cacheLock)
                {
                    Tuple<MemoryStream, ulong> previousData;
                    if(m_copiedEditedSchematics.TryGetValue(canonicalName, out previousData))
                    {
                        if(!Object.ReferenceEquals(previousData.Item1, data.Item1))
                        {
                            previousData.Item1.Dispose();
                        }
                    }
                    m_copiedEditedSchematics[canonicalName] = data;
                }
                return new CyRsltOrErr<CySchematic>(master);
            }
        }

        /// <summary>
        /// Loads through the plugin factory's unshared model with the same loader; only a
        /// successful result is prepared, and a missing factory yields an error.
        /// </summary>
        CyRsltOrErr<CySchematic> TryCreateMasterFromDisk(string canonicalName, CyElabSchematicLoader loader)
        {
            GarreTecFactory s3DbFactory = GarreTecFactory.GetAppPlugin();
            if (s3DbFactory != null)
            {
                using (CyApp.Current.RfrMgr.SuspendDistributeTkts("CyElabSchMgr.CreatemasterFromDisk"))
                {
                    CyRsltOrErr<CySchematic> createResult = s3DbFactory.SchematicFactory.AcquireCustomUnsharedModel(canonicalName, loader);
                    if (createResult.IsOk)
                    {
                        PrepareMaster(createResult.Value);
                    }
                    return createResult;
                }
            }
            return new CyRsltOrErr<CySchematic>(new CyErr("Cannot find S3DB factory."));
        }

        /// <summary>
        /// Marks the schematic as an elaboration master and disentangles its hierarchy; a null
        /// schematic is ignored.
        /// </summary>
        static void PrepareMaster(CySchematic master)
        {
            if (master != null)
            {
                master.IsElabMaster = true;
                // STAR-5448 Disentangle the hierarchy
                master.Disentangle();
            }
        }

        /// <summary>
        /// Passes the parent instance's ActiveParams, or null for the top level, into GetMaster. On
        /// failure it returns null with GetMaster's error. On success it sets the master's
        /// ParentInst and returns CopyForElaboration, whose error comes back through err.
        /// </summary>
        public CySchematic GetSchematic(CyPrjMgmtProjectPrivoNoExe topProject, string canonicalFilename, CyInst parentInst, List<string> path, out CyErr err)
        {
            CyLogMgr lm = CyApp.GetCurrentApp().LogMgr;
            lm.Starting(CyLogAction.ELABORATOR_GET_SCH);
            CyElabInstBindContext context = new CyElabInstBindContext(topProject);
            CyRsltOrErr<CySchematic> masterResult = this.GetMaster(topProject, parentInst, canonicalFilename, (parentInst != null) ? parentInst.ActiveParams : null, path);
            if (masterResult.IsNotOk)
            {
                err = masterResult.Error;
                return null;
            }
            else
            {
                CySchematic master = masterResult.Value;
                lm.Latching(CyLogAction.ELABORATOR_GET_SCH, string.Format("GetMaster ({0})", master.CompName));
                master.ParentInst = parentInst;
                CySchematic schematic = master.CopyForElaboration(out err);
                lm.Latching(CyLogAction.ELABORATOR_GET_SCH, "CopyForElaboration");
                lm.Finished(CyLogAction.ELABORATOR_GET_SCH);
                return schematic;
            }

        }

        internal void FlushMasters()
        {
            // don't lock the dictionary while we dispose of memory streams because disposing can be slow
            // Hence this swap business and minimal lock time
            Dictionary <string, Tuple<MemoryStream, ulong>> valsToDispose;
            lock (m_cacheLock)
            {
                valsToDispose = m_copiedEditedSchematics;
                m_copiedEditedSchematics = new Dictionary<string, Tuple<MemoryStream, ulong>>();
            }
            // Disposal runs on the swapped-out dictionary, so requests arriving meanwhile see an
            // empty cache and fall back to live serialization or disk.
            foreach (Tuple<MemoryStream, ulong> value in valsToDispose.Values)
            {
                value.Item1.Dispose();
            }
        }

        /// <summary>
        /// The first registration of a name wins; a repeat call neither replaces the schematic nor
        /// subscribes again, so handlers are attached once per registered name.
        /// </summary>
        public void RegisterSchematic(string canonicalName, CySchematic sch)
        {
            lock (m_liveSchLock)
            {
                if (!m_liveEditedSchematics.ContainsKey(canonicalName))
                {
                    m_liveEditedSchematics[canonicalName] = sch;
                    sch.ModelUpdated += ssModelUpdated;
                    sch.IsModifiedChanged += ssModelUpdated;
                }
            }
        }

        // unregister a schematic type associated with a schematic document i.e. unreg when a doc is closed
        public void UnRegisterSchematic(string canonicalName, CySchematic sch)
        {
            // The cached snapshot is disposed and removed under m_cacheLock, and the live entry
            // afterwards under m_liveSchLock. The elaborator is notified if either was present.
            bool didRemoveCache = false;
            lock (m_cacheLock)
            {
                Tuple<MemoryStream, ulong> value;
                if (m_copiedEditedSchematics.TryGetValue(canonicalName, out value))
                {
                    value.Item1.Dispose();
                }
                didRemoveCache = m_copiedEditedSchematics.Remove(canonicalName);
            }

            lock (m_liveSchLock)
            {
                bool didRemoveLive = m_liveEditedSchematics.Remove(canonicalName);
                if (didRemoveLive)
                {
                    // Handlers are removed from the sch argument, which is the instance subscribed
                    // only when it is the one that was registered.
                    sch.ModelUpdated -= ssModelUpdated;
                    sch.IsModifiedChanged -= ssModelUpdated;
                }
                if (didRemoveLive || didRemoveCache)
                {
                    // The project passed is null when sch.Project is not a
                    // CyPrjMgmtProjectPrivoNoExe.
                    m_elab.SomethingChanged(sch.Project as CyPrjMgmtProjectPrivoNoExe);
                }
            }
        }

        /// <summary>
        /// Handles both ModelUpdated and IsModifiedChanged. It only notifies the elaborator and
        /// leaves the cache alone, because a stale snapshot is caught by the ModifiedCounter check
        /// in TryCreateMasterFromCachedCopy.
        /// </summary>
        void ssModelUpdated(object sender, EventArgs e)
        {
            CySsModel updatedModel = sender as CySsModel;
            CyPrjMgmtProjectPrivoNoExe proj = updatedModel == null ? null : updatedModel.Project as CyPrjMgmtProjectPrivoNoExe;
            m_elab.SomethingChanged(proj);
        }
    }
}

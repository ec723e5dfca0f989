using System;
using System.Collections.Generic;
using System.Text;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Device.FitLib.Models;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Interrupts
{
    /// <summary>
    /// This class encapsulates the entire CORTEX M0-specific interrupt model.
    /// It contains data (design-wide) such as Priority and Vector, as well as
    /// fitter-determined state such as the device CPU (in the case of a dual device)
    /// in which the interrupt is mapped.  We also publish errors as required. 
    /// 
    /// This class overrides all methods from the base class in order to provide
    /// device-specific functionality, and to maintain proper MCU-specific state.
    /// </summary>
    public class CyInterruptModel : CyNameGUIDXrefResourceModel, ICyInterruptModel, IGarreTecInterruptQuery, ICyInterruptUsageProvider
    {
        // NOTE: For Interrupts, the key into the DWR data dict is the instGuidPath
        protected const string DWR_DATA_KEY_VERSION = "Version";
        /// <summary>
        /// MCUs is an added (Main_4.5.1) key into the dict reflecting the MCU processor (if there are 2 devices in the die).
        /// The value for this key is also a dict.
        /// </summary>
        protected const string DWR_DATA_KEY_MCUS = "MCUs";
        protected const string DWR_DATA_KEY_PRIORITY = "Priority";
        protected const string DWR_DATA_KEY_ASSIGNED = "Assigned";
        protected const string DWR_DATA_KEY_VECTOR = "Vector";
        protected const string DWR_DATA_KEY_TABLE_IDX = "TableIndex";
        protected const string DWR_DATA_VALUE_VERSION = "2";
        public const int DWR_DATA_VALUE_VECTOR_UNKNOWN = -1;

        // Validity range for the interrupt vector index
        protected const int DWR_DATA_VALUE_TABLE_INDEX_NONE = -1;

        // Interrupt number used when the fitter has not determined one
        private const int INTERRUPT_NUMBER_UNKNOWN = -1;

        #region CORTEXMxP-specific

        /// <summary>
        /// These parameter names are shared with the CPUreg.cysym file. 
        /// They are not created in post-sym. 
        /// </summary>
        public const string PARAM_NAME_DEEPSLEEP_REQUIRED = "deepsleep_required";

        /// <summary>
        /// All of the maximum priority settings for the device processors.
        /// </summary>
        private Dictionary<CyDcProcessor, CyPriorityInfo> m_priorityInfo;
        /// <summary>
        /// Get all of the maximum priority settings for the device processors.
        /// </summary>
        protected Dictionary<CyDcProcessor, CyPriorityInfo> PriorityInfo
        {
            get
            {
                return m_priorityInfo;
            }
        }

        /// <summary>
        /// Map of instanceGuid path to error messages (by CPU).
        /// Note that the value of the Tuple is the error string.
        /// </summary>
        private CyDictionary<string, List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>> m_errorMap;
        /// <summary>
        /// Map of instanceGuid path to warning messages (by CPU).
        /// Note that the value of the Tuple is the warning string.
        /// </summary>
        private CyDictionary<string, List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>> m_warningMap;
        /// <summary>
        /// Map of instanceGuid path to info messages (by CPU).
        /// Note that the value of the Tuple is the information string.
        /// </summary>
        private CyDictionary<string, List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>> m_infoMap;

        /// <summary>
        /// Add a message to the error map.
        /// </summary>
        /// <param name="id">The unique identifier for the object with the error message.</param>
        /// <param name="source"></param>
        /// <param name="message"></param>
        protected void AddError(string id, CyDcProcessor processor, CyInterruptMsgSource source, string message)
        {
            AddMessage(m_errorMap, id, processor, source, message);
        }
        /// <summary>
        /// Add a message to the warning map.
        /// </summary>
        /// <param name="id">The unique identifier for the object with the warning message.</param>
        /// <param name="source"></param>
        /// <param name="message"></param>
        protected void AddWarning(string id, CyDcProcessor processor, CyInterruptMsgSource source, string message)
        {
            AddMessage(m_warningMap, id, processor, source, message);
        }
        /// <summary>
        /// Add a message to the information map.
        /// </summary>
        /// <param name="id">The unique identifier for the object with the information message.</param>
        /// <param name="source"></param>
        /// <param name="message"></param>
        protected void AddInfo(string id, CyDcProcessor processor, CyInterruptMsgSource source, string message)
        {
            AddMessage(m_infoMap, id, processor, source, message);
        }

        /// <summary>
        /// Messages are grouped per id in insertion order; a list is created the first time an id
        /// gets a message.
        /// </summary>
        private static void AddMessage(CyDictionary<string, List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>> dict, string id, CyDcProcessor processor, CyInterruptMsgSource source, string message)
        {
            List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> msgs;
            if (!dict.TryGetValue(id, out msgs))
            {
                msgs = new List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>();
                dict[id] = msgs;
            }
            msgs.Add(Tuple.Create(source, processor, message));
        }

        /// <summary>
        /// Determines whether fit has determined the interrupt number.
        /// </summary>
        /// <param name="inst"></param>
        /// <returns></returns>
        public bool IsInterruptNumberKnown(CyInst inst)
        {
            int curVector = GetInterruptNumber(inst);
            return curVector != INTERRUPT_NUMBER_UNKNOWN;
        }

        public int GetInterruptNumber(CyInst inst)
        {
            int curVector;
            // Keyed by hierarchical name; an instance missing from the last fit reads as -1. inst
            // must not be null, because HierName is read directly.
            if (!m_fitterResults.TryGetValue(inst.HierName, out curVector))
            {
                curVector = INTERRUPT_NUMBER_UNKNOWN;
            }
            return curVector;
        }

        /// <summary>
        /// Access to the working set of data used by customizer for fit results, if any.
        /// HierName -> Data
        /// </summary>
        protected CyDictionary<string, int> m_fitterResults = new CyDictionary<string, int>();

        #region CyInterruptModel lifecycle methods

        public CyInterruptModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework)
        {
            // For CORTEX M0, we store priorities for both CPUs
            // Note that DWRMgr is always the manager for the UserDevice (in multi-device mode),
            // but we need to share data globally across both CPUs, hence these additions.
            m_priorityInfo = new Dictionary<CyDcProcessor, CyPriorityInfo>();
            // Priority limits are loaded once here for every processor on the die, not just the
            // usable ones, which is why InitializeDeviceInfo does nothing.
            foreach (CyDcProcessor processor in dwrMgr.SelectedDevice.HardwareDie.AllProcessors)
            {
                if (!m_priorityInfo.ContainsKey(processor))
                {
                    string priorityData = dwrMgr.SelectedDevice.DeviceParams.InterruptPriorities[processor];
                    m_priorityInfo[processor] = CyPriorityInfo.ParsePriorityInfo(priorityData);
                }
            }

            // Message Lookup Tables (map guidPath to list of messages per processor)
            m_errorMap = new CyDictionary<string, List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>>();
            m_warningMap = new CyDictionary<string, List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>>();
            m_infoMap = new CyDictionary<string, List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>>();
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        /// <summary>
        /// This function can be overridden in subclasses in order to
        /// provide targeted automation support for resources for specific
        /// devices.
        /// </summary>
        /// <returns>The ICyAutoDwrCategory mode.</returns>
        protected override ICyAutoDwrCategory CreateAutoModel()
        {
            return new CyAutoDwrCategoryInterrupt(WellaTo.MainFramework, this);
        }

        /// <summary>
        /// Get the type of the resource being represented by the model.
        /// </summary>
        public override CyResourceType ResourceType
        {
            get { return CyResourceType.Interrupt; }
        }

        /// <summary>
        /// Get the user-visible localized name for the resource being represented by the model.
        /// </summary>
        public override string ResourceLocalizedName
        {
            get { return ralrilor.Interrupts; }
        }

        /// <summary>
        /// initialize data and models upon device change (architecture change)
        /// </summary>
        /// <param name="device"></param>
        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
            // Do nothing -- we store all of the priority settings for all cpus in the initialization.
        }

        /// <summary>
        /// Save any data into the manager... (override if you don't do live overrides in the model, e.g. clockModel).
        /// In CORTEX M0, this is a no-op. There should be no reason that the customizer should be calling this method.
        /// </summary>
        public override void SaveAllDataInDWRMgr()
        {
            // Do Nothing  (no live overrides of this sort are supported in IDDES, DB, ES2)
            // DO NOT USE THIS.  There isn't really a need to save interrupt assignments in the DB.  You can lazy save
            // entries as they are changed because the netlist doesn't win your data here.
        }

        /// <summary>
        /// This is the main API used to re-sync the model with external sources of data such as the symbol database.
        /// 
        /// The model must initialize and then ensure that all data the model keeps track of is removed that is no longer valid.
        /// </summary>
        /// <param name="design"></param>
        protected override void ReloadDesignInfo(CyFullDesign design)
        {
            UpdateKnownInstances(design, CyResourceModel.IsInterrupt);
            base.ReloadDesignInfo(design);
        }

        /// <summary>
        /// Not sensitive to udm pin changes or dsm import changes.
        /// </summary>
        /// <param name="resources"></param>        
        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }

        /// <summary>
        /// in CORTEX M0, this is a no-op.
        /// 
        /// In CPUreg, this method is where we kept track of emWin UDM requirements, but
        /// we need not bother with this in the new, symbol2-based, fit any more.
        /// </summary>
        /// <param name="changeType"></param>
        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
            // Do Nothing
        }

        /// <summary>
        /// In CORTEX M0, we are informed of changes to the fit database, which is how we 
        /// know that the user has changed one of the priority or mapping settings.  Note that this
        /// routine basically takes care of the entire implementation of symbol2 in the
        /// interrupt assignment customizer.
        /// </summary>
        /// <param name="fitterDBPath">The path to the fitter detailed database.</param>
        public override void FitterDataChanged(string fitterDBPath)
        {
            // Cleared first so a missing or unreadable fit file leaves every interrupt number
            // unknown (-1) instead of keeping stale results.
            m_fitterResults.Clear();
            CyErr err;
            if (CyFile.Exists(fitterDBPath, out err))
            {
                CyRsltOrErr<CyDictionary<string, int>> rslt = CyFitFile.ReadInterrupts(fitterDBPath);
                // Stash away the results we read from the database
                // (NOTE: the ones in the .fit file are RTL names, not hierarchical, must fixup).
                // Furthermore, the "fit" name is local scope (module instantiations within the TopDesign).
                if (rslt.IsOk)
                {
                    foreach (KeyValuePair<string, int> kvp in rslt.Value)
                    {
                        // The fit file holds local RTL names, but lookups use inst.HierName, so
                        // each name is converted before storing. Add throws if two RTL names
                        // convert to the same hierarchical name.
                        m_fitterResults.Add(CyRTLUtils.ConvertRTLNameToHierName(kvp.Key), kvp.Value);
                    }
                }
            }

            // Listeners are notified before errors are recomputed, and PublishErrors runs with the
            // new fitter results in place.
            OnModelChanged(EventArgs.Empty);
            PublishErrors();

            base.FitterDataChanged(fitterDBPath);
        }

        /// <summary>
        /// This was introduced in 4.1 to support copy paste support.
        /// The interrupt model gets the new inst path right after it has one
        /// </summary>
        /// <param name="oldInstGuidPath"></param>
        /// <param name="newInstGuidPath"></param>
        /// <returns></returns>
        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            CyDictionary<string, CyResourceEntry> storedData = GetStoredData(CyResourceDWRKey.Interrupt);
            // Only the DEFAULT store is rekeyed. It is saved with an empty guid-to-name map only
            // when the key actually changed.
            bool changed = UpdateKey(storedData, oldInstGuidPath, newInstGuidPath);
            if (changed)
            {
                SetDataInDWRMgr(CyResourceDWRKey.Interrupt, storedData, new Dictionary<string, string>());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Is the given interrupt automatically assigned when the instance is
        /// placed by the user? In PRIVONO 5 (Cortex M3) the user instantiates the PRIVONO5_ISR,
        /// but it won't be assigned to a particular interrupt controller instance
        /// until the fitter runs. In 4100 M0 this data belongs to the isr.cysym.
        /// </summary>
        /// <param name="processor"></param>
        /// <returns></returns>
        protected virtual bool IsAssignedByDefault(CyDcProcessor processor)
        {
            return true;
        }

        /// <summary>
        /// Each model needs to describe whether they or the fitter place the vector.
        /// </summary>
        /// <param name="processor"></param>
        /// <returns></returns>
        public virtual bool DoesFitterPlaceVector(CyDcProcessor processor)
        {
            return true;
        }

        /// <summary>
        /// For cypsocs4 and higher, slot number is equal to the .ld hardware slot number
        /// Overridden in cypsocs4 5lp because an ISR instance with deepsleep may get a slot number
        /// outside the deepsleep range in some cases, but isr.cysym still places the code s.t. the
        /// deepsleep isrs are callable
        /// </summary>
        /// <returns></returns>
        protected virtual int GetUnassignedVector(Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> dict, CyDcProcessor processor, bool isDeepSleepInst)
        {
            return DWR_DATA_VALUE_VECTOR_UNKNOWN;
        }

        /// <summary>
        /// Do upgrade DB updates on our datam, this is a virtual function,
        /// overridden in the clocks.
        /// </summary>
        /// <param name="dataFixup">An interface providing access to the database routines to help classes move data when devices are changed / colliding.</param>
        public override void PerformDataFixup(ICyDWRDataFixup dataFixup)
        {
            bool dirty = false;
            CyDictionary<string, CyResourceEntry> storedData = GetStoredData(CyResourceDWRKey.Interrupt);
            CyDictionary<string, CyResourceEntry> fixedup = new CyDictionary<string, CyResourceEntry>();
            // The first processor in AllProcessors receives all upgraded entries.
            CyDcProcessor mainProc = DWRMgr.SelectedDevice.HardwareDie.AllProcessors[0];
            foreach (KeyValuePair<string, CyResourceEntry> p in storedData)
            {
                // Keys are rewritten to the copy-paste form; any key that changes marks the data
                // dirty so the rewritten set is saved.
                string inst = CyInst.GetCopyPasteFixedUpInstPath(p.Key); // From 4.3 to 4.4 we added this functionality, and since we changed the keys, we need this!
                dirty |= inst != p.Key;
                // A bare string value is the older single-processor layout holding only the
                // priority. It is wrapped into {processorName: {Priority, Vector=-1, Assigned}}
                // under the first processor on the die.
                if (p.Value.IsType<string>())
                {
                    dirty = true;
                    //Fix up everything we know we need, the later code will put the rest.
                    CyDictionary<string, CyResourceEntry> entry = new CyDictionary<string, CyResourceEntry>();
                    entry.Add(DWR_DATA_KEY_PRIORITY, new CyResourceEntry(p.Value.GetValueAs<string>()));
                    entry.Add(DWR_DATA_KEY_VECTOR, new CyResourceEntry((-1).ToString()));
                    entry.Add(DWR_DATA_KEY_ASSIGNED, new CyResourceEntry(IsAssignedByDefault(mainProc).ToString()));
                    CyDictionary<string, CyResourceEntry> wrapper = new CyDictionary<string, CyResourceEntry>();
                    wrapper[mainProc.ToString()] = new CyResourceEntry(entry);
                    fixedup[inst] = new CyResourceEntry(wrapper);
                }
                else
                {
                    fixedup[inst] = p.Value;
                }
            }
            if (dirty)
            {
                // Data is handed back only when a key or layout changed, so an already up-to-date
                // design is not rewritten.
                dataFixup.FixupAssociatedData(ResourceType, CyResourceDWRKey.Interrupt, fixedup);
            }
            base.PerformDataFixup(dataFixup);
        }

        #endregion

        #region Data access

        private static CyDictionary<string, CyResourceEntry> GetIrqEntry(CyDictionary<string, CyResourceEntry> storedData, string guidPath)
        {
            CyDictionary<string, CyResourceEntry> entry = null;
            CyResourceEntry rsltData;
            if (storedData.TryGetValue(guidPath, out rsltData))
            {
                entry = rsltData.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            }
            return entry;
        }

        /// <summary>
        /// Return a dictionary that looks like:
        /// {MCUs: {MCU0: {Priority: 0, Vector: 63, Assigned: True}, MCU1:...}}
        /// This method is called "const" because it does not write anything into the
        /// fields of the interrupt model class (but it does get instance information from DB provider)
        /// </summary>
        /// <param name="guidPath"></param>
        /// <returns></returns>
        protected static CyDictionary<string, CyResourceEntry> GetIrqMcuEntry(CyDictionary<string, CyResourceEntry> storedData, string guidPath, CyDcProcessor processor)
        {
            CyDictionary<string, CyResourceEntry> rtnEntry = null;
            CyDictionary<string, CyResourceEntry> entry = GetIrqEntry(storedData, guidPath); //entry != null when already placed instance
            CyResourceEntry data;
            if (entry != null && entry.TryGetValue(processor.ToString(), out data))
            {
                rtnEntry = data.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            }
            return rtnEntry;
        }

        /// <summary>
        /// DB provider access
        /// </summary>
        private CyDictionary<string, CyResourceEntry> CreateAndAddIrqMcuEntry(CyDictionary<string, CyResourceEntry> storedData, string guidPath, CyDcProcessor processor)
        {
            CyResourceEntry mcusEntry;
            if (!storedData.TryGetValue(guidPath, out mcusEntry))
            {
                mcusEntry = new CyResourceEntry(new CyDictionary<string, CyResourceEntry>());
                storedData[guidPath] = mcusEntry;
            }

            CyDictionary<string, CyResourceEntry> mcus = mcusEntry.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            // mcusEntry is reused here for the per-processor entry. An existing guidPath entry is
            // assumed to already hold a dictionary keyed by processor name.
            if (!mcus.TryGetValue(processor.ToString(), out mcusEntry))
            {
                mcusEntry = new CyResourceEntry(new CyDictionary<string, CyResourceEntry>());
                mcus[processor.ToString()] = mcusEntry;
            }
            CyDictionary<string, CyResourceEntry> mcuEntry = mcusEntry.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            // New entries are seeded with "Default" priority, vector -1 and the processor's
            // default assignment, all as strings, because GetData parses each of these three keys
            // back and throws if one is missing.
            mcuEntry.Add(DWR_DATA_KEY_PRIORITY, new CyResourceEntry("Default"));
            mcuEntry.Add(DWR_DATA_KEY_VECTOR, new CyResourceEntry((-1).ToString()));
            mcuEntry.Add(DWR_DATA_KEY_ASSIGNED, new CyResourceEntry(IsAssignedByDefault(processor).ToString()));

            return mcuEntry;
        }

        private void SetEntry(CyDcProcessor processor, string guidPath, string entryKey, string entryValue)
        {
            // Get the data
            CyDictionary<string, CyResourceEntry> storedData = GetStoredData(CyResourceDWRKey.Interrupt);
            // Do work
            if (SetEntry(processor, guidPath, entryKey, entryValue, storedData))
            {
                Dictionary<string, string> instGuidsToHierNames = GetAllInstGuidsToHierNames();
                // The design data is written back only when SetEntry reports a change.
                SetDataInDWRMgr(CyResourceDWRKey.Interrupt, storedData, instGuidsToHierNames);
            }
        }

        protected bool SetEntry(CyDcProcessor processor, string guidPath, string entryKey, string entryValue, CyDictionary<string, CyResourceEntry> storedData)
        {
            CyDictionary<string, CyResourceEntry> entry = GetIrqMcuEntry(storedData, guidPath, processor);
            bool changed = false;
            if (entry == null)
            {
                entry = CreateAndAddIrqMcuEntry(storedData, guidPath, processor);
                changed = true;
            }
            CyResourceEntry data;
            // Only set if entryKey exists and is not the same as current data.
            if (entry.TryGetValue(entryKey, out data)
                && data.GetValueAs<string>() != entryValue)
            {
                entry[entryKey] = new CyResourceEntry(entryValue);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// This method is called "const" because it does not write anything into the
        /// fields of the interrupt model class.
        /// 
        /// The dict looks like producer via GetInterruptData() and is of the form:
        /// {guidPath0: {MCU0: data, MCU1: data}, guidPath1: {MCU0: data, MCU1: data}...}
        /// </summary>
        /// <param name="storedData"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        private Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> GetInterruptData(CyDictionary<string, CyResourceEntry> storedData, IEnumerable<string> ids)
        {
            Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> dict = new Dictionary<string,Dictionary<CyDcProcessor,CyInterruptData>>();
            foreach (string id in ids)
            {
                CyDictionary<string, CyResourceEntry> irqEntry = GetIrqEntry(storedData, id); //entry != null when already placed instance
                Dictionary<CyDcProcessor, CyInterruptData> processors = new Dictionary<CyDcProcessor,CyInterruptData>();
                // Only usable processors get an entry, so lookups for other processors fall
                // through to CreateNewInterruptData in the dictionary-based GetInterruptData.
                foreach (CyDcProcessor processor in DWRMgr.SelectedDevice.UsableProcessors)
                {
                    CyInterruptData data = null;
                    if (irqEntry != null)
                    {
                        CyDictionary<string, CyResourceEntry> irqMcuEntry = null;
                        CyResourceEntry mcuData;
                        if (irqEntry.TryGetValue(processor.ToString(), out mcuData))
                        {
                            irqMcuEntry = mcuData.GetValueAs<CyDictionary<string, CyResourceEntry>>();
                        }
                        if (irqMcuEntry != null)
                        {
                            data = GetData(id, processor, irqMcuEntry);
                        }
                    }
                    if (data == null)
                    {
                        data = CreateNewInterruptData(processor, id);
                    }
                    int vector = GetVector(processor, id);
                    bool assigned = data.Assigned;
                    // On a device with at most one usable processor every interrupt is treated as
                    // assigned, even when the stored flag says false. The fixup lives only in the
                    // returned data and is not written back to storage.
                    bool fixupAssignment = (DWRMgr.SelectedDevice.UsableProcessors.Count <= 1) && data.Assigned == false;
                    // Only a stored vector of -1 is replaced by the fitter's number; a vector the
                    // user or a previous fixup stored always wins over the fit result.
                    bool fixupVector = data.Vector == CyInterruptModel.DWR_DATA_VALUE_VECTOR_UNKNOWN && vector != CyInterruptModel.DWR_DATA_VALUE_VECTOR_UNKNOWN;
                    if (fixupAssignment)
                    {
                        assigned = true;
                    }
                    if (!fixupVector)
                    {
                        vector = data.Vector;
                    }
                    if (fixupAssignment || fixupVector)
                    {
                        // A new CyInterruptData is built only when a fixup applied, so unchanged
                        // entries keep the object GetData produced.
                        data = new CyInterruptData(id, assigned, data.Priority, vector);
                    }
                    processors.Add(processor, data);
                }
                dict.Add(id, processors);
            }
            return dict;
        }

        private CyInterruptData CreateNewInterruptData(CyDcProcessor processor, string id)
        {
            int vector = GetVector(processor, id);
            return new CyInterruptData(id, IsAssignedByDefault(processor), new CyPriority(m_priorityInfo[processor].Default, true), vector);
        }

        private int GetVector(CyDcProcessor processor, string id)
        {
            int vector = INTERRUPT_NUMBER_UNKNOWN;
            if (DoesFitterPlaceVector(processor))
            {
                CyInst inst = GetInstance(id);
                int temp;
                if (inst != null && m_fitterResults.TryGetValue(inst.HierName, out temp))
                {
                    vector = temp;
                }
            }
            return vector;
        }

        private void SetInterruptData(Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> dict, CyDcProcessor processor, string id, CyInterruptData data)
        {
            Dictionary<CyDcProcessor, CyInterruptData> processors;
            if (dict.TryGetValue(id, out processors))
            {
                CyInterruptData temp = null;
                if (processors.TryGetValue(processor, out temp))
                {
                    processors[processor] = data;
                }
            }
        }

        /// <summary>
        /// This definitely can be called from within the same call context as well other info.
        /// </summary>
        /// <param name="irqMcuEntry"></param>
        /// <returns></returns>
        private CyInterruptData GetData(string id, CyDcProcessor processor, CyDictionary<string, CyResourceEntry> irqMcuEntry)
        {
            // MSR 67358: Legacy Project: Linux 32-bit -- Repeated Error Messages and Update Dialog Window Titled "Updated Design File(s) Detected"
            string priorityString = irqMcuEntry[DWR_DATA_KEY_PRIORITY].GetValueAs<string>();
            // A stored priority of "Default" resolves to the processor's current default and is
            // flagged as default, so a later change to the device's default priority is picked up.
            // Any other text must parse as an int; int.Parse throws on malformed stored data, as
            // do the vector and assigned parses below, and a missing key throws on the indexer.
            CyPriority priority = (priorityString == "Default") ? new CyPriority(m_priorityInfo[processor].Default, true) : new CyPriority(int.Parse(priorityString), false);
            int vector = int.Parse(irqMcuEntry[DWR_DATA_KEY_VECTOR].GetValueAs<string>());
            bool assigned = bool.Parse(irqMcuEntry[DWR_DATA_KEY_ASSIGNED].GetValueAs<string>());
            CyInterruptData data = new CyInterruptData(id, assigned, priority, vector);
            return data;
        }
      
        #endregion

        #region Check errors

        public override string GetErrorMsg(string id)
        {
            // All error and warning messages are consolidated for AllErrors and AllWarnings here:
            StringBuilder str = new StringBuilder();
            foreach (Tuple<CyInterruptMsgSource, CyDcProcessor, string> tuple in GetErrorMsgData(id))
            {
                str.AppendLine(tuple.Item3);
            }
            return str.ToString();
        }

        public List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> GetErrorMsgData(string id)
        {
            List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> msgs;
            if (m_errorMap.TryGetValue(id, out msgs))
            {
                return msgs;
            }
            // A fresh empty list is returned when there are no messages, so adding to it does not
            // affect the model. A list that is found is the live one.
            return new List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>();
        }

        public List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> GetWarningMsg(string guidPath)
        {
            List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> msgs;
            if (m_warningMap.TryGetValue(guidPath, out msgs))
            {
                return msgs;
            }
            return new List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>();
        }

        public List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> GetInfoMsg(string id)
        {
            List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> msgs;
            if (m_infoMap.TryGetValue(id, out msgs))
            {
                return msgs;
            }
            return new List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>>();
        }

        protected override void UpdateErrors()
        {
            UpdateErrors(GetInterruptData());
        }

        /// <summary>
        /// This runs when we start on first time, and after that, after every 'fit' occurs.
        /// </summary>
        protected void UpdateErrors(Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> dict)
        {
            // Usage and placement (Main_RW_5_301)
            HashSet<string> foundAlreadyPlaced = new HashSet<string>();
            HashSet<int> vectorCollection = new HashSet<int>();
            HashSet<int> collisions = new HashSet<int>();
            HashSet<string> deepSleepViolated = new HashSet<string>();
            int validInterruptNumber = INTERRUPT_NUMBER_UNKNOWN;

            // Clear out previous sets of error data, notices, and premptively dirty:
            // if no one else dirtied us we might get away with no leaks (never change instance).
            m_errorMap.Clear();
            m_warningMap.Clear();
            m_infoMap.Clear();
            NoticeSet.Purge(null, null, null);

            // Check for errors and publish to global list.
            // NOTE: This is an exhaustive, full-scale O(N^2) analysis, as we are only
            // doing this for relatively small numbers of injections (<= 30).
            foreach (CyDcProcessor processor in DWRMgr.SelectedDevice.UsableProcessors)
            {
                Tuple<int, int> deepSleepRange = GetDeepSleepRange(processor);
                CyPriorityInfo priorityInfo = GetPriorityInfo(processor);

                // Only necessary for Pass-2 checking.
                vectorCollection.Clear();
                collisions.Clear();

                // Validate Pass-1: emit self-errors
                foreach (string guidPath in InstIDs)
                {
                    CyInterruptData data = GetInterruptData(dict, processor, guidPath);
                    CyInst inst = GetInstance(guidPath);

                    if (data.Assigned)
                    {
                        // Premptively submit a nonmodal piece of information identdifying the evaluated
                        // interrupt. All information will be consolidated into a single Notice.
                        if (!foundAlreadyPlaced.Contains(guidPath))
                        {
                            foundAlreadyPlaced.Add(guidPath);
                        }
                        else
                        {
                            // inform the user that the same instGuidPath (with same location constraints) were placed in different processors.
                            List<CyDocLoc> errors = new List<CyDocLoc>();
                            errors.Add(DWRMgr.CreateDocLoc(ResourceLocalizedName, guidPath, inst.HierName));
                            CyStsMsg err = fit.IsrMappedToMultipleCores(NoticeSet, CyResourceModel.GetProjectId(this), this, errors, inst.HierName);
                            // Info -- do not consider it an error since the fitter is not going to generate an error
                            AddInfo(guidPath, processor, CyInterruptMsgSource.OTHER, err.MsgSummary);
                        }

                        // Validate Priority (bookkeeping details are too many to track).
                        int priority = data.Priority.Priority;
                        // Priority bounds are inclusive. For example, with Minimum 0 and Maximum
                        // 3, a priority of 4 or -1 is an error.
                        if (priority < priorityInfo.Minimum || priorityInfo.Maximum < priority)
                        {
                            List<CyDocLoc> errors = new List<CyDocLoc>();
                            errors.Add(DWRMgr.CreateDocLoc(ResourceLocalizedName, guidPath, inst.HierName));
                            CyStsMsg err = fit.PriorityOutOfRange(NoticeSet, CyResourceModel.GetProjectId(this), this, errors, priority, priorityInfo.Minimum, priorityInfo.Maximum);
                            AddError(guidPath, processor, CyInterruptMsgSource.PRIORITY, err.MsgSummary);
                        }

                        // Validate Vector only if the slot was assigned
                        if (data.Vector != CyInterruptModel.DWR_DATA_VALUE_VECTOR_UNKNOWN)
                        {
                            // Slot to instGuidPath maps for mapping collision detection
                            if (!vectorCollection.Contains(data.Vector))
                            {
                                vectorCollection.Add(data.Vector);
                            }
                            else
                            {
                                collisions.Add(data.Vector);
                            }
                        }

                        # region Deep sleep related error checking

                        //Only error cases, the others are solely up to the fitter and *.ld, which we don't have access to in the customizer.
                        //Range [-99,-99] means that the processor doesn't have deepsleep.
                        //hardware/cortex_m0p/template_cy8c4100/isr.cysym models this interrupt serviceability behavior.
                        bool componentInstanceRequestsDeepSleep = DoesComponentInstRequestDeepSleep(guidPath);

                        // Validations that are dependent on deep sleep
                        if (componentInstanceRequestsDeepSleep)
                        {
                            // If we haven't seen the instance and it is deep sleep required error
                            if (!deepSleepViolated.Contains(guidPath))
                            {
                                // check - fitter determined interrupt number
                                int interruptNumber = GetInterruptNumber(inst);
                                // The interrupt number comes from the fitter, not from the stored
                                // vector, so this check only fires after a fit. -1 means not yet
                                // known and is skipped.
                                validInterruptNumber = interruptNumber;
                                if (validInterruptNumber != INTERRUPT_NUMBER_UNKNOWN && !IsInterruptNumberDeepSleepCapable(validInterruptNumber))
                                {
                                    CyDocLoc[] errors = { DWRMgr.CreateDocLoc(ResourceLocalizedName, guidPath, inst.HierName) };
                                    CyStsMsg err = fit.IsrNumberNoDeepSleep(NoticeSet, CyResourceModel.GetProjectId(this), this, errors, inst.HierName, validInterruptNumber);
                                    AddError(guidPath, processor, CyInterruptMsgSource.OTHER, err.MsgSummary);
                                    deepSleepViolated.Add(guidPath);
                                    // This skips the rest of Pass 1 for this instance on this
                                    // processor. It has already been recorded as seen in
                                    // foundAlreadyPlaced and its priority has been checked.
                                    // Because it is added to deepSleepViolated, it is reported
                                    // once across all processors.
                                    continue;
                                }
                            }

                            //note when fitter handles the case, this compile error should never be found
                            if (!DoesFitterPlaceVector(processor))
                            {
                                // check - validInterruptNumber: code section case
                                if (data.Vector != CyInterruptModel.DWR_DATA_VALUE_VECTOR_UNKNOWN)
                                {
                                    // The range is inclusive. The base default of [-99,-99] makes
                                    // any real slot fall outside it.
                                    if (data.Vector < deepSleepRange.Item1 || data.Vector > deepSleepRange.Item2)
                                    {
                                        CyDocLoc[] errors = { DWRMgr.CreateDocLoc(ResourceLocalizedName, guidPath, inst.HierName) };
                                        CyStsMsg err = fit.IsrNoDeepSleep(NoticeSet, CyResourceModel.GetProjectId(this), this, errors, inst.HierName, data.Vector, processor.DisplayName, deepSleepRange.Item1, deepSleepRange.Item2);
                                        AddError(guidPath, processor, CyInterruptMsgSource.VECTOR, err.MsgSummary);
                                    }
                                }
                            }

                            # endregion
                        }
                    }
                }

                // Validate Pass-2: combined checking among all there injections.
                foreach (string id in InstIDs)
                {
                    CyInst inst = GetInstance(id);
                    CyInterruptData data = GetInterruptData(dict, processor, id);
                    // Mapping collisions
                    if (data.Vector != CyInterruptModel.DWR_DATA_VALUE_VECTOR_UNKNOWN && collisions.Contains(data.Vector))
                    {
                        List<CyDocLoc> errors = new List<CyDocLoc>();
                        errors.Add(DWRMgr.CreateDocLoc(ResourceLocalizedName, id, inst.HierName));
                        CyStsMsg err = fit.IsrMappedToVectorAlreadyTaken(NoticeSet, CyResourceModel.GetProjectId(this), this, errors, inst.HierName, data.Vector.ToString(), processor.ToString());
                        AddError(id, processor, CyInterruptMsgSource.VECTOR, err.MsgSummary);
                    }
                }
            }
            // Consolidate all messages for Instruct from the resources that were not mapped
            foreach (string id in InstIDs)
            {
                if (!foundAlreadyPlaced.Contains(id))
                {
                    CyInst inst = GetInstance(id);
                    List<CyDocLoc> errors = new List<CyDocLoc>();
                    errors.Add(DWRMgr.CreateDocLoc(ResourceLocalizedName, id, inst.HierName));
                    CyStsMsg err = fit.IsrNotMappedToACore(NoticeSet, CyResourceModel.GetProjectId(this), this, errors, inst.HierName);
                    // Info -- chose to not to count as an error because the fitter is not going to generated one for this either, saving it for the compiler.
                    AddInfo(id, null, CyInterruptMsgSource.OTHER, err.MsgSummary);
                }
            }
        }

        public int NumInterruptsUsed
        {
            get { return InstIDsCount; }
        }

        public CyPriorityInfo GetPriorityInfo(CyDcProcessor processor)
        {
            return m_priorityInfo[processor];
        }

        public CyInterruptData GetInterruptData(CyDcProcessor processor, string id)
        {
            CyInterruptData rtnData = null;
            CyDictionary<string, CyResourceEntry> storedData = GetStoredData(CyResourceDWRKey.Interrupt);
            CyDictionary<string, CyResourceEntry> irqMcuEntry = GetIrqMcuEntry(storedData, id, processor);
            // When the data has already been placed and user attributes modified.
            if (irqMcuEntry != null)
            {
                // NOTE: since this is instance-keyed, we always have vector, even on dual devices.
                rtnData = GetData(id, processor, irqMcuEntry);
                // Fixups are not recorded until something changes (kind of a waste given we have the port placer...)
                if (rtnData.Vector == CyInterruptModel.DWR_DATA_VALUE_VECTOR_UNKNOWN)
                {
                    int vector = GetVector(processor, id);
                    if (vector != CyInterruptModel.DWR_DATA_VALUE_VECTOR_UNKNOWN)
                    {
                        rtnData = new CyInterruptData(id, rtnData.Assigned, rtnData.Priority, vector);
                    }
                }
            }
            else // When this instance was just placed
            {
                rtnData = CreateNewInterruptData(processor, id);
            }
            return rtnData;
        }

        public Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> GetInterruptData()
        {
            CyDictionary<string, CyResourceEntry> storedData = GetStoredData(CyResourceDWRKey.Interrupt);
            return GetInterruptData(storedData, InstIDs);
        }

        public CyInterruptData GetInterruptData(Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> dict, CyDcProcessor processor, string id)
        {
            Dictionary<CyDcProcessor, CyInterruptData> processors;
            if (dict.TryGetValue(id, out processors))
            {
                CyInterruptData rtnData = null;
                if (processors.TryGetValue(processor, out rtnData))
                {
                    return rtnData;
                }
            }
            // An unknown id or processor yields freshly built default data instead of null, so
            // callers can always read Assigned, Priority and Vector.
            return CreateNewInterruptData(processor, id);
        }

        public void SetPriority(CyDcProcessor processor, string id, CyPriority priority)
        {
            SetEntry(processor, id, DWR_DATA_KEY_PRIORITY, priority.IsDefault ? "Default" : priority.Priority.ToString());
        }

        public void SetVector(CyDcProcessor processor, string id, int vector)
        {
            // A fitter-placed vector is never stored from the UI, and the call is silently
            // ignored.
            if (DoesFitterPlaceVector(processor))
            {
                return;
            }
            SetEntry(processor, id, DWR_DATA_KEY_VECTOR, vector.ToString());
        }

        public void SetAssigned(CyDcProcessor processor, IEnumerable<string> ids, bool assigned)
        {
            string assigner = assigned.ToString();
            CyDictionary<string, CyResourceEntry> storedData = GetStoredData(CyResourceDWRKey.Interrupt);
            Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> dict = GetInterruptData(storedData, InstIDs);
            bool changed = false;
            foreach (string id in ids)
            {
                // For user-placed vectors, assigning an interrupt that is unassigned or has no
                // slot first gives it a slot from GetUnassignedVector. The working dict is updated
                // as well, so the next id in the same call sees this slot as taken.
                if (!DoesFitterPlaceVector(processor))
                {
                    if (assigned)
                    {
                        // Check to see if it's of unknown vector.
                        CyInterruptData data = GetInterruptData(dict, processor, id);
                        if (!data.Assigned || data.Vector == CyInterruptModel.DWR_DATA_VALUE_VECTOR_UNKNOWN)
                        {
                            //Get the slot number of *.ld
                            int vector = GetUnassignedVector(dict, processor, IsInterruptDeepSleepCapable(id));
                            if (SetEntry(processor, id, DWR_DATA_KEY_VECTOR, vector.ToString(), storedData))
                            {
                                changed = true;
                            }
                            SetInterruptData(dict, processor, id, new CyInterruptData(data.InstID, true, data.Priority, vector));
                        }
                    }
                }
                // The assigned flag is written for every id, including fitter-placed ones. All
                // changes go into one storedData and are saved once at the end.
                if (SetEntry(processor, id, DWR_DATA_KEY_ASSIGNED, assigner, storedData))
                {
                    changed = true;
                }
            }

            if (changed)
            {
                Dictionary<string, string> instGuidsToHierNames = GetAllInstGuidsToHierNames();
                SetDataInDWRMgr(CyResourceDWRKey.Interrupt, storedData, instGuidsToHierNames);
            }
        }

        public virtual Tuple<int, int> GetNumVectorsAndUsed(CyDcProcessor processor)
        {
            // The count is of assigned interrupts on this processor. The second value is the
            // device-wide vector count, which is the same for every processor.
            int numVectorsUsed = 0;
            Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> dict = GetInterruptData();
            foreach (string id in dict.Keys)
            {
                CyInterruptData data = GetInterruptData(dict, processor, id);
                if (data.Assigned)
                {
                    numVectorsUsed++;
                }
            }
            return new Tuple<int, int>(numVectorsUsed, DWRMgr.SelectedDevice.DeviceParams.NumInterruptVectors);
        }

        public IList<CyDcProcessor> UsableProcessors
        {
            get { return DWRMgr.SelectedDevice.UsableProcessors; }
        }

        /// <summary>
        /// Need for chart display per-processor (Main_5.301)
        /// </summary>
        /// <param name="processor"></param>
        /// <returns></returns>
        public virtual Tuple<int, int> GetSlotRange(CyDcProcessor processor)
        {
            // Start index = 0;
            // End index = device's total number of vector(=NumInterruptVectors) - 1
            // For example, NumInterruptVectors = 32 for '49jj
            return Tuple.Create(0, DWRMgr.SelectedDevice.DeviceParams.NumInterruptVectors - 1);
        }

        /// <summary>
        /// Need for chart display per-processor (Main_5.301)
        /// A tuple containing the lowest and highest indices (inclusive) into a device-specific 
        /// table of interrupt vectors for a specific CPU implementation, or [-99,-99] if
        /// no deepsleep interrupts are present.
        /// </summary>
        /// <param name="processor"></param>
        /// <returns></returns>
        public virtual Tuple<int, int> GetDeepSleepRange(CyDcProcessor processor)
        {
            return Tuple.Create(-99, -99);
        }

        #endregion

        #region IGarreTecInterruptQuery Members

        public bool IsDeepSleepCapable(CyDcProcessor processor, int slot)
        {
            Tuple<int, int> deepSleepRange = GetDeepSleepRange(processor);
            // Both ends are inclusive. For example, with a range of (0, 7), slot 7 is capable and
            // slot 8 is not.
            return deepSleepRange.Item1 <= slot && slot <= deepSleepRange.Item2;
        }

        /// <summary>
        /// For interrupt usage provider (DRC)
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public bool IsInterruptNumberDeepSleepCapable(int slot)
        {
            CyDcProcessor mainProc = GetMainProcessor(DWRMgr.SelectedDevice);
            // With no processor on the die that lets the fitter place vectors there is no main
            // processor, so nothing is deep-sleep capable.
            return mainProc != null && IsDeepSleepCapable(mainProc, slot);
        }

        public Tuple<int, int> GetInterruptNumberDeepSleepRange()
        {
            CyDcProcessor mainProc = GetMainProcessor(DWRMgr.SelectedDevice);
            return (mainProc == null) ? null : GetDeepSleepRange(mainProc);
        }

        private bool DoesComponentInstRequestDeepSleep(string instGuid)
        {
            CyInst inst = GetInstance(instGuid);
            if (inst == null)
            {
                return false;
            }

            const string PARAM_NAME = CyInterruptModel.PARAM_NAME_DEEPSLEEP_REQUIRED;
            CyRsltOrErr<string> deepSleepAttrValue = inst.GetParamValue<string>(PARAM_NAME);
            // Only the exact string "1" counts as requiring deep sleep; a missing parameter or any
            // other value means it is not required.
            return deepSleepAttrValue.IsOk && deepSleepAttrValue.Value == "1";
        }

        internal bool IsInterruptLineDeepSleepCapable(string id)
        {
            CyInst inst = GetInstance(id);
            int interruptNumber = GetInterruptNumber(inst);
            return IsInterruptNumberDeepSleepCapable(interruptNumber);
        }

        /// <summary>
        /// Determines the DeepSleep capability of a given interrupt instance. If the interrupt number
        /// is not yet known (before Fit) we determine the capability based merely on whether or not
        /// the isr component instance claims that it requires deepsleep support.
        /// </summary>
        /// <param name="instName"></param>
        /// <returns></returns>
        internal bool IsInterruptDeepSleepCapable(string instGuid)
        {
            CyInst inst = GetInstance(instGuid);
            int interruptNumber = GetInterruptNumber(inst);
            // Before a fit, capability falls back to what the instance requests. After a fit, the
            // fitter's number decides, even if the instance requested deep sleep.
            if (interruptNumber == INTERRUPT_NUMBER_UNKNOWN)
            {
                return DoesComponentInstRequestDeepSleep(instGuid);
            }
            return IsInterruptNumberDeepSleepCapable(interruptNumber);
        }

        protected CyDcProcessor GetMainProcessor(ICyDcDevice device)
        {
            CyDcProcessor mainProc = null;
            foreach (CyDcProcessor proc in device.HardwareDie.AllProcessors)
            {
                // The main processor is the first one on the die whose vectors are fitter-placed;
                // it is not necessarily the first in the list.
                if (DoesFitterPlaceVector(proc))
                {
                    mainProc = proc;
                    break;
                }
            }
            return mainProc;
        }

        #endregion
        #endregion

    }
}

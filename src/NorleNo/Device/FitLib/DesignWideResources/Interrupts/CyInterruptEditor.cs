/*
 * Shows interrupt instances as rows of a table view, with an instance name, an IRQ number and, for
 * each usable processor, enable, priority and vector (slot) columns. Edits in the table arrive
 * through three table-view events and go straight to the resource model's setters. Row values are
 * read back from a lazily built cache of per-instance, per-processor interrupt data, and that
 * cache is replaced on every data refresh. Model messages become cell error styles or
 * instance-name tooltip text, and slot and IRQ number cells also report deep sleep wakeup
 * capability through a custom message type and text.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Text;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Interrupts
{
    public class CyInterruptEditor : CyDWRTVEditor<CyInterruptModel, CyInterruptTV>
    {
        public CyInterruptEditor(ICyResourceEditorMgr dwrMgr,  WellaTo fwk) : 
                   base(dwrMgr, fwk, CyResourceType.Interrupt, new CyInterruptTV())
        {
            // The cache is given a Lazy before the table is initialised and filled, so the first
            // read of m_dataCache finds one; UpdateData(false) then replaces it again.
            ClearDataCache();

			DwrTv.Init(ResModel);
			DwrTv.IrqEnabledChanged += DwrTv_EnabledChanged;
			DwrTv.IrqPriorityChanged += DwrTv_PriorityChanged;
			DwrTv.IrqSlotChanged += DwrTv_SlotChanged;
			UpdateData(false);
		}
		/// <summary>
		/// The three handlers are detached only on an explicit dispose, so the table view no longer
		/// keeps references to this editor.
		/// </summary>
		protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                DwrTv.IrqEnabledChanged -= DwrTv_EnabledChanged;
                DwrTv.IrqPriorityChanged -= DwrTv_PriorityChanged;
                DwrTv.IrqSlotChanged -= DwrTv_SlotChanged;
            }

            base.Dispose(wasUser);
        }

        protected override IEnumerable<string> Ids
        {
            get
            {
                return ResModel.InstIDs;
            }
        }

        /// <summary>
        /// Replacing the Lazy before the base refresh means the model's interrupt data is fetched
        /// again on the first read of Value after a refresh, instead of served from the previous
        /// build.
        /// </summary>
        protected override void UpdateData(bool checkForDataRemoval)
        {
            ClearDataCache();
            base.UpdateData(checkForDataRemoval);
        }

        /// <summary>
        /// Nothing is fetched here: ResModel.GetInterruptData runs only when some member first
        /// reads m_dataCache.Value.
        /// </summary>
        private void ClearDataCache()
        {
            m_dataCache = new Lazy<Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>>>(ResModel.GetInterruptData);
        }

        private void DwrTv_SlotChanged(object sender, CyInterruptChangedEventArgs e)
        {
            ResModel.SetVector(e.Processor, e.Id, e.Slot);
        }

        private void DwrTv_PriorityChanged(object sender, CyInterruptChangedEventArgs e)
        {
            ResModel.SetPriority(e.Processor, e.Id, e.Priority);
        }

        private void DwrTv_EnabledChanged(object sender, CyInterruptChangedEventArgs e)
        {
            // SetAssigned takes a collection of ids, so the single edited id is wrapped in a
            // one-element array.
            ResModel.SetAssigned(e.Processor, new[] { e.Id }, e.Enabled);
        }

        /// <summary>
        /// Fills one row keyed by column name; the per-processor keys come from
        /// CyInterruptTV.CreateColumnNameFromBase so they match the table's columns. The dictionary
        /// indexers throw if the id or a usable processor is missing from the cache.
        /// </summary>
        protected override void GetIdInfo(string id, Dictionary<string, object> info)
        {
            Dictionary<CyDcProcessor, CyInterruptData> dataMap = m_dataCache.Value[id];

            CyInst inst = ResModel.GetInstance(id);
            info["InstanceName"] = inst.HierName;
            // The IRQ number is shown only when the model reports it known, otherwise a resource
            // string stands in its place.
            info["IrqNumber"] = ResModel.IsInterruptNumberKnown(inst) ? ResModel.GetInterruptNumber(inst).ToString() : ralrilor.UnassignedBuildRequired;

            foreach (CyDcProcessor p in ResModel.UsableProcessors)
            {
                CyInterruptData data = dataMap[p];

                //Enabled
                var key = CyInterruptTV.CreateColumnNameFromBase(p, "Enable");
                info[key] = data.Assigned;

                //Priority
                key = CyInterruptTV.CreateColumnNameFromBase(p, "Priority");
                // Enable holds a bool, while priority and slot hold strings; an unassigned
                // interrupt shows false in the enable column and "--" in both priority and slot.
                info[key] = data.Assigned ? data.Priority.Priority.ToString() : NOT_APPLICABLE;

                //Vector
                key = CyInterruptTV.CreateColumnNameFromBase(p, "Slot");
                info[key] = data.Assigned ? data.Vector.ToString() : NOT_APPLICABLE;
            }
        }

        protected override void UpdateErrorsFromModel()
        {
            // Styles from the previous pass are cleared first so that errors no longer reported by
            // the model do not stay on their cells.
            DwrTv.ClearAllErrorStyles();
            base.UpdateErrorsFromModel();
            // Bounds updates are suspended for the whole loop and resumed once at the end, so the
            // many SetErrorStyle calls are batched.
            DwrTv.SuspendBoundsUpdates();
            foreach (string id in ResModel.InstIDs)
            {
                List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> msgs = ResModel.GetErrorMsgData(id);

                foreach (Tuple<CyInterruptMsgSource, CyDcProcessor, string> msgData in msgs)
                {
                    CyInterruptMsgSource errSrc = msgData.Item1;
                    CyDcProcessor proc = msgData.Item2;
                    string msg = msgData.Item3;
                    string col = null;

                    // Only vector and priority messages map to a cell, in the column of the
                    // processor the message names; OTHER messages get no cell style but still
                    // appear in the instance-name text built by GetErrorMsg.
                    switch (errSrc)
                    {
                        case CyInterruptMsgSource.VECTOR:
                            col = CyInterruptTV.CreateColumnNameFromBase(proc, "Slot");
                            break;
                        case CyInterruptMsgSource.PRIORITY:
                            col = CyInterruptTV.CreateColumnNameFromBase(proc, "Priority");
                            break;
                        case CyInterruptMsgSource.OTHER:
                            break;
                    }

                    if (col != null)
                    {
                        DwrTv.SetErrorStyle(id, col, msg);
                    }
                }
            }
            DwrTv.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Only the instance-name column gets error text: every model message for the id, whatever
        /// its source or processor, one per line. Other columns return an empty string, and unlike
        /// the warning and info methods the base text is not added.
        /// </summary>
        protected override string GetErrorMsg(string id, string colName)
        {
            StringBuilder builder = new StringBuilder();

            if (colName == "InstanceName")
            {
                List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> msgs = ResModel.GetErrorMsgData(id);

                foreach (Tuple<CyInterruptMsgSource, CyDcProcessor, string> msgData in msgs)
                {
                    builder.AppendLine(msgData.Item3);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Combines model warnings with the base warning text; Trim drops the trailing newline from
        /// AppendLine and the blank line left when either part is empty.
        /// </summary>
        protected override string GetWarningMsg(string id, string colName)
        {
            StringBuilder builder = new StringBuilder();

            if (colName == "InstanceName")
            {
                List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> msgs = ResModel.GetWarningMsg(id);

                foreach (Tuple<CyInterruptMsgSource, CyDcProcessor, string> msgData in msgs)
                {
                    builder.AppendLine(msgData.Item3);
                }
            }
            builder.AppendLine(base.GetWarningMsg(id, colName));

            return builder.ToString().Trim();
        }

        /// <summary>
        /// Built the same way as the warning text, from the model's info messages plus the base
        /// info text.
        /// </summary>
        protected override string GetInfoMsg(string id, string colName)
        {
            StringBuilder builder = new StringBuilder();

            if (colName == "InstanceName")
            {
                List<Tuple<CyInterruptMsgSource, CyDcProcessor, string>> msgs = ResModel.GetInfoMsg(id);

                foreach (Tuple<CyInterruptMsgSource, CyDcProcessor, string> msgData in msgs)
                {
                    builder.AppendLine(msgData.Item3);
                }
            }
            builder.AppendLine(base.GetInfoMsg(id, colName));

            return builder.ToString().Trim();
        }

        /// <summary>
        /// Returns null for columns other than slot and IRQ number and for the NOT_CAPABLE state; a
        /// capable cell uses the shared DeepSleepWakeup type, and a capable vector taken by a
        /// non-deep-sleep interrupt is flagged as Info.
        /// </summary>
        protected override CyTableViewCell.CyErrType GetCustomMsgType(string id, string colName)
        {
            CyTableViewCell.CyErrType retVal = null;
            CyDeepSleepInfo info = GetDeepSleepInfo(id, colName);

            if (info != null)
            {
                switch (info.State)
                {
                    case CyDeepSleepInfo.CyDeepSleepState.CAPABLE:
                        retVal = DeepSleepWakeup;
                        break;
                    case CyDeepSleepInfo.CyDeepSleepState.BURNING_CAPABLE_SLOT:
                        retVal = CyTableViewCell.CyErrType.Info;
                        break;
                    default:
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Text follows the same states as GetCustomMsgType. For example, a range of (2, 5) on a
        /// slot column gives "Deep sleep wakeup capable (vectors 2 - 5).", and on the IRQ number
        /// column "Deep sleep wakeup capable (2 - 5)."; NOT_CAPABLE and unmatched columns give an
        /// empty string.
        /// </summary>
        protected override string GetCustomMsg(string id, string colName)
        {
            string retVal = string.Empty;
            CyDeepSleepInfo info = GetDeepSleepInfo(id, colName);

            if (info != null)
            {
                switch (info.State)
                {
                    case CyDeepSleepInfo.CyDeepSleepState.CAPABLE:
                        string str = (colName == "IrqNumber") ?
                                     "Deep sleep wakeup capable ({0} - {1})." :
                                     "Deep sleep wakeup capable (vectors {0} - {1}).";
                        retVal = string.Format(str,
                                               info.DeepSleepRange.Item1,
                                               info.DeepSleepRange.Item2);
                        break;
                    case CyDeepSleepInfo.CyDeepSleepState.BURNING_CAPABLE_SLOT:
                        retVal = string.Format("Deep sleep wakeup capable vector ({0} - {1}) used for non deep sleep interrupt.",
                                               info.DeepSleepRange.Item1,
                                               info.DeepSleepRange.Item2);
                        break;
                    default:
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns null when the column is neither a processor's slot column nor the IRQ number
        /// column.
        /// </summary>
        private CyDeepSleepInfo GetDeepSleepInfo(string id, string colName)
        {
            CyDeepSleepInfo retVal = null;

            // EndsWith is only a quick filter; the loop then needs an exact match with a usable
            // processor's slot column, and stops at the first match.
            if (colName.EndsWith("Slot"))
            {
                foreach (CyDcProcessor p in ResModel.UsableProcessors)
                {
                    string slotCol = CyInterruptTV.CreateColumnNameFromBase(p, "Slot");
                    if (slotCol == colName)
                    {
                        Tuple<int, int> deepSleepRange = ResModel.GetDeepSleepRange(p);

                        var dataMap = m_dataCache.Value[id];
                        CyInterruptData data = dataMap[p];
                        // A vector counts as capable only when the interrupt is assigned on that
                        // processor and the model says that vector number is deep sleep capable.
                        // The interrupt's own capability then decides between CAPABLE and
                        // BURNING_CAPABLE_SLOT.
                        bool deepSleepCapableVector = data.Assigned && ResModel.IsDeepSleepCapable(p, data.Vector);
                        if (deepSleepCapableVector)
                        {
                            bool isDeepSleepCapable = ResModel.IsInterruptDeepSleepCapable(id);

                            retVal = isDeepSleepCapable ?
                                        new CyDeepSleepInfo(deepSleepRange, CyDeepSleepInfo.CyDeepSleepState.CAPABLE) :
                                        new CyDeepSleepInfo(deepSleepRange, CyDeepSleepInfo.CyDeepSleepState.BURNING_CAPABLE_SLOT);
                        }
                        else
                        {
                            retVal = new CyDeepSleepInfo(deepSleepRange, CyDeepSleepInfo.CyDeepSleepState.NOT_CAPABLE);
                        }
                        break;
                    }
                }
            }
            else if (colName == "IrqNumber")
            {
                // The IRQ number column uses a single device-wide range and checks the instance's
                // interrupt line rather than any processor's vector.
                Tuple<int, int> deepSleepRange = ResModel.GetInterruptNumberDeepSleepRange();
                bool deepSleepCapableAssigned = ResModel.IsInterruptLineDeepSleepCapable(id);

                retVal = deepSleepCapableAssigned ?
                            new CyDeepSleepInfo(deepSleepRange, CyDeepSleepInfo.CyDeepSleepState.CAPABLE) :
                            new CyDeepSleepInfo(deepSleepRange, CyDeepSleepInfo.CyDeepSleepState.NOT_CAPABLE);
            }
            return retVal;
        }

        protected override string GoToLocsColumnName
        {
            get { return "InstanceName"; }
        }

        public override Image ResourceImage
        {
            get { return ralrilor.InterruptImage; }
        }

        #region CyDWRTVEditor
        /// <summary>
        /// Text shown in priority and slot cells of processors where the interrupt is not assigned.
        /// </summary>
        private const string NOT_APPLICABLE = "--";
        #endregion

        #region HelpTopic
        public override string HelpTopic
        {
            get { return "GDE/Interrupt_Editor.htm"; }
        }
        #endregion

        #region CyDwrEditorCreator
        /// <summary>
        /// Being expression-bodied, each read builds a new tuple and creator; each call of the
        /// creator builds a new editor for the given manager and framework.
        /// </summary>
        public static Tuple<string, Image, CyDwrEditorCreator> SetupInfo => new Tuple<string, Image, CyDwrEditorCreator>(ralrilor.Interrupts, ralrilor.InterruptImage, new CyDwrEditorCreator((dwrMgr, fwk) => new CyInterruptEditor(dwrMgr, fwk)));
        #endregion

        #region Member
        /// <summary>
        /// Keyed first by instance id, then by processor; read by GetIdInfo and GetDeepSleepInfo
        /// and replaced by ClearDataCache.
        /// </summary>
        private Lazy<Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>>> m_dataCache;
        #endregion

        #region CyDeepSleepInfo
        /// <summary>
        /// Carries the deep sleep range used for message text together with the state chosen by
        /// GetDeepSleepInfo.
        /// </summary>
        private class CyDeepSleepInfo
        {
            public enum CyDeepSleepState
            {
                CAPABLE,
                NOT_CAPABLE,
                /// <summary>
                /// A deep sleep capable vector is assigned to an interrupt that the model does not
                /// report as deep sleep capable.
                /// </summary>
                BURNING_CAPABLE_SLOT
            }
            public readonly Tuple<int, int> DeepSleepRange;
            public readonly CyDeepSleepState State;
            public CyDeepSleepInfo(Tuple<int, int> deepSleepRange, CyDeepSleepState state)
            {
                DeepSleepRange = deepSleepRange;
                State = state;
            }
        }
        #endregion

        #region DeepSleepWakeup
        /// <summary>
        /// A single shared message type, so every capable cell of every editor instance uses the
        /// same instance and image.
        /// </summary>
        public static readonly CyTableViewCell.CyErrType DeepSleepWakeup = new CyTableViewCell.CyErrType("Deep Sleep Wakeup", CyCmBaseResources.DeepSleepImage);
        #endregion
    }
}

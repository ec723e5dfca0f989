/*
 * Provides the DMA resource editor on top of a generic table-view editor base. Two static
 * properties hand out a title, an image and a creator that builds the editor with the priority
 * column either read-only or editable. Construction fills the grid, then subscribes to the grid's
 * double-click and priority-change events, and Dispose unsubscribes them. Row contents for each
 * instance id are read from the model through GetIdInfo, and priority edits made in the grid flow
 * back to the model through SetPriority.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using NorleNo.Device.FitLib.DesignWideResources.Resources;


namespace NorleNo.Device.FitLib.DesignWideResources.DMA
{
    public class CyDMAEditor : CyDWRTVEditor<CyDMAModel, CyDMATV>
    {       
        public static Tuple<String, Image, CyDwrEditorCreator> SetupInfoReadonly
        {
            get
            {
                return new Tuple<String, Image, CyDwrEditorCreator>(
                    ralrilor.DMA, 
                    ralrilor.DMAImage, 
                    (dwrMgr, fwk) => new CyDMAEditor(dwrMgr, fwk, false));
            }
        }

        public static Tuple<String, Image, CyDwrEditorCreator> SetupInfoEditable
        {
            get
            {
                return new Tuple<String, Image, CyDwrEditorCreator>(
                    ralrilor.DMA, 
                    ralrilor.DMAImage, 
                    (dwrMgr, fwk) => new CyDMAEditor(dwrMgr, fwk, true));
            }
        }

        /// <summary>
        /// The flag only decides whether the grid's priority column is editable; the protected
        /// constructor lets a caller supply a ready-made grid instead.
        /// </summary>
        private CyDMAEditor(ICyResourceEditorMgr dwrMgr, WellaTo framework, bool priorityEditable)
            : this(dwrMgr, framework, new CyDMATV(priorityEditable))
        {
        }

        protected CyDMAEditor(ICyResourceEditorMgr dwrMgr, WellaTo framework, CyDMATV tv)
            : base(dwrMgr, framework, CyResourceType.DMA, tv, ralrilor.DMAEmptyMessage)
        {
            // The handlers are attached only after the initial fill, so nothing raised while
            // loading can reach DwrDgv_PriorityChanged.
            InitializeData();

            DwrTv.RowDoubleClicked += DwrDgv_RowDoubleClicked;
            DwrTv.PriorityChanged += DwrDgv_PriorityChanged;
        }

        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                DwrTv.RowDoubleClicked -= DwrDgv_RowDoubleClicked;
                DwrTv.PriorityChanged -= DwrDgv_PriorityChanged;
            }
            base.Dispose(wasUser);
        }

        private void InitializeData()
        {
            // ReplacePriorities stores the list that CreateRow copies into each new combo cell, so
            // it must run before UpdateData builds the rows.
            DwrTv.SuspendUpdates();
            DwrTv.ReplacePriorities(ResModel.PriorityInfo.GetValidPriorities());
            UpdateData(false);
            DwrTv.ResumeUpdates();
            UpdateErrors();
        }

        protected override IEnumerable<string> Ids
        {
            get { return ResModel.InstIDs; }
        }

        protected override void GetIdInfo(string id, Dictionary<string, object> info)
        {
            var inst = ResModel.GetInstance(id);
            var priority = ResModel.GetPriority(id);

            // An unknown priority and a channel of -1 both show the same unassigned text, and
            // CyDMATV.PriorityComparer matches that exact string to sort such rows first.
            info.Add(CyDMATV.PriorityColName, priority.IsUnknown ? ralrilor.UnassignedBuildRequired : priority.ToString());
            info.Add(CyDMATV.ComponentNameColName, inst.HierName);

            var chanNum = ResModel.GetChannelValue(id);
            info.Add(CyDMATV.ChannelNumColName, chanNum == -1 ? ralrilor.UnassignedBuildRequired : chanNum.ToString());
        }

        protected override string GetErrorMsg(string id, string colName)
        {
            // Only the priority column carries an error message; every other column reports an
            // empty string.
            switch (colName)
            {
                case CyDMATV.PriorityColName:
                    return ResModel.GetErrorMsg(id);
                default:
                    return String.Empty;
            }
        }

        public override Image ResourceImage
        {
            get { return ralrilor.DMAImage; }
        }

        public override string HelpTopic
        {
            get { return "GDE/DMA_Editor.htm"; }
        }

        protected override string GoToLocsColumnName
        {
            get
            {
                return CyDMATV.PriorityColName;
            }
        }

        private void DwrDgv_PriorityChanged(object sender, CyInstPriorityEventArgs e)
        {
            // Passes the user's choice to the model, keyed by the instance id of the edited row.
            ResModel.SetPriority(e.InstanceGuid, e.Priority);
        }

        private void DwrDgv_RowDoubleClicked(object sender, CyDWRTVEventArgs e)
        {
            // A double-click on an editable cell, such as the priority combo, is left to that
            // cell; anywhere else it jumps to the instance in the schematic and then raises the
            // configure command.
            if (!e.EditableCellClicked)
            {
                GoToInstInSchematic(ResModel.GetInstance(e.Id));
                Framework.RaiseCommand(CyInstShape.ConfigureId);
            }
        }
    }
}

/*
 * Abstract editor that shows a design-wide resource as a table view inside a fill-docked panel,
 * and swaps in a centered message control when there are no rows and an empty-display message was
 * given. Subclasses supply the row ids, the cell values for each id, and messages for each cell.
 * UpdateData pushes the values into the table and UpdateErrors pushes the cell annotations. Model
 * refreshes run on the application's UI thread, between SuspendUpdates and ResumeUpdates.
 * m_display records which control is in the panel, so asking for the same view again does not
 * rebuild it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;



namespace NorleNo.Device.FitLib.DesignWideResources
{
    public abstract class CyDWRTVEditor<T, D> : CyResourceEditor<T> where T : class, ICyResourceModel
                                                                    where D : CyDWRIDTV
    {
        private enum Display
        {
            EmptyControl,
            DGV,
            ElabErr,
        };

        private WellaTo m_framework;
        private D m_tv;
        private Panel m_displayedPanel;
        private string m_emptyDisplayMessage;
        /// <summary>
        /// Starts at its default, EmptyControl, which is why the constructor passes
        /// initializing=true: otherwise ShowEmptyControl would see EmptyControl already set and
        /// leave the panel empty.
        /// </summary>
        private Display m_display;
        private CyCenteredTextControl m_emptyControl;

        protected CyDWRTVEditor(ICyResourceEditorMgr dwrMgr, WellaTo framework, CyResourceType type, D dgv)
            : this(dwrMgr, framework, type, dgv, string.Empty)
        {
        }

        /// <summary>
        /// Sets up the columns before any view is shown. A non-empty message makes the panel start
        /// with the message control; a null or empty one makes it start with the table.
        /// </summary>
        protected CyDWRTVEditor(ICyResourceEditorMgr dwrMgr, WellaTo framework, CyResourceType type, D dgv,
                                 string emptyDisplayMessage)
            : base(dwrMgr, type)
        {
            m_framework = framework;
            m_tv = dgv;
            m_tv.SetupColumns();

            m_displayedPanel = CreateDisplayedPanel();
            m_displayedPanel.Dock = DockStyle.Fill;

            m_emptyDisplayMessage = emptyDisplayMessage;
            if (String.IsNullOrEmpty(m_emptyDisplayMessage))
            {
                ShowDGV(true);
            }
            else
            {
                ShowEmptyControl(true);
            }
        }

        /// <summary>
        /// Called from this constructor, so an override runs before the derived class's own
        /// constructor body and cannot rely on fields that body sets.
        /// </summary>
        protected virtual Panel CreateDisplayedPanel()
        {
            return new Panel();
        }

        /// <summary>
        /// The table view is disposed only on an explicit Dispose(true) and is released before the
        /// base disposes.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if(wasUser)
            {
                m_framework = null;
                m_tv.Dispose();
                m_tv = null;
            }
            base.Dispose(wasUser);
        }

        protected WellaTo Framework
        {
            get
            {
                return m_framework;
            }
        }

        protected D DwrTv
        {
            get
            {
                return m_tv;
            }
        }

        /// <summary>
        /// Calls GetIdInfo once per id to fill one shared dictionary, then adds or updates that
        /// row. The dictionary is cleared after each row so values do not carry over. Rows are
        /// counted to choose the view: no ids with a message shows the message; no ids without a
        /// message shows an empty table.
        /// </summary>
        protected virtual void UpdateData(bool checkForDataRemoval)
        {
            int dataRows = 0;
            Dictionary<string, object> itemInfo = new Dictionary<string, object>();

            // Ids is enumerated again by RemoveIdsNotSpecified, so both passes must yield the same
            // set, or rows just added could be removed.
            foreach (string id in Ids)
            {
                GetIdInfo(id, itemInfo);

                DwrTv.UpdateOrAddRowInfo(id, itemInfo);
                itemInfo.Clear();
                ++dataRows;
            }

            if (checkForDataRemoval)
            {
                DwrTv.RemoveIdsNotSpecified(Ids);
            }

            if (ShouldShowEmptyControl && dataRows == 0)
            {
                ShowEmptyControl();
            }
            else
            {
                ShowDGV();
            }
        }

        protected abstract IEnumerable<string> Ids { get; }

        protected abstract void GetIdInfo(string id, Dictionary<string, object> info);

        protected abstract string GetErrorMsg(string id, string colName);

        protected virtual string GetWarningMsg(string id, string colName)
        {
            return string.Empty;
        }

        protected virtual string GetInfoMsg(string id, string colName)
        {
            return string.Empty;
        }

        protected virtual string GetCustomMsg(string id, string colName)
        {
            return string.Empty;
        }

        protected virtual CyTableViewCell.CyErrType GetCustomMsgType(string id, string colName)
        {
            return CyTableViewCell.CyErrType.Error;
        }

        protected abstract string GoToLocsColumnName
        {
            get;
        }

        /// <summary>
        /// For each id and column it asks all four message hooks and applies only the first
        /// non-empty one, in the order error, warning, info, custom. For example, an empty error
        /// with warning "w" sets a warning. If all four are empty, the cell's error text is set to
        /// empty.
        /// </summary>
        protected void UpdateErrors()
        {
            DwrTv.SuspendUpdates();
            foreach (string id in Ids)
            {
                foreach (CyTableViewColumn tvCol in DwrTv.Columns)
                {
                    string errorMsg = GetErrorMsg(id, tvCol.Name);
					string warningMsg = GetWarningMsg(id, tvCol.Name);
                    string infoMsg = GetInfoMsg(id, tvCol.Name);
                    string customMsg = GetCustomMsg(id, tvCol.Name);

                    if (!String.IsNullOrEmpty(errorMsg))
                    {
                        DwrTv.SetCellErrorText(id, tvCol.Name, errorMsg);
                    }
                    else if (!String.IsNullOrEmpty(warningMsg))
                    {
                        DwrTv.SetCellWarningText(id, tvCol.Name, warningMsg);
                    }
                    else if (!String.IsNullOrEmpty(infoMsg))
                    {
                        DwrTv.SetCellInfoText(id, tvCol.Name, infoMsg);
                    }
                    else if (!String.IsNullOrEmpty(customMsg))
                    {
                        DwrTv.SetCellCustomText(id, tvCol.Name, customMsg, GetCustomMsgType(id, tvCol.Name));
                    }
                    else
                    {
                        DwrTv.SetCellErrorText(id, tvCol.Name, String.Empty);
                    }
                }
            }
            DwrTv.ResumeUpdates();
        }


        /// <summary>
        /// Depends only on the message passed to the constructor, not on the virtual
        /// EmptyDisplayMessage. An override can change the text shown but not whether the message
        /// control is used.
        /// </summary>
        protected bool ShouldShowEmptyControl
        {
            get 
            {
                return !String.IsNullOrEmpty(m_emptyDisplayMessage);
            }
        }

        protected virtual string EmptyDisplayMessage
        {
            get { return m_emptyDisplayMessage; }
        }

        /// <summary>
        /// Builds a new message control on each switch. The old one is removed from the panel
        /// before it is disposed, so the panel never holds a disposed control.
        /// </summary>
        private void ShowEmptyControl(bool initializing)
        {
            if(initializing || m_display != Display.EmptyControl)
            {
                CyCenteredTextControl control = new CyCenteredTextControl();
                control.Text = EmptyDisplayMessage;

                m_displayedPanel.Controls.Clear();
                if (m_emptyControl != null)
                {
                    m_emptyControl.Dispose();
                }
                m_emptyControl = control;
                m_displayedPanel.Controls.Add(control);
                
                m_display = Display.EmptyControl;
            }
        }

        protected void ShowEmptyControl()
        {
            ShowEmptyControl(false);
        }
        
        protected bool IsShowingDGV
        {
            get { return m_display == Display.DGV; }
        }

        /// <summary>
        /// Changes only the flag and leaves the panel alone, so a later ShowDGV() will not swap the
        /// table in.
        /// </summary>
        protected void SetShowingDGV()
        {
            m_display = Display.DGV;
        }

        /// <summary>
        /// The table view instance is reused across switches, unlike the message control, which is
        /// recreated.
        /// </summary>
        protected virtual void ShowDGV(bool initializing)
        {
            if(initializing || m_display != Display.DGV)
            {
                m_displayedPanel.Controls.Clear();
                m_displayedPanel.Controls.Add(m_tv);
                m_display = Display.DGV;
            }
        }

        protected void ShowDGV()
        {
            ShowDGV(false);
        }

        public override Control DisplayControl
        {
            get
            {
                return m_displayedPanel;
            }
        }

        public override void CommitChanges()
        {
            m_tv.EndEdit();
        }

        /// <summary>
        /// Only an edit in progress in the current cell counts, and CommitChanges ends that edit.
        /// </summary>
        public override bool ContainsUncommitedChanges
        {
            get { return m_tv.IsCurrentCellDirty; }
        }

        public override bool Locked
        {
            get { return m_tv.Locked; }
            set { m_tv.Locked = value; }
        }

        protected override void UpdateErrorsFromModel()
        {
            UpdateErrors();
        }

        /// <summary>
        /// Off the UI thread, BeginInvoke followed at once by EndInvoke blocks until
        /// _updateDataFromModel has finished, so callers still see a synchronous update.
        /// </summary>
        protected override void UpdateDataFromModel()
        {
            CyApp app = CyApp.GetCurrentApp();
            if(app.InvokeRequired)
            {
                IAsyncResult res = app.BeginInvoke(new MethodInvoker(_updateDataFromModel));
                app.EndInvoke(res);
                return;
            }

            _updateDataFromModel();
        }

        private void _updateDataFromModel()
        {
            DwrTv.SuspendUpdates();
            UpdateData(true);
            DwrTv.ResumeUpdates();
        }

        public override void GoToLocs(IList<CyDocLoc> locations)
        {
            // Only the first location is used, and an empty list throws. A null or empty FileLoc
            // makes the call do nothing.
            string idToScrollTo = locations[0].FileLoc;
            if(!String.IsNullOrEmpty(idToScrollTo))
            {
                DwrTv.GoTo(idToScrollTo, GoToLocsColumnName);
            }
        }

        public override void GoToLocRange(CyDocLoc begin, CyDocLoc end)
        {
        }

        public override void ShowLocs(IList<CyDocLoc> locations)
        {
            string id = locations[0].FileLoc;
            // Only an exact empty string clears the selection; a null id goes to SetSelectedId.
            if(id == "")
            {
                DwrTv.Selection.SelectedItem = null;
            }
            else
            {
                DwrTv.SetSelectedId(id);
            }
        }

        public override void HideLocs(IList<CyDocLoc> locations)
		{
		}

        /// <summary>
        /// A null instance is ignored. Otherwise a document location is built from the instance and
        /// passed to the editor manager.
        /// </summary>
        protected void GoToInstInSchematic(CyInst inst)
        {
            if (inst != null)
            {
                CyDocLoc docLoc = inst.CreateDocLoc();
                DWRMgr.GoToDocLoc(docLoc);
            }
        }
    }
}

/*
 * Shows resource usage for the current project in a dockable tool window. It uses a two-column
 * name/value table, or a centered message when the current project is not a
 * CyPrjMgmtProjectPrivoNoExe. The constructor builds both controls, subscribes to current-project
 * changes, registers for resource-info and build-complete refresh tickets, adds a View-menu
 * command and then calls UpdateUsage. Every event ends in UpdateUsage, which puts one control in
 * front and, when a project exists, calls the abstract overload so a subclass can fill rows
 * through AddHeaderRow and AddSubHeaderRow. Dispose undoes the subscriptions and frees the header
 * font.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using ActiproSoftware.ComponentModel;
using ActiproSoftware.Drawing;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Resources
{
    /// <summary>
    /// Displays resource usage info for the currently selected project.
    /// </summary>
    public abstract class CyResourceWindow : CyToolWindow, ICyRfrReceivingClient
    {
        /// <summary>
        /// Column 0 holds names and column 1 holds values; CyResourceWindowTableViewResizer only
        /// lays out a table with exactly these two columns.
        /// </summary>
        protected const string COL_NAME = "NAME";
        protected const string COL_VALUE = "VALUE";

        /// <summary>
        /// Protected so subclasses can fill it; it fills the same area as m_noPrjMsg, and z-order
        /// alone decides which one is visible.
        /// </summary>
        protected CyTableView<CyTableViewRowSelector> m_table;
        private CyCenteredTextControl m_noPrjMsg;
        /// <summary>
        /// Created lazily by SetupHeaderStyle, shared by every header row, and disposed in Dispose.
        /// </summary>
        private System.Drawing.Font m_headerFont;
        /// <summary>
        /// Compared against the incoming command in IsValid.
        /// </summary>
        private CyCommandID ID;
        private string DisplayName;

        /// <summary>
        /// Called only from UpdateUsage() with a non-null project, after the table is brought to
        /// front; the base does not clear m_table.Rows on that path.
        /// </summary>
        protected abstract void UpdateUsage(CyPrjMgmtProjectPrivoNoExe project);

        protected CyResourceWindow(WellaTo fmk, CyCommandID cmdID, string cmdName, CyUniqueID uniqueID, string windowName,
             System.Drawing.Image img, string helpTopic)
            : base(fmk, uniqueID, windowName)
        {
            // Set the global default dock info.
            GlobalDefaultDockInfo = new CyDefaultDockInfo(fmk.DockManager, DockOperationType.DockedFillLeft);
            GlobalDefaultDockInfo.State = ToolWindowState.DockedAsDocument;
            GlobalDefaultDockInfo.DockedSize = new System.Drawing.Size(250, -1);
            CanBecomeDocument = DefaultableBoolean.True;

            Image = img;
            this.ID = cmdID;
            this.DisplayName = windowName;

            AddHelp(helpTopic);

            Border = new SimpleBorder();
            Border.Style = SimpleBorderStyle.Etched;

            // The resizer here sets the value column to the widest value plus padding and gives
            // the remaining client width to the name column.
            CyTableViewController<CyTableViewRowSelector> controller = new CyTableViewController<CyTableViewRowSelector>(
                new CyTableViewNavigator(), new CyTableViewRowSelector(), new CyResourceWindowTableViewResizer(), 
                new CyTableViewEditor(), new CyTableViewColumnSorter(), new CyTableViewUserRowDeleter<CyTableViewRowSelector>(),
                new CyTableViewContextMenuDisplayer());
            m_table = new CyTableView<CyTableViewRowSelector>(controller);
            m_table.Dock = System.Windows.Forms.DockStyle.Fill;
            m_table.HideSelection = true;
            m_table.RowHeadersVisible = false;
            // With headers hidden, header rows added by AddHeaderRow act as section titles.
            m_table.ColumnHeadersVisible = false;
            m_table.ShowLines = false;
            m_table.ShowRootLine = false;
            m_table.DrawFocusRect = false;
            m_table.CurrentCellRequired = false;
            m_table.Indent = 0;
            m_table.BackColor = System.Drawing.Color.White;
            m_table.RowSizeMode = CyTableViewSizeMode.Fill;
            m_table.DefaultCellStyle.BorderColor = System.Drawing.Color.Gainsboro;

            CyTableViewColumn nameCol = new CyTableViewColumn();
            nameCol.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            nameCol.Name = COL_NAME;
            nameCol.Readonly = true;
            nameCol.Reorderable = false;
            nameCol.Resizable = false;
            nameCol.SortAutomatically = false;
            m_table.Columns.Add(nameCol);

            CyTableViewColumn valCol = new CyTableViewColumn();
            valCol.SizeMode = CyTableViewSizeMode.Fill;
            valCol.Name = COL_VALUE;
            valCol.Readonly = true;
            valCol.Reorderable = false;
            valCol.Resizable = false;
            valCol.SortAutomatically = false;
            // Gives the value column its own style instance rather than leaving it unset.
            valCol.DefaultCellStyle = new CyTableViewStyle();
            m_table.Columns.Add(valCol);

            Controls.Add(m_table);

            m_noPrjMsg = new CyCenteredTextControl();
            m_noPrjMsg.Text = "Displays resource usage for the currently active project. Resource usage is calculated as part of a build.";
            m_noPrjMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            m_noPrjMsg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            m_noPrjMsg.CenterVertically = false;
            m_noPrjMsg.Font = System.Windows.Forms.Control.DefaultFont;

            Controls.Add(m_noPrjMsg);
            // After this the table is in front; UpdateUsage at the end of the constructor picks
            // the control that should show.
            m_noPrjMsg.SendToBack();

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            // Dispose removes this handler using a new delegate for the same method and instance,
            // which matches because delegate equality compares target and method.
            prjMgr.CurrentProjectChanged += new EventHandler<CyPrjMgmtWrkspcCurPrjChangeEventArgs>(prjMgr_CurrentProjectChanged);

            // These registrations are what deliver tickets to ProcessTkt.
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ResourceInfoReceived, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ProjectBuildComplete, this); 
            
            // Setup the application menu
            CyMenuBar menuBar = new CyMenuBar("My Menu");

            CyButtonCommand btn = CyButtonCommand.Obtain(fmk, cmdID, cmdName);
            btn.Image = img;

            CyPopupButtonCommand viewMenuCmd = (CyPopupButtonCommand) fmk.GetCommand(WellaTo.MenuViewId);
            BarPopupButtonLink viewMenuLink = new BarPopupButtonLink(viewMenuCmd);
            // The command link is merged into the View menu before the Other Windows item.
            viewMenuLink.CommandLinks.AddRange(new BarCommandLink[] { btn.CreateCommandLink(false,
                WellaTo.MenuOtherWindowsId, BarMergeAction.Before) });
            menuBar.CommandLinks.AddRange(new BarCommandLink[] { viewMenuLink });

            fmk.RequestMenuMerge(menuBar);

            // Populates the window for whatever project is already current when the window is
            // created.
            UpdateUsage();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.CurrentProjectChanged -= new EventHandler<CyPrjMgmtWrkspcCurPrjChangeEventArgs>(prjMgr_CurrentProjectChanged);
                // Removes both action registrations made in the constructor.
                RfrMgr.UnRegisterAllActions(this);
                if (m_headerFont != null)
                {
                    m_headerFont.Dispose();
                    m_headerFont = null;
                }
            }

            base.Dispose(disposing);
        }

        #region Private elements (properties, methods and events)

        /// <summary>
        /// Looked up from the current app on each access rather than cached.
        /// </summary>
        private CyRfrMgr RfrMgr
        {
            get
            {
                return CyApp.GetCurrentApp().RfrMgr;
            }
        }

        /// <summary>
        /// Null when there is no workspace or the current project is not a CyPrjMgmtProjectPrivoNoExe.
        /// </summary>
        protected CyPrjMgmtProjectPrivoNoExe CurrentProject
        {
            // Uses the same lookup as UpdateUsage(); any other project type yields null.
            get
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                CyPrjMgmtProjectPrivoNoExe currentProject = null;
                if (prjMgr.CurrentWrkspc != null)
                {
                    currentProject = prjMgr.CurrentWrkspc.CurrentProject as CyPrjMgmtProjectPrivoNoExe;
                }
                return currentProject;
            }
        }

        private void prjMgr_CurrentProjectChanged(object sender, CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            OnCurrentProjectChanged(e);
        }

        protected virtual void OnCurrentProjectChanged(CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            // For example, DisplayName "Resources" and a new project named "Foo" give "Resources
            // (Foo)"; a null new project leaves just "Resources".
            StringBuilder sb = new StringBuilder(DisplayName);
            if (e.NewProject != null)
            {
                sb.Append(" (").Append(e.NewProject.DisplayName).Append(")");
            }
            TitleBarText = sb.ToString();
            UpdateUsage();
        }

        void ICyRfrReceivingClient.ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            if (CurrentProject != null) // Must have a current project to care about anything..
            {
                // The refresh manager decides whether any ticket concerns the current project's
                // marker; tickets for other projects are ignored.
                if (RfrMgr.RefreshRequired(rfrInfos, (new List<ICyProjectMarker>() { CurrentProject.GetAsMarker() })))
                {
                    // Only the first ticket's action is examined, so a list that starts with a
                    // build-complete ticket goes to OnProjectBuildComplete and any other list goes
                    // to OnDeviceChanged.
                    if (rfrInfos[0].RfrAction == CyRfrMgrAction.ProjectBuildComplete)
                    {
                        OnProjectBuildComplete();
                    }
                    else
                    {
                        OnDeviceChanged();
                    }
                }
            }

        }

        /// <summary>
        /// Both hooks only rebuild the display here; subclasses can override them to react
        /// differently.
        /// </summary>
        protected virtual void OnDeviceChanged()
        {
            UpdateUsage();
        }

        protected virtual void OnProjectBuildComplete()
        {
           UpdateUsage();
        }

        protected void UpdateUsage()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            CyPrjMgmtProjectPrivoNoExe project = null;
            if (prjMgr.CurrentWrkspc != null)
            {
                project = prjMgr.CurrentWrkspc.CurrentProject as CyPrjMgmtProjectPrivoNoExe;
            }

            // With no suitable project the message goes in front and the rows are cleared, so
            // stale data does not show when the table later returns to front.
            if (project != null)
            {
                m_table.BringToFront();
                UpdateUsage(project);
            }
            else
            {
                m_noPrjMsg.BringToFront();
                m_table.Rows.Clear();
            }
        }

        private void SetupHeaderStyle(CyTableViewRow row)
        {
            // Header rows keep at least the default height, with white bold text on brand blue and
            // a bottom border.
            row.MinHeight = CyTableViewRow.DefaultHeight;
            row.DefaultCellStyle = new CyTableViewStyle();
            row.DefaultCellStyle.ForeColor = System.Drawing.Color.White;
            row.DefaultCellStyle.BackColor = CyBasic.GaldeniaColorBrandBlue;
            row.DefaultCellStyle.BorderSides = CyTableViewBorderSides.Bottom;
            // The bold font copies the table default font's family and size the first time it is
            // needed and is reused afterwards.
            if (m_headerFont == null)
            {
                m_headerFont = new System.Drawing.Font(m_table.DefaultCellStyle.Font.FontFamily, m_table.DefaultCellStyle.Font.Size, System.Drawing.FontStyle.Bold);
            }
            row.DefaultCellStyle.Font = m_headerFont;
        }
        private void SetupSubHeaderStyle(CyTableViewRow row)
        {
            row.DefaultCellStyle = new CyTableViewStyle();
            row.DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
            row.DefaultCellStyle.BackColor = System.Drawing.Color.Gainsboro;
            row.DefaultCellStyle.BorderSides = CyTableViewBorderSides.Bottom;
        }
        /// <summary>
        /// Indents the first cell by 19 pixels per depth level; depth 2 gives a left padding of 38.
        /// </summary>
        protected virtual void SetupRowStyle(CyTableViewRow row, int depth)
        {
            // Creates a cell style only when none exists, so a style set earlier is kept and only
            // its padding changes.
            if (row.Cells[0].CellStyle == null)
            {
                row.Cells[0].CellStyle = new CyTableViewStyle();
            }
            row.Cells[0].CellStyle.Padding = new System.Windows.Forms.Padding(depth * 19, 0, 0, 0);
        }
        /// <summary>
        /// Header rows are top-level rows with one cell built with true, whereas the two-cell
        /// sub-header passes false; the resizer lays out a cell with SpansAllColumns set across
        /// both columns.
        /// </summary>
        protected CyTableViewRow AddHeaderRow(String name)
        {
            CyTableViewRow headerRow = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(true, name) });
            SetupHeaderStyle(headerRow);
            m_table.Rows.Add(headerRow);
            return headerRow;
        }
        /// <summary>
        /// The sub-header is nested under parent, so it sits in parent.Rows rather than in
        /// m_table.Rows.
        /// </summary>
        protected CyTableViewRow AddSubHeaderRow(CyTableViewRow parent, string name)
        {
            CyTableViewRow subHeaderRow = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(true, name) }); ;
            SetupSubHeaderStyle(subHeaderRow);
            parent.Rows.Add(subHeaderRow);
            return subHeaderRow;
        }
        /// <summary>
        /// Two-cell variant that puts a value in column 1, so the resizer counts it when sizing the
        /// value column.
        /// </summary>
        protected CyTableViewRow AddSubHeaderRow(CyTableViewRow parent, string name, string value)
        {
            CyTableViewRow subHeaderRow = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(false, name), new CyTableViewTextCell(false, value) }); ;
            SetupSubHeaderStyle(subHeaderRow);
            parent.Rows.Add(subHeaderRow);
            return subHeaderRow;
        }
        #region IfWindowIsValid

        /// <summary>
        /// Returns true for this window's own command ID and defers to the base for every other
        /// command.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            // If we have a match on the window command ID, handle it ourselves.  Otherwise, let
            // whoever else does this.
            if (commandId == ID)
            {
                return true;
            }
            return base.IsValid(commandId);
        }

        #endregion
    }

        #endregion
}

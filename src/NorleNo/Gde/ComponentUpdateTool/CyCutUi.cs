/*
 * Runs a two-page wizard that lets the user pick new versions for component instances across one
 * or more component managers, then review the pending changes. The first page waits for two
 * background results, the elaboration results and the web content manifest check, before it builds
 * a tree table (manager, document, component base name, instance) with a version drop-down per
 * component and instance row. When the user presses Next, every instance row whose selected
 * version differs from its current one is written into the shared output data, together with any
 * parcel for the selected version. The summary page shows that output and records on Finish
 * whether an archive is wanted. Both pages and the wizard share one CyCutData object, so the
 * caller reads the results through OutputData after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.ComponentUpdateTool
{
    /// <summary>
    /// Wraps the wizard for callers. The expected order is: construct, call ShowDialog, read
    /// DialogResult and OutputData, then call Dispose, which releases the wizard.
    /// </summary>
    public class CyCutUi : IDisposable
    {
        /// <summary>
        /// Builds the one CyCutData instance that the wizard passes to each page callback. The
        /// pages keep references to the same object, so values written on one page are visible on
        /// the other.
        /// </summary>
        public CyCutUi(CyCutInputData inputData)
        {
            CyCutData theData = new CyCutData(inputData);

            // The wizard gets a title, a help topic path and the shared data object.
            m_wizard = new CyWizard<CyCutData>(
                "Component Update Tool",
                @"understanding_norleno/framework/Component_Update.htm",
                theData);

            // Pages run in the order they are added, so data entry comes before the summary.
            m_wizard.AddPage(new CyCutDataEntryPage(theData));            
            m_wizard.AddPage(new CyCutSummaryPage(theData));
        }

        public void ShowDialog(IWin32Window owner)
        {
            m_wizard.ShowDialog(owner);
        }

        /// <summary>
        /// Forwards the wizard's result, which is only meaningful once ShowDialog has returned.
        /// </summary>
        public DialogResult DialogResult
        {
            get 
            { 
                return m_wizard.DialogResult;
            }
        }

        /// <summary>
        /// Filled by the data entry page's OnNext and the summary page's OnFinish. Reading it
        /// earlier returns whatever those callbacks have stored so far.
        /// </summary>
        public ICyCutOutputData OutputData
        {
            get
            {
                return m_wizard.Data.OutputData;
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Standard dispose pattern. GC.SuppressFinalize stops the finalizer from running a second
        /// cleanup once an explicit Dispose has happened.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Only an explicit Dispose passes true. The finalizer passes false and leaves m_wizard
        /// alone, because a managed object may already be finalized by then.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_wizard.Dispose();
            }           
        }

        ~CyCutUi()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Holds the caller's input next to the output built up by the pages. Both references are
        /// readonly, so the pages change the output's contents but never replace the object.
        /// </summary>
        private class CyCutData
        {
            public readonly CyCutInputData InputData;
            public readonly CyCutOutputData OutputData;

            public CyCutData(CyCutInputData inputData)
            {
                InputData = inputData;
                // The output is created from the same component managers as the input. A null
                // inputData would throw here, before any page exists.
                OutputData = new CyCutOutputData(inputData.CompMgrs);
            }
        }

        /// <summary>
        /// First wizard page. It shows a hierarchical table of managers, documents, component base
        /// names and instances, each version row with a drop-down of versions. Selections on a
        /// component row spread to its instances, and instance selections flow back into the
        /// component row's summary selection. Changed version cells are shown in bold, and
        /// design-wide instances get an icon and tooltip that depend on a validity check against
        /// the elaborated design.
        /// </summary>
        private class CyCutDataEntryPage : CyWizardPage<CyCutData>
        {
            private const string COL_NAME_NAME = "Name";
            private const string COL_NAME_CURRENT_VERSION = "Current Version";
            private const string COL_NAME_NEW_VERSION = "New Version";

            /// <summary>
            /// Indices into the table's image list. Each one is assigned in the constructor from
            /// the value AddImage returns, in the order the images are added.
            /// </summary>
            private readonly int IMG_INDEX_PRJ;
            private readonly int IMG_INDEX_DOC;
            private readonly int IMG_INDEX_COMPONENT;
            private readonly int IMG_INDEX_INSTANCE;
            private readonly int IMG_INDEX_DATA_SHEET;
            private readonly int IMG_INDEX_INVALID_DWCOMP;

            /// <summary>
            /// The subtitle depends on whether the input reports new versions available. The
            /// constructor hides the table behind a "gathering" message, disables Next and
            /// registers for two callbacks. The table is filled only after both callbacks have
            /// fired.
            /// </summary>
            public CyCutDataEntryPage(CyCutData data)
                : base(true, "Select components to update",
                       data.InputData.GetNewVersionsAvailable() ? ValleRixResource.CyCutUi_WelcomeMessage : "Select the components to change the version of and which version to change them to.")
            {
                m_data = data;
                HelpButtonVisible = false;
                BackButtonVisible = false;
                // Next stays disabled until InitializeTableContents restores the default enable
                // state.
                NextButtonEnabled = ActiproSoftware.Wizard.WizardButtonEnabledDefault.False;

                // Setup table images
                CyTableViewBase.CyImageList tableImages = new CyTableViewBase.CyImageList();

                Bitmap image = ValleRixResource.Project;
                // MakeTransparent changes the bitmap obtained from the resource property. Black is
                // treated as transparent for the first four images, and magenta for the data sheet
                // and disabled images.
                image.MakeTransparent(Color.Black);
                IMG_INDEX_PRJ = tableImages.AddImage(image);

                image = ValleRixResource.Schematic;
                image.MakeTransparent(Color.Black);
                IMG_INDEX_DOC = tableImages.AddImage(image);

                image = ValleRixResource.Component;
                image.MakeTransparent(Color.Black);
                IMG_INDEX_COMPONENT = tableImages.AddImage(image);

                image = ValleRixResource.Instance;
                image.MakeTransparent(Color.Black);
                IMG_INDEX_INSTANCE = tableImages.AddImage(image);

                image = ValleRixResource.data_sheet;
                image.MakeTransparent(Color.Magenta);
                IMG_INDEX_DATA_SHEET = tableImages.AddImage(image);

                image = ValleRixResource.DisabledImage;
                image.MakeTransparent(Color.Magenta);
                IMG_INDEX_INVALID_DWCOMP = tableImages.AddImage(image);

                // Create the border around the table.
                m_borderPanel = new Panel();
                m_borderPanel.Dock = DockStyle.Fill;
                m_borderPanel.BorderStyle = BorderStyle.FixedSingle;
                
                // Add the table itself.
                m_table = new CyTableView<CyTableViewRowSelector>();
                m_table.Dock = DockStyle.Fill;
                m_table.AllowUserToDeleteRows = false;
                // Editing of a cell starts on Enter, F2, a double-click or a typed key.
                m_table.CellEditMode = CyTableViewEditModes.OnEnter | CyTableViewEditModes.OnF2 | CyTableViewEditModes.OnDoubleClick | CyTableViewEditModes.OnKeyStroke;
                m_table.RowSizeMode = CyTableViewSizeMode.AutoSize;

                m_table.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
                m_table.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
                m_table.DefaultCellStyle.UnfocusedSelectionBackColor = SystemColors.ControlDark;
                // The header's selection background equals its normal background, so a header
                // belonging to a selected cell does not look highlighted.
                m_table.DefaultColumnHeadersStyle.SelectionBackColor = m_table.DefaultColumnHeadersStyle.BackColor;
                m_table.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;

                m_table.RowHeadersVisible = false;
                m_table.Images = tableImages;
                m_table.CurrentCellRequired = false;
                // Cells and headers share the same padding of 3 on the left and right, so cell
                // text lines up under the header text.
                m_table.DefaultCellStyle.Padding = m_table.DefaultColumnHeadersStyle.Padding = new Padding(3, 0, 3, 0);

                CyTableViewColumn tableNameColumn = new CyTableViewColumn();
                tableNameColumn.Name = COL_NAME_NAME;
                // The name column takes the remaining width, while the two version columns size to
                // their content.
                tableNameColumn.SizeMode = CyTableViewSizeMode.Fill;
                tableNameColumn.Readonly = true;
                tableNameColumn.SortAutomatically = false;
                tableNameColumn.HeaderCell.Text = ValleRixResource.Name;
                m_table.Columns.Add(tableNameColumn);

                CyTableViewColumn currentVersionColumn = new CyTableViewColumn();
                currentVersionColumn.Name = COL_NAME_CURRENT_VERSION;
                currentVersionColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
                currentVersionColumn.SortAutomatically = false;
                currentVersionColumn.HeaderCell.Text = ValleRixResource.CurrentVersion;
                currentVersionColumn.Readonly = true;
                m_table.Columns.Add(currentVersionColumn);

                // Create a drop-down menu for the new version column header.
                CyTableViewColumn newVersionColumn = new CyTableViewColumn();
                newVersionColumn.Name = COL_NAME_NEW_VERSION;
                newVersionColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
                newVersionColumn.SortAutomatically = false;
                CyTableViewSplitColumnHeaderCell newVersionColumnHeaderCell = new CyTableViewSplitColumnHeaderCell();
                // The header drop-down menu calls SetAllToLatest or SetAllToCurrent when one of
                // its items is clicked.
                newVersionColumnHeaderCell.Items.Add("Set all to latest", null, SetAllToLatest);
                newVersionColumnHeaderCell.Items.Add("Set all to current", null, SetAllToCurrent);
                newVersionColumn.HeaderCell = newVersionColumnHeaderCell;                
                newVersionColumn.HeaderCell.Text = ValleRixResource.NewVersion;

                m_table.Columns.Add(newVersionColumn);

                m_borderPanel.Controls.Add(m_table);
                Controls.Add(m_borderPanel);

                // Derived from the table's default cell font. UpdateBoldState attaches it to
                // version cells whose selection differs from the current version. It is disposed
                // in Dispose.
                m_boldFont = new Font(m_table.DefaultCellStyle.Font, FontStyle.Bold);

                // Create the 'gathering components' message
                m_updatingMessage = new CyCenteredTextControl();
                m_updatingMessage.Text = "Gathering system-level and online components, please wait...";
                Controls.Add(m_updatingMessage);

                m_table.CellValueChanged += m_table_CellValueChanged;

                // The border panel's visibility doubles as the "gathering finished" flag that
                // OnNext checks.
                m_updatingMessage.Visible = true;
                m_borderPanel.Visible = !m_updatingMessage.Visible;

                // Queue element results returning and manifest returning.
                var elab = CyBGElaborator.GetAppPlugin();
                // The callback may arrive on a non-UI thread. ElabResultsReady handles that by
                // marshalling itself onto the UI thread.
                elab.NotifyWhenElabResultsReady(ElabResultsReady);

                CyWcdMgr mgr = CyAddinManager.GetAppPlugin().WebContentMgr;
                // Subscribing before BeginManifestUpdate means a completion raised during that
                // call still reaches the handler.
                mgr.ManifestCheckComplete += mgr_ManifestCheckComplete;
                mgr.BeginManifestUpdate();
            }

            /// <summary>
            /// Acts only on instance rows. Each one's drop-down is set to the item equal to the
            /// instance's current component name. If no item matches, or the row has a text cell
            /// instead of a drop-down, the row keeps its selection.
            /// </summary>
            private void SetAllToCurrent(object sender, EventArgs e)
            {
                // Suspending bounds updates around the loop avoids a relayout after every single
                // cell change.
                m_table.SuspendBoundsUpdates();

                foreach (CyTableViewRow row in m_table.GetAllRows())
                {
                    var rowTag = row.Tag as CyRowTag;
                    if (rowTag != null &&
                        rowTag.RowType == CyRowTag.CyType.INST)
                    {
                        var oldNewVersionCell = row.Cells[COL_NAME_NEW_VERSION] as CyTableViewComboBoxCell<CyComboItem<CyCompName>>;
                        if (oldNewVersionCell != null &&
                            oldNewVersionCell.Items.Count > 0)
                        {
                            foreach (var item in oldNewVersionCell.Items)
                            {
                                if (item.Item.Equals(rowTag.OldCompName))
                                {
                                    oldNewVersionCell.SelectedItem = item;
                                    break;
                                }
                            }
                        }
                    }
                }

                m_table.ResumeBoundsUpdates();
            }

            /// <summary>
            /// Acts only on component rows. Each one selects item 0, which is also the item
            /// CreateVersionsCell selects by default. Rows showing the N/A text cell are skipped
            /// because the combo cast yields null.
            /// </summary>
            private void SetAllToLatest(object sender, EventArgs e)
            {
                m_table.SuspendBoundsUpdates();

                foreach (CyTableViewRow row in m_table.GetAllRows())
                {
                    var rowTag = row.Tag as CyRowTag;
                    if (rowTag != null &&
                        rowTag.RowType == CyRowTag.CyType.COMP)
                    {
                        var oldNewVersionCell = row.Cells[COL_NAME_NEW_VERSION] as CyTableViewComboBoxCell<CyComboItem<CyCompName>>;
                        if (oldNewVersionCell != null &&
                            oldNewVersionCell.Items.Count > 0)
                        {
                            oldNewVersionCell.SelectedItem = oldNewVersionCell.Items[0];
                        }
                    }
                }

                m_table.ResumeBoundsUpdates();
            }

            /// <summary>
            /// Detaches both handlers and frees the bold font. The manifest handler also removes
            /// itself when it fires, so the removal here covers a page disposed before the check
            /// completed.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    m_table.CellValueChanged -= m_table_CellValueChanged;

                    m_boldFont.Dispose();

                    CyWcdMgr mgr = CyAddinManager.GetAppPlugin().WebContentMgr;
                    mgr.ManifestCheckComplete -= mgr_ManifestCheckComplete;
                }

                base.Dispose(disposing);
            }
            
            /// <summary>
            /// Builds the tree: for each manager, one row per document, one component row per base
            /// name and one instance row per instance. The same versions list feeds the component
            /// row and all of its instance rows. Once all rows are in the table, it updates the
            /// design-wide validity styles, syncs each component row's selection from its
            /// instances, and finally sorts by name.
            /// </summary>
            private void PopulateTable(CyCutInputData data)
            {
                var compMgrRows = new List<CyTableViewRow>();

                foreach (var compMgr in data.CompMgrs)
                {
                    var compMgrRow = CreateCompMgrRow(compMgr);
                    compMgrRows.Add(compMgrRow);

                    foreach (var docInfo in data.GetInstanceInfoFor(compMgr))
                    {
                        var docRow = CreateDocumentRow(compMgr, docInfo.CutDoc);
                        compMgrRow.Rows.Add(docRow);

                        foreach (var baseName in docInfo.BaseNames)
                        {
                            var versions = docInfo.GetVersionItemsFor(baseName);
                            // The data sheet is looked up for the first version item. An empty
                            // string makes the name cell a plain, non-link cell.
                            string dsFile = versions.Count > 0 ? docInfo.CutDoc.GetDatasheetFor(versions[0].Item) : string.Empty;
                            var compRow = CreateComponentRow(compMgr, docInfo, docInfo.CutDoc, baseName, versions, m_table.DefaultCellStyle.Font, dsFile);
                            docRow.Rows.Add(compRow);

                            foreach (var inst in docInfo.GetInstsFor(baseName))
                            {
                                var compName = new CyCompName(inst.ComponentName);
                                var instRow = CreateInstRow(compMgr, docInfo.CutDoc, inst, versions);
                                
                                compRow.Rows.Add(instRow);
                            }
                        } // for each unique component in an instance
                    } // for each document in a project

                    // Add project row.
                    m_table.Rows.Add(compMgrRow);
                } // for each project

                // Runs after the rows are in the table, because it reads the instance rows'
                // drop-down selections under each manager row.
                UdpateDwCompIsValidDisplayStyles(compMgrRows);

                // Each component row starts with item 0 selected by CreateVersionsCell. The sync
                // replaces that with the instances' shared selection, or clears it when they
                // differ.
                foreach (var row in m_table.GetAllRows())
                {
                    var rowTag = row.Tag as CyRowTag;
                    if (rowTag != null &&
                        rowTag.RowType == CyRowTag.CyType.COMP)
                    {
                        // Doing to update selections of combo boxes from instance rows.
                        UpdateComponentRowVersionFromInstRows(row);
                    }
                }

                // Sorting by the name column happens once, after everything is added, because
                // automatic sorting is off on every column.
                m_table.Sort(m_table.Columns[COL_NAME_NAME], CyTableViewSortDirection.Ascending);
            }
           
            #region UI updates
            
            /// <summary>
            /// This page needs no work on entering, entered, back or finish. Its work happens in
            /// the constructor, the callbacks and OnNext.
            /// </summary>
            public override void OnPageEntering(CyCutData data)
            {
            }

            public override void OnPageEntered(CyCutData data)
            {

            }

            public override void OnBack(CyCutData data)
            {
                
            }

            public override void OnFinish(CyCutData data)
            {
            }

            /// <summary>
            /// Shows the error returned by OnNext through the application's message manager.
            /// </summary>
            public override void DisplayNextCanceledError(CyErr err)
            {
                ValleRixErr.CannotContinueInCut(CyApp.CurrentMsgMgr, err.Message);
            }
            
            /// <summary>
            /// Refuses to advance while the table is still hidden. Otherwise it rebuilds the output
            /// from scratch by walking every row. Only instance rows contribute; manager, document
            /// and component rows matter only through the instance selections they drive. For
            /// example, an instance currently named with version 1 whose drop-down shows version 2
            /// is added, while one left at version 1 is not.
            /// </summary>
            public override CyErr OnNext(CyCutData data)
            {
                if (!m_borderPanel.Visible)
                {
                    return new CyErr("Cannot continue to the next page until all components have been gathered.");
                }

                // Clearing first means that going Back and then Next again does not duplicate
                // entries from the earlier pass.
                data.OutputData.ClearUpdateInfo();

                foreach (var row in m_table.GetAllRows())
                {
                    CyRowTag rowTag = (CyRowTag)row.Tag;
                    switch (rowTag.RowType)
                    {
                        case CyRowTag.CyType.INST:
                            CyCompName newVersion = GetNewVersion(row);
                            {
                                // An instance is recorded only when its tag has all its references
                                // and the selection compares unequal to the name the row was built
                                // with.
                                if (newVersion != null &&
                                    rowTag.Inst != null &&
                                    rowTag.CompMgr != null &&
                                    rowTag.CutDoc != null &&
                                    rowTag.OldCompName != null &&
                                    rowTag.OldCompName.CompareTo(newVersion) != 0)
                                {
                                    data.OutputData.AddInstance(rowTag.CompMgr, rowTag.CutDoc, rowTag.Inst, newVersion);
                                }
                            }

                            // The parcel lookup runs for every instance row, whether or not its
                            // version changed.
                            var parcel = rowTag.CutDoc.GetParcel(newVersion);
                            if (parcel != null)
                            {
                                data.OutputData.AddParcel(rowTag.CompMgr, rowTag.CutDoc, rowTag.Inst, newVersion, parcel);
                            }

                            break;
                        case CyRowTag.CyType.COMP_MGR:
                            break;
                        case CyRowTag.CyType.CUT_DOC:
                            break;
                        case CyRowTag.CyType.COMP:
                            break;
                    }
                }

                return CyErr.Ok;
            }

            /// <summary>
            /// Returns the selected item of the new-version drop-down for component and instance
            /// rows. It returns null for manager and document rows, for rows whose version cell is
            /// the N/A text cell, and when nothing is selected.
            /// </summary>
            private CyCompName GetNewVersion(CyTableViewRow row)
            {
                CyRowTag rowTag = (CyRowTag)row.Tag;
                switch (rowTag.RowType)
                {
                    case CyRowTag.CyType.COMP_MGR:
                    case CyRowTag.CyType.CUT_DOC:
                        return null;
                        
                    case CyRowTag.CyType.COMP:
                    case CyRowTag.CyType.INST:
                        var cell = row.Cells[COL_NAME_NEW_VERSION] as CyTableViewComboBoxCell<CyComboItem<CyCompName>>;
                        if (cell != null &&
                            cell.SelectedItem != null)
                        {
                            return cell.SelectedItem.Item;
                        }
                        return null;

                    default:
                        return null;
                }
            }

            /// <summary>
            /// Keeps the two levels consistent. A change on a component row pushes that version to
            /// each child instance whose drop-down has an item comparing equal. Children lacking it
            /// keep their selection. Afterwards the component row is recomputed from the children.
            /// A change on an instance row updates its bold state, rechecks design-wide validity
            /// for its manager, and recomputes the parent component row.
            /// </summary>
            void m_table_CellValueChanged(object sender, CyTableViewCellEventArgs e)
            {
                CyRowTag rowTag = (CyRowTag)e.Cell.OwningRow.Tag;
                var versionCell = (CyTableViewComboBoxCell<CyComboItem<CyCompName>>)e.Cell.OwningRow.Cells[COL_NAME_NEW_VERSION];

                switch (rowTag.RowType)
                {
                    case CyRowTag.CyType.COMP:
                        {
                            CyCompName newVersion = GetNewVersion(e.Cell.OwningRow);
                            if (newVersion != null)
                            {
                                // Detaching while the child cells change keeps any
                                // CellValueChanged those changes raise from re-entering this
                                // method.
                                m_table.CellValueChanged -= m_table_CellValueChanged;

                                foreach (CyTableViewRow child in e.Cell.OwningRow.Rows)
                                {
                                    CyRowTag instRowTag = (CyRowTag)child.Tag;
                                    var child2VersionCell = child.Cells[COL_NAME_NEW_VERSION] as CyTableViewComboBoxCell<CyComboItem<CyCompName>>;
                                    if (child2VersionCell != null)
                                    {
                                        // So what is the implication of this code -- we say that the user always wants to use
                                        // the latest version of just the item for which the user typed because of the requirement
                                        // that we do not need to have this GUI know about project wide compatibility but
                                        // have the core update the project to be project wide compatible.
                                        foreach (CyComboItem<CyCompName> item in child2VersionCell.Items)
                                        {
                                            if (item.Item.CompareTo(newVersion) == 0)
                                            {
                                                child2VersionCell.SelectedItem = item;
                                                // Each child is compared with its own current name,
                                                // so only children that actually change turn bold.
                                                UpdateBoldState(child2VersionCell, new CyCompName[] { instRowTag.OldCompName });
                                                break;
                                            }
                                        }
                                    }
                                }

                                // The component row may end up cleared here. For example, with two
                                // instances where only one offers the chosen version, the children
                                // hold different selections afterwards.
                                UpdateComponentRowVersionFromInstRows(e.Cell.OwningRow);

                                m_table.CellValueChanged += m_table_CellValueChanged;
                            }
                        }
                        break;

                    case CyRowTag.CyType.INST:
                        UpdateBoldState(versionCell, new CyCompName[] { rowTag.OldCompName });

                        // Walks up from the instance row to its manager row so only that manager's
                        // design-wide rows are revalidated.
                        var compMgrRow = FindCompMgrRow(e.Cell.OwningRow);
                        if (compMgrRow != null &&
                            ((CyRowTag)compMgrRow.Tag).RowType == CyRowTag.CyType.COMP_MGR)
                        {
                            UdpateDwCompIsValidDisplayStyles(new CyTableViewRow[] { compMgrRow });
                        }

                        // An instance row's parent is always its component row, as PopulateTable
                        // builds it.
                        UpdateComponentRowVersionFromInstRows(e.Cell.OwningRow.ParentRow);
                        break;
                }
            }

            /// <summary>
            /// Matches with Equals to reuse the drop-down's display text for a name. A name not
            /// among the offered versions falls back to its Version.AsNumber followed by "
            /// (Unknown)".
            /// </summary>
            private static string FindDisplayVersion(IEnumerable<CyComboItem<CyCompName>> items, CyCompName name)
            {
                foreach (CyComboItem<CyCompName> item in items)
                {
                    if (item.Item.Equals(name))
                    {
                        return item.DisplayString;
                    }
                }
                return name.Version.AsNumber + " (Unknown)";
            } 

            /// <summary>
            /// Clears the component row's selection, then sets it only if every child that has a
            /// drop-down has a selection and all those selections are the same name. Children with
            /// N/A text cells are ignored. If no child has a drop-down, the row stays cleared.
            /// Example: children at v2 and v2 with current names v1 and v2 select v2 in bold,
            /// because v1 differs. Children at v2 and v3 leave the row cleared.
            /// </summary>
            private void UpdateComponentRowVersionFromInstRows(CyTableViewRow compRow)
            {
                var versionCell = compRow.Cells[COL_NAME_NEW_VERSION] as CyTableViewComboBoxCell<CyComboItem<CyCompName>>;

                // Set when any child drop-down has nothing selected, which blocks a common
                // selection even if the other children agree.
                var found = false;
                var firstVersionFound = new HashSet<CyCompName>();
                // Collects the children's current names so the bold check compares the common
                // selection against all of them.
                var oldVersionTracker = new HashSet<CyCompName>();
                foreach (CyTableViewRow row in compRow.Rows)
                {
                    CyRowTag rowTag = (CyRowTag)row.Tag;
                    var versionCell2 = row.Cells[COL_NAME_NEW_VERSION] as CyTableViewComboBoxCell<CyComboItem<CyCompName>>;
                    if (versionCell2 != null)
                    {
                        oldVersionTracker.Add(rowTag.OldCompName);
                        if (versionCell2.SelectedItem != null)
                        {
                            firstVersionFound.Add(versionCell2.SelectedItem.Item);
                        }
                        else
                        {
                            found = true;
                        }
                    }
                }

                if (versionCell != null)
                {
                    // Clearing first means a component row never keeps a stale choice when its
                    // children disagree.
                    versionCell.SelectedItem = null;
                }

                // The common name must also exist in the component row's own items. Otherwise the
                // row stays cleared.
                if (firstVersionFound.Count == 1 &&
                    !found)
                {
                    CyCompName firstVersion = firstVersionFound.First();
                    foreach (CyComboItem<CyCompName> item in versionCell.Items)
                    {
                        if (item.Item.Equals(firstVersion))
                        {
                            versionCell.SelectedItem = item;
                            UpdateBoldState(versionCell, oldVersionTracker);

                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Starts at the given row itself and follows ParentRow upward. It returns null if no
            /// manager row is reached.
            /// </summary>
            private CyTableViewRow FindCompMgrRow(CyTableViewRow startingRow)
            {
                for (CyTableViewRow row = startingRow; row != null; row = row.ParentRow)
                {
                    CyRowTag rowTag = (CyRowTag) row.Tag;
                    if (rowTag.RowType == CyRowTag.CyType.COMP_MGR)
                    {
                        return row;
                    }
                }
                return null;
            }

            /// <summary>
            /// Updates the bold state of the given cell.  Usually the cell is a combo box
            /// for selecting new versions.
            /// </summary>
            private void UpdateBoldState(CyTableViewComboBoxCell<CyComboItem<CyCompName>> cell, IEnumerable<CyCompName> oldCompNames)
            {
                // The cell turns bold if the selection differs from any of the given names. An
                // empty list leaves it not bold, which resets the style to null. A null cell or
                // empty selection leaves the style untouched.
                bool boldCell = false;

                if (cell != null &&
                    cell.SelectedItem != null)
                {
                    CyCompName versionName = cell.SelectedItem.Item;
                    foreach (var oldCompName in oldCompNames )
                    {
                        if (!oldCompName.Equals(versionName))
                        {
                            boldCell = true;
                            break;
                        }
                    }

                    if (boldCell)
                    {
                        // Each bold cell gets its own style object, while all of them share the
                        // one m_boldFont.
                        cell.CellStyle = new CyTableViewStyle();
                        cell.CellStyle.Font = m_boldFont;
                    }
                    else
                    {
                        cell.CellStyle = null;
                    }

                    // Pushes the new style to an editing control that may be open on the cell.
                    cell.UpdateStyleOnEditingControl();
                }
            }
            #endregion

            #region Elab related code.

            /// <summary>
            /// Projects that are not CyPrjMgmtProjectPrivoNoExe, or have no elaboration results yet,
            /// keep their current icons and tooltips.
            /// </summary>
            private void UdpateDwCompIsValidDisplayStyles(IEnumerable<CyTableViewRow> compMgrRows)
            {
                // Looks up elaboration results per project row and, where results exist, styles
                // that project's design-wide instance rows against the elaborated design.
                CyBGElaborator elab = CyBGElaborator.GetAppPlugin();

                foreach (var row in compMgrRows)
                {
                    CyRowTag rowTag = (CyRowTag)row.Tag;
                    CyPrjMgmtProjectPrivoNoExe project = rowTag.CompMgr as CyPrjMgmtProjectPrivoNoExe;
                    if (rowTag.RowType == CyRowTag.CyType.COMP_MGR &&
                        project != null)
                    {
                        CyElabInfo info = elab.GetElabResultsForProject(project);
                        if (info != null)
                        {
                            UdpateDwCompIsValidDisplayStyles(row, info.Design);
                        }
                    }
                }
            }

            /// <summary>
            /// Gathers instance rows under the manager row that have a selection. Design-wide ones
            /// are keyed by their selected name; if two rows select the same name, the later one in
            /// traversal holds the key. Other instances are recorded by user-given name, but only
            /// from the document that is the elaboration root. The check result then sets every
            /// cell's tooltip and the row icon.
            /// </summary>
            private void UdpateDwCompIsValidDisplayStyles(CyTableViewRow compMgrRow, CyFullDesign design)
            {
                CyRowTag rowTag = (CyRowTag)compMgrRow.Tag;
                if (rowTag.RowType != CyRowTag.CyType.COMP_MGR)
                {
                    return;
                }

                var dwCompLookups = new Dictionary<CyCompName, CyTableViewRow>();
                var userInstNameToDwCompName = new Dictionary<string, CyCompName>();
                
                foreach (var row in CyTableViewRowCollection.RowTravseral(compMgrRow.Rows))
                {
                    var rowTag2 = (CyRowTag)row.Tag;
                    if (rowTag2.RowType == CyRowTag.CyType.INST)
                    {
                        var newCompName = GetNewVersion(row);
                        if (newCompName != null)
                        {
                            if (rowTag2.Inst.IsDesignWideComp)
                            {
                                dwCompLookups[newCompName] = row;
                            }
                            else if (rowTag2.CutDoc != null &&
                                     CyPathUtil.ArePathsTheSame(rowTag2.CutDoc.CanonicalName, design.ElabRoot.FileName))
                            {
                                userInstNameToDwCompName[rowTag2.Inst.GetUserGivenName()] = newCompName;
                            }
                        }
                    }
                }

                var dwCompStates = CheckDwComponentIsValidStates(rowTag.CompMgr, design, dwCompLookups.Keys, userInstNameToDwCompName);
                foreach (var dwCompRowPair in dwCompLookups)
                {
                    var compName = dwCompRowPair.Key;
                    var row = dwCompRowPair.Value;
                    var isValid = dwCompStates[compName];

                    foreach (var cell in row.Cells)
                    {
                        // A valid result sets a null tooltip, which removes a message left by an
                        // earlier invalid state.
                        cell.ToolTipText = isValid.IsNotOk ? isValid.Message : null;
                    }

                    if (isValid.IsNotOk)
                    {
                        row.ImageIndex = IMG_INDEX_INVALID_DWCOMP;
                    }
                    else
                    {
                        row.ImageIndex = IMG_INDEX_INSTANCE;
                    }
                }
            }

            /// <summary>
            /// Builds the set of component names the design would use after the pending choices.
            /// Each elaborated instance whose HierName matches a user-given name in
            /// liveInstanceData takes the selected name; the rest keep their elaborated
            /// ComponentName. Example: instances A and B at version 1 with version 2 picked for A
            /// give A's version 2 name and B's version 1 name. Without a design, only the selected
            /// names are used. The content model then judges the design-wide names against that
            /// set.
            /// </summary>
            private static IDictionary<CyCompName, CyErr> CheckDwComponentIsValidStates(ICyComponentManager mgr,
                                                                                        CyFullDesign design,
                                                                                        IEnumerable<CyCompName> dwComps,
                                                                                        Dictionary<string, CyCompName> liveInstanceData)
            {
                var project = mgr as CyPrjMgmtProjectPrivoNoExe;
                if (project != null)
                {
                    // Asks the project's resource manager for the component resource model. If it
                    // returns null, the method falls through to the fallback below.
                    var contentModel = project.DWRMgr.GetResourceModel<IDralaZaModel>(NorleNo.Common.Db.DeviceDb.Catalog.CyResourceType.Component);
                    if (contentModel != null)
                    {
                        // Walk the design to get the full instance list because we need the
                        // hierarchical names.
                        var design2Comps = new HashSet<CyCompName>();
                        if (design != null)
                        {
                            // Build design comp name list.
                            foreach (var inst in design.FindAllElabInsts())
                            {
                                CyCompName liveCompName;
                                if (liveInstanceData.TryGetValue(inst.HierName, out liveCompName))
                                {
                                    design2Comps.Add(liveCompName);
                                }
                                else
                                {
                                    design2Comps.Add(new CyCompName(inst.ComponentName));
                                }

                            }
                        }
                        else
                        {
                            // Use the current project state to build the comp name list.
                            foreach (var compName in liveInstanceData.Values)
                            {
                                design2Comps.Add(compName);
                            }
                        }

                        return contentModel.CheckIsValid(design2Comps, dwComps);
                    }
                }

                // Projects that are not CyPrjMgmtProjectPrivoNoExe, or have no component model, mark
                // every design-wide component invalid, so the caller's lookup always finds a key.
                var result = new Dictionary<CyCompName, CyErr>();
                foreach (var compName in dwComps)
                {
                    result[compName] = new CyErr("Unknown project.");
                }
                return result;         
            }

            /// <summary>
            /// Removes itself so it runs once. It records that the manifest check has finished, and
            /// builds the table if the elaboration results arrived first. The error value in the
            /// event args is not inspected.
            /// </summary>
            private void mgr_ManifestCheckComplete(object sender, CyValueEventArgs<CyErr> e)
            {
                CyAddinManager.GetAppPlugin().WebContentMgr.ManifestCheckComplete -= mgr_ManifestCheckComplete;

                m_haveWcdResults = true;
                if (m_haveAllElabResults)
                {
                    InitializeTableContents();
                }
            }

            /// <summary>
            /// If called off the UI thread, it reposts itself through BeginInvoke with the same
            /// argument and returns. Whichever of the two callbacks arrives second triggers
            /// InitializeTableContents. The infos argument is only passed along; results are read
            /// later per project through GetElabResultsForProject.
            /// </summary>
            private void ElabResultsReady(IEnumerable<CyElabInfo> infos)
            {
                if (CyApp.Current.InvokeRequired)
                {
                    CyApp.Current.BeginInvoke(new Action<IEnumerable<CyElabInfo>>(ElabResultsReady), infos);
                    return;
                }
                    
                m_haveAllElabResults = true;
                // The IsDisposed check stops table population for a page that was disposed before
                // the results arrived.
                if (m_haveWcdResults &&
                    !m_table.IsDisposed)
                {
                    InitializeTableContents();
                }
            }

            /// <summary>
            /// Assumes ManifestCheckComplete and AllElabResultsReady returned
            /// true.
            /// </summary>
            private void InitializeTableContents()
            {
                // Populating inside a suspend/resume pair lays out the table once instead of once
                // per added row.
                m_table.SuspendBoundsUpdates();
                PopulateTable(m_data.InputData);
                m_table.ResumeBoundsUpdates();

                // Swapping the message for the table also unlocks OnNext, which checks the border
                // panel's visibility.
                m_updatingMessage.Visible = false;
                m_borderPanel.Visible = true;
                // The table is shown: the choices made in it can go on to the summary.
                NextButtonEnabled = ActiproSoftware.Wizard.WizardButtonEnabledDefault.Default;
            }
            #endregion

            #region Table setup methods
            /// <summary>
            /// Manager rows have a single cell in the name column, holding the display name with
            /// the virtual name as tooltip.
            /// </summary>
            private CyTableViewRow CreateCompMgrRow(ICyComponentManager mgr)
            {
                var cutDocCell = new CyTableViewTextCell(true, mgr.DisplayName);
                cutDocCell.ToolTipText = mgr.VirtualName;

                var row = new CyTableViewRow(new CyTableViewCell[] {cutDocCell});
                row.ImageIndex = IMG_INDEX_PRJ;
                row.DefaultCellStyle = new CyTableViewStyle();
                // Manager and document rows share this background color; component and instance
                // rows keep the default.
                row.DefaultCellStyle.BackColor = Color.FromArgb(198, 208, 221);
                row.Tag = new CyRowTag(mgr);
                return row;
            }

            private CyTableViewRow CreateDocumentRow(ICyComponentManager mgr, CyCutDocument cutDocument)
            {
                // Shows only the file name, with the full canonical name available as the tooltip.
                var cutDocCell = new CyTableViewTextCell(true, Path.GetFileName(cutDocument.CanonicalName));
                cutDocCell.ToolTipText = cutDocument.CanonicalName;

                var row = new CyTableViewRow(new CyTableViewCell[] { cutDocCell });
                row.ImageIndex = IMG_INDEX_DOC;
                row.DefaultCellStyle = new CyTableViewStyle();
                row.DefaultCellStyle.BackColor = Color.FromArgb(198, 208, 221);
                row.Tag = new CyRowTag(mgr, cutDocument);
                return row;
            }

            /// <summary>
            /// The Current Version cell lists the distinct display versions of all instances under
            /// this base name, sorted with CyBasic.CompareAlphaNumericStrings and joined with
            /// commas. For example, instances at "2.0", "1.0" and "2.0" give "1.0, 2.0". The name
            /// cell is a link cell that opens the data sheet when a path was found.
            /// </summary>
            private CyTableViewRow CreateComponentRow(ICyComponentManager mgr,
                                                      CyCutDocInfo info,
                                                      CyCutDocument cutDocument,
                                                      string compBaseName,
                                                      List<CyComboItem<CyCompName>> versions,
                                                      Font defaultFont,
                                                      string datasheetPath)
            {
                var currentVersions = new HashSet<string>();
                foreach (ICyCutInst inst in info.GetInstsFor(compBaseName))
                {
                    var compName = new CyCompName(inst.ComponentName);
                    string asString = FindDisplayVersion(versions, compName);
                    currentVersions.Add(asString);
                }
                var sortedVersions = new List<string>(currentVersions);
                sortedVersions.Sort(CyBasic.CompareAlphaNumericStrings);
                string versionsString = String.Join(", ", sortedVersions);

                CyTableViewRow compRow = new CyTableViewRow(new CyTableViewCell[]
                {
                    new CyTableViewLinkCell(defaultFont, compBaseName, datasheetPath),
                    new CyTableViewTextCell(false, versionsString),
                    CreateVersionsCell(versions)
                });

                // Component rows start collapsed, hiding their instance rows until expanded.
                compRow.Expanded = false;
                compRow.ImageIndex = IMG_INDEX_COMPONENT;
                
                compRow.Tag = new CyRowTag(mgr, cutDocument, compBaseName);
                return compRow;
            }

            /// <summary>
            /// Instance rows show the user-given name, the current display version and a drop-down
            /// defaulting to item 0. The bold check against the row's own current name means a row
            /// starts bold whenever item 0 is not its current version. For example, an instance at
            /// v1 with versions [v2, v1] starts with v2 selected, in bold.
            /// </summary>
            private CyTableViewRow CreateInstRow(ICyComponentManager mgr, CyCutDocument cutDoc, ICyCutInst inst, List<CyComboItem<CyCompName>> versions)
            {
                var compName = new CyCompName(inst.ComponentName);
                var versionsCell = CreateVersionsCell(versions);

                // Get the version as a number (not an actual user given id!)
                string currentVersion = FindDisplayVersion(versions, compName);
                CyTableViewRow instRow = new CyTableViewRow(new CyTableViewCell[]
                {
                    new CyTableViewTextCell(false, inst.GetUserGivenName()),
                    new CyTableViewTextCell(false, currentVersion),
                    versionsCell
                });
                instRow.ImageIndex = IMG_INDEX_INSTANCE;

                instRow.Tag = new CyRowTag(mgr, cutDoc, inst);
                // When there are no versions the cell is a text cell, the cast yields null, and
                // UpdateBoldState does nothing.
                UpdateBoldState(versionsCell as CyTableViewComboBoxCell<CyComboItem<CyCompName>>, new CyCompName[] { compName });

                return instRow;
            }

            /// <summary>
            /// Each call builds a fresh cell, so rows never share a cell object. A non-empty list
            /// gives a drop-down filled from the list with item 0 selected. An empty list gives a
            /// read-only N/A text cell, which GetNewVersion and the "set all" handlers treat as
            /// having no selection.
            /// </summary>
            private CyTableViewCell CreateVersionsCell(List<CyComboItem<CyCompName>> versions)
            {
                CyTableViewCell result;
                if (versions.Count > 0)
                {
                    var nameCell = new CyTableViewComboBoxCell<CyComboItem<CyCompName>>(false);
                    nameCell.Items.AddRange(versions);
                    // A fixed drop-down width of 175.
                    nameCell.DropDownWidth = 175;

                    nameCell.SelectedItem = versions.Count > 0
                                          ? versions[0]
                                          : null;

                    result = nameCell;
                }
                else
                {
                    result = new CyTableViewTextCell(false, ValleRixResource.CyCutUi_NA);
                    result.Readonly = true;
                }
                return result;
            }

            /// <summary>
            /// Name cell of a component row. With a data sheet path, the text is underlined in the
            /// system link color, and a left click on the text opens the data sheet. Its tooltip
            /// property is reinterpreted: setting a non-empty value marks the cell invalid with
            /// that message, and reading it builds text from that state plus the data sheet
            /// availability.
            /// </summary>
            private class CyTableViewLinkCell : CyTableViewTextCell
            {
                public CyTableViewLinkCell(Font defaultFont, string compName, string datasheetPath) 
                    : base(false, compName)
                {
                    m_datasheetPath = datasheetPath;

                    // With no data sheet path the style stays null, so the cell uses the table's
                    // default style.
                    m_normalStyle = null;
                    
                    if (!string.IsNullOrEmpty(m_datasheetPath))
                    {
                        m_normalStyle = new CyTableViewStyle();
                        m_normalStyle.Font = new Font(defaultFont, FontStyle.Underline);
                        m_normalStyle.ForeColor = m_linkColor;
                    }

                    CellStyle = m_invalidStyle = m_normalStyle;
                }

                /// <summary>
                /// Builds the text on every read. An error message comes first on its own line,
                /// followed by either the ShowDataSheet text and the cell text, or the NoDataSheet
                /// text.
                /// </summary>
                public override string ToolTipText
                {
                    get
                    {
                        StringBuilder headerTooltip = new StringBuilder();

                        if (m_isInvalid.IsNotOk)
                        {
                            headerTooltip = headerTooltip.AppendLine(m_isInvalid.Message);
                        }

                        if (!string.IsNullOrEmpty(m_datasheetPath))
                        {
                            headerTooltip = headerTooltip.Append(ValleRixResource.ShowDataSheet)
                                                         .Append(Text);
                        }
                        else
                        {
                            headerTooltip = headerTooltip.Append(ValleRixResource.NoDataSheet);
                        }

                        return headerTooltip.ToString();
                    }
                    // A null or empty value resets the cell to valid with the normal style.
                    set
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            m_isInvalid = new CyErr(value);
                            CellStyle = m_invalidStyle;
                        }
                        else
                        {
                            m_isInvalid = CyErr.Ok;
                            CellStyle = m_normalStyle;
                        }
                    }
                }

                /// <summary>
                /// The clickable area starts at the content's left edge, has the measured preferred
                /// width of the text and the full content height. A point to the right of the text
                /// is not on the link. It is never on the link without a data sheet path.
                /// </summary>
                private bool IsOnLink(Point clientPt)
                {
                    var ptForCalc = PointFromClient(clientPt);
                    Size prefSize;
                    // The Graphics object is created only for measuring and is disposed by the
                    // using block.
                    using (var g = OwningTable.CreateGraphics())
                    {
                        prefSize = GetPrefferedContentSize(g,
                                                           ContentBounds.Width,
                                                           ContentBounds.Height);
                    }
                    var possibleLinkBounds = new Rectangle(ContentBounds.X, ContentBounds.Y, prefSize.Width, ContentBounds.Height);
                    return !string.IsNullOrEmpty(m_datasheetPath) &&
                           possibleLinkBounds.Contains(ptForCalc);
                }

                protected override void OnMouseMove(CyTableViewMouseEventArgs e)
                {
                    // Shows the hand cursor only while the pointer is over the text.
                    OwningTable.Cursor = IsOnLink(e.Location) ? Cursors.Hand : Cursors.Default;
                    base.OnMouseMove(e);
                }

                protected override void OnMouseClick(CyTableViewMouseEventArgs e)
                {
                    // Only a left click on the text opens the data sheet. The base handler runs
                    // for every click.
                    if (e.Button == MouseButtons.Left &&
                        IsOnLink(e.Location))
                    {
                        CyComponentUpdateTool.OpenDatasheet(m_datasheetPath, "nameddest=change");
                    }

                    base.OnMouseClick(e);
                }

                protected override void OnMouseLeave()
                {
                    // Restores the cursor the table had before the pointer entered the link text.
                    OwningTable.Cursor = Cursors.Default;
                    base.OnMouseLeave();
                }

                // Color used for links.
                private static Color m_linkColor = new LinkLabel().LinkColor;

                private string m_datasheetPath;
                private readonly CyTableViewStyle m_normalStyle;
                private CyTableViewStyle m_invalidStyle;
                /// <summary>
                /// Starts valid. Only the ToolTipText setter changes it; the getter reads it.
                /// </summary>
                private CyErr m_isInvalid = CyErr.Ok;
            }

            /// <summary>
            /// Identifies what a table row stands for. There is one constructor per row level, and
            /// the references a level does not use stay null. Instance tags derive OldCompName from
            /// the instance's component name, and OnNext and the bold checks compare selections
            /// against it.
            /// </summary>
            private class CyRowTag
            {
                public readonly CyType RowType;
                public readonly ICyComponentManager CompMgr;
                public readonly CyCutDocument CutDoc;
                public readonly ICyCutInst Inst;
                public readonly CyCompName OldCompName;
                public readonly string CompBaseName;

                public CyRowTag(ICyComponentManager mgr)
                {
                    RowType = CyType.COMP_MGR;
                    CompMgr = mgr;
                    CutDoc = null;
                    Inst = null;
                    OldCompName = null;
                    CompBaseName = null;
                }

                public CyRowTag(ICyComponentManager mgr, CyCutDocument doc)
                {
                    RowType = CyType.CUT_DOC;
                    CompMgr = mgr;
                    CutDoc = doc;
                    Inst = null;
                    OldCompName = null;
                    CompBaseName = null;
                }

                public CyRowTag(ICyComponentManager mgr, CyCutDocument doc, string compBaseName)
                {
                    RowType = CyType.COMP;
                    CompMgr = mgr;
                    CutDoc = doc;
                    Inst = null;
                    OldCompName = null;
                    CompBaseName = compBaseName;
                }

                public CyRowTag(ICyComponentManager mgr, CyCutDocument doc, ICyCutInst inst)
                {
                    RowType = CyType.INST;
                    CompMgr = mgr;
                    CutDoc = doc;
                    Inst = inst;
                    // Captured when the row is created. Later selection changes never alter it.
                    OldCompName = new CyCompName(inst.ComponentName);
                    CompBaseName = OldCompName.BaseName;
                }

                /// <summary>
                /// The four row levels, from outermost to innermost.
                /// </summary>
                public enum CyType
                {
                    COMP_MGR,
                    CUT_DOC,
                    COMP,
                    INST
                }
            }

            #endregion            

            /// <summary>
            /// Its visibility shows whether the table has been filled, and OnNext relies on that.
            /// </summary>
            private Panel m_borderPanel;
            private CyTableView<CyTableViewRowSelector> m_table;
            private readonly Font m_boldFont;
            private CyCenteredTextControl m_updatingMessage;
            /// <summary>
            /// Set by the two completion callbacks; the table is filled once both are true. Neither
            /// flag is ever reset.
            /// </summary>
            private bool m_haveAllElabResults = false;
            private bool m_haveWcdResults = false;

            /// <summary>
            /// The same object the wizard passes to the page callbacks.
            /// </summary>
            private readonly CyCutData m_data;
        }
        
        /// <summary>
        /// Final page. Next is hidden, and the page shows the pending updates from the shared
        /// output. On Finish it records the archive choice.
        /// </summary>
        private class CyCutSummaryPage : CyWizardPage<CyCutData>
        {
            public CyCutSummaryPage(CyCutData data)
                : base(true, "Review pending updates", "Click 'Finish' to complete the updates, 'Back' to alter them, or 'Cancel' to exit without any changes.")
            {
                HelpButtonVisible = false;
                NextButtonVisible = false;

                m_control = new CyCutSummaryControl();
                m_control.Dock = DockStyle.Fill;
                // Read once, at construction, before the data entry page has run.
                m_control.ArchiveChecked = data.OutputData.ArchiveRequested;

                Controls.Add(m_control);
            }

            public override void OnBack(CyCutData data)
            {
                
            }

            public override void OnPageEntering(CyCutData data)
            {
            }

            public override void DisplayNextCanceledError(CyErr err)
            {
            }

            public override CyErr OnNext(CyCutData data)
            {
                return CyErr.Ok;
            }

            public override void OnPageEntered(CyCutData data)
            {
                // Repopulated on every entry, so returning after Back and Next shows the current
                // output.
                m_control.PopulateTable(data.OutputData);
            }

            public override void OnFinish(CyCutData data)
            {
                // An archive is requested only when the box is checked and at least one instance
                // is queued. A checked box with zero instances gives false.
                data.OutputData.ArchiveRequested = m_control.ArchiveChecked && data.OutputData.InstanceCount > 0;
            }

            private CyCutSummaryControl m_control;
        }

        /// <summary>
        /// Created in the constructor and disposed through Dispose(true).
        /// </summary>
        private CyWizard<CyCutData> m_wizard;
}
}

/*
 * Edits PDL build settings in a Windows Forms control: whether the PDL folder is the default
 * install location or a custom folder, and which software packages from that folder are selected.
 * Path changes are validated, written to the shared CyGlobalPdlSettings and followed by a full
 * rebuild of a tree table filled through m_middlewareQuery. The tree nests class, bundle, group,
 * API version and sub rows, and its checkable leaves carry a RowTag listing alternative variants
 * or versions. Each check or combo change gathers the checked components, writes dependency
 * warnings onto the rows and saves the selection. Change handlers are unsubscribed while rows are
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.PDL;
using static NorleNo.Common.ProjMgmt.PDL.CyPdscProcessor;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Edits the CyGlobalPdlSettings object it is given in place. The path choice and the selected
    /// packages are written straight to it, and OnPropertyValueChanged is raised after each
    /// accepted change, so the caller sees edits without an explicit save step.
    /// </summary>
    public class CyBuildSettingPdlControl : CyBuildSettingCustomControl
    {
        /// <summary>
        /// Column names double as keys for the row.Cells[...] lookups in FindRow, m_table_Changed,
        /// CheckComponentDependencies and GetSelectedComponent, so renaming a column means every
        /// lookup by that name has to follow.
        /// </summary>
        private const string PackageColName = "Pkg";
        private const string VariantColName = "Var";
        private const string VersionColName = "Vers";
        private const string DescColName = "Desc";
        /// <summary>
        /// Called with the active PDL folder on every table rebuild. Its Components fill the tree,
        /// and its ValidConditions feed both the condition filter used while inserting rows and the
        /// later dependency checks.
        /// </summary>
        private readonly Func<string, CyRsltOrErr<CyPdlMgr.MiddlewareSet>> m_middlewareQuery;
        /// <summary>
        /// UseDefaultPdl, CustomPdlPath and SelectedPdlSwPackages are read from this object at
        /// construction and overwritten by the handlers as the user makes changes.
        /// </summary>
        private readonly CyGlobalPdlSettings m_settings;
        /// <summary>
        /// Created by CreatePackageTable. It must exist before UpdateSoftwarePackTable fills it and
        /// before PerformDispose unsubscribes from its events.
        /// </summary>
        private CyTableView<CyTableViewRowSelector> m_swPackageTable;
        /// <summary>
        /// Holds the selection used to restore check states and chosen versions whenever rows are
        /// rebuilt. It starts as the set from settings, and SaveSelectedComponents replaces it with
        /// a new set rather than changing it.
        /// </summary>
        private ISet<CyPdlSwPackage> m_savedPdlSwPackages;
        /// <summary>
        /// Maps a condition name to its dependency list and comes from the last successful
        /// middleware query. It stays null until a query succeeds.
        /// </summary>
        private Dictionary<string, IList<ComponentDependency>> m_validConditions;

        private IContainer components;
        private RadioButton m_rbPathDefault;
        private RadioButton m_rbPathCustom;
        private TextBox m_tbInstPath;
        private CyBrowseButton m_btnCustBrowse;
        private TextBox m_tbCustPath;
        private Panel m_packagesPanel;
        private Label m_lblPackages;
        private ToolStrip m_toolStrip1;
        private ToolStripButton m_toolStripButtonUncheckAll;
        private ToolStripButton m_toolStripButtonExpand;
        private ToolStripButton m_toolStripButtonCollapse;
        private ToolStripButton m_toolStripButtonCheckAll;

        /// <summary>
        /// The order of these steps matters. InitializeComponent creates the controls, the install
        /// path text is set before UpdateSoftwarePackTable reads it, and CreatePackageTable builds
        /// the table before it is filled. Event handlers are attached last, so setting Checked on
        /// the radio buttons here does not run m_rbPathDefault_CheckedChanged.
        /// </summary>
        public CyBuildSettingPdlControl(CyGlobalPdlSettings settings, Func<string, CyRsltOrErr<CyPdlMgr.MiddlewareSet>> middlewareQuery, ICyDcDevice device)
        {
            m_settings = settings;
            m_middlewareQuery = middlewareQuery;
			InitializeComponent();
			m_rbPathDefault.Checked = m_settings.UseDefaultPdl;
            m_rbPathCustom.Checked = !m_rbPathDefault.Checked;
            // The default location comes from the project-management settings for the device's PDL
            // type, not from m_settings, and the same text box supplies the folder path when
            // default mode is active.
            m_tbInstPath.Text = CyApp.AquireSettings<CyPrjMgmtSettings>().GetPdlLocation(device.PdlType);
            // With CausesValidation off, moving focus to the browse button does not raise
            // Validating on the custom path box, so a half-typed invalid path does not block
            // opening the folder picker.
            m_btnCustBrowse.CausesValidation = false;
            // This must run before the table is filled, because in custom mode it copies
            // CustomPdlPath into m_tbCustPath, and UpdateSoftwarePackTable reads the path from
            // that box.
            UpdatePdlTextBox();
            CreatePackageTable();
            UpdateSoftwarePackTable();
            this.Dock = DockStyle.Fill;

            AddEventHandler();
        }

        /// <summary>
        /// Pairs one for one with PerformDispose, so any handler added here needs a matching
        /// removal there. The package table's own handlers are attached separately by
        /// CreatePackageTable.
        /// </summary>
        private void AddEventHandler()
        {
            m_rbPathDefault.CheckedChanged += m_rbPathDefault_CheckedChanged;
            m_btnCustBrowse.Click += m_btnCustBrowse_Click;
            m_btnCustBrowse.PathSelected += m_btnCustBrowse_PathSelected;
            m_tbCustPath.Validating += m_custPath_Validating;
            m_toolStripButtonCheckAll.Click += m_btnCheckAll_Click;
            m_toolStripButtonUncheckAll.Click += m_btnUncheckAll_Click;
            m_toolStripButtonExpand.Click += m_btnExpand_Click;
            m_toolStripButtonCollapse.Click += m_btnCollapse_Click;
        }

        /// <summary>
        /// Removes every handler attached in AddEventHandler, plus the table's change handlers, so
        /// none of them can run while the child controls are being disposed.
        /// </summary>
        private void PerformDispose()
        {
            m_rbPathDefault.CheckedChanged -= m_rbPathDefault_CheckedChanged;
            m_btnCustBrowse.Click -= m_btnCustBrowse_Click;
            m_btnCustBrowse.PathSelected -= m_btnCustBrowse_PathSelected;
            m_tbCustPath.Validating -= m_custPath_Validating;
            m_toolStripButtonCheckAll.Click -= m_btnCheckAll_Click;
            m_toolStripButtonUncheckAll.Click -= m_btnUncheckAll_Click;
            m_toolStripButtonExpand.Click -= m_btnExpand_Click;
            m_toolStripButtonCollapse.Click -= m_btnCollapse_Click;
            UnsubscribePackageTableChange();
        }

        public override int RequiredMinimumWidth
        {
            get
            {
                return 200;
            }
        }

        /// <summary>
        /// Only the default button is subscribed. Both radio buttons sit in the same container, so
        /// choosing Custom unchecks Default and this handler runs for either choice. The table is
        /// rebuilt from the newly active folder without validating the custom path first.
        /// </summary>
        private void m_rbPathDefault_CheckedChanged(object sender, EventArgs e)
        {
            m_settings.UseDefaultPdl = m_rbPathDefault.Checked;
            UpdatePdlTextBox();
            UpdateSoftwarePackTable();
            OnPropertyValueChanged();
        }

        /// <summary>
        /// Shows only the text box for the active mode and moves the trailing colon to the label of
        /// the selected radio button. In custom mode the box is reset from the stored
        /// CustomPdlPath, which replaces any text typed but never accepted.
        /// </summary>
        private void UpdatePdlTextBox()
        {
            if (m_settings.UseDefaultPdl)
            {
                m_tbInstPath.Show();
                m_tbCustPath.Hide();
                m_btnCustBrowse.Hide();
                m_rbPathDefault.Text = CyPrjMgmtResource.PDLDefaultPath + ":";
                m_rbPathCustom.Text = CyPrjMgmtResource.Custom;
            }
            else
            {
                m_tbInstPath.Hide();
                m_tbCustPath.Show();
                m_tbCustPath.Text = m_settings.CustomPdlPath;
                m_btnCustBrowse.Show();
                m_rbPathDefault.Text = CyPrjMgmtResource.PDLDefaultPath;
                m_rbPathCustom.Text = CyPrjMgmtResource.Custom + ":";
            }
        }

        /// <summary>
        /// Sets the picker's starting folder from the typed text only when the text is empty or
        /// passes CyDirectory.IsValidPath. Otherwise SelectedPath keeps whatever value it held
        /// before.
        /// </summary>
        private void m_btnCustBrowse_Click(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(m_tbCustPath.Text) || CyDirectory.IsValidPath(m_tbCustPath.Text).IsOk)
            {
                m_btnCustBrowse.SelectedPath = m_tbCustPath.Text;
            }
        }

        /// <summary>
        /// Follows the same steps as the Validating handler. On failure, focus goes back to the
        /// text box, which still holds the rejected path, so leaving the box runs the same check
        /// again.
        /// </summary>
        private void m_btnCustBrowse_PathSelected(object sender, CySelectedEventArgs e)
        {
            m_tbCustPath.Text = e.Selected;
            // Picking the folder that is already stored changes nothing, and the table is not
            // rebuilt.
            if (m_tbCustPath.Text != m_settings.CustomPdlPath)
            {
                if (ValidateCustomPath())
                {
                    m_settings.CustomPdlPath = m_tbCustPath.Text;
                    UpdateSoftwarePackTable();
                    OnPropertyValueChanged();
                }
                else
                {
                    m_tbCustPath.Focus();
                }
            }
        }

        /// <summary>
        /// Runs when focus leaves the custom path box. Setting Cancel keeps focus in the box until
        /// the text either passes validation or matches the stored path again.
        /// </summary>
        void m_custPath_Validating(object sender, CancelEventArgs e)
        {
            if (m_tbCustPath.Text != m_settings.CustomPdlPath)
            {
                if (ValidateCustomPath())
                {
                    m_settings.CustomPdlPath = m_tbCustPath.Text;
                    UpdateSoftwarePackTable();
                    OnPropertyValueChanged();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// An empty path passes and is then stored, which leaves the table empty because
        /// Directory.Exists fails for it. Otherwise the checks stop at the first failure, in this
        /// order: CyDirectory.IsValidPath, then the presence of the pdsc file named by
        /// CyPdlMgr.GetPdlPdscFile, then ObnoVik.Parse. Each failure is reported through the
        /// current message manager, and the method returns false.
        /// </summary>
        private bool ValidateCustomPath()
        {
            string customPath = m_tbCustPath.Text;
            if (!string.IsNullOrEmpty(customPath))
            {
                CyErr err = CyDirectory.IsValidPath(customPath);
                if (err.IsNotOk)
                {
                    prj.InvalidPath(CyApp.CurrentMsgMgr, m_tbCustPath.Text, err.Message);
                    return false;
                }

                string pdscPath = CyPdlMgr.GetPdlPdscFile(customPath);
                if (!File.Exists(pdscPath))
                {
                    prj.InvalidPdl(CyApp.CurrentMsgMgr, string.Format("No pdsc file found in \"{0}\". ", m_tbCustPath.Text));
                    return false;
                }

                // The parse result is only checked for success and then dropped. The table itself
                // is filled later through m_middlewareQuery.
                CyRsltOrErr<ObnoVik> packFileRslt = ObnoVik.Parse(pdscPath);
                if (packFileRslt.IsNotOk)
                {
                    prj.InvalidPdl(CyApp.CurrentMsgMgr, string.Format("Error parsing \"{0}\" ({1}). ", pdscPath, packFileRslt.Error.Message));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the four-column tree table once, places it in m_packagesPanel, takes the saved
        /// selection from settings and subscribes the change handlers. Rows are added later by
        /// UpdateSoftwarePackTable.
        /// </summary>
        private void CreatePackageTable()
        {
            m_swPackageTable = new CyTableView<CyTableViewRowSelector>();
            m_swPackageTable.Dock = DockStyle.Fill;
            m_swPackageTable.RowHeadersVisible = false;
            m_swPackageTable.ColumnHeadersVisible = true;
            m_swPackageTable.DefaultCellStyle.BorderStyle = ButtonBorderStyle.Solid;
            m_swPackageTable.BackColor = SystemColors.Control;
            m_swPackageTable.CurrentCellRequired = false;
            m_swPackageTable.HideSelection = true;

            var colComponents = new CyTableViewColumn();
            colComponents.Name = PackageColName;
            // Name, variant and version columns size to their content, while the description
            // column set to Fill takes the remaining width.
            colComponents.SizeMode = CyTableViewSizeMode.Auto;
            colComponents.Readonly = true;
            colComponents.HeaderCell.Text = CyPrjMgmtResource.SoftwarePackageNameColumnHeader;
            m_swPackageTable.Columns.Add(colComponents);
            // Each column gets a new header cell after it is added, and the header style is then
            // built from that cell's InheritedStyle with near alignment.
            colComponents.HeaderCell = new CyTableViewColumnHeaderCell(CyPrjMgmtResource.SoftwarePackageNameColumnHeader);
            colComponents.HeaderCell.CellStyle = new CyTableViewStyle(colComponents.HeaderCell.InheritedStyle)
            {
                Alignment = StringAlignment.Near
            };

            var colVariants = new CyTableViewColumn();
            colVariants.Name = VariantColName;
            colVariants.SizeMode = CyTableViewSizeMode.Auto;
            // The variant and version columns stay editable so their combo cells can be changed.
            // Text cells placed in them are made read-only one cell at a time.
            colVariants.Readonly = false;
            m_swPackageTable.Columns.Add(colVariants);
            colVariants.HeaderCell = new CyTableViewColumnHeaderCell("Variant");
            colVariants.HeaderCell.CellStyle = new CyTableViewStyle(colVariants.HeaderCell.InheritedStyle)
            {
                Alignment = StringAlignment.Near
            };

            var colVers = new CyTableViewColumn();
            colVers.Name = VersionColName;
            colVers.SizeMode = CyTableViewSizeMode.Auto;
            colVers.Readonly = false;
            m_swPackageTable.Columns.Add(colVers);
            colVers.HeaderCell = new CyTableViewColumnHeaderCell(CyPrjMgmtResource.SoftwarePackageVersionColumnHeader);
            colVers.HeaderCell.CellStyle = new CyTableViewStyle(colVers.HeaderCell.InheritedStyle)
            {
                Alignment = StringAlignment.Near
            };

            var colDescription = new CyTableViewColumn();
            colDescription.Name = DescColName;
            colDescription.SizeMode = CyTableViewSizeMode.Fill;
            colDescription.Readonly = true;
            m_swPackageTable.Columns.Add(colDescription);
            colDescription.HeaderCell = new CyTableViewColumnHeaderCell("Description");
            colDescription.HeaderCell.CellStyle = new CyTableViewStyle(colDescription.HeaderCell.InheritedStyle)
            {
                Alignment = StringAlignment.Near
            };

            m_packagesPanel.Controls.Add(m_swPackageTable);

            // This is the same set instance the settings hold, until the first save replaces both
            // references.
            m_savedPdlSwPackages = m_settings.SelectedPdlSwPackages;

            SubscribePackageTableChange();
        }

        /// <summary>
        /// Both events go to m_table_Changed. Subscribe and Unsubscribe calls must alternate,
        /// because subscribing twice would run the handler twice for each change.
        /// </summary>
        void SubscribePackageTableChange()
        {
            m_swPackageTable.RowCheckedChanged += m_table_Changed;
            m_swPackageTable.CellValueChanged += m_table_Changed;
        }

        void UnsubscribePackageTableChange()
        {
            m_swPackageTable.RowCheckedChanged -= m_table_Changed;
            m_swPackageTable.CellValueChanged -= m_table_Changed;
        }

        /// <summary>
        /// Clears every row and refills the tree from the folder of the active mode. Check states
        /// and chosen versions come from m_savedPdlSwPackages, not from the rows being removed.
        /// </summary>
        private void UpdateSoftwarePackTable()
        {
            // Handlers are unsubscribed while rows are rebuilt so that setting Checked on new rows
            // does not save a half-built selection over the stored one.
            SuspendSwPacketTableUpdates();

            m_swPackageTable.Rows.Clear();

            // Stays null when the folder is missing or the query fails, which skips the insertion
            // loop and leaves the table empty.
            IList<ObnoVik.ComponentGroup> mwList = null;
            // The path is read from the visible text boxes. In custom mode m_tbCustPath holds the
            // stored path, set by UpdatePdlTextBox or by a successful validation.
            var pdlPath = m_settings.UseDefaultPdl ? m_tbInstPath.Text : m_tbCustPath.Text;

            // A missing folder leaves the table empty rather than reporting an error; validation
            // of custom paths happens separately in ValidateCustomPath.
            if (Directory.Exists(pdlPath))
            {
                CyRsltOrErr<CyPdlMgr.MiddlewareSet> middlewareRes = m_middlewareQuery(pdlPath);
                if (middlewareRes.IsOk)
                {
                    mwList = middlewareRes.Value.Components;
                    // m_validConditions keeps the value from the last successful query; when the
                    // path is missing or the query fails it is not cleared, so later checks still
                    // use the old conditions.
                    m_validConditions = middlewareRes.Value.ValidConditions;
                }
            }

            if (mwList != null)
            {
                // This set is shared by every InsertGroup call in one rebuild. For example, with
                // groups for bundle A 1.0 and A 2.0, the call for the first group collects both
                // onto one row, and the call for the second returns at once.
                var referencedGroups = new HashSet<ObnoVik.ComponentGroup>();
                foreach (var compGroup in mwList)
                {
                    InsertGroup(compGroup, mwList, m_validConditions, m_savedPdlSwPackages, referencedGroups);
                }
            }

            // Resuming here resubscribes the change handlers; CheckComponentDependencies only
            // writes error text, so it does not go through m_table_Changed.
            ResumeSwPacketTableUpdates();

            // Dependency warnings are computed with events resumed but before the redraw pass,
            // because they set cell error text on rows that must already be in the tree.
            CheckComponentDependencies(m_swPackageTable.Rows, GetSelectedComponents(m_swPackageTable), m_validConditions);

            SuspendSwPacketTableUpdates();

            // Adding and removing a dummy row forces the table to redraw
            m_swPackageTable.Rows.Add(new CyTableViewRow());
            // The dummy row is added and removed while change events are unsubscribed, so it never
            // reaches m_table_Changed or the saved selection.
            m_swPackageTable.Rows.RemoveAt(m_swPackageTable.Rows.Count - 1);

            ResumeSwPacketTableUpdates();

            // Check all, uncheck all, expand and collapse are disabled when the table is empty.
            // The dummy row has already been removed before this count.
            m_toolStrip1.Enabled = m_swPackageTable.Rows.Count > 0;
        }

        /// <summary>
        /// Places one middleware group in the tree. It finds or creates the class row, then adds
        /// either a bundle row with its components below it or, for a standalone component, the
        /// group rows directly under the class row. The class row is created before the condition
        /// test, so a class can show up with no children.
        /// </summary>
        private void InsertGroup(ObnoVik.ComponentGroup compGroup, IList<ObnoVik.ComponentGroup> middlewareList, Dictionary<string, IList<ComponentDependency>> validConditions, ISet<CyPdlSwPackage> savedPdlSwPackages, HashSet<ObnoVik.ComponentGroup> referencedGroups)
        {
            // A group already consumed as a version sibling of an earlier group is skipped, so
            // each bundle or component appears once even though mwList lists every version
            // separately.
            if ((compGroup.Bundle == null && compGroup.Component == null) || referencedGroups.Contains(compGroup))
                return;

            referencedGroups.Add(compGroup);

            CyTableViewRow row = null;
            string level = null;
            string colValue0 = null;
            CyTableViewRowCollection rows = null;
            CyTableViewCell compCell = null;
            CyTableViewCell versionCell = null;
            CyTableViewCell variantCell = null;
            CyTableViewCell descCell = null;

            // Class rows are shared by every group with the same class value; FindRow matches them
            // by the plain "class" tag and the class text.
            level = "class";
            {
                rows = m_swPackageTable.Rows;
                colValue0 = compGroup.CClass.Value;

                row = FindRow(rows, level, colValue0);
                if (row == null)
                {
                    compCell = new CyTableViewTextCell(false, colValue0);
                    // A class row carries the plain string tag "class" and has no check box.
                    row = CreateRow(compCell, versionCell, variantCell, descCell, level);
                    rows.Add(row);
                }
            }

            if (compGroup.Bundle != null)
            {
                level = "bundle";
                {
                    compCell = null;
                    versionCell = null;
                    variantCell = null;
                    descCell = null;

                    // Bundle rows nest under the class row just found or created.
                    rows = row.Rows;
                    colValue0 = compGroup.Bundle.CBundle;
                    var colValue1 = compGroup.Bundle.CVersion.Value;

                    // When a bundle row with this name already exists under the class, nothing
                    // more is done for this group.
                    row = FindRow(rows, level, colValue0);
                    if (row == null)
                    {
                        var bundle = compGroup.Bundle;
                        // GetSameBundles marks every other version of this bundle as referenced,
                        // so the outer loop in UpdateSoftwarePackTable will not insert them again
                        // as separate rows.
                        var sameBundles = GetSameBundles(compGroup, middlewareList, referencedGroups);
                        var tag = (object)level;

                        if (sameBundles != null)
                        {
                            // The saved version wins; otherwise the highest version is shown, e.g.
                            // saved versions none among "1.0.0" and "2.1.0" picks "2.1.0".
                            var selectedBundle = GetSelectedBundle(sameBundles, savedPdlSwPackages) ?? GetHighestVersionGroup(sameBundles).Bundle;
                            // The combo lists the sibling versions in the descending string order
                            // produced by GetSameBundles, with the restored or highest version
                            // shown.
                            versionCell = GetVersionComboCell(sameBundles, selectedBundle);
                            bundle = selectedBundle;
                            // A RowTag with Groups lets m_table_Changed rebuild the child rows
                            // when a different bundle version is chosen.
                            tag = new RowTag
                            {
                                Level = level,
                                Groups = sameBundles
                            };
                        }
                        else
                        {
                            // A bundle with a single version shows it as read-only text. Its tag
                            // stays the plain string "bundle", so m_table_Changed never rebuilds
                            // its children.
                            versionCell = new CyTableViewTextCell(false, bundle.CVersion.Value);
                            versionCell.Readonly = true;
                        }
                        compCell = new CyTableViewTextCell(false, colValue0);
                        descCell = new CyTableViewTextCell(false, bundle.Description);

                        row = CreateRow(compCell, versionCell, variantCell, descCell, tag);
                        rows.Add(row);

                        // Only the components of the displayed bundle version are inserted.
                        // Another version's components replace them when that version is picked in
                        // the combo.
                        InsertBundle(row, bundle, validConditions, savedPdlSwPackages);
                    }
                }
            }
            else if (compGroup.Component.Condition == null || validConditions.ContainsKey(compGroup.Component.Condition))
            {
                // GetSameComponents must run before insertion so the sibling versions and variants
                // are marked as referenced and collected on one row.
                var sameComponents = GetSameComponents(compGroup.Component, middlewareList, referencedGroups);
                // Standalone components hang directly under the class row and are paired with a
                // null bundle, so their version and class come from the component itself.
                InsertComponent(row, sameComponents, savedPdlSwPackages);
            }
        }

        /// <summary>
        /// Inserts each component of one bundle once, merging components with the same group, API
        /// version and sub into one checkable row. A component whose condition is absent from
        /// validConditions is marked referenced and skipped. GetSameComponentsInBundle does not
        /// look at conditions, so siblings gathered with an inserted component join its row
        /// whatever their own condition.
        /// </summary>
        private static void InsertBundle(CyTableViewRow parentRow, ObnoVik.BundleType bundle, Dictionary<string, IList<ComponentDependency>> validConditions, ISet<CyPdlSwPackage> savedPdlSwPackages)
        {
            // This reference set is local to one bundle and separate from the group set
            // InsertGroup uses.
            var referencedComps = new HashSet<ObnoVik.BundleType.ComponentType>();

            foreach (var comp in bundle.Components)
            {
                if (referencedComps.Contains(comp))
                    continue;

                referencedComps.Add(comp);

                if (comp.Condition != null && !validConditions.ContainsKey(comp.Condition))
                    continue;

                var sameComponents = GetSameComponentsInBundle(comp, bundle, referencedComps);
                InsertComponent(parentRow, sameComponents, savedPdlSwPackages);
            }
        }

        /// <summary>
        /// Walks down from parentRow, reusing rows that FindRow matches and creating missing ones,
        /// until it reaches the level where the component's path ends. That row gets the check box
        /// and a RowTag listing sameComponents. For example, group "G", API version "1.0" and no
        /// sub give a plain "group" row G, then a checkable "apiver" row "1.0 (API)" below it.
        /// </summary>
        private static void InsertComponent(CyTableViewRow parentRow, IList<CyPdscComponent> sameComponents, ISet<CyPdlSwPackage> savedPdlSwPackages)
        {
            CyTableViewRow row = null;
            CyTableViewRowCollection rows = null;
            // The tree below a class or bundle is nested as group, then API version, then sub;
            // missing levels are skipped so a component without API version or sub becomes a
            // checkable leaf directly under its group row.
            var levels = new string[] { "group", "apiver", "sub" };
            string value = null;
            var lastLevel = false;
            // Only the first entry decides the group, API version and sub labels; the siblings
            // share them because they were matched with IsGroupApiSubSame.
            var comp = sameComponents[0];

            CyTableViewCell variantCell = null;
            CyTableViewCell versionCell = null;
            CyTableViewCell compCell = null;
            CyTableViewCell descCell = null;

            foreach (var l in levels)
            {
                compCell = null;
                descCell = null;
                versionCell = null;
                variantCell = null;
                // The rows to search are taken from parentRow on every pass, and parentRow moves
                // down one level at the end of each pass.
                rows = parentRow.Rows;

                switch (l)
                {
                    case "group":
                        value = comp.CGroup.Value;
                        // lastLevel marks the row that carries the check box and the RowTag with
                        // the component list.
                        lastLevel = (comp.CApiVersion == null && comp.CSub == null);
                        row = FindRow(rows, l, value);
                        break;
                    case "apiver":
                        if (comp.CApiVersion == null)
                            continue;
                        // The " (API)" suffix is part of the row text, so FindRow must match it
                        // with the suffix included.
                        value = comp.CApiVersion.Value + " (API)";
                        lastLevel = comp.CSub == null;
                        row = FindRow(rows, l, value);
                        break;
                    case "sub":
                        if (comp.CSub == null)
                            continue;
                        value = comp.CSub.Value;
                        lastLevel = true;
                        row = FindRow(rows, l, value);
                        break;
                }

                if (row == null)
                {
                    compCell = new CyTableViewTextCell(false, value);

                    if (lastLevel)
                    {
                        var isChecked = false;

                        // Several components for the same group, API version and sub become one
                        // row with variant and version combo boxes instead of one row each.
                        if (sameComponents.Count > 1)
                        {
                            bool multipleVariants;
                            bool multipleVersions;
                            CyPdscComponent selectedComp;
                            CheckMultipleComponentsAndUserSelection(sameComponents, savedPdlSwPackages, out multipleVariants, out multipleVersions, out selectedComp, out isChecked);
                            GetVariantVersionComboCells(sameComponents, selectedComp, multipleVariants, multipleVersions, out variantCell, out versionCell);
                            descCell = new CyTableViewTextCell(false, selectedComp.Description);
                        }
                        else
                        {
                            versionCell = new CyTableViewTextCell(false, comp.CVersion.Value);
                            versionCell.Readonly = true;
                            if (comp.CVariant != null)
                            {
                                variantCell = new CyTableViewTextCell(false, comp.CVariant.Value);
                            }

                            descCell = new CyTableViewTextCell(false, comp.Description);
                            // A single component is checked when its exact bundle and component
                            // pair is among the saved packages.
                            isChecked = savedPdlSwPackages != null && savedPdlSwPackages.Contains(new CyPdlSwPackage(comp.Bundle, comp.Component));
                        }

                        row = CreateRow(compCell, versionCell, variantCell, descCell, new RowTag
                        {
                            Level = l,
                            Components = sameComponents
                        });

                        // Checked is set while the callers have the change events unsubscribed,
                        // both during a full rebuild and during a bundle version switch, so it
                        // does not trigger a save.
                        row.ShowCheckBox = true;
                        row.Checked = isChecked;
                    }
                    else
                    {
                        row = CreateRow(compCell, versionCell, variantCell, descCell, l);
                    }
                    rows.Add(row);
                }
                else if (!lastLevel && row.ShowCheckBox)
                {
                    row.ShowCheckBox = false;
                }

                // Leaving the loop here avoids descending further once the checkable row is
                // placed.
                if (lastLevel)
                    break;

                // Descend one level so the next pass searches and adds rows under the row just
                // found or created.
                parentRow = row;
            }
        }

        /// <summary>
        /// Collects the other unreferenced groups with the same bundle name and class, and marks
        /// them referenced. It returns SortedList.Values in descending string order with the
        /// current group included. For example, a current version "1.0" with others "2.0" and "1.5"
        /// yields "2.0", "1.5", "1.0".
        /// </summary>
        private IList<ObnoVik.ComponentGroup> GetSameBundles(ObnoVik.ComponentGroup compGroup, IList<ObnoVik.ComponentGroup> middlewareList, HashSet<ObnoVik.ComponentGroup> referencedGroups)
        {
            SortedList<string, ObnoVik.ComponentGroup> retList = null;

            foreach (var l in middlewareList)
            {
                // Bundles match on name and class, with version left free, so the result lists
                // every available version of one bundle.
                if (!referencedGroups.Contains(l) && l.Bundle != null &&
                    l.Bundle.CBundle == compGroup.Bundle.CBundle &&
                    l.Bundle.CClass.Value == compGroup.Bundle.CClass.Value)
                {
                    if (retList == null)
                        retList = new SortedList<string, ObnoVik.ComponentGroup>(new DescedingComparer<string>());
                        
                    // SortedList.Add throws on a duplicate key, so two groups with the same bundle
                    // name, class and version would raise here.
                    retList.Add(l.Bundle.CVersion.Value, l);
                    referencedGroups.Add(l);
                }
            }
            
            if (retList != null)
            {
                // The current group is added last because the loop skips it only when it is
                // already in referencedGroups, which InsertGroup ensures before this call.
                retList.Add(compGroup.Bundle.CVersion.Value, compGroup);
                return retList.Values;
            }
            // Null means the bundle has only one version, and the caller shows a read-only version
            // text cell instead of a combo box.
            return null;
        }

        /// <summary>
        /// Starts with the given component, then adds unreferenced standalone components with the
        /// same class, group, API version and sub. The given component's own group is already
        /// referenced by InsertGroup, so the loop does not add it a second time.
        /// </summary>
        private static IList<CyPdscComponent> GetSameComponents(ObnoVik.ComponentType compType, IList<ObnoVik.ComponentGroup> middlewareList, HashSet<ObnoVik.ComponentGroup> referencedGroups)
        {
            var list = new List<CyPdscComponent>();
            list.Add(new CyPdscComponent(null, compType));
            foreach (var l in middlewareList)
            {
                var comp = l.Component;
                if (!referencedGroups.Contains(l) && comp != null &&
                    comp.CClass.Value == compType.CClass.Value &&
                    IsGroupApiSubSame(comp, compType))
                {
                    // Only components that both have a variant or both lack one are gathered, so
                    // the variant combo never mixes a missing variant with named ones.
                    if ((comp.CVariant == null && compType.CVariant == null) || (comp.CVariant != null && compType.CVariant != null))
                    {
                        list.Add(new CyPdscComponent(null, comp));
                        referencedGroups.Add(l);
                    }
                }
            }

            // The list is sorted descending by version only when the first two versions differ;
            // otherwise the original order is kept.
            if (list.Count > 1 && list[0].CVersion.Value != list[1].CVersion.Value)
            {
                // version not unique
                // Sorting is by string, not by numeric version, so "10.0" sorts before "9.0"
                // in descending order.
                var sorted = list.OrderBy(c => c.CVersion.Value, new DescedingComparer<string>()).ToList();
                return sorted;
            }
            return list;
        }

        /// <summary>
        /// Joins the version and variant text with no separator. For example, version "1.2" and
        /// variant "A" give "1.2A"; a null variant adds nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static string GetVariantVersionKey(ObnoVik.CvariantType variant, ObnoVik.ComponentVersionType version)
        {
            return version.Value + (variant != null ? variant.Value : string.Empty);
        }

        /// <summary>
        /// Builds the list for one row inside a bundle: the given component first, then each
        /// unreferenced bundle component with the same group, API version and sub. Every entry is
        /// paired with the bundle, so CVersion reports the bundle version for all of them. As a
        /// result only a variant combo can appear on these rows, and the version stays read-only
        /// text.
        /// </summary>
        private static IList<CyPdscComponent> GetSameComponentsInBundle(ObnoVik.BundleType.ComponentType compType, ObnoVik.BundleType bundle, HashSet<ObnoVik.BundleType.ComponentType> referencedComps)
        {
            var list = new List<CyPdscComponent>();
            list.Add(new CyPdscComponent(bundle, compType));
            foreach (var c in bundle.Components)
            {
                // Within a bundle there is no variant check, unlike GetSameComponents, so
                // components with and without a variant can share one row.
                if (!referencedComps.Contains(c) && (IsGroupApiSubSame(c, compType)))
                {
                    list.Add(new CyPdscComponent(bundle, c));
                    referencedComps.Add(c);
                }
            }
            return list;
        }

        /// <summary>
        /// Group is always compared. API version and sub match when both are null, or when both are
        /// set with equal values; a value on one side and null on the other counts as a mismatch.
        /// </summary>
        private static bool IsGroupApiSubSame(ObnoVik.BundleType.ComponentType cmp1, ObnoVik.BundleType.ComponentType cmp2)
        {
            if (cmp1.CGroup.Value == cmp2.CGroup.Value &&
                ((cmp1.CApiVersion == null && cmp2.CApiVersion == null) || (cmp1.CApiVersion != null && cmp2.CApiVersion != null && cmp1.CApiVersion.Value == cmp2.CApiVersion.Value)) &&
                ((cmp1.CSub == null && cmp2.CSub == null) || (cmp1.CSub != null && cmp2.CSub != null && cmp1.CSub.Value == cmp2.CSub.Value)))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the first group with the greatest parsed version; on a tie the earlier group
        /// stays, because only a strictly greater version replaces it. Empty input returns null.
        /// </summary>
        private static ObnoVik.ComponentGroup GetHighestVersionGroup(IEnumerable<ObnoVik.ComponentGroup> bundleGroups)
        {
            ObnoVik.ComponentGroup retComp = null;
            foreach (var group in bundleGroups)
            {
                if (retComp == null)
                {
                    retComp = group;
                }
                else
                {
                    // Version.Parse throws on a version string that is not numeric dotted, so a
                    // malformed bundle version stops the table build.
                    var groupVersion = Version.Parse(group.Bundle.CVersion.Value);
                    var selectedVersion = Version.Parse(retComp.Bundle.CVersion.Value);
                    if (selectedVersion < groupVersion)
                    {
                        retComp = group;
                    }
                }
            }
            return retComp;
        }

        /// <summary>
        /// Returns null when no saved package matches any version, or when nothing is saved, and
        /// the caller then falls back to the highest version.
        /// </summary>
        private ObnoVik.BundleType GetSelectedBundle(IList<ObnoVik.ComponentGroup> sameBundleGroups, ISet<CyPdlSwPackage> savedPdlSwPackages)
        {
            ObnoVik.BundleType retBundle = null;
            if (sameBundleGroups != null && savedPdlSwPackages != null)
            {
                foreach (var group in sameBundleGroups)
                {
                    // The first saved package that matches any sibling version by bundle name,
                    // class and version decides the selected bundle.
                    var savedPkg = savedPdlSwPackages.FirstOrDefault(pkg => pkg.CBundle != null && pkg.CBundle == group.Bundle.CBundle && pkg.CClass == group.Bundle.CClass.Value && pkg.CVersion == group.Bundle.CVersion.Value);
                    if (savedPkg != null)
                    {
                        retBundle = group.Bundle;
                        break;
                    }
                }
            }
            return retBundle;
        }

        /// <summary>
        /// Adds one combo item per sibling version, in the list order passed in.
        /// </summary>
        private static CyTableViewComboBoxCell<string> GetVersionComboCell(IList<ObnoVik.ComponentGroup> sameBundleGroups, ObnoVik.BundleType selectedBundle)
        {
            var cell = new CyTableViewComboBoxCell<string>(false);
            foreach (var l in sameBundleGroups)
                cell.Items.Add(l.Bundle.CVersion.Value);
            // The selected item is set after all versions are added so it is always one of the
            // combo's items.
            cell.SelectedItem = selectedBundle.CVersion.Value;
            return cell;
        }

        /// <summary>
        /// Scans the siblings once to find the highest parsed version and whether variants or
        /// version strings differ from the first entry. It then picks the shown component: the
        /// first sibling found in the saved set, with the row checked, or else the highest version,
        /// with the row unchecked. For example, versions "1.0" and "2.0" with nothing saved select
        /// "2.0" and leave the row unchecked.
        /// </summary>
        private static void CheckMultipleComponentsAndUserSelection(IList<CyPdscComponent> sameComponents, ISet<CyPdlSwPackage> savedPdlSwPackages, out bool multipleVariants, out bool multipleVersions, out CyPdscComponent selectedComp, out bool checkCheckBox)
        {
            multipleVariants = false;
            multipleVersions = false;
            CyPdscComponent componentFirst = null;
            // Starts from the first entry, so the first pass of the loop only compares that entry
            // with itself.
            var highestComp = sameComponents[0];
            foreach (var comp in sameComponents)
            {
                // Parsed numerically, unlike the string sort in GetSameComponents, so the default
                // pick is the true highest version.
                var compVersion = Version.Parse(comp.CVersion.Value);
                var highestVersion = Version.Parse(highestComp.CVersion.Value);
                if (highestVersion < compVersion)
                {
                    highestComp = comp;
                }
                
                if (componentFirst == null)
                {
                    componentFirst = comp;
                }
                else
                {
                    // A component with no variant never sets multipleVariants, so the variant
                    // combo appears only when at least two named variants differ.
                    if (comp.CVariant != null && componentFirst.CVariant != null && (comp.CVariant.Value != componentFirst.CVariant.Value))
                    {
                        multipleVariants = true;
                    }

                    // Versions are compared as strings here, so "1.0" and "1.0.0" count as
                    // different versions.
                    if (comp.CVersion.Value != componentFirst.CVersion.Value)
                    {
                        multipleVersions = true;
                    }
                }
            }

            selectedComp = null;
            if (savedPdlSwPackages != null)
            {
                foreach (var c in sameComponents)
                {
                    // The first sibling found in the saved set becomes the shown choice and the
                    // row starts checked.
                    if (savedPdlSwPackages.Contains(new CyPdlSwPackage(c.Bundle, c.Component)))
                    {
                        selectedComp = c;
                        break;
                    }
                }
            }
            if (selectedComp == null)
            {
                selectedComp = highestComp;
                checkCheckBox = false;
            }
            else
            {
                checkCheckBox = true;
            }
        }

        /// <summary>
        /// Item lists are built from the siblings in order, with one Items.Add per sibling. The
        /// variant combo starts on the selected component's variant, and the version combo on its
        /// version.
        /// </summary>
        private static void GetVariantVersionComboCells(IList<CyPdscComponent> sameComponents, CyPdscComponent selectedComp, bool multipleVariants, bool multipleVersions, out CyTableViewCell variantCell, out CyTableViewCell versionCell)
        {
            if (multipleVariants)
            {
                var varCell = new CyTableViewComboBoxCell<string>(false);
                foreach (var l in sameComponents)
                    varCell.Items.Add(l.CVariant.Value);
                varCell.SelectedItem = selectedComp.CVariant.Value;
                variantCell = varCell;
            }
            else
            {
                // Without a variant combo the cell stays null, so CreateRow fills in a read-only
                // empty cell, and GetSelectedComponent matches on version alone.
                variantCell = null;
            }
            if (multipleVersions)
            {
                var verCell = new CyTableViewComboBoxCell<string>(false);
                foreach (var l in sameComponents)
                    verCell.Items.Add(l.CVersion.Value);

                verCell.SelectedItem = selectedComp.CVersion.Value;
                versionCell = verCell;
            }
            else
            {
                // With one version shared by all siblings, a read-only text cell is shown;
                // GetSelectedComponent reads it back through the text cell branch.
                versionCell = new CyTableViewTextCell(false, sameComponents[0].CVersion.Value);
                versionCell.Readonly = true;
            }
        }

        /// <summary>
        /// Suspend and Resume each change the subscription once, so calls must alternate.
        /// UpdateSoftwarePackTable runs two Suspend and Resume pairs one after the other.
        /// </summary>
        private void SuspendSwPacketTableUpdates()
        {
            UnsubscribePackageTableChange();
            m_swPackageTable.SuspendLayout();
            m_swPackageTable.SuspendBoundsUpdates();
        }

        /// <summary>
        /// Layout and bounds updates resume before the handlers come back, so that work does not
        /// reach m_table_Changed.
        /// </summary>
        private void ResumeSwPacketTableUpdates()
        {
            m_swPackageTable.ResumeLayout();
            m_swPackageTable.ResumeBoundsUpdates();
            SubscribePackageTableChange();
        }

        /// <summary>
        /// Searches only the given collection, not its descendants, and returns null when no row
        /// matches. It relies on every row's first cell being a CyTableViewTextCell, which
        /// CreateRow provides whenever it creates the first cell itself.
        /// </summary>
        private static CyTableViewRow FindRow(CyTableViewRowCollection rows, string level, string col0name)
        {
            var row = rows.FirstOrDefault(r =>
            {
                // A tag is either a plain level string or a RowTag; any other tag type, including
                // null, throws the cast.
                var l = r.Tag is string ? (string)r.Tag : ((RowTag)r.Tag).Level;
                if (l != level)
                    return false;

                // Rows are matched by level and first-column text, so two nodes at the same level
                // with the same label merge into one row.
                return col0name == ((CyTableViewTextCell)r.Cells[PackageColName]).Text;
            });
            return row;
        }

        private static CyTableViewRow CreateRow(CyTableViewCell compCell, CyTableViewCell versionCell, CyTableViewCell variantCell, CyTableViewCell descCell, object tag)
        {
            // Every row gets all four cells so column lookups by name never hit a missing cell;
            // empty variant and version cells are read-only.
            if (compCell == null) compCell = new CyTableViewTextCell(false);
            if (variantCell == null) { variantCell = new CyTableViewTextCell(false); variantCell.Readonly = true; }
            if (versionCell == null) { versionCell = new CyTableViewTextCell(false); versionCell.Readonly = true; }
            if (descCell == null) descCell = new CyTableViewTextCell(false);
            // The cell order must follow the column order set in CreatePackageTable: package,
            // variant, version, description.
            var row = new CyTableViewRow(new CyTableViewCell[] { compCell, variantCell, versionCell, descCell });
            row.Tag = tag;
            return row;
        }

        private void m_btnExpand_Click(object sender, EventArgs e)
        {
            m_swPackageTable.ExpandAll();
        }

        private void m_btnCollapse_Click(object sender, EventArgs e)
        {
            m_swPackageTable.CollapseAll();
        }

        private void m_btnCheckAll_Click(object sender, EventArgs e)
        {
            CheckUncheckAll(true);
        }

        private void m_btnUncheckAll_Click(object sender, EventArgs e)
        {
            CheckUncheckAll(false);
        }

        /// <summary>
        /// Changes every leaf check box at once and then saves, rechecks dependencies and reports
        /// one property change for the whole operation.
        /// </summary>
        private void CheckUncheckAll(bool check)
        {
            // Events are off while toggling so each changed row does not save and recheck; the
            // save and check run once afterwards.
            UnsubscribePackageTableChange();
            CheckUncheckAll(m_swPackageTable.Rows, check);

            SubscribePackageTableChange();

            var selectedComps = GetSelectedComponents(m_swPackageTable);
            SaveSelectedComponents(selectedComps);

            // Warnings are refreshed on every leaf, because toggling all rows can satisfy or break
            // any condition.
            CheckComponentDependencies(m_swPackageTable.Rows, selectedComps, m_validConditions);

            OnPropertyValueChanged();
        }

        /// <summary>
        /// Rows with children are recursed into and never toggled. Only childless rows that show a
        /// check box change, and only when their state differs from the target.
        /// </summary>
        private void CheckUncheckAll(CyTableViewRowCollection rows, bool check)
        {
            foreach (var row in rows)
            {
                // Only leaf rows are toggled; parent rows have no check box of their own.
                if (row.Rows != null && row.Rows.Count > 0)
                {
                    CheckUncheckAll(row.Rows, check);
                }
                else if (row.ShowCheckBox)
                {
                    if (row.Checked != check)
                    {
                        row.Checked = check;
                    }
                }
            }
        }

        /// <summary>
        /// Handles both check box and cell edits. A combo change in the variant or version column
        /// updates the description, or for a multi-version bundle rebuilds its children. After
        /// that, the whole selection is gathered again, warnings are refreshed and the selection is
        /// saved.
        /// </summary>
        private void m_table_Changed(object sender, EventArgs e)
        {
            // RowCheckedChanged does not carry a cell, so check box changes skip straight to
            // saving and dependency checking.
            if (e is CyTableViewCellEventArgs)
            {
                var cell = ((CyTableViewCellEventArgs)e).Cell;
                var variantIdx = m_swPackageTable.Columns[VariantColName].Index;
                var versionIdx = m_swPackageTable.Columns[VersionColName].Index;
                if (cell.ColumnIndex == variantIdx || cell.ColumnIndex == versionIdx)
                {
                    var comboCell = cell as CyTableViewComboBoxCell<string>;
                    if (comboCell != null)
                    {
                        var row = cell.OwningRow;
                        var tag = row.Tag as RowTag;
                        if (tag != null)
                        {
                            if (tag.Components != null)
                            {
                                var isVariant = cell.ColumnIndex == variantIdx;
                                foreach (var c in tag.Components)
                                {
                                    // Matching by one column only picks the first component with
                                    // that variant or version to supply the description.
                                    string val = isVariant ? c.CVariant.Value : c.CVersion.Value;
                                    if (val == comboCell.SelectedItem)
                                    {
                                        row.Cells[DescColName].Value = c.Description;
                                        break;
                                    }
                                }
                            }
                            else if (tag.Groups != null)
                            {
                                // Bundle rows only ever have a version combo, so a variant change
                                // on them does nothing here.
                                if (cell.ColumnIndex == versionIdx)
                                {
                                    var group = tag.Groups.FirstOrDefault(grp => grp.Bundle.CVersion.Value == comboCell.SelectedItem);
                                    if (group != null)
                                    {
                                        // Updates are suspended while the bundle's children are
                                        // rebuilt so the new rows' check states do not trigger
                                        // this handler recursively.
                                        SuspendSwPacketTableUpdates();

                                        row.Cells[DescColName].Value = group.Bundle.Description;
                                        row.Rows.Clear();
                                        // Children of the newly chosen bundle version are checked
                                        // against m_savedPdlSwPackages, so the old selection
                                        // carries over where packages match.
                                        InsertBundle(row, group.Bundle, m_validConditions, m_savedPdlSwPackages);

                                        // The bundle row becomes the selected item once its
                                        // children have been replaced.
                                        m_swPackageTable.Selection.SelectedItem = row;
                                        ResumeSwPacketTableUpdates();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The selection is gathered after any bundle rebuild, so newly inserted children that
            // start checked are included.
            var selectedComps = GetSelectedComponents(m_swPackageTable);
            // Dependencies are checked before saving; both use the same selection set gathered
            // once.
            CheckComponentDependencies(m_swPackageTable.Rows, selectedComps, m_validConditions);
            SaveSelectedComponents(selectedComps);

            OnPropertyValueChanged();
        }

        /// <summary>
        /// Turns each chosen component back into a bundle-and-component package, with a null bundle
        /// for standalone components, and builds a new set rather than editing the old one.
        /// </summary>
        private void SaveSelectedComponents(ISet<CyPdscComponent> selectedComponents)
        {
            ISet<CyPdlSwPackage> pkgs = new HashSet<CyPdlSwPackage>();
            foreach (var comp in selectedComponents)
            {
                pkgs.Add(new CyPdlSwPackage(comp.Bundle, comp.Component));
            }
            // Both fields share one new set, so later rebuilds restore what the user last checked.
            m_settings.SelectedPdlSwPackages = m_savedPdlSwPackages = pkgs;
        }

        /// <summary>
        /// Walks every leaf. Only a checked leaf whose chosen component has a condition with a
        /// non-empty dependency list can get warning text, and that text is the condition tree
        /// written by SatisfiedComponentDependencies.
        /// </summary>
        private void CheckComponentDependencies(CyTableViewRowCollection rows, ISet<CyPdscComponent> selectedComponents, Dictionary<string, IList<ComponentDependency>> validConditions)
        {
            foreach (var row in rows)
            {
                if (row.Rows != null && row.Rows.Count > 0)
                {
                    CheckComponentDependencies(row.Rows, selectedComponents, validConditions);
                }
                else
                {
                    string dependencyCheckErrorText = null;
                    if (row.ShowCheckBox && row.Checked)
                    {
                        // Returns null when the row's combo choices match no sibling; such a row
                        // gets no warning.
                        var comp = GetSelectedComponent(row);
                        if (comp != null && comp.Condition != null)
                        {
                            // The indexer throws if the condition is missing; rows only exist for
                            // components whose condition passed the validConditions filter when
                            // inserted.
                            var dependendralaZa = validConditions[comp.Condition];
                            if (dependendralaZa != null && dependendralaZa.Count > 0)
                            {
                                var sb = new StringBuilder();
                                if (!SatisfiedComponentDependencies(dependendralaZa, selectedComponents, sb))
                                {
                                    dependencyCheckErrorText = sb.ToString();
                                }
                            }
                        }
                    }
                    if (row.ShowCheckBox)
                    {
                        // Rows without a warning get null error text, which clears a warning left
                        // from an earlier check.
                        row.Cells[0].ErrorType = CyTableViewCell.CyErrType.Info;
                        row.Cells[0].ErrorText = dependencyCheckErrorText;
                    }
                }
            }
        }

        /// <summary>
        /// Each listed dependency is described into sb whether or not it holds, so the warning text
        /// shows the whole condition tree indented four spaces per depth.
        /// </summary>
        private bool SatisfiedComponentDependencies(IList<ComponentDependency> compDependingConditions, ISet<CyPdscComponent> selectedComponents, StringBuilder sb, int depth = 0)
        {
            var acceptCount = 0;
            var isSatisfiedAccept = false;
            var isSatisfiedRequire = true;
            var isSatisfiedDeny = false;

            foreach (var dependency in compDependingConditions)
            {
                // The indent is rebuilt for each entry at four spaces per depth; for example,
                // depth 2 gives eight spaces.
                var spaceStr = string.Empty;
                for (int j = 0; j < depth; j++) spaceStr += "    ";

                bool isSatisfied;
                // A nested entry is evaluated recursively, and its overall result then counts
                // under this entry's own criteria.
                if (dependency.NestedDependencies != null)
                {
                    sb.AppendLine(spaceStr + dependency.Criteria);
                    isSatisfied = SatisfiedComponentDependencies(dependency.NestedDependencies, selectedComponents, sb, depth + 1);
                }
                else
                {
                    var filter = dependency.FilterType;

                    sb.AppendFormat("{0}{1} {2}", spaceStr, dependency.Criteria, filter.ToStringForComponent());
                    sb.AppendLine();

                    // A leaf entry holds when GetDependingComponent finds a selected component
                    // that matches the filter. The selection is converted to tuples again for each
                    // leaf entry.
                    var comp = CyPdscProcessor.GetDependingComponent(GetTuples(selectedComponents), filter);
                    isSatisfied = comp != null;
                }

                // Example: require X holds, accept Y fails, accept Z holds and deny W fails.
                // Require stays true, accept becomes true through Z and deny stays false, so the
                // result is true.
                switch (dependency.Criteria)
                {
                    case ObnoVik.ConditionType.Criteria.require:
                        isSatisfiedRequire = isSatisfiedRequire && isSatisfied;
                        break;
                    case ObnoVik.ConditionType.Criteria.accept:
                        isSatisfiedAccept = isSatisfiedAccept || isSatisfied;
                        acceptCount++;
                        break;
                    case ObnoVik.ConditionType.Criteria.deny:
                        isSatisfiedDeny = isSatisfiedDeny || isSatisfied;
                        break;
                }
            }
            // All require entries must hold, at least one accept must hold if any accept exists,
            // and no deny may hold; an empty list is satisfied.
            return isSatisfiedRequire && (acceptCount == 0 || isSatisfiedAccept) && !isSatisfiedDeny;
        }

        /// <summary>
        /// The tuple's bundle is null for standalone components.
        /// </summary>
        private static IEnumerable<Tuple<ObnoVik.BundleType, ObnoVik.BundleType.ComponentType>> GetTuples(ISet<CyPdscComponent> compSet)
        {
            var retL = new List<Tuple<ObnoVik.BundleType, ObnoVik.BundleType.ComponentType>>();
            foreach (var s in compSet)
            {
                retL.Add(Tuple.Create(s.Bundle, s.Component));
            }
            return retL;
        }

        /// <summary>
        /// Each checked leaf adds at most one component, the one that matches its combo choices.
        /// </summary>
        private static ISet<CyPdscComponent> GetSelectedComponents(CyTableView<CyTableViewRowSelector> swPackageTable)
        {
            var selectedComps = new HashSet<CyPdscComponent>();
            AddSelectedComponent(selectedComps, swPackageTable.Rows);
            return selectedComps;
        }

        private static void AddSelectedComponent(HashSet<CyPdscComponent> selectedComps, CyTableViewRowCollection rows)
        {
            foreach (var row in rows)
            {
                if (row.Rows != null && row.Rows.Count > 0)
                {
                    AddSelectedComponent(selectedComps, row.Rows);
                }
                else
                {
                    if (row.ShowCheckBox && row.Checked)
                    {
                        var selectedComp = GetSelectedComponent(row);
                        if (selectedComp != null)
                        {
                            selectedComps.Add(selectedComp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A row with a single entry returns that entry. A row with several entries picks by the
        /// variant combo, if there is one, and by the version combo or text. A row with a null or
        /// empty component list returns null. For example, siblings (A, 1.0) and (B, 1.0) with
        /// variant B chosen and version text 1.0 give (B, 1.0).
        /// </summary>
        private static CyPdscComponent GetSelectedComponent(CyTableViewRow row)
        {
            // The direct cast throws if a leaf with a check box carries a plain string tag; leaves
            // built by InsertComponent always carry a RowTag.
            var tag = (RowTag)row.Tag;
            if (tag != null && tag.Components != null)
            {
                if (tag.Components.Count == 1)
                {
                    return tag.Components[0];
                }
                else if (tag.Components.Count > 1)
                {

                    string variant = null;
                    var hasVariantCombo = false;
                    {
                        // When the variant cell is not a combo, hasVariantCombo stays false and
                        // the variant is ignored in the match below.
                        var cell = row.Cells[VariantColName] as CyTableViewComboBoxCell<string>;
                        if (cell != null)
                        {
                            variant = cell.SelectedItem;
                            hasVariantCombo = true;
                        }
                    }
                    string version = null;
                    {
                        var cell = row.Cells[VersionColName] as CyTableViewComboBoxCell<string>;
                        if (cell != null)
                        {
                            version = cell.SelectedItem;
                        }
                        else
                        {
                            var cell2 = row.Cells[VersionColName] as CyTableViewTextCell;
                            if (cell2 != null)
                            {
                                version = cell2.Text;
                            }
                        }
                    }
                    // The choice is the sibling matching both the selected variant and version; a
                    // combination that does not exist returns null and the row counts as
                    // unselected.
                    var comp = tag.Components.FirstOrDefault(c => 
                        (!hasVariantCombo || (c.CVariant == null && variant == null) || (c.CVariant != null && c.CVariant.Value == variant)) && 
                        c.CVersion.Value == version);
                    return comp;
                }
            }
            return null;
        }

        /// <summary>
        /// Handlers are detached only when disposing managed resources; after that, the designer
        /// components and the base control are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before disposing the child controls.
                PerformDispose();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls at fixed designer positions. The package table
        /// is not created here; CreatePackageTable adds it to m_packagesPanel. The radio button
        /// texts set here are replaced by UpdatePdlTextBox from resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_btnCustBrowse = new CyBrowseButton();
            this.m_tbCustPath = new TextBox();
            this.m_tbInstPath = new TextBox();
            this.m_rbPathCustom = new RadioButton();
            this.m_rbPathDefault = new RadioButton();
            this.m_packagesPanel = new Panel();
            this.m_lblPackages = new Label();
            this.m_toolStrip1 = new ToolStrip();
            this.m_toolStripButtonCheckAll = new ToolStripButton();
            this.m_toolStripButtonUncheckAll = new ToolStripButton();
            this.m_toolStripButtonExpand = new ToolStripButton();
            this.m_toolStripButtonCollapse = new ToolStripButton();
            this.m_toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnCustBrowse
            // 
            this.m_btnCustBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_btnCustBrowse.AutoSize = true;
            this.m_btnCustBrowse.Description = null;
            this.m_btnCustBrowse.FlatStyle = FlatStyle.System;
            this.m_btnCustBrowse.Location = new Point(469, 29);
            this.m_btnCustBrowse.Name = "m_btnCustBrowse";
            this.m_btnCustBrowse.SelectedPath = null;
            this.m_btnCustBrowse.Size = new Size(34, 26);
            this.m_btnCustBrowse.TabIndex = 4;
            this.m_btnCustBrowse.Text = "...";
            this.m_btnCustBrowse.UseVisualStyleBackColor = true;
            // 
            // m_tbCustPath
            // 
            this.m_tbCustPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_tbCustPath.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.m_tbCustPath.AutoCompleteSource = AutoCompleteSource.FileSystem;
            this.m_tbCustPath.Location = new Point(89, 31);
            this.m_tbCustPath.Name = "m_tbCustPath";
            this.m_tbCustPath.Size = new Size(374, 22);
            this.m_tbCustPath.TabIndex = 3;
            // 
            // m_tbInstPath
            // 
            this.m_tbInstPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_tbInstPath.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.m_tbInstPath.AutoCompleteSource = AutoCompleteSource.FileSystem;
            this.m_tbInstPath.Enabled = false;
            this.m_tbInstPath.Location = new Point(189, 3);
            this.m_tbInstPath.Name = "m_tbInstPath";
            this.m_tbInstPath.Size = new Size(314, 22);
            this.m_tbInstPath.TabIndex = 1;
            // 
            // m_rbPathCustom
            // 
            this.m_rbPathCustom.AutoSize = true;
            this.m_rbPathCustom.Location = new Point(3, 32);
            this.m_rbPathCustom.Name = "m_rbPathCustom";
            this.m_rbPathCustom.Size = new Size(80, 21);
            this.m_rbPathCustom.TabIndex = 0;
            this.m_rbPathCustom.TabStop = true;
            this.m_rbPathCustom.Text = "Custom:";
            this.m_rbPathCustom.UseVisualStyleBackColor = true;
            // 
            // m_rbPathDefault
            // 
            this.m_rbPathDefault.AutoSize = true;
            this.m_rbPathDefault.Location = new Point(3, 3);
            this.m_rbPathDefault.Name = "m_rbPathDefault";
            this.m_rbPathDefault.Size = new Size(192, 21);
            this.m_rbPathDefault.TabIndex = 0;
            this.m_rbPathDefault.TabStop = true;
            this.m_rbPathDefault.Text = "Default (Tools > Options):";
            this.m_rbPathDefault.UseVisualStyleBackColor = true;
            // 
            // m_packagesPanel
            // 
            this.m_packagesPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_packagesPanel.Location = new Point(3, 113);
            this.m_packagesPanel.Name = "m_packagesPanel";
            this.m_packagesPanel.Size = new Size(500, 82);
            this.m_packagesPanel.TabIndex = 1;
            // 
            // m_lblPackages
            // 
            this.m_lblPackages.AutoSize = true;
            this.m_lblPackages.Location = new Point(3, 69);
            this.m_lblPackages.Name = "m_lblPackages";
            this.m_lblPackages.Size = new Size(175, 17);
            this.m_lblPackages.TabIndex = 0;
            this.m_lblPackages.Text = "Software package imports:";
            // 
            // m_toolStrip1
            // 
            this.m_toolStrip1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_toolStrip1.AutoSize = false;
            this.m_toolStrip1.Dock = DockStyle.None;
            this.m_toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.m_toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.m_toolStripButtonExpand,
                this.m_toolStripButtonCollapse,
                this.m_toolStripButtonCheckAll,
                this.m_toolStripButtonUncheckAll});
            this.m_toolStrip1.Location = new Point(3, 86);
            this.m_toolStrip1.Name = "toolStrip1";
            this.m_toolStrip1.RenderMode = ToolStripRenderMode.System;
            this.m_toolStrip1.Size = new Size(500, 27);
            this.m_toolStrip1.TabIndex = 7;
            this.m_toolStrip1.Text = "toolStrip1";
            // 
            // m_toolStripButtonCheckAll
            // 
            this.m_toolStripButtonCheckAll.Image = CyPrjMgmtResource.CheckAllImage;
            this.m_toolStripButtonCheckAll.ImageTransparentColor = Color.Magenta;
            this.m_toolStripButtonCheckAll.Name = "m_toolStripButtonCheckAll";
            this.m_toolStripButtonCheckAll.Size = new Size(90, 24);
            this.m_toolStripButtonCheckAll.Text = "Check All";
            // 
            // m_toolStripButtonUncheckAll
            // 
            this.m_toolStripButtonUncheckAll.Image = CyPrjMgmtResource.UncheckAllImage;
            this.m_toolStripButtonUncheckAll.ImageTransparentColor = Color.Magenta;
            this.m_toolStripButtonUncheckAll.Name = "m_toolStripButtonUncheckAll";
            this.m_toolStripButtonUncheckAll.Size = new Size(106, 24);
            this.m_toolStripButtonUncheckAll.Text = "Uncheck All";
            // 
            // m_toolStripButtonExpand
            // 
            this.m_toolStripButtonExpand.Image = CyPrjMgmtResource.ExpandTree;
            this.m_toolStripButtonExpand.ImageTransparentColor = Color.Magenta;
            this.m_toolStripButtonExpand.Name = "m_toolStripButtonExpand";
            this.m_toolStripButtonExpand.Size = new Size(78, 24);
            this.m_toolStripButtonExpand.Text = "Expand";
            // 
            // m_toolStripButtonCollapse
            // 
            this.m_toolStripButtonCollapse.Image = CyPrjMgmtResource.CollapseTree;
            this.m_toolStripButtonCollapse.ImageTransparentColor = Color.Magenta;
            this.m_toolStripButtonCollapse.Name = "m_toolStripButtonCollapse";
            this.m_toolStripButtonCollapse.Size = new Size(86, 24);
            this.m_toolStripButtonCollapse.Text = "Collapse";
            // 
            // CyBuildSettingPdlControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.m_toolStrip1);
            this.Controls.Add(this.m_btnCustBrowse);
            this.Controls.Add(this.m_lblPackages);
            this.Controls.Add(this.m_tbCustPath);
            this.Controls.Add(this.m_packagesPanel);
            this.Controls.Add(this.m_rbPathCustom);
            this.Controls.Add(this.m_tbInstPath);
            this.Controls.Add(this.m_rbPathDefault);
            this.Name = "CyBuildSettingPdlControl";
            this.Size = new Size(506, 198);
            this.m_toolStrip1.ResumeLayout(false);
            this.m_toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region private classes
        /// <summary>
        /// Reverses the default ordering so sorted lists keep the highest key first.
        /// </summary>
        private class DescedingComparer<T> : IComparer<T>
        {
            /// <summary>
            /// Swapping the arguments reverses the order. For example, Compare("1.5", "2.0")
            /// returns Default.Compare("2.0", "1.5"), which is positive, so "2.0" sorts first.
            /// </summary>
            public int Compare(T x, T y)
            {
                return Comparer<T>.Default.Compare(y, x);
            }
        }

        /// <summary>
        /// Level names the tree level; Groups is set for bundles with several versions, Components
        /// for checkable leaves.
        /// </summary>
        private class RowTag
        {
            /// <summary>
            /// FindRow compares this in the same way as a plain string tag.
            /// </summary>
            public string Level;
            /// <summary>
            /// The sibling bundle versions from GetSameBundles; m_table_Changed searches them by
            /// version text.
            /// </summary>
            public IList<ObnoVik.ComponentGroup> Groups;
            /// <summary>
            /// Sibling components for one checkable row; the first entry decides the row's group,
            /// API version and sub labels.
            /// </summary>
            public IList<CyPdscComponent> Components;
        }

        /// <summary>
        /// Pairs a component with the bundle it came from; Bundle is null for standalone
        /// components, so version and class come from the component itself.
        /// </summary>
        private class CyPdscComponent
        {
            /// <summary>
            /// Null for standalone components; set for components listed inside a bundle.
            /// </summary>
            public readonly ObnoVik.BundleType Bundle;
            public readonly ObnoVik.BundleType.ComponentType Component;

            public CyPdscComponent(ObnoVik.BundleType bundle, ObnoVik.BundleType.ComponentType component)
            {
                Bundle = bundle;
                Component = component;
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public string CBundle
            {
                get
                {
                    // Null for a standalone component.
                    return Bundle != null ? Bundle.CBundle : null;
                }
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public ObnoVik.CclassType CClass
            {
                get
                {
                    // Standalone entries are created from the ObnoVik.ComponentType values in
                    // GetSameComponents, which is what this cast expects.
                    return Bundle != null ? Bundle.CClass : ((ObnoVik.ComponentType)Component).CClass;
                }
            }

            public ObnoVik.ComponentVersionType CVersion
            {
                get
                {
                    // A bundle's component reports the bundle version, so every component of one
                    // bundle shares that version.
                    return Bundle != null ? Bundle.CVersion : ((ObnoVik.ComponentType)Component).CVersion;
                }
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public string CVendor
            {
                get
                {
                    // Null for a standalone component.
                    return Bundle != null ? Bundle.CVendor : null;
                }
            }

            /// <summary>
            /// Group, API version, sub, variant, condition and description always come from the
            /// component, even inside a bundle.
            /// </summary>
            public ObnoVik.CgroupType CGroup
            {
                get
                {
                    return Component.CGroup;
                }
            }

            public ObnoVik.ComponentVersionType CApiVersion
            {
                get
                {
                    return Component.CApiVersion;
                }
            }

            public ObnoVik.CsubType CSub
            {
                get
                {
                    return Component.CSub;
                }
            }

            public ObnoVik.CvariantType CVariant
            {
                get
                {
                    return Component.CVariant;
                }
            }

            public string Condition
            {
                get
                {
                    return Component.Condition;
                }
            }

            public string Description
            {
                get
                {
                    return Component.Description;
                }
            }
        }
        #endregion
    }
}

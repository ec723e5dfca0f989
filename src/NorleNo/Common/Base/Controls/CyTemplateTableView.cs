/*
 * CyTemplateTableView shows items as a grouped two-column list. Top-level rows are group headers
 * that store the group name in Tag, their children are template rows, and m_templates maps each
 * template row back to its item. AddTemplate creates a missing group on demand, and RemoveTemplate
 * finds the row by Equals over the map. Sorting runs through OnlySortTemplates: comparisons
 * involving a group row fall back to top-level row indices, and template pairs use the custom
 * comparer or an alphanumeric compare. Selection changes raise SelectedTemplateChanged, a
 * double-click clicks the form's AcceptButton, and OnLoad sorts, then selects a first template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Controls
{
    public class CyTemplateTableView<T> : UserControl, IEnumerable<T>
        where T : class, ICyListViewItem
    {
        private CyTableView<CyTableViewRowSelector> m_table;
	    /// <summary>
	    /// The only record of which rows are templates; TemplateCount, Templates, SelectedTemplate
	    /// and enumeration all read it.
	    /// </summary>
	    private CyDictionary<CyTableViewRow, T> m_templates;
	    /// <summary>
	    /// May be null; OnlySortTemplates then uses the alphanumeric comparer for every template
	    /// pair.
	    /// </summary>
	    private IComparer<T> m_customComparer;

        public CyTemplateTableView()
            : this(null)
        {

        }

        public CyTemplateTableView(IComparer<T> customComparer)
        {
            // Runs before the table is added, so border, size and scaling are set on the bare
            // control.
            InitializeComponent();
            
            m_templates = new CyDictionary<CyTableViewRow, T>();

            m_table = CreateTable();
            this.Controls.Add(m_table);

            // Both handlers are detached again in PerfromDispose, which must name the same
            // methods.
            m_table.Selection.SelectionChanged += new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);
            m_table.MouseDoubleClickedTable += new EventHandler<CyTableViewMouseEventArgs>(m_table_MouseDoubleClickedTable);

            m_customComparer = customComparer;
        }

        /// <summary>
        /// Builds two read-only columns, an auto-sized icon/caption column and a fill column for
        /// descriptions, with headers hidden. The 16x16 image list size is read later by
        /// AddTemplateRow to scale icons.
        /// </summary>
        private CyTableView<CyTableViewRowSelector> CreateTable()
        {
            CyTableView<CyTableViewRowSelector> table = new CyTableView<CyTableViewRowSelector>();
            table.Dock = DockStyle.Fill;
            table.RowHeadersVisible = false;
            table.ColumnHeadersVisible = false;
            table.RowSizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            table.DefaultCellStyle.BorderStyle = ButtonBorderStyle.Inset;
            table.DefaultCellStyle.BorderColor = SystemColors.ActiveBorder;
            table.DefaultCellStyle.BorderSides = CyTableViewBorderSides.Bottom;
            table.DefaultCellStyle.LineWrap = true;
            table.DefaultCellStyle.Padding = new Padding(2);
            table.ShowLines = false;
            table.ShowRootLine = false;
            table.CurrentCellRequired = false;
            table.Images = new CyTableViewBase.CyImageList();
            table.Images.ImageSize = new Size(16, 16);
            table.HideSelection = false;
            table.BackColor = SystemColors.Window;
            table.DefaultComparer = OnlySortTemplates;
            table.DrawFocusRect = false;
            table.TabCellControl = CyTableViewBase.TabCellContr.ROW_SELECT;

            CyTableViewColumn iconColumn = new CyTableViewColumn();
            iconColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            iconColumn.Readonly = true;
            
            table.Columns.Add(iconColumn);

            CyTableViewColumn captionColumn = new CyTableViewColumn();
            captionColumn.SizeMode = CyTableViewSizeMode.Fill;
            captionColumn.Readonly = true;
            
            table.Columns.Add(captionColumn);
            
            return table;
        }

        /// <summary>
        /// Called only from Dispose(true). Removing with a new delegate instance works because
        /// delegates compare equal by target and method.
        /// </summary>
        private void PerfromDispose()
        {
            m_table.Selection.SelectionChanged -= new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);
            m_table.MouseDoubleClickedTable -= new EventHandler<CyTableViewMouseEventArgs>(m_table_MouseDoubleClickedTable);
        }

        /// <summary>
        /// If either cell belongs to a group row, both cells compare by their top-level row index;
        /// for example, a group at index 2 against a template under group 0 gives 2.CompareTo(0) =
        /// 1. Otherwise, if a custom comparer is set and both rows are known templates, the
        /// comparer decides; in every other case the alphanumeric comparer does.
        /// </summary>
        private int OnlySortTemplates(CyTableViewCell cell1, CyTableViewCell cell2)
        {
            if (IsGroupRow(cell1.OwningRow) || IsGroupRow(cell2.OwningRow))
            {
                int c1RowIndex = GetUpperMostParentRowIndex(cell1);
                int c2RowIndex = GetUpperMostParentRowIndex(cell2);
                return c1RowIndex.CompareTo(c2RowIndex);
            }

            T item1;
            T item2;
            if (m_customComparer != null && m_templates.TryGetValue(cell1.OwningRow, out item1) && m_templates.TryGetValue(cell2.OwningRow, out item2))
            {
                return m_customComparer.Compare(item1, item2);
            }

            return CyTableViewBase.AlphaNumericComparer(cell1, cell2);
        }

        /// <summary>
        /// Climbs ParentRow links to the top level; for a group row it returns the row's own index.
        /// </summary>
        private static int GetUpperMostParentRowIndex(CyTableViewCell cell)
        {
            CyTableViewRow row = cell.OwningRow;
            while (row.ParentRow != null)
            {
                row = row.ParentRow;
            }

            return row.Index;
        }

        #region Public Interface

        private event EventHandler m_selectedTemplateChanged;

        public event EventHandler SelectedTemplateChanged
        {
            add { m_selectedTemplateChanged += value; }
            remove { m_selectedTemplateChanged -= value; }
        }

        protected virtual void OnSelectedTemplateChange(EventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedTemplateChanged, this, e);
        }

        /// <summary>
        /// Fires on every selection change, including changes to a group row or to no selection,
        /// where SelectedTemplate gives null.
        /// </summary>
        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            OnSelectedTemplateChange(EventArgs.Empty);
        }

        public int TemplateCount
        {
            get
            {
                return m_templates.Count;
            }
        }

        /// <summary>
        /// Gives null when nothing is selected or when the selected row is not a key in
        /// m_templates, such as a group row.
        /// </summary>
        public T SelectedTemplate
        {
            get
            {
                T ret;
                if (m_table.Selection.SelectedItem == null || !m_templates.TryGetValue(m_table.Selection.SelectedItem, out ret))
                {
                    ret = null;
                }

                return ret;
            }
        }

        public IEnumerable<T> Templates
        {
            get
            {
                return m_templates.Values;
            }
        }

        /// <summary>
        /// The row is taken out of its group and its entry is removed from m_templates, so
        /// TemplateCount and Templates no longer include it.
        /// </summary>
        public virtual void RemoveTemplate(T template)
        {
            // Does nothing if the template is not found. The group row stays even if this empties
            // it, and from then on IsGroupRow no longer treats it as a group.
            CyTableViewRow row = this.GetTemplateRow(template);
            if (row != null)
            {
                row.ParentRow.Rows.Remove(row);
                m_templates.Remove(row);
            }
        }

        /// <summary>
        /// Each call creates a new row as the key, so adding the same item twice gives two rows,
        /// and RemoveTemplate removes only the first one that GetTemplateRow finds.
        /// </summary>
        public virtual void AddTemplate(T template)
        {
            CyTableViewRow row = AddTemplateRow(template);
            m_templates.Add(row, template);
        }

        /// <summary>
        /// Linear scan comparing with Equals; returns the first match in the dictionary's
        /// enumeration order, or null.
        /// </summary>
        private CyTableViewRow GetTemplateRow(T template)
        {
            foreach (KeyValuePair<CyTableViewRow, T> pair in m_templates)
            {
                CyTableViewRow row = pair.Key;
                T templ = pair.Value;
                if (templ.Equals(template))
                {
                    return row;
                }
            }

            return null;
        }

        private CyTableViewRow AddTemplateRow(T tempalte)
        {
            CyTableViewRow groupRow = GetGroupRow(tempalte.Group);
            if (groupRow == null)
			{
                groupRow = AddGroupRow(tempalte.Group);
			}

            // The icon caption goes in the first column and the description in the fill column.
            CyTableViewRow templateRow = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(false, tempalte.IconCaption), new CyTableViewTextCell(false, tempalte.Description) });

            if (tempalte.DisplayIcon != null)
            {
                Size imageSize = m_table.Images.ImageSize;
                // Requests the icon at the image list's size; only the bitmap copy is stored, so
                // the icon is disposed right after.
                Icon icon = new Icon(tempalte.DisplayIcon, imageSize.Width, imageSize.Height);
                try
                {
                templateRow.ImageIndex = m_table.Images.AddImage(icon.ToBitmap());
            }
                finally
                {
                    if (icon != null) icon.Dispose();
                }
            }

            templateRow.MinHeight = CyTableViewRow.DefaultHeight;
            groupRow.Rows.Add(templateRow);
            return templateRow;
        }

        private static bool IsTemplateRow(CyTableViewRow row)
        {
            return row.ParentRow != null && row.Rows.Count == 0;
        }
        
        /// <summary>
        /// Yields the children of each top-level row in current collection order, so after a sort
        /// the first item is the first template shown; empty groups contribute nothing.
        /// </summary>
        private IEnumerable<CyTableViewRow> TemplateRows
        {
            get
            {
                foreach (CyTableViewRow groupRow in GroupRows)
                {
                    foreach (CyTableViewRow templateRow in groupRow.Rows)
                    {
                        yield return templateRow;
                    }
                }
        }
        }

        /// <summary>
        /// A double-click on any row, group or template, clicks the parent form's AcceptButton,
        /// provided the form and the button exist.
        /// </summary>
        private void m_table_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            if (e.Info.Row != null &&
                this.ParentForm != null &&
                this.ParentForm.AcceptButton != null)
            {
                this.ParentForm.AcceptButton.PerformClick();
            }
        }
        #endregion Public Interface

        #region Grouping
        private IEnumerable<CyTableViewRow> GroupRows
        {
            get
            {
                return m_table.Rows;
            }
        }

        /// <summary>
        /// New group rows read this in AddGroupRow; the setter also recolors existing top-level
        /// rows.
        /// </summary>
        private Color m_groupBackColor = Color.LightSteelBlue;
        public Color GroupBackColor
        {
            get
            {
                return m_groupBackColor;
            }
            set
            {
                if (m_groupBackColor != value)
                {
                    m_groupBackColor = value;
                    foreach (CyTableViewRow groupRow in this.GroupRows)
                    {
                        groupRow.DefaultCellStyle.BackColor = m_groupBackColor;
                    }
                }
            }
        }

        /// <summary>
        /// Creates empty groups for names not yet present, so groups can appear before any template
        /// is added. Because every name is looked up first, repeated names, even within the same
        /// input, yield only one row.
        /// </summary>
        public void AddGroups(IEnumerable<string> groups)
        {
            foreach (string group in groups)
            {
                CyTableViewRow groupRow = GetGroupRow(group);
                if (groupRow == null)
                {
                    AddGroupRow(group);
                }

            }
        }

        private CyTableViewRow AddGroupRow(string group)
        {
            CyTableViewRow row = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(true, group) });
            row.DefaultCellStyle = new CyTableViewStyle();
            row.DefaultCellStyle.BackColor = this.GroupBackColor;
            row.DefaultCellStyle.Padding = new Padding(0);
            // GetGroupRow matches on this Tag; every top-level row is created here, so Tag is
            // always set when GetGroupRow reads it.
            row.Tag = group;
            row.MinHeight = CyTableViewRow.DefaultHeight;
                m_table.Rows.Add(row);

                return row;
        }

        /// <summary>
        /// Linear scan of the top-level rows; returns the first row whose Tag text matches under
        /// CyBasic.StringEqual, or null.
        /// </summary>
        private CyTableViewRow GetGroupRow(string group)
        {
            foreach (CyTableViewRow row in this.GroupRows)
            {
                string rowGroup = row.Tag.ToString();
                if (CyBasic.StringEqual(rowGroup, group))
                {
                    return row;
				}
            }
            return null;
        }
        
        /// <summary>
        /// Requires at least one child, so a group that is still empty is not treated as a group
        /// here or in OnlySortTemplates.
        /// </summary>
        private static bool IsGroupRow(CyTableViewRow row)
        {
            return row.ParentRow == null && row.Rows.Count > 0;
        }
        #endregion Grouping

        protected override void OnLoad(EventArgs e)
        {
            // Sorts before selecting so that the template picked is the first one shown after
            // sorting.
            m_table.Sort(m_table.Columns[0], CyTableViewSortDirection.Ascending);
			SelectFirstDisplayedTemplate();
            base.OnLoad(e);
        }

        /// <summary>
        /// With no selection, picks the first template of the first non-empty group; with a group
        /// row selected, picks its first child, which always exists because IsGroupRow requires
        /// children; with a template selected, keeps it. It scrolls only if a current cell exists,
        /// which is not the case when there are no templates.
        /// </summary>
        public void SelectFirstDisplayedTemplate()
        {
            if (m_table.Selection.SelectedItem == null)
            {
                // select the first template row
                foreach (CyTableViewRow templateRow in this.TemplateRows)
                {
                    m_table.CurrentCell = templateRow.Cells[0];
                    break;
            }
            }
            else if (IsGroupRow(m_table.Selection.SelectedItem))
            {
                // select the first template row in the selected group
                m_table.CurrentCell = m_table.Selection.SelectedItem.Rows[0].Cells[0];
            }

            if (m_table.CurrentCell != null)
            {
                m_table.EnsureCurrentCellVisible(CyScrollPosition.TopLeft);
                }
            }

        #region IEnumerable Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return m_templates.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_templates.Values.GetEnumerator();
        }
                /// <summary>
        /// Suspends bounds updates of the underlying table.
        /// </summary>
        public void SuspendBoundsUpdates()
        {
            // Pair with ResumeBoundsUpdates around bulk AddTemplate calls, as the performance
            // tests do with the table itself.
            m_table.SuspendBoundsUpdates();
        }
        /// <summary>
        /// Resumes bounds updates of the underlying table.
        /// </summary>
        public void ResumeBoundsUpdates()
        {
            m_table.ResumeBoundsUpdates();
        }

        #endregion

        /// <summary>
        /// Expands only top-level row 0 and collapses the rest in index order; does nothing on an
        /// empty table.
        /// </summary>
        public void CollapseAllGroupsExceptFirst()
        {
            for (int i = 0; i < m_table.Rows.Count; i++)
            {
                m_table.Rows[i].Expanded = (i == 0);
            }
        }
        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Handlers are detached only on an explicit Dispose, not during finalization.
            if( disposing )
            {
                PerfromDispose();
            }
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CyTemplateTableView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Name = "CyTemplateTableView";
            this.Size = new System.Drawing.Size(148, 148);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

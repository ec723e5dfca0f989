using System;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>Image indices of the entries of a member list.</summary>
    public enum CyIconIndex
    {
        Identifier = 0,
        Type = 1,
    }

    /// <summary>
    /// Asks the owner of a grid for the choices offered while a cell is edited. The owner sets
    /// MemberListData (and Handled).
    /// </summary>
    public class CyMemberListEventArgs : EventArgs
    {
        public CyMemberListEventArgs(int columnIndex, int rowIndex)
        {
            ColumnIndex = columnIndex;
            RowIndex = rowIndex;
        }

        public int ColumnIndex { get; private set; }
        public int RowIndex { get; private set; }
        public IntelliPromptMemberListItem[] MemberListData { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// A text column of a DataGridView whose cells are edited in a one-line editor that offers a
    /// list of choices (Ctrl+Space or typing); MemberListDisplaying asks for the choices of the
    /// cell being edited.
    /// </summary>
    public class CyDGVEnhancedTextBoxColumn : DataGridViewColumn
    {
        public event EventHandler<CyMemberListEventArgs> MemberListDisplaying;

        public CyDGVEnhancedTextBoxColumn()
            : base(new CyDGVEnhancedTextBoxCell())
        {
        }

        internal IntelliPromptMemberListItem[] GetMemberList(int rowIndex)
        {
            CyMemberListEventArgs e = new CyMemberListEventArgs(Index, rowIndex);
            CyBasic.RaiseEvent(MemberListDisplaying, this, e);
            return e.MemberListData;
        }
    }

    /// <summary>The cell of a CyDGVEnhancedTextBoxColumn.</summary>
    public class CyDGVEnhancedTextBoxCell : DataGridViewTextBoxCell
    {
        public override Type EditType
        {
            get { return typeof(CyDGVEnhancedTextBoxEditingControl); }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            CyDGVEnhancedTextBoxEditingControl editor = DataGridView.EditingControl as CyDGVEnhancedTextBoxEditingControl;
            if (editor == null)
            {
                return;
            }
            editor.Text = initialFormattedValue as string ?? string.Empty;
            CyDGVEnhancedTextBoxColumn column = OwningColumn as CyDGVEnhancedTextBoxColumn;
            editor.MemberListData = column == null ? null : column.GetMemberList(rowIndex);
        }
    }

    /// <summary>The one-line editor a CyDGVEnhancedTextBoxCell is edited in.</summary>
    public class CyDGVEnhancedTextBoxEditingControl : CySingleLineSyntaxEditorWithIntellisence, IDataGridViewEditingControl
    {
        private bool m_valueChanged;

        public DataGridView EditingControlDataGridView { get; set; }
        public int EditingControlRowIndex { get; set; }

        public object EditingControlFormattedValue
        {
            get { return Text; }
            set { Text = value as string ?? string.Empty; }
        }

        public bool EditingControlValueChanged
        {
            get { return m_valueChanged; }
            set { m_valueChanged = value; }
        }

        public Cursor EditingPanelCursor { get { return Cursors.IBeam; } }
        public bool RepositionEditingControlOnValueChange { get { return false; } }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                    return true;
                case Keys.Up:
                case Keys.Down:
                case Keys.Enter:
                case Keys.Escape:
                    return IntelliPrompt.MemberList.Visible;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll)
            {
                SelectedView.Selection.SelectAll();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            m_valueChanged = true;
            if (EditingControlDataGridView != null)
            {
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }
    }
}

/*
 * Shows a list of check boxes whose first row, "(Select All)", mirrors the rows below it. Checking
 * or unchecking that row sets every item, and any change to an item recomputes it as checked,
 * unchecked or indeterminate. Callers add items with AddItem before the form loads. OnLoad then
 * sizes the list to its widest text and from then on each later AddItem resizes it. One shared
 * suspend guard stops the code's own check changes from re-entering the ItemCheck handler. Losing
 * focus or pressing Return closes with OK and Escape closes with Cancel; on closing, the
 * constructor's delegate receives the checked items and the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.Common.Db;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    public class CyCheckboxPopup<T> : Form
    {
        /// <summary>
        /// This row is always at index 0 and item rows start at 1; the loops, the index checks and
        /// the "Items.Count - 1" comparisons depend on that.
        /// </summary>
        private const string SELECT_ALL = "(Select All)";
        /// <summary>
        /// Called from OnFormClosed. checkedItems is the deferred CheckedItems iterator, so it
        /// reads the list box at the moment it is enumerated.
        /// </summary>
        public delegate void ClosedDelegate(IEnumerable<T> checkedItems,
                                            DialogResult result);

        /// <summary>
        /// ItemCheck fires before the list box applies the new state, so this tells
        /// UpdateSelectAllItemState how the pending change will move the checked count.
        /// </summary>
        private enum CyAction
        {
            NEWLY_CHECKED,
            NEWLY_UNCHECKED,
            UNCHANGED
        }
        /// <summary>
        /// UpdateSize caps the list height here; when the list would be taller, the scroll bar
        /// width is added to its width.
        /// </summary>
        private int m_maxHeight = 200;
        private int m_minWidth = 200;

        /// <summary>
        /// del may be null; OnFormClosed only calls it when set.
        /// </summary>
        public CyCheckboxPopup(ClosedDelegate del)
        {
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            HelpButton = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            // Manual placement, so the Location the caller assigns before showing is the one used.
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;

            m_enabledItems = new List<T>();

            m_closedDelegate = del;
            m_listBox = new CyCheckedListBox(this);
            m_listBox.CheckOnClick = true;
            m_listBox.IntegralHeight = true;
            m_listBox.MinimumSize = new Size(m_minWidth, 0);
            m_listBox.Width = m_minWidth;
            Controls.Add(m_listBox);

            m_listBox.LostFocus += new EventHandler(m_listBox_LostFocus);
            m_listBox.KeyDown += new KeyEventHandler(m_listBox_KeyDown);
            m_listBox.ItemCheck += new ItemCheckEventHandler(m_listBox_ItemCheck);

            // Added before any AddItem call so that it takes index 0.
            m_listBox.Items.Add(SELECT_ALL, false);
            m_suspendCheckUpdate = new CySuspendDisableMethod();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_listBox.ItemCheck -= new ItemCheckEventHandler(m_listBox_ItemCheck);
            }
            base.Dispose(disposing);
        }

        //Updates check state of the select all item
        private void m_listBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Set while this handler, AddItem or UpdateSelectAllItemState changes check states
            // itself, so those changes return here and are ignored.
            if (m_suspendCheckUpdate.IsSuspended)
            {
                return;
            }

            using (m_suspendCheckUpdate.Suspend())
            {
                // Example: checking "(Select All)" with three items sets rows 1 to 3. A new value
                // of Indeterminate matches neither case and leaves the items as they are.
                if (e.Index == 0) //select all
                {
                    switch (e.NewValue)
                    {
                        case CheckState.Checked:
                            for (int i = 1; i < m_listBox.Items.Count; i++)
                            {
                                m_listBox.SetItemChecked(i, true);
                            }
                            break;
                        case CheckState.Unchecked:
                            for (int i = 1; i < m_listBox.Items.Count; i++)
                            {
                                m_listBox.SetItemChecked(i, false);
                            }
                            break;
                    }
                }
                else
                {
                    CyAction action;
                    // CheckedItemsCount still reflects the old state at this point, so the action
                    // adds or removes one. Example: 2 of 3 checked and row 3 turning Checked gives
                    // 2 + 1 = 3 = Items.Count - 1, so "(Select All)" becomes Checked.
                    if (e.CurrentValue == e.NewValue)
                    {
                        action = CyAction.UNCHANGED;
                    }
                    else if (e.NewValue == CheckState.Checked)
                    {
                        action = CyAction.NEWLY_CHECKED;
                    }
                    else if (e.NewValue == CheckState.Unchecked)
                    {
                        action = CyAction.NEWLY_UNCHECKED;
                    }
                    else
                    {
                        action = CyAction.UNCHANGED;
                    }
                    UpdateSelectAllItemState(action);
                }
            }

        }


        /// <summary>
        /// Draws item rows that are not in the owner's enabled list as black text on light gray;
        /// row 0 is always drawn normally.
        /// </summary>
        private class CyCheckedListBox : CheckedListBox
        {
            private CyCheckboxPopup<T> m_owner;

            public CyCheckedListBox(CyCheckboxPopup<T> owner)
            {
                m_owner = owner;
            }

            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                DrawItemEventArgs ddb = null;
                if (e.Index == 0 || m_owner.IsEnabledItem((T) Items[e.Index]))
                {
                    ddb = e;
                }
                else
                {
                    ddb = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index,
                        e.State, Color.Black, Color.LightGray);
                }
                base.OnDrawItem(ddb);
                if (e.Index == 0 && GetItemCheckState(e.Index) == CheckState.Indeterminate)
                {
                    //CheckBox is not rendered automatically (its Indeterminate bug)
                    CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.Bounds.X + 1, e.Bounds.Y),
                        System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal);
                }
            }
        }


        private CheckedListBox m_listBox;
        private ClosedDelegate m_closedDelegate;
        /// <summary>
        /// OnLoad sets this flag. Until then AddItem skips resizing and the select-all update,
        /// because OnLoad does both once.
        /// </summary>
        private bool m_loaded;
        /// <summary>
        /// Looked up with List.Contains, so it relies on the equality of T.
        /// </summary>
        private List<T> m_enabledItems;
        private CySuspendDisableMethod m_suspendCheckUpdate;


        public int CheckedItemsCount
        {
            get
            {
                // CheckedIndices holds row 0 when it is Checked and also when it is Indeterminate,
                // so in both cases one is subtracted.
                if (!m_listBox.CheckedIndices.Contains(0)) //SELECT_ALL item "(Select All)" is included in CheckedItems
                {
                    return m_listBox.CheckedItems.Count;
                }
                return m_listBox.CheckedItems.Count - 1; //SELECT_ALL is not deleted because we need to have to handle it in m_listBox_ItemCheck
            }
        }

        /// <summary>
        /// Iterator: it is evaluated each time it is enumerated, not captured when the property is
        /// read.
        /// </summary>
        public IEnumerable<T> CheckedItems
        {
            get
            {
                foreach (int checkedIndex in m_listBox.CheckedIndices)
                {
                    if (checkedIndex != 0) //skip SELECT_ALL
                    {
                        yield return (T)m_listBox.Items[checkedIndex];
                    }
                }
            }
        }

        public void AddItem(T item, bool isChecked, bool isEnabled)
        {
            // Suspended so that adding an already checked row does not run the ItemCheck handler
            // before the select-all state is recomputed below.
            using (m_suspendCheckUpdate.Suspend())
            {
                m_listBox.Items.Add(item, isChecked);
                // A disabled item is removed from the enabled list; an enabled one already
                // recorded is left as it is.
                if (isEnabled && !m_enabledItems.Contains(item))
                {
                    m_enabledItems.Add(item);
                }
                else if (!isEnabled)
                {
                    m_enabledItems.Remove(item);
                }
            }
            if (m_loaded)
            {
                UpdateSelectAllItemState(CyAction.UNCHANGED);
                UpdateSize();
            }
        }

        public bool IsEnabledItem(T item)
        {
            return m_enabledItems.Contains(item);
        }

        //determines width of checkbox and width and height of listbox
        private void UpdateSize()
        {
            // A throwaway CheckBox with no text is used only to measure the check glyph.
            CheckBox checkBox = new CheckBox();
            checkBox.Text = string.Empty;
            Size checkBoxSize = checkBox.GetPreferredSize(Size.Empty);
            int widthOfCheckBox = checkBoxSize.Width;

            int maxTextItemWidth = 0;
            foreach (object item in m_listBox.Items)
            {
                if (item != null)
                {
                    maxTextItemWidth = Math.Max(maxTextItemWidth, TextRenderer.MeasureText(item.ToString(), this.Font).Width);
                }
            }

            // The scroll bar width is added only when the list's preferred height exceeds
            // m_maxHeight.
            int vertScrollBarWidth = m_maxHeight < m_listBox.PreferredHeight ? SystemInformation.VerticalScrollBarWidth : 0;
            m_listBox.Width = widthOfCheckBox + checkBox.Margin.Left + checkBox.Margin.Right + maxTextItemWidth + vertScrollBarWidth;
            // Every item's height and the border (Mono's PreferredHeight counts fewer rows).
            m_listBox.Height = Math.Min(m_listBox.ItemHeight * m_listBox.Items.Count + m_listBox.Height - m_listBox.ClientSize.Height, m_maxHeight);
            // The form takes the list's size, so the list fills it exactly.
            this.Size = m_listBox.Size;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Size and select-all state are set before m_loaded, since items added earlier skipped
            // both.
            UpdateSize();
            UpdateSelectAllItemState(CyAction.UNCHANGED);
            m_loaded = true;
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (m_closedDelegate != null)
            {
                // DialogResult was set by Close(result) before Close() was called.
                m_closedDelegate(CheckedItems, DialogResult);
            }
            base.OnFormClosed(e);
        }

        //Updates check state of the select all item
        private void UpdateSelectAllItemState(CyAction action)
        {
            using (m_suspendCheckUpdate.Suspend())
            {
                int checkedCount = CheckedItemsCount;
                switch (action)
                {
                    case CyAction.NEWLY_CHECKED:
                        checkedCount++;
                        break;
                    case CyAction.NEWLY_UNCHECKED:
                        checkedCount--;
                        break;
                    case CyAction.UNCHANGED:
                        break;
                }
                CheckState state;
                if (checkedCount == 0)
                {
                    state = CheckState.Unchecked;
                }
                else if (checkedCount == m_listBox.Items.Count - 1)
                {
                    state = CheckState.Checked;
                }
                else
                {
                    state = CheckState.Indeterminate;
                }
                m_listBox.SetItemCheckState(0, state);
            }
        }

        private void m_listBox_LostFocus(object sender, EventArgs e)
        {
            // Clicking elsewhere closes as OK, so the changes are kept.
            Close(DialogResult.OK);
        }

        private void m_listBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                Close(DialogResult.Cancel);
            }
            else if(e.KeyData == Keys.Return)
            {
                Close(DialogResult.OK);
            }
        }

        private void Close(DialogResult result)
        {
            // An OK close with nothing checked is refused and the popup stays open. The handlers
            // are detached while NoFilterItemChecked runs and focus returns through Select, so
            // that losing focus meanwhile does not call Close again; they are then reattached.
            if (result == DialogResult.OK && CheckedItemsCount == 0)
            {
                m_listBox.LostFocus -= new EventHandler(m_listBox_LostFocus);
                m_listBox.KeyDown -= new KeyEventHandler(m_listBox_KeyDown);

                NorleNo.Common.Db.DeviceDb.ddb.NoFilterItemChecked(CyApp.CurrentMsgMgr);

                Select();
                m_listBox.LostFocus += new EventHandler(m_listBox_LostFocus);
                m_listBox.KeyDown += new KeyEventHandler(m_listBox_KeyDown);
                return;
            }
            // Detached before closing so that focus lost while the form closes does not re-enter
            // this method.
            m_listBox.LostFocus -= new EventHandler(m_listBox_LostFocus);
            m_listBox.KeyDown -= new KeyEventHandler(m_listBox_KeyDown);
            DialogResult = result;
            Close();
        }
    }
}

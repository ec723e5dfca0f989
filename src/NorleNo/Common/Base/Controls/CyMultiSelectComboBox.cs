/*
 * A drop-down list that lets the user tick several items instead of choosing one. Items are added
 * with their own display text, and the control draws every row itself. When open, each row gets a
 * check box reflecting whether the item is in the selected list. When closed, the box shows the
 * selected items joined by commas. Picking a row toggles that item in the list and clears the
 * combo's own selection, so the list alone holds the state that the draw handler reads.
 */
namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxItem(true), ToolboxBitmap(typeof(ComboBox))]
    public class CyMultiSelectComboBox<T> : ComboBox
    {
        /// <summary>
        /// Items the user has ticked, in tick order; the draw and toggle handlers both read it, and
        /// the property setter can replace it wholesale.
        /// </summary>
        private IList<T> m_selectedItems;
        /// <summary>
        /// Row text per item, looked up by the draw handler for each open row.
        /// </summary>
        private Dictionary<T, string> m_displayNames;

        public CyMultiSelectComboBox()
        {
            m_selectedItems = new List<T>();
            m_displayNames = new Dictionary<T, string>();
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            // Owner drawing routes all row and edit-area painting through the draw handler.
            this.DrawMode = DrawMode.OwnerDrawVariable;
            this.DrawItem += m_DrawItem;
            this.SelectedIndexChanged += m_selectedIndexChanged;
            this.ForeColor = this.BackColor;
        }
        /// <summary>
        /// Returns false and changes nothing when the item is already present, so each item has one
        /// row and one display name.
        /// </summary>
        public Boolean Add(T item, string displayString)
        {
            if (!this.Items.Contains(item))
            {
                this.Items.Add(item);
                m_displayNames.Add(item, displayString);
                return true;
            }
            return false;
        }

        public IList<T> SelectedItems
        {
            set
            {
                this.SelectedIndex = -1;
                m_selectedItems = value;
                // Raising the event runs the toggle handler; the current pick is cleared first so
                // the newly assigned list is kept as given.
                this.OnSelectedIndexChanged(EventArgs.Empty);
                this.Invalidate();
            }
            get { return m_selectedItems; }
        }

        public void SelectItem(T item)
        {
            // Changes the shared list in place, so the caller's list, if assigned through the
            // setter, sees the change too.
            this.SelectedItems.Add(item);
        }

        public void DeSelectItem(T item)
        {
            this.SelectedItems.Remove(item);
        }

        protected override void Dispose(Boolean disposing)
        {
            // Detaches both handlers before base disposal so no paint or selection callback
            // reaches this instance during teardown.
            this.DrawItem -= m_DrawItem;
            this.SelectedIndexChanged -= m_selectedIndexChanged;
            base.Dispose(disposing);
        }

        private void m_DrawItem(Object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Brush brush;
            if ((e.State & DrawItemState.Disabled) != 0)
            {
                brush = SystemBrushes.GrayText;
            }
            else if ((e.State & DrawItemState.Selected) != 0)
            {
                brush = SystemBrushes.HighlightText;
            }
            else
            {
                brush = SystemBrushes.WindowText;
            }

            // Open rows get a check box plus display text; the closed edit area (index -1) gets
            // the summary instead.
            if (this.DroppedDown && e.Index >= 0)
            {
                T currentItem = (T)this.Items[e.Index];
                Point point1 = new Point(e.Bounds.X + 1, e.Bounds.Y + 1);
                // The text starts 15 pixels right of the row edge to clear the check box; a row at
                // X=0, width 120 gets text from X=15, width 105.
                Rectangle rect_1 = new Rectangle(e.Bounds.X + 15, e.Bounds.Y, e.Bounds.Width - 15, e.Bounds.Height);
                if (m_selectedItems.Contains(currentItem))
                {
                    CheckBoxRenderer.DrawCheckBox(e.Graphics, point1, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
                }
                else
                {
                    CheckBoxRenderer.DrawCheckBox(e.Graphics, point1, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                }

                e.Graphics.DrawString(this.m_displayNames[(T)this.Items[e.Index]], e.Font, brush, rect_1);
            }
            else
            {
                // Joins each item's ToString, not its display name; for ints 3 and 7 this draws
                // "3,7".
                string text = String.Join(
                    ",", m_selectedItems);
                e.Graphics.DrawString(text, e.Font, brush, e.Bounds);
            }
            e.DrawFocusRectangle();
        }

        private void m_selectedIndexChanged(Object sender, EventArgs arg)
        {
            if (this.SelectedIndex != -1)
            {
                T currentItem = (T)this.Items[this.SelectedIndex];
                if (m_selectedItems.Contains(currentItem))
                {
                    m_selectedItems.Remove(currentItem);
                }
                else
                {
                    m_selectedItems.Add(currentItem);
                }
                // Resetting to -1 raises the event again, which only invalidates, and lets the
                // same row be picked again to untick it.
                this.SelectedIndex = -1;
            }
            this.Invalidate();
        }
    }
}

/*
 * Acts as a filter cell whose Value is the set of checked strings taken from Items. A left click
 * opens a CyCheckboxPopup that lists Items, checked as in the current value and drawn enabled as
 * in EnabledItems. When the popup closes with OK, the checked list becomes the new Value and
 * UserChangedValue is raised with the cell's column and row index; Cancel leaves the value
 * untouched. The cell draws contents, shows the hand cursor and opens the popup only when it has
 * more than one item. The cursor and the popup also require the cell not to be read-only and no
 * popup to be open already.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.Common.Db;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    public class CyTVFilterButtonCell : CyTableViewButtonCell
    {
        private const int m_arrowWidth = 6;
        /// <summary>
        /// Set when DisplayPopup opens a popup and cleared in PopupClosed; while it is set, neither
        /// the hand cursor nor a second popup appears.
        /// </summary>
        private bool m_popupVisible;

        private List<string> m_items = new List<string>();
        private List<string> m_enabledItems = new List<string>();
        /// <summary>
        /// Serializes subscribing and unsubscribing on UserChangedValue.
        /// </summary>
        private readonly object m_lock = new object();


        public CyTVFilterButtonCell()
            : base(false)
        {
            CellStyle = new CyTableViewStyle();
            CellStyle.Alignment = StringAlignment.Center;
            CellStyle.LineAlignment = StringAlignment.Center;
        }

        protected override void OnMouseEnter()
        {
            if (Filterable && !Readonly && !m_popupVisible)
            {
                OwningTable.Cursor = Cursors.Hand;
            }
            base.OnMouseEnter();
        }

        protected override void OnMouseLeave()
        {
            OwningTable.Cursor = Cursors.Default;
            base.OnMouseLeave();
        }

        /// <summary>
        /// Draws nothing at all unless Filterable. Otherwise it draws the base contents, then a 2
        /// px line in the style's back colour 5 px above the bottom, inset 10 px on each side.
        /// </summary>
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            if (Filterable)
            {
                base.DrawContents(g, clipBounds, contentBounds, style);

                Rectangle contentArea = contentBounds;

                using (Pen p = new Pen(Style.BackColor))
                {
                    p.Width = 2;
                    g.DrawLine(p, new Point(contentArea.Left + 10, contentArea.Bottom - 5),
                        new Point(contentArea.Right - 10, contentArea.Bottom - 5));
                }
            }
        }

        /// <summary>
        /// Empty when all or none are checked, the single name when one is checked, otherwise the
        /// first value plus "...". Example: "A", "B" and "C" checked out of 5 shows "A..." with the
        /// tooltip "A, B, C". Every read also resets ToolTipText.
        /// </summary>
        protected override string ValueAsString
        {
            get
            {
                string val;
                int checkedCount = CheckedValuesCount;
                if (checkedCount == ItemsCount)
                {
                    ToolTipText = string.Empty;
                    val = string.Empty;
                }
                else if (checkedCount == 0)
                {
                    ToolTipText = string.Empty;
                    val = string.Empty;
                }
                else if (checkedCount == 1)
                {
                    ToolTipText = string.Empty;
                    val = FirstCheckedValue;
                }
                else
                {
                    string toolTipText = string.Empty;
                    foreach (string cv in CheckedValues)
                    {
                        toolTipText += cv + ", ";
                    }
                    // Drops the trailing ", ". This branch has at least two values, so the string
                    // is long enough to trim.
                    toolTipText = toolTipText.Remove(toolTipText.Length - 2, 2);

                    ToolTipText = toolTipText;
                    val = FirstCheckedValue + "...";
                }
                return val;
            }
        }

        protected override void OnMouseDown(CyTableViewMouseEventArgs e)
        {
            if(e.Button == MouseButtons.Left)
            {
                DisplayPopup();
            }
            base.OnMouseDown(e);
        }

        private void DisplayPopup()
        {
            if (Filterable && !Readonly && !m_popupVisible)
            {
                CyCheckboxPopup<string> popup = new CyCheckboxPopup<string>(PopupClosed);
                Rectangle bounds = ClientBounds();
                // A screen point 2 px above the cell's bottom edge, so the popup overlaps the cell
                // slightly; below it is converted to the form's coordinates.
                popup.Location = OwningTable.PointToScreen(new Point(bounds.X, bounds.Bottom - 2));
                foreach (string item in Items)
                {
                    // Items are added before the popup is shown, so its OnLoad sizes the list and
                    // sets the select-all state once for all of them.
                    popup.AddItem(item, CheckedItemsContains(item), m_enabledItems.Contains(item));
                }
                 
                m_popupVisible = true;
                // Shown inside the table's form, without a caption: under a window manager a
                // top-level popup beside the modal selector never gets the focus, and Mono closes
                // no form while another, modal one is active. It is shown (its list taking the
                // focus) once the click is handled.
                Form form = OwningTable.FindForm();
                popup.TopLevel = false;
                popup.FormBorderStyle = FormBorderStyle.None;
                popup.Location = form.PointToClient(popup.Location);
                form.Controls.Add(popup);
                popup.BringToFront();
                OwningTable.BeginInvoke(new Action(popup.Show));

                // OnMouseEnter no longer sets the hand cursor while the popup is open, so it is
                // reset here.
                OwningTable.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The CyCheckedItemCollection constructor copies checkedItems into a list at once. The
        /// popup calls this before its base close handling, so the checked rows are read while its
        /// list still holds them.
        /// </summary>
        private void PopupClosed(IEnumerable<string> checkedItems, DialogResult result)
        {
            m_popupVisible = false;
            if (result == DialogResult.OK)
            {
                CheckedValues = checkedItems;
                OnUserChangedValue(new DataGridViewCellEventArgs(ColumnIndex, OwningRow.Index));
            }
        }


        #region Data properties

        public bool Contains(string filter)
        {
            return m_items.Contains(filter);
        }

        /// <summary>
        /// The setter wraps a copy in a new collection, so later changes to the source sequence do
        /// not alter the cell's value.
        /// </summary>
        public IEnumerable<string> CheckedValues
        {
            get
            {
                CyCheckedItemCollection<string> checkedItemCollection = this.Value as CyCheckedItemCollection<string>;
                return checkedItemCollection.Items;
            }
            set
            {
                this.Value = new CyCheckedItemCollection<string>(value, this);
            }
        }

        //returns the first checked item
        private string FirstCheckedValue
        {
            get
            {
                string firstCheckedValue = null;
                foreach (string item in CheckedValues)
                {
                    firstCheckedValue = item;
                    break;
                }
                return firstCheckedValue;
            }
        }

        public int CheckedValuesCount
        {
            get 
            {
                // A cell with no value counts as zero checked.
                if (Value == null)
                {
                    return 0;
                }
                else
                {
                    CyCheckedItemCollection<string> checkedItemCollection = this.Value as CyCheckedItemCollection<string>;
                    return checkedItemCollection.ItemCount;
                }
            }
        }

        public bool CheckedItemsContains(string item)
        {
            CyCheckedItemCollection<string> checkedItemCollection = this.Value as CyCheckedItemCollection<string>;
            return checkedItemCollection.Contains(item);
        }

        /// <summary>
        /// Holds a snapshot of checked values that cannot change after construction; a null
        /// sequence gives an empty collection.
        /// </summary>
        private class CyCheckedItemCollection<T>
        {
            private List<T> m_items;
            private CyTVFilterButtonCell m_owningCell;

            public CyCheckedItemCollection(CyTVFilterButtonCell owningCell)
                : this(null, owningCell)
            {
            }

            public CyCheckedItemCollection(IEnumerable<T> items, CyTVFilterButtonCell owningCell)
            {
                m_owningCell = owningCell;
                if (items == null)
                {
                    m_items = new List<T>();
                }
                else
                {
                    m_items = new List<T>(items);
                }
            }

            public IEnumerable<T> Items
            {
                get { return m_items; }
            }

            public int ItemCount
            {
                get { return m_items.Count; }
            }

            public bool Contains(T item)
            {
                return m_items.Contains(item);
            }
        }

        /// <summary>
        /// The setter copies the sequence, and null becomes an empty list; Contains, ItemsCount and
        /// Filterable all read this list.
        /// </summary>
        public IEnumerable<string> Items
        {
            get
            {
                return m_items;
            }
            set
            {
                if (value == null)
                {
                    m_items = new List<string>();
                }
                else
                {
                    m_items = new List<string>(value);
                }
            }
        }

        public int ItemsCount
        {
            get { return m_items.Count; }
        }

        /// <summary>
        /// Copied the same way as Items; it only decides which popup rows are drawn enabled.
        /// </summary>
        public IEnumerable<string> EnabledItems
        {
            get
            {
                return m_enabledItems;
            }
            set
            {
                if (value == null)
                {
                    m_enabledItems = new List<string>();
                }
                else
                {
                    m_enabledItems = new List<string>(value);
                }
            }
        }

        public int EnabledItemsCount
        {
            get { return m_enabledItems.Count; }
        }

        public bool Filterable
        {
            get
            {
                // With zero or one item the cell draws no contents and opens no popup.
                return ItemsCount > 1;
            }
        }

        #endregion


        public event EventHandler<DataGridViewCellEventArgs> UserChangedValue
        {
            add
            {
                lock (m_lock)
                {
                    m_userChangedValue += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_userChangedValue -= value;
                }
            }
        }

        private event EventHandler<DataGridViewCellEventArgs> m_userChangedValue;

        /// <summary>
        /// In the code here, this is raised only from PopupClosed after an OK close.
        /// </summary>
        protected virtual void OnUserChangedValue(DataGridViewCellEventArgs e)
        {
            CyBasic.RaiseEvent(m_userChangedValue, this, e);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    /// <summary>
    /// A DataGridView combobox cell with a custom drop down.
    /// 
    /// Warning: this is not a generic cell. Use only with pin assignment DWR.
    /// </summary>
    internal class CyPinComboBox : CyTableViewComboBoxCell
    {
        private readonly Func<CyPadCollection, CyGuidedPinData, String> m_getDropDownText;
        private readonly Func<CyPadCollection, CyGuidedPinData, Color> m_getDropDownBackColor;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="spansAllColumns">
        /// If true, this cell spans all columns instead of just one, and doesn't participate
        /// in sizing for one column.
        /// </param>
        /// <param name="getDropDownText">A function that returns the text that should be
        /// contained in the dropdown given a pad collection and the guiding data for the
        /// pad collection</param>
        /// <param name="getDropDownBackColor">A function that returns the desired background
        /// color for each dropped down item.</param>
        public CyPinComboBox(bool spansAllColumns, Func<CyPadCollection, CyGuidedPinData, String> getDropDownText,
            Func<CyPadCollection, CyGuidedPinData, Color> getDropDownBackColor)
            : base(spansAllColumns)
        {
            m_getDropDownText = getDropDownText;
            m_getDropDownBackColor = getDropDownBackColor;
        }

        #region Overrides of CyTableViewComboBoxCell

        /// <summary>
        /// Override to make the combobox look like a pure selection ui, not an edit the text widget
        /// </summary>
        /// <returns></returns>
        public override ICyTabelViewEditingControl CreateEditingControl()
        {
            // Every item in this cell's list must be a CyPadCollection; the width pass casts each
            // item to that type without checking.
            CyCustomEditingComboBox box = new CyCustomEditingComboBox(this.OwningTable, this.Items.ToArray(), 
                this.Value, this.ValueAsString, m_getDropDownText, m_getDropDownBackColor);
            // The row tag must be the row's CyContiguousLogicalSegment, because measuring, drawing
            // and status updates all cast Tag to that type and ask it for guidance per item.
            box.Tag = OwningRow.Tag;
            box.DisplayMember = this.DisplayMember;
            box.MaxDropDownItems = this.MaxDropDownItems;
            box.DropDownStyle = this.DropDownStyle;
            box.AutoCompleteMode = this.AutoCompleteMode;
            box.AutoCompleteSource = this.AutoCompleteSource;
            box.AutoCompleteCustomSource = this.AutoCompleteCustomSource;
            box.AutoEndEditOnUserChangedSelection = this.AutoEndEditOnUserChangedSelection;

            return box;
        }
        #endregion

        #region Private class -- CyCustomEditingComboBox
        /// <summary>
        /// Extend Framwork Combo box
        /// </summary>
        private class CyCustomEditingComboBox : CyEditingComboBox
        {
            //--------------------------------------------------------------------------------------------------------
            // Declarations.
            //--------------------------------------------------------------------------------------------------------
            private const int PADDING = 3;
            private const int IMAGE_SIZE = 16;
            private const int WM_ERASEBKGND = 0x0014;

            private readonly Func<CyPadCollection, CyGuidedPinData, String> GetDropDownText;
            private readonly Func<CyPadCollection, CyGuidedPinData, Color> GetDropDownBackColor;

            private int m_desiredDropDownWidth = 0;

            private CyStatusBarMessageSection m_section;

            //--------------------------------------------------------------------------------------------------------
            // Methods.
            //--------------------------------------------------------------------------------------------------------

            #region Constructors
            /// <summary>
            /// == CONSTRUCTOR ==
            /// </summary>
            /// <param name="tableView"></param>
            /// <param name="items"></param>
            /// <param name="initialSelectedItem"></param>
            /// <param name="initialText"></param>
            /// <param name="getDropDownText">A function that takes a pad collection and guidance data
            /// for a pad collection and returns the desired text for the droped down item.</param>
            /// <param name="getDropDownBackColor">A function that takes a pad collection and guidance data
            /// for a pad collection and returns the desired background color for the drop down item.</param>
            public CyCustomEditingComboBox(CyTableViewBase tableView, object[] items, 
                object initialSelectedItem, String initialText, Func<CyPadCollection, CyGuidedPinData, String> getDropDownText,
                Func<CyPadCollection, CyGuidedPinData, Color> getDropDownBackColor)
                : base(tableView, items, initialSelectedItem, initialText)
            {
                GetDropDownText = getDropDownText;
                GetDropDownBackColor = getDropDownBackColor;

                // Variable owner draw routes every item through OnMeasureItem and OnDrawItem, so
                // the width and the icon layout below take effect.
                DrawMode = DrawMode.OwnerDrawVariable;
            }

            #endregion Constructors

            public override void ApplyCellStyleToEditingControl(CyTableViewStyle style)
            {
                base.ApplyCellStyleToEditingControl(style);

                int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
                // Adjust the dropdown list width to ensure all the items fit
                using (Graphics graphics = this.CreateGraphics())
                {
                    CyContiguousLogicalSegment segment = (CyContiguousLogicalSegment)Tag;

                    int maxWidth = 0;

                    // The widest item sets the drop-down width: text width rounded up, plus
                    // IMAGE_SIZE + PADDING (16 + 3 = 19) when the guidance has an icon.
                    foreach (CyPadCollection pads in Items)
                    {
                        // determine text to display
                        CyGuidedPinData guid = segment.GetGuidanceFor(pads);
                        String dropDownText = this.GetDropDownText(pads, guid);

                        SizeF sizef = graphics.MeasureString(dropDownText, this.Font);
                        int itemWidth = (int)(Math.Ceiling(sizef.Width));

                        Image image = CyPinEditor.GetImage(guid);
                        if (image != null)
                        {
                            itemWidth += IMAGE_SIZE + PADDING;
                        }
                        maxWidth = Math.Max(maxWidth, itemWidth);
                    }

                    // Add the maximum of 1 scroll bar width and 1 potential scroll bar width for combo
                    // more lines than max lines.
                    maxWidth += scrollBarWidth + 2 * PADDING;

                    // Save this max item width (in case user re-drops-down the combo and more space is available
                    // at that time.
                    m_desiredDropDownWidth = maxWidth;

                    // .. then do not let dropdown go off the screen
                    int workingAreaWidth;

                    {
                        workingAreaWidth = Screen.GetWorkingArea(m_tableView).Width;

                        // Clamped to the working area of the screen holding the table, so the list
                        // is never wider than that screen.
                        maxWidth = Math.Min(maxWidth, workingAreaWidth);

                        // Avoid efforts to shorten the drop down width, since it could be made too small
                        // to contain vertical scroll bar and border

                        // or take the max
                        if (maxWidth > DropDownWidth)
                        {
                            DropDownWidth = maxWidth;
                        }
                    }
                }

            }

            protected override void WndProc(ref Message m)
            {
                // Move the drop down window left if necessary 
                if (m.Msg == WM_ERASEBKGND)
                {
                    // Locate the window handle
                    IntPtr hwnd;

                    if (NativeMethods.GetListBoxHandle(this.Handle, out hwnd))
                    {
                        Point controlOrigin = PointToScreen(Point.Empty);

                        // Calculate the right edge of the working area
                        Rectangle workingArea = Screen.GetWorkingArea(this);

                        // ... and the left X
                        if (DropDownWidth > (workingArea.Right - controlOrigin.X))
                        {
                            // Calculate the top of the left-bottom
                            Rectangle controlBounds = RectangleToScreen(ClientRectangle);

                            // Place it left and up
                            int x = workingArea.Right - DropDownWidth;
                            // The list stays just below the control; only its X position changes.
                            NativeMethods.SetWindowPos(hwnd, IntPtr.Zero, x, controlBounds.Bottom, 0, 0,
                                                       (uint) NativeMethods.SetWindowPosFlags.SWP_NOSIZE);

                        }
                    }
                }

                // The base handler always runs, so the message is still processed whether or not
                // the list was moved.
                base.WndProc(ref m);
            }

            protected override void OnDropDown(EventArgs e)
            {
                // Make sure the drop down list doesn't go off the screen
                Rectangle controlBounds = RectangleToScreen(ClientRectangle);

                Rectangle workingAreaBounds = Screen.GetWorkingArea(this);

                // Space below the control decides how many rows show: at least 1 even with no
                // room, at most 100. For example 400 pixels free with 20-pixel rows gives 20 rows.
                int availableSpace = workingAreaBounds.Bottom - controlBounds.Bottom;

                // Cap the number of visible items to fit in 100% (maybe in the future there will be a setting
                // the user could use to make this even more "friendly")
                MaxDropDownItems = Math.Min( Math.Max(1, (availableSpace / ItemHeight) ), 100);

                // Also make sure the whole list is visible so that no horizontal scroll bar appears
                if (DropDownWidth < m_desiredDropDownWidth && DropDownWidth <= workingAreaBounds.Width)
                {
                    // Most importantly ensure that vertical scroll bar fits
                    DropDownWidth = Math.Min(m_desiredDropDownWidth, workingAreaBounds.Width);
                }
                else if (workingAreaBounds.Width < DropDownWidth)
                {
                    DropDownWidth = workingAreaBounds.Width;
                }

                base.OnDropDown(e);
            }

            protected override void OnMeasureItem(MeasureItemEventArgs e)
            {
                // Every item is given the full drop-down width, so the background fill and the
                // text rectangle span the whole row.
                e.ItemWidth = DropDownWidth;

                base.OnMeasureItem(e);
            }

            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                CyContiguousLogicalSegment segment = (CyContiguousLogicalSegment)Tag;

                // Index is -1 when the closed combo's edit area is drawn. Pads is then null and
                // the current Text is shown on a white background with no icon.
                CyPadCollection pads = e.Index >= 0 ? Items[e.Index] as CyPadCollection : null;
                CyGuidedPinData guid = segment.GetGuidanceFor(pads);

                // draw the background
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    e.DrawBackground();
                }
                else
                {
                    Color backgroundColor = e.Index >= 0 ? this.GetDropDownBackColor(pads, guid) : Color.White;
                    using (SolidBrush brush = new SolidBrush(backgroundColor))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }

                // draw the text
                String dropDownText = (pads != null) ? this.GetDropDownText(pads, guid) : this.Text;
                if (dropDownText == null)
                {
                    dropDownText = string.Empty;
                }
                string text = dropDownText;
                Font font = e.Font;
                Rectangle bounds = e.Bounds;
                Rectangle textRect = new Rectangle(bounds.X + PADDING, e.Bounds.Y,
                                                   e.Bounds.Width - PADDING,
                                                   e.Bounds.Height);

                // Draw image if available and shift text
                if (pads != null)
                {
                    Image image = CyPinEditor.GetImage(guid);

                    if (image != null)
                    {
                        // The 16x16 icon is centred vertically at the left of the text area. The
                        // text then starts PADDING pixels after the icon's right edge.
                        Rectangle imageRect = new Rectangle(0, 0, IMAGE_SIZE, IMAGE_SIZE);
                        imageRect = CyBasic.AlignRectOnRect(imageRect, textRect, ContentAlignment.MiddleLeft);
                        e.Graphics.DrawImageUnscaledAndClipped(image, imageRect);

                        textRect = new Rectangle(imageRect.Right + PADDING, e.Bounds.Y,
                                                 e.Bounds.Width - imageRect.Right - PADDING,
                                                 e.Bounds.Height);
                    }
                }
                using (SolidBrush brush = new SolidBrush(e.ForeColor))
                {
                    // The text stays on one line and ends with an ellipsis when it is too long,
                    // matching the width worked out in ApplyCellStyleToEditingControl.
                    using (StringFormat format = new StringFormat())
                    {
                        format.FormatFlags = StringFormatFlags.NoWrap;
                        format.Trimming = StringTrimming.EllipsisCharacter;

                        e.Graphics.DrawString(text, font, brush, textRect, format);
                    }
                }

                // ... and focus rectangle
                e.DrawFocusRectangle();

                // update the status bar display
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    this.UpdateStatusText(pads);
                }

                base.OnDrawItem(e);
            }

            //----------------------------------------------------------------------------------------
            // StatusBar management methods.
            //----------------------------------------------------------------------------------------
            private void RemoveStatusMsg()
            {
                if (m_section != null)
                {
                    // Only one status bar section exists at a time; each one is disposed before it
                    // is replaced and whenever focus leaves, the list closes or the control is
                    // disposed.
                    m_section.Dispose();
                    m_section = null;
                }
            }


            protected override void OnLeave(EventArgs e)
            {
                RemoveStatusMsg();
                base.OnLeave(e);
            }

            private void UpdateStatusText(CyPadCollection pins)
            {
                RemoveStatusMsg();

                // Bug 1611: Make sure we put a tip for the current selection in the status bar.
                if (pins != null)
                {
                    CyContiguousLogicalSegment stripe = (CyContiguousLogicalSegment)Tag;
                    CyGuidedPinData guid = stripe.GetGuidanceFor(pins);
                    // A hint is shown only when there is guidance with non-empty details.
                    // Otherwise the status bar is just cleared.
                    if (guid != null && !String.IsNullOrEmpty(guid.DisplayDetails))
                    {
                        // Bug 1948: We must not make the condition below "this.Visible" because it is required
                        // to put the status bar message for this control while scrolling (which loses visibility,
                        // but not focus).
                        {
                            m_section = new CyStatusBarMessageSection(WellaTo.MainFramework,
                                                                      guid.DisplayDetails);
                        }
                    }
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    RemoveStatusMsg();
                }

                base.Dispose(disposing);
            }

            protected override void OnDropDownClosed(EventArgs e)
            {
                this.RemoveStatusMsg();
                base.OnDropDownClosed(e);
            }
        }

        #endregion Private class -- CyCustomEditingComboBox
    }
}

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Cell that shows a numeric up down
    /// </summary>
    [DebuggerDisplay("Value={Value}")]
    public class CyTableViewNumericUpDownCell : CyTableViewCell, ICyTableViewEditingCell
    {
        /// <summary>
        /// Creates the cell
        /// </summary>
        /// <param name="spansAllColumns">Determines if this cell will be spans all columns</param>
        /// <param name="value"></param>
        public CyTableViewNumericUpDownCell(bool spansAllColumns, decimal value) : base(spansAllColumns)
        {
            MinValue = decimal.MinValue;
            MaxValue = decimal.MaxValue;
            // The value is stored boxed as decimal; ValueAsDecimal casts it back, so Value must
            // never be set to another numeric type.
            ValueAsDecimal = value;
        }

        #region EllipsisDisplayed Property
        /// <summary>
        /// Determines if an ellipsis is disaplyed
        /// </summary>
        [Description("Determines if an ellipsis is disaplyed.")]
        public bool EllipsisDisplayed
        {
            [DebuggerStepThrough]
            get
            {
                return m_ellipsisDisplayed;
            }
        }
        #endregion

        #region ValueAsDecimal Property
        /// <summary>
        /// A decimal representation of <see cref="CyTableViewCell.Value"/>.
        /// 
        /// Type cast.
        /// </summary> 
        /// <exception cref="InvalidCastException">Cast Failed.</exception>
        public decimal ValueAsDecimal
        {
            [DebuggerStepThrough]
            get
            {
                // This is an unboxing cast: an int or double stored in Value throws
                // InvalidCastException, and null throws NullReferenceException.
                return (decimal)Value;
            }
            [DebuggerStepThrough]
            set
            {
                Value = value;
            }
        }
        #endregion

        #region ValueAsString Property
        /// <summary>
        /// A string representation of <see cref="CyTableViewCell.Value"/>.
        /// 
        /// Calls <see cref="Object.ToString"/>.
        /// </summary>  
        public virtual string ValueAsString
        {
            [DebuggerStepThrough]
            get
            {
                if (Hexadecimal)
                {
                    // Hex display keeps only the whole part: ToInt64 truncates toward zero, so
                    // 255.9 shows as 0xFF. Values outside the long range throw OverflowException.
                    long value = decimal.ToInt64(ValueAsDecimal);
                    // Negative values print in two's complement, for example -1 shows as
                    // 0xFFFFFFFFFFFFFFFF.
                    return "0x" + value.ToString("X");
                }
                // The display text does not apply DecimalPlaces or UseThousandsSeperator; those
                // only affect the editor.
                return ValueAsDecimal.ToString();
            }
        }
        #endregion

        #region MinValue Property

        /// <summary>
        /// Sets or gets the minimum value for this numeric up down
        /// </summary>
        public decimal MinValue { get; set; }
        #endregion

        #region MaxValue Property

        /// <summary>
        /// Sets or gets the maximum value for this numeric up down
        /// </summary>
        public decimal MaxValue { get; set; }
        #endregion

        #region UseThousandsSeperator Property

        /// <summary>
        /// Sets or gets if the value should be displayed as Thousand separated value
        /// </summary>
        public bool UseThousandsSeperator { get; set; }
        #endregion

        #region Hexadecimal Property
        /// <summary>
        /// Sets or gets if the value should be displayed as hexadecimal
        /// </summary>
        public bool Hexadecimal { get; set; }
        #endregion

        #region DecimalPlaces Property
        /// <summary>
        /// Sets or gets the number of decimal places that should be displayed
        /// </summary>
        public int DecimalPlaces { get; set; }
        #endregion

        #region Overrides of CyTableViewCell

        #region ToolTipText Property

        /// <summary>
        /// Tool tip for this item
        /// </summary>
        [Browsable(true), DefaultValue(null)]
        public override string ToolTipText
        {
            [DebuggerStepThrough]
            get
            {
                string baseToolTip = base.ToolTipText;
                // When the text was clipped at the last paint and no explicit tooltip is set, the
                // full value is offered as the tooltip.
                if (EllipsisDisplayed && String.IsNullOrEmpty(baseToolTip))
                {
                    return ValueAsString;
                }
                return baseToolTip;
            }
            [DebuggerStepThrough]
            set
            {
                base.ToolTipText = value;
            }
        }
        #endregion

        #region Overrides of CyTableViewTextCell

        /// <summary>
        /// Draws the cell content with the given graphics object for the given text
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="clipBounds">Clipping bounds</param>
        /// <param name="contentBounds">Content bounds for the text</param>
        /// <param name="style">Cell style for the drawing</param>
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            CyTableViewTextCell.CyTextInfo info = new CyTableViewTextCell.CyTextInfo(g, ValueAsString, style, contentBounds);

            Color foreColor = GetForeColor(style);
            using (SolidBrush brush = new SolidBrush(foreColor))
            {
                _drawContents(g, info.FormattedText, style.Font, brush, info.FormattedBounds, info.Format);
            }
            
            // Recorded after each paint, so EllipsisDisplayed reflects the last draw and is false
            // until the cell has been painted once.
            m_ellipsisDisplayed = info.TextSize.Width > info.FormattedBounds.Width || info.TextSize.Height > info.FormattedBounds.Height;
        }

        /// <summary>
        /// Überschreibbare Zeichenmethode mit der die Inhalt der Zelle gezeichnet wird.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="brush"></param>
        /// <param name="bounds"></param>
        /// <param name="fmt"></param>
        protected virtual void _drawContents(Graphics g, string text, Font font, SolidBrush brush, Rectangle bounds, StringFormat fmt)
        {
            // Hook so subclasses can change how the text is drawn without redoing the layout and
            // clipping check in DrawContents.
            g.DrawString(text, font, brush, bounds, fmt);
        }

        /// <summary>
        /// Gets the preffered content size of this cell
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="widthRestriction">width restriction</param>
        /// <param name="heightRestriction">Height restriction</param>
        /// <param name="style">Current style</param>
        /// <returns>Current size of the cell</returns>
        /// <remarks>You can overwrite this method to change the size of the <see cref="CyTableViewCell"/></remarks>
        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            Size textSize = GetPrefferedContentSizeForText(g, widthRestriction, heightRestriction, style, ValueAsString);
            return textSize;
        }
        #endregion

        #region Overrides of CyTableViewCell
        /// <summary>
        /// Sets the new content bounds and rearranges the internal members (e.g. editing panel) if necessary
        /// </summary>
        /// <param name="x">X position of the bounds</param>
        /// <param name="y">Y position of the bounds</param>
        /// <param name="width">Width of the bounds</param>
        /// <param name="height">Height of the bounds</param>
        protected internal override void SetContentBounds(int x, int y, int width, int height)
        {
            base.SetContentBounds(x, y, width, height);
            // The editor panel has to follow the cell when its layout changes during an edit.
            if (IsInEditMode) ((ICyTableViewEditingCell)this).PositionEditingControl();
        }
        #endregion

        #region ICyTableViewEditingControl Members
        ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
        {
            return this.CreateEditingControlImpl();
        }

        /// <summary>
        /// Ermöglicht das überschreiben von CreateEdtitingControl
        /// </summary>
        /// <returns></returns>
        protected virtual ICyTabelViewEditingControl CreateEditingControlImpl()
        {
            // Range properties are set before the value inside the constructor, so an initial
            // value outside Min..Max is rejected by the control rather than quietly kept.
            CyEditingNumericUpDown result = new CyEditingNumericUpDown(OwningTable, ValueAsDecimal, MinValue, MaxValue);
            result.ThousandsSeparator = UseThousandsSeperator;
            result.DecimalPlaces = DecimalPlaces;
            result.Hexadecimal = Hexadecimal;
            return result;
        }

        bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e)
        {
            return this.KeyEntersEditModeImpl(e);
        }

        /// <summary>
        /// Ermöglicht das überschreiben von KeyEntersEditMode
        /// </summary>
        /// <returns></returns>
        protected virtual bool KeyEntersEditModeImpl(KeyEventArgs e)
        {
            // Delete does not open the editor; all other keys do.
            if (e.KeyCode == Keys.Delete) return false;
            return true;
        }

        void ICyTableViewEditingCell.PositionEditingControl()
        {
            PositionEditingControlImpl();
        }

        /// <summary>
        /// Ermöglicht das überschreiben von PositionEditingControl
        /// </summary>
        /// <returns></returns>
        protected virtual void PositionEditingControlImpl()
        {
            Rectangle bounds = OwningTable.RectangleToClient(EditBounds, CoordinateSystem);
            // One system border is taken off the width and height so the editor stays inside the
            // grid lines.
            OwningTable.EditingPanel.Bounds = new Rectangle(bounds.X, bounds.Y, 
                                                            bounds.Width - SystemInformation.BorderSize.Width, 
                                                            bounds.Height - SystemInformation.BorderSize.Height);

            VerticalAlignEditControl();
        }

        object ICyTableViewEditingCell.CellEditValue
        {
            get
            {
                return GetCellEditValueImpl();
            }
            set
            {
                SetCellEditValueImpl(value);
            }
        }

        /// <summary>
        /// Ermöglicht das Überschreiben von SetCellEditValueImpl
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetCellEditValueImpl(object value)
        {
            // The set side casts to decimal inside the editor, so callers must pass a boxed
            // decimal.
            OwningTable.EditingControl.EditingControlFormattedValue = value;
        }

        /// <summary>
        /// Ermöglicht das Überschreiben von GetCellEditValueImpl
        /// </summary>
        /// <returns></returns>
        protected virtual object GetCellEditValueImpl()
        {
            return OwningTable.EditingControl.EditingControlFormattedValue;
        }

        bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData)
        {
            return EditingControlWantsKeyImpl();
        }

        /// <summary>
        /// Ermöglicht das Überschreiben von EditingControlWantsKeyImpl
        /// </summary>
        /// <returns></returns>
        protected virtual bool EditingControlWantsKeyImpl()
        {
            // The editor takes every key while open, so table navigation does not interrupt the
            // edit.
            return true;
        }

        void ICyTableViewEditingCell.EditingControlShowing()
        {
             EditingControlShowingImpl();
        }

        /// <summary>
        /// Ermöglicht das überschreiben von EditingControlShowing
        /// </summary>
        /// <returns></returns>
        protected virtual void EditingControlShowingImpl()
        {
        }
        #endregion
        #endregion

        #region Private Members
        bool m_ellipsisDisplayed = false;
        #endregion

        #region /// Nested class: CyEditingNumericUpDown ///
        /// <summary>
        /// Class that represents a NumericUpDown that is used for editing
        /// </summary>
        protected class CyEditingNumericUpDown : CyNumericUpDown, ICyTabelViewEditingControl
        {
            public CyEditingNumericUpDown(CyTableViewBase tableView, decimal initialValue, decimal minValue, decimal maxValue)
                : base()
            {
                m_tableView = tableView;
                // Minimum and Maximum are set before Value so the initial value is checked against
                // this cell's range, not the control defaults.
                Minimum = minValue;
                Maximum = maxValue;
                UserMinimum = minValue;
                UserMaximum = maxValue;
                // m_initializing is still true here, so setting the initial value does not mark
                // the cell dirty.
                Value = initialValue;
                m_initializing = false;
            }

            #region Overrides of UpDownBase
            /// <summary>
            /// Called when control loses focus
            /// </summary>
            /// <param name="e">Event arguments</param>
            protected override void OnLeave(EventArgs e)
            {
                base.OnLeave(e);
                // Leaving the editor commits the edit.
                m_tableView.EndEdit();
            }

            /// <summary>
            /// Called when a value of the numeric up down has changed
            /// </summary>
            /// <param name="e">Event Arguments</param>
            protected override void OnValueChanged(EventArgs e)
            {
                // Value changes mark the cell dirty only after construction; unlike OnTextChanged,
                // this does not check Visible.
                if (!m_initializing) m_tableView.NotifyCurrentCellDirty(true);

                base.OnValueChanged(e);
            }
            #endregion

            #region ICyTabelViewEditingControl Members

            public void Copy()
            {
                throw new NotSupportedException();
            }

            public bool CanCopy
            {
                get { return false; }
            }

            public void Cut()
            {
                throw new NotSupportedException();
            }

            public bool CanCut
            {
                get { return false; }
            }

            public void Paste()
            {
                throw new NotSupportedException();
            }

            public bool CanPaste
            {
                get { return false; }
            }

            public Control EditingControl
            {
                get { return this; }
            }

            public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style)
            {
                BackColor = style.BackColor;
                ForeColor = style.ForeColor;
                Font = style.Font;
                TextAlign = CyTabelViewEditingControl.GetHorizontalAlignment(style.Alignment);
                BorderStyle = BorderStyle.None;
            }

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll) SelectAll();
            }

            public void SelectAll()
            {
                Select(0, Text.Length);
            }

            public object EditingControlFormattedValue
            {
                get 
                {
                    return Value;
                }
                set
                {
                    // Unboxing cast: anything other than a boxed decimal throws
                    // InvalidCastException.
                    Value = (decimal)value;
                }
            }
            #endregion

            #region Overrides of UpDownBase
            /// <summary>
            /// Called when the selected text is modified
            /// </summary>
            /// <param name="e">Event arguments</param>
            protected override void OnTextChanged(EventArgs e)
            {
                // Typing marks the cell dirty before the value is parsed, so partial input already
                // counts as an edit.
                if (!m_initializing && Visible) m_tableView.NotifyCurrentCellDirty(true);

                base.OnTextChanged(e);
            }

            /// <summary>
            /// Called to determine if the input key should be processed or not
            /// </summary>
            /// <param name="keyData">Key data</param>
            /// <returns>True if the key should be processed further, otherwise false</returns>
            protected override bool IsInputKey(Keys keyData)
            {
                switch (keyData)
                {
                    // Remove Keys that are used for navigation in Windows Base. Handled by KeyFilter in CyTableView
                    case Keys.Up:
                    case Keys.Down:
                        // Up and Down are left to the table for row navigation rather than
                        // stepping the value.
                        return false;
                    default:
                        return base.IsInputKey(keyData);
                }
            }

            /// <summary>
            /// Called to process the command key
            /// </summary>
            /// <param name="msg">Window Message</param>
            /// <param name="keyData">Current Data</param>
            /// <returns>True for Enter and Escape, otherwise the result of the base implementation</returns>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                switch (keyData)
                {
                    // process enter key and cancel editing on escape
                    case Keys.Return:
                        m_tableView.EndEdit();
                        return true;
                    case Keys.Escape:
                        m_tableView.CancelEdit();
                        // Focus goes back to the table after cancelling so keyboard navigation
                        // continues.
                        m_tableView.Focus();
                        return true;
                    default:
                        return base.ProcessCmdKey(ref msg, keyData);
                }
            }   
            #endregion

            #region Private Members
            private CyTableViewBase m_tableView;
            private readonly bool m_initializing = true;
            #endregion
        }
        #endregion
    }
}

using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Cell that shows a radio button and a value
    /// 
    /// Note: CyTableViewRadioButtonCell is for showing a radio button in the cell.
    /// If you are looking for a Form Control see also CyRadioButton
    /// </summary>
    [DebuggerDisplay("Checked={Checked}")]
    public class CyTableViewRadioButtonCell : CyTableViewCheckCell
    {
        /// <summary>
        /// Creates the cell
        /// </summary>
        /// <param name="spansAllColumns">Determines if this cell will be spans all columns</param>
        public CyTableViewRadioButtonCell(bool spansAllColumns) : base(spansAllColumns, false) { }
        /// <summary>
        /// Creates the cell
        /// </summary>
        /// <param name="spansAllColumns">Determines if this cell will be spans all columns</param>
        /// <param name="isChecked">Determines the checked state of the radio button</param>
        public CyTableViewRadioButtonCell(bool spansAllColumns, bool isChecked) : base(spansAllColumns, isChecked) { }

        #region Overrides of CyTableViewCheckCell
        /// <summary>
        /// Gets the current size of a radio button
        /// </summary>
        /// <param name="g">Graphics object</param>
        /// <param name="state">State of the radio button</param>
        /// <param name="drawChecked">Determines if the button should be checked or not</param>
        /// <returns>The size of the radio button</returns>
        protected override Size GetGlyphSize(Graphics g, CyState state, bool drawChecked)
        {
            // The size depends on the resolved renderer state, so the same mapping as DrawGlyph is
            // used to keep layout and painting in step.
            Size glyphSize = RadioButtonRenderer.GetGlyphSize(g, GetState(state, drawChecked));
            return glyphSize;
        }

        /// <summary>
        /// Draws a radio button with the provided information
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="bounds">Bounds of the radio button</param>
        /// <param name="style">Current style</param>
        /// <param name="state">State of the radio button</param>
        /// <param name="focused">Determines if the button has focus</param>
        /// <param name="drawChecked">Determines if the button is checked</param>
        protected override void DrawGlyph(Graphics g, Rectangle bounds, CyTableViewStyle style, CyState state, bool focused, bool drawChecked)
        {
            // The glyph is drawn at the top-left of bounds with an empty text rectangle and text,
            // so only the circle is painted; the caption is drawn by the base cell.
            RadioButtonRenderer.DrawRadioButton(g, bounds.Location, Rectangle.Empty, string.Empty, style.Font, focused, GetState(state, drawChecked));
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Maps the table's cell state plus the checked flag onto one of the eight renderer states.
        /// Any state not listed falls back to the normal look, so a new CyState value draws as
        /// NORMAL until it is added here.
        /// </summary>
        private static RadioButtonState GetState(CyState state, bool drawChecked)
        {
            switch (state)
            {
                case CyState.DISABLED:
                    return drawChecked ? RadioButtonState.CheckedDisabled : RadioButtonState.UncheckedDisabled;
                case CyState.PRESSED:
                    return drawChecked ? RadioButtonState.CheckedPressed : RadioButtonState.UncheckedPressed;
                case CyState.HOT:
                    return drawChecked ? RadioButtonState.CheckedHot : RadioButtonState.UncheckedHot;
                case CyState.NORMAL:
                    return drawChecked ? RadioButtonState.CheckedNormal : RadioButtonState.UncheckedNormal;
                default:
                    return drawChecked ? RadioButtonState.CheckedNormal : RadioButtonState.UncheckedNormal;
            }
        }
        #endregion

        #region Overrides of CyTableViewCheckCell
        /// <summary>
        /// Indicates if the user can toggle the value of the checkbox
        /// </summary>
        /// <param name="currentValue">The current value</param>
        /// <returns>True only if the radio button is not checked yet</returns>
        protected override bool CanUserToggleValue(bool currentValue)
        {
            // A checked radio button cannot be unchecked by a click; only an unchecked one may be
            // turned on, so clearing the selection has to be done in code.
            return !currentValue;
        }
        #endregion
    }
}

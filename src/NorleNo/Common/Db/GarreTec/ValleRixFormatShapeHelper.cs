/*
 * Connects a shape's normal style to property-grid descriptors for fill colour, fill visibility,
 * line colour, width, dash style and line visibility. FormatDescriptors reads StyleNormal and
 * fills in defaults for anything missing. FormatDescriptorsChanged tells whether the grid marked
 * any of the six names as changed. ApplyFormatDescriptorsChanges calls it first and returns at
 * once when nothing changed; otherwise it builds a new style from copies of the old pen and brush,
 * registers it with the canvas and puts it on every state of the shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The format properties (fill colour, line colour, width and style) that the drawing shapes
    /// share in the property grid: making the descriptors from a shape's normal style, telling
    /// whether the user changed any, and writing the changes back into the shape's styles.
    /// </summary>
    public static class ValleRixFormatShapeHelper
    {
        /// <summary>
        /// Each display name is also the SETTING_ID and the key that Find looks up later, so
        /// changing a name changes both what the grid shows and what the lookups find.
        /// </summary>
        public const string FormatFillCategory = "Format fill";
        public const string FormatLineCategory = "Format line";
        public const string FillColorName = "Fill color";
        public const string ShowFillName = "Show Fill";
        public const string LineColorName = "Line color";
        public const string LineWidthName = "Line width";
        public const string LineStyleName = "Line style";
        public const string ShowLineName = "Show Line";

        /// <summary>
        /// Only these six names are checked for changes; a format descriptor left off this list
        /// never counts as changed.
        /// </summary>
        static readonly string[] s_allNames = { FillColorName, ShowFillName, LineColorName, LineWidthName, LineStyleName, ShowLineName };

        /// <summary>
        /// Gets the format descriptors of <paramref name="shape"/>: the fill ones when
        /// <paramref name="useFill"/>, the line ones when <paramref name="useLine"/>.
        /// </summary>
        public static IEnumerable<CyPropDescriptor> FormatDescriptors(CyShape shape, bool useFill, bool useLine)
        {
            // A null shape or style gives the defaults: white fill, a black solid line of width 1,
            // and both show flags false.
            CyStyle style = (shape != null) ? shape.StyleNormal : null;
            Brush fill = (style != null) ? style.Fill : null;
            Pen pen = (style != null) ? style.Outline : null;
            List<CyPropDescriptor> descs = new List<CyPropDescriptor>();

            if (useFill)
            {
                // A brush that is not a SolidBrush, such as a hatch, is shown as a white fill
                // colour, while Show Fill is still true.
                SolidBrush solid = fill as SolidBrush;
                Color fillColor = (solid != null) ? solid.Color : Color.White;
                descs.Add(new CyPropDescriptor(typeof(Color), FillColorName, fillColor, string.Empty, FormatFillCategory, SETTING_ID: FillColorName));
                descs.Add(new CyPropDescriptor(typeof(bool), ShowFillName, fill != null, string.Empty, FormatFillCategory, SETTING_ID: ShowFillName));
            }
            if (useLine)
            {
                descs.Add(new CyPropDescriptor(typeof(Color), LineColorName, (pen != null) ? pen.Color : Color.Black, string.Empty, FormatLineCategory, SETTING_ID: LineColorName));
                descs.Add(new CyPropDescriptor(typeof(float), LineWidthName, (pen != null) ? pen.Width : 1f, string.Empty, FormatLineCategory, SETTING_ID: LineWidthName));
                descs.Add(new CyPropDescriptor(typeof(DashStyle), LineStyleName, (pen != null) ? pen.DashStyle : DashStyle.Solid, string.Empty, FormatLineCategory, SETTING_ID: LineStyleName));
                descs.Add(new CyPropDescriptor(typeof(bool), ShowLineName, pen != null, string.Empty, FormatLineCategory, SETTING_ID: ShowLineName));
            }
            return descs;
        }

        /// <summary>Gets whether any format descriptor in <paramref name="descriptors"/> was changed.</summary>
        public static bool FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            // A null collection counts as unchanged, so the apply below does nothing.
            if (descriptors == null) return false;
            foreach (string name in s_allNames)
            {
                // Looked up ignoring case. Missing names are skipped, so a line-only collection
                // never reports a fill change.
                PropertyDescriptor desc = descriptors.Find(name, true);
                if (desc != null && desc.ShouldSerializeValue(null)) return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the changed format descriptors into the styles of <paramref name="shape"/>.
        /// Unchanged parts keep the shape's values.
        /// </summary>
        public static void ApplyFormatDescriptorsChanges(CyShape shape, PropertyDescriptorCollection descriptors)
        {
            // Stops here unless something changed, so an untouched grid never rebuilds or
            // re-registers the style.
            if (shape == null || !FormatDescriptorsChanged(descriptors)) return;

            CyStyle old = shape.StyleNormal;
            // Clones, so the pen and brush of the old style are not modified.
            Pen pen = (old != null && old.Outline != null) ? (Pen)old.Outline.Clone() : null;
            Brush fill = (old != null && old.Fill != null) ? (Brush)old.Fill.Clone() : null;

            // Show Line defaults to whether a pen exists. If it is turned on where there was no
            // pen, a black pen of width 1 is the starting point: with only the width changed to 3,
            // the result is a black solid pen of width 3.
            bool showLine = Get(descriptors, ShowLineName, pen != null);
            if (showLine)
            {
                if (pen == null) pen = new Pen(Color.Black, 1f);
                pen.Color = Get(descriptors, LineColorName, pen.Color);
                pen.Width = Get(descriptors, LineWidthName, pen.Width);
                pen.DashStyle = Get(descriptors, LineStyleName, pen.DashStyle);
            }
            else
            {
                pen = null;
            }

            bool showFill = Get(descriptors, ShowFillName, fill != null);
            if (showFill)
            {
                SolidBrush solid = fill as SolidBrush;
                Color current = (solid != null) ? solid.Color : Color.White;
                Color color = Get(descriptors, FillColorName, current);
                // The brush is replaced only when there was none or the colour changed, so an
                // unchanged hatch brush survives as its clone. A changed colour, such as red,
                // turns it into a solid red brush.
                if (fill == null || color != current) fill = new SolidBrush(color);
            }
            else
            {
                fill = null;
            }

            CyStyle style = new CyStyle(pen, fill);
            // When the shape is on a canvas, the style that RegisterStyle returns is the one used
            // from here on.
            if (shape.Canvas != null) style = shape.Canvas.ArtSupplies.RegisterStyle(style);
            // This must be checked before StyleNormal is replaced. An editing style that was a
            // separate object from the old normal style is kept.
            bool editingFollowsNormal = ReferenceEquals(shape.StyleEditing, old);
            // All four states get one style, so any earlier difference between them is lost.
            shape.StyleDisabled = style;
            shape.StyleActive = style;
            shape.StyleSelected = style;
            shape.StyleNormal = style;
            if (editingFollowsNormal) shape.StyleEditing = style;
        }

        /// <summary>
        /// Keeps current when the name is missing, unchanged, or holds a value of another type or
        /// null. It does not check descriptors for null, but its only caller passes a collection
        /// that was already found to contain changes.
        /// </summary>
        static T Get<T>(PropertyDescriptorCollection descriptors, string name, T current)
        {
            PropertyDescriptor desc = descriptors.Find(name, true);
            if (desc == null || !desc.ShouldSerializeValue(null)) return current;
            object value = desc.GetValue(null);
            return (value is T) ? (T)value : current;
        }
    }
}

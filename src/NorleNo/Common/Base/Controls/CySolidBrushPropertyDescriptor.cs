/*
 * Lets a property grid edit a SolidBrush as a colour. The descriptor hands its base the brush, a
 * UI type editor and a type converter, and returns the value it holds instead of reading one from
 * a component. The converter turns a brush into its colour's text, and colour text into a new
 * brush, through the standard ColorConverter. The editor paints a swatch with the brush and runs
 * the standard ColorEditor on the brush's colour. Brushes are never changed in place; a new colour
 * always yields a new SolidBrush.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Property descriptor for a solid brush, edited as its colour: the grid shows the colour
    /// with a swatch and offers the colour picker; a new colour gives a new brush.
    /// </summary>
    public class CySolidBrushPropertyDescriptor : CyPropDescriptor
    {
        /// <summary>
        /// The short form passes an empty description.
        /// </summary>
        public CySolidBrushPropertyDescriptor(SolidBrush brush, string name, string category, string inseName)
            : this(brush, name, category, string.Empty, inseName)
        {
        }

        public CySolidBrushPropertyDescriptor(SolidBrush brush, string name, string category, string description, string inseName)
            : base(typeof(SolidBrush), name, brush, description, category, new CySolidBrushUITypeEditor(),
                new CySolidBrushTypeConverter(), null, false, null, CySerializationMode.STANDARD, inseName)
        {
        }

        /// <summary>
        /// The value is held by the descriptor, so the component argument plays no part.
        /// </summary>
        public override object GetValue(object component)
        {
            // Returns the inherited m_value for any component, null included.
            return m_value;
        }

        /// <summary>Converts a solid brush to and from the text of its colour.</summary>
        public class CySolidBrushTypeConverter : TypeConverter
        {
            /// <summary>
            /// One colour converter is shared by all instances of this converter.
            /// </summary>
            private static readonly ColorConverter s_colors = new ColorConverter();

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                string text = value as string;
                if (text != null)
                {
                    // The text is parsed as a colour by ColorConverter with the given culture, and
                    // the result is wrapped in a new brush.
                    return new SolidBrush((Color)s_colors.ConvertFrom(context, culture, text));
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                SolidBrush brush = value as SolidBrush;
                // Only brush-to-string is handled here; other values and targets go to the base
                // converter.
                if (destinationType == typeof(string) && brush != null)
                {
                    return s_colors.ConvertTo(context, culture, brush.Color, typeof(string));
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        /// <summary>Paints the brush's colour and edits it with the colour picker.</summary>
        public class CySolidBrushUITypeEditor : UITypeEditor
        {
            private readonly ColorEditor m_colorEditor = new ColorEditor();

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                // Takes the colour editor's edit style, so the grid offers the same picker it uses
                // for colours.
                return m_colorEditor.GetEditStyle(context);
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                SolidBrush brush = value as SolidBrush;
                // A missing brush opens the picker at black.
                object color = m_colorEditor.EditValue(context, provider, brush == null ? Color.Black : brush.Color);
                // An unchanged or cancelled colour returns the original brush, so the grid sees no
                // change; a different colour, or any colour for a null brush, gives a new brush.
                if (color is Color && (brush == null || (Color)color != brush.Color))
                {
                    return new SolidBrush((Color)color);
                }
                return value;
            }

            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override void PaintValue(PaintValueEventArgs e)
            {
                SolidBrush brush = e.Value as SolidBrush;
                if (brush != null)
                {
                    // The swatch is filled with the brush itself; a non-brush value leaves it
                    // blank.
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
        }
    }
}

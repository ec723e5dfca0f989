using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Property Descriptor for a hatch brush.
    /// </summary>
    public class CyHatchBrushPropertyDescriptor : CyPropDescriptor
    {
        /// <summary>
        /// The hatch-brush descriptor always gets its own editor and converter; the true argument
        /// is passed the same way to every child descriptor below.
        /// </summary>
        public CyHatchBrushPropertyDescriptor(HatchBrush brush, string name, string category, string inseName)
            : base(typeof(HatchBrush), name, brush, string.Empty, category, new CyHatchBrushUITypeEditor(), new CyHatchBrushTypeConverter(), null, true, null, CySerializationMode.STANDARD, inseName)
        {
        }
        #region Overrides of PropertyDescriptor

        /// <summary>
        /// The value is held by the descriptor, so the component argument plays no part.
        /// </summary>
        public override object GetValue(object component)
        {
            return m_value;
        }

        #endregion

        /// <summary>
        /// Provides type properties for the hatch brush.
        /// </summary>
        public class CyHatchBrushTypeConverter : TypeConverter
        {
            /// <summary>
            /// These keys must equal the last argument of the matching child descriptors in
            /// GetProperties, because CreateInstance reads values by them.
            /// </summary>
            private const string m_styleInseName = "Style";
            private const string m_backColorInseName = "Background Color";
            private const string m_foreColorInseName = "Foreground Color";

            #region Overrides of TypeConverter

            /// <summary>
            /// Gets a value indicating whether this converter can
            /// provide a list of properties for this data type.
            /// </summary>
            /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
            /// <returns>true if the GetProperties method should be 
            /// called to find the properties of this type; otherwise, false.</returns>
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // A read-only brush is shown collapsed, with no style or colour children.
                return !context.PropertyDescriptor.IsReadOnly;
            }

            /// <summary>
            /// Returns whether this converter can convert an object of the given type to the
            ///     type of this converter. 
            /// </summary>
            /// <returns>
            /// true if this converter can perform the conversion; otherwise, false.
            /// </returns>
            /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
            /// <param name="destinationType">A System.Type that represents the type you want to convert to.</param>
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return true;
                }

                return base.CanConvertTo(context, destinationType);
            }

            /// <summary>
            /// Converts the given value object to the specified type, using the specified
            ///     context and culture information.
            /// </summary>
            /// <returns>
            /// An <see cref="T:System.Object"/> that represents the converted value.
            /// </returns>
            /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
            /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo"/>. If null is passed, the current culture is assumed.</param>
            /// <param name="value">The <see cref="T:System.Object"/> to convert.</param>
            /// <param name="destinationType">The <see cref="T:System.Type"/> to convert the <paramref name="value"/> parameter to.</param>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // Every brush displays as the same fixed label, whatever its style or colours;
                // there is no conversion back from string.
                if (destinationType == typeof(string))
                {
                    //At this level we don't have width or location info
                    //to be as friendly as we can be. So just set it to Brush.
                    return CyCmBaseResources.HatchBrush;
                }


                return base.ConvertTo(context, culture, value, destinationType);
            }


            /// <summary>
            /// Retrieves the set of properties for this type. By default, a type does not
            /// return any properties; an implementation of this method can return a
            /// PropertyDescriptorCollection with the set of properties that are appropriate
            /// for this type.
            /// </summary>
            /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
            /// <param name="value">An Object that specifies the type of array for which to get properties.</param>
            /// <param name="attributes">An array of MemberAttribute objects that describe the properties.</param>
            /// <returns>An PropertyDescriptorCollection that contains the properties.</returns>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // A direct cast, so a non-HatchBrush value throws here; null is allowed and gives
                // children with null values.
                HatchBrush hb = (HatchBrush)value;
                return new PropertyDescriptorCollection(new CyVector<CyPropDescriptor>(){
                    new CyPropDescriptor(typeof(HatchStyle),
                                   CyCmBaseResources.Style, 
                                    hb != null ? hb.HatchStyle : null,
                                   string.Empty,
                                   string.Empty,
                                   new CyHatchStyleUITypeEditor(),//includes preview
                                   null, null, true, null, CySerializationMode.STANDARD, m_styleInseName),

                    new CyPropDescriptor(typeof(Color), CyCmBaseResources.BackgroundColor, hb != null ? hb.BackgroundColor : null,
                                   string.Empty,
                                   string.Empty,
                                   null,
                                   null,null,true, null, CySerializationMode.STANDARD,m_backColorInseName),

                    new CyPropDescriptor(typeof(Color), CyCmBaseResources.ForegroundColor, hb != null ? hb.ForegroundColor : null,
                                   string.Empty,
                                   string.Empty,
                                   null,
                                   null,null,true, null, CySerializationMode.STANDARD,m_foreColorInseName)

                }.ToArray());
            }


            /// <summary>
            /// Gets a value indicating whether the CreateInstance(System.Collections.IDictionary)
            ///     method is supported by the converter.
            /// </summary>
            /// <returns>
            /// true if the 
            ///     System.ComponentModel.DataTypeConverter.CreateInstance(System.Collections.IDictionary)
            ///     method should be called to create an instance of this type; otherwise, false.
            /// </returns>
            /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
            {
                return !context.PropertyDescriptor.IsReadOnly;
            }


            /// <summary>
            /// Re-creates an System.Object given a set of property values for the object.
            ///     This is useful for objects that are immutable, but still want to provide
            ///     changeable properties.
            /// </summary>
            /// <returns>
            /// An System.Object representing the given System.Collections.IDictionary,
            ///     or null if the object cannot be created. This method always returns null
            ///     if  System.ComponentModel.DataTypeConverter.GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext) returns false.
            /// </returns>
            /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
            /// <param name="propertyValues">An System.Collections.IDictionary of new property values.</param>
            public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
            {
                if (propertyValues[m_backColorInseName] == null)
                {
                    return null;
                }

                if (propertyValues[m_foreColorInseName] == null)
                {
                    return null;
                }

                // All three parts are required; if any is missing, the result is null rather than
                // a brush with default colours.
                if (propertyValues[m_styleInseName] == null)
                {
                    return null;
                }

                // HatchBrush takes foreground before background, the reverse of the order in which
                // the children are listed.
                HatchBrush hb = new HatchBrush((HatchStyle)propertyValues[m_styleInseName], (Color)propertyValues[m_foreColorInseName], (Color)propertyValues[m_backColorInseName]);
                return hb;
            }

            #endregion
        }

        /// <summary>
        /// Preview for the Style child: draws the chosen pattern in white over the background
        /// already in the cell, since only a foreground colour is given.
        /// </summary>
        public class CyHatchStyleUITypeEditor : UITypeEditor
        {
            /// <summary>
            /// Paints a representation of the value of a specified object to a specified canvas.
            /// </summary>
            /// <param name="e">A <see cref="T:System.Drawing.Design.PaintValueEventArgs"/> that indicates what to paint and where to paint it.</param>
            public override void PaintValue(PaintValueEventArgs e)
            {
                if (e.Value != null)
                {
                    // Assumes any non-null value is a HatchStyle; another type would throw on the
                    // unboxing cast.
                    HatchStyle hatchStyle = (HatchStyle)e.Value;
                    // The brush is created for each paint and disposed straight after, so nothing
                    // is held between repaints.
                    using (HatchBrush hatchBrush = new HatchBrush(hatchStyle, Color.White))
                    {
                        e.Graphics.FillRectangle(hatchBrush, e.Bounds);
                    }
                }

                base.PaintValue(e);
            }


            /// <summary>
            /// Gets a value indicating whether this editor supports painting a representation of a
            /// property's value.
            /// </summary>
            /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
            /// <returns>true if the UITypeEditor.PaintValue(System.Object,System.Drawing.Graphics,System.Drawing.Rectangle)
            /// method is implemented; otherwise, false.</returns>
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }

        /// <summary>
        /// Preview for the whole brush, drawn with the stored brush itself so its real style and
        /// both colours show.
        /// </summary>
        public class CyHatchBrushUITypeEditor : UITypeEditor
        {
            /// <summary>
            /// Paints a representation of the value of a specified object to a specified canvas.
            /// </summary>
            /// <param name="e">A <see cref="T:System.Drawing.Design.PaintValueEventArgs"/> that indicates what to paint and where to paint it.</param>
            public override void PaintValue(PaintValueEventArgs e)
            {
                if (e.Value != null)
                {
                    HatchBrush br = (HatchBrush)e.Value;
                    // The brush belongs to the property value, so it is used here but not
                    // disposed.
                    e.Graphics.FillRectangle(br, e.Bounds);
                }

                base.PaintValue(e);
            }



            /// <summary>
            /// Gets a value indicating whether this editor supports painting a representation of a
            /// property's value.
            /// </summary>
            /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
            /// <returns>true if the UITypeEditor.PaintValue(System.Object,System.Drawing.Graphics,System.Drawing.Rectangle)
            /// method is implemented; otherwise, false.</returns>
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }
    }
}

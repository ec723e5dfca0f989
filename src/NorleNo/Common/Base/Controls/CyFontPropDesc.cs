using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Property descriptor for a Font whose size is kept inside a range; the editor and the type
    /// converter are created per descriptor, so each instance carries its own size limits.
    /// </summary>
    public class CyFontPropDesc : CyPropDescriptor
    {
        /// <summary>
        /// Default Font Name
        /// </summary>
        public const string DefaultName = "Font";

        #region Member Variables
        /// <summary>
        /// Kept here as well as in the converter, which holds its own copy; changing one after
        /// construction does not change the other.
        /// </summary>
        private float m_minFontSize;
        private float m_maxFontSize;

        #endregion


        public float MinFontSize
        {
            get { return m_minFontSize; }
        }

        public float MaxFontSize
        {
            get { return m_maxFontSize; }
        }

        /// <summary>
        /// Reads the stored value without a component, so it is null when the descriptor holds no
        /// font.
        /// </summary>
        public Font TypeSpecificValue
        {
            get { return (Font)GetValue(null); }
        }



        public CyFontPropDesc(Font defValue, string category, float minFontSize, float maxFontSize)
            : this(defValue, category, minFontSize, maxFontSize, DefaultName)
        {
        }


        /// <summary>
        /// An empty or null name falls back to the localized Font label for display, but the raw
        /// name is still passed on as the last string argument.
        /// </summary>
        public CyFontPropDesc(Font defValue, string category, float minFontSize, float maxFontSize,
            string name)
            : base(typeof(Font),
            (String.IsNullOrEmpty(name)) ? CyCmBaseResources.Font : name,
            defValue, String.Empty,
            category,
            new CyFontEditor(),
            new CyFontTypeConverter(minFontSize, maxFontSize), null,
            false, null, CySerializationMode.STANDARD, name,
            false)
        {
            m_minFontSize = minFontSize;
            m_maxFontSize = maxFontSize;
        }


        #region Overrides of PropertyDescriptor

        /// <summary>
        /// The component is ignored: the value lives in the descriptor itself, not on the object
        /// being inspected.
        /// </summary>
        public override object GetValue(object component)
        {
            return m_value;
        }


        #endregion

        /// <summary>
        /// Font editor that reports one script face chosen in italic; the chosen font is still
        /// returned unchanged.
        /// </summary>
        public class CyFontEditor : FontEditor
        {
            /// <summary>
            /// Edits the specified value using the editor style provided by UITypeEditor.UITypeEditor.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                #region Special corsiva italic message
                // The base editor may return the original value or null if the dialog is
                // cancelled; the check below tolerates both.
                object o = base.EditValue(context, provider, value);

                Font selectedFont = o as Font;
                // Exact equality on Style, so the face in bold italic or italic underline does not
                // trigger the message.
                if (selectedFont != null && selectedFont.FontFamily.Name == "Monotype Corsiva" && selectedFont.Style == FontStyle.Italic)
                {
                    //Report it.
                    bse.InvalidItalicSelection(CyApp.CurrentMsgMgr);
                }

                return o;
                #endregion
            }
        }






        /// <summary>
        /// Provides a type converter to convert System.Drawing.Font objects to and from various
        /// other representations.
        /// </summary>
        public class CyFontTypeConverter : TypeConverter
        {
            /// <summary>
            /// These keys must match the last argument of each child descriptor built in
            /// GetProperties, because CreateInstance looks the edited values up by them.
            /// </summary>
            private const string m_nameInseName = "Name";
            private const string m_sizeInseName = "Size";
            private const string m_boldInseName = "Bold";
            private const string m_italicInseName = "Italic";
            private const string m_strikeoutInseName = "Strikeout";
            private const string m_underlineInseName = "Underline";

            private float m_minFontSize;
            private float m_maxFontSize;

            public CyFontTypeConverter(float minFontSize, float maxFontSize)
            {
                m_minFontSize = minFontSize;
                m_maxFontSize = maxFontSize;
            }


            /// <summary>
            /// Gets a value indicating whether this converter can
            /// provide a list of properties for this data type.
            /// </summary>
            /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
            /// <returns>true if the GetProperties method should be 
            /// called to find the properties of this type; otherwise, false.</returns>
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // A read-only font property shows no expandable sub-properties; this dereferences
                // context and its PropertyDescriptor without a null check.
                return !context.PropertyDescriptor.IsReadOnly;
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
                // When value is not a Font, every child starts with a null value, and
                // CreateInstance then returns null until all six are set.
                Font font = value as Font;
                return new PropertyDescriptorCollection(new CyVector<CyPropDescriptor>()
                {
                    #region New PropertyDescriptors

                    //Font Name
                    new CyPropDescriptor(typeof(string), CyCmBaseResources.Name, font != null ? font.FontFamily.Name : null,
                                   String.Empty,
                                   String.Empty,
                                   new FontNameEditor(),
                                   new FontConverter.FontNameConverter(), null, false, null, CySerializationMode.STANDARD, m_nameInseName),

                    //Font Size
                    new CyPropDescriptor(typeof(float), CyCmBaseResources.Size, font != null ? font.Size : null,
                                String.Empty,
                                String.Empty,
                                null,
                                null,
                                new CyPropValidator(SizeValidator), false, null, CySerializationMode.STANDARD, m_sizeInseName),

                    //Font Bold
                    new CyPropDescriptor(typeof(bool), CyCmBaseResources.Bold, font != null ? font.Bold : null, 
                                String.Empty,
                                String.Empty,
                                null,
                                null, null, false, null, CySerializationMode.STANDARD, m_boldInseName),

                    //Font Italic
                    new CyPropDescriptor(typeof(bool), CyCmBaseResources.Italic, font != null ? font.Italic : null,
                                String.Empty,
                                String.Empty,
                                null,
                                null, null, false, null, CySerializationMode.STANDARD, m_italicInseName),

                    // Font Strike Out
                    new CyPropDescriptor(typeof(bool), CyCmBaseResources.Strikeout, font != null ? font.Strikeout : null,
                                String.Empty,
                                String.Empty,
                                null,
                                null, null, false, null, CySerializationMode.STANDARD, m_strikeoutInseName),

                    // Font Underline
                    new CyPropDescriptor(typeof(bool), CyCmBaseResources.Underline, font != null ? font.Underline : null,
                                String.Empty,
                                String.Empty,
                                null,
                                null, null, false, null, CySerializationMode.STANDARD, m_underlineInseName)


                    #endregion
                }.ToArray()//return an array.
                );
            }


            /// <summary>
            /// Gets a value indicating whether the CreateInstance(System.Collections.IDictionary)
            /// method is supported by the converter. This is useful for complex type conversions.
            /// </summary>
            /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
            /// <returns>true if the DataTypeConverter.CreateInstance(System.Collections.IDictionary)
            /// method should be called to create an instance of this type; otherwise, false.</returns>
            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
            {
                // Must agree with GetPropertiesSupported, so that a font that can be expanded can
                // also be rebuilt from its parts.
                return !context.PropertyDescriptor.IsReadOnly;
            }


            /// <summary>
            /// Re-creates an System.Object given a set of property values for the object.
            /// This is useful for objects that are immutable, but still want to provide
            /// changeable properties.
            /// </summary>
            /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
            /// <param name="propertyValues">An IDictionary of new property values.</param>
            /// <returns>An Object representing the given IDictionary, or null if the object cannot be created. This method always returns null if DataTypeConverter.GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext) returns false.</returns>
            public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
            {
                // Any missing part aborts the rebuild with null, leaving the grid to keep the
                // previous font.
                if (propertyValues[m_boldInseName] == null)
                {
                    return null;
                }

                if (propertyValues[m_italicInseName] == null)
                {
                    return null;
                }

                if (propertyValues[m_strikeoutInseName] == null)
                {
                    return null;
                }

                if (propertyValues[m_underlineInseName] == null)
                {
                    return null;
                }

                if (propertyValues[m_nameInseName] == null)
                {
                    return null;
                }

                if (propertyValues[m_sizeInseName] == null)
                {
                    return null;
                }

                // Each flag is OR-ed in, so all four true gives Bold | Italic | Strikeout |
                // Underline, and all false leaves Regular.
                FontStyle style = FontStyle.Regular;
                if ((bool)propertyValues[m_boldInseName])
                {
                    style |= FontStyle.Bold;
                }

                if ((bool)propertyValues[m_italicInseName])
                {
                    style |= FontStyle.Italic;
                }

                if ((bool)propertyValues[m_strikeoutInseName])
                {
                    style |= FontStyle.Strikeout;
                }

                if ((bool)propertyValues[m_underlineInseName])
                {
                    style |= FontStyle.Underline;
                }

                // Creating the FontFamily throws for a name that is not an installed family, and
                // the size must be boxed as a float for the cast to succeed.
                Font font = new Font(new FontFamily((string)propertyValues[m_nameInseName]), (float)propertyValues[m_sizeInseName], style);
                return font;
            }


            /// <summary>
            /// Checks a size typed into the Size child before it is accepted.
            /// </summary>
            private bool SizeValidator(PropertyDescriptor pd, object value, out string msg)
            {
                float f;
                if (CyBasic.TryParseResonableFloat(value.ToString(), out f))
                {
                    // Both bounds are exclusive: with limits 6 and 72, a size of 6 or 72 is
                    // rejected and 6.5 or 71 passes.
                    if (m_minFontSize < f && f < m_maxFontSize)
                    {
                        msg = CyErr.Ok.Message; //return ok
                        return true;
                    }
                    else
                    {
                        msg = string.Format("Font size must be between {0} and {1}", m_minFontSize, m_maxFontSize);
                        return false;
                    }
                }

                // Reached when the text does not parse; value.ToString() throws if value itself is
                // null.
                msg = "Value entered is not a float.";
                return false;
            }

        }



    }
}

using System;
using System.Drawing;

namespace NorleNo.Common.Debugger.FontColor {
    public class CyFontColorTypeConverter : System.ComponentModel.TypeConverter {

        /// <summary>
        /// This method overrides the CanConvertFrom method of TypeConverter.
        /// The ITypeDescriptorContext interface provides the context for the
        /// conversion. Typically, this interface is used at design time to 
        /// provide information about the design-time container.
        /// </summary>
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, 
                                            System.Type sourceType) {            
            if (sourceType.Equals(typeof(string)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// This code example overrides the CanConvertTo method of Type-Converter.
        /// The ITypeDescriptorContext interface provides the context for the
        /// conversion. Typically, this interface is used at design time to 
        /// provide information about the design-time container.
        /// </summary>
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context,
                                          System.Type destinationType)
        {
            if (destinationType.Equals(typeof(string)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Overrides the ConvertFrom method of TypeConverter.
        /// The ITypeDescriptorContext interface provides the context for the
        /// conversion. Typically, this interface is used at design time to 
        /// provide information about the design-time container.
        /// </summary>
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context,
                                           System.Globalization.CultureInfo culture,
                                           object value) {
            // Carriage returns are dropped so text written with AppendLine splits on Windows line
            // endings too; the result must hold at least five lines in the same order ConvertTo
            // writes them.
            string[] items = ((string)value).Replace ("\r", "").Split ('\n');
            System.Drawing.FontFamily fontFamily    = new System.Drawing.FontFamily (items[0]);
            // Size is parsed with the current culture, matching the culture-dependent text
            // ConvertTo writes; a value such as 9,75 written under one culture may fail or change
            // meaning under another.
            float                     fontSize      = float.Parse (items[1]);
            bool                      fontBold      = bool.Parse (items[2]);
            System.Drawing.Color      fontForeColor = CyColorSerializer.Deserialize (items[3]);
            System.Drawing.Color      fontBackColor = CyColorSerializer.Deserialize (items[4]);

            // Only bold is restored, so any other style of the saved font comes back as regular.
            System.Drawing.Font font = new System.Drawing.Font (fontFamily, fontSize, fontBold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);

            return new CyFontColor (fontForeColor, fontBackColor, font);
        }

        /// <summary>
        /// Overrides the ConvertTo method of TypeConverter.
        /// The ITypeDescriptorContext interface provides the context for the
        /// conversion. Typically, this interface is used at design time to 
        /// provide information about the design-time container.
        /// </summary>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context,
                                         System.Globalization.CultureInfo culture,
                                         object value,
                                         System.Type destinationType)
        {
            CyFontColor f = (CyFontColor) value;

            System.Text.StringBuilder sb = new System.Text.StringBuilder ();

            sb.AppendLine (f.FontType.FontFamily.Name);
            // Size is written as a float in the current culture, for example 8.25 or 8,25.
            sb.AppendLine ("" + f.FontType.Size);
            // Bold is written as True or False, which bool.Parse reads back.
            sb.AppendLine ("" + f.FontType.Bold);
            sb.AppendLine ("" + CyColorSerializer.Serialize(f.Foreground));
            sb.AppendLine ("" + CyColorSerializer.Serialize(f.Background));

            return sb.ToString ();
        }
    }

    public class CyColorSerializer {
        public static Color Deserialize(string text) {
            int value; 
            // A hex name such as ff0000ff parses as ARGB; known names such as Red fail the hex
            // parse and fall back to FromName.
            bool result = Int32.TryParse(text, System.Globalization.NumberStyles.AllowHexSpecifier, null, out value);
            if (!result) {
                // An unknown name gives a color with zero ARGB rather than an exception.
                return Color.FromName(text);
            } else {
                return Color.FromArgb(value);
            }
        }

        public static string Serialize(Color c) {
            // Known colors give their name, others give eight hex digits of ARGB, the two forms
            // Deserialize accepts.
            return c.Name;
        }
    }
}

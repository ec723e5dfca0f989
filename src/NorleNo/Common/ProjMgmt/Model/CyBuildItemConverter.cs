/*
 * Converts a build item to and from one string for the component-model type conversion system.
 * ConvertTo joins the build type, parent and exclude flag with the separator. ConvertFrom splits
 * the text at its first and last separator and rebuilds the item, throwing FormatException when
 * the text does not fit. Values and target types other than these fall through to the base
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Writes a build item as text and reads it back: "buildtype|parent|exclude", where buildtype
    /// is the saved form of CyBuildType and exclude is True when the item stays out of the
    /// project header. The generated file list of a build is saved this way.
    /// </summary>
    public class CyBuildItemConverter : TypeConverter
    {
        private const char SEPARATOR = '|';

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            CyBuildItem item = value as CyBuildItem;
            if (destinationType == typeof(string) && item != null)
            {
                // A null parent is written as empty, so it reads back as an empty string rather
                // than null. The flag is written as True or False whatever the culture.
                return string.Join(SEPARATOR.ToString(), item.BuildType.ToString(), item.Parent ?? string.Empty,
                    item.ExcludeFromProjectHeader.ToString(CultureInfo.InvariantCulture));
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            int first = text.IndexOf(SEPARATOR);
            int last = text.LastIndexOf(SEPARATOR);
            // At least two separators are needed. With none, first is -1, and with exactly one,
            // last equals first.
            if (first < 0 || last == first)
            {
                throw new FormatException(string.Format("Not a build item: {0}", text));
            }
            CyRsltOrErr<CyBuildType> buildType = CyBuildType.Parse(text.Substring(0, first));
            if (buildType.IsNotOk)
            {
                throw new FormatException(buildType.Error.Message);
            }
            // The parent is everything between the first and last separator, so a parent
            // containing the separator survives. For example, first 1 and last 5 give Substring(2,
            // 3), the three characters between them.
            string parent = text.Substring(first + 1, last - first - 1);
            // bool.Parse ignores case but throws FormatException on any other text, including an
            // empty tail.
            bool exclude = bool.Parse(text.Substring(last + 1));
            return new CyBuildItem(buildType.Value, parent, exclude);
        }
    }
}

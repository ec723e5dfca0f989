/*
 * Converts CyRecentlyUsedList to and from a single string, leaving the text format to the CyBasic
 * helpers. String is the only type accepted as a source or target.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CalreVia.Common.CommonLibrary;

namespace CalreVia.Common.PrjMgmt
{
    public class CyRecentlyUsedListTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType.Equals(typeof(string))) return true;
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType.Equals(typeof(string))) return true;
            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The cast is unchecked, so a non-string value throws InvalidCastException.
            var s = (string)value;
            return new CyRecentlyUsedList(CyBasic.ConvertStringToList(s));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Passes the list itself as an enumerable, so the entries are written most recent
            // first.
            var st = (CyRecentlyUsedList)value;
            return CyBasic.ConvertStrListToString(st);
        }
    }
}

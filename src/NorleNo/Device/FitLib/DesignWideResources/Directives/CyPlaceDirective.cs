/*
 * Stores one placement directive and converts it to and from the string dictionary kept in stored
 * data. The properties strip whitespace both when set and when read, so the raw fields can still
 * hold whitespace that came in through the three-argument constructor or LoadFromDict.
 */
using System;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Directives
{
    /// <summary>
    /// Placement Directive entry storing the Directive type, name and value.  
    /// 
    /// Name is not of a consistent type and may hold identification entry name (signal/component) or fixed/dynamic function block
    /// Value is not of a consistent type and may hold a block spec, LC spec or net spec
    /// </summary>
    public class CyPlaceDirective
    {
        private CyPlaceDirectiveType m_type;

        public CyPlaceDirectiveType Type { get { return m_type; } set { m_type = value; } }

        private string m_name;

        public string Name { get { return RemoveAllWhiteSpace(m_name); } set { m_name = RemoveAllWhiteSpace(value); } }

        private string m_value;

        public string Value { get { return RemoveAllWhiteSpace(m_value); } set { m_value = RemoveAllWhiteSpace(value); } }

        public CyPlaceDirective()
        {
            m_type = CyPlaceDirectiveType.INVALID;
            m_name = string.Empty;
            m_value = string.Empty;
        }
        /// <summary>
        /// Stores name and value as given; whitespace is removed only when they are read through
        /// the properties, and SaveToDict writes the unstripped fields.
        /// </summary>
        public CyPlaceDirective(CyPlaceDirectiveType type, string name, string value)
        {
            m_type = type;
            m_name = name;
            m_value = value;
        }
        /// <summary>
        /// Assigns no fields, so the type keeps its default value and name and value stay null.
        /// </summary>
        protected CyPlaceDirective(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Returns false and leaves the object unchanged when any key is missing, any entry is not
        /// a string, or the type text is not an exact, case-sensitive enum member name. On success
        /// it assigns the fields directly, bypassing the property setters.
        /// </summary>
        public bool LoadFromDict(CyDictionary<string, CyResourceEntry> dict)
        {
            CyResourceEntry typeEntry, nameEntry, valueEntry;

            if (!dict.TryGetValue(CyPlaceDirModel.TypeKey, out typeEntry) ||
                !dict.TryGetValue(CyPlaceDirModel.NameKey, out nameEntry) ||
                !dict.TryGetValue(CyPlaceDirModel.ValueKey, out valueEntry) ||
                !typeEntry.IsType<string>() ||
                !nameEntry.IsType<string>() ||
                !valueEntry.IsType<string>())
            {
                return false;
            }

            var typeName = typeEntry.GetValueAs<string>();
            var id = nameEntry.GetValueAs<string>();
            var value = valueEntry.GetValueAs<string>();

            if (!Enum.IsDefined(typeof(CyPlaceDirectiveType), typeName)) return false;
            m_type = (CyPlaceDirectiveType)Enum.Parse(typeof(CyPlaceDirectiveType), typeName);
            m_name = id;
            m_value = value;

            return true;
        }

        /// <summary>
        /// Writes the type as its enum name, the form that LoadFromDict accepts back.
        /// </summary>
        public CyDictionary<string, CyResourceEntry> SaveToDict()
        {
            var dict = new CyDictionary<string, CyResourceEntry>();
            dict[CyPlaceDirModel.TypeKey] = new CyResourceEntry(m_type.ToString());
            dict[CyPlaceDirModel.NameKey] = new CyResourceEntry(m_name);
            dict[CyPlaceDirModel.ValueKey] = new CyResourceEntry(m_value);
            return dict;
        }

        /// <summary>
        /// Builds a new regex on each call. The pattern also matches empty runs, and replacing
        /// those with empty text changes nothing, so U( 1 , 2 ) becomes U(1,2).
        /// </summary>
        private string RemoveAllWhiteSpace(string str)
        {
            var regex = new Regex(@"\s*");
            return regex.Replace(str, "");
        }
    }
}

using System.Collections.Generic;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// What a row of a CyPropertyTable stands for (the row's Tag): the property's key, its
    /// default value, and where its value and choices are read again (may be null).
    /// </summary>
    public class CyItemData
    {
        public CyItemData(string key, object defaultValue, ICyPropertyDataSource source)
        {
            Key = key;
            DefaultValue = defaultValue;
            Source = source;
        }

        public string Key { get; private set; }
        public object DefaultValue { get; private set; }
        public ICyPropertyDataSource Source { get; private set; }
        /// <summary>The choices of a list property (null for a text property).</summary>
        public List<object> Options { get; set; }
    }
}

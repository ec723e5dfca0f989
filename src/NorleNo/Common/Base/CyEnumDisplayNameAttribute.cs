using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The name an enum member is shown under (see CyBasic.GetEnumDisplayName).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CyEnumDisplayNameAttribute : Attribute
    {
        public CyEnumDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }
    }
}

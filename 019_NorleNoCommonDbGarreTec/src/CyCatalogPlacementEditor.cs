using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Values of the formal parameters given with a catalog placement of a symbol.
    /// </summary>
    public static class CyCatalogPlacementEditor
    {
        /// <summary>
        /// The value kept for a parameter entered as text: an enumerated parameter keeps the
        /// item's name for an item given by its display name; any other text is kept as it is.
        /// </summary>
        public static string GetValueToStore(CySymbol symbol, string paramName, string value, CyParamDefValueExtractor extractor)
        {
            CyParamDef paramDef = symbol.ParamDefSet == null ? null : symbol.ParamDefSet[paramName];
            if (paramDef == null || value == null || !paramDef.HasSimpleTypeName())
            {
                return value;
            }
            CySimpleEnumSet enumSet = extractor.FindEnumSet(paramDef.SimpleTypeName);
            if (enumSet != null)
            {
                foreach (CySimpleEnumItem item in enumSet.Items)
                {
                    if (String.Equals(item.DisplayName, value, StringComparison.Ordinal))
                    {
                        return item.IdName;
                    }
                }
            }
            return value;
        }
    }
}

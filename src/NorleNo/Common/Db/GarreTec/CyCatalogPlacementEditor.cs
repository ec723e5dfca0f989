using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Edits the catalog placements of a symbol in the property grid with the placement dialog
    /// (one path per line); a placement kept keeps its formal parameter values. Also gives the
    /// values of the formal parameters given with a catalog placement.
    /// </summary>
    public class CyCatalogPlacementEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var placements = (CyDictionary<string, CyDictionary<string, string>>)value;
            var editor = new CySchMacroCatalogPlacementEditor(null, new CyVector<string>(placements.Keys));
            var editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (editorService.ShowDialog(editor) != DialogResult.OK)
            {
                return value;
            }
            var result = new CyDictionary<string, CyDictionary<string, string>>();
            foreach (string placement in editor.Data)
            {
                CyDictionary<string, string> parameters;
                result[placement] = placements.TryGetValue(placement, out parameters) ? parameters : new CyDictionary<string, string>();
            }
            return result;
        }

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

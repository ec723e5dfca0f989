using System;

namespace NorleNo.Gde.Schematic
{
    /// <summary>
    /// What a component dragged from the catalog onto a schematic carries: whether it is a macro
    /// or an external component, the canonical name of its symbol (or macro) file, the catalog
    /// placement it was dragged from, and the component's (versioned) name.
    /// </summary>
    [Serializable]
    public class CyCompCatalogDragDropObj
    {
        public CyCompCatalogDragDropObj(bool isMacro, bool isExternalComp, string canonicalName, string catalogPlacement, string componentName)
        {
            IsMacro = isMacro;
            IsExternalComp = isExternalComp;
            CanonicalName = canonicalName;
            ComponentCatalogPlacement = catalogPlacement;
            ComponentName = componentName;
        }

        public bool IsMacro { get; private set; }
        public bool IsExternalComp { get; private set; }
        public string CanonicalName { get; private set; }
        public string ComponentCatalogPlacement { get; private set; }
        public string ComponentName { get; private set; }
    }
}

using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Symbol document that also edits parameter definitions, enum types and catalog settings.
    /// </summary>
    public interface ICyAutoGdeSymbolDoc : ICyAutoGdeDoc, ICyAutoGdeTermSheet
    {
        /// <summary>
        /// ParamDefCount is expected to equal FormalParamDefCount plus LocalParamDefCount.
        /// </summary>
        int ParamDefCount { get; }
        int FormalParamDefCount { get; }
        int LocalParamDefCount { get; }
        /// <summary>
        /// ParamDefs lists all definitions; the formal and local lists split the same set.
        /// </summary>
        IEnumerable<ICyAutoGdeParamDef> ParamDefs { get; }
        IEnumerable<ICyAutoGdeParamDef> FormalParamDefs { get; }
        IEnumerable<ICyAutoGdeParamDef> LocalParamDefs { get; }
        /// <summary>
        /// Adds a definition built from the given info.
        /// </summary>
        CyAutoErr AddParamDef(CyAutoGdeParamDefInfo info);
        /// <summary>
        /// Removing a definition leaves the object referring to a definition that no longer exists.
        /// </summary>
        CyAutoErr RemoveParamDef(ICyAutoGdeParamDef paramDef);

        // updates a param def and may remove it if paramDef's "formal_local" field changes from "should_be_formal" to "local"
        // If that occurs, the paramDef object will be set to an un-initialized state to avoid references to the deleted parameter
        CyAutoErr UpdateParamDef(ICyAutoGdeParamDef paramDef, CyAutoGdeParamDefInfo info);

        /// <summary>
        /// Type names available for parameter definitions, sorted.
        /// </summary>
        CyAutoErr GetSortedParamDefTypes(out IEnumerable<String> types);

        // Sorted list, according to rules in cache_check4gde.c
        CyAutoErr CalculateDisplayOrder(out IList<ICyAutoGdeParamDef> sortedParamDefs);

        // Sort Index
        CyAutoErr SetSortIndex(ICyAutoGdeParamDef paramDef, System.Nullable<UInt16> sortIndex);
        /// <summary>
        /// Null means no sort index is set for the definition.
        /// </summary>
        CyAutoErr GetSortIndex(ICyAutoGdeParamDef paramDef, out System.Nullable<UInt16> sortIndex);

        // EnumTypes
        int EnumTypeCount { get; }
        /// <summary>
        /// Enum types declared in this symbol, with their values.
        /// </summary>
        IEnumerable<ICyAutoGdeEnumType> EnumTypes { get; }
        /// <summary>
        /// Returns the new type through enumType.
        /// </summary>
        CyAutoErr AddEnumType(String typeName, out ICyAutoGdeEnumType enumType);
        CyAutoErr RemoveEnumType(ICyAutoGdeEnumType enumType);
        /// <summary>
        /// Adds a value with its identifier, display text and number.
        /// </summary>
        CyAutoErr AddEnumValue(ICyAutoGdeEnumType enumType, String enumValueName, String enumDisplay, Int32 enumValue);
        /// <summary>
        /// Value must belong to the given enum type.
        /// </summary>
        CyAutoErr RemoveEnumValue(ICyAutoGdeEnumType enumType, ICyAutoGdeEnumValue enumValue);
        /// <summary>
        /// Catalog placements control where the symbol shows up in the catalog.
        /// </summary>
        CyAutoErr GetCatalogPlacements(out List<CyAutoGdeSymbolCatalogPlacementInfo> info);
        /// <summary>
        /// Replaces the whole placement list with the one given.
        /// </summary>
        CyAutoErr SetCatalogPlacements(List<CyAutoGdeSymbolCatalogPlacementInfo> info);
        /// <summary>
        /// Expression deciding whether the symbol shows in the catalog.
        /// </summary>
        CyAutoErr SetCatalogVisibilityExpr(string expr);
        /// <summary>
        /// Sets catalog visibility to a fixed true or false.
        /// </summary>
        CyAutoErr SetSymbolVisibleInCatalog(bool expr);

        /// <summary>
        /// Extra context menu items defined by the symbol.
        /// </summary>
        CyAutoErr GetCustomContextMenuItems(out List<CyAutoGdeCustomContextMenuInfo> items);
        /// <summary>
        /// Replaces the whole item list with the one given.
        /// </summary>
        CyAutoErr SetCustomContextMenuItems(List<CyAutoGdeCustomContextMenuInfo> items);

        /// <summary>
        /// Terminals are addressed by name.
        /// </summary>
        CyAutoErr ChangeTerminalDefVerilogValue(string terminalName, string defVerilogValue);
        /// <summary>
        /// Sets whether the terminal must be connected when it is visible.
        /// </summary>
        CyAutoErr ChangeTerminalMustConnectIfVisible(string terminalName, bool value);
    }
}

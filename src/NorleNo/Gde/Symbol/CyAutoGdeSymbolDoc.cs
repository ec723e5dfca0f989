/*
 * Lets automation clients read and edit a symbol document's enum types, parameter definitions,
 * catalog settings, context-menu items and terminals. Each public member runs its body as a lambda
 * passed to SafeCall or SafeCallCustom, reaching the symbol through the document's Model. Enum and
 * parameter edits never touch the live model directly: they build an edit copy of the parameter
 * definition set and a fresh copy of the enum type vector, change the copy, then pass both to
 * UpdateParamDefsAndUndoStack. Catalog and menu edits export the document properties to a bag, set
 * one key and pass the bag to UpdateDocPropsAndUndoStack. Nested classes wrap enum sets as value
 * snapshots and parameter definitions as weak-reference views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.Db.GarreTec;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Gde.Symbol
{
    /// <summary>
    /// Automation view of one symbol document; it holds no state of its own beyond what the base
    /// keeps, so every call re-reads the document's current model.
    /// </summary>
    public class CyAutoGdeSymbolDoc : Gde.Common.CyAutoGdeDoc<CySymbol>, ICyAutoGdeSymbolDoc
    {
        /// <summary>
        /// The editor goes to the base class; GetSymbolDoc later casts GetGdeDocument() back to
        /// CySymbolDocument, so that cast throws InvalidCastException if the base returns any other
        /// document type.
        /// </summary>
        public CyAutoGdeSymbolDoc(WellaTo fwk, CySymbolDocument editor)
            : base(fwk, editor)
        {
        }

        private CySymbolDocument GetSymbolDoc()
        {
            return (CySymbolDocument) GetGdeDocument();
        }

        private CySymbol GetSymbol()
        {
            CySymbolDocument symbolDoc = GetSymbolDoc();
            CySymbol symbol = symbolDoc.Model;
            return symbol;
        }
        
        #region ICyAutoGdeSymbolDoc Members

        #region Enumerated Type Definitions

        /// <summary>
        /// Reads the enum types through the base's generic Model and counts them with LINQ Count(),
        /// which enumerates Types on each read.
        /// </summary>
        int ICyAutoGdeSymbolDoc.EnumTypeCount
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CySymbol symbol = GetGdeDocument().Model;
                    return symbol.Types.Count();
                });
            }
        }

        /// <summary>
        /// Each returned item is a snapshot made by CyAutoGdeEnumType.Create at the time of the
        /// call, so later edits to the symbol's types do not show up in an already returned list.
        /// </summary>
        IEnumerable<ICyAutoGdeEnumType> ICyAutoGdeSymbolDoc.EnumTypes
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CySymbolDocument symbolDoc = GetSymbolDoc();
                    CySymbol symbol = symbolDoc.Model;

                    var types = new List<CyAutoGdeEnumType>();
                    foreach (CySimpleEnumSet @set in symbol.Types)
                    {
                        types.Add(CyAutoGdeEnumType.Create(@set));
                    }

                    return types;
                });
            }
        }

        /// <summary>
        /// Adds a new enum set named typeName, tied to symbol.CompName, to a copy of the types
        /// vector and commits the copy together with an unchanged edit copy of the parameter
        /// definitions. The out handle is a snapshot of the new, empty set; if the lambda does not
        /// complete, enumType is left null.
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.AddEnumType(string typeName, out ICyAutoGdeEnumType enumType)
        {
            CyAutoGdeEnumType _enumType = null;
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                // Edits go to this copy, and only the copy is passed to
                // UpdateParamDefsAndUndoStack, so the model's own Types list is not changed before
                // the update.
                CyUndoVector<CySimpleEnumSet> typesCopy = CreateTypesVectorCopy(symbol);
                var newEnumType = new CySimpleEnumSet(typeName, symbol.CompName);
                typesCopy.Vector.Add(newEnumType);
                // The update takes both parameter definitions and types together, so a fresh edit
                // copy of the unchanged parameter set is passed alongside the edited types.
                symbolDoc.UpdateParamDefsAndUndoStack(symbol.ParamDefSet.CopyForEdit(), typesCopy);

                _enumType = CyAutoGdeEnumType.Create(newEnumType);

                return CyAutoErr.OK;
            });
            enumType = _enumType;
            return rv;
        }

        /// <summary>
        /// Finds the set in a copy of the types vector by comparing its Name with the handle's
        /// TypeName, removes it and commits the copy. Either error return happens before the
        /// update, so a missing name leaves the document unchanged.
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.RemoveEnumType(ICyAutoGdeEnumType enumType)
        {
            CyAutoErr rv = SafeCall(() =>
                {
                    CySymbolDocument symbolDoc = GetSymbolDoc();
                    CySymbol symbol = symbolDoc.Model;
                    CyUndoVector<CySimpleEnumSet> typesCopy = CreateTypesVectorCopy(symbol);
                    
                    CySimpleEnumSet enumSetToRemove = typesCopy.Vector.Find(t => t.Name == enumType.TypeName);
                    if (enumSetToRemove == null)
                    {
                        return new CyAutoErr("Cannot file enum type: " + enumType.TypeName);
                    }

                    if (!typesCopy.Vector.Remove(enumSetToRemove))
                    {
                        return new CyAutoErr("Failed to remove enum type: " + enumType.TypeName);
                    }

                    symbolDoc.UpdateParamDefsAndUndoStack(symbol.ParamDefSet.CopyForEdit(), typesCopy);
                    return CyAutoErr.OK;
                });
            return rv;
        }

        /// <summary>
        /// Finds the enum set by type name in the copied vector and adds the item to that set, so
        /// the new value travels to the document through typesCopy. The handle passed in is used
        /// only for its TypeName, so a stale snapshot still works as long as the name exists.
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.AddEnumValue(ICyAutoGdeEnumType enumType, string enumValueName, 
            string enumDisplay, int enumValue)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                CyUndoVector<CySimpleEnumSet> typesCopy = CreateTypesVectorCopy(symbol);
                
                CySimpleEnumSet enumSet = typesCopy.Vector.Find(t => t.Name == enumType.TypeName);
                if (enumSet == null)
                {
                    return new CyAutoErr("Cannot file enum type: " + enumType.TypeName);
                }

                // enumSet is an element of typesCopy.Vector, the list handed to the update below;
                // the item goes in with name, numeric value and display text, and a null last
                // argument.
                enumSet.AddItem(enumValueName, enumValue, enumDisplay, null);

                symbolDoc.UpdateParamDefsAndUndoStack(symbol.ParamDefSet.CopyForEdit(), typesCopy);
                return CyAutoErr.OK;
            });
            return rv;
        }

        /// <summary>
        /// Both lookups go by name: the set by enumType.TypeName, the item by enumValue.Name. If
        /// either is missing the call returns an error before UpdateParamDefsAndUndoStack, so
        /// nothing is committed.
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.RemoveEnumValue(ICyAutoGdeEnumType enumType, ICyAutoGdeEnumValue enumValue)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                CyUndoVector<CySimpleEnumSet> typesCopy = CreateTypesVectorCopy(symbol);
                CySimpleEnumSet enumSet = typesCopy.Vector.Find(t => t.Name == enumType.TypeName);
                if (enumSet == null)
                {
                    return new CyAutoErr("Cannot file enum type: " + enumType.TypeName);
                }
                if (!enumSet.RemoveItem(enumValue.Name))
                {
                    return new CyAutoErr("Cannot remove enum value: " + enumValue.Name);
                }

                symbolDoc.UpdateParamDefsAndUndoStack(symbol.ParamDefSet.CopyForEdit(), typesCopy);
                return CyAutoErr.OK;
            });
            return rv;
        }

        #endregion

        #region ICyAutoGdeSymbolDoc Members

        #region Parameter Definition Access

        /// <summary>
        /// Total taken straight from the parameter definition set; FormalParamDefCount and
        /// LocalParamDefCount below split the ParamDefs enumeration by IsFormal instead.
        /// </summary>
        public int ParamDefCount
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CySymbol symbol = GetSymbol();
                    return symbol.ParamDefSet.ParamDefCount;
                });
            }
        }

        /// <summary>
        /// Counts definitions whose IsFormal is true; for example 5 definitions with 3 formal give
        /// 3 here and 2 from LocalParamDefCount, since each definition lands in exactly one of the
        /// two counts.
        /// </summary>
        public int FormalParamDefCount
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CySymbol symbol = GetSymbol();
                    var count = 0;
                    foreach (CyParamDef paramDef in symbol.ParamDefSet.ParamDefs)
                    {
                        if (paramDef.IsFormal)
                        {
                            ++count;
                        }
                    }
                    return count;
                });
            }
        }

        /// <summary>
        /// The complement of FormalParamDefCount over the same ParamDefs enumeration: a definition
        /// is local exactly when IsFormal is false.
        /// </summary>
        public int LocalParamDefCount
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CySymbol symbol = GetSymbol();
                    var count = 0;
                    foreach (CyParamDef paramDef in symbol.ParamDefSet.ParamDefs)
                    {
                        if (!paramDef.IsFormal)
                        {
                            ++count;
                        }
                    }
                    return count;
                });
            }
        }

        /// <summary>
        /// Wraps every definition in a CyAutoGdeParamDef that keeps weak references to this symbol
        /// and that definition object; the wrapper reads from those objects on each property
        /// access.
        /// </summary>
        public IEnumerable<ICyAutoGdeParamDef> ParamDefs
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    WellaTo fwk = GetFramework();
                    CySymbol symbol = GetSymbol();
                    var result = new List<ICyAutoGdeParamDef>();
                    foreach (CyParamDef paramDef in symbol.ParamDefSet.ParamDefs)
                    {
                        result.Add(new CyAutoGdeParamDef(fwk, symbol, paramDef));
                    }
                    return result;
                });
            }
        }

        /// <summary>
        /// Same wrapping as ParamDefs, filtered to definitions with IsFormal true, in the set's
        /// enumeration order.
        /// </summary>
        public IEnumerable<ICyAutoGdeParamDef> FormalParamDefs
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    WellaTo fwk = GetFramework();
                    CySymbol symbol = GetSymbol();
                    var result = new List<ICyAutoGdeParamDef>();
                    foreach (CyParamDef paramDef in symbol.ParamDefSet.ParamDefs)
                    {
                        if (paramDef.IsFormal)
                        {
                            result.Add(new CyAutoGdeParamDef(fwk, symbol, paramDef));
                        }
                    }
                    return result;
                });
            }
        }

        /// <summary>
        /// Same wrapping as ParamDefs, filtered to definitions with IsFormal false.
        /// </summary>
        public IEnumerable<ICyAutoGdeParamDef> LocalParamDefs
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    WellaTo fwk = GetFramework();
                    CySymbol symbol = GetSymbol();
                    var result = new List<ICyAutoGdeParamDef>();
                    foreach (CyParamDef paramDef in symbol.ParamDefSet.ParamDefs)
                    {
                        if (!paramDef.IsFormal)
                        {
                            result.Add(new CyAutoGdeParamDef(fwk, symbol, paramDef));
                        }
                    }
                    return result;
                });
            }
        }

        /// <summary>
        /// Creates a new parameter definition in an edit copy of the set and commits it together
        /// with a fresh types copy. Locals are rejected unless ReadOnlyExpr is exactly the string
        /// "true"; the comparison is ordinal, so "True" or " true" fails.
        /// </summary>
        public CyAutoErr AddParamDef(CyAutoGdeParamDefInfo info)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                // This check runs before any copy is made, so a rejected local costs nothing and
                // changes nothing.
                if (!info.IsFormal && info.ReadOnlyExpr != "true")
                {
                    return new CyAutoErr("Locals must have Readonly set to 'true'.");
                }
                
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                CyParamDefSet paramDefSet = symbol.ParamDefSet.CopyForEdit();

                // Convert needs info.EnumType when info.Type is Enum, because it reads
                // enumType.TypeName; a null EnumType there throws NullReferenceException. The
                // three literal false arguments are passed through as they stand.
                CyErr res = CyParamDef.Create(
                    paramDefSet,
                    info.ParamDefName,
                    CyAutoGdeParamDef.Convert(info.Type, info.EnumType, symbol),
                    info.DefaultExpression,
                    info.DisplayOnHoverExpr,
                    info.ReadOnlyExpr,
                    info.Hardware,
                    info.VisibleExpr,
                    info.IsFormal,
                    false,
                    false,
                    false,
                    info.CheckRange,
                    info.Tab,
                    info.Category,
                    info.Description,
                    Convert(info.Validators),
                    info.ParamDefDisplayName);

                // A failed Create returns its converted error before the update, so the edit copy
                // with any partial change is dropped.
                if (res.IsNotOk)
                {
                    return CyAutoHost.CreateAutoErr(res);
                }

                if (info.Type == CyAutoGdeParamType.Enum)
                {
                    // The indexer looks the new definition up in the edit copy by
                    // info.ParamDefName, so the enum type name is set on the object that will be
                    // committed.
                    CyParamDef par = paramDefSet[info.ParamDefName];
                    par.SimpleTypeName = info.EnumType.TypeName;
                }

                // Only paramDefSet carries the change; the types vector is an unchanged fresh copy
                // because the update takes both.
                symbolDoc.UpdateParamDefsAndUndoStack(paramDefSet, CreateTypesVectorCopy(symbol));
                return CyAutoErr.OK;
            });
            return rv;
        }

        public CyAutoErr RemoveParamDef(ICyAutoGdeParamDef paramDef)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                CyParamDefSet paramDefSet = symbol.ParamDefSet.CopyForEdit();
                // A name that does not exist ends the call before anything reaches the undo stack.
                if (!paramDefSet.Remove(paramDef.ParamDefName))
                {
                    return new CyAutoErr("Cannot find parameter definition: " + paramDef.ParamDefName);
                }
                symbolDoc.UpdateParamDefsAndUndoStack(paramDefSet, CreateTypesVectorCopy(symbol));
                return CyAutoErr.OK;
            });
            return rv;
        }

        /// <summary>
        /// Applies every field of info to the definition named by paramDef in an edit copy, then
        /// renames it last. IsFormal may never change, and for a local the ReadOnlyExpr string must
        /// stay exactly as it was; both checks return before any setter runs.
        /// </summary>
        public CyAutoErr UpdateParamDef(ICyAutoGdeParamDef paramDef, CyAutoGdeParamDefInfo info)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                CyParamDefSet paramDefSet = symbol.ParamDefSet.CopyForEdit();

                // pd comes from the edit copy, so the direct assignments to pd below change the
                // copy that gets committed, not the live definition.
                CyParamDef pd = paramDefSet[paramDef.ParamDefName];

                if (pd.IsFormal != info.IsFormal)
                {
                    return new CyAutoErr("Cannot change the state of IsFormal.");
                }
                if (!pd.IsFormal && pd.IsReadOnlyExpr != info.ReadOnlyExpr)
                {
                    return new CyAutoErr("Cannot change the state of Readonly on a Local.");
                }
                // Every setter addresses the definition by its current name,
                // paramDef.ParamDefName; the name change is left to SetParamDefUserGivenName at
                // the end.
                paramDefSet.SetParamDefCategoryName(paramDef.ParamDefName, info.Category);
                paramDefSet.SetParamDefDefaultExpr(paramDef.ParamDefName, info.DefaultExpression);
                paramDefSet.SetParamDefDescription(paramDef.ParamDefName, info.Description);
                paramDefSet.SetParamDefDisplayName(paramDef.ParamDefName, info.ParamDefDisplayName);
                paramDefSet.SetParamDefDisplayOnHoverExpr(paramDef.ParamDefName, info.DisplayOnHoverExpr);
                paramDefSet.SetParamDefExprType(paramDef.ParamDefName, CyAutoGdeParamDef.Convert(info.Type, 
                    info.EnumType, symbol));
                paramDefSet.SetParamDefIsHardware(paramDef.ParamDefName, info.Hardware);
                paramDefSet.SetParamDefIsRangeCheck(paramDef.ParamDefName, info.CheckRange);
                paramDefSet.SetParamDefIsReadOnlyExpr(paramDef.ParamDefName, info.ReadOnlyExpr);
                paramDefSet.SetParamDefIsVisibleExpr(paramDef.ParamDefName, info.VisibleExpr);
                paramDefSet.SetParamDefTabName(paramDef.ParamDefName, info.Tab);
                if (info.Type == CyAutoGdeParamType.Enum)
                {
                    pd.SimpleTypeName = info.EnumType.TypeName;
                }
                // The validator list is replaced as a whole with the converted info.Validators, so
                // an empty list in info clears all validators.
                pd.pvt_SetValidators(
                    new CyVector<CyParamValidator>(Convert(info.Validators)));
                
                // If the rename fails, the error returns before the update, so every change
                // already made to the copy above is discarded with it.
                CyErr res = paramDefSet.SetParamDefUserGivenName(paramDef.ParamDefName, info.ParamDefName);
                if (res.IsNotOk)
                {
                    return CyAutoHost.CreateAutoErr(res);
                }

                symbolDoc.UpdateParamDefsAndUndoStack(paramDefSet, CreateTypesVectorCopy(symbol));
                return CyAutoErr.OK;
            });
            return rv;
        }

        /// <summary>
        /// Asks the live parameter set for its display order as names, then resolves each name
        /// through the set's indexer into a wrapper, so the output list follows that order one to
        /// one. On failure sortedParamDefs is left null.
        /// </summary>
        public CyAutoErr CalculateDisplayOrder(out IList<ICyAutoGdeParamDef> sortedParamDefs)
        {
            List<ICyAutoGdeParamDef> _sortedParamDefs = null;
            CyAutoErr rv = SafeCall(() =>
            {
                WellaTo fwk = GetFramework();
                CySymbol symbol = GetSymbol();
                IList<string> ordered = symbol.ParamDefSet.CalculateDisplayOrder();
                _sortedParamDefs = new List<ICyAutoGdeParamDef>();
                foreach (string name in ordered)
                {
                    _sortedParamDefs.Add(new CyAutoGdeParamDef(fwk, symbol, symbol.ParamDefSet[name]));
                }
                return CyAutoErr.Ok;
            });
            sortedParamDefs = _sortedParamDefs;
            return rv;
        }

        /// <summary>
        /// Unlike the other parameter edits, this calls SetSortIndex on the model's live parameter
        /// set, not on an edit copy, and makes no UpdateParamDefsAndUndoStack call here. A null
        /// sortIndex is passed through unchanged, and the CyErr result is converted directly into
        /// the return value.
        /// </summary>
        public CyAutoErr SetSortIndex(ICyAutoGdeParamDef paramDef, ushort? sortIndex)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbol symbol = GetSymbol();
                CyErr err = symbol.ParamDefSet.SetSortIndex(paramDef.ParamDefName, sortIndex);
                return CyAutoHost.CreateAutoErr(err);
            });
            return rv;
        }

        /// <summary>
        /// Reads the index from the live set by the wrapper's name; the out value may be null, and
        /// is also left null if the lambda does not complete.
        /// </summary>
        public CyAutoErr GetSortIndex(ICyAutoGdeParamDef paramDef, out ushort? sortIndex)
        {
            var _sortIndex = default(ushort?);
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbol symbol = GetSymbol();
                _sortIndex = symbol.ParamDefSet.GetSortIndex(paramDef.ParamDefName);
                return CyAutoErr.Ok;
            });
            sortIndex = _sortIndex;
            return rv;
        }

        /// <summary>
        /// Returns the sequence from the symbol as is, without copying it into a new collection.
        /// </summary>
        public CyAutoErr GetSortedParamDefTypes(out IEnumerable<string> types)
        {
            IEnumerable<string> _types = null;
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                _types = symbol.GetSortedParamDefTypes();
                return CyAutoErr.OK;
            });
            types = _types;
            return rv;
        }

        #endregion

        #region Catalog

        /// <summary>
        /// Reads the "Doc.CatalogPlacement" property and turns each entry into one info object: the
        /// key is the placement and its value is that placement's parameter map.
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.GetCatalogPlacements(out List<CyAutoGdeSymbolCatalogPlacementInfo> info)
        {
            List<CyAutoGdeSymbolCatalogPlacementInfo> _info = null;
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                var placement = (CyPlacementDocProp) symbol.DocProps.Lookup("Doc.CatalogPlacement");
                _info = new List<CyAutoGdeSymbolCatalogPlacementInfo>();

                foreach (KeyValuePair<string, CyDictionary<string, string>> kv in placement.TypeSpecificValue)
                {
                    string cp = kv.Key;
                    // The parameters are copied into a new Dictionary, so a caller changing the
                    // returned info does not change the document property.
                    var parameters = new Dictionary<string, string>(kv.Value);
                    _info.Add(new CyAutoGdeSymbolCatalogPlacementInfo(cp, parameters));
                }

                return CyAutoErr.OK;
            });
            info = _info;
            return rv;
        }

        /// <summary>
        /// Builds a whole new placement map from info and stores it under "Doc.CatalogPlacement",
        /// replacing every existing placement; an empty list leaves no placements. The change goes
        /// through an exported property bag and UpdateDocPropsAndUndoStack rather than by editing
        /// DocProps in place.
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.SetCatalogPlacements(List<CyAutoGdeSymbolCatalogPlacementInfo> info)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                var newPlacement = new CyDictionary<string, CyDictionary<string, string>>();
                foreach (CyAutoGdeSymbolCatalogPlacementInfo i in info)
                {
                    var parameters = new CyDictionary<string, string>();
                    foreach (KeyValuePair<string, string> p in i.Parameters)
                    {
                        parameters.Add(p.Key, p.Value);
                    }
                    newPlacement.Add(i.CatalogPlacement, parameters);
                }
                CyPropBag propBag = symbol.DocProps.Export();
                propBag.SetPropertyValue("Doc.CatalogPlacement", newPlacement);
                symbolDoc.UpdateDocPropsAndUndoStack(propBag);
                return CyAutoErr.OK;
            });
            return rv;
        }

        /// <summary>
        /// Same export, set and update pattern as SetCatalogPlacements, storing the expression
        /// string under "Doc.CatalogVisibilityExpression".
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.SetCatalogVisibilityExpr(string expr)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                CyPropBag propBag = symbol.DocProps.Export();
                propBag.SetPropertyValue("Doc.CatalogVisibilityExpression", expr);
                symbolDoc.UpdateDocPropsAndUndoStack(propBag);
                return CyAutoErr.OK;
            });
            return rv;
        }

        /// <summary>
        /// Same export, set and update pattern, storing the boolean under
        /// "Doc.SymbolVisibleInCatalog".
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.SetSymbolVisibleInCatalog(bool expr)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                CyPropBag propBag = symbol.DocProps.Export();
                propBag.SetPropertyValue("Doc.SymbolVisibleInCatalog", expr);
                symbolDoc.UpdateDocPropsAndUndoStack(propBag);
                return CyAutoErr.OK;
            });
            return rv;
        }

        /// <summary>
        /// When the symbol has no "Doc.CustomContextMenuItems" property, prop is null and the call
        /// still returns OK with infoList left null, so callers must allow for a null list. A
        /// property of another type makes the explicit cast throw InvalidCastException.
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.GetCustomContextMenuItems(out List<CyAutoGdeCustomContextMenuInfo> infoList)
        {
            List<CyAutoGdeCustomContextMenuInfo> _infoList = null;
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                var prop = (CySymContextMenuDocProp)symbol.DocProps.Lookup("Doc.CustomContextMenuItems");
                if (prop != null)
                {
                    CySymContextMenuItems items = prop.TypeSpecificValue;
                    _infoList = items.Convert();
                }
                return CyAutoErr.OK;
            });
            infoList = _infoList;
            return rv;
        }

        /// <summary>
        /// Converts the caller's list into CySymContextMenuItems, stores it under
        /// "Doc.CustomContextMenuItems" in an exported bag and commits the bag, replacing all
        /// existing items.
        /// </summary>
        CyAutoErr ICyAutoGdeSymbolDoc.SetCustomContextMenuItems(List<CyAutoGdeCustomContextMenuInfo> items)
        {
            CyAutoErr rv = SafeCall(() =>
            {
                CySymbolDocument symbolDoc = GetSymbolDoc();
                CySymbol symbol = symbolDoc.Model;
                CyPropBag propBag = symbol.DocProps.Export();
                propBag.SetPropertyValue("Doc.CustomContextMenuItems",
                    new CySymContextMenuItems(CySymContextMenuItems.Convert(items)));
                symbolDoc.UpdateDocPropsAndUndoStack(propBag);
                return CyAutoErr.OK;
            });
            return rv;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Builds the whole list eagerly, mapping Expression, ErrorMessage and ErrorType of each
        /// automation validator onto a CyParamValidator in the same order.
        /// </summary>
        private static IEnumerable<CyParamValidator> Convert(IEnumerable<CyAutoGdeParamValidator> enumerable)
        {
            var result = new List<CyParamValidator>();
            foreach (CyAutoGdeParamValidator el in enumerable)
            {
                result.Add(new CyParamValidator(el.Expression, el.ErrorMessage, Convert(el.ErrorType)));
            }
            return result;
        }

        /// <summary>
        /// Maps the three validator kinds by name; any other value throws NotImplementedException.
        /// </summary>
        private static CyParamValidatorType Convert(CyAutoParamValidatorType type)
        {
            switch (type)
            {
                case CyAutoParamValidatorType.Warning:
                    return CyParamValidatorType.Warning;
				case CyAutoParamValidatorType.Error:
					return CyParamValidatorType.Error;
				case CyAutoParamValidatorType.DrcError:
					return CyParamValidatorType.DrcError;
                default :
                    throw new NotImplementedException();
            }
        }

        #endregion

        /// <summary>
        /// Every enum and parameter edit calls this, so each update receives its own fresh copy of
        /// the types produced by CySimpleEnumSet.MakeCopy, wrapped in the CyUndoVector shape the
        /// update expects.
        /// </summary>
        private static CyUndoVector<CySimpleEnumSet> CreateTypesVectorCopy(CySymbol symbol)
        {
            return new CyUndoVector<CySimpleEnumSet> {Vector = CySimpleEnumSet.MakeCopy(symbol.Types)};
        }

        #region ICyAutoGdeSymbolDoc Members

        /// <summary>
        ///   Change a terminal default Verilog expression value.
        /// </summary>
        public CyAutoErr ChangeTerminalDefVerilogValue(string terminalName, string defVerilogValue)
        {
            // The value must pass CySymbolEditor.TerminalDefVerilogValueValidator first; a failure
            // returns its message formatted together with the terminal name.
            CyAutoErr result = SafeCall(() =>
            {
                var symbolEditor = GetSymbolDoc();
                var symbol = symbolEditor.Model;
                var terminal = symbol.GetTerminal(terminalName);
                if (terminal == null)
                {
                    return new CyAutoErr("Cannot find terminal: " + terminalName);
                }
                string errMsg;
                if (!CySymbolEditor.TerminalDefVerilogValueValidator(defVerilogValue, out errMsg))
                {
                    return new CyAutoErr("Invalid default Verilog value for terminal, {0}. {1}",
                                           terminalName, 
                                           errMsg);
                }

                // The property is set directly on the terminal from the live model; no
                // UpdateParamDefsAndUndoStack or UpdateDocPropsAndUndoStack call is made in this
                // method.
                terminal.DefaultVlogValue = defVerilogValue;

                return CyAutoErr.OK;
            });
            return result;
        }

        /// <summary>
        /// Change "Require connection if visible" state.
        /// </summary>
        public CyAutoErr ChangeTerminalMustConnectIfVisible(string terminalName, bool value)
        {
            // Finds the terminal by name and sets the flag directly on it, with no validation
            // beyond the lookup and no update call in this method.
            CyAutoErr result = SafeCall(() =>
            {
                var symbolEditor = GetSymbolDoc();
                var symbol = symbolEditor.Model;
                var terminal = symbol.GetTerminal(terminalName);
                if (terminal == null)
                {
                    return new CyAutoErr("Cannot find terminal: " + terminalName);
                }
                terminal.RequireConnectionIfVisible = value;

                return CyAutoErr.OK;
            });
            return result;
        }

        #endregion ICyAutoGdeSymbolDoc Members

        #endregion

        #endregion

        #region CyAutoEnumType Implementation

        /// <summary>
        /// Immutable snapshot of one enum set, marshalled by reference, that holds its values in a
        /// dictionary keyed by value name.
        /// </summary>
        [Serializable]
        class CyAutoGdeEnumType : CyAutoMarshalByRefObject, ICyAutoGdeEnumType
        {
            /// <summary>
            /// Keyed by CyAutoGdeEnumValue.Name with the default string comparer, so lookups are
            /// case-sensitive; two values with the same name make the constructor's Add throw
            /// ArgumentException.
            /// </summary>
            private readonly Dictionary<string, CyAutoGdeEnumValue> m_values;

            public CyAutoGdeEnumType(string typeName, IEnumerable<CyAutoGdeEnumValue> values)
            {
                TypeName = typeName;
                m_values = new Dictionary<string, CyAutoGdeEnumValue>();
                foreach (CyAutoGdeEnumValue enumValue in values)
                {
                    m_values.Add(enumValue.Name, enumValue);
                }
            }

            #region ICyAutoGdeEnumType Members

            public string TypeName { get; private set; }

            public int EnumValueCount
            {
                get { return m_values.Count; }
            }

            public IEnumerable<ICyAutoGdeEnumValue> EnumValues
            {
                get { return m_values.Values; }
            }

            /// <summary>
            /// Exact-name lookup in the snapshot; when the name is missing, enumValue is set to
            /// null and an error carrying the name is returned.
            /// </summary>
            public CyAutoErr GetEnumValueByName(string enumValueName, out ICyAutoGdeEnumValue enumValue)
            {
                CyAutoGdeEnumValue value;
                if (m_values.TryGetValue(enumValueName, out value))
                {
                    enumValue = value;
                    return CyAutoErr.Ok;
                }
                enumValue = null;
                return new CyAutoErr("Enum value name not found: " + enumValueName);
            }


            /// <summary>
            /// Copies each item's IdName, DisplayName and Value at call time; later changes to the
            /// set do not reach this snapshot.
            /// </summary>
            public static CyAutoGdeEnumType Create(CySimpleEnumSet set)
            {
                var values = new List<CyAutoGdeEnumValue>();
                foreach (CySimpleEnumItem item in set.Items)
                {
                    values.Add(new CyAutoGdeEnumValue(item.IdName, item.DisplayName, item.Value));
                }

                return new CyAutoGdeEnumType(set.Name, values);
            }

            #endregion
        }

        /// <summary>
        /// Plain value holder; the private setters mean only the constructor sets Name, Display and
        /// Value.
        /// </summary>
        [Serializable]
        class CyAutoGdeEnumValue : CyAutoMarshalByRefObject, ICyAutoGdeEnumValue
        {
            public CyAutoGdeEnumValue(string name, string display, int value)
            {
                Name = name;
                Display = display;
                Value = value;
            }

            #region ICyAutoGdeEnumValue Members

            public string Name { get; private set; }

            public string Display { get; private set; }

            public int Value { get; private set; }

            #endregion
        }

        #endregion
        
        #region ICyAutoGdeParamDef Implementation

        /// <summary>
        /// View of one parameter definition that keeps only weak references to the symbol and the
        /// definition, so the view itself does not keep them alive. Each property resolves the
        /// reference again and reads from the object captured at construction, not from any later
        /// edit copy that replaced it.
        /// </summary>
        public class CyAutoGdeParamDef : CyAutoFwkBase, ICyAutoGdeParamDef
        {
            private WeakReference m_symbol;
            private WeakReference m_paramDef;

            public CyAutoGdeParamDef(WellaTo fwk, CySymbol symbol, CyParamDef paramDef)
                : base(fwk)
            {
                m_symbol = new WeakReference(symbol);
                m_paramDef = new WeakReference(paramDef);
            }

            /// <summary>
            /// Resolves the weak reference through Strong, passing the internal-error message for
            /// the case where the definition object is no longer available.
            /// </summary>
            protected CyParamDef GetParamDef()
            {
                return Strong<CyParamDef>(m_paramDef, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
            }

            protected CySymbol GetSymbol()
            {
                return Strong<CySymbol>(m_symbol, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
            }

            #region Private Helpers

            /// <summary>
            /// The checks run in a fixed order and the first true flag wins; for example, a type
            /// reporting both IsIntType and IsInt32Type maps to Int, because IsIntType is tested
            /// first. A type matching none of them throws NotSupportedException.
            /// </summary>
            private static CyAutoGdeParamType Convert(CyExprType type)
            {
                if (type.IsBoolType)
                {
                    return CyAutoGdeParamType.Boolean;
                }
                if (type.IsEnumType)
                {
                    return CyAutoGdeParamType.Enum;
                }
                if (type.IsErrorType)
                {
                    return CyAutoGdeParamType.Error;
                }
                if (type.IsFloatType)
                {
                    return CyAutoGdeParamType.Float;
                }
                if (type.IsInt8Type)
                {
                    return CyAutoGdeParamType.Int8;
                }
                if (type.IsUInt8Type)
                {
                    return CyAutoGdeParamType.UInt8;
                }
                if (type.IsInt16Type)
                {
                    return CyAutoGdeParamType.Int16;
                }
                if (type.IsUInt16Type)
                {
                    return CyAutoGdeParamType.UInt16;
                }
                if (type.IsIntType)
                {
                    return CyAutoGdeParamType.Int;
                }
                if (type.IsInt32Type)
                {
                    return CyAutoGdeParamType.Int32;
                }
                if (type.IsUInt32Type)
                {
                    return CyAutoGdeParamType.UInt32;
                }
                if (type.IsStringType)
                {
                    return CyAutoGdeParamType.String;
                }
                throw new NotSupportedException("Unsupported CyExprType: " + type);
            }

            /// <summary>
            /// Resolves each automation type through the project's AggTypeMgr. For Enum it asks
            /// GetEnumValueByName with enumType.TypeName and returns that result's Type, so
            /// enumType must be non-null in that case; unknown values throw NotSupportedException.
            /// </summary>
            public static CyExprType Convert(CyAutoGdeParamType type, ICyAutoGdeEnumType enumType, CySymbol symbol)
            {
                CyExprTypeMgr typeMgr = symbol.Project.AggTypeMgr;
                switch (type)
                {
                    case CyAutoGdeParamType.Int:
                        return typeMgr.IntType;
                    case CyAutoGdeParamType.Int8:
                        return typeMgr.Int8Type;
                    case CyAutoGdeParamType.Int16:
                        return typeMgr.Int16Type;
                    case CyAutoGdeParamType.Int32:
                        return typeMgr.Int32Type;
                    case CyAutoGdeParamType.UInt8:
                        return typeMgr.UInt8Type;
                    case CyAutoGdeParamType.UInt16:
                        return typeMgr.UInt16Type;
                    case CyAutoGdeParamType.UInt32:
                        return typeMgr.UInt32Type;
                    case CyAutoGdeParamType.Float:
                        return typeMgr.FloatType;
                    case CyAutoGdeParamType.String:
                        return typeMgr.StringType;
                    case CyAutoGdeParamType.Error:
                        return typeMgr.ErrorType;
                    case CyAutoGdeParamType.Enum:
                        CyExprEnumValue expr = typeMgr.GetEnumValueByName(enumType.TypeName);
                        return expr.Type;
                    case CyAutoGdeParamType.Boolean:
                        return typeMgr.BoolType;
                    default:
                        throw new NotSupportedException("Unsupported CyAutoGdeParamType: " + type);
                }
            }

            #endregion

            #region ICyAutoGdeParamDef Members

            /// <summary>
            /// Returns the canonical form of the definition's name; this is the key the document's
            /// lookups and setters are called with.
            /// </summary>
            public string ParamDefName
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.Name.CanonicalName;
                    });
                }
            }

            public string DisplayName
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.DisplayName;
                    });
                }
            }

            /// <summary>
            /// Converted through the private Convert overload, so an expression type outside the
            /// listed kinds makes this getter throw NotSupportedException.
            /// </summary>
            public CyAutoGdeParamType Type
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return Convert(paramDef.ExprType);
                    });
                }
            }

            public string ReadOnlyExpr
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.IsReadOnlyExpr;
                    });
                }
            }

            public bool Hardware
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.IsHardware;
                    });
                }
            }

            public string DefaultExpression
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.DefaultExpr;
                    });
                }
            }

            public string Category
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.CategoryName;
                    });
                }
            }

            public bool CheckRange
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.IsRangeCheck;
                    });
                }
            }

            public string Description
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.Description;
                    });
                }
            }

            public string DisplayOnHoverExpr
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.IsDisplayOnHoverExpr;
                    });
                }
            }

            public string Tab
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.TabName;
                    });
                }
            }

            /// <summary>
            /// Builds a fresh list on each read, mapping Predicate, FailureMessage and FailureType
            /// back to the automation validator shape.
            /// </summary>
            public IEnumerable<CyAutoGdeParamValidator> Validators
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        var result = new List<CyAutoGdeParamValidator>();
                        foreach (CyParamValidator validator in paramDef.Validators)
                        {
                            result.Add(new CyAutoGdeParamValidator(validator.Predicate, 
                                validator.FailureMessage, Convert(validator.FailureType)));
                        }
                        return result;
                    });
                }
            }

            /// <summary>
            /// Inverse of the outer Convert for validator kinds; any value other than Warning,
            /// Error or DrcError throws NotImplementedException.
            /// </summary>
            private static CyAutoParamValidatorType Convert(CyParamValidatorType type)
            {
                switch (type)
                {
                    case CyParamValidatorType.Warning:
                        return CyAutoParamValidatorType.Warning;
					case CyParamValidatorType.Error:
						return CyAutoParamValidatorType.Error;
					case CyParamValidatorType.DrcError:
						return CyAutoParamValidatorType.DrcError;
                    default :
                        throw new NotImplementedException();
                }
            }

            /// <summary>
            /// Returns null when the definition has no simple type name; otherwise it finds the set
            /// by that name on the symbol and builds a new snapshot on every read. A name with no
            /// matching set makes Create read Items from null and throw.
            /// </summary>
            public ICyAutoGdeEnumType EnumType
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        if (paramDef.HasSimpleTypeName())
                        {
                            CySymbol symbol = GetSymbol();
                            CySimpleEnumSet set = symbol.FindEnumSet(paramDef.SimpleTypeName);
                            return CyAutoGdeEnumType.Create(set);
                        }
                        return null;
                    });
                }
            }

            public string VisibleExpr
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.IsVisibleExpr;
                    });
                }
            }

            /// <summary>
            /// Read on each access from the captured definition; UpdateParamDef refuses any change
            /// to this value.
            /// </summary>
            public bool IsFormal
            {
                get
                {
                    return SafeCallCustom(() =>
                    {
                        CyParamDef paramDef = GetParamDef();
                        return paramDef.IsFormal;
                    });
                }
            }

            #endregion
        }

        #endregion
    }
}

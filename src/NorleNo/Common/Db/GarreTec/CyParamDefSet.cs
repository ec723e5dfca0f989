/*
 * Keeps a symbol's parameter definitions in definition order, looked up by canonical name without
 * regard to case, plus an optional display sort index per name. Every lookup, add, rename and
 * duplicate check goes through the case-insensitive indexer, so "Foo" and "FOO" count as one name.
 * A lazily built set of default-value parameters is cached, and Changed drops it whenever a
 * definition's name, type, default expression or formal flag changes. For undo, CopyForUndo builds
 * a separate set that keeps the same UndoObjId, so the copy can be edited and then put in place of
 * this one through the ICyUndoHost<CyParamDefSet> calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The parameter definitions of a symbol, in order, with their optional display order
    /// (sort index). The whole set is one undoable item of the symbol: the editor changes a
    /// copy and puts it in place.
    /// </summary>
    [Guid("D82C5F17-4E9A-4B36-8A1E-7C3F6B2D9E54")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyParamDefSet : CyUndoObjImpl
    {
        /// <summary>
        /// Definition order; CalculateDisplayOrder falls back to it for names without a sort index.
        /// </summary>
        private CyVector<CyParamDef> m_defs;
        /// <summary>
        /// Keyed by canonical name; renames move the entry to the new name, and Remove drops it so
        /// a later definition of the same name does not inherit it.
        /// </summary>
        private CyDictionary<string, ushort> m_sortIndexes;
        private CySsModel m_document;

        /// <summary>
        /// Null means stale or never built; DefaultValueParams rebuilds it on the next read.
        /// </summary>
        [CyNonSerializable]
        private CyParamSet m_defaultValueParams;

        public CyParamDefSet(CySsModel document)
        {
            m_document = document;
            m_defs = new CyVector<CyParamDef>();
            m_sortIndexes = new CyDictionary<string, ushort>();
        }

        /// <summary>
        /// The body sets no fields; after loading, PostDeserializeFixup supplies a missing
        /// sort-index map and clears the cache.
        /// </summary>
        protected CyParamDefSet(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// The document and each definition are mapped through the helper, so the clone points at
        /// cloned items rather than at the source's. The sort map is copied into a new dictionary,
        /// and the default-value cache starts empty.
        /// </summary>
        protected CyParamDefSet(CyParamDefSet src, ICyCloneHelper helper)
            : base(src, helper)
        {
            m_document = (CySsModel)helper.GetClonedItem(src.m_document);
            m_defs = new CyVector<CyParamDef>();
            foreach (CyParamDef def in src.m_defs) m_defs.Add((CyParamDef)helper.GetClonedItem(def));
            m_sortIndexes = new CyDictionary<string, ushort>(src.m_sortIndexes);
        }

        /// <summary>
        /// Marked CyClonerV2 for the cloning machinery; it only forwards to the helper-based copy
        /// constructor.
        /// </summary>
        [CyClonerV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyParamDefSet Cloner(ICyCloneHelper helper)
        {
            return new CyParamDefSet(this, helper);
        }

        #region Definitions
        public CySsModel Document
        {
            get { return m_document; }
        }

        /// <summary>
        /// Returns a snapshot, so callers can iterate it while Add or Remove change the underlying
        /// vector.
        /// </summary>
        public IEnumerable<CyParamDef> ParamDefs
        {
            get { return new List<CyParamDef>(m_defs); }
        }

        public int ParamDefCount
        {
            get { return m_defs.Count; }
        }

        /// <summary>
        /// Linear scan with an ordinal, case-insensitive compare; returns null when there is no
        /// match, and the callers below rely on that instead of an exception.
        /// </summary>
        public CyParamDef this[string name]
        {
            get
            {
                foreach (CyParamDef def in m_defs)
                {
                    if (string.Equals(def.CanonicalName, name, StringComparison.OrdinalIgnoreCase)) return def;
                }
                return null;
            }
        }

        public bool ContainsParamDef(string name)
        {
            return this[name] != null;
        }

        /// <summary>
        /// A missing name or a name that failed to parse is refused before the duplicate check, so
        /// the error text names the real problem. For example, adding "PARAM_1" while "Param_1"
        /// exists fails as a duplicate.
        /// </summary>
        public CyErr Add(CyParamDef def)
        {
            if (def.Name == null || def.Name.Error.IsNotOk) return def.Name == null ? new CyErr("A parameter needs a name.") : def.Name.Error;
            if (ContainsParamDef(def.CanonicalName))
            {
                return new CyErr("A parameter named '{0}' already exists.", def.CanonicalName);
            }
            m_defs.Add(def);
            Changed();
            return CyErr.Ok;
        }

        public bool Remove(string name)
        {
            CyParamDef def = this[name];
            if (def == null) return false;
            m_defs.Remove(def);
            m_sortIndexes.Remove(def.CanonicalName);
            Changed();
            return true;
        }

        /// <summary>
        /// Parameters holding the default expression of every definition.
        /// </summary>
        public CyParamSet DefaultValueParams
        {
            get
            {
                // Built once and then reused until Changed sets the field back to null.
                if (m_defaultValueParams == null)
                {
                    m_defaultValueParams = new CyParamSet();
                    // One parameter per definition, in definition order, holding the definition's
                    // default expression.
                    foreach (CyParamDef def in m_defs) CyParam.Create(m_defaultValueParams, def, def.DefaultExpr);
                }
                return m_defaultValueParams;
            }
        }

        /// <summary>
        /// Only clears the cached default-value set; it does not record an undo step or raise any
        /// event.
        /// </summary>
        private void Changed()
        {
            m_defaultValueParams = null;
        }

        /// <summary>
        /// Call after deserialization and before use: it fixes up each definition with the type
        /// manager and forces the default-value set to be rebuilt.
        /// </summary>
        public void PostDeserializeFixup(CyExprTypeMgr typeMgr)
        {
            if (m_sortIndexes == null) m_sortIndexes = new CyDictionary<string, ushort>();
            foreach (CyParamDef def in m_defs) def.PostDeserializeFixup(typeMgr);
            Changed();
        }

        /// <summary>
        /// Whether a definition already uses the name.
        /// </summary>
        public CyErr IsInUseHdlNameInParamDefSet(string canonicalBaseName)
        {
            if (ContainsParamDef(canonicalBaseName))
            {
                return new CyErr("The name '{0}' is already in use as a parameter name.", canonicalBaseName);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// "Param_N" with the smallest N not in use.
        /// </summary>
        public string GenerateDefaultParamName()
        {
            // Tries Param_1, Param_2 and so on, case-insensitively. With Param_1 and Param_3 in
            // use it returns "Param_2". The loop ends because the set holds finitely many names.
            for (int n = 1; ; n++)
            {
                string name = "Param_" + n;
                if (!ContainsParamDef(name)) return name;
            }
        }
        #endregion

        #region Changes of one definition
        /// <summary>
        /// Unlike the indexer, it throws ArgumentException for an unknown name.
        /// </summary>
        private CyParamDef Get(string name)
        {
            CyParamDef def = this[name];
            if (def == null) throw new ArgumentException("No parameter named " + name);
            return def;
        }

        public CyErr SetParamDefUserGivenName(string oldName, string newName)
        {
            CyParamDef def = this[oldName];
            if (def == null) return new CyErr("No parameter named '{0}'.", oldName);
            // The duplicate check is skipped when only the case changes, so renaming "foo" to
            // "Foo" does not collide with itself.
            if (!string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase) && ContainsParamDef(newName))
            {
                return new CyErr("A parameter named '{0}' already exists.", newName);
            }
            // The new name must parse before anything is changed, so a bad name leaves the
            // definition and its sort index untouched.
            GarreTecName parsed = new GarreTecName(newName);
            if (parsed.Error.IsNotOk) return parsed.Error;
            ushort index;
            // The sort index is taken out under the old canonical name before the rename and
            // stored under the new one after it, because the key comes from CanonicalName, which
            // changes inside pvt_SetUserGivenName.
            bool hadIndex = m_sortIndexes.TryGetValue(def.CanonicalName, out index);
            if (hadIndex) m_sortIndexes.Remove(def.CanonicalName);
            def.pvt_SetUserGivenName(newName);
            if (hadIndex) m_sortIndexes[def.CanonicalName] = index;
            Changed();
            return CyErr.Ok;
        }

        public void SetParamDefTypeName(string name, CyExprTypeMgr typeMgr, string typeName)
        {
            CyExprType type = typeMgr.GetExprType(typeName);
            // An unknown type name leaves the current type as it is, yet the cache is still
            // cleared.
            if (type != null) Get(name).pvt_SetExprType(type);
            Changed();
        }

        public void SetParamDefExprType(string name, CyExprType type) { Get(name).pvt_SetExprType(type); Changed(); }
        public void SetParamDefDefaultExpr(string name, string expr) { Get(name).pvt_SetDefaultExpr(expr); Changed(); }
        /// <summary>
        /// These setters do not call Changed, because the values they set are not part of the
        /// cached default-value set; like the two above, they throw through Get for an unknown
        /// name.
        /// </summary>
        public void SetParamDefDisplayName(string name, string value) { Get(name).pvt_SetDisplayName(value); }
        public void SetParamDefDescription(string name, string value) { Get(name).pvt_SetDescription(value); }
        public void SetParamDefTabName(string name, string value) { Get(name).pvt_SetTabName(value); }
        public void SetParamDefCategoryName(string name, string value) { Get(name).pvt_SetCategoryName(value); }
        public void SetParamDefDisplayOnHoverExpr(string name, string value) { Get(name).pvt_SetDisplayOnHover(value); }
        public void SetParamDefIsReadOnlyExpr(string name, string value) { Get(name).pvt_SetIsReadOnlyExpr(value); }
        public void SetParamDefIsVisibleExpr(string name, string value) { Get(name).pvt_SetIsVisibleExpr(value); }
        public void SetParamDefIsHardware(string name, bool value) { Get(name).pvt_SetIsHardware(value); }
        public void SetParamDefIsEvalOnCopy(string name, bool value) { Get(name).pvt_SetIsEvalOnCopy(value); }
        public void SetParamDefIsRangeCheck(string name, bool value) { Get(name).pvt_IsSetRangeCheck(value); }
        /// <summary>
        /// Unlike the setters above, an unknown name is ignored here rather than thrown.
        /// </summary>
        public void SetParamDefIsFormal(string name, bool value) { CyParamDef def = this[name]; if (def != null) def.pvt_SetIsFormal(value); Changed(); }
        #endregion

        #region Display order
        public ushort? GetSortIndex(string name)
        {
            ushort index;
            return m_sortIndexes.TryGetValue(name, out index) ? index : null;
        }

        /// <summary>
        /// A sort index may not be given to two definitions.
        /// </summary>
        public CyErr IsLegalSortIndexUpdate(string name, ushort? index)
        {
            if (index == null) return CyErr.Ok;
            foreach (KeyValuePair<string, ushort> entry in m_sortIndexes)
            {
                if (entry.Value == index.Value && !string.Equals(entry.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return new CyErr("The sort index {0} is already used by '{1}'.", index.Value, entry.Key);
                }
            }
            return CyErr.Ok;
        }

        public CyErr SetSortIndex(string name, ushort? index)
        {
            CyErr err = IsLegalSortIndexUpdate(name, index);
            if (err.IsNotOk) return err;
            // A null index removes the entry, so that name falls back to definition order.
            if (index == null) m_sortIndexes.Remove(name);
            else m_sortIndexes[name] = index.Value;
            return CyErr.Ok;
        }

        /// <summary>
        /// The names in display order: those with a sort index first, by index, then the rest
        /// in definition order.
        /// </summary>
        public IList<string> CalculateDisplayOrder()
        {
            List<CyParamDef> indexed = new List<CyParamDef>();
            List<string> result = new List<string>();
            foreach (CyParamDef def in m_defs)
            {
                if (m_sortIndexes.ContainsKey(def.CanonicalName)) indexed.Add(def);
            }
            // IsLegalSortIndexUpdate keeps indexes unique, so the order is well defined even
            // though List.Sort is not stable.
            indexed.Sort((a, b) => m_sortIndexes[a.CanonicalName].CompareTo(m_sortIndexes[b.CanonicalName]));
            foreach (CyParamDef def in indexed) result.Add(def.CanonicalName);
            foreach (CyParamDef def in m_defs)
            {
                if (!m_sortIndexes.ContainsKey(def.CanonicalName)) result.Add(def.CanonicalName);
            }
            return result;
        }
        #endregion

        #region Undo
        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            // The host must implement ICyUndoHost<CyParamDefSet>, or the cast throws
            // InvalidCastException; the same holds for the two methods below.
            return ((ICyUndoHost<CyParamDefSet>)host).UndoInsert(this);
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            return ((ICyUndoHost<CyParamDefSet>)host).UndoRemove(this);
        }

        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            return ((ICyUndoHost<CyParamDefSet>)host).UndoModify(this);
        }

        /// <summary>
        /// A copy to edit (in a dialog, by automation) before it replaces this set as one undo
        /// step.
        /// </summary>
        public CyParamDefSet CopyForEdit()
        {
            return (CyParamDefSet)CopyForUndo();
        }

        public override ICyUndoObj CopyForUndo()
        {
            // Shares the document but builds new definitions through CyParamDef.Create, so edits
            // to the copy do not reach this set.
            CyParamDefSet copy = new CyParamDefSet(m_document);
            foreach (CyParamDef def in m_defs) CyParamDef.Create(copy, def);
            copy.m_sortIndexes = new CyDictionary<string, ushort>(m_sortIndexes);
            // Keeping the id lets the host treat the copy as the same undo object when it replaces
            // this one.
            copy.UndoObjId = UndoObjId;
            return copy;
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            // Hosts other than CySymbol are ignored.
            CySymbol symbol = host as CySymbol;
            if (symbol != null) symbol.RemoveCommon(this);
        }
        #endregion
    }
}

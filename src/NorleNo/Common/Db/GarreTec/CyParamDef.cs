/*
 * Models one parameter definition: its name, expression type, default expression, attribute
 * expressions (display on hover, read-only, visible), flags, tab and category placement,
 * description, ordered validators and owning CyParamDefSet. The static Create overloads all end in
 * one overload that builds the instance, sets its display and user-given names, adds it to the set
 * and returns the set's CyErr. Loading from an archive runs DeserializationFixup, which records
 * the stored version and upgrades older fields. PostDeserializeFixup then resolves the type object
 * from its stored name and reads that recorded version, so it must come second. Equality and
 * hashing cover the stored text and flags, but not the type object or the owning set.
 */
namespace NorleNo.Common.Db.GarreTec
{
    using NorleNo.Common.Base;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Version 14 is the current layout that DeserializationFixup compares oldCD.Version against;
    /// the CyNonSerializable fields are rebuilt after load rather than read from the archive.
    /// </summary>
    [CyTypeMapper, CySerializable(Version=14), Guid("7DF94FFC-66DC-41f8-B883-0DE7A950B4E9"), DebuggerDisplay("CanonicalName={CanonicalName}")]
    public class CyParamDef : IEquatable<CyParamDef>
    {
        /// <summary>
        /// Matches the literal the archive constructor uses for both the tab and the category name.
        /// </summary>
        public const string HIDDEN = "[Hidden]";
        /// <summary>
        /// Stays null until pvt_SetUserGivenName runs, yet Equals, GetHashCode and the name
        /// properties dereference it without a check, so a definition needs a name before any of
        /// them are used.
        /// </summary>
        private GarreTecName m_name;
        private string m_displayName;
        /// <summary>
        /// Not stored; PostDeserializeFixup resolves it from m_typeName, and the clone constructor
        /// leaves it null.
        /// </summary>
        [CyNonSerializable]
        private CyExprType m_type;
        /// <summary>
        /// When non-empty, DisplayTypeName shows this instead of m_typeName.
        /// </summary>
        private string m_simpleTypeName;
        /// <summary>
        /// Holds the archived class version set by DeserializationFixup; it stays 0 on definitions
        /// built in memory.
        /// </summary>
        [CyNonSerializable]
        private uint m_deserializedVersion;
        /// <summary>
        /// The stored key for the type; the constructor and pvt_SetExprType keep it in step with
        /// m_type.
        /// </summary>
        private string m_typeName;
        private string m_defaultExpr;
        private string m_tabName;
        private string m_categoryName;
        private string m_description;
        /// <summary>
        /// Order matters: Equals compares validators pairwise by index.
        /// </summary>
        private CyVector<CyParamValidator> m_validators;
        private string m_displayOnHoverExpr;
        private string m_isReadOnlyExpr;
        private bool m_isHardware;
        private string m_isVisibleExpr;
        private bool m_isFormal;
        private bool m_isBuiltin;
        private bool m_isFrozenDefinition;
        private bool m_isEvalOnCopy;
        private bool m_isRangeCheck;
        private CyParamDefSet m_paramDefSet;

        /// <summary>
        /// Example with isFormal false: display on hover is false, read-only is true, and visible
        /// is false through GetDefaultIsVisibleExpr. Otherwise the defaults are tab "Basic",
        /// category "Misc", empty description, no validators and range check on.
        /// </summary>
        public static CyErr Create(CyParamDefSet paramDefSet, string name, CyExprType type, string expr, bool isFormal, string displayName = null)
        {
            return Create(paramDefSet, name, type, expr, CyExprTypeBool.GetBoolStr(false), CyExprTypeBool.GetBoolStr(!isFormal), false, GetDefaultIsVisibleExpr(isFormal), isFormal, false, false, false, true, "Basic", "Misc", "", null, displayName);
        }

        /// <summary>
        /// Each flag is tested by masking and comparing with itself. DisplayOnHover, ReadOnly and
        /// Visible become boolean expression strings, and the rest stay plain bools. Example:
        /// Formal|Visible yields visible "true" and read-only false, but without Formal the
        /// constructor forces read-only to true whatever ReadOnly says.
        /// </summary>
        public static CyErr Create(CyParamDefSet paramDefSet, string name, CyExprType expType, string defaultExpr, CyParamAttrs attributes, string tabName, string categoryName, string description, IEnumerable<CyParamValidator> validators, string displayName = null)
        {
            return Create(paramDefSet, name, expType, defaultExpr, CyExprTypeBool.GetBoolStr((attributes & CyParamAttrs.DisplayOnHover) == CyParamAttrs.DisplayOnHover), CyExprTypeBool.GetBoolStr((attributes & CyParamAttrs.ReadOnly) == CyParamAttrs.ReadOnly), (attributes & CyParamAttrs.Hardware) == CyParamAttrs.Hardware, CyExprTypeBool.GetBoolStr((attributes & CyParamAttrs.Visible) == CyParamAttrs.Visible), (attributes & CyParamAttrs.Formal) == CyParamAttrs.Formal, (attributes & CyParamAttrs.Builtin) == CyParamAttrs.Builtin, (attributes & CyParamAttrs.FrozenDefinition) == CyParamAttrs.FrozenDefinition, (attributes & CyParamAttrs.EvalOnCopy) == CyParamAttrs.EvalOnCopy, (attributes & CyParamAttrs.RangeCheck) == CyParamAttrs.RangeCheck, tabName, categoryName, description, validators, displayName);
        }

        /// <summary>
        /// The set receives the item with its names already assigned; the new object is not
        /// returned, only the CyErr from Add.
        /// </summary>
        public static CyErr Create(CyParamDefSet paramDefSet, string name, CyExprType expType, string defaultExpr, string displayOnHoverExpr, string isReadOnlyExpr, bool isHardware, string isVisibleExpr, bool isFormal, bool isBuiltin, bool isFrozenDefinition, bool isEvalOnCopy, bool isRangeCheck, string tabName, string categoryName, string description, IEnumerable<CyParamValidator> validators, string displayName)
        {
            CyErr err;
            CyParamDef item = new CyParamDef(paramDefSet, expType, defaultExpr, displayOnHoverExpr, isReadOnlyExpr, isHardware, isVisibleExpr, isFormal, isBuiltin, isFrozenDefinition, isEvalOnCopy, isRangeCheck, tabName, categoryName, description, validators);
            item.pvt_SetDisplayName(displayName);
            item.pvt_SetUserGivenName(name);
            err = paramDefSet.Add(item);
            return err;
        }

        /// <summary>
        /// Shares copy's type object rather than copying it, and reuses its user-given name. The
        /// validator vector is rebuilt through CyVector.Clone, and read-only again passes through
        /// the constructor's formal rule.
        /// </summary>
        public static CyErr Create(CyParamDefSet paramDefSet, CyParamDef copy)
        {
            CyVector<CyParamValidator> validators = CyVector.Clone<CyParamValidator>(copy.m_validators);
            return Create(paramDefSet, copy.m_name.UserGivenName, copy.m_type, copy.m_defaultExpr, copy.m_displayOnHoverExpr, copy.m_isReadOnlyExpr, copy.m_isHardware, copy.m_isVisibleExpr, copy.m_isFormal, copy.m_isBuiltin, copy.m_isFrozenDefinition, copy.m_isEvalOnCopy, copy.m_isRangeCheck, copy.TabName, copy.CategoryName, copy.Description, validators.ToArray(), copy.m_displayName);
        }

        /// <summary>
        /// Leaves the name and display name null for the caller to set afterwards, and starts the
        /// simple type name empty. The type name comes from expType, or null when expType is null,
        /// and a null validators sequence gives an empty vector.
        /// </summary>
        protected CyParamDef(CyParamDefSet paramDefSet, CyExprType expType, string defaultExpr, string displayOnHoverExpr, string isReadOnlyExpr, bool isHardware, string isVisibleExpr, bool isFormal, bool isBuiltin, bool isFrozenDefinition, bool isEvalOnCopy, bool isRangeCheck, string tabName, string categoryName, string description, IEnumerable<CyParamValidator> validators)
        {
            this.m_name = null;
            this.m_displayName = null;
            this.m_type = expType;
            this.m_simpleTypeName = "";
            this.m_typeName = (expType != null) ? expType.Name : null;
            this.m_defaultExpr = defaultExpr;
            this.m_validators = new CyVector<CyParamValidator>();
            if (validators != null)
            {
                this.m_validators.AddRange(validators);
            }
            this.m_displayOnHoverExpr = displayOnHoverExpr;
            // A non-formal definition is always read-only, whatever expression was passed in.
            this.m_isReadOnlyExpr = isFormal ? isReadOnlyExpr : CyExprTypeBool.GetBoolStr(true);
            this.m_isHardware = isHardware;
            this.m_isVisibleExpr = isVisibleExpr;
            this.m_isFormal = isFormal;
            this.m_isBuiltin = isBuiltin;
            this.m_isFrozenDefinition = isFrozenDefinition;
            this.m_isEvalOnCopy = isEvalOnCopy;
            this.m_isRangeCheck = isRangeCheck;
            this.m_tabName = tabName;
            this.m_categoryName = categoryName;
            this.m_description = description;
            this.m_paramDefSet = paramDefSet;
        }

        /// <summary>
        /// Starts with no type or expression, hidden tab and category, an empty description and
        /// range checking on; ar is only passed to SuppressUnused.
        /// </summary>
        protected CyParamDef(CyArchiver ar) : this(null, null, null, CyExprTypeBool.GetBoolStr(false), CyExprTypeBool.GetBoolStr(true), false, CyExprTypeBool.GetBoolStr(false), false, false, false, false, true, "[Hidden]", "[Hidden]", "", null)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Copies every field and clones each validator, but sets m_type to null while keeping
        /// m_typeName. ExprType therefore returns null on the copy until pvt_SetExprType,
        /// pvt_SetExprTypeOnly or PostDeserializeFixup assigns a type.
        /// </summary>
        protected CyParamDef(CyParamDef src, ICyCloneHelper helper)
        {
            // Mapping src to this comes first, before the owning set is looked up through the same
            // helper at the end.
            helper.AddToMap(src, this);
            this.m_type = null;
            this.m_name = new GarreTecName(src.m_name);
            this.m_displayName = src.m_displayName;
            this.m_simpleTypeName = src.m_simpleTypeName;
            this.m_typeName = src.m_typeName;
            this.m_defaultExpr = src.m_defaultExpr;
            this.m_tabName = src.m_tabName;
            this.m_categoryName = src.m_categoryName;
            this.m_description = src.m_description;
            this.m_validators = new CyVector<CyParamValidator>(src.m_validators.Count);
            foreach (CyParamValidator validator in src.m_validators)
            {
                this.m_validators.Add(validator.Clone());
            }
            this.m_displayOnHoverExpr = src.m_displayOnHoverExpr;
            this.m_isReadOnlyExpr = src.m_isReadOnlyExpr;
            this.m_isHardware = src.m_isHardware;
            this.m_isVisibleExpr = src.m_isVisibleExpr;
            this.m_isFormal = src.m_isFormal;
            this.m_isBuiltin = src.m_isBuiltin;
            this.m_isFrozenDefinition = src.m_isFrozenDefinition;
            this.m_isEvalOnCopy = src.m_isEvalOnCopy;
            this.m_isRangeCheck = src.m_isRangeCheck;
            // The copy points at the helper's mapped clone of the source's set, not at the
            // source's set itself.
            this.m_paramDefSet = (CyParamDefSet) helper.GetClonedItem(src.m_paramDefSet);
        }

        /// <summary>
        /// Private entry point reached through the CyClonerV2 attribute, which is why no direct
        /// caller appears and the unused-code warning is suppressed.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode"), CyClonerV2]
        private CyParamDef Cloner(ICyCloneHelper helper)
        {
            CyParamDef clone = new CyParamDef(this, helper);
            return clone;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as CyParamDef);
        }

        /// <summary>
        /// A null other gives false. Names match by canonical name only, so two definitions whose
        /// user-given names differ but share a canonical name can be equal. The type object, owning
        /// set and deserialized version are not compared.
        /// </summary>
        public bool Equals(CyParamDef other)
        {
            bool isEqual = ((((((((((((((((((other != null) && (this.m_categoryName == other.m_categoryName)) && (this.m_defaultExpr == other.m_defaultExpr)) && (this.m_description == other.m_description)) && (this.m_displayName == other.m_displayName)) && (this.m_displayOnHoverExpr == other.m_displayOnHoverExpr)) && (this.m_isBuiltin == other.m_isBuiltin)) && (this.m_isEvalOnCopy == other.m_isEvalOnCopy)) && (this.m_isFormal == other.m_isFormal)) && (this.m_isFrozenDefinition == other.m_isFrozenDefinition)) && (this.m_isHardware == other.m_isHardware)) && (this.m_isRangeCheck == other.m_isRangeCheck)) && (this.m_isReadOnlyExpr == other.m_isReadOnlyExpr)) && (this.m_isVisibleExpr == other.m_isVisibleExpr)) && (this.m_name.CanonicalName == other.CanonicalName)) && (this.m_simpleTypeName == other.m_simpleTypeName)) && (this.m_tabName == other.m_tabName)) && (this.m_typeName == other.m_typeName)) && (this.m_validators.Count == other.m_validators.Count);
            if (isEqual)
            {
                for (int i = 0; i < this.m_validators.Count; i++)
                {
                    // With &= the loop keeps running after a mismatch, but once false the result
                    // stays false. Validators [A, B] against [B, A] are unequal.
                    isEqual &= this.m_validators[i].Equals(other.m_validators[i]);
                }
            }
            return isEqual;
        }

        public override int GetHashCode()
        {
            // XOR over the same fields Equals compares, with null strings hashed as empty, so
            // equal definitions always hash alike.
            int hash = (((((((((((((((((this.m_categoryName ?? string.Empty).GetHashCode() ^ (this.m_defaultExpr ?? string.Empty).GetHashCode()) ^ (this.m_description ?? string.Empty).GetHashCode()) ^ (this.m_displayName ?? string.Empty).GetHashCode()) ^ (this.m_displayOnHoverExpr ?? string.Empty).GetHashCode()) ^ this.m_isBuiltin.GetHashCode()) ^ this.m_isEvalOnCopy.GetHashCode()) ^ this.m_isFormal.GetHashCode()) ^ this.m_isFrozenDefinition.GetHashCode()) ^ this.m_isHardware.GetHashCode()) ^ this.m_isRangeCheck.GetHashCode()) ^ (this.m_isReadOnlyExpr ?? string.Empty).GetHashCode()) ^ (this.m_isVisibleExpr ?? string.Empty).GetHashCode()) ^ this.m_name.CanonicalName.GetHashCode()) ^ (this.m_simpleTypeName ?? string.Empty).GetHashCode()) ^ (this.m_tabName ?? string.Empty).GetHashCode()) ^ (this.m_typeName ?? string.Empty).GetHashCode()) ^ this.m_validators.Count.GetHashCode();
            for (int i = 0; i < this.m_validators.Count; i++)
            {
                // XOR makes this part independent of order, which is allowed even though Equals
                // depends on order.
                hash ^= this.m_validators[i].GetHashCode();
            }
            return hash;
        }

        public GarreTecName Name =>
            this.m_name;

        public string DisplayName =>
            this.m_displayName;

        internal void pvt_SetDisplayName(string displayName)
        {
            this.m_displayName = displayName;
        }

        public string UserGivenName =>
            this.m_name.UserGivenName;

        /// <summary>
        /// Replaces the whole name object, so CanonicalName and LowerCasedName follow the new text.
        /// </summary>
        internal void pvt_SetUserGivenName(string name)
        {
            GarreTecName newName = new GarreTecName(name);
            this.m_name = newName;
        }

        public string CanonicalName =>
            this.m_name.CanonicalName;

        public string LowerCasedName =>
            this.m_name.LowerCasedName;

        public string SimpleTypeName
        {
            get =>
                this.m_simpleTypeName;
            set
            {
                this.m_simpleTypeName = value;
            }
        }

        /// <summary>
        /// Example: simple type name "" and type name "int" give "int"; a simple name "Mode" gives
        /// "Mode".
        /// </summary>
        public string DisplayTypeName
        {
            get
            {
                if (!this.HasSimpleTypeName())
                {
                    return this.m_typeName;
                }
                return this.m_simpleTypeName;
            }
        }

        public bool HasSimpleTypeName() =>
            !string.IsNullOrEmpty(this.m_simpleTypeName);

        public CyExprType ExprType =>
            this.m_type;

        /// <summary>
        /// Keeps m_typeName in step with the type; a null type clears the name to null.
        /// </summary>
        internal void pvt_SetExprType(CyExprType type)
        {
            this.m_type = type;
            this.m_typeName = (type != null) ? type.Name : null;
        }

        /// <summary>
        /// Leaves m_typeName as it was, so the stored name and the type object can differ
        /// afterwards.
        /// </summary>
        internal void pvt_SetExprTypeOnly(CyExprType type)
        {
            this.m_type = type;
        }

        /// <summary>
        /// The setter and pvt_SetDefaultExpr have the same effect.
        /// </summary>
        public string DefaultExpr
        {
            get =>
                this.m_defaultExpr;
            set
            {
                this.m_defaultExpr = value;
            }
        }

        internal void pvt_SetDefaultExpr(string expr)
        {
            this.m_defaultExpr = expr;
        }

        public string TypeName =>
            this.m_typeName;

        public string TabName =>
            this.m_tabName;

        internal void pvt_SetTabName(string tabName)
        {
            this.m_tabName = tabName;
        }

        public string CategoryName =>
            this.m_categoryName;

        internal void pvt_SetCategoryName(string catName)
        {
            this.m_categoryName = catName;
        }

        /// <summary>
        /// Returns the live vector, so changes made through it alter this definition's equality and
        /// hash.
        /// </summary>
        public CyVector<CyParamValidator> Validators =>
            this.m_validators;

        public int ValidatorCount =>
            this.m_validators.Count;

        public void AddValidator(CyParamValidator validator)
        {
            this.m_validators.Add(validator);
        }

        public void ClearValidators()
        {
            this.m_validators.Clear();
        }

        /// <summary>
        /// Stores the caller's vector itself, so later changes the caller makes to it show up here.
        /// </summary>
        public void pvt_SetValidators(CyVector<CyParamValidator> validators)
        {
            this.m_validators = validators;
        }

        public string IsDisplayOnHoverExpr =>
            this.m_displayOnHoverExpr;

        internal void pvt_SetDisplayOnHover(string disOnHov)
        {
            this.m_displayOnHoverExpr = disOnHov;
        }

        public string IsReadOnlyExpr =>
            this.m_isReadOnlyExpr;

        internal void pvt_SetIsReadOnlyExpr(string readOnlyExpr)
        {
            this.m_isReadOnlyExpr = readOnlyExpr;
        }

        public bool IsHardware =>
            this.m_isHardware;

        internal void pvt_SetIsHardware(bool hardware)
        {
            this.m_isHardware = hardware;
        }

        /// <summary>
        /// Formal parameters are visible by default and others are not.
        /// </summary>
        public static string GetDefaultIsVisibleExpr(bool isFormal) => 
            CyExprTypeBool.GetBoolStr(isFormal);

        public string IsVisibleExpr =>
            this.m_isVisibleExpr;

        internal void pvt_SetIsVisibleExpr(string visibleExpr)
        {
            this.m_isVisibleExpr = visibleExpr;
        }

        public bool IsFormal =>
            this.m_isFormal;

        internal void pvt_SetIsFormal(bool formal)
        {
            this.m_isFormal = formal;
        }

        public bool IsBuiltin =>
            this.m_isBuiltin;

        internal void pvt_SetIsBuiltin(bool builtin)
        {
            this.m_isBuiltin = builtin;
        }

        public bool IsFrozenDefinition =>
            this.m_isFrozenDefinition;

        internal void pvt_SetIsFrozenDefinition(bool frozenDefinition)
        {
            this.m_isFrozenDefinition = frozenDefinition;
        }

        public bool IsEvalOnCopy =>
            this.m_isEvalOnCopy;

        internal void pvt_SetIsEvalOnCopy(bool evalOnCopy)
        {
            this.m_isEvalOnCopy = evalOnCopy;
        }

        public bool IsRangeCheck =>
            this.m_isRangeCheck;

        internal void pvt_IsSetRangeCheck(bool rangeCheck)
        {
            this.m_isRangeCheck = rangeCheck;
        }

        public string Description =>
            this.m_description;

        internal void pvt_SetDescription(string descr)
        {
            this.m_description = descr;
        }

        public CyParamDefSet ParamDefSet =>
            this.m_paramDefSet;

        /// <summary>
        /// Example: an archive of version 8 naming an unknown type "MyEnum" ends with the int type,
        /// simple type name "MyEnum" and type name set to the int type's name, so DisplayTypeName
        /// still shows "MyEnum". From version 9 on, an unknown name keeps its text in m_typeName
        /// while the type falls back to int. String types from before version 7 get their default
        /// expression migrated, and a null description becomes "".
        /// </summary>
        public void PostDeserializeFixup(CyExprTypeMgr typeMgr)
        {
            // typeMgr must not be null, since it is used without a check.
            this.m_type = typeMgr.GetExprType(this.m_typeName);
            if (this.m_type == null)
            {
                this.m_type = typeMgr.IntType;
                if (this.m_deserializedVersion < 9)
                {
                    this.m_simpleTypeName = this.m_typeName;
                    this.m_typeName = this.m_type.Name;
                }
            }
            // m_type is non-null here, because an unresolved name has just fallen back to IntType.
            if (this.m_type.IsStringType && (this.m_deserializedVersion < 7))
            {
                this.m_defaultExpr = CyParam.MigrateStringParam(this.m_defaultExpr);
            }
            if (this.m_description == null)
            {
                this.m_description = "";
            }
        }

        [CyOnDeserializationFixup]
        public void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            this.m_deserializedVersion = oldCD.Version;
            if (oldCD.Version < 3)
            {
                this.m_isBuiltin = false;
                this.m_isFrozenDefinition = false;
                this.m_isEvalOnCopy = false;
            }
            // The INSTANCE_NAME parameter gains its assignable-name validator only when loaded
            // from before version 4.
            if ((oldCD.Version < 4) && (this.m_name.CanonicalName == "INSTANCE_NAME"))
            {
                this.m_validators.Add(new CyParamValidator("IsAssignableName($INSTANCE_NAME)", "Illegal instance name -- malformed or already in use", CyParamValidatorType.ERROR));
            }
            // Renames the built-in tab only when it carries the earlier spelling.
            if (((oldCD.Version < 6) && this.m_isBuiltin) && (this.m_tabName == "Builtin"))
            {
                this.m_tabName = "Built-in";
            }
            if ((oldCD.Version < 9) && (this.m_name.CanonicalName == "INSTANCE_NAME"))
            {
                this.m_defaultExpr = "`=GetShortInstanceName()`";
            }
            if (oldCD.Version < 10)
            {
                this.m_isRangeCheck = true;
            }
            // Same value as oldCD.Version, read through the field recorded above. Visibility comes
            // from the old m_isVisible field when present, otherwise from the formal flag. Before
            // version 12, non-built-in definitions use the formal flag regardless; for example, a
            // version 11 built-in whose stored m_isVisible is false stays hidden.
            if (this.m_deserializedVersion < 13)
            {
                bool isVisible = inst.HasField(oldCD, "m_isVisible") ? ((bool) inst.GetFieldValue("m_isVisible", oldCD)) : this.m_isFormal;
                if ((oldCD.Version < 12) && !this.m_isBuiltin)
                {
                    isVisible = this.m_isFormal;
                }
                this.m_isVisibleExpr = CyExprTypeBool.GetBoolStr(isVisible);
            }
            // Read-only and hover come from the old bool fields, or false when those fields are
            // absent. Every version below 13 also passes through here, so a non-formal definition
            // ends invisible and read-only even after the visibility step above.
            if (this.m_deserializedVersion < 14)
            {
                bool isReadOnly = inst.HasField(oldCD, "m_isReadOnly") ? ((bool) inst.GetFieldValue("m_isReadOnly", oldCD)) : false;
                this.m_isReadOnlyExpr = CyExprTypeBool.GetBoolStr(isReadOnly);
                bool displayOnHover = inst.HasField(oldCD, "m_displayOnHover") ? ((bool) inst.GetFieldValue("m_displayOnHover", oldCD)) : false;
                // Before version 8, hover display is turned off for the five names listed here,
                // whatever was stored.
                if (oldCD.Version < 8)
                {
                    if ((((this.m_name.CanonicalName == "INSTANCE_NAME") || (this.m_name.CanonicalName == "CY_MAJOR_VERSION")) || ((this.m_name.CanonicalName == "CY_MINOR_VERSION") || (this.m_name.CanonicalName == "CY_COMPONENT_NAME"))) || (this.m_name.CanonicalName == "CY_COMPONENT_FULL_NAME"))
                    {
                        displayOnHover = false;
                    }
                }
                this.m_displayOnHoverExpr = CyExprTypeBool.GetBoolStr(displayOnHover);
                // Restores the constructor's rule that non-formal definitions are hidden and
                // read-only.
                if (!this.m_isFormal)
                {
                    this.m_isVisibleExpr = CyExprTypeBool.GetBoolStr(false);
                    this.m_isReadOnlyExpr = CyExprTypeBool.GetBoolStr(true);
                }
            }
        }
    }
}

/*
 * Describes linker settings as property descriptors and turns each setting's value into
 * command-line option strings. Each concrete descriptor passes its value type, default, option
 * delegate and name key to the CyToolChainPropDesc constructor. It also supplies its category,
 * name, description and optional fixed value list through the abstract Protected* members. When
 * options are built, Options calls the stored delegate, which reads the current value through
 * GetValue and emits at most one switch, except the link-file list, which emits one entry per
 * file. Descriptors and bags are copied by reflection through a constructor taking an instance of
 * the same runtime type, so each concrete type declares one, and a customizer settings class
 * registers one general bag of three descriptors while contributing no tool or arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel;


using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Framework.Error;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    #region Property Descriptors
    [DebuggerDisplay("Name = {Name}")]
    public abstract class CyToolChainPropDesc : NorleNo.Common.Base.CyPropDescriptor
    {
        #region Defaults

        /// <summary>
        /// Delegate that maps this descriptor and a property bag to option strings; the copy
        /// constructor carries it over, so a clone builds the same options as the descriptor it
        /// came from.
        /// </summary>
        private CyGetCompileOptions m_optionDel;

        #endregion

        /// <summary>
        /// Each concrete descriptor returns resource text from these members, and the public
        /// Category, Name and Description overrides below read them, so those properties report the
        /// subclass text rather than the strings handed to the base constructor.
        /// </summary>
        protected abstract String ProtectedCategory
        {
            get;
        }
        protected abstract String ProtectedName
        {
            get;
        }
        protected abstract String ProtectedDesc
        {
            get;
        }
        /// <summary>
        /// A non-null collection becomes the list offered by the proxy converter, while null leaves
        /// the choice to the deferred converter; among the descriptors here only the warning-level
        /// one returns a list, holding 0, 1 and 2.
        /// </summary>
        protected abstract ICollection ProtectedValues
        {
            get;
        }

        /// <summary>
        /// Builds the option strings for this setting by calling the delegate given at construction
        /// with this descriptor and the target bag; the delegate alone decides which switches
        /// appear and in what form.
        /// </summary>
        public IEnumerable<String> Options(CyPropBag targetBag)
        {
            return m_optionDel(this,targetBag);
        }

        /// <summary>
        /// The getter reads ProtectedValues on every access, while the setter only passes its value
        /// to the base, so an assignment here does not change what this getter returns.
        /// </summary>
        public override ICollection ValueSet
        {
            get
            {
                return ProtectedValues;
            }
            protected set
            {
                base.ValueSet = value;
            }
        }

        public override String Category
        {
            get
            {
                return ProtectedCategory;
            }
        }
        public override String Name
        {
            get
            {
                return ProtectedName;
            }
        }
        public override string DisplayName
        {
            get
            {
                return Name;
            }
        }
        public override String Description
        {
            get
            {
                return ProtectedDesc;
            }
        }

        public CyToolChainPropDesc()
        { }
        /// <summary>
        /// Copy constructor that Clone reaches through reflection; it keeps the option delegate and
        /// gives the copy a proxy converter of its own around the same deferred converter, so the
        /// proxy object is not shared with the original.
        /// </summary>
        public CyToolChainPropDesc(CyToolChainPropDesc orig):base(orig)
        {
            m_optionDel = orig.m_optionDel;
            // Reads DeferredConverter from the m_converter that the base copy constructor has just
            // set, so it depends on the base running first, which the constructor initializer
            // guarantees.
            m_converter = new CyToolChainProxyTypeConverter(m_converter.DeferredConverter);
        }
        /// <summary>
        /// Overload that forwards every argument unchanged and adds the normal serialization mode.
        /// </summary>
        public CyToolChainPropDesc(Type propType, object defaultValue, CyGetCompileOptions optionDel, object editor,
            TypeConverter converter, CyPropValidator validator, bool isExclusive, String insensitiveName)
            : this(propType, defaultValue, optionDel, editor, converter, validator, isExclusive, insensitiveName, NorleNo.Common.Base.CySerializationMode.Normal)
        { }
        /// <summary>
        /// Passes the type, default, editor, converter, validator, exclusivity and mode to the base
        /// together with fixed name and description strings, then stores the option delegate for
        /// Options.
        /// </summary>
        public CyToolChainPropDesc(Type propType, object defaultValue, CyGetCompileOptions optionDel, object editor,
            TypeConverter converter, CyPropValidator validator, bool isExclusive, String insensitiveName, NorleNo.Common.Base.CySerializationMode mode)
            : base(propType, "DefaultName", defaultValue, "DefaultDesc", "DefaultDesc", editor, converter, validator,
            isExclusive, null, mode, insensitiveName)
        {
            m_optionDel = optionDel;
            // Replaces the converter set by the base constructor with a tool-chain proxy around
            // its deferred converter, so standard-value queries consult ValueSet before falling
            // back to the wrapped converter.
            m_converter = new CyToolChainProxyTypeConverter(m_converter.DeferredConverter);
        }

        /// <summary>
        /// A "shallow" clone that points to the same data as this
        /// </summary>
        public override CyPropDescriptor Clone()
        {
            // Builds an instance of the runtime type through its constructor that takes this
            // object; any exception, including a missing constructor, is swallowed and null is
            // returned instead.
            CyToolChainPropDesc newDesc = null;

            try
            {
                newDesc = (CyToolChainPropDesc)Activator.CreateInstance(GetType(), new object[] { this });
            }
            catch(MissingMethodException)
            { }
            catch(Exception)
            { }

            return newDesc;
        }

        public override object GetValue(object component)
        {
            // A descriptor with no stored value is given its default on first read, so the option
            // delegates see a value even if the user never set one; for example, an untouched
            // recursion descriptor stores and returns 10.
            if (m_value == null)
            {
                SetValue(this, DefaultValue);
            }

            // The value is returned as read from a clone made by the copy constructor, so each
            // concrete runtime type needs the constructor that Clone looks for.
            CyPropDescriptor theClone = Clone();

            CyToolChainPropDesc clone = theClone as CyToolChainPropDesc;

            return clone.m_value;
        }

        #region TypeConverters
        /**** BEGIN CLASS DEFINE ****/
        internal class CyToolChainProxyTypeConverter : CyProxyTypeConverter
        {
            internal CyToolChainProxyTypeConverter(TypeConverter defer)
                : base(defer)
            { }
            /// <summary>
            /// Three cases: a CyPropDescriptor with a ValueSet supplies its own list, one without a
            /// ValueSet defers to the wrapped converter, and any other descriptor falls back to the
            /// base proxy behaviour. Example: the warning-level descriptor yields the standard
            /// values 0, 1 and 2.
            /// </summary>
            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext ctx)
            {
                if (ctx.PropertyDescriptor is CyPropDescriptor)
                {
                    CyPropDescriptor desc = ctx.PropertyDescriptor as CyPropDescriptor;
                    if (desc.ValueSet != null)
                    {
                        return new StandardValuesCollection(desc.ValueSet);
                    }
                    else
                    {
                        return DeferredConverter.GetStandardValues(ctx);
                    }
                }
                else
                {
                    return base.GetStandardValues(ctx);
                }
            }

            /// <summary>
            /// Follows the same three cases as GetStandardValues; with a ValueSet the answer is the
            /// descriptor's IsExclusive flag, and the warning-level descriptor is the only one here
            /// that passes true for exclusivity to its constructor.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext ctx)
            {
                if (ctx.PropertyDescriptor is CyPropDescriptor)
                {
                    CyPropDescriptor desc = ctx.PropertyDescriptor as CyPropDescriptor;
                    if (desc.ValueSet != null)
                    {
                        return desc.IsExclusive;
                    }
                    else
                    {
                        return DeferredConverter.GetStandardValuesExclusive(ctx);
                    }
                }
                else
                {
                    return base.GetStandardValuesExclusive(ctx);
                }
            }

            /// <summary>
            /// A descriptor with a ValueSet reports support unconditionally, so its list is offered
            /// whatever value is currently stored.
            /// </summary>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext ctx)
            {
                if (ctx.PropertyDescriptor is CyPropDescriptor)
                {
                    CyPropDescriptor desc = ctx.PropertyDescriptor as CyPropDescriptor;
                    if (desc.ValueSet != null)
                    {
                        return true;
                    }
                    else
                    {
                        return DeferredConverter.GetStandardValuesSupported(ctx);
                    }
                }
                else
                {
                    return base.GetStandardValuesSupported(ctx);
                }
            }
        }
        /**** END CLASS DEFINE ****/
        #endregion
    }

    /// <summary>
    /// Boolean setting defaulting to true whose delegate emits NOPU only when the value is false,
    /// so the default adds nothing to the command line.
    /// </summary>
    public class CyKeilLX51GenPublicsPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51GenPublicsPropDesc(CyKeilLX51GenPublicsPropDesc orig)
            : base(orig)
        { }

        /// <summary>
        /// ProtectedDefault and the delegate are static because the constructor initializer uses
        /// them before the instance exists.
        /// </summary>
        public CyKeilLX51GenPublicsPropDesc()
            : base(typeof(bool) , ProtectedDefault, GetGenDbgPublicsOption, null, null, null, false, InsensitiveGenDbgPublicsName)
        {}

        public const string InsensitiveGenDbgPublicsName = "GenDebugPublicSyms";

        /// <summary>
        /// The cast needs the stored value to be a boxed bool, which the typeof(bool) and the
        /// default true keep. Example: true gives an empty list, false gives the single entry
        /// "NOPU".
        /// </summary>
        private static IEnumerable<String> GetGenDbgPublicsOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);

            List<String> retVal = new List<string>();
            if (!outBool) { retVal.Add("NOPU"); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.DebugCategory; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.GenDebugPublicsName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.GenDebugPublicsDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }
    /// <summary>
    /// Boolean setting in the debug category, true by default, whose delegate adds NOSY only when
    /// the value is false.
    /// </summary>
    public class CyKeilLX51GenSymbolsPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51GenSymbolsPropDesc(CyKeilLX51GenSymbolsPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51GenSymbolsPropDesc()
            : base(typeof(bool) , ProtectedDefault, GetGenDbgSymsOption, null, null, null, false, InsensitiveGenDbgSymsName)
        {}

        public const string InsensitiveGenDbgSymsName = "GenDebugLocalSyms";

        /// <summary>
        /// Example: false gives the single entry "NOSY", and the default true gives an empty list.
        /// </summary>
        private static IEnumerable<String> GetGenDbgSymsOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);

            List<String> retVal = new List<string>();
            if (!outBool) { retVal.Add("NOSY"); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.DebugCategory; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.GenDebugSymsName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.GenDebugSymsDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Boolean setting in the debug category, true by default; its delegate adds NOTY only when the
    /// value is false.
    /// </summary>
    public class CyKeilLX51SymbolTypesPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51SymbolTypesPropDesc(CyKeilLX51SymbolTypesPropDesc orig)
            : base(orig)
        {}

        public CyKeilLX51SymbolTypesPropDesc()
            : base(typeof(bool) , ProtectedDefault, GetSymTypesOption, null, null, null, false, InsensitiveSymTypesName)
        { }

        public const string InsensitiveSymTypesName = "SymbolTypeInfoInOutput";

        private static IEnumerable<String> GetSymTypesOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);

            List<String> retVal = new List<string>();
            if (!outBool) { retVal.Add("NOTY"); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.DebugCategory; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.KeilSymTypeInOutputName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilSymTypeInOutputDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Boolean setting in the listing category whose delegate yields exactly one entry in either
    /// case: NOPR when false, or a PR entry naming the file when true.
    /// </summary>
    public class CyKeilLX51GenMapFilePropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51GenMapFilePropDesc(CyKeilLX51GenMapFilePropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51GenMapFilePropDesc()
            : base(typeof(bool) , ProtectedDefault, GetGenMapFileOption, null, null, null, false, InsensitiveGenerateMapFileName)
        { }

        public const string InsensitiveGenerateMapFileName = "PrintMapFile";

        private static IEnumerable<String> GetGenMapFileOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);
            List<String> retVal = new List<string>();
            if (!outBool) { retVal.Add("NOPR"); }
            else
            {
                // Joins the output-directory macro, the path separator and the project-short-name
                // macro with ".map" and wraps the result in PR(...), so the entry carries the
                // macro text itself, not resolved paths.
                System.String prString = String.Format("PR({0}{1}{2}{3})", CyPlatform.OutputDirMacro, NorleNo.Common.Base.CyPathUtil.PathDirSeperator,
                    CyPlatform.ProjectShortNameMacro, ".map");
                retVal.Add(prString);
            }
            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.ListingCategory; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.GenMapFileName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilGenMapFileDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }
    /// <summary>
    /// Boolean setting in the listing category, true by default; its delegate adds NOMA only when
    /// the value is false.
    /// </summary>
    public class CyKeilLX51GenMemoryMapPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51GenMemoryMapPropDesc(CyKeilLX51GenMemoryMapPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51GenMemoryMapPropDesc()
            : base(typeof(bool) , ProtectedDefault, GetGenMapOption, null, null, null, false, InsensitiveGenMapName)
        { }

        public const string InsensitiveGenMapName = "GenMemoryMap";

        private static IEnumerable<String> GetGenMapOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);

            List<String> retVal = new List<string>();
            if (!outBool) { retVal.Add("NOMA"); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.ListingCategory; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.KeilGenMemoryMapName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilGenMemoryMapDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }
    /// <summary>
    /// Unlike most descriptors here, this one adds its switch when the value is true, so the
    /// default true yields the entry CODE and turning it off yields nothing.
    /// </summary>
    public class CyKeilLX51GenCodeListingPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51GenCodeListingPropDesc(CyKeilLX51GenCodeListingPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51GenCodeListingPropDesc()
            : base(typeof(bool) , ProtectedDefault, GetCodeListingOption, null, null, null, false, InsensitiveCodeListingName)
        { }

        public const string InsensitiveCodeListingName = "GenerateCodeListing";

        private static IEnumerable<String> GetCodeListingOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);

            List<String> retVal = new List<string>();
            if (outBool) { retVal.Add("CODE"); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.KeilCodeListingName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilCodeListingDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Adds "DW(16)" when the value is true; since the default is true, an untouched setting yields
    /// that entry.
    /// </summary>
    public class CyKeilLX51UnrefSegWarningPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51UnrefSegWarningPropDesc(CyKeilLX51UnrefSegWarningPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51UnrefSegWarningPropDesc()
            : base(typeof(bool) , ProtectedDefault, GetDisUnrefSegWarningOption, null, null, null, false, InsensitiveDisableUnrefName)
        { }

        public const string InsensitiveDisableUnrefName = "DisableUnrefWarnings";

        private static IEnumerable<String> GetDisUnrefSegWarningOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);
            List<String> retVal = new List<string>();
            if (outBool) { retVal.Add("DW(16)"); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.KeilDisableUnrefSegWarningName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilDisableUnrefSegWarningDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }
    /// <summary>
    /// Integer setting with default 10 whose delegate emits a switch only when the value differs
    /// from that default.
    /// </summary>
    public class CyKeilLX51RecursionPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51RecursionPropDesc(CyKeilLX51RecursionPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51RecursionPropDesc()
            : base(typeof(int), ProtectedDefault, GetRecursionsOption, null, null, null, false, InsensitiveRecursionsName)
        { }

        public const string InsensitiveRecursionsName = "Recursions";

        private static IEnumerable<String> GetRecursionsOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            int outInt = (int)desc.GetValue(desc);
            List<String> retVal = new List<string>();
            // Compares with the boxed default, so both the stored value and the default must be
            // boxed ints for the casts to succeed. Example: 10 gives nothing, 25 gives "RC(25)".
            if ((int)desc.DefaultValue != outInt) { retVal.Add(String.Format("RC({0})", outInt)); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.KeilRecursionsName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilRecursionsDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return 10;
            }
        }
    }
    /// <summary>
    /// Boolean setting, true by default, whose delegate adds RU when the value is true.
    /// </summary>
    public class CyKeilLX51RemoveUnusedSegsPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51RemoveUnusedSegsPropDesc(CyKeilLX51RemoveUnusedSegsPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51RemoveUnusedSegsPropDesc()
            : base(typeof(bool), ProtectedDefault, GetRemoveUnusedOption, null, null, null, false, InsensitiveRemoveUnusedName)
        { }

        public const string InsensitiveRemoveUnusedName = "RemoveUnused";

        private static IEnumerable<String> GetRemoveUnusedOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);
            List<String> retVal = new List<string>();
            if (outBool) { retVal.Add("RU"); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.KeilRemoveUnusedName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilRemoveUnusedDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }
    /// <summary>
    /// Integer setting with fixed values 0, 1 and 2, default 2, and exclusivity passed as true, so
    /// the proxy converter offers only those values as an exclusive list.
    /// </summary>
    public class CyKeilLX51WarningLevelPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51WarningLevelPropDesc(CyKeilLX51WarningLevelPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51WarningLevelPropDesc()
            : base(typeof(int), ProtectedDefault, GetWarningLevelOption, null, null, null, true, InsensitiveWarningLevelName)
        { }

        public const string InsensitiveWarningLevelName = "WarningLevel";

        private static IEnumerable<String> GetWarningLevelOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            int outInt = (int)desc.GetValue(desc);
            List<String> retVal = new List<string>();
            // Example: the default 2 gives nothing and 0 gives "WL(0)"; the fixed list is not
            // consulted here, so any stored int is formatted as given.
            if ((int)desc.DefaultValue != outInt) { retVal.Add(String.Format("WL({0})", outInt)); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.WarningLevelName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilWarningLevelDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get
            {
                // A new list is built on every read, so no caller receives an instance that
                // another read also returned.
                int[] t = { 0, 1, 2 };
                return new List<int>(t);
            }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return 2;
            }
        }
    }
    #endregion

    #region PropertyBags
    public abstract class CyToolChainPropBag : NorleNo.Common.Base.CyPropBag
    {
        public CyToolChainPropBag(CyToolChainPropBag orig)
            : base((CyPropBag)orig)
        { }

        public CyToolChainPropBag(String insensitiveName, String helpTopic)
            : base("", insensitiveName, helpTopic)
        { }

        /// <summary>
        /// Copies by reflection as the descriptor Clone does: the runtime type needs a constructor
        /// taking an instance of itself, and any exception while creating it is swallowed, leaving
        /// null as the result.
        /// </summary>
        public override CyPropBag Clone()
        {
            CyToolChainPropBag newBag = null;
            try
            {
                newBag = (CyToolChainPropBag)Activator.CreateInstance(GetType(), new object[] { this });
            }
            catch (MissingMethodException)
            { }
            catch (Exception)
            { }
            return newBag;
        }
    }

    public class CyKeilLX51DebugPropBag : CyToolChainPropBag
    {
        #region init

        public CyKeilLX51DebugPropBag(CyKeilLX51DebugPropBag orig)
            : base(orig)
        { }

        /// <summary>
        /// Registers the bag under the insensitive name "Debugging" with the given help topic.
        /// </summary>
        public CyKeilLX51DebugPropBag(String helpTopic)
            : base("Debugging", helpTopic)
        { }

        #endregion

        public override String LocalizedName
        {
            get { return CyPrjMgmtResource.DebugCategory; }
            // Assignments are discarded, so the name always comes from the debug-category resource
            // text.
            set { }
        }
    }
    #endregion

    /// <summary>
    /// Boolean setting in the listing category, true by default, whose delegate adds IX only when
    /// the value is true.
    /// </summary>
    public class CyKeilLX51CrossRefRptPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51CrossRefRptPropDesc(CyKeilLX51CrossRefRptPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51CrossRefRptPropDesc()
            : base(typeof(bool), ProtectedDefault, GetCrossRefRptOption, null, null, null, false, InsensitiveCrossRefName)
        { }

        public const string InsensitiveCrossRefName = "CrossRef";

        private static IEnumerable<String> GetCrossRefRptOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);

            List<String> retVal = new List<string>();
            if (outBool) { retVal.Add("IX"); }
            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.ListingCategory; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.KeilCrossRefRptName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilCrossRefRptDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Boolean setting in the debug category, true by default, whose delegate adds NOLI only when
    /// the value is false.
    /// </summary>
    public class CyKeilLX51GenDbgLinesPropDesc : CyToolChainPropDesc
    {
        public CyKeilLX51GenDbgLinesPropDesc(CyKeilLX51GenDbgLinesPropDesc orig)
            : base(orig)
        { }

        public CyKeilLX51GenDbgLinesPropDesc()
            : base(typeof(bool), ProtectedDefault, GetGenDbgLinesOption, null, null, null, false, InsensitiveGenDbgLinesName)
        { }

        public const string InsensitiveGenDbgLinesName = "GenDebugLines";

        private static IEnumerable<String> GetGenDbgLinesOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            Boolean outBool = (Boolean)desc.GetValue(desc);

            List<String> retVal = new List<string>();
            if (!outBool) { retVal.Add("NOLI"); }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.DebugCategory; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.GenDebugLinesName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.GenDebugLinesDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Base for settings whose value is a CyColonSepList; it fixes the value type, a list editor
    /// with a file finder and the list type converter, leaving each subclass to supply the
    /// delegate, default, validator and name.
    /// </summary>
    public abstract class CyColonSepFilePropDesc : CyToolChainPropDesc
    {
        public CyColonSepFilePropDesc(CyColonSepFilePropDesc orig)
            : base(orig)
        { }

        public CyColonSepFilePropDesc(CyGetCompileOptions getOptions, object defaultValue, CyPropValidator validator, String insensitiveName)
            : base(typeof(CyColonSepList), defaultValue, getOptions, new CyColonSepListEditorWithFileFinder(), new CyColonSepListTypeConverter(),
            validator, false, insensitiveName)
        { }
    }
    public class CyKeilLX51AddLinkFilesPropDesc : CyColonSepFilePropDesc
    {
        public CyKeilLX51AddLinkFilesPropDesc(CyKeilLX51AddLinkFilesPropDesc orig)
            : base(orig)
        { }

        /// <summary>
        /// The insensitive name is passed as a literal here, not through a public constant as in
        /// the other descriptors.
        /// </summary>
        public CyKeilLX51AddLinkFilesPropDesc()
            : base(GetAddLibOptions, ProtectedDefault, null, "Additional Link Files")
        { }

        private static IEnumerable<String> GetAddLibOptions(CyToolChainPropDesc desc, CyPropBag bag)
        {
            string retString;
            // Reads the value as text, splits on CyColonSepList.DirSep dropping empty pieces,
            // trims each piece and wraps it as a comma followed by a quoted path. Example: entries
            // a.lib and b.lib give , "a.lib" and , "b.lib"; a piece of only spaces passes the
            // split and becomes an empty quoted string.
            desc.GetValueAsString(out retString);
            List<String> retVal = new List<string>();
            foreach (string b in retString.Split(new char[] { CyColonSepList.DirSep }, StringSplitOptions.RemoveEmptyEntries))
            {
                string poo = b.Trim();
                retVal.Add(", \"" + poo + "\"");
            }

            return retVal;
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }
        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.KeilAddLinkFilesName; }
        }
        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.KeilAddLinkFilesDesc; }
        }
        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        /// <summary>
        /// Each read creates a new empty list, so descriptors never share a default list instance.
        /// </summary>
        protected static object ProtectedDefault
        {
            get
            {
                return new CyColonSepList();
            }
        }
    }

    #region Custom Tool Packages
    /// <summary>
    /// Settings for customizer projects, tagged with a fixed GUID and the Customizer page value,
    /// holding one general bag of customizer descriptors.
    /// </summary>
    [NorleNo.Common.Base.CyTypeMapper]
    [Guid("DA78EB36-31AB-4390-A20E-F319604601C3")]
    public class CyToolCustomizerSrc : JalvaLorettings
    {
        public CyToolCustomizerSrc() : base()
        {
            // Builds the default page during construction, after the base constructor has run; the
            // copy constructor below does not call this.
            InitPropertyPageDefaults();
        }

        public CyToolCustomizerSrc(CyToolCustomizerSrc orig)
            : base(orig)
        { }
        protected override String GetHelpTopic(CyHelpTopics helpTopics)
        {
            return helpTopics.CustomizerProjectProperties;
        }

        #region InitPage Methods
        /// <summary>
        /// Creates one general bag with the build-mode, command-line and assembly-reference
        /// descriptors, in that order, and registers it under the bag's insensitive name; it uses
        /// m_helpTopic as it stands after the base constructor.
        /// </summary>
        private void InitPropertyPageDefaults()
        {

            CyPropBag bag = new CyGeneralPropBag(m_helpTopic);
            CyCustomizerBuildModePropDesc buildDesc = (new CyCustomizerBuildModePropDesc());
            bag.AddProp( buildDesc );

            CyCustomizerCmdLinePropDesc cmdLineDesc = new CyCustomizerCmdLinePropDesc();
            bag.AddProp(cmdLineDesc);

            CyCustomizerAssemblyRefPropDesc customizerAssemblyRefDesc = new CyCustomizerAssemblyRefPropDesc();
            bag.AddProp(customizerAssemblyRefDesc);

            Add(bag.InsensitiveName, bag);
        }
        #endregion

        public override CyPropertyPagesEnum PropertyPageEnumVal
        {
            get { return CyPropertyPagesEnum.Customizer; }
        }
        public override String InsensitiveName
        {
            get { return "Customizer"; }
        }
        public override String LocalizedName
        {
            get { return CyPrjMgmtResource.CustomizerToolName; }
        }
        public const string InsensitiveCmdLineName = "Command Line Options";
        /// <summary>
        /// Returns a new empty list for any project, so this tool adds no option arguments, and
        /// GetTool below names no tool.
        /// </summary>
        public override IEnumerable<String> GetOptionArgs(CyPrjMgmtProject proj)
        {
            return new List<string>();
        }

        public override string GetTool()
        {
            return string.Empty;
        }
    }
    #endregion
}

/*
 * Resolves names, function calls and enumeration names in expressions by asking an ordered list of
 * links that a subclass builds once. It also produces the list of options an expression editor
 * offers. Lookup, CallFunction and the enum search each walk the chain from first to last and stop
 * at the first link that answers. Each remembers that link per name in its own cache, including a
 * null entry when no link answered. One built-in function, GetNameForEnum, is handled here before
 * the chain is consulted, and it reuses the same enum search as GetEnumName.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    public abstract class CyContextChainBase: ICyExprOptionsProvider, ICyExprContext
    {
        /// <summary>
        /// Built-in function taking an enumeration type name and an integral value. It delegates to
        /// the owning chain's enum search so it sees every link, and turns the search's error or
        /// name into an expression item.
        /// </summary>
        private class CyGetNameForEnum: CyFunction
        {
            private readonly CyContextChainBase m_chainBase;
            /// <summary>
            /// The argument count of 2 passed to the base makes CyFunction reject any other count
            /// and pass through error-typed arguments before CallFunctionImpl runs.
            /// </summary>
            public CyGetNameForEnum(CyContextChainBase chainBase)
                : base("GetNameForEnum", 2,
                    CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, 
                    "GetNameForEnum(enumTypeName, itegralValue) : string", 
                    "GetNameForEnum(...)",
                    GarreTecResource.ExprFunctDesc_GetNameForEnum, true))
            {
                m_chainBase = chainBase;
            }

            protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
            {
                // Both arguments are non-error items here because CyFunction.CallFunction has
                // already checked them; for example GetNameForEnum("Foo", 3) asks the chain for
                // the name of value 3 in type Foo.
                var enumType = args[0].GetValueAsString();
                var enumValue = args[1].GetValueAsInt();
                var rslt = m_chainBase.GetEnumNameInChain(enumType, enumValue);
                CyExprItem result;
                // A failed search becomes an error-typed item carrying the CyErr, so the caller
                // sees the message as the expression's value rather than as an exception.
                if (rslt.IsNotOk)
                {
                	result = new CyExprItem(typeMgr.ErrorType, this.Option.Text);
                    result.SetValue(rslt.Error);
                }
                else
                {
                	result = new CyExprItem(typeMgr.StringType, this.Option.Text);
                    result.SetValue(rslt.Value);
                }
                return result;
            }
        }
        
        /// <summary>
        /// Built lazily through Chain and never rebuilt, so the link order fixed by BuildChain
        /// holds for the object's lifetime.
        /// </summary>
        private CyVector<CyContextChainLink> m_contextChain;
        private readonly CyGetNameForEnum m_getNameFromEnum;

        /// <summary>
        /// Subclasses return the links in the order they should be asked; when two links answer the
        /// same name, the earlier one wins.
        /// </summary>
        protected abstract CyVector<CyContextChainLink> BuildChain();
        private CyVector<CyContextChainLink> Chain
        {
            get
            {
                // BuildChain is deferred to first use instead of being called in the constructor,
                // because this base constructor runs before a subclass constructor body. Fields
                // such as a subclass's bind context or project would still be unset at that point.
                if (m_contextChain == null)
                {
                    m_contextChain = BuildChain();
                }
                return m_contextChain;
            }
        }

        /// <summary>
        /// Per-name caches mapping each name already searched to the link that answered it, or to
        /// null when none did. A null entry makes later requests for that name skip the chain
        /// entirely.
        /// </summary>
        Dictionary<string, CyContextChainLink> m_lookUpChainCache = new Dictionary<string, CyContextChainLink>();
        Dictionary<string, CyContextChainLink> m_functionChainCache = new Dictionary<string, CyContextChainLink>();
        Dictionary<string, CyContextChainLink> m_enumChainCache = new Dictionary<string, CyContextChainLink>();

        protected CyContextChainBase()
        {
            m_getNameFromEnum = new CyGetNameForEnum(this);
        }

        public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx)
        {
            newCtx = this;
            return Lookup(name, typeMgr);
        }

        public virtual CyExprItem Lookup(string name, CyExprTypeMgr typeMgr)
        {
            return LookupInChain(name, typeMgr);
        }

        /// <summary>
        /// The built-in GetNameForEnum is matched first, so a link function with the same name is
        /// never reached; any other name goes to the chain.
        /// </summary>
        public virtual CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            if (m_getNameFromEnum.Name == name)
            {
                result = m_getNameFromEnum.CallFunction(typeMgr, args);
            }
            else
            {
                result = CallFunctionInChain(name, typeMgr, args);
            }
            // A null result means no link offered a function by that name. It is turned into an
            // error-typed item so callers of this method never receive null.
            if (null == result)
            {
                result = new CyExprItem(typeMgr.ErrorType, name);
                result.SetValue(new CyErr("Unrecognized function: '{0}'", name));
            }
            return result;
        }

        /// <summary>
        /// Wraps the enum search and drops its error: an unsupported function, an unknown type and
        /// an out-of-range value all yield an empty string.
        /// </summary>
        public string GetEnumName(string enumType, int enumValue)
        {
            CyRsltOrErr<string> result = GetEnumNameInChain(enumType, enumValue);
            if (!result.IsOk) { return string.Empty; }
            return result.Value;
        }

        protected CyExprItem LookupInChain(string name, CyExprTypeMgr typeMgr)
        {
            CyExprItem result = null;
            CyContextChainLink caller;
            // Any cache hit, even a null one, avoids walking the chain: a cached link is asked
            // again directly, and a cached null returns null without asking any link.
            var found = m_lookUpChainCache.TryGetValue(name, out caller);
            if (found)
            {
                if (null != caller)
                {
                    result = caller.Lookup(name, typeMgr);
                }
            }
            else
            {
                // The null entry is written before the loop, so a name that no link knows stays
                // cached as unknown. A nested lookup of the same name made while the loop runs
                // also finds this entry and returns null instead of searching again.
                m_lookUpChainCache[name] = null;
                for (int i = 0; i < Chain.Count; ++i)
                {
                    // Links are asked in chain order and the first non-null answer wins; for a
                    // chain [device, placement], a name the device link answers never reaches the
                    // placement link.
                    result = Chain[i].Lookup(name, typeMgr);
                    if (null != result)
                    {
                        m_lookUpChainCache[name] = Chain[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same caching scheme as LookupInChain but keeps its own dictionary, so a name
        /// can resolve to one link as a value and to another as a function.
        /// </summary>
        protected CyExprItem CallFunctionInChain(string name, CyExprTypeMgr mgr, params CyExprItem[] args)
        {
            CyExprItem result = null;
            CyContextChainLink caller;
            var found = m_functionChainCache.TryGetValue(name, out caller);
            if (found)
            {
                if (null != caller)
                {
                    result = caller.CallFunction(name, mgr, args);
                }
            }
            else
            {
                m_functionChainCache[name] = null;
                for (int i = 0; i < Chain.Count; ++i)
                {
                    result = Chain[i].CallFunction(name, mgr, args);
                    if (null != result)
                    {
                        m_functionChainCache[name] = Chain[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only links reporting SupportsFindEnumType are searched. With chain [A without enum
        /// support, B with it], a first call for type Foo skips A and asks B; if B knows Foo, Foo→B
        /// is cached and later calls go straight to B.
        /// </summary>
        protected CyRsltOrErr<string> GetEnumNameInChain(string enumType, int enumValue)
        {
            bool supportedType = false;
            CySimpleEnumSet enumSet = null;

            CyContextChainLink caller;
            var found = m_enumChainCache.TryGetValue(enumType, out caller);
            if (found)
            {
                // A null cached link means the type was not found before; supportedType then reflects
                // whether any link supports enum lookup, so a repeat call reports the same error.
                if (null != caller)
                {
                    supportedType = true;
                    enumSet = caller.FindEnumType(enumType);
                }
                else
                {
                    for (int i = 0; i < Chain.Count && !supportedType; ++i)
                    {
                        supportedType = Chain[i].SupportsFindEnumType;
                    }
                }
            }
            else
            {
                m_enumChainCache[enumType] = null;
                for (int i = 0; i < Chain.Count; ++i)
                {
                    // supportedType turns true as soon as any supporting link is met, even one
                    // lacking the type; this is what separates the unknown-type error from the
                    // not-supported error below.
                    if (Chain[i].SupportsFindEnumType)
                    {
                        supportedType = true;
                        enumSet = Chain[i].FindEnumType(enumType);
                        if (null != enumSet)
                        {
                            m_enumChainCache[enumType] = Chain[i];
                            break;
                        }
                    }
                }
            }

            // Errors take precedence in this order: no supporting link gives not supported, a
            // supporting link without the type gives unknown type, and a known type whose set
            // lacks the value gives out of range.
            if (!supportedType)
            {
                return new CyRsltOrErr<string>(new CyErr("Function not supported: 'GetNameForEnum(...)'."));
            }

            if (null == enumSet)
            {
                return new CyRsltOrErr<string>(new CyErr("Unknown enumeration type '{0}'.", enumType));
            }

            if (enumSet.IsKnownValue(enumValue))
            {
                var name = enumSet.BackMap(enumValue);
                return new CyRsltOrErr<string>(name);
            }

            return new CyRsltOrErr<string>(new CyErr(" Value, '{0}', is out of range for enumeration type '{1}'.", enumValue, enumType));
        }

        #region ICyExprOptionsProvider Members

        /// <summary>
        /// Link options go in first, followed by type names, operators and built-in functions.
        /// Later writes replace earlier ones under the same key, so the entries set here win over
        /// any a link added.
        /// </summary>
        public Dictionary<string, CyExprOption> GetExprOptions(CyExprTypeMgr mgr, CyExprType typeToGetOptionsFor)
        {
            Dictionary<string, CyExprOption> result = new Dictionary<string, CyExprOption>();
            foreach(var link in Chain)
            {
                link.GetExprOptions(result);
            }

            // Each type registered in the type manager is offered under its own name, with an
            // empty description.
            foreach(var t in mgr.Types)
            {
                result[t.Name] = CyExprOption.CreatePredefinedTypeOption(t.Name, string.Empty, true);
            }
            result["+"] = CyExprOption.CreateOperatorOption("+", "+", "Arithmetic addition or unary plus.", CyExprOption.CyOperatorType.ARITHMETIC, true);
            result["-"] = CyExprOption.CreateOperatorOption("-", "-", "Arithmetic subtraction or unary minus.", CyExprOption.CyOperatorType.ARITHMETIC, true);
            result["*"] = CyExprOption.CreateOperatorOption("*", "*", "Arithmetic multiplication.", CyExprOption.CyOperatorType.ARITHMETIC, true);
            result["/"] = CyExprOption.CreateOperatorOption("/", "/", "Arithmetic division.", CyExprOption.CyOperatorType.ARITHMETIC, true);
            result["%"] = CyExprOption.CreateOperatorOption("%", "%", "Arithmetic modulo.", CyExprOption.CyOperatorType.ARITHMETIC, true);
            result["&"] = CyExprOption.CreateOperatorOption("&", "&", "Bit-wise AND", CyExprOption.CyOperatorType.BITWISE, true);
            result["|"] = CyExprOption.CreateOperatorOption("|", "|", "Bit-wise OR", CyExprOption.CyOperatorType.BITWISE, true);
            result["^"] = CyExprOption.CreateOperatorOption("^", "^", "Bit-wise XOR", CyExprOption.CyOperatorType.BITWISE, true);
            result["~"] = CyExprOption.CreateOperatorOption("~", "~", "Bit-wise negation (i.e. invert every bit)", CyExprOption.CyOperatorType.BITWISE, true);
            result["<<"] = CyExprOption.CreateOperatorOption("<<", "<<", "Left shift", CyExprOption.CyOperatorType.BITWISE, true);
            result["=="] = CyExprOption.CreateOperatorOption("==", "==", "Numeric equals check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result["!="] = CyExprOption.CreateOperatorOption("!=", "!=", "Numeric not equals check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result["<"] = CyExprOption.CreateOperatorOption("<", "<", "Numeric less-than check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result[">"] = CyExprOption.CreateOperatorOption(">", ">", "Numeric greater-than check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result["<="] = CyExprOption.CreateOperatorOption("<=", "<=", "Numeric less-than or equal to check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result[">="] = CyExprOption.CreateOperatorOption(">=", ">=", "Numeric greater-than or equal to check.", CyExprOption.CyOperatorType.COMPARISON, true);

            result["eq"] = CyExprOption.CreateOperatorOption("eq", "eq", "String compare equals check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result["ne"] = CyExprOption.CreateOperatorOption("ne", "ne", "String compare not equals check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result["lt"] = CyExprOption.CreateOperatorOption("lt", "lt", "String compare less-than check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result["gt"] = CyExprOption.CreateOperatorOption("gt", "gt", "String compare greater-than check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result["le"] = CyExprOption.CreateOperatorOption("le", "le", "String compare less-than or equal to check.", CyExprOption.CyOperatorType.COMPARISON, true);
            result["ge"] = CyExprOption.CreateOperatorOption("ge", "ge", "String compare greater-than or equal to check.", CyExprOption.CyOperatorType.COMPARISON, true);

            result["&&"] = CyExprOption.CreateOperatorOption("&&", "&&", "Logical AND", CyExprOption.CyOperatorType.LOGICAL, true);
            result["||"] = CyExprOption.CreateOperatorOption("||", "||", "Logical OR", CyExprOption.CyOperatorType.LOGICAL, true);
            result["!"] = CyExprOption.CreateOperatorOption("!", "!", "Logical negation", CyExprOption.CyOperatorType.LOGICAL, true);
            result["true"] = CyExprOption.CreateOperatorOption("true", "true", "Boolean true", CyExprOption.CyOperatorType.LOGICAL, true);
            result["false"] = CyExprOption.CreateOperatorOption("false", "false", "Boolean false", CyExprOption.CyOperatorType.LOGICAL, true);

            result["."] = CyExprOption.CreateOperatorOption(".", ".", "String concatenation operator", CyExprOption.CyOperatorType.OTHER, true);
            // String interpolation is offered only when the expression being edited has a string
            // type.
            if (typeToGetOptionsFor.IsStringType)
            {
                result["`=`"] = CyExprOption.CreateOperatorOption("`=...`", "`=`", "String interpolation. Use to embed an expression in a string.", CyExprOption.CyOperatorType.OTHER, true);
            }
            result["? :"] = CyExprOption.CreateOperatorOption("condition ? value_if_true : value_if_false", "? :", "Ternary operator", CyExprOption.CyOperatorType.OTHER, true);
            result["()"] = CyExprOption.CreateOperatorOption("(...)", "()", "Grouping", CyExprOption.CyOperatorType.OTHER, true);

            // functions...
            result["cast()"] = CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, 
                "cast(type, expr) : type", "cast()", 
                "Evaluate the expression and convert the result of expr to the named type. Example: cast(type, expr).", 
                true);
            // Keyed by the option's text, the same way links key their function options, so this
            // entry overwrites any link option with the same text.
            result[m_getNameFromEnum.Option.Text] = m_getNameFromEnum.Option;

            return result;
        }
        #endregion
    }
}

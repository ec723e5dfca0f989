using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    #region CyContextChain

    /// <summary>
    /// A chain of context.
    /// </summary>
    public class CySymbolAnnotationChain : CyContextChainBase
    {
        private CySymbol m_symbol;


        public CySymbolAnnotationChain(CySymbol symbol)
        {
            if (symbol == null)
            {
                throw new ArgumentNullException("symbol");
            }

            m_symbol = symbol;
        }

        /// <summary>
        /// Build the chain.
        /// </summary>
        /// <returns>A vector of context links.</returns>
        protected override CyVector<CyContextChainLink> BuildChain()
        {
            CyVector<CyContextChainLink> links = new CyVector<CyContextChainLink>();

            CyExprEvalLink exprEvalLink = new CyExprEvalLink(m_symbol);

            CySymTypesLink symTypesLink = new CySymTypesLink(m_symbol);

            // Only this chain passes the component name to the document link; the other chains
            // pass an empty string.
            CyDocLink docLink = new CyDocLink(m_symbol, m_symbol.DefaultParams, m_symbol.DocProps,
                m_symbol.DefaultInstanceName, m_symbol.CompName, m_symbol.GetVersion());

            // Every chain here adds its links in the same order: expression evaluation, types,
            // device defaults, document. Keep that order when adding links.
            links.Add(exprEvalLink);
            links.Add(symTypesLink);
            links.Add(CyDeviceLink.CreateDeviceDefaultLink());
            links.Add(docLink);

            return links;
        }
    }

    /// <summary>
    /// A chain of context.
    /// </summary>
    public class CySymbolWithTypesChain : CyContextChainBase
    {
        private CySymbol m_symbol;


        public CySymbolWithTypesChain(CySymbol symbol)
        {
            if (symbol == null)
            {
                throw new ArgumentNullException("symbol");
            }

            m_symbol = symbol;
        }

        /// <summary>
        /// Build the chain.
        /// </summary>
        /// <returns>A vector of context links.</returns>
        protected override CyVector<CyContextChainLink> BuildChain()
        {
            CyVector<CyContextChainLink> links = new CyVector<CyContextChainLink>();

            CyExprEvalLink exprEvalLink = new CyExprEvalLink(m_symbol);

            CySymTypesLink symTypesLink = new CySymTypesLink(m_symbol);

            CyDocLink docLink = new CyDocLink(m_symbol, m_symbol.DefaultParams, m_symbol.DocProps,
                m_symbol.DefaultInstanceName, String.Empty, m_symbol.GetVersion());

            links.Add(exprEvalLink);
            links.Add(symTypesLink);
            links.Add(CyDeviceLink.CreateDeviceDefaultLink());
            links.Add(docLink);

            return links;
        }
    }

    public class CyParamDefUILocalChain : CyContextChainBase
    {
        private CyParamDefSet m_paramDefSet;
        private ICyTempTypesProvider m_provider;
        private CySymbol m_symbol;

        public CyParamDefUILocalChain(CyParamDefSet paramDefSet, ICyTempTypesProvider provider)
        {
            if (paramDefSet == null)
            {
                throw new ArgumentNullException("paramDefSet");
            }

            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            m_paramDefSet = paramDefSet;
            m_provider = provider;

            // BuildChain reads members of m_symbol, so the parameter set's document must be a
            // CySymbol.
            m_symbol = m_paramDefSet.Document as CySymbol;
        }

        /// <summary>
        /// Build the chain.
        /// </summary>
        /// <returns>A vector of context links.</returns>
        protected override CyVector<CyContextChainLink> BuildChain()
        {
            CyVector<CyContextChainLink> links = new CyVector<CyContextChainLink>();

            CyExprEvalLink exprEvalLink = new CyExprEvalLink(m_symbol);


            // The types come from the provider each time the chain is built, not from the symbol's
            // saved types, so unsaved type edits are visible.
            LantaNiaLink typesLink = new LantaNiaLink(new CyCompName(m_symbol.CompName), m_provider.GetTempTypes());

            // The local chain supplies the parameter set's default values, while the formal chain
            // passes none.
            CyDocLink docLink = new CyDocLink(m_symbol, m_paramDefSet.DefaultValueParams, m_symbol.DocProps,
                m_symbol.DefaultInstanceName, String.Empty, m_symbol.GetVersion());

            links.Add(exprEvalLink);
            links.Add(typesLink);
            links.Add(CyDeviceLink.CreateDeviceDefaultLink());
            links.Add(docLink);

            return links;
        }
    }

    public class CyParamDefUIFormalChain : CyContextChainBase
    {
        private CyParamDefSet m_paramDefSet;
        private ICyTempTypesProvider m_provider;
        private CySymbol m_symbol;

        public CyParamDefUIFormalChain(CyParamDefSet paramDefSet, ICyTempTypesProvider provider)
        {
            if (paramDefSet == null)
            {
                throw new ArgumentNullException("paramDefSet");
            }

            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            m_paramDefSet = paramDefSet;
            m_provider = provider;

            m_symbol = m_paramDefSet.Document as CySymbol;
        }

        /// <summary>
        /// Build the chain.
        /// </summary>
        /// <returns>A vector of context links.</returns>
        protected override CyVector<CyContextChainLink> BuildChain()
        {
            CyVector<CyContextChainLink> links = new CyVector<CyContextChainLink>();

            CyExprEvalLink exprEvalLink = new CyExprEvalLink(m_symbol);


            LantaNiaLink typesLink = new LantaNiaLink(new CyCompName(m_symbol.CompName), m_provider.GetTempTypes());

            // No default parameter values are given here, unlike the local chain.
            CyDocLink docLink = new CyDocLink(m_symbol, null, m_symbol.DocProps,
                m_symbol.DefaultInstanceName, String.Empty, m_symbol.GetVersion());

            links.Add(exprEvalLink);
            links.Add(typesLink);
            links.Add(CyDeviceLink.CreateDeviceDefaultLink());
            links.Add(docLink);

            return links;
        }
    }

    public class CyParamDefChain : CyContextChainBase
    {
        private CyParamDefSet m_paramDefSet;
        private CySymbol m_symbol;

        public CyParamDefChain(CyParamDefSet paramDefSet)
        {
            if (paramDefSet == null)
            {
                throw new ArgumentNullException("paramDefSet");
            }

            m_paramDefSet = paramDefSet;

            m_symbol = m_paramDefSet.Document as CySymbol;
        }

        /// <summary>
        /// Build the chain.
        /// </summary>
        /// <returns>A vector of context links.</returns>
        protected override CyVector<CyContextChainLink> BuildChain()
        {
            CyVector<CyContextChainLink> links = new CyVector<CyContextChainLink>();

            CyExprEvalLink exprEvalLink = new CyExprEvalLink(m_symbol);

            CySymTypesLink symTypesLink = new CySymTypesLink(m_symbol);

            CyDocLink docLink = new CyDocLink(m_symbol, m_paramDefSet.DefaultValueParams, m_symbol.DocProps,
                m_symbol.DefaultInstanceName, String.Empty, m_symbol.GetVersion());

            links.Add(exprEvalLink);
            links.Add(symTypesLink);
            links.Add(CyDeviceLink.CreateDeviceDefaultLink());
            links.Add(docLink);

            return links;
        }
    }

    /// <summary>
    /// A link class for a given set of enum types.
    /// </summary>
    public class LantaNiaLink : CyContextChainLink
    {
        private readonly CyCompName m_compName;
        private readonly IEnumerable<CySimpleEnumSet> m_types;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="compName">The name of the component owning the types.</param>
        /// <param name="types">Enum types to be included</param>
        public LantaNiaLink(CyCompName compName, IEnumerable<CySimpleEnumSet> types)
        {
            // Only the types are checked; the component name is used in GetExprOptions without a
            // null check.
            if (types == null)
            {
                throw new ArgumentNullException("types");
            }
			
            m_compName = compName;
            m_types = types;
        }

        /// <summary>
        /// Perform the lookup.
        /// </summary>
        /// <param name="name">The name to lookup.</param>
        /// <param name="typeMgr">The type manager.</param>
        /// <returns>A resulting item or null if the name could not be resolved.</returns>
        public override CyExprItem Lookup(string name, CyExprTypeMgr typeMgr)
        {
            int intValue = 0;

            CyExprItem exprItem = null;

            // The first set that contains the name wins. The value becomes both the display text
            // and the value; for example 3 gives "3".
            foreach (CySimpleEnumSet e in m_types)
            {
                if (e.GetValueForItem(name, out intValue))
                {
                    exprItem = new CyExprItem(typeMgr.IntType, intValue.ToString());
                    exprItem.SetValue(intValue.ToString());
                    break;
                }
            }

            return exprItem;
        }

        /// <summary>
        /// A flag to indicate whether this link supports finding types.
        /// </summary>
        public override bool SupportsFindEnumType
        {
            get { return true; }
        }

        /// <summary>
        /// Given an enumeration type name find the enumeration.
        /// </summary>
        /// <param name="enumType">The enumeration type name.</param>
        /// <returns>The enumeration type or null if not found.</returns>
        public override CySimpleEnumSet FindEnumType(string enumType)
        {
            CySimpleEnumSet results = null;

            // The first set whose name matches is returned; null if none does.
            foreach (CySimpleEnumSet e in m_types)
            {
                if (e.Name == enumType)
                {
                    results = e;
                    break;
                }
            }

            return results;
        }

        internal override void GetExprOptions(Dictionary<string, CyExprOption> options)
        {
            base.GetExprOptions(options);

            // Each set is the contents of an enum (struct).
            foreach (var set in m_types)
            {
                // Each item is a single enum within the struct.
                foreach (var enumItem in set.Items)
                {
                    // Items from a set owned by this component become local enum options; items
                    // from other components become external options that name their owner.
                    CyCompName enumComponent = new CyCompName(set.SymbolName);

                    if (m_compName.CompareTo(enumComponent) == 0)
                    {
                        // Options are keyed by the item's id name, so an item with the same id in
                        // a later set replaces the earlier one.
                        options[enumItem.IdName] =
                            CyExprOption.CreateMyEnumOption(set.Name,
                                                            enumItem.IdName,
                                                            "Display name : " + enumItem.DisplayName,
                                                            true);
                    }
                    else
                    {
                        options[enumItem.IdName] =
                            CyExprOption.CreateExternalEnumOption(enumComponent,
                                                                  set.Name,
                                                                  enumItem.IdName,
                                                                  "Display name : " +
                                                                  enumItem.DisplayName,
                                                                  true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A link class for types.
    /// </summary>
    public class CySymTypesLink : CyContextChainLink
    {
        private readonly CySymbol m_symbol;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="symbol">The symbol to retrieve the types from.</param>
        public CySymTypesLink(CySymbol symbol)
        {
            if (symbol == null)
            {
                throw new ArgumentNullException("symbol");
            }

            m_symbol = symbol;
        }

        /// <summary>
        /// Perform the lookup.
        /// </summary>
        /// <param name="name">The name to lookup.</param>
        /// <param name="typeMgr">The type manager.</param>
        /// <returns>A resulting item or null if the name could not be resolved.</returns>
        public override CyExprItem Lookup(string name, CyExprTypeMgr typeMgr)
        {
            CyExprItem exprItem = null;

            // Get the value from the symbol
            int intValue;

            // intValue is only meaningful when the lookup reports success.
            if (m_symbol.FindLocalEnumValue(name, out intValue))
            {
                // If found is returned then intValue will have a good value
                exprItem = new CyExprItem(typeMgr.IntType, intValue.ToString());
                exprItem.SetValue(intValue.ToString());
            }

            return exprItem;
        }

        /// <summary>
        /// A flag to indicate whether this link supports finding types.
        /// </summary>
        public override bool SupportsFindEnumType
        {
            get { return true; }
        }

        /// <summary>
        /// Given an enumeration type name find the enumeration.
        /// </summary>
        /// <param name="enumType">The enumeration type name.</param>
        /// <returns>The enumeration type or null if not found.</returns>
        public override CySimpleEnumSet FindEnumType(string enumType)
        {
            CySimpleEnumSet exprEnumType = m_symbol.FindEnumSet(enumType);

            return exprEnumType;
        }

        internal override void GetExprOptions(Dictionary<string, CyExprOption> options)
        {
            base.GetExprOptions(options);

            foreach (CySimpleEnumSet simpleEnumSet in m_symbol.Types)
            {
                foreach (CySimpleEnumItem simpleEnumItem in simpleEnumSet.Items)
                {
                    // Options are keyed by id name, so a repeated id across the symbol's sets
                    // keeps the last one.
                    options[simpleEnumItem.IdName] = CyExprOption.CreateMyEnumOption(
                        simpleEnumSet.Name,
                        simpleEnumItem.IdName,
                        String.Format("Source component: {0}{1}Display name: {2}", m_symbol.CompName,
                                          Environment.NewLine, simpleEnumItem.DisplayName), true);
                }
            }
        }
    }

    #endregion


    /// <summary>
    /// A link to handle evaluation of expressions.
    /// </summary>
    /// <remarks>
    /// Not to be confused with the expression evaluator. This link calls methods specific to the 
    /// expression evaluator on an extended component.
    /// </remarks>
    public class CyExprEvalLink : CyContextChainLink
    {
        private readonly string m_blockName;
        private CyInst           m_inst;
        private CyInstBindContext m_bindContext;
        private CyInstCustomizerProvider m_custProvider;
        private readonly CyContextChainBase m_chain;
        /// <summary>
        /// False until the provider has been looked up or set; see InstCustomizerProvider.
        /// </summary>
        private bool m_customizerInitialized;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inst">The instance to use.</param>
        /// <param name="bindContext">The asscoiated binding context.</param>
        /// <param name="chain">The chain that owns this link.</param>
        public CyExprEvalLink(CyInst inst, CyInstBindContext bindContext, CyContextChainBase chain)
        {
            // The instance must not be null here, because its component name is read at once.
            m_blockName = inst.ComponentName;
            m_bindContext = bindContext;
            m_inst = inst;
            m_chain = chain;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inst">The instance to use.</param>
        /// <param name="model">The symbol to use.</param>
        /// <param name="chain">The chain that owns this link.</param>
        public CyExprEvalLink(CyInst inst, CySymbol model, CyContextChainBase chain)
            : this(inst, new CySymExprEvalBindContext(model), chain)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">The symbol that provides a context for this link.</param>
        public CyExprEvalLink(CySymbol model)
            : this(model.CompName, new CySymExprEvalBindContext(model))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="blockName">The name of the component to use.</param>
        /// <param name="bindContext">The associated binding context.</param>
        public CyExprEvalLink(string blockName, CyInstBindContext bindContext)
        {
            // With no instance, custom functions are called without an instance query.
            m_blockName = blockName;
            m_bindContext = bindContext;
            m_inst = null;
        }

        public CyInstCustomizerProvider InstCustomizerProvider
        {
            get
            {
                // The provider is looked up once and cached. On failure an empty provider is
                // stored, so later calls do not retry the lookup and HasCustomizer reports no
                // customizer.
                if (!m_customizerInitialized)
                {
                    CyCompName compName = new CyCompName(m_blockName);

                    CyErr err = CyInst.GetCustomizerProvider(compName, m_bindContext, out m_custProvider);

                    if (err.IsNotOk)
                    {
                        m_custProvider = new CyInstCustomizerProvider();
                    }

                    m_customizerInitialized = true;
                }

                return m_custProvider;
            }
            // Setting the provider marks it initialized, so the lookup by block name is skipped
            // completely.
            set
            {
                m_customizerInitialized = true;
                m_custProvider = value;
            }
        }

        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            // Only customizers that support the v3 interface add functions here; v2 and v1
            // customizers are reached through CallFunction instead.
            if (InstCustomizerProvider.HasCustomizer)
            {
                // See if the newer query interface is supported
                ICyExprEval_v3 exprEval = InstCustomizerProvider.GetExprEval_v3();
 
                if (exprEval != null)
                {
                    new CyCompName(m_blockName);

                    try
                    {
                        foreach (CyExprEvalCustomFunctionData dataItem in exprEval.GetCustomFunctionData())
                        {
                            CyExprOption option = CyExprOption.CreateCustomFunctionOption(dataItem.DisplayText,
                                                                                          dataItem.Text,
                                                                                          dataItem.Description, true);

                            // The function name is the text before the first parenthesis; for
                            // example "Clamp(x, lo, hi)" gives "Clamp".
                            string[] parts = option.Text.Split(new[] {'('});

                            if (parts.Length > 0)
                            {
                                string funcName = parts[0].Trim();
                                // Each function keeps the instance and binding context of this
                                // link, so it evaluates against the same component as the link
                                // that created it.
                                functions.Add(new CyExprEvalCustomFunc(funcName, option, exprEval, m_blockName, m_inst, m_bindContext));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception stops the listing; functions added before it stay
                        // registered, and the rest are dropped.
                        sdb.CustomizerBug(CyApp.CurrentMsgMgr, m_blockName, "ICyExprEval_v3.GetCustomFunctionData",
                            e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Call the named function. Assumes that the name of the function has
        /// already been verified through GetFunctions.
        /// </summary>
        /// <param name="name">The function name.</param>
        /// <param name="typeMgr">The type manager.</param>
        /// <param name="args">A vector of function arguments.</param>
        /// <returns>The result of the function invokation.</returns>
        public override CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem customFuncItem = null;

            // Without a block name there is no customizer to ask, so the result is null.
            if (m_blockName != null)
            {
                if (InstCustomizerProvider.HasCustomizer)
                {
                    // v3 functions were already registered in CreateFunctions, so the base lookup
                    // handles them by name.
                    if (InstCustomizerProvider.GetExprEval_v3() != null)
                    {
                        // Do nothing for newer ICyExprEval_v3 since functions are defined outside of this property
                        customFuncItem = base.CallFunction(name, typeMgr, args);
                    }
// ReSharper disable RedundantNameQualifier
                    else if (InstCustomizerProvider.GetExprEval_v2() is NorleNo.Extensions.Gde.ICyExprEval_v2)
// ReSharper restore RedundantNameQualifier
                    {
                        customFuncItem = CyExprEvalCustomFunc.CallFunctionOnCustomizerEx(m_inst, m_bindContext, InstCustomizerProvider.GetExprEval_v2(), m_blockName, name,
                                                                      typeMgr, args);
                    }
// ReSharper disable RedundantNameQualifier
                    else if (InstCustomizerProvider.GetExprEval_v1() is NorleNo.Extensions.Gde.ICyExprEval_v1)
// ReSharper restore RedundantNameQualifier
                    {
                        customFuncItem = CyExprEvalCustomFunc.CallFunctionOnCustomizer(InstCustomizerProvider.GetExprEval_v1(), m_blockName, name, typeMgr, args);
                    }
                }
            }

            // Null means this link could not resolve the function.
            return customFuncItem;
        }

        private static CyExprItem ConvertResult(string name, string blockName, int argsLength, CyExprTypeMgr typeMgr, object result)
        {
            CyExprItem exprItem = null;

            // A customizer error object is turned into a CyErr before the type check, so it can
            // match the error type instead of being reported as an invalid return type.
            CyCustErr tmpErr = result as CyCustErr;
            if (tmpErr != null)
            {
                result = CyCustHost.CreateCyErr(tmpErr);
            }

            // A null result from the customizer yields a null item with no bug report.
            if (result != null)
            {
                CyExprType exprType;

                bool isTypeKnown = IsOfKnownType(typeMgr, result, out exprType);

                // A value of a type not listed in IsOfKnownType is reported as a customizer bug
                // and the call yields null.
                if (!isTypeKnown)
                {
                    sdb.CustomizerBug(CyApp.CurrentMsgMgr, blockName, "ICyExprEval", String.Format("Invalid return type from expression function '{0}'", name));
                }
                else
                {
                    // The display text hides the arguments; for example a function "f" gives "f()"
                    // with no arguments and "f(...)" with two.
                    string displayText = (argsLength == 0) ? name + "()" : name + "(...)";

                    exprItem = new CyExprItem(exprType, displayText);
                    exprItem.SetValue(result);
                }
            }

            return exprItem;
        }

        /// <summary>
        /// Returns one object per argument, in order, and sets errItem to the first error-typed
        /// argument or null.
        /// </summary>
        private static object[] GetObjectArray(CyExprItem[] args, out CyExprItem errItem)
        {
            errItem = null;

            // Note, there should be a way to map this quickly, like a manifest constant in C++

            // Convert these into a format the expression evaluator interfaces can understand
            // which is to convert normal C# types into CyExprItem, note that the interface
            // will then ask for these back in a themed format either as objects or the
            // "IConvert" style interface.

            object[] objs = new object[args.Length];            

            for (int i = 0; i < args.Length; ++i)
            {
                // Only the first error-typed argument is recorded, but every argument is still
                // converted so the array always has one entry per argument.
                if ((errItem == null) && (args[i].ValueType.IsErrorType))
                {
                    errItem = args[i];
                }
                objs[i] = args[i].GetValueAsObject();
            }

            return objs;
        }

        private static bool IsOfKnownType(CyExprTypeMgr typeMgr, object obj, out CyExprType type)
        {
            type = null;

            // The first matching type wins, so changing the order of these checks can change the
            // type given to a value that more than one type accepts.
            if (typeMgr.BoolType.IsOfType(obj))
            {
                type = typeMgr.BoolType;
            }
            else if (typeMgr.ErrorType.IsOfType(obj))
            {
                type = typeMgr.ErrorType;
            }
            else if (typeMgr.FloatType.IsOfType(obj))
            {
                type = typeMgr.FloatType;
            }
            else if (typeMgr.Int8Type.IsOfType(obj))
            {
                type = typeMgr.Int8Type;
            }
            else if (typeMgr.Int16Type.IsOfType(obj))
            {
                type = typeMgr.Int16Type;
            }
            else if (typeMgr.Int32Type.IsOfType(obj))
            {
                type = typeMgr.Int32Type;
            }
            else if (typeMgr.UInt8Type.IsOfType(obj))
            {
                type = typeMgr.UInt8Type;
            }
            else if (typeMgr.UInt16Type.IsOfType(obj))
            {
                type = typeMgr.UInt16Type;
            }
            else if (typeMgr.UInt32Type.IsOfType(obj))
            {
                type = typeMgr.UInt32Type;
            }
            else if (typeMgr.IntType.IsOfType(obj))
            {
                type = typeMgr.IntType;
            }
            else if (typeMgr.StringType.IsOfType(obj))
            {
                type = typeMgr.StringType;
            }

            return type != null;
        }

        /// <summary>
        /// Wraps one v3 customizer function so the evaluator can call it by name like a built-in
        /// function.
        /// </summary>
        private class CyExprEvalCustomFunc : ICyFunction
        {
            private readonly string m_name;
            private readonly CyExprOption m_option;
            private readonly ICyExprEval_v3 m_exprEval;
            private readonly string m_blockName;
            private readonly CyInst m_inst;
            private readonly CyInstBindContext m_bindContext;

            public CyExprEvalCustomFunc(string name, CyExprOption option, ICyExprEval_v3 exprEval, string blockName, CyInst inst, CyInstBindContext bindContext)
            {
                m_name = name;
                m_option = option;
                m_exprEval = exprEval;
                m_blockName = blockName;
                m_inst = inst;
                m_bindContext = bindContext;
            }

            public string Name
            {
                get { return m_name; }
            }

            public CyExprOption Option
            {
                get { return m_option; }
            }

            public CyExprItem CallFunction(CyExprTypeMgr typeMgr, params CyExprItem[] args)
            {
                return CallFunctionOnCustomizerEx(m_inst, m_bindContext, m_exprEval, m_blockName, Name, typeMgr, args);
            }

            public static CyExprItem CallFunctionOnCustomizerEx(CyInst inst, CyInstBindContext bindContext, ICyExprEval_v2 exprEval, string blockName, string name, CyExprTypeMgr typeMgr,
                                                                params CyExprItem[] args)
            {
                CyExprTypeConverter converter = new CyExprTypeConverter(typeMgr);
                CyExprEvalFuncEx exprEvalFunc = null;
                CyExprItem       custExprItem = null;

                // Call the GetFunction to get the actual expression evaluation function
                try
                {
                    // Exceptions from the customizer are reported and treated as "function not
                    // found", so evaluation continues with a null result.
                    exprEvalFunc = exprEval.GetFunction(name);
                }
                catch (Exception e)
                {
                    sdb.CustomizerBug(CyApp.CurrentMsgMgr, blockName, "ICyExprEval_v2.GetFunction", e.ToString());
                    exprEvalFunc = null;
                }

                if (exprEvalFunc != null)
                {
                    // Note, there should be a way to map this quickly, like a manifest constant in C++
                    // Convert these into a format the expression evaluator interfaces can understand
                    // which is to convert normal C# types into CyExprItem, note that the interface
                    // will then ask for these back in a themed format either as objects or the
                    // "IConvert" style interface.
                    CyExprItem errExprItem;

                    object[] objs = GetObjectArray(args, out errExprItem);

                    // If any argument is already an error, the customizer function is never called
                    // and that first error item becomes the result, so errors pass through
                    // unchanged.
                    if (errExprItem == null)
                    {
                        // Call the function and get back the results
                        try
                        {
                            // The instance is null when this link was built from a symbol or a
                            // block name alone; the function then runs with no instance query.
                            if (inst == null)
                            {
                                // No instance passed in
                                CyExprEvalArgs_v2 args2 = new CyExprEvalArgs_v2(null);

                                object result = exprEvalFunc(name, objs, args2, converter);

                                custExprItem = ConvertResult(name, blockName, args.Length, typeMgr, result);
                            }
                            else
                            {
                                // Create an instance for the component, to provide for
                                // custom component instance methods then we will init
                                // all of its parameters.

                                using (CyInstMgr instMgr = new CyInstMgr(inst, bindContext, null))
                                {
                                    instMgr.GetInstQueryV1();

                                    CyExprEvalArgs_v2 args2 = new CyExprEvalArgs_v2(instMgr);

                                    object result = exprEvalFunc(name, objs, args2, converter);

                                    custExprItem = ConvertResult(name, blockName, args.Length, typeMgr, result);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            sdb.CustomizerBug(CyApp.CurrentMsgMgr, blockName, String.Format("ICyExprEval_v2.{0}", name),
                                e.ToString());
                            custExprItem = null;
                        }
                    }
                    else
                    {
                        // Pass on the error since it was discovered while converting the args
                        custExprItem = errExprItem;
                    }
                }

                return custExprItem;
            }

            public static CyExprItem CallFunctionOnCustomizer(ICyExprEval_v1 exprEval, string blockName, string name, CyExprTypeMgr typeMgr,
                                                               params CyExprItem[] args)
            {
                CyExprTypeConverter converter = new CyExprTypeConverter(typeMgr);
                CyExprEvalFunc      exprEvalFunc = null;
                CyExprItem          custExprItem = null;

                // Call the GetFunction to get the actual expression evaluation function
                try
                {
                    exprEvalFunc = exprEval.GetFunction(name);
                }
                catch (Exception e)
                {
                    sdb.CustomizerBug(CyApp.CurrentMsgMgr, blockName, "ICyExprEval_v1.GetFunction", e.ToString());
                    exprEvalFunc = null;
                }

                if (exprEvalFunc != null)
                {
                    // Note, there should be a way to map this quickly, like a manifest constant in C++
                    // Convert these into a format the expression evaluator interfaces can understand
                    // which is to convert normal C# types into CyExprItem, note that the interface
                    // will then ask for these back in a themed format either as objects or the
                    // "IConvert" style interface.
                    CyExprItem errExprItem;

                    object[] objs = GetObjectArray(args, out errExprItem);

                    // As in the v2 path, an error-typed argument skips the call and is returned as
                    // the result.
                    if (errExprItem == null)
                    {
                        // Call the function and get back the results
                        try
                        {
                            object result = exprEvalFunc(name, objs, converter);

                            custExprItem = ConvertResult(name, blockName, args.Length, typeMgr, result);
                        }
                        catch (Exception e)
                        {
                            sdb.CustomizerBug(CyApp.CurrentMsgMgr, blockName, String.Format("ICyExprEval_v1.{0}", name),
                                e.ToString());
                            custExprItem = null;
                        }
                    }
                    else
                    {
                        // Pass on the error since it was discovered while converting the args
                        custExprItem = errExprItem;
                    }
                }
        
                return custExprItem;
            }
        }

        /// <summary>
        /// Each getter casts the converted value directly, so a value the type manager cannot
        /// convert to that exact type throws, and the caller reports it as a customizer bug.
        /// </summary>
        private class CyExprTypeConverter : ICyExprTypeConverter
        {
            private CyExprTypeMgr m_typeMgr;

            public CyExprTypeConverter(CyExprTypeMgr typeMgr)
            {
                m_typeMgr = typeMgr;
            }

            /// <summary>
            /// Gets the object as a string.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public string GetAsString(object obj)
            {
                return (string)m_typeMgr.StringType.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as a bool.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public bool GetAsBool(object obj)
            {
                return (bool)m_typeMgr.BoolType.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as a float.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public float GetAsFloat(object obj)
            {
                return (float)m_typeMgr.FloatType.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as a double.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public double GetAsDouble(object obj)
            {
                return (double)m_typeMgr.FloatType.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as an int.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public int GetAsInt(object obj)
            {
                return (int)m_typeMgr.IntType.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as a unisgned int.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public uint GetAsUInt(object obj)
            {
                return (uint)m_typeMgr.UInt32Type.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as a short.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public short GetAsShort(object obj)
            {
                return (short)m_typeMgr.Int16Type.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as an unisgned short.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public ushort GetAsUShort(object obj)
            {
                return (ushort)m_typeMgr.UInt16Type.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as a byte.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public byte GetAsByte(object obj)
            {
                return (byte)m_typeMgr.UInt8Type.ConvertValue(obj);
            }

            /// <summary>
            /// Gets the object as an sbyte.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public sbyte GetAsSByte(object obj)
            {
                return (sbyte)m_typeMgr.Int8Type.ConvertValue(obj);
            }
        }

        /// <summary>
        /// Arguments handed to v2 customizer functions; InstQuery is null when no instance manager
        /// is given.
        /// </summary>
        private class CyExprEvalArgs_v2 : ICyExprEvalArgs_v2
        {
            private ICyInstQuery_v1 m_instQuery;

            public CyExprEvalArgs_v2(CyInstMgr instMgr)
            {
                // The query is taken only when an instance manager exists; with a null manager
                // InstQuery stays null, so customizer functions called without an instance must
                // not rely on it.
                if (instMgr != null)
                {
                    m_instQuery = instMgr.GetInstQueryV1();
                }
            }

            public ICyInstQuery_v1 InstQuery
            {
                get { return m_instQuery; }
            }
        }
    }
}

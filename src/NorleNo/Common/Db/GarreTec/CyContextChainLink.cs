/*
 * Base for one link in an expression context chain. By default a link answers no names, no enums
 * and only the functions a subclass supplies, so the chain skips it unless it overrides something.
 */
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public abstract class CyContextChainLink
    {        
        private Dictionary<string, ICyFunction> m_functions;

        protected virtual void CreateFunctions(List<ICyFunction> functions) {}

        public virtual CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = null;
            ICyFunction theFunction;
            if (Functions.TryGetValue(name, out theFunction))
            {
                result = theFunction.CallFunction(typeMgr, args);
            }
            return result;
        }

        /// <summary>
        /// The function table is filled once, on first use, from CreateFunctions and keyed by each
        /// function's Name. When two functions share a name, the later one in the list replaces the
        /// earlier.
        /// </summary>
        private Dictionary<string, ICyFunction> Functions
        {
            get 
            {
                if (null == m_functions)
                {
                    m_functions = new Dictionary<string, ICyFunction>();
                    var functions = new List<ICyFunction>();
                    CreateFunctions(functions);
                    foreach (var f in functions)
                    {
                        m_functions[f.Name] = f;
                    }
                }
                return m_functions;
            }
        }

        public virtual CyExprItem Lookup(string name, CyExprTypeMgr typeMgr)
        {
            // Null means this link does not know the name, which tells the chain to ask the next
            // link.
            return null;
        }

        public virtual bool SupportsFindEnumType { get { return false; } }
        public virtual CySimpleEnumSet FindEnumType(string enumType) { return null; }

        internal virtual void GetExprOptions(Dictionary<string, CyExprOption> options)
        {
            foreach (var f in Functions.Values)
            {
                options[f.Option.Text] = f.Option;
            }
        }
    }
}

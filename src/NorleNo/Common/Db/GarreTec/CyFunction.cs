/*
 * Base for named built-in functions with a fixed argument count. CallFunction checks the arguments
 * first and calls the subclass's CallFunctionImpl only when they pass, so implementations can
 * assume the count is right and no argument is an error.
 */
using System;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    abstract class CyFunction: ICyFunction
    {
        private readonly string m_name;
        private readonly int m_expectedArgCount;
        private readonly CyExprOption m_option;

        protected CyFunction(string name, int expectedArgCount, CyExprOption option)
        {
            // A null option is rejected at construction because callers read Option.Text for
            // result names and option lists.
            if (null == option) { throw new ArgumentNullException("option"); }

            m_name = name;
            m_expectedArgCount = expectedArgCount;
            m_option = option;
        }

        public string Name { get { return m_name; } }
        public int ExpectedArgCount { get { return m_expectedArgCount; } }
        public CyExprOption Option { get { return m_option; } }

        #region ICyFunction Members

        public CyExprItem CallFunction(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = GetFuncCallError(ExpectedArgCount, Name, typeMgr, args);
            if (null == result)
            {
                result = CallFunctionImpl(typeMgr, args);
            }
            return result;
        }

        #endregion

        protected abstract CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args);

        private static CyExprItem GetFuncCallError(int expectedArgCount, string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = null;
            // The count must match exactly; for example, a GetNameForEnum call with one argument
            // returns an error item named "GetNameForEnum(...)" with "Invalid parameters for
            // GetNameForEnum".
            if (args.Length != expectedArgCount)
            {
            	result = new CyExprItem(typeMgr.ErrorType, name + "(...)");
                result.SetValue(new CyErr("Invalid parameters for " + name));
            }
            else
            {
                foreach (CyExprItem arg in args)
                {
                    if (arg.ValueType.IsErrorType)
                    {
                        // The first error-typed argument is returned unchanged, so an earlier
                        // failure inside an argument propagates instead of being replaced by a new
                        // error.
                        result = arg;
                        break;
                    }
                }
            }
            return result;
        }
    }
}

using System;
using System.Collections.Generic;
using NorleNo.Extensions.Common;
using System.Diagnostics;
using NorleNo.Common.Base;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// Device Editor Device Parameter
    /// </summary>
    [DebuggerDisplay("Name={Name} Value={Value} TypeName={TypeName} IsFormal={IsFormal}")]
    public class CyCompDevParam
    {
        string m_name;
        string m_expr;
        string m_exprType;
        string m_value;
        string m_typeName;
        string m_defaultExpr;
        string m_tabName;
        string m_categoryName;
        string m_description;
        bool m_isVisible;
        bool m_isReadOnly;
        bool m_isHardware;
        bool m_isFormal;
        int m_errorCount;
        /// <summary>
        /// Typed value behind the Value string, read back through TryGetValueAs and GetValueAs.
        /// </summary>
        object m_valueObject;
        /// <summary>
        /// May be null; the Errors property substitutes an empty array so callers can always
        /// enumerate.
        /// </summary>
        IEnumerable<string> m_errors;

        /// <summary>
        /// The isDisplayEvaluated argument is accepted but never stored; IsDisplayEvaluated is
        /// derived from IsFormal instead.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "isDisplayEvaluated")]
        public CyCompDevParam(
            string name, 
            string expr,
            string exprType,
            string value,
            string typeName,
            string defaultExpr,
            string tabName, 
            string categoryName, 
            string description, 
            bool isVisible,
            bool isReadOnly,
            bool isHardware, 
            bool isFormal, 
            bool isDisplayEvaluated, 
            int errorCount,
            object valueObject,
            IEnumerable<string> errors)
        {
            m_name = name;
            m_expr = expr;
            m_exprType = exprType;
            m_value = value;
            m_typeName = typeName;
            m_defaultExpr = defaultExpr;
            m_tabName = tabName;
            m_categoryName = categoryName;
            m_description = description;
            m_isVisible = isVisible;
            m_isReadOnly = isReadOnly;
            m_isHardware = isHardware;
            m_isFormal = isFormal;
            m_errorCount = errorCount;
            m_valueObject = valueObject;
            m_errors = errors;
        }

        /// <summary>
        /// Name Property
        /// </summary>
        public string Name { get { return m_name; } }
        /// <summary>
        /// Returns null here; derived classes may override it to supply a display name.
        /// </summary>
        public virtual String DisplayName { get { return null; } }
        /// <summary>
        /// Expression Property
        /// </summary>
        public string Expr { get { return m_expr; } }
        /// <summary>
        /// Expression Type Property
        /// </summary>
        public string ExprType { get { return m_exprType; } }
        /// <summary>
        /// Value Property
        /// </summary>
        public string Value { get { return m_value; } }
        /// <summary>
        /// Type Name Property
        /// </summary>
        public string TypeName { get { return m_typeName; } }
        /// <summary>
        /// Default Expression Property
        /// </summary>
        public string DefaultExpr { get { return m_defaultExpr; } }
        /// <summary>
        /// Tab Name Property
        /// </summary>
        public string TabName { get { return m_tabName; } }
        /// <summary>
        /// Category Name Property
        /// </summary>
        public string CategoryName { get { return m_categoryName; } }
        /// <summary>
        /// Description Property
        /// </summary>
        public string Description { get { return m_description; } }
        /// <summary>
        /// Is Visable Property
        /// </summary>
        public virtual bool IsVisible { get { return m_isVisible; } }
        /// <summary>
        /// Is Read Only Property
        /// </summary>
        public virtual bool IsReadOnly { get { return m_isReadOnly; } }
        /// <summary>
        /// Is Hardware Property
        /// </summary>
        public bool IsHardware { get { return m_isHardware; } }
        /// <summary>
        /// Is Formal Property
        /// </summary>
        public bool IsFormal { get { return m_isFormal; } }
        /// <summary>
        /// Is Display Evaluated Property
        /// </summary>
        public bool IsDisplayEvaluated { get { return !IsFormal; } }
        /// <summary>
        /// Error Count Property
        /// </summary>
        public int ErrorCount { get { return m_errorCount; } }
        /// <summary>
        /// Errors Property
        /// </summary>
        public IEnumerable<string> Errors { get { return m_errors ?? new string[0]; } }

        /// <summary>
        /// Warings Property
        /// </summary>
        public virtual int WarningCount { get { return 0; } }
        /// <summary>
        /// Warings Property
        /// </summary>
        public virtual IEnumerable<string> Warnings { get { yield break; } }
        /// <summary>
        /// Infos Property
        /// </summary>
        public virtual int InfoCount { get { return 0; } }
        /// <summary>
        /// Infos Property
        /// </summary>
        public virtual IEnumerable<string> Infos { get { yield break; } }

        /// <summary>
        /// Error Messages Property
        /// </summary>
        public string ErrorMsgs { get { return String.Join(Environment.NewLine, Errors); } }

        /// <summary>
        /// Try Get Value As Method
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="value">Value</param>
        /// <returns>CyCustErr</returns>
        public CyCustErr TryGetValueAs<T>(out T value)
        {
            // A failed cast is reported through the returned CyCustErr instead of an exception,
            // and value is set to default(T).
            CyCustErr retVal;
            try
            {
                // A plain cast, not a conversion: a boxed int does not cast to long. A null object
                // casts to any reference or nullable type but throws for a non-nullable value
                // type.
                value = (T)m_valueObject;
            }
            catch (Exception e)
            {
                value = default(T);
                // Names both types so the message shows the mismatch, for example 'System.Int32'
                // to 'System.String'; a null object is shown as NULL.
                retVal = new CyCustErr("Failed to convert object of type '{0}' to type '{1}'. {2}",
                    m_valueObject != null ? m_valueObject.GetType().FullName : "NULL",
                    typeof(T).FullName,
                    e.Message);
                return retVal;
            }
            return CyCustErr.OK;
        }

        /// <summary>
        /// Get Value As Method
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <returns>Value</returns>
        public T GetValueAs<T>()
        {
            // Unlike TryGetValueAs, this throws InvalidCastException or NullReferenceException on
            // a mismatch.
            T value = (T)m_valueObject;
            return value;
        }
    }
}

using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Either the result of an operation or the error that kept it from producing one. A result
    /// built from a value carries CyErr.Ok; reading Value of an error result throws.
    /// </summary>
    [DebuggerDisplay("IsOk={IsOk}")]
    public class CyRsltOrErr<T>
    {
        private readonly T m_value;
        private readonly CyErr m_err;

        public CyRsltOrErr(T value)
        {
            m_value = value;
            m_err = CyErr.Ok;
        }

        public CyRsltOrErr(CyErr err)
        {
            if (err == null)
            {
                throw new ArgumentNullException("err");
            }
            m_value = default(T);
            m_err = err;
        }

        public CyRsltOrErr(Exception e)
            : this(new CyErr(e))
        {
        }

        /// <summary>
        /// Shorthand for an error result with a formatted message.
        /// </summary>
        public static CyRsltOrErr<T> GetError(string fmt, params object[] args)
        {
            return new CyRsltOrErr<T>(new CyErr(fmt, args));
        }

        public CyErr Error { get { return m_err; } }
        public bool IsOk { get { return m_err.IsOk; } }
        public bool IsNotOk { get { return m_err.IsNotOk; } }

        public T Value
        {
            get
            {
                if (m_err.IsNotOk)
                {
                    throw new InvalidOperationException(m_err.Message);
                }
                return m_value;
            }
        }

        public override string ToString()
        {
            return IsOk ? Convert.ToString(m_value) : m_err.Message;
        }
    }
}

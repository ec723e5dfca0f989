/*
 * Wraps an existing EventArgs value so that handlers can read it through Args and set Handled,
 * which starts false.
 */
using System;

namespace NorleNo.Common.Base
{
    public class CyEventArgsWrapper<T> : EventArgs where T : EventArgs
    {
        private readonly T m_e;

        public T Args { get { return m_e;} }

        private bool m_handled;
        public bool Handled { get { return m_handled; } set { m_handled = value; }}

        public CyEventArgsWrapper(T args)
        {
            m_e = args;
            m_handled = false;
        }
    }
}

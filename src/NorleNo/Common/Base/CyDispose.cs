using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Runs an action with the given data when disposed, so a using block can undo a change
    /// however it is left. The action runs once.
    /// </summary>
    public sealed class CyDispose<T> : IDisposable
    {
        private Action<T> m_action;
        private readonly T m_data;

        public CyDispose(Action<T> action)
            : this(action, default(T))
        {
        }

        public CyDispose(Action<T> action, T data)
        {
            m_action = action;
            m_data = data;
        }

        public void Dispose()
        {
            Action<T> action = m_action;
            m_action = null;
            if (action != null)
            {
                action(m_data);
            }
        }
    }
}

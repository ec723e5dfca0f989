using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Runs an action unless a scope is open: changes made inside NewScope(), or by the action
    /// itself, do not set the action off again.
    /// </summary>
    public class CyScopedExecutor
    {
        private readonly Action m_action;
        private readonly CySuspendDisableMethod m_scopes = new CySuspendDisableMethod();

        public CyScopedExecutor(Action action)
        {
            m_action = action;
        }

        /// <summary>Opens a scope, ended by disposing what is returned.</summary>
        public IDisposable NewScope()
        {
            return m_scopes.Suspend();
        }

        /// <summary>True when no scope is open.</summary>
        public bool EmptyScope
        {
            get { return !m_scopes.IsSuspended; }
        }

        /// <summary>Runs the action inside a scope unless one is open; true when it ran.</summary>
        public bool TryExecute()
        {
            if (!EmptyScope)
            {
                return false;
            }
            using (NewScope())
            {
                m_action();
            }
            return true;
        }
    }
}

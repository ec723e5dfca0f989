namespace NorleNo.Common.Debugger
{
    using System.Collections.Generic;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Cache;
    using NorleNo.JalneMex;
    using NorleNo.Framework;

    /// <summary>
    /// Wrapper to allow for calls to backend to not cause re-entrance problems. */
    /// </summary>
    /// <remarks>Session funcs. 
    /// Define API's which are user level to this class, however access "this" protected members
    /// Framework user should not see this file</remarks>
    public partial class CyBackendWrapper
    {
        #region UTIL
        /// <summary>
        /// Drops all cached memory and notifies listeners of the dropped locations.
        /// </summary>
        internal void RefreshMemory()
        {
            // Locations are captured before clearing so listeners know which regions to reload.
            List<CyMemoryLocation> locs = m_cacheVars.MemoryCache.GetCachedLocations();
            m_cacheVars.MemoryCache.Clear();
            CyBasic.RaiseEvent(m_onMemoryChanged, this, new CyChangedMemoryEventArgs(locs));
        }

        /// <summary>
        /// Clears the data.
        /// </summary>
        /// <param name="clearStack">if set to <c>true</c> [clear stack].</param>
        /// <param name="clearGlobals">if set to <c>true</c> [clear globals].</param>
        private void ClearData(bool clearStack, bool clearGlobals)
        {
            lock (m_cacheLock)
            {
                if (clearGlobals)
                {
                    m_cacheVars.Globals = null;
                    m_cacheVars.Registers = null;
                }
                else // clear variables from pervious locals context
                {
                    // When globals are kept, the backend variable objects from the old context are
                    // deleted before the local cache forgets them.
                    foreach (string s in m_cacheVars.Variables.Keys)
                    {
                        m_backendVars.Backend.VarDelete(NoResultCallback, false, s);
                    }
                }

                m_cacheVars.Locals = null;
                m_cacheVars.Variables.Clear();
                if (clearStack)
                {
                    m_cacheVars.Stack = CyCallStack.EMPTY;
                    m_cacheVars.BreakpointHitCounts = null;
                    m_cacheVars.MemoryCache.Clear();
                    m_cacheVars.RegisterData.Clear();
                }

                CyErr vre = new CyErr("Runstate changed, cancel pending request");
                foreach (string s in m_cacheVars.GettingVariable.Keys)
                {
                    foreach (InvokeDelegate<CyReturnedVariable> del in
                        m_cacheVars.GettingVariable[s])
                    {
                        // Waiters receive null or 0 together with a cancellation error, and they
                        // run synchronously under the cache lock.
                        del(null, vre);
                    }
                }

                foreach (string s in m_cacheVars.GettingRegister.Keys)
                {
                    foreach (RegisterDelegate del in
                        m_cacheVars.GettingRegister[s])
                    {
                        del(0, vre);
                    }
                }

                m_cacheVars.GettingVariable.Clear();
                m_cacheVars.GettingRegister.Clear();

                // The stack level is reset to the innermost frame whatever the flags are.
                m_cacheVars.StackLevel = 0;
                m_cacheVars.GlobalInterruptEnabledState = null;
            }
        }


        #endregion
    }
}

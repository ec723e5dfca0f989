using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Holds calls back while suspended: CallOrDeferMethod runs the method at once, or, while a
    /// suspension is open, once after the last one ends (a method deferred several times runs
    /// once). Suspensions nest; each is ended by disposing what Suspend returned.
    /// </summary>
    public class CySuspendResumeMethod
    {
        private readonly object m_lock = new object();
        private readonly List<Action> m_deferred = new List<Action>();
        private readonly HashSet<Tuple<Delegate, object>> m_deferredWithArg = new HashSet<Tuple<Delegate, object>>();
        private int m_count;

        public bool IsSuspended
        {
            get { lock (m_lock) { return m_count > 0; } }
        }

        public IDisposable Suspend()
        {
            return Suspend(null);
        }

        /// <param name="source">who suspends (for debugging)</param>
        public IDisposable Suspend(string source)
        {
            lock (m_lock)
            {
                m_count++;
            }
            return new CySuspension(Resume, source);
        }

        public void CallOrDeferMethod(Action method)
        {
            lock (m_lock)
            {
                if (m_count > 0)
                {
                    if (!m_deferred.Contains(method))
                    {
                        m_deferred.Add(method);
                    }
                    return;
                }
            }
            method();
        }

        /// <summary>
        /// Runs method(arg) at once, or, while suspended, once on resume for each distinct method
        /// and argument.
        /// </summary>
        public void CallOrDeferMethod<T>(Action<T> method, T arg)
        {
            lock (m_lock)
            {
                if (m_count > 0)
                {
                    var key = Tuple.Create((Delegate)method, (object)arg);
                    if (!m_deferredWithArg.Contains(key))
                    {
                        m_deferredWithArg.Add(key);
                        m_deferred.Add(() => method(arg));
                    }
                    return;
                }
            }
            method(arg);
        }

        private void Resume()
        {
            List<Action> run;
            lock (m_lock)
            {
                if (--m_count > 0 || m_deferred.Count == 0)
                {
                    return;
                }
                run = new List<Action>(m_deferred);
                m_deferred.Clear();
                m_deferredWithArg.Clear();
            }
            foreach (Action a in run)
            {
                a();
            }
        }
    }

    /// <summary>
    /// A switch for code that must not run while something else is going on: it checks
    /// IsSuspended and skips its work. Suspensions nest; each is ended by disposing what Suspend
    /// returned.
    /// </summary>
    public class CySuspendDisableMethod
    {
        private int m_count;

        public bool IsSuspended
        {
            get { return m_count > 0; }
        }

        public IDisposable Suspend()
        {
            m_count++;
            return new CySuspension(() => m_count--, null);
        }
    }

    /// <summary>
    /// Ends a suspension once, when disposed.
    /// </summary>
    internal sealed class CySuspension : IDisposable
    {
        private Action m_end;

        public CySuspension(Action end, string source)
        {
            m_end = end;
            Source = source;
        }

        public string Source { get; private set; }

        public void Dispose()
        {
            Action end = m_end;
            m_end = null;
            if (end != null)
            {
                end();
            }
        }
    }
}

using System;
using System.Reflection;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// Base of the objects handed to automation clients (see CyAutoHost). A client calls them from
    /// the automation thread, in another application domain; every call is run on the
    /// framework's UI thread through SafeCall or SafeCallCustom. SafeCall turns an exception into
    /// a CyAutoErr.
    /// </summary>
    public class CyAutoFwkBase : CyAutoMarshalByRefObject
    {
        private readonly WellaTo m_fwk;

        public CyAutoFwkBase(WellaTo fwk)
        {
            m_fwk = fwk;
        }

        protected CyAutoFwkBase()
            : this(null)
        {
        }

        /// <summary>The framework this object belongs to.</summary>
        protected WellaTo GetFramework()
        {
            return m_fwk;
        }

        /// <summary>
        /// The target of a weak reference held by an automation object, or an exception with the
        /// given message once the target is gone.
        /// </summary>
        protected T Strong<T>(WeakReference reference, string errorMessage) where T : class
        {
            T target = reference == null ? null : reference.Target as T;
            if (target == null)
            {
                throw new InvalidOperationException(errorMessage);
            }
            return target;
        }

        /// <summary>Runs the call on the UI thread; an exception becomes the returned error.</summary>
        protected CyAutoErr SafeCall(CyFunc<CyAutoErr> call)
        {
            try
            {
                CyAutoErr err = RunOnUiThread(() => call());
                return err ?? CyAutoErr.Ok;
            }
            catch (Exception e)
            {
                return new CyAutoErr(e);
            }
        }

        /// <summary>The same, for calls that give their error type explicitly.</summary>
        protected CyAutoErr SafeCall<T>(CyFunc<T> call) where T : CyAutoErr
        {
            return SafeCall(() => (CyAutoErr)call());
        }

        /// <summary>Runs the call on the UI thread and returns its value; an exception reaches the
        /// caller.</summary>
        protected T SafeCallCustom<T>(CyFunc<T> call)
        {
            return RunOnUiThread(() => call());
        }

        private T RunOnUiThread<T>(Func<T> call)
        {
            Form form = m_fwk == null ? null : m_fwk.Form;
            if (form != null && !form.IsDisposed && form.IsHandleCreated && form.InvokeRequired)
            {
                try
                {
                    return (T)form.Invoke(call);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException ?? e;
                }
            }
            return call();
        }
    }

    /// <summary>
    /// The same base under the name some automation objects use.
    /// </summary>
    public class CyAutoBase : CyAutoFwkBase
    {
        public CyAutoBase(WellaTo fwk)
            : base(fwk)
        {
        }

        public CyAutoBase()
        {
        }
    }
}

/*
 * Lets one thread block until another signals it, with ReturnValue available to carry a result
 * between them. The auto-reset event releases one waiter per Signal and then resets itself, and
 * any Signal after Dispose is ignored.
 */
using System;
using System.Threading;

namespace NorleNo.Common.Base
{
    public class CySync<T> : IDisposable
    {
        private AutoResetEvent m_event = new AutoResetEvent(false);
        private bool m_disposed = false;

        public T ReturnValue { get; set; }

        public void Wait()
        {
            m_event.WaitOne();
        }

        public void Wait(int timeMs)
        {
            m_event.WaitOne(timeMs, false);
        }

        public void Signal()
        {
            if (!m_disposed)
            {
                m_event.Set();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                // Set before the event is closed so that later Signal calls skip the closed
                // handle.
                m_disposed = true;
                m_event.Close();
            }
        }
    }
}

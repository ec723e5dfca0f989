using System;
using System.Threading;

namespace NorleNo.Common.Debugger.UsbHid
{
    /// <summary>
    /// Calls back the owner of a device class so it can look for devices plugged in or removed
    /// since the last call. The class is polled every second on a timer thread; the callback
    /// re-enumerates and compares, so it is always told true.
    /// </summary>
    internal sealed class CyHardwareDetect : IDisposable
    {
        private const int POLL_PERIOD_MS = 1000;

        private readonly Action<bool> m_changed;
        private readonly Guid m_classGuid;
        private Timer m_timer;
        private int m_busy;

        public CyHardwareDetect(Action<bool> changed, Guid classGuid)
        {
            m_changed = changed;
            m_classGuid = classGuid;
            m_timer = new Timer(Poll, null, POLL_PERIOD_MS, POLL_PERIOD_MS);
        }

        public Guid ClassGuid
        {
            get { return m_classGuid; }
        }

        private void Poll(object state)
        {
            // A slow enumeration is not started again while the previous one still runs.
            if (Interlocked.Exchange(ref m_busy, 1) == 0)
            {
                try
                {
                    m_changed(true);
                }
                finally
                {
                    Interlocked.Exchange(ref m_busy, 0);
                }
            }
        }

        public void Dispose()
        {
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
        }
    }
}

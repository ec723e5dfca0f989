using System;
using System.Threading;
using NorleNo.Extensions.Tuner;

namespace NorleNo.Gde.Tuner
{
    /// <summary>
    /// Hands the tuner of a tuner thread to the automation caller that started it: the caller
    /// prepares, starts the thread and waits; the thread signals once its tuner is loaded (from
    /// the tuner's application domain).
    /// </summary>
    internal class CyTunerAutomationHandshake : MarshalByRefObject, IDisposable
    {
        private readonly ManualResetEvent m_loaded = new ManualResetEvent(false);
        private CyTunerProviderBase_v2 m_tuner;

        /// <summary>What the caller waits on.</summary>
        internal class CyTunerLoading
        {
            private readonly CyTunerAutomationHandshake m_owner;

            internal CyTunerLoading(CyTunerAutomationHandshake owner)
            {
                m_owner = owner;
            }

            /// <summary>Waits until the tuner thread has loaded its tuner, and gives it.</summary>
            public CyTunerProviderBase_v2 AcquireTunerForAutomation()
            {
                m_owner.m_loaded.WaitOne();
                return m_owner.m_tuner;
            }
        }

        public CyTunerLoading PrepareToLoadTuner()
        {
            m_loaded.Reset();
            m_tuner = null;
            return new CyTunerLoading(this);
        }

        public void TunerLoadedAndReadyForAutomation(CyTunerProviderBase_v2 tuner)
        {
            m_tuner = tuner;
            m_loaded.Set();
        }

        public void Dispose()
        {
            m_loaded.Close();
        }
    }
}

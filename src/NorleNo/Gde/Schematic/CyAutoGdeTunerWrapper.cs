using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using NorleNo.Extensions.Tuner;
using NorleNo.Gde.Tuner;

namespace NorleNo.Gde.Schematic
{
    // Provides the tuner automation experience.  Rather than exposing the tuner GUI
    // to automation, this encapsulates the public behaviors of that GUI without the
    // need to know whether the tuner GUI is actually open.
    // For the most part, this class simply delegates method calls to private members.
    public class CyAutoGdeTunerWrapper : NorleNo.Framework.CyAutoBase,
        NorleNo.JalneMex.ICyAutoGdeTuner
    {
        private WeakReference m_weakTuner;
        private WeakReference m_weakComm;

        private Thread m_tunerThread;

        public CyAutoGdeTunerWrapper(CyTunerProviderBase_v2 tuner, CyTunerComm comm,
            Thread tunerThread)
        {
            // The tuner runs on its own thread. Close joins that thread, so constructing this on
            // it would deadlock the later Join.
            Debug.Assert(tunerThread != Thread.CurrentThread);

            // the only tuner that automation needs to maintain strong references to are the ones
            // NOT opened through automation, since those are largely useless to automation
            // users unless they are shared with automation
            m_weakTuner = new WeakReference(tuner);
            // Weak, so a tuner that has been closed can be collected. Calls made afterwards report
            // that the tuner was closed.
            m_weakComm = new WeakReference(comm);
            m_tunerThread = tunerThread;
        }

        #region ICyAutoGdeTuner Members

        public CyAutomation.CyAutoErr GetValue(String id, out String value)
        {
            String _value = null;
            var err = SafeCall(() =>
            {
                // Fails when the tuner does not implement the automation interface, as well as
                // when it has been collected.
                var tuner = Strong<CyAutomation.ICyAutoGdeTunerBase>(m_weakTuner,
                    "error: tuner does not support automation, or it was closed");
                return tuner.GetValue(id, out _value);
            });
            value = _value;
            return err;
        }

        public CyAutomation.CyAutoErr SetValue(String id, String value)
        {
            return SafeCall(() =>
            {
                var tuner = Strong<CyAutomation.ICyAutoGdeTunerBase>(m_weakTuner,
                    "error: tuner does not support automation, or it was closed");
                return tuner.SetValue(id, value);
            });
        }

        public CyAutomation.CyAutoErr Close()
        {
            return SafeCall(() =>
            {
                var tuner = Strong<CyAutomation.ICyAutoGdeTunerBase>(m_weakTuner,
                    "error: tuner does not support automation, or it was closed");
                tuner.Close();
                // Waits for the tuner thread to finish, so the tuner is fully shut down when Close
                // returns. Close blocks until then.
                m_tunerThread.Join();
                return CyAutomation.CyAutoErr.Ok;
            });
        }

        #endregion

        public IEnumerable<string> PortNames
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    var comm = Strong<ICyTunerCommApi_v2>(m_weakComm,
                        "error: tuner was closed");
                    // Copies the ports into a list so the caller does not enumerate the comm
                    // object's own sequence after this returns.
                    List<String> list = new List<String>();
                    list.AddRange(comm.GetPorts());
                    return list;
                });
            }
        }

        public CyAutomation.CyAutoErr ConfigureCommunications(
            string portName, Dictionary<string, string> parameters)
        {
            return SafeCall(() =>
            {
                var comm = Strong<CyTunerComm>(m_weakComm,
                    "error: tuner was closed");
                return comm.ConfigureCommunications(portName, parameters);
            });
        }
    }
}

/*
 * Serializes requests to a debug target onto one background worker thread. QueueRequest appends
 * each request to a shared list under m_lock and wakes the worker. The worker takes requests in
 * first-in, first-out order and runs each outside the lock against the current target. It reports
 * the output bytes and error through the request's callback on the worker thread. When the worker
 * stops or the object is disposed, requests still waiting are failed through their callbacks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Threading;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Debugger.GDB.Stub
{
    /// <summary>
    /// The single m_lock guards the queue, the target and the Ctrl-C flag, and is also the monitor
    /// the worker waits on.
    /// </summary>
    class CyTargetInterface : IDisposable
    {
        /** Lock object */
        private readonly Object m_lock = new Object();

        /** A lock which governs access to the queue. Threads which have items available in the queue are signalled
         * that at least one item is available. */
        private IList<ICyTargetRequest> m_queuedRequests;

        /// <summary>
        /// Current target. A request may replace it, and null means disconnected or disposed.
        /// </summary>
        private ICySupportedTarget m_target;
        /// <summary>
        /// Once this is not Ok the worker loop ends and is not restarted.
        /// </summary>
        private CyErr m_error;
        private Thread m_thread;
        /// <summary>
        /// Once set, QueueRequest fails new requests instead of queuing them.
        /// </summary>
        private bool m_abortThread;
        private bool m_ctrlC;

        /**
         * Create a stub connected to a target
         */
        public CyTargetInterface(ICySupportedTarget target)
        {
            m_target = target;
            m_error = CyErr.Ok;
            m_queuedRequests = new List<ICyTargetRequest>();
            m_abortThread = false;
            
            // The worker starts at once and blocks until the first request arrives. As a
            // background thread it does not keep the process alive.
            m_thread = CyBasic.CreateThreadWithInvariantCulture(ExecuteRequest);
            m_thread.Name = "Target Execution";
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public CyErr Error { get { return m_error; } }

        public bool CtrlC
        {
            get { lock (m_lock) { return m_ctrlC; } }
            set { lock (m_lock) { m_ctrlC = value; } }
        }

        public ICySupportedTarget Target
        {
            get { lock (m_lock) { return m_target; } }
        }
        public ICyDeviceHardware TargetHardware
        {
            get { return m_target.Hardware; }
        }

        public void QueueRequest(ICyTargetRequest request)
        {
            lock (m_lock)
            {
                // After Dispose or once the worker has stopped, the callback runs at once on the
                // caller's thread with empty data and an error.
                if (m_queuedRequests == null)
                {
                    if (request.CB != null)
                    {
                        request.CB(new byte[0], new CyErr("Unable to process request. Interface was disposed."));
                    }
                    return;
                }
                if (m_abortThread)
                {
                    FailRequests(new ICyTargetRequest[] { request }, "Unable to process request. Target execution stopped.");
                    return;
                }

                m_queuedRequests.Add(request);
                // Wakes the worker if it is waiting on an empty queue.
                Monitor.PulseAll(m_lock);
            }
        }

        private void ExecuteRequest()
        {
            try
            {
                while (m_error.IsOk && !m_abortThread)
                {
                    ICyTargetRequest nextRequest;
                    ICySupportedTarget device;

                    lock (m_lock)
                    {
                        // The loop rechecks the queue after every wake-up. Dispose sets the queue
                        // to null and pulses to end this wait.
                        while ((m_queuedRequests != null) && (m_queuedRequests.Count == 0))
                        {
                            Monitor.Wait(m_lock);
                        }

                        if (m_queuedRequests == null)
                        {
                            break;
                        }

                        nextRequest = m_queuedRequests[0];
                        m_queuedRequests.RemoveAt(0);

                        device = m_target;
                    }

                    byte[] outBytes = new byte[0];
                    CyErr err;
                    if (device != null)
                    {
                        // Runs outside the lock, so QueueRequest and CtrlC are not blocked while
                        // the target works. The request may set device to another target or to
                        // null.
                        err = nextRequest.Run(ref device, out outBytes);
                    }
                    else
                    {
                        m_error = err = new CyErr("Target disconnected");
                    }

                    lock (m_lock)
                    {
                        // Writing back what the request left in device lets a replacement target
                        // serve later requests.
                        m_target = device;
                    }

                    if (device == null)
                    {
                        // A null target ends the loop after this request's callback has run.
                        m_abortThread = true;
                    }

                    if (nextRequest.CB != null)
                    {
                        nextRequest.CB(outBytes, err);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from a request or a callback ends the worker, and the error is kept
                // in Error.
                m_error = new CyErr(e, e.ToString());
            }
            finally
            {
                // Requests still queued when the worker stops get an error through their callbacks.
                List<ICyTargetRequest> pending = new List<ICyTargetRequest>();
                lock (m_lock)
                {
                    // Because this is set under the lock, a concurrent QueueRequest either sees
                    // the flag and fails its own request, or has already queued it and it is
                    // collected below.
                    m_abortThread = true;
                    if (m_queuedRequests != null)
                    {
                        pending.AddRange(m_queuedRequests);
                        m_queuedRequests.Clear();
                    }
                }
                FailRequests(pending, "Unable to process request. Target execution stopped.");
            }
        }

        /// <summary>
        /// Each callback gets an empty byte array and a new error carrying message. Requests
        /// without a callback are skipped.
        /// </summary>
        private static void FailRequests(IList<ICyTargetRequest> requests, string message)
        {
            foreach (ICyTargetRequest request in requests)
            {
                if (request.CB != null)
                {
                    request.CB(new byte[0], new CyErr(message));
                }
            }
        }

        #region IDispoable Members

        /** Dispose of the whole thing */
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /** Dispose */
        ~CyTargetInterface()
        {
            Dispose(false);
        }

        /** Dispose either through user call or by finalizer */
        protected virtual void Dispose(bool wasUser)
        {
            // Only an explicit Dispose touches the queue and thread. The finalizer path does
            // nothing.
            if (wasUser)
            {
                List<ICyTargetRequest> pending;
                lock (m_lock)
                {
                    m_target = null;

                    pending = new List<ICyTargetRequest>(m_queuedRequests);
                    m_queuedRequests.Clear();
                    // QueueRequest and the worker's wait loop both treat a null queue as disposal.
                    m_queuedRequests = null;
                    m_abortThread = true;
                    Monitor.PulseAll(m_lock);
                }
                // Waits for any running request and its callback to finish and for the worker to
                // exit. Pending requests were removed first, so the worker does not run them.
                m_thread.Join();
                m_thread = null;
                FailRequests(pending, "Unable to process request. Interface was disposed.");
            }
        }
        #endregion
    }
}

/*
 * Provides a programmer that does no programming. Start reports completion at once by raising
 * StatusChanged at 100 of 100 and then calling the callback with success, all synchronously on the
 * caller's thread. The device and file are ignored, IsProgramming is always false and Abort does
 * nothing.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using System;


namespace NorleNo.Common.Debugger.GDB.Simulator
{
    public class CyIssProgrammer : ICyProgrammer
    {
        private const int PROGRESS_NONE = 0;
        private const int PROGRESS_FINISHED = 100;

        private readonly object m_lock = new object();

        public CyIssProgrammer()
        {
        }

        private event EventHandler<CyProgramStatusEventArgs> m_statusChanged;
        public event EventHandler<CyProgramStatusEventArgs> StatusChanged
        {
            add
            {
                // Adding and removing both take m_lock, so handlers attached from different
                // threads are not lost while the delegates are combined.
                lock (m_lock)
                {
                    m_statusChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_statusChanged -= value;
                }
            }
        }

        public int MaxProgress
        {
            get
            {
                return PROGRESS_FINISHED;
            }
        }

        public int MinProgress
        {
            get
            {
                return PROGRESS_NONE;
            }
        }

        public bool IsProgramming
        {
            get
            {
                return false;
            }
        }

        public CyErr Start(ICyUsableTarget device, string file, CyProgrammingDoneCallback cb)
        {
            var activeArgs = new CyProgramStatusEventArgs(string.Empty, PROGRESS_FINISHED, PROGRESS_FINISHED, true);
            CyBasic.RaiseEvent(m_statusChanged, this, activeArgs);

            // Runs before Start returns, so callers see the callback ahead of Start's own result;
            // a null cb throws NullReferenceException.
            cb(CyErr.Ok); // call the callback

            return CyErr.Ok;
        }

        public CyErr Abort()
        {
            return CyErr.Ok;
        }
    }
}

using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Very fast and accurate timer class for use in debugging. 
    /// 
    /// Rather than showing a time span for a user timeout this class is
    /// meant to provide profiling stats for execution time of code.
    /// 
    /// Be sure to precede use with Resume();
    /// or to create with instance members.
    /// </summary>
    public class CyProfTimer
    {
        private string m_label;
        private bool m_isActive;
        private bool m_isHighRes;
        /// <summary>
        /// m_total is the sum of every slice latched while the timer was active; m_slice holds only
        /// the most recent slice.
        /// </summary>
        private TimeSpan m_total;
        private TimeSpan m_slice;

        // datetime method
        private DateTime m_priorTime;

        // high resolution method
        private double m_highResFactor;
        private long m_highResPriorTime;

        #region Constructors

        public CyProfTimer() : this(String.Empty)
        {
        }

        public CyProfTimer(string label)
            : this(label, false)
        {
        }

        public CyProfTimer(string label, bool forceDateTimeMethod)
        {
            // Determine whether the system supports a high resolution counter.
            long timeFreq = Stopwatch.Frequency;
            // A counter frequency of exactly 1000 counts per second gives no better than
            // millisecond resolution, so it takes the DateTime path just as a forced request does.
            if (forceDateTimeMethod || timeFreq == 1000L)
            {
                m_isHighRes = false;
            }
            else
            {
                // Converts counter counts into 100 ns TimeSpan ticks. With a frequency of
                // 3,579,545 the factor is about 2.7937, so 3,579,545 counts become 10,000,000
                // ticks, which is one second.
                m_highResFactor = (1.0 / timeFreq) * TimeSpan.TicksPerSecond;
                m_isHighRes = true;
            }

            // Every constructor starts timing at once. The default constructor passes an empty
            // label, so Label is never null after construction.
            Start(label);
        }

        #endregion // Constructors

        #region Public Methods

        /// <summary>
        /// Call from client to start a new timer.
        /// </summary>
        public void Start()
        {
            Start(null);
        }

        /// <summary>
        /// Call from client to start a new timer, specifies a label once.
        /// </summary>
        /// <param name="label"></param>
        public void Start(string label)
        {
            // A null label keeps the existing label, which lets Start() restart the timer without
            // renaming it. An empty string does replace the label.
            if (label != null)
            {
                m_label = label;
            }

            m_isActive = true;
            // Start discards all accumulated time. Use Resume to keep adding to the current total.
            m_total = new TimeSpan();
            m_slice = new TimeSpan();
            if (m_isHighRes)
            {
                m_highResPriorTime = Stopwatch.GetTimestamp();
            }
            else
            {
                m_priorTime = DateTime.UtcNow;
            }
        }

        public void Reset()
        {
            // Reset leaves the timer inactive. A Latch after Reset only records a new starting
            // point and adds nothing until Start or Resume is called.
            m_isActive = false;
            m_total = new TimeSpan();
            m_slice = new TimeSpan();
            m_priorTime = new DateTime();
            m_highResPriorTime = 0;
        }

        /// <summary>
        /// Stop the timer and output the stats.
        /// </summary>
        public void Stop()
        {
            Stop(true);
        }

        /// <summary>
        /// Stop the timer and optionally output the stats.
        /// </summary>
        /// <param name="isPrintTimeSpan">print if true</param>
        public void Stop(bool isPrintTimeSpan)
        {
            // Stop latches the final slice but leaves the timer active, so a later Latch keeps
            // adding time measured from this point.
            Latch();

            if (isPrintTimeSpan)
            {
                PrintTimeSpan(null, TotalTimeString(""));
            }
        }

        /// <summary>
        /// Call to accumulate time. Call Latch for each slice of code you want to time.
        /// Each call will accumulate time and give you the latched slice time.
        /// You can get total time through TotalTimeSpan or TotalTimeString properties.
        /// You can get latch time through LatchTimeSpan or LatchTimeString properties.
        /// </summary>
        public void Latch()
        {
            Latch(null);
        }


        /// <summary>
        /// Call to accumulate time. Call Latch for each slice of code you want to time.
        /// Each call will accumulate time and give you the latched slice time.
        /// You can get total time through TotalTimeSpan or TotalTimeString properties.
        /// You can get latch time through LatchTimeSpan or LatchTimeString properties.
        /// </summary>
        /// <param name="tag">printf a tag and latch timespan</param>
        public void Latch(string tag)
        {
            if (m_isHighRes)
            {
                long timestamp = Stopwatch.GetTimestamp();
                // While the timer is inactive the prior timestamp still moves forward. Suspended
                // time therefore never enters the total, and the last slice is kept.
                if (m_isActive)
                {
                    long interval = timestamp - m_highResPriorTime;
                    // The cast truncates toward zero, so any remainder below one 100 ns tick is
                    // dropped from each slice.
                    long intervalTicks = (long)(interval * m_highResFactor);
                    m_slice = TimeSpan.FromTicks(intervalTicks);
                    m_total += m_slice;
                }
                m_highResPriorTime = timestamp;
            }
            else
            {
                DateTime d2 = DateTime.UtcNow;
                if (m_isActive)
                {
                    m_slice = d2.Subtract(m_priorTime);
                    m_total += m_slice;
                }
                m_priorTime = d2;
            }

            if (tag != null)
            {
                // Any non-null tag prints the slice. An empty tag prints the same line as an
                // untagged call, because PrintTimeSpan treats null and empty alike.
                PrintTimeSpan(tag, LatchTimeString(""));
            }
        }


        /// <summary>
        /// Latch and stop time accumulation. Pair with Resume.
        /// </summary>
        /// <param name="tag">output a tag and accumulate total time up to suspend</param>
        public void Suspend(string tag)
        {
            // Latch must run before the active flag is cleared. Otherwise the time since the last
            // latch would be lost instead of added to the total.
            Latch(tag);
            m_isActive = false;
        }

        /// <summary>
        /// Latch and stop time accumulation. Pair with Resume.
        /// </summary>
        public void Suspend()
        {
            Suspend(null);
        }

        /// <summary>
        /// Resume timing. Pair with Latch or Suspend.
        /// </summary>
        public void Resume()
        {
            if (m_isHighRes)
            {
                m_highResPriorTime = Stopwatch.GetTimestamp();
            }
            else
            {
                m_priorTime = DateTime.UtcNow;
            }
            m_isActive = true;

            // slice is the time between current resume() and last latch() so must be cleared
            // so don't cloud next latch() with resume() dead time.
            m_slice = new TimeSpan();
        }

        /// <summary>
        /// Clear all times and leave in suspended state.
        /// </summary>
        public void SuspendAndClear()
        {
            Suspend(null);
            // Suspend latches first, then ClearTimes discards that slice and the total, so the
            // timer ends suspended at zero.
            ClearTimes();
        }

        public void ClearTimes()
        {
            m_slice = new TimeSpan();
            m_total = new TimeSpan();
        }

        public void PrintTimeSpan(string tag, string duration)
        {
            string msg;
            if (String.IsNullOrEmpty(tag))
            {
                msg = String.Format("CyProfTimer: {0}: {1} sec", Label, duration);
            }
            else
            {
                msg = String.Format("CyProfTimer: {0} {2}: {1} sec", Label, duration, tag);
            }

            // Output goes to the application message manager when an application object exists,
            // and to the console otherwise.
            if (CyApp.GetCurrentApp() != null)
            {
                CyApp.CurrentMsgMgr.WriteLine(msg);
            }
            else
            {
                Console.WriteLine(msg);
            }
        }

        #endregion // Public Methods

        #region Public Properties

        public string Label
        {
            get { return m_label; }
            set { m_label = value; }
        }

        /// <summary>
        /// get TimeSpan
        /// </summary>
        public TimeSpan TotalTimeSpan
        {
            get { return m_total; }
        }

        /// <summary>
        /// get last latched TimeSpan
        /// </summary>
        public TimeSpan LatchTimeSpan
        {
            get { return m_slice; }
        }

        /// <summary>
        /// True if using high resolution timings
        /// </summary>
        public bool IsHighRes
        {
            get { return m_isHighRes; }
        }

        /// <summary>
        /// Convert the total time into a "seconds" string with specified suffix.
        /// </summary>
        /// <param name="suffix">suffix can be anything, including CR or LF or spaces</param>
        /// <returns>TimeSpan of the total accumulated time string</returns>
        public string TotalTimeString(string suffix)
        {
            return FormatTimeSpan(TotalTimeSpan, suffix);
        }

        /// <summary>
        /// Convert the last time into a "seconds" string with specified suffix.
        /// </summary>
        /// <param name="suffix">suffix can be anything, including CR or LF or spaces</param>
        /// <returns>TimeSpan of the last slice of accumulated time string</returns>
        public string LatchTimeString(string suffix)
        {
            return FormatTimeSpan(LatchTimeSpan, suffix);
        }

        /// <summary>
        /// how to format a timespan for text.
        /// </summary>
        /// <param name="span">TimeSpan entity.</param>
        /// <param name="suffix">suffix can be anything, including CR or LF or spaces</param>
        /// <returns>TimeSpan interval as total seconds.</returns>
        public string FormatTimeSpan(TimeSpan span, string suffix)
        {
            double timespan = span.TotalSeconds;
            // Seconds are right-aligned in 14 characters with 7 decimals, using the current
            // culture. 1.5 seconds gives five spaces followed by 1.5000000.
            string str = String.Format("{0,14:F7}{1}", timespan, suffix);
            return str;
        }

        #endregion // Public Properties
    }
}

using System;
using System.ComponentModel;
using System.Windows.Forms;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// A class for displaying and updating a progress bar for a build.
    /// This class can be run on any thread.
    /// 
    /// IMPORTANT: The running of Start, Stop, and StartingPhase cannot 
    /// be interleaved with another instance running them. This class will
    /// not handle itself gracefully if that happens. It's intended use is 
    /// for a single builder thread. Since that is the only purpose of this
    /// class I don't think it will be a big issue.
    /// </summary>
    public class CyBuildProgressBar : ICyBuildProgressMonitor, IDisposable
    {
        private const int TIMER_DELAY = 250;

        /// <summary>
        /// This instance seen through the monitor interface, used for re-invoking on the UI thread.
        /// </summary>
        private ICyBuildProgressMonitor m_monitor;

        private Timer                   m_timer;
        private string                  m_messageTag;
        private CyBuildPhaseData[]  m_stages;
        /// <summary>
        /// Index into m_stages of the stage now running.
        /// </summary>
        private int                     m_statesComplete;
        private WellaTo m_framework;
        private CyStatusBarProgressSection m_progressBar;

        /// <summary>
        /// Performs interpolation for a more fluid looking progress bar.
        /// </summary>
        private double m_progress = 0.0;
        private int m_maxProgress = 0;
        /// <summary>
        /// Sum of the estimates of every stage up to and including the current one. This is
        /// the target the ticks approach.
        /// </summary>
        private int m_curMaxProgres = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="framework">The framework for interop</param>
        public CyBuildProgressBar(WellaTo framework)
        {
            m_framework = framework;
            m_monitor = this;

            // timer allows progress bar to be a bit more interactive/smooth.
            m_timer = new Timer();
            // A Windows Forms timer raises Tick on the UI thread, the same thread Start, Stop and
            // StartingPhase are marshalled to.
            m_timer.Interval = TIMER_DELAY;
            m_timer.Tick += new EventHandler(m_timer_Tick);
        }

        /// <summary>
        /// gets the description for the given stage.
        /// </summary>
        /// <param name="stage">The stage to return</param>
        /// <returns>And empty string if stage is our of bounds</returns>
        private string GetStatusMessage(int stage)
        {
            string msg = String.Empty;

            // get the message of the current stage. (may be empty)
            if (stage < m_stages.Length)
            {
                // With an empty stage array, only the tag is shown.
                msg = m_stages[stage].Name;
            }

            // prepend the message tag, if any
            msg = (String.IsNullOrEmpty(m_messageTag)) ? msg : String.Format("{0} {1}", m_messageTag, msg);

            return msg;
        }

        /// <summary>
        /// gets the description for the given stage.
        /// </summary>
        /// <param name="stage">The stage to return</param>
        /// <returns>And empty string if stage is our of bounds</returns>
        private string GetStatusPhase(int stage)
        {
            string phase = String.Empty;

            // get the message of the current stage. (may be empty)
            if (stage < m_stages.Length)
            {
                phase = m_stages[stage].Phase;
            }

            return phase;
        }

        /// <summary>
        /// Starts a new message
        /// </summary>
        /// <param name="stages">The stages that will be preformed, 
        /// in the exact order that they will be preformed</param>
        /// <param name="tag">A tag to prefix the percentage with</param>
        void ICyBuildProgressMonitor.Start(CyBuildPhaseData[] stages, string tag)
        {
            CyApp owner = CyApp.GetCurrentApp();
            if (owner.InvokeRequired)
            {
                // Explicit interface members are reachable only through the interface, so the call
                // goes through m_monitor. BeginInvoke queues the call on the UI thread and returns
                // at once.
                owner.BeginInvoke(new StartDelegate(m_monitor.Start), new object[] { stages, tag });
                return;
            }

            // Starts at zero, so ticks before the first StartingPhase find no gap and leave the
            // bar at 0.
            m_curMaxProgres = 0;
            m_maxProgress = 0;

            foreach (CyBuildPhaseData phase in stages)
            {
                // The bar's range is the sum of all stage estimates. Estimates of 10, 20 and 30
                // give a maximum of 60.
                m_maxProgress += phase.EstimatedTime;
            }

            m_messageTag = tag;

            // setup the stages and start the progress bar
            m_statesComplete = 0;
            m_stages = stages;
            m_progress = 0;

            if (m_progressBar != null)
            {
                // A repeated Start without Stop would otherwise leave the old section in place.
                m_progressBar.Dispose();
            }

            // creae a new progress bar
            m_progressBar = new CyStatusBarProgressSection(m_framework, GetStatusMessage(0), 0, m_maxProgress);
            // Compute the longest phase string that will be used and use that 
            // to determine the minimum width of the section.
            {
                string longestPhaseTextUsed = String.Empty;
                foreach (CyBuildPhaseData phase in m_stages)
                {
                    if ((phase.Phase != null) && (phase.Phase.Length > longestPhaseTextUsed.Length))
                    {
                        longestPhaseTextUsed = phase.Phase;
                    }
                }
                // The tag is sized once from the longest phase text so every later tag fits. Null
                // phases are ignored, and with no phase text the tag is empty.
                m_progressBar.SetMinTagWidthFromText(CreateTagTextFromPhaseText(longestPhaseTextUsed));
            }

            // start the update timer.
            m_timer.Start();
        }

        /// <summary>
        /// Create tag text from the specified text if possible.
        /// </summary>
        ///<param name="phaseText">Text to use as the basis for the tag text</param>
        ///<returns>The tag text created from the phase text</returns>
        private static string CreateTagTextFromPhaseText(string phaseText)
        {
            return !String.IsNullOrEmpty(phaseText) ? String.Format("[{0}]", phaseText) : String.Empty;
        }

        /// <summary>
        /// Stops the progress monitor.
        /// </summary>
        void ICyBuildProgressMonitor.Stop()
        {
            CyApp owner = CyApp.GetCurrentApp();
            if (owner.InvokeRequired)
            {
                owner.BeginInvoke(new StopDelegate(m_monitor.Stop), new object[] { });
                return;
            }

            // The timer stops first so no later tick touches the section being disposed.
            m_timer.Stop();
            if (m_progressBar != null)
            {
                m_progressBar.Dispose();
                m_progressBar = null;
            }
        }

        /// <summary>
        /// Invoked when the currently processed stage ended, and a new stage
        /// is staring. The new stage must be in the 'stages' array given to 
        /// the Start Method. You can skip ahead.
        /// </summary>
        /// <param name="phase">The stage in which we are starting</param>
        void ICyBuildProgressMonitor.StartingPhase(CyBuildPhaseData phase)
        {
            CyApp owner = CyApp.GetCurrentApp();
            if (owner.InvokeRequired)
            {
                owner.BeginInvoke(new StartingPhaseDelegate(m_monitor.StartingPhase), new object[] { phase });
                return;
            }

            // skip ahead to the next stage
            while (m_stages[m_statesComplete] != phase)
            {
                m_statesComplete++;
            }

            // we need to check here, because we may be starting our last stage still.
            if (m_statesComplete < m_stages.Length)
            {
                m_curMaxProgres = 0;
                for (int i = 0; i <= m_statesComplete; i++)
                {
                    m_curMaxProgres += m_stages[i].EstimatedTime;
                }
                m_progressBar.Description = GetStatusMessage(m_statesComplete);
                string phaseText = GetStatusPhase(m_statesComplete);
                m_progressBar.ProgressBarText = phaseText;
                m_progressBar.Tag = CreateTagTextFromPhaseText(phaseText);
                // The bar jumps to this stage's start. Skipped stages count as done. Stages A(10),
                // B(20), C(30) started as A then C give 0, then 30, out of a maximum of 60.
                m_progress = m_progressBar.Value = ((m_curMaxProgres - m_stages[m_statesComplete].EstimatedTime));
            }
        }

        /// <summary>
        /// Handles the timer event, used to make statu bar progress look more interactive.
        /// </summary>
        private void m_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                double remaining = m_curMaxProgres - m_progress;

                // get the tick fraction.
                double tick = ((((remaining) / m_stages[m_statesComplete].EstimatedTime) * TIMER_DELAY));

                // The bar never passes the current stage's end, so an overrunning stage waits
                // there until the next StartingPhase.
                m_progress = Math.Min(m_progress + tick, m_curMaxProgres);
                m_progressBar.Value = (int)m_progress;
            }
            catch (Exception)
            {
                // We don't care if this throws in the middle of a debug session.
            }
        }

        ///<summary>
        /// invoked to free up the resouces consumed by this object.
        ///</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ///<summary>
        /// invoked to free up the resouces consumed by this object.
        ///</summary>
        ~CyBuildProgressBar()
        {
            // Do not re-create Dispose clean-up code here.
            Dispose(false);
        }
        ///<summary>
        ///Method that does all the clean-up
        ///</summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                // free up managed objects here.
                m_framework = null;
                m_timer.Dispose();
                m_timer = null;
                if (m_progressBar != null)
                {
                    m_progressBar.Dispose();
                }
            }
        }

        /// <summary>
        /// Delegate for invoking this class in a thread safe manner.
        /// </summary>
        private delegate void StartDelegate(CyBuildPhaseData[] states, string tag);
        /// <summary>
        /// Delegate for invoking this class in a thread safe manner.
        /// </summary>
        private delegate void StartingPhaseDelegate(CyBuildPhaseData phase);
        /// <summary>
        /// Delegate for invoking this class in a thread safe manner.
        /// </summary>
        private delegate void StopDelegate();
    }
}

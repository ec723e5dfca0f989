/*
 * Tracks a project file through the NotLoaded, Saved and NotSaved states, driven by the action
 * results passed to MoveToNextState. Each call records the result and then, depending on the
 * current state, may switch to a new state. Any result not listed for the current state leaves the
 * state unchanged. A new instance starts NotLoaded with no result.
 */
namespace CalreVia.Common.PrjMgmt
{
    public class CyProjectFileLifeCycle
    {

        // Data members

        private LoadableFileLifeCycle m_currentState;
        private ActionResult m_latestResult;


        // Construction

        public CyProjectFileLifeCycle()
        {
            m_currentState = LoadableFileLifeCycle.NotLoaded;
            m_latestResult = ActionResult.None;
        }


        // Interface methods

        public LoadableFileLifeCycle CurrentState
        {
            get
            {
                return m_currentState;
            }
        }

        public ActionResult LatestResult
        {
            get
            {
                return m_latestResult;
            }
        }

        /// <summary>
        /// Stores the result before the switch, even when it causes no transition, so LatestResult
        /// always reflects the most recent call.
        /// </summary>
        public void MoveToNextState(ActionResult result)
        {
            m_latestResult = result;

            switch (m_currentState)
            {
                // From NotLoaded, only OpenSuccess loads the file, and it enters Saved; every
                // other result keeps it NotLoaded.
                case LoadableFileLifeCycle.NotLoaded:
                    if (m_latestResult == ActionResult.OpenSuccess)
                    {
                        m_currentState = LoadableFileLifeCycle.Saved;
                    }
                    break;

                case LoadableFileLifeCycle.Saved:
                    // A build, clean, setting change or failed close marks the file as changed;
                    // for example, Saved plus BuildSuccess gives NotSaved.
                    if (
                        (m_latestResult == ActionResult.BuildSuccess) ||
                        (m_latestResult == ActionResult.CleanSuccess) ||
                        (m_latestResult == ActionResult.CloseFailed) ||
                        (m_latestResult == ActionResult.SettingUpdated)
                      )
                    {
                        m_currentState = LoadableFileLifeCycle.NotSaved;
                    }
                    else if (m_latestResult == ActionResult.CloseSuccess)
                    {
                        m_currentState = LoadableFileLifeCycle.NotLoaded;
                    }
                    break;

                // From NotSaved, SaveSuccess returns to Saved and CloseSuccess unloads; any other
                // result, such as a second BuildSuccess, stays NotSaved.
                case LoadableFileLifeCycle.NotSaved:
                    if (m_latestResult == ActionResult.SaveSuccess)
                    {
                        m_currentState = LoadableFileLifeCycle.Saved;
                    }
                    else if (m_latestResult == ActionResult.CloseSuccess)
                    {
                        m_currentState = LoadableFileLifeCycle.NotLoaded;
                    }
                    break;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Base.RubberBandRouter;
using CyRubberBandRouter = NorleNo.Common.Base.RubberBandRouter.CyRubberBandRouter;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// The result of one routing pass of the rubber-band router: the routes found (one list of
    /// edges per connection), whether routing succeeded, and whether this was the last pass of
    /// the router thread.
    /// </summary>
    public class CyRbrRoute
    {
        public CyRbrRoute(List<List<CyEdge>> route, bool succeeded, string errorMessage, bool final)
        {
            Route = route ?? new List<List<CyEdge>>();
            Succeeded = succeeded;
            ErrorMessage = errorMessage ?? string.Empty;
            Final = final;
        }

        public List<List<CyEdge>> Route { get; private set; }
        public bool Succeeded { get; private set; }
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// True for the last result of the router thread: the route of the drop, or an empty one
        /// when the thread stops without routing.
        /// </summary>
        public bool Final { get; private set; }
    }

    /// <summary>
    /// Runs the rubber-band router on a thread of its own while shapes are moved. The editor puts
    /// the connections and obstacles of a move into <see cref="Data"/>, resets
    /// <see cref="RouterBusy"/> and sets <see cref="CalculateRoute"/>; the thread routes, calls
    /// the editor back with the result and sets <see cref="RouterBusy"/> again. Setting
    /// <see cref="Dropped"/> and signalling routes a last time and ends the thread (with
    /// <see cref="NeverMind"/> set too, it ends without routing).
    /// </summary>
    public class RoutingManager
    {
        /// <summary>What kind of move the routing is for; it sets how long to wait before routing.</summary>
        public enum MoveType
        {
            MOUSE_MOVE,
            ARROW_MOVE,
        }

        /// <summary>The connections and obstacles of the latest move, handed from the editor to the thread.</summary>
        public class CyRoutingData
        {
            readonly object m_lock = new object();
            List<KeyValuePair<CyVertex, CyVertex>> m_connections = new List<KeyValuePair<CyVertex, CyVertex>>();
            List<CyLineObstacle> m_lineObstacles = new List<CyLineObstacle>();
            List<CyRectangularObstacle> m_rectObstacles = new List<CyRectangularObstacle>();

            public void SetMoveData(IEnumerable<KeyValuePair<CyVertex, CyVertex>> connections,
                IEnumerable<CyLineObstacle> lineObstacles, IEnumerable<CyRectangularObstacle> rectObstacles)
            {
                lock (m_lock)
                {
                    m_connections = connections.ToList();
                    m_lineObstacles = lineObstacles.ToList();
                    m_rectObstacles = rectObstacles.ToList();
                }
            }

            internal void Get(out List<KeyValuePair<CyVertex, CyVertex>> connections,
                out List<CyLineObstacle> lineObstacles, out List<CyRectangularObstacle> rectObstacles)
            {
                lock (m_lock)
                {
                    connections = m_connections;
                    lineObstacles = m_lineObstacles;
                    rectObstacles = m_rectObstacles;
                }
            }
        }

        const int MouseIdleTime = 200;
        const int ArrowIdleTime = 500;

        readonly ValleRixSheetEditor.RbrRouterCallback m_callback;
        readonly CyRoutingData m_data = new CyRoutingData();
        readonly ManualResetEvent m_routerBusy = new ManualResetEvent(true);
        readonly AutoResetEvent m_calculateRoute = new AutoResetEvent(false);
        readonly ManualResetEvent m_threadExit = new ManualResetEvent(false);
        volatile bool m_neverMind;
        volatile bool m_dropped;
        volatile bool m_latestRouteSucceeded = true;
        int m_idleTimeBeforeRoute = MouseIdleTime;
        CyRubberBandRouter m_router;

        public RoutingManager(ValleRixSheetEditor.RbrRouterCallback callback)
        {
            m_callback = callback;
        }

        /// <summary>Gets the move data the next routing pass works on.</summary>
        public CyRoutingData Data { get { return m_data; } }

        /// <summary>Set (signalled) while the router is idle; reset while it routes.</summary>
        public ManualResetEvent RouterBusy { get { return m_routerBusy; } }

        /// <summary>Signalled to start a routing pass.</summary>
        public AutoResetEvent CalculateRoute { get { return m_calculateRoute; } }

        /// <summary>Signalled when the router thread has ended.</summary>
        public ManualResetEvent WaitForThreadExit { get { return m_threadExit; } }

        /// <summary>Gets the longest time, in milliseconds, a routing pass is expected to take.</summary>
        public int MaxExpectedRoutingtime { get { return 5000; } }

        /// <summary>Gets the time, in milliseconds, the editor waits after a move before routing.</summary>
        public int IdleTimeBeforeRoute { get { return m_idleTimeBeforeRoute; } }

        /// <summary>
        /// When set, the result of the pass under way is thrown away. Once the drop has asked for
        /// the last pass (<see cref="Dropped"/> set after this was cleared), a late request, as the
        /// idle timer's callback can still make after the timer is disposed, is ignored: that pass
        /// is routed and handed on.
        /// </summary>
        public bool NeverMind
        {
            get { return m_neverMind; }
            set
            {
                if (value && m_dropped) return;
                m_neverMind = value;
                CyRubberBandRouter router = m_router;
                if (value && router != null) router.StopRouting = true;
            }
        }

        /// <summary>When set, the router thread ends at its next wake-up.</summary>
        public bool Dropped
        {
            get { return m_dropped; }
            set { m_dropped = value; }
        }

        /// <summary>Gets whether the latest routing pass found routes for every connection.</summary>
        public bool LatestRouteSucceeded { get { return m_latestRouteSucceeded; } }

        /// <summary>Sets how long to wait before routing, by the kind of move.</summary>
        public void AdjustIdleTime(MoveType type)
        {
            m_idleTimeBeforeRoute = (type == MoveType.ARROW_MOVE) ? ArrowIdleTime : MouseIdleTime;
        }

        /// <summary>The body of the router thread.</summary>
        public void ThreadLoop()
        {
            try
            {
                while (true)
                {
                    m_calculateRoute.WaitOne();
                    if (m_dropped && m_neverMind) break;
                    // NeverMind throws away the pass under way when it is set; a pass asked for
                    // after that (a move, then the idle handler's request) is handed on.
                    m_neverMind = false;

                    List<KeyValuePair<CyVertex, CyVertex>> connections;
                    List<CyLineObstacle> lines;
                    List<CyRectangularObstacle> rects;
                    m_data.Get(out connections, out lines, out rects);

                    CyRubberBandRouter router = new CyRubberBandRouter();
                    m_router = router;
                    bool failed = router.Route(connections, rects, lines);
                    m_router = null;

                    m_latestRouteSucceeded = !failed;
                    // The pass asked for at the drop is the last: its routes are the final result.
                    bool final = m_dropped;
                    if (!m_neverMind && m_callback != null)
                    {
                        List<List<CyEdge>> routes = failed ? new List<List<CyEdge>>() : router.GetRoutes().ToList();
                        m_callback(new CyRbrRoute(routes, !failed, router.FailureMessage, final));
                    }
                    m_routerBusy.Set();
                    if (final) return;
                }
                if (m_callback != null) m_callback(new CyRbrRoute(null, m_latestRouteSucceeded, null, true));
            }
            finally
            {
                m_routerBusy.Set();
                m_threadExit.Set();
            }
        }
    }
}

/*
 * Routes wires between terminal pairs around rectangular and line obstacles on a grid, and returns
 * each route as a list of horizontal and vertical edges. PerformRouting picks a bounding box and
 * calls Route. Route aligns everything to the grid, orders the pairs and runs up to two passes of
 * SingleRouteIteration, retrying each failed pass with dense guide points. For each pair,
 * BuildOASG tries a clear single-bend route or projects both terminals out of their obstacles and
 * builds a graph whose path becomes right-angle edges. Each finished route then becomes a soft
 * obstacle for later pairs, and every per-pair list shares the pair index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

namespace NorleNo.Common.Base.RubberBandRouter
{
    public class CyRubberBandRouter
    {
        #region Constants
        /// <summary>
        /// Margin that CreateRectangularObstacle adds on every side of a merged obstacle. At 0 the
        /// merged box covers exactly the extent of the obstacles it merges.
        /// </summary>
        public const int HARD_HALO_SEPARATION = 0;

        public const int SOFT_HALO_SEPARATION = 1;

        /// <summary>
        /// Drawing units per grid step. GetRoutes multiplies grid coordinates by it, and
        /// ReduceBoundingBox scales its padding by it.
        /// </summary>
        public const int GRID_UNIT = 6;

        /// <summary>
        /// A box with all corners at the origin has Area 0, which the code treats as no box at all.
        /// Boundary and guide-point searches then skip their box filter, and alignment and
        /// translation leave the box alone. PerformRouting replaces it with a padded box around the
        /// terminals.
        /// </summary>
        private CyRectangularObstacle m_boundingBox = new CyRectangularObstacle(true, new CyVertex(0, 0), new CyVertex(0, 0), new CyVertex(0, 0), new CyVertex(0, 0));

        /// <summary>
        /// Starting bin count per axis. Route restores it at the start of each call, because
        /// PerformBinning can set m_numBins to 0.
        /// </summary>
        private const int INIT_NUM_BINS = 5;

        /// <summary>
        /// Grid units of margin for the dense guide grid (before adding half the route count), and
        /// the base padding for a soft bounding box.
        /// </summary>
        private const int MAX_SPREAD = 5;

        /// <summary>
        /// Used three ways: as the divisor that sets dense grid spacing, as the base padding for a
        /// hard bounding box, and as the tolerance in the final out-of-range check in
        /// SingleRouteIteration.
        /// </summary>
        private const int MAX_GRID_POINTS = 10;

        private const string FAILED_TOO_CONGESTED = "Rubber banding could not find enough room to place the wires. The schematic region involved in the rubber banding move could be too crowded.";

        private const bool SPARSE_OASG = true;

        /// <summary>
        /// Number of passes Route makes before giving up. Each pass can also make one retry with
        /// dense guide points.
        /// </summary>
        private const int MAX_ITERATIONS = 2;

        private const bool VERBOSE = true;
        #endregion


        #region Members
        /// <summary>
        /// Grid-aligned terminal pairs in routing order. Index i here matches index i in the
        /// projected, shifted, obstacle-id and final-route lists.
        /// </summary>
        private readonly List<CyPair<CyVertex, CyVertex>> m_startEndPairs;

        /// <summary>
        /// Where each terminal leaves its obstacle. The entry for a pair is created when its start
        /// is projected and completed when its end is projected.
        /// </summary>
        private readonly List<CyPair<CyVertex, CyVertex>> m_projectedStartEndPairs;

        /// <summary>
        /// Where each terminal was slid to before it could be projected. It equals the original
        /// terminal when no slide was needed.
        /// </summary>
        private readonly List<CyPair<CyVertex, CyVertex>> m_shiftedStartEndPairs;

        /// <summary>
        /// Every obstacle in play during a pass: the inputs, rectangles built from line obstacles,
        /// soft obstacles from routes already placed, and any merged boxes.
        /// </summary>
        private readonly List<CyRectangularObstacle> m_rectangularObstacleSet;

        /// <summary>
        /// Rebuilt for each non-trivial pair in BuildOASG. SingleRouteIteration then extracts a
        /// path from it between the projected terminals.
        /// </summary>
        private CyObstacleAvoidanceGraph m_obstacleAvoidingGraph;

        /// <summary>
        /// Refilled from the obstacle set by GatherObstacleCornerVertices, and extended by merged
        /// boxes. Many lookups index it directly with a terminal's ObsId, so that id must be -1 or
        /// a mapped key.
        /// </summary>
        private readonly Dictionary<int, CyRectangularObstacle> m_obsIdToObstacleMap;

        /// <summary>
        /// One edge list per pair, in routing order. GetRoutes later puts the lists back into the
        /// caller's order.
        /// </summary>
        private List<List<CyEdge>> m_finalRoutes;

        /// <summary>
        /// Bins per axis. 0 means binning is off.
        /// </summary>
        private int m_numBins;

        /// <summary>
        /// Intervals along X, each holding the obstacles whose horizontal extent touches it.
        /// </summary>
        private readonly List<CyIntervalBin> m_xBins;

        /// <summary>
        /// Intervals along Y, each holding the obstacles whose vertical extent touches it.
        /// </summary>
        private readonly List<CyIntervalBin> m_yBins;

        private bool m_createdBins;

        /// <summary>
        /// When set, GatherGuidePoints returns the dense grid. Route sets it for the retry after a
        /// failed pass.
        /// </summary>
        private bool m_needToTryWithMoreGuidePoints;

        /// <summary>
        /// Set from the second pass on, so graphs also get the sparse ring points.
        /// </summary>
        private bool m_needToTryWithSparseGuidePoints;

        /// <summary>
        /// For each pair, the ids of obstacles that own the start terminal. EasyRoute ignores them
        /// when checking crossings, and BuildOASG uses the id only when there is exactly one.
        /// </summary>
        private readonly List<List<int>> m_obsIdForStarts;

        /// <summary>
        /// For each pair, the ids of obstacles that own the end terminal, used the same way as
        /// m_obsIdForStarts.
        /// </summary>
        private readonly List<List<int>> m_obsIdForEnds;

        /// <summary>
        /// For each route position, the index of the caller's pair. It is reversed together with
        /// the pairs on the second pass.
        /// </summary>
        private readonly List<int> m_routeOrder;

        /// <summary>
        /// Preferred projection for the current pair's start. It is set only when both terminal
        /// obstacles are single and soft, and is NONE otherwise.
        /// </summary>
        private CyProjectionDirection m_prefStartProj;

        /// <summary>
        /// Preferred projection for the current pair's end, set under the same conditions as the
        /// start.
        /// </summary>
        private CyProjectionDirection m_prefEndProj;

        /// <summary>
        /// Turns on the direction pruning in FindInitialProjectionAndValidity and the centring
        /// rules for soft obstacles. It is off during dense retries.
        /// </summary>
        private bool m_trySmartProj;

        /// <summary>
        /// When set, GatherObstacleIdsForVertex merges all obstacles owning a terminal into one
        /// hard box.
        /// </summary>
        private bool m_combineSplitObs;

        /// <summary>
        /// Number of pairs, set by ReduceBoundingBox. It widens the box padding and the dense grid
        /// spread.
        /// </summary>
        private int m_numRoutes;
        #endregion


        #region Properties
        /// <summary>
        /// Reset to empty at the start of each Route. It is set on timeout or congestion, and stays
        /// empty when the input is off the grid.
        /// </summary>
        public string FailureMessage { get; private set; }

        /// <summary>
        /// Checked between the main steps. Once it is true, routing stops at the next check and
        /// reports a timeout. The router never resets it, so every later Route returns at once.
        /// </summary>
        public bool StopRouting { get; set; }
        #endregion 


        #region Constructor
        /// <summary>
        /// Sets the same starting state that ClearAllAtStart restores at each Route.
        /// </summary>
        public CyRubberBandRouter()
        {
            m_startEndPairs = new List<CyPair<CyVertex, CyVertex>>();

            m_projectedStartEndPairs = new List<CyPair<CyVertex, CyVertex>>();

            m_shiftedStartEndPairs = new List<CyPair<CyVertex, CyVertex>>();

            m_rectangularObstacleSet = new List<CyRectangularObstacle>();

            m_obsIdForStarts = new List<List<int>>();

            m_obsIdForEnds = new List<List<int>>();

            m_obsIdToObstacleMap = new Dictionary<int, CyRectangularObstacle>();

            m_finalRoutes = new List<List<CyEdge>>();

            m_xBins = new List<CyIntervalBin>();

            m_yBins = new List<CyIntervalBin>();

            m_routeOrder = new List<int>();

            m_numBins = INIT_NUM_BINS;

            m_createdBins = false;

            m_needToTryWithMoreGuidePoints = false;

            m_needToTryWithSparseGuidePoints = false;

            m_prefStartProj = CyProjectionDirection.NONE;

            m_prefEndProj = CyProjectionDirection.NONE;

            m_trySmartProj = true;

            StopRouting = false;

            m_combineSplitObs = false;

            FailureMessage = "";

            m_numRoutes = 0;
        }
        #endregion


        #region Helper Methods

        #region Initialization
        /// <summary>
        /// Full reset done at the start of each Route. Unlike ClearAll, it also restores the flags,
        /// the bin count, the route count and FailureMessage.
        /// </summary>
        private void ClearAllAtStart()
        {
            m_startEndPairs.Clear();

            m_projectedStartEndPairs.Clear();

            m_shiftedStartEndPairs.Clear();

            m_rectangularObstacleSet.Clear();

            m_obsIdForStarts.Clear();

            m_obsIdForEnds.Clear();

            m_obsIdToObstacleMap.Clear();

            m_finalRoutes.Clear();

            m_xBins.Clear();

            m_yBins.Clear();
            
            m_routeOrder.Clear();

            m_numBins = INIT_NUM_BINS;

            m_createdBins = false;

            m_needToTryWithMoreGuidePoints = false;

            m_needToTryWithSparseGuidePoints = false;

            m_prefStartProj = CyProjectionDirection.NONE;

            m_prefEndProj = CyProjectionDirection.NONE;

            m_trySmartProj = true;

            m_combineSplitObs = false;
            
            FailureMessage = "";

            m_numRoutes = 0;
        }

        /// <summary>
        /// Corners are taken from x1,y1 plus the absolute width and height, so the first point is
        /// treated as the northwest corner.
        /// </summary>
        private CyRectangularObstacle CreateRectangularObstacle(bool isH, int x1, int y1, int x2, int y2)
        {
            int sep = HARD_HALO_SEPARATION;

            int height = y2 - y1;

            int width = x2 - x1;

            if (height < 0)
            {
                height *= -1;
            }

            if (width < 0)
            {
                width *= -1;
            }

            // Example: x1 2, y1 3, x2 8, y2 7 gives northwest (2,3), southwest (2,7), southeast
            // (8,7) and northeast (8,3), with a separation of 0.
            CyVertex nw = new CyVertex(x1 - sep, y1 - sep, true);

            CyVertex sw = new CyVertex(x1 - sep, y1 + height + sep, true);

            CyVertex se = new CyVertex(x1 + width + sep, y1 + height + sep, true);

            CyVertex ne = new CyVertex(x1 + width + sep, y1 - sep, true);

            CyRectangularObstacle rectObs = new CyRectangularObstacle(isH, nw, sw, se, ne);
            return rectObs;
        }

        /// <summary>
        /// Empties the per-pass lists but keeps the flags and m_routeOrder. This lets Route set the
        /// flags for the next pass, or for a retry, before reloading the snapshot.
        /// </summary>
        private void ClearAll()
        {
            m_startEndPairs.Clear();

            m_projectedStartEndPairs.Clear();

            m_shiftedStartEndPairs.Clear();

            m_finalRoutes.Clear();

            m_xBins.Clear();

            m_yBins.Clear();

            m_rectangularObstacleSet.Clear();

            m_obsIdToObstacleMap.Clear();

            m_obsIdForEnds.Clear();

            m_obsIdForStarts.Clear();
        }

        /// <summary>
        /// The finalizer only clears managed lists.
        /// </summary>
        ~CyRubberBandRouter()
        {
            ClearAll();
        }
        #endregion


        #region Start/End set
        /// <summary>
        /// Marks the terminal roles that the projection code reads through IsStart and IsEnd.
        /// </summary>
        private void AddStartEndPair(CyVertex start, CyVertex end)
        {
            // Terminals are not corners, so BuildOASG keeps them as graph nodes even when they lie
            // inside an obstacle.
            start.Corner = false;

            start.IsStart = true;

            start.IsEnd = false;

            end.Corner = false;

            end.IsEnd = true;

            end.IsStart = false;

            m_startEndPairs.Add(new CyPair<CyVertex, CyVertex>(start, end));
        }

        /// <summary>
        /// The start projection creates the entry at this index, padding the list with nulls if
        /// needed. The end projection assumes that entry already exists.
        /// </summary>
        private void AddProjectedVertex(CyVertex projectedVertex, int index, bool isStart)
        {
            if (isStart)
            {
                // Pads with nulls up to the pair's index, so a start entry can be stored at its
                // own index.
                while (m_projectedStartEndPairs.Count <= index)
                {
                    m_projectedStartEndPairs.Add(null);
                }

                m_projectedStartEndPairs[index] = new CyPair<CyVertex, CyVertex>(projectedVertex, null);
            }
            else
            {
                m_projectedStartEndPairs[index].Second = projectedVertex;
            }
        }
        #endregion


        #region Get Guide Points
        /// <summary>
        /// Produces a grid of about MAX_GRID_POINTS steps per axis, widened by the spread, and
        /// skips points inside obstacles. Each step is at least 1.
        /// </summary>
        private IEnumerable<CyVertex> GatherDenseGuidePoints()
        {
            // Example: with 4 routes the grid reaches 5 + 2 = 7 grid units beyond the obstacle
            // extent on every side.
            int maxSpread = MAX_SPREAD + m_numRoutes/2;

            int leftObsId, rightObsId, topObsId, bottomObsId;

            // When no obstacle passes the box filter, every id is -1, the extent collapses to
            // 0..0, and the grid spans only -maxSpread..maxSpread.
            FindBoundaryObstacles(out leftObsId, out rightObsId, out topObsId, out bottomObsId);

            int leastX = leftObsId != -1 ? m_obsIdToObstacleMap[leftObsId].GetEdge(CyProjectionDirection.LEFT) : 0;

            int maxX = rightObsId != -1 ? m_obsIdToObstacleMap[rightObsId].GetEdge(CyProjectionDirection.RIGHT) : 0;

            int leastY = topObsId != -1 ? m_obsIdToObstacleMap[topObsId].GetEdge(CyProjectionDirection.UP) : 0;

            int maxY = bottomObsId != -1 ? m_obsIdToObstacleMap[bottomObsId].GetEdge(CyProjectionDirection.DOWN) : 0;

            // Example: an extent from 0 to 100 gives a step of 10. An extent of 5 gives 0, which
            // is raised to 1 below.
            int xInc = (maxX - leastX) / MAX_GRID_POINTS;

            int yInc = (maxY - leastY) / MAX_GRID_POINTS;

            if (xInc <= 0)
            {
                xInc = 1;
            }

            if (yInc <= 0)
            {
                yInc = 1;
            }
            
            // Each candidate point is tested against every obstacle, so cost grows with grid size
            // times obstacle count.
            for (int ix = leastX - maxSpread; ix < maxX + maxSpread; ix += xInc)
            {
                for (int iy = leastY - maxSpread; iy < maxY + maxSpread; iy += yInc)
                {
                    CyVertex v = new CyVertex(ix, iy);
                    if (!ContainedInAnyObstacle(v))
                    {
                        yield return v;
                    }
                }   
            }

            // This runs only once the sequence is fully enumerated, which BuildOASG's UnionWith
            // does. So only the first graph built after the flag is set uses dense points, and
            // later pairs in that iteration fall back to the sparse or empty set.
            m_needToTryWithMoreGuidePoints = false;
        }

        /// <summary>
        /// Places four points mult units diagonally outside each corner of each boundary obstacle.
        /// Example: a northwest corner at (10,10) with mult 3 gives (7,7). An obstacle that is
        /// extreme in several directions produces repeated points, which the caller's HashSet
        /// collects together.
        /// </summary>
        private IEnumerable<CyVertex> GatherGuidePointsFlavor1(int mult)
        {
            int leftObsId;

            int rightObsId;

            int topObsId;

            int bottomObsId;

            FindBoundaryObstacles(out leftObsId, out rightObsId, out topObsId, out bottomObsId);

            // The map is indexed with each id directly, so at least one obstacle must pass the box
            // filter; -1 is not a map key.
            foreach (int obsId in new[] { leftObsId, rightObsId, topObsId, bottomObsId })
            {
                CyRectangularObstacle lMost = m_obsIdToObstacleMap[obsId];

                CyVertex test1 = new CyVertex(lMost.NorthWest.X - mult, lMost.NorthWest.Y - mult);
                test1.Corner = true;
                // Corner set to true lets BuildOASG drop the point if it is flagged as inside an
                // obstacle. ObsId -1 ties it to no obstacle.
                test1.ObsId = -1;

                if (!ContainedInAnyObstacle(test1))
                {
                    yield return test1;
                }
                
                CyVertex test2 = new CyVertex(lMost.SouthWest.X - mult, lMost.SouthWest.Y + mult);
                test2.Corner = true;
                test2.ObsId = -1;

                if (!ContainedInAnyObstacle(test2))
                {
                    yield return test2;
                }
                
                CyVertex test3 = new CyVertex(lMost.SouthEast.X + mult, lMost.SouthEast.Y + mult);
                test3.Corner = true;
                test3.ObsId = -1;

                if (!ContainedInAnyObstacle(test3))
                {
                    yield return test3;
                }
                
                CyVertex test4 = new CyVertex(lMost.NorthEast.X + mult, lMost.NorthEast.Y - mult);
                test4.Corner = true;
                test4.ObsId = -1;

                if (!ContainedInAnyObstacle(test4))
                {
                    yield return test4;
                }
            }
        }

        /// <summary>
        /// Finds the obstacles with the smallest left and top edges and the largest right and
        /// bottom edges, among those inside the box (or all of them when there is no box). The
        /// return value counts how often a new extreme was found, not distinct obstacles. So it is
        /// at least 1 exactly when any obstacle was considered.
        /// </summary>
        private int FindBoundaryObstacles(out int leftObsId, out int rightObsId, out int topObsId, out int bottomObsId)
        {
            int leastX = int.MaxValue;

            int maxX = int.MinValue;

            int leastY = int.MaxValue;

            int maxY = int.MinValue;

            // -1 is returned for each side when no obstacle qualifies.
            leftObsId = rightObsId = topObsId = bottomObsId = -1;

            int cnt = 0;

            foreach (CyRectangularObstacle obstacle in m_rectangularObstacleSet)
            {
                // With no box (Area 0), every obstacle counts.
                if (m_boundingBox.Area <= 0 || m_boundingBox.ContainsObstacle(obstacle))
                {
                    if (obstacle.GetEdge(CyProjectionDirection.LEFT) < leastX)
                    {
                        leftObsId = obstacle.Id;

                        leastX = obstacle.GetEdge(CyProjectionDirection.LEFT);

                        cnt++;
                    }

                    if (obstacle.GetEdge(CyProjectionDirection.RIGHT) > maxX)
                    {
                        rightObsId = obstacle.Id;

                        maxX = obstacle.GetEdge(CyProjectionDirection.RIGHT);

                        cnt++;
                    }

                    if (obstacle.GetEdge(CyProjectionDirection.UP) < leastY)
                    {
                        topObsId = obstacle.Id;

                        leastY = obstacle.GetEdge(CyProjectionDirection.UP);

                        cnt++;
                    }

                    if (obstacle.GetEdge(CyProjectionDirection.DOWN) > maxY)
                    {
                        bottomObsId = obstacle.Id;

                        maxY = obstacle.GetEdge(CyProjectionDirection.DOWN);

                        cnt++;
                    }
                }
            }
            return cnt;
        }

        /// <summary>
        /// Rings the whole obstacle extent with eight points one unit outside it, then adds escape
        /// points for hard obstacles.
        /// </summary>
        private IEnumerable<CyVertex> GatherGuidePointsFlavor2()
        {
            int leftMostX;

            int rightMostX;

            int topMostY;

            int bottomMostY;

            int numFound = FindBoundaryObstacles(out leftMostX, out rightMostX, out topMostY, out bottomMostY);
            if (numFound >= 1)
            {
                // FindBoundaryObstacles gives obstacle ids; the points are placed by their edges.
                leftMostX = m_obsIdToObstacleMap[leftMostX].GetEdge(CyProjectionDirection.LEFT);
                rightMostX = m_obsIdToObstacleMap[rightMostX].GetEdge(CyProjectionDirection.RIGHT);
                topMostY = m_obsIdToObstacleMap[topMostY].GetEdge(CyProjectionDirection.UP);
                bottomMostY = m_obsIdToObstacleMap[bottomMostY].GetEdge(CyProjectionDirection.DOWN);

                CyVertex test1 = new CyVertex(leftMostX - 1, topMostY - 1);
                test1.Corner = true;
                test1.ObsId = -1;
                yield return test1;

                CyVertex test2 = new CyVertex(rightMostX + 1, topMostY - 1);
                test2.Corner = true;
                test2.ObsId = -1;
                yield return test2;

                CyVertex test3 = new CyVertex(leftMostX - 1, bottomMostY + 1);
                test3.Corner = true;
                test3.ObsId = -1;
                yield return test3;

                CyVertex test4 = new CyVertex(rightMostX + 1, bottomMostY + 1);
                test4.Corner = true;
                test4.ObsId = -1;
                yield return test4;

                // Example: extent x 10..30 and y 5..15. The corners are (9,4), (31,4), (9,16) and
                // (31,16). The midpoint column is 9 + (31 - 9) / 2 = 20, and the midpoint row is 4
                // + (16 - 4) / 2 = 10.
                CyVertex test5 = new CyVertex(leftMostX - 1 + ((rightMostX + 1) - (leftMostX - 1)) / 2, topMostY - 1);
                test5.Corner = true;
                test5.ObsId = -1;
                yield return test5;

                CyVertex test6 = new CyVertex(leftMostX - 1 + ((rightMostX + 1) - (leftMostX - 1)) / 2, bottomMostY + 1);
                test6.Corner = true;
                test6.ObsId = -1;
                yield return test6;

                CyVertex test7 = new CyVertex(leftMostX - 1, topMostY - 1 + ((bottomMostY + 1) - (topMostY - 1)) / 2);
                test7.Corner = true;
                test7.ObsId = -1;
                yield return test7;

                CyVertex test8 = new CyVertex(rightMostX + 1, topMostY - 1 + ((bottomMostY + 1) - (topMostY - 1)) / 2);
                test8.Corner = true;
                test8.ObsId = -1;
                yield return test8;
            }

            // Corners of hard obstacles that sit inside another obstacle cannot be graph nodes, so
            // points pushed out from them give the graph a way around.
            foreach (CyRectangularObstacle rectObs in m_rectangularObstacleSet)
            {
                if (m_boundingBox.Area <= 0 || m_boundingBox.ContainsObstacle(rectObs))
                {
                    if (rectObs.IsHard)
                    {
                        foreach (CyVertex v in GatherGuidePointsOutsideBox(rectObs))
                        {
                            yield return v;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each corner of a hard obstacle that lies inside another obstacle, projects the
        /// corner outward. Results that cannot be projected are skipped.
        /// </summary>
        private IEnumerable<CyVertex> GatherGuidePointsOutsideBox(CyRectangularObstacle obs)
        {
            if (obs.NorthWest.ContainedInObstacle)
            {
                // continueOutsideSelf is true, so a corner starting in a foreign hard obstacle is
                // still stepped outward. The result is null if a step lands in a hard obstacle.
                CyVertex pointOutside = ProjectOutOfAllObstacles(
                    obs.NorthWest,
                    CyProjectionDirection.UP,
                    true,
                    0,
                    false);

                if (pointOutside != null)
                {
                    yield return pointOutside;
                }
            }

            if (obs.SouthWest.ContainedInObstacle)
            {
                // Each corner is pushed along its own side in turn: northwest up, southwest left,
                // southeast down, northeast right.
                CyVertex pointOutside = ProjectOutOfAllObstacles(
                    obs.SouthWest,
                    CyProjectionDirection.LEFT,
                    true,
                    0,
                    false);

                if (pointOutside != null)
                {
                    yield return pointOutside;
                }
            }

            if (obs.SouthEast.ContainedInObstacle)
            {
                CyVertex pointOutside = ProjectOutOfAllObstacles(
                    obs.SouthEast,
                    CyProjectionDirection.DOWN,
                    true,
                    0,
                    false);

                if (pointOutside != null)
                {
                    yield return pointOutside;
                }
            }

            if (obs.NorthEast.ContainedInObstacle)
            {
                CyVertex pointOutside = ProjectOutOfAllObstacles(
                    obs.NorthEast,
                    CyProjectionDirection.RIGHT,
                    true,
                    0,
                    false);

                if (pointOutside != null)
                {
                    yield return pointOutside;
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private IEnumerable<CyVertex> AddGuidePointsFlavor3()
        {
            int leftMostX;

            int rightMostX;

            int topMostY;
            
            int bottomMostY;

            int cnt = FindBoundaryObstacles(out leftMostX, out rightMostX, out topMostY, out bottomMostY);

            if (cnt >= 1)
            {
                CyVertex test1 = new CyVertex(leftMostX - 1, topMostY - 1);
                test1.Corner = true;
                test1.ObsId = -1;
                yield return test1;

                CyVertex test2 = new CyVertex(rightMostX + 1, topMostY - 1);
                test2.Corner = true;
                test2.ObsId = -1;
                yield return test2;

                CyVertex test3 = new CyVertex(leftMostX - 1, bottomMostY + 1);
                test3.Corner = true;
                test3.ObsId = -1;
                yield return test3;
                
                CyVertex test4 = new CyVertex(rightMostX + 1, bottomMostY + 1);
                test4.Corner = true;
                test4.ObsId = -1;
                yield return test4;
            }
            
            foreach (CyRectangularObstacle rectObs in m_rectangularObstacleSet)
            {
                // Besides obstacles inside the box, this also accepts obstacles that only overlap
                // the box, edges included.
                if (m_boundingBox.Area <= 0 ||
                    m_boundingBox.ContainsObstacle(rectObs) ||
                    (rectObs.NorthEast.X >= m_boundingBox.NorthWest.X &&
                    rectObs.NorthWest.X <= m_boundingBox.NorthEast.X &&
                    rectObs.NorthWest.Y <= m_boundingBox.SouthWest.Y &&
                    rectObs.SouthWest.Y >= m_boundingBox.NorthWest.Y))
                {
                    if (rectObs.IsHard)
                    {
                        foreach (CyVertex guidePoint in GatherGuidePointsOutsideBox(rectObs))
                        {
                            yield return guidePoint;
                        }   
                    }
                }
            }
        }

        /// <summary>
        /// Dense points replace the sparse set. With neither flag set, no guide points are added.
        /// </summary>
        private IEnumerable<CyVertex> GatherGuidePoints()
        {
            // Dense points win when both flags are set, as in the retry on the second pass.
            if (m_needToTryWithMoreGuidePoints)
            {
                #region NeedToTry with More Guide Points
                return GatherDenseGuidePoints();
                #endregion
            }

            if (m_needToTryWithSparseGuidePoints)
            {
                #region NeedToTry with Sparse Guide Points
                // Combines the outer ring with two rings around each boundary obstacle, at
                // distances 3 and 5.
                HashSet<CyVertex> vertexSet = new HashSet<CyVertex>();
                vertexSet.UnionWith(GatherGuidePointsFlavor2());
                vertexSet.UnionWith(GatherGuidePointsFlavor1(3));
                vertexSet.UnionWith(GatherGuidePointsFlavor1(5));
                return vertexSet;
                #endregion
            }

            // On the first pass the graph uses only obstacle corners and projected terminals.
            return new List<CyVertex>();
        }
        #endregion


        #region Routing Methods
        /// <summary>
        /// Scales grid routes back to drawing units by GRID_UNIT. For example, grid point (3,4)
        /// becomes (18,24). It reorders the routes into the caller's order only when the order list
        /// matches the route count, then clears the order, so a second call returns the routes
        /// unchanged.
        /// </summary>
        public IEnumerable<List<CyEdge>> GetRoutes()
        {
            // Scaling is redone on every call from m_finalRoutes.
            List<List<CyEdge>> routes = new List<List<CyEdge>>();
            for (int i = 0; i < m_finalRoutes.Count; i++)
            {
                List<CyEdge> scaledEdges = new List<CyEdge>();
                for (int j = 0; j < m_finalRoutes[i].Count; j++)
                {
                    int scaledFmX = m_finalRoutes[i][j].From.X * GRID_UNIT;
                    int scaledFmY = m_finalRoutes[i][j].From.Y * GRID_UNIT;

                    int scaledToX = m_finalRoutes[i][j].To.X * GRID_UNIT;
                    int scaledToY = m_finalRoutes[i][j].To.Y * GRID_UNIT;

                    CyEdge scaledEdge = new CyEdge(new CyVertex(scaledFmX, scaledFmY), new CyVertex(scaledToX, scaledToY));
                    scaledEdges.Add(scaledEdge);
                }

                routes.Add(scaledEdges);
            }

            // Reordering runs only when every pair produced a route, so positions and the order
            // list line up.
            if (m_routeOrder.Count == m_finalRoutes.Count && m_routeOrder.Count > 0)
            {
                m_finalRoutes.Clear();

                for (int i = 0; i < routes.Count; i++)
                {
                    // m_routeOrder[i] names the computed route that belongs at caller position i.
                    // Example: on the second pass with three routes the order is [2,1,0], so the
                    // output is routes 2, 1, 0, which undoes the reversal.
                    int idx = m_routeOrder.Count > 0 ? m_routeOrder[i] : i;

                    m_finalRoutes.Add(routes[idx]);
                }

                m_routeOrder.Clear();
            }

            return m_finalRoutes;
        }

        private void AddRectangularObstaclesForLines(IEnumerable<CyLineObstacle> obstacles)
        {
            foreach (CyLineObstacle line in obstacles)
            {
                // Line obstacles are converted here because this runs after PerformGridAlignment,
                // which does not touch lines.
                CyLineObstacle lineGridAligned = line.TransformedToGrid();

                CyEdge lineEdge = new CyEdge(lineGridAligned.NorthWest, lineGridAligned.SouthWest);
                // Passing line.Id keeps the line's id on its rectangle, so a terminal whose ObsId
                // names the line finds it.
                foreach (CyRectangularObstacle lineRectangle in CreateObstaclesFromEdges(new[] { lineEdge }, line.IsHard, line.Id))
                {
                    lineRectangle.SignalName = line.SignalName;
                    m_rectangularObstacleSet.Add(lineRectangle);
                }
            }
        }

        private IEnumerable<CyRectangularObstacle> CreateObstaclesFromRoute(IEnumerable<CyEdge> edgeList, bool isHard, string signalName)
        {
            // -1 keeps whatever id each new route obstacle was created with.
            foreach (CyRectangularObstacle obs in CreateObstaclesFromEdges(edgeList, isHard, -1))
            {
                obs.SignalName = signalName;
                yield return obs;
            }
        }

        /// <summary>
        /// Each edge becomes a rectangle with one unit of clearance on every side. For example, an
        /// edge from (2,3) to (2,7) becomes the box (1,2)-(3,8). ContainedInObstacle flags are
        /// refreshed in both directions on any obstacle it overlaps. obsid -1 keeps the id the new
        /// obstacle was created with.
        /// </summary>
        private IEnumerable<CyRectangularObstacle> CreateObstaclesFromEdges(IEnumerable<CyEdge> edgeList, bool isHard,int obsid)
        {
            foreach (CyEdge edge in edgeList)
            {
                // Only the coordinate along the edge decides which end comes first.
                CyManhattanOrientation orientation = edge.IsVertical ? CyManhattanOrientation.VERTICAL : CyManhattanOrientation.HORIZONTAL;

                CyVertex from = edge.From;

                CyVertex to = edge.To;

                // Puts from at the lower coordinate so the corners come out in northwest to
                // southeast order.
                if (from.GetCoordinate(orientation) > to.GetCoordinate(orientation))
                {
                    CyBasic.SwapValues(ref to, ref from);
                }

                // Create an obstacle for this edge.
                CyVertex nw = new CyVertex(from.X - 1, from.Y - 1);

                CyVertex sw = new CyVertex(from.X - 1, to.Y + 1);

                CyVertex se = new CyVertex(to.X + 1, to.Y + 1);

                CyVertex ne = new CyVertex(to.X + 1, from.Y - 1);

                CyRectangularObstacle edgeObs = new CyRectangularObstacle(isHard, nw, sw, se, ne);

                // Determine which vertex of each obstacle it overlaps with.
                foreach (CyRectangularObstacle o in m_rectangularObstacleSet)
                {
                    // The edge box and obstacle o overlap, edges included, when their X ranges and
                    // Y ranges both intersect.
                    if (o.NorthEast.X >= edgeObs.NorthWest.X && o.NorthWest.X <= edgeObs.NorthEast.X &&
                        o.NorthWest.Y <= edgeObs.SouthWest.Y && o.SouthWest.Y >= edgeObs.NorthWest.Y)
                    {
                        // Each overlapping obstacle overwrites these four flags in turn, so the
                        // last overlapping obstacle in the set decides them.
                        edgeObs.NorthWest.ContainedInObstacle = o.FullyContainsPoint(edgeObs.NorthWest);

                        edgeObs.SouthWest.ContainedInObstacle = o.FullyContainsPoint(edgeObs.SouthWest);

                        edgeObs.SouthEast.ContainedInObstacle = o.FullyContainsPoint(edgeObs.SouthEast);

                        edgeObs.NorthEast.ContainedInObstacle = o.FullyContainsPoint(edgeObs.NorthEast);

                        // Refreshes o's corners against the new box, in the other direction.
                        o.NorthWest.ContainedInObstacle = edgeObs.FullyContainsPoint(o.NorthWest);

                        o.SouthWest.ContainedInObstacle = edgeObs.FullyContainsPoint(o.SouthWest);

                        o.SouthEast.ContainedInObstacle = edgeObs.FullyContainsPoint(o.SouthEast);

                        o.NorthEast.ContainedInObstacle = edgeObs.FullyContainsPoint(o.NorthEast);
                    }
                }

                if (obsid != -1)
                {
                    edgeObs.Id = obsid;
                }

                // Results are yielded one at a time. SingleRouteIteration's AddRange inserts each
                // one before the next edge is built, so later edges of a route are checked against
                // its earlier pieces.
                yield return edgeObs;
            }
        }

        private ISet<CyVertex> GatherObstacleCornerVertices()
        {
            HashSet<CyVertex> points = new HashSet<CyVertex>();

            foreach (CyRectangularObstacle rectObs in m_rectangularObstacleSet)
            {
                // Refreshes the id map from the current set, so route obstacles and aligned
                // obstacles added since the last call can be looked up.
                m_obsIdToObstacleMap[rectObs.Id] = rectObs;

                // Every obstacle corner becomes a candidate graph node. BuildOASG later drops
                // corners flagged as inside another obstacle.
                points.Add(rectObs.NorthWest);

                points.Add(rectObs.SouthWest);

                points.Add(rectObs.SouthEast);

                points.Add(rectObs.NorthEast);
            }

            return points;
        }

        /// <summary>
        /// Splits the obstacle extent into m_numBins equal intervals per axis. If the extent is
        /// smaller than the bin count, binning is turned off by setting m_numBins to 0, and callers
        /// then test every obstacle.
        /// </summary>
        private void PerformBinning()
        {
            m_xBins.Clear();

            m_yBins.Clear();

            int minX = int.MinValue;

            int maxX = int.MaxValue;

            int minY = int.MinValue;

            int maxY = int.MaxValue;

            foreach (CyRectangularObstacle obs in m_rectangularObstacleSet)
            {
                minX = Math.Min(minX, obs.GetEdge(CyProjectionDirection.LEFT));

                minY = Math.Min(minY, obs.GetEdge(CyProjectionDirection.UP));

                maxX = Math.Min(maxX, obs.GetEdge(CyProjectionDirection.RIGHT));

                maxY = Math.Min(maxY, obs.GetEdge(CyProjectionDirection.DOWN));
            }

            if (maxX - minX < m_numBins || maxY - minY < m_numBins)
            {
                m_numBins = 0;

                return;
            }

            int start_x = minX;

            int start_y = minY;

            // Example with an extent of 0..50 and 5 bins: the intervals are 0-10, 10-20, 20-30,
            // 30-40 and 40-50. Neighbouring bins share their boundary value.
            int x_incr = (maxX - minX)/m_numBins;

            int y_incr = (maxY - minY)/m_numBins;

            for (int i = 0; i < m_numBins; i++)
            {
                int end_x = start_x + x_incr;

                int end_y = start_y + y_incr;

                CyIntervalBin xBin = new CyIntervalBin(start_x, end_x);

                m_xBins.Add(xBin);

                CyIntervalBin yBin = new CyIntervalBin(start_y, end_y);

                m_yBins.Add(yBin);

                start_x = end_x;

                start_y = end_y;
            }

            m_createdBins = true;

            AddObstaclesToBins();
        }

        /// <summary>
        /// VERTICAL selects the Y bins. Bins include both ends, so a coordinate on a shared
        /// boundary collects the obstacles of both bins, and the result can hold repeats.
        /// </summary>
        private IEnumerable<CyRectangularObstacle> GatherObstaclesInBin(int coordinate, CyManhattanOrientation orientation)
        {
            List<CyRectangularObstacle> list = new List<CyRectangularObstacle>();

            List<CyIntervalBin> binList = orientation == CyManhattanOrientation.VERTICAL ? m_yBins : m_xBins;

            foreach (CyIntervalBin bin in binList)
            {
                if (bin.Start <= coordinate && coordinate <= bin.End)
                {
                    list.AddRange(bin.Elements);
                }
            }

            return list;
        }

        private void AddObstaclesToBins()
        {
            foreach (CyRectangularObstacle obs in m_rectangularObstacleSet)
            {
                // Index i serves both axes, because both bin lists have m_numBins entries.
                for (int i = 0; i < m_numBins; i++)
                {
                    CyIntervalBin xBin = m_xBins[i];

                    CyIntervalBin yBin = m_yBins[i];

                    int xLeft = obs.GetEdge(CyProjectionDirection.LEFT);

                    int xRight = obs.GetEdge(CyProjectionDirection.RIGHT);

                    int yTop = obs.GetEdge(CyProjectionDirection.UP);

                    int yBot = obs.GetEdge(CyProjectionDirection.DOWN);

                    // The obstacle joins a bin when either of its edges falls inside the bin or it
                    // spans the whole bin.
                    if ((xLeft >= xBin.Start && xLeft <= xBin.End) ||
                        (xRight >= xBin.Start && xRight <= xBin.End) ||
                        (xLeft <= xBin.Start && xRight >= xBin.End))
                    {
                        xBin.AddElement(obs);
                    }

                    if ((yTop >= yBin.Start && yTop <= yBin.End) || (yBot >= yBin.Start && yBot <= yBin.End) ||
                        (yTop <= yBin.Start && yBot >= yBin.End))
                    {
                        yBin.AddElement(obs);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes, for every pair, the obstacle ids owning each terminal. EasyRoute and
        /// BuildOASG index these lists by pair number.
        /// </summary>
        private void MarkContainedCornerVertices(bool checkObs)
        {
            m_obsIdForStarts.Clear();

            m_obsIdForEnds.Clear();

            foreach (var startEndPair in m_startEndPairs)
            {
                // Clears the terminals' flags first, because GatherObstacleIdsForVertex only ever
                // sets them to true.
                startEndPair.First.ContainedInObstacle = startEndPair.Second.ContainedInObstacle = false;
            }

            if (checkObs)
            {
                // Corner flags are recomputed only when asked. Other passes keep the flags already
                // set.
                CheckObstacleContainment();
            }

            foreach (var startEndPair in m_startEndPairs)
            {
                // Runs once per pair in pair order, so the id lists stay indexed like
                // m_startEndPairs.
                m_obsIdForStarts.Add(GatherObstacleIdsForVertex(startEndPair.First));

                m_obsIdForEnds.Add(GatherObstacleIdsForVertex(startEndPair.Second));
            }
        }

        /// <summary>
        /// Marks every obstacle corner that lies inside a different obstacle. When binning produced
        /// bins, only obstacles sharing a bin with one of the obstacle's edges are tested. With
        /// zero bins all obstacles are tested.
        /// </summary>
        private void CheckObstacleContainment()
        {
            PerformBinning();

            foreach (CyRectangularObstacle rectObs in m_rectangularObstacleSet)
            {
                // All corners are cleared first, because the loop below only sets flags to true.
                rectObs.NorthWest.ContainedInObstacle = rectObs.NorthEast.ContainedInObstacle = rectObs.SouthWest.ContainedInObstacle = rectObs.SouthEast.ContainedInObstacle = false;
            }

            foreach (CyRectangularObstacle obs in m_rectangularObstacleSet)
            {
                IEnumerable<CyRectangularObstacle> obstaclesToCheckAgainst;

                if (m_numBins > 0)
                {
                    List<CyRectangularObstacle> obsInBins = new List<CyRectangularObstacle>();

                    foreach (CyProjectionDirection dir in CyRbrUtil.NontrivialDirections)
                    {
                        // An obstacle is gathered once for each of its edges, so it can appear
                        // several times. A repeat only sets the same flags again.
                        obsInBins.AddRange(GatherObstaclesInBin(obs.GetEdge(dir), CyRbrUtil.OrientationForDirection(dir)));
                    }

                    obstaclesToCheckAgainst = obsInBins;
                }
                else
                {
                    obstaclesToCheckAgainst = m_rectangularObstacleSet;
                }

                foreach (CyRectangularObstacle o2 in obstaclesToCheckAgainst)
                {
                    // Skips the obstacle itself, so a corner is never counted as inside its own
                    // rectangle.
                    if (o2.Id != obs.Id)
                    {
                        foreach (CyVertex vertex in obs.AllVertices)
                        {
                            if (o2.ContainsPoint(vertex))
                            {
                                vertex.ContainedInObstacle = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers every obstacle that holds the vertex or shares its signal name. The vertex's own
        /// obstacle comes first. An ObsId not found in the map is reset to -1. ObsId is set to the
        /// only match, or otherwise to the first match that holds the vertex. If merging is on, a
        /// hard obstacle covering all matches is added and becomes the owner.
        /// </summary>
        private List<int> GatherObstacleIdsForVertex(CyVertex vertex)
        {
            int tempHX = int.MaxValue;

            int maxHX = int.MinValue;
            
            int tempHY = int.MaxValue;

            int maxHY = int.MinValue;

            List<int> obstacleIdsBelongingToVertex = new List<int>();

            List<CyRectangularObstacle> obstaclesBelongingToVertex = new List<CyRectangularObstacle>();

            string signalName = null;

            // A known owner is listed first, and its signal name becomes the one to match.
            if (vertex.ObsId != -1)
            {
                if (m_obsIdToObstacleMap.ContainsKey(vertex.ObsId))
                {
                    CyRectangularObstacle rectObs = m_obsIdToObstacleMap[vertex.ObsId];

                    obstaclesBelongingToVertex.Add(rectObs);

                    obstacleIdsBelongingToVertex.Add(vertex.ObsId);

                    signalName = rectObs.SignalName;
                }
                else
                {
                    vertex.ObsId = -1;
                }
            }

            if (signalName == null)
            {
                signalName = vertex.SignalName;
            }

            foreach (CyRectangularObstacle obs in m_rectangularObstacleSet)
            {
                // Matching on signal name also claims obstacles of the same net, such as earlier
                // routes on that signal. EasyRoute can then run through them. A null obstacle
                // signal never matches.
                if (obs.FullyContainsPoint(vertex) || (obs.SignalName != null && obs.SignalName == signalName))
                {
                    vertex.ContainedInObstacle = true;
                    
                    // Avoids listing the owner a second time.
                    if (obs.Id != vertex.ObsId)
                    {
                        obstaclesBelongingToVertex.Add(obs);

                        obstacleIdsBelongingToVertex.Add(obs.Id);
                    }
                }
            }

            // With exactly one match, the terminal adopts it unless it already has an owner.
            if (obstaclesBelongingToVertex.Count == 1)
            {
                if (vertex.ObsId == -1)
                {
                    vertex.ObsId = obstaclesBelongingToVertex[0].Id;
                }
            }
            else
            {
                // Set to the first obstacle that fully contains the point if not already set.
                foreach (CyRectangularObstacle rectObs in obstaclesBelongingToVertex)
                {
                    if (rectObs.FullyContainsPoint(vertex))
                    {
                        vertex.ContainedInObstacle = true;

                        // An existing owner is kept. Only a terminal with no owner takes the first
                        // obstacle that holds it.
                        if (vertex.ObsId != -1)
                        {
                            break;
                        }
                        else
                        {
                            vertex.ObsId = rectObs.Id;

                            break;
                        }
                    }
                }

                if (m_combineSplitObs)
                {
                    // Combine all obstacles that belong to this vertex.
                    foreach(CyRectangularObstacle o in obstaclesBelongingToVertex)
                    {
                        // Example: owners (2,2)-(6,4) and (5,3)-(9,8) merge into a hard box
                        // (2,2)-(9,8).
                        if (o.NorthWest.X < tempHX)
                        {
                            tempHX = o.NorthWest.X;
                        }

                        if (o.NorthEast.X > maxHX)
                        {
                            maxHX = o.NorthEast.X;
                        }

                        if (o.NorthWest.Y < tempHY)
                        {
                            tempHY = o.NorthWest.Y;
                        }

                        if (o.SouthEast.Y > maxHY)
                        {
                            maxHY = o.SouthEast.Y;
                        }
                    }

                    CyRectangularObstacle newObs = CreateRectangularObstacle(true,
                                                                             tempHX, tempHY,
                                                                             maxHX, maxHY);

                    // The merged box goes into both the obstacle set and the map, and its id is
                    // listed, so EasyRoute ignores it as well.
                    m_rectangularObstacleSet.Add(newObs);

                    vertex.ContainedInObstacle = true;
                    
                    vertex.ObsId = newObs.Id;
                    
                    obstacleIdsBelongingToVertex.Add(newObs.Id);

                    m_obsIdToObstacleMap[newObs.Id] = newObs;
                }
            }

            return obstacleIdsBelongingToVertex;
        }

        private CyManhattanOrientation FindManhattanRoute(CyVertex start, CyVertex end, ICollection<int> ignoredObstacles)
        {
            CyManhattanOrientation mDir;
            // Horizontal-first is tried before vertical-first. NONE means neither L shape is
            // clear.
            if (NoObstaclesManhattan(start, end, CyManhattanOrientation.HORIZONTAL, ignoredObstacles))
            {
                mDir = CyManhattanOrientation.HORIZONTAL;
            }
            else if (NoObstaclesManhattan(start, end, CyManhattanOrientation.VERTICAL, ignoredObstacles))
            {
                mDir = CyManhattanOrientation.VERTICAL;
            }
            else
            {
                mDir = CyManhattanOrientation.NONE;
            }

            return mDir;
        }

        /// <summary>
        /// A soft obstacle cannot be crossed when either terminal lies exactly one unit inside any
        /// of its edges (a distance of 1). This keeps a wire from hugging another wire.
        /// </summary>
        private bool OkToCrossObstacle(CyRectangularObstacle obs, CyVertex start, CyVertex end)
        {
            if (obs.IsHard)
            {
                return false;
            }

            foreach (CyVertex vertex in new[] { start, end })
            {
                foreach (CyManhattanOrientation orientation in CyRbrUtil.NontrivialOrientations)
                {
                    int coordinate = vertex.GetCoordinate(orientation);
                    // Example: a soft obstacle's positive-side edge at 10 and a terminal at 9 give
                    // a distance of 1, so crossing is refused. A terminal at 8 gives 2, which is
                    // allowed.
                    int distPosDir = obs.GetEdge(orientation.GetDirectionForOrientation(true)) - coordinate;
                    int distNegDir = coordinate - obs.GetEdge(orientation.GetDirectionForOrientation(false));

                    if ((0 < distPosDir && distPosDir <= 1) ||
                       (0 < distNegDir && distNegDir <= 1))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks both legs of the L route through the midpoint. Each terminal must not be blocked
        /// in the direction it leaves by, and neither leg may cross an obstacle that is not
        /// ignored. ClearInDirection returning null counts as clear, and only an explicit false
        /// blocks.
        /// </summary>
        private bool NoObstaclesManhattan(CyVertex start, CyVertex end, CyManhattanOrientation firstOrientation, ICollection<int> ignoredObstacles)
        {
            bool noObs = true;

            CyVertex midpoint = GetManhattanMidpoint(start, end, firstOrientation);

            CyManhattanOrientation secondOrientation = firstOrientation.Invert();

            // When the terminals share a row or column, the midpoint equals one of them, so the
            // route is a single straight leg. Example: start (2,5), end (2,9), HORIZONTAL gives
            // midpoint (2,5), which is the start, so both terminals are checked along VERTICAL.
            if (midpoint.Equals(start) || midpoint.Equals(end))
            {
                CyManhattanOrientation orientation = midpoint.Equals(start) ? secondOrientation : firstOrientation;

                noObs &= start.ClearInDirection(GetRouteDirection(start, end, orientation)) != false;

                noObs &= end.ClearInDirection(GetRouteDirection(end, start, orientation)) != false;
            }
            else
            {
                noObs &= start.ClearInDirection(GetRouteDirection(start, midpoint, firstOrientation)) != false;

                CyRectangularObstacle startObstacle;
                
                // If the bend lies inside the start's own obstacle, the second leg also leaves
                // through that obstacle, so the start must be clear that way too.
                if(m_obsIdToObstacleMap.TryGetValue(start.ObsId, out startObstacle) && startObstacle.ContainsPoint(midpoint))
                {
                    noObs &= start.ClearInDirection(GetRouteDirection(midpoint, end, secondOrientation)) != false;
                }

                noObs &= end.ClearInDirection(GetRouteDirection(end, midpoint, secondOrientation)) != false;
            }

            // Each leg is checked from its terminal to the midpoint, so the bend itself belongs to
            // both legs.
            noObs &= CheckObstacleCrossings(start, midpoint, firstOrientation, ignoredObstacles);
            
            noObs &= CheckObstacleCrossings(end, midpoint, secondOrientation, ignoredObstacles);

            return noObs;
        }

        /// <summary>
        /// A leg blocks only when an obstacle's span across the leg overlaps it strictly, and the
        /// leg either passes an obstacle edge, runs exactly edge to edge, or has just one end
        /// inside. Soft obstacles may be crossed, except when a terminal lies within one unit
        /// inside an edge.
        /// </summary>
        private bool CheckObstacleCrossings(CyVertex start, CyVertex end, CyManhattanOrientation firstDirection, ICollection<int> ignoredObstacle)
        {
            // secondDirection runs across the leg. The leg's span in that direction is tested
            // against each obstacle's extent.
            CyManhattanOrientation secondDirection = CyRbrUtil.InvertOrientation(firstDirection);

            if (end.GetCoordinate(secondDirection) < start.GetCoordinate(secondDirection))
            {
                CyBasic.SwapValues(ref start, ref end);
            }

            foreach (CyRectangularObstacle rectObs in m_rectangularObstacleSet)
            {
                int st = start.GetCoordinate(secondDirection);

                int e = end.GetCoordinate(secondDirection);

                CyProjectionDirection neg2 = CyRbrUtil.GetDirectionForOrientation(secondDirection, false);

                CyProjectionDirection pos2 = CyRbrUtil.GetDirectionForOrientation(secondDirection, true);

                CyProjectionDirection neg1 = CyRbrUtil.GetDirectionForOrientation(firstDirection, false);

                CyProjectionDirection pos1 = CyRbrUtil.GetDirectionForOrientation(firstDirection, true);
                
                // Strict comparisons mean a leg lying exactly on an obstacle's edge is not
                // blocked. Example: a leg at y 5 meets an obstacle spanning y 3..7 (5 > 3 and 7 >
                // 5). A leg at y 5 beside an obstacle whose top is at 5 does not (5 > 5 is false).
                if (e > rectObs.GetEdge(neg2) && rectObs.GetEdge(pos2) > st)
                {
                    // Orders the ends along the leg, so f is always at most s.
                    if (end.GetCoordinate(firstDirection) < start.GetCoordinate(firstDirection))
                    {
                        CyBasic.SwapValues(ref start, ref end);
                    }

                    int f = start.GetCoordinate(firstDirection);

                    int s = end.GetCoordinate(firstDirection);

                    int n1 = rectObs.GetEdge(neg1);

                    int p1 = rectObs.GetEdge(pos1);

                    // Obstacles that own either terminal, including same-signal routes, never
                    // block.
                    if (!ignoredObstacle.Contains(rectObs.Id))
                    {
                        // Continuing the example, a leg from x 2 to x 10 and an obstacle spanning
                        // x 4..8 give 2 < 4 < 10, so the leg is blocked unless the obstacle is
                        // soft and crossable.
                        if ((f < n1 && n1 < s) ||
                            (f < p1 && p1 < s) ||
                            (f == n1 && s == p1) ||
                            rectObs.FullyContainsPoint(start) ^ rectObs.FullyContainsPoint(end))
                        {
                            if (!OkToCrossObstacle(rectObs, start, end))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        private bool ShouldDoTrivialRoute(CyVertex start, CyVertex end)
        {
            if (start.Equals(end))
            {
                // Points are directly under each other.
                return true;
            }

            // Assumes every non-negative ObsId on a terminal is already in the map.
            CyRectangularObstacle startObs = start.ObsId != -1 ? m_obsIdToObstacleMap[start.ObsId] : null;

            CyRectangularObstacle endObs = end.ObsId != -1 ? m_obsIdToObstacleMap[end.ObsId] : null;

            bool containsStart = false;

            bool containsEnd = false;

            // True when the start's obstacle already holds the end, or the end's obstacle holds
            // the start.
            if (startObs != null)
            {
                containsStart = startObs.FullyContainsPoint(end);
            }

            if (endObs != null)
            {
                containsEnd = endObs.FullyContainsPoint(start);
            }

            return containsStart || containsEnd;
        }

        private CyVertex GetManhattanMidpoint(CyVertex start, CyVertex end, CyManhattanOrientation orientation)
        {
            CyVertex mPoint = null; 

            switch (orientation)
            {
                case CyManhattanOrientation.HORIZONTAL:
                    // The first leg leaves the start horizontally. Example: (0,0) to (4,3) bends
                    // at (4,0).
                    mPoint = new CyVertex(end.X, start.Y);
                    break;

                case CyManhattanOrientation.VERTICAL:
                    // The first leg leaves the start vertically. Example: (0,0) to (4,3) bends at
                    // (0,3). Any other orientation, including NONE, returns null.
                    mPoint = new CyVertex(start.X, end.Y);
                    break;
            }

            return mPoint;
        }

        /// <summary>
        /// When the terminals share a point, or one terminal's obstacle holds the other terminal,
        /// the L route is accepted without any obstacle check. A zero-length leg is left out, but
        /// at least one edge is always stored.
        /// </summary>
        private bool EasyManhattanSingleBend(CyVertex start, CyVertex end, ICollection<int> ignoredObstacles, CyManhattanOrientation firstDirection)
        {
            bool trivial = ShouldDoTrivialRoute(start, end);

            if (trivial || NoObstaclesManhattan(start, end, firstDirection, ignoredObstacles))
            {
                CyVertex midpoint = GetManhattanMidpoint(start, end, firstDirection);

                // New vertex objects are built for the terminals, so the route does not share
                // objects with the stored pairs.
                CyEdge first = new CyEdge(new CyVertex(start.X, start.Y), midpoint);
                
                CyEdge second = new CyEdge(midpoint, new CyVertex(end.X, end.Y));

                List<CyEdge> firstEndRoute = new List<CyEdge>();

                // The end-side leg is stored first. Example: (0,0) to (4,3) horizontally stores
                // (4,0)-(4,3), then (0,0)-(4,0). When start equals end, both legs are trivial and
                // only the first is stored.
                if (!second.IsTrivial)
                {
                    firstEndRoute.Add(second);
                }
                
                if (!first.IsTrivial || firstEndRoute.Count == 0)
                {
                    firstEndRoute.Add(first);
                }

                m_finalRoutes.Add(firstEndRoute);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries an L route in the obstacle's preferred orientation first, then in the other one.
        /// For a hard start obstacle the first leg runs across its orientation, and for a soft one
        /// along it. With no start obstacle, horizontal is tried first. Obstacles that own either
        /// terminal are ignored when checking for crossings.
        /// </summary>
        private bool EasyRoute(CyVertex start, CyVertex end, int pairIndex) 
        {
            HashSet<int> ignoredObIds = new HashSet<int>();

            // Obstacles owning either terminal are ignored, so the route may leave its own pin or
            // join its own net.
            ignoredObIds.UnionWith(m_obsIdForStarts[pairIndex]);
            
            ignoredObIds.UnionWith(m_obsIdForEnds[pairIndex]);

            CyManhattanOrientation mDir = CyManhattanOrientation.HORIZONTAL;

            CyRectangularObstacle sObs;
            
            if (m_obsIdToObstacleMap.TryGetValue(start.ObsId, out sObs))
            {
                // Example: a terminal on a hard horizontal obstacle tries vertical first, and one
                // on a soft horizontal wire tries horizontal first.
                mDir = sObs.IsHard ? sObs.Orientation.Invert() : sObs.Orientation;
            }

            if (EasyManhattanSingleBend(start, end, ignoredObIds, mDir))
            {
                return true;
            }

            // If both orientations fail, BuildOASG falls back to projection and the graph.
            if (EasyManhattanSingleBend(start, end, ignoredObIds, mDir.Invert()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Three shortcuts, tried in order: start and end are the same point; both terminals
        /// project to the same point, giving two projection stubs; or both terminals sit on the
        /// same hard obstacle but neither lies on its boundary, giving an L route through the
        /// obstacle that goes horizontal first.
        /// </summary>
        private bool TrivialRoute(CyPair<CyVertex, CyVertex> startEnd, CyPair<CyVertex, CyVertex> projectedStartEnd)
        {
            CyVertex start = startEnd.First;

            CyVertex end = startEnd.Second;

            List<CyEdge> routeList = new List<CyEdge>();

            if (start != null && end != null && start.Equals(end))
            {
                // A zero-length edge stands for the route when the terminals coincide.
                routeList.Add(new CyEdge(start, end));

                m_finalRoutes.Add(routeList);

                return true;
            }

            if (projectedStartEnd != null)
            {
                CyVertex projectedStart = projectedStartEnd.First;

                CyVertex projectedEnd = projectedStartEnd.Second;

                // When both projections meet, the route is just the two stubs into that shared
                // point.
                if (projectedStart.Equals(projectedEnd))
                {
                    routeList.Add(new CyEdge(start, projectedStart));

                    routeList.Add(new CyEdge(end, projectedEnd));

                    m_finalRoutes.Add(routeList);

                    return true;
                }
            }

            if (start != null && end != null && start.ObsId == end.ObsId && start.ObsId != -1)
            {
                CyRectangularObstacle rectObs = m_obsIdToObstacleMap[start.ObsId];
                bool startEndOnSameEdge = (start.X == rectObs.NorthWest.X || start.X == rectObs.NorthEast.X || start.Y == rectObs.NorthWest.Y || start.Y == rectObs.SouthWest.Y ||
                    (end.X == rectObs.NorthWest.X || end.X == rectObs.NorthEast.X || end.Y == rectObs.NorthWest.Y || end.Y == rectObs.SouthWest.Y));
                if (rectObs.IsHard && !startEndOnSameEdge)
                {
                    // The horizontal leg runs at start.Y and the vertical leg at end.X, with no
                    // obstacle check; both terminals are inside the same hard obstacle.
                    routeList.Add(new CyEdge(new CyVertex(start.X, start.Y), new CyVertex(end.X, start.Y)));

                    routeList.Add(new CyEdge(new CyVertex(end.X, start.Y), new CyVertex(end.X, end.Y)));

                    m_finalRoutes.Add(routeList);

                    return true;
                }
            }

            return false;
        }
        #endregion


        #region Visibility Graph Method
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private KeyValuePair<CyVertex, CyVertex> PickNextClosestVertex(CyVertex prevVertex, ICollection<CyVertex> verticesSeen,
                                                                              SortedDictionary<CyVertex, CyVertex> allVertices)
        {
            int minPtDist = 100000;
            KeyValuePair<CyVertex, CyVertex> minDistP = new KeyValuePair<CyVertex, CyVertex>();

            int cnt = 0;

            foreach (KeyValuePair<CyVertex, CyVertex> currP in allVertices)
            {
                cnt++;

                if (verticesSeen.Contains(currP.Key))
                {
                    continue;
                }

                // The squared distance is enough for picking the smallest, so no square root is
                // taken.
                int distance = (((currP.Key.X - prevVertex.X)*(currP.Key.X - prevVertex.X)) +
                                ((currP.Key.Y - prevVertex.Y)*(currP.Key.Y - prevVertex.Y)));

                if (cnt == 1)
                {
                    minPtDist = distance;
                    minDistP = currP;
                }

                if (distance < minPtDist)
                {
                    minPtDist = distance;
                    minDistP = currP;
                }
            }

            return minDistP;
        }

        /// <summary>
        /// Builds the obstacle-avoiding graph for pair currIndex, first trying cheaper shortcuts.
        /// Returns false only on timeout or when a terminal cannot be projected out of the
        /// obstacles. trivialRouteCompleted means a route has already been added to m_finalRoutes
        /// and the graph must not be searched.
        /// </summary>
        private bool BuildOASG(int currIndex, out bool trivialRouteCompleted)
        {
            trivialRouteCompleted = false;

            // Corners are gathered first because this also refreshes the id map that
            // MarkContainedCornerVertices and the projection code look up.
            ISet<CyVertex> allPoints = GatherObstacleCornerVertices();

            // Corner containment is computed only for the first pair. Later pairs reuse it, even
            // though obstacles from earlier routes have been added since.
            bool checkObs = (currIndex == 0);

            MarkContainedCornerVertices(checkObs);

            CyPair<CyVertex, CyVertex> startEnd = m_startEndPairs[currIndex];

            CyVertex start = startEnd.First;

            CyVertex end = startEnd.Second;

            // EasyRoute reads the owner lists just built by MarkContainedCornerVertices at the
            // same index.
            bool easyRouteCompleted = EasyRoute(start, end, currIndex);

            if (easyRouteCompleted)
            {
                trivialRouteCompleted = true;

                // The projected and shifted lists must stay index-aligned with m_startEndPairs, so
                // the terminals are stored here as their own projections.
                m_projectedStartEndPairs.Add(new CyPair<CyVertex, CyVertex>(start, end));

                m_shiftedStartEndPairs.Add(new CyPair<CyVertex, CyVertex>(start, end));

                return true;
            }
            
            if (StopRouting)
            {
                FailureMessage = "Rubber banding for wires timed out.";

                return false;
            }

            // Project the start/end points onto the boundary of the obstacles.
            CyRectangularObstacle obs1, obs2;

            // A terminal with zero or several owners gives -1. TryGetValue then normally finds
            // nothing, so preferences fall back to NONE.
            int obsId1 = m_obsIdForStarts[currIndex].Count == 1 ? m_obsIdForStarts[currIndex][0] : -1;

            int obsId2 = m_obsIdForEnds[currIndex].Count == 1 ? m_obsIdForEnds[currIndex][0] : -1;

            m_obsIdToObstacleMap.TryGetValue(obsId1, out obs1);

            m_obsIdToObstacleMap.TryGetValue(obsId2, out obs2);
            
            // Preferred directions are used only when both terminals sit on single soft obstacles,
            // such as existing wires.
            if(obs1 == null || obs2 == null || obs1.IsHard || obs2.IsHard)
            {
                m_prefEndProj = m_prefStartProj = CyProjectionDirection.NONE;
            }
            else
            {
                m_prefStartProj = FindPreferredProjectionDirection(obs1, start, end);

                m_prefEndProj = FindPreferredProjectionDirection(obs2, end, start);
            }

            // The start must be projected before the end. Projecting the start creates the entries
            // at this index in the projected and shifted lists, and the end only fills in their
            // second slot.
            bool rc = ProjectTerminalsOntoBoundaryIter(currIndex, true);
            
            if (rc)
            {
                rc = ProjectTerminalsOntoBoundaryIter(currIndex, false);
            }
            
            if (StopRouting)
            {
                FailureMessage = "Rubber banding for wires timed out.";

                return false;
            }

            if (!rc)
            {
                FailureMessage = FAILED_TOO_CONGESTED;

                return false;
            }

            CyPair<CyVertex, CyVertex> projectedStartEnd = m_projectedStartEndPairs[currIndex];

            CyVertex projectedStart = projectedStartEnd.First;

            CyVertex projectedEnd = projectedStartEnd.Second;

            // Marks the projected points as the graph's start and end before they join the vertex
            // set.
            projectedStart.IsStart = true;

            allPoints.Add(projectedStart);

            projectedEnd.IsEnd = true;
            
            allPoints.Add(projectedEnd);

            bool projectTrivialCompleted = TrivialRoute(startEnd, projectedStartEnd);

            if (projectTrivialCompleted)
            {
                trivialRouteCompleted = true;

                // The originals replace the projections so that later pairs on the same line,
                // which read these entries, line up with the real terminal.
                m_projectedStartEndPairs[currIndex] = startEnd;

                m_shiftedStartEndPairs[currIndex] = startEnd;

                return true;
            }

            // Guide points are gathered only after the shortcuts fail, so they are built only when
            // a graph is needed.
            allPoints.UnionWith(GatherGuidePoints());
            
            // Build Obstacle Avoiding Graph
            m_obstacleAvoidingGraph = new CyObstacleAvoidanceGraph();

            if (StopRouting)
            {
                FailureMessage = "Rubber banding for wires timed out.";

                return false;
            }

            // Vertices are swept in CyVertexComparerOASG order. Each new vertex is connected to
            // every earlier vertex it can reach with a clear single-bend path. Every earlier
            // vertex that gets connected is then dropped from the seen set, which keeps the graph
            // sparse.
            List<CyVertex> sortedVertices = new List<CyVertex>(allPoints);

            sortedVertices.Sort(new CyVertexComparerOASG());

            // Add Edges
            HashSet<CyVertex> seenVertices = new HashSet<CyVertex>();

            foreach (CyVertex currVertex in sortedVertices)
            {
                // A corner that lies inside another obstacle is never a graph node.
                if (!currVertex.Corner || !currVertex.ContainedInObstacle)
                {
                    // Try Horizontal Adjacent And Vertical Adjacent
                    List<CyVertex> removeVertices = new List<CyVertex>();
                    
                    // Each earlier vertex still in the seen set is tested with both L
                    // orientations, and the first clear one links it.
                    foreach (CyVertex seenV in seenVertices)
                    {
                        foreach (CyManhattanOrientation mDir in CyRbrUtil.NontrivialOrientations)
                        {
                            // An empty ignore list means graph edges respect every obstacle,
                            // including the terminals' own.
                            if (NoObstaclesManhattan(seenV, currVertex, mDir, new List<int>()))
                            {
                                CyEdge edge = new CyEdge(seenV, currVertex);
                                
                                m_obstacleAvoidingGraph.AddEdge(edge);
                             
                                removeVertices.Add(seenV);

                                break;
                            }
                        }
                    }

                    // Vertices are removed after the loop, because a HashSet cannot change while
                    // it is enumerated.
                    seenVertices.ExceptWith(removeVertices);

                    seenVertices.Add(currVertex);
                }
            }

            return true;
        }
        
        /// <summary>
        /// Keeps the direction toward the other terminal on the obstacle's own axis when the
        /// nearest edge faces that way. Otherwise it uses the cross-axis direction. A tie on an
        /// axis defaults to RIGHT or DOWN.
        /// </summary>
        private CyProjectionDirection FindPreferredProjectionDirection(CyRectangularObstacle obstacle, CyVertex first, CyVertex second)
        {
            // Example: first (2,2) and second (8,2) give horizontal RIGHT and vertical NONE, which
            // becomes DOWN.
            CyProjectionDirection horiz = GetRouteDirection(first, second, CyManhattanOrientation.HORIZONTAL);

            if (horiz == CyProjectionDirection.NONE)
            {
                horiz = CyProjectionDirection.RIGHT;
            }

            CyProjectionDirection vert = GetRouteDirection(first, second, CyManhattanOrientation.VERTICAL);

            if (vert == CyProjectionDirection.NONE)
            {
                vert = CyProjectionDirection.DOWN;
            }

            CyProjectionDirection obsClosestDir = obstacle.ClosestEdge(first, obstacle.Orientation);

            // For a vertical wire, closest is the vertical direction toward the other terminal and
            // farthest is the horizontal one; for a horizontal wire it is the other way round.
            CyProjectionDirection closest = obstacle.Orientation == CyManhattanOrientation.VERTICAL ? vert : horiz;

            CyProjectionDirection farthest = obstacle.Orientation == CyManhattanOrientation.VERTICAL ? horiz : vert;

            if (obsClosestDir == closest)
            {
                return closest;
            }

            return farthest;
        }

        private CyProjectionDirection GetRouteDirection(CyVertex start, CyVertex end, CyManhattanOrientation orientation)
        {
            int s = start.GetCoordinate(orientation);

            int e = end.GetCoordinate(orientation);

            if (s == e)
            {
                return CyProjectionDirection.NONE;
            }

            // The direction is the positive one of the orientation when the end lies beyond the
            // start on that axis.
            bool posDir = s < e;

            return CyRbrUtil.GetDirectionForOrientation(orientation, posDir);
        }

        /// <summary>
        /// For soft obstacles with smart projection on, directions toward the other terminal are
        /// kept and the opposite ones removed. When one axis covers the longer distance to the
        /// other terminal, the other axis is removed. A projection is returned only when exactly
        /// one direction is left.
        /// </summary>
        private CyVertex FindInitialProjectionAndValidity(
            CyVertex currentVertex, 
            int pairIndex,
            ISet<CyProjectionDirection> validDirections,
            out CyProjectionDirection finalDirection)
        {
            // Callers reach this only for a terminal with a mapped ObsId.
            CyRectangularObstacle rectObs = m_obsIdToObstacleMap[currentVertex.ObsId];

            finalDirection = CyProjectionDirection.NONE;

            if (!rectObs.IsHard && m_trySmartProj)
            {
                // Try and force the start/end to be projected away from the far end.
                CyVertex other = currentVertex.IsStart ? m_startEndPairs[pairIndex].Second : m_startEndPairs[pairIndex].First;

                foreach (CyManhattanOrientation orientation in CyRbrUtil.NontrivialOrientations)
                {
                    // posDir is false on a tie, so the negative direction is kept and the positive
                    // one may be removed.
                    bool posDir = other.GetCoordinate(orientation) > currentVertex.GetCoordinate(orientation);

                    CyProjectionDirection dir = CyRbrUtil.GetDirectionForOrientation(orientation, posDir);

                    // Example: current (5,5), other (9,2). RIGHT is kept and LEFT removed; on the
                    // vertical axis 2 < 5, so UP is kept and DOWN removed, if each kept direction
                    // was still valid.
                    if (validDirections.Contains(dir))
                    {
                        validDirections.Remove(CyRbrUtil.ReverseDirection(dir));
                    }
                }

                // Try and force the start/end to be projected in the direction with the farthest distance.
                Dictionary<CyManhattanOrientation, int> routeDistance = new Dictionary<CyManhattanOrientation, int>();

                foreach (CyManhattanOrientation orientation in CyRbrUtil.NontrivialOrientations)
                {
                    // Continuing the example: horizontal distance |5 - 9| = 4 and vertical
                    // distance |5 - 2| = 3. Horizontal is longer, so the vertical directions are
                    // removed if any horizontal one survives, which leaves RIGHT alone.
                    int dist = currentVertex.GetCoordinate(orientation) - other.GetCoordinate(orientation);

                    dist = Math.Abs(dist);

                    routeDistance[orientation] = dist;
                }

                foreach (CyManhattanOrientation orientation in CyRbrUtil.NontrivialOrientations)
                {
                    CyManhattanOrientation oInv = CyRbrUtil.InvertOrientation(orientation);

                    if (routeDistance[orientation] > routeDistance[oInv])
                    {
                        if (validDirections.Contains(CyRbrUtil.GetDirectionForOrientation(orientation, true)) ||
                            validDirections.Contains(CyRbrUtil.GetDirectionForOrientation(orientation, false)))
                        {
                            validDirections.Remove(CyRbrUtil.GetDirectionForOrientation(oInv, true));

                            validDirections.Remove(CyRbrUtil.GetDirectionForOrientation(oInv, false));
                        }
                    }
                }

                if (validDirections.Count == 1)
                {
                    // Try and Maintain Obstacle Boundary.
                    foreach (CyProjectionDirection projDir in validDirections)
                    {
                        finalDirection = projDir;

                        CyVertex tmpV = ProjectToObstacleEdge(currentVertex, rectObs, projDir);

                        return tmpV;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Swaps the forbidden direction for its reverse when the reverse is clear. The preferred
        /// direction then overrides everything else, but only when preferences were computed for
        /// both terminals.
        /// </summary>
        private void AdjustForForbiddenDirection(CyVertex currentVertex, CyProjectionDirection forbiddenDir, ISet<CyProjectionDirection> validDirections)
        {
            validDirections.Remove(forbiddenDir);

            CyProjectionDirection rForbDir = CyRbrUtil.ReverseDirection(forbiddenDir);

            bool? rForbClearInDir = currentVertex.ClearInDirection(rForbDir);

            // An unknown answer (null) does not count as clear; only an explicit true brings the
            // reverse back.
            if (rForbClearInDir.HasValue && rForbClearInDir.Value)
            {
                validDirections.Add(rForbDir);
            }

            // Both preferences are set only when BuildOASG found both terminal obstacles soft and
            // single.
            if (m_prefStartProj != CyProjectionDirection.NONE && m_prefEndProj != CyProjectionDirection.NONE)
            {
                CyProjectionDirection prefDir = currentVertex.IsStart ? m_prefStartProj : m_prefEndProj;

                if (prefDir != CyProjectionDirection.NONE && validDirections.Contains(prefDir))
                {
                    
                    validDirections.Clear();
                    
                    validDirections.Add(prefDir);
                }
            }
        }

        /// <summary>
        /// When a terminal is centred on an axis, both directions on that axis are allowed, and of
        /// the cross-axis pair only the nearer one is kept. A terminal colinear with its own wire
        /// may not project toward that wire's nearest edge.
        /// </summary>
        private void AdjustValidDirectionsForColinearity(CyVertex currentVertex, ISet<CyProjectionDirection> validDirections, Dictionary<CyProjectionDirection,int> distanceToEdge)
        {
            CyRectangularObstacle rectObs = m_obsIdToObstacleMap[currentVertex.ObsId];

            if (!rectObs.IsHard)
            {
                if (m_trySmartProj)
                {
                    foreach (CyManhattanOrientation orientation in CyRbrUtil.NontrivialOrientations)
                    {
                        CyProjectionDirection posDir = orientation.GetDirectionForOrientation(true);

                        CyProjectionDirection negDir = orientation.GetDirectionForOrientation(false);

                        // Example: left edge at 0, right edge at 10, terminal at x 5 gives equal
                        // distances, so both LEFT and RIGHT become valid.
                        if (distanceToEdge[posDir] == distanceToEdge[negDir])
                        {
                            validDirections.Add(posDir);

                            validDirections.Add(negDir);

                            CyManhattanOrientation invOrientation = CyRbrUtil.InvertOrientation(orientation);

                            CyProjectionDirection invPos = CyRbrUtil.GetDirectionForOrientation(invOrientation, true);

                            CyProjectionDirection invNeg = CyRbrUtil.GetDirectionForOrientation(invOrientation, false);

                            if (distanceToEdge[invPos] == distanceToEdge[invNeg])
                            {
                                validDirections.Add(invPos);

                                validDirections.Add(invNeg);
                            }

                            // On a cross-axis tie, both are added above and then this comparison
                            // fails, so the else branch keeps only the negative direction. With
                            // top 2 and bottom 4 away, UP stays and DOWN is removed.
                            if (distanceToEdge[invPos] < distanceToEdge[invNeg])
                            {
                                validDirections.Add(invPos);

                                validDirections.Remove(invNeg);
                            }
                            else
                            {
                                validDirections.Add(invNeg);

                                validDirections.Remove(invPos);
                            }
                        }
                    }
                }

                // A terminal lying on its wire's line may not project along the wire toward the
                // nearer end.
                if (rectObs.IsColinear(currentVertex))
                {
                    validDirections.Remove(rectObs.ClosestEdge(currentVertex, rectObs.Orientation));
                }
            }
        }

        /// <summary>
        /// Starts from the nearer edge on each axis and removes directions where the terminal is
        /// blocked. It then applies the colinearity, forbidden-direction and smart-projection
        /// rules. If one direction remains, it is used. Otherwise the first survivor is used, or
        /// its cross-axis partner when that is closer. At least one direction must survive, because
        /// tmpV is used without a null check.
        /// </summary>
        private CyVertex FindProjection(CyVertex currentVertex, int pairIndex, CyProjectionDirection forbiddenDir, out CyProjectionDirection finalDirection)
        {
            CyRectangularObstacle ct = m_obsIdToObstacleMap[currentVertex.ObsId];

            Dictionary<CyProjectionDirection, int> distanceToEdge = new Dictionary<CyProjectionDirection, int>();

            foreach (CyProjectionDirection dir in CyRbrUtil.NontrivialDirections)
            {
                distanceToEdge[dir] = ct.DistanceToEdge(currentVertex, dir);
            }

            HashSet<CyProjectionDirection> possibleProjDirs = new HashSet<CyProjectionDirection>();
            
            // A tie picks RIGHT, because the comparison is strict. The same holds for DOWN below.
            possibleProjDirs.Add(distanceToEdge[CyProjectionDirection.LEFT] < distanceToEdge[CyProjectionDirection.RIGHT] ?
                CyProjectionDirection.LEFT : CyProjectionDirection.RIGHT);
            
            possibleProjDirs.Add(distanceToEdge[CyProjectionDirection.UP] < distanceToEdge[CyProjectionDirection.DOWN] ?
                CyProjectionDirection.UP : CyProjectionDirection.DOWN);

            // Only directions known to be blocked are removed; unknown (null) ones stay.
            possibleProjDirs.RemoveWhere(dir => (currentVertex.ClearInDirection(dir) == false));

            AdjustValidDirectionsForColinearity(currentVertex, possibleProjDirs, distanceToEdge);

            AdjustForForbiddenDirection(currentVertex, forbiddenDir, possibleProjDirs);

            // The smart step may pick the direction on its own. Otherwise the loop below chooses
            // from the first survivor.
            CyVertex tmpV = FindInitialProjectionAndValidity(currentVertex, pairIndex, possibleProjDirs, out finalDirection);

            if (tmpV == null)
            {
                foreach (CyProjectionDirection projDir in possibleProjDirs)
                {
                    bool rev;

                    CyManhattanOrientation orientation = CyRbrUtil.OrientationForDirection(projDir, out rev);

                    CyManhattanOrientation invOrient = CyRbrUtil.InvertOrientation(orientation);

                    // Finds the cross-axis direction with the same sign, or its reverse when that
                    // one is not valid. Example: with {RIGHT, UP} valid and the first survivor
                    // RIGHT, UP is checked; at distance 2 against RIGHT's 4, UP is used.
                    CyProjectionDirection dir = CyRbrUtil.GetDirectionForOrientation(invOrient, rev);

                    if (!possibleProjDirs.Contains(dir))
                    {
                        dir = CyRbrUtil.ReverseDirection(dir);
                    }

                    if (possibleProjDirs.Contains(dir) && distanceToEdge[dir] < distanceToEdge[projDir])
                    {
                        finalDirection = dir;
                    }
                    else
                    {
                        finalDirection = projDir;
                    }

                    tmpV = ProjectToObstacleEdge(currentVertex, ct, finalDirection);

                    break;
                }
            }

            // Tags the projection with the terminal's obstacle, so ProjectOutOfAllObstacles
            // recognises it as its own.
            tmpV.ObsId = currentVertex.ObsId;
            return tmpV;
        }

        private CyVertex ProjectToObstacleEdge(CyVertex currentVertex, CyProjectionDirection direction)
        {
            CyRectangularObstacle obstacle = m_obsIdToObstacleMap[currentVertex.ObsId];

            CyVertex startProjectionV = ProjectToObstacleEdge(currentVertex, obstacle, direction);

            // Tags the projection with the terminal's owner, as FindProjection does.
            startProjectionV.ObsId = currentVertex.ObsId;

            return startProjectionV;
        }

        private CyVertex ProjectToObstacleEdge(CyVertex currentVertex, CyRectangularObstacle obstacle, CyProjectionDirection dir)
        {
            CyVertex startProjectionV;

            int x, y;

            // A vertical direction keeps X and takes the obstacle's edge as Y. Example: terminal
            // (5,5) and UP to a top edge at 2 give (5,2).
            if (dir.OrientationForDirection() == CyManhattanOrientation.VERTICAL)
            {
                x = currentVertex.X;

                y = obstacle.GetEdge(dir);
            }
            else
            {
                x = obstacle.GetEdge(dir);

                y = currentVertex.Y;
            }

            startProjectionV = new CyVertex(x, y);

            return startProjectionV;
        }

        private bool ContainedInAnyObstacle(CyVertex v)
        {
            // A linear scan over every obstacle.
            return m_rectangularObstacleSet.Exists(obstacle => obstacle.ContainsPoint(v));
        }

        /// <summary>
        /// If projection fails for a soft-obstacle terminal that is not also inside a hard
        /// obstacle, the terminal is slid one unit at a time along the obstacle's orientation, up
        /// to its length. The first shifted spot that projects is used. The original terminal is
        /// always restored afterwards, and the shift is recorded in m_shiftedStartEndPairs, so
        /// FinalizeRoute can add the connecting stub.
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryIter(int index, bool isStart)
        {
            CyPair<CyVertex, CyVertex> currStartEndPair = m_startEndPairs[index];

            bool rc = ProjectTerminalsOntoBoundary(index, isStart);
            
            if (rc)
            {
                if (isStart)
                {
                    // With no slide, the shifted start is the terminal itself. This also creates
                    // the shifted entry at this index.
                    m_shiftedStartEndPairs.Add(new CyPair<CyVertex, CyVertex>(currStartEndPair.First, null));
                }
                else
                {
                    m_shiftedStartEndPairs[index].Second = currStartEndPair.Second;
                }

                return true;
            }

            CyVertex currentVertex = isStart ? currStartEndPair.First : currStartEndPair.Second;

            int obsId = currentVertex.ObsId;

            // ObsId here is never -1: ProjectTerminalsOntoBoundary succeeds at once for a free
            // terminal, so only owned terminals fail and reach this point.
            CyRectangularObstacle ct = m_obsIdToObstacleMap[obsId];

            if (!ct.IsHard)
            {
                bool overlapsWithHardObstacle = false;
                
                foreach (var rectObs in m_rectangularObstacleSet)
                {
                    if (rectObs.IsHard && rectObs.ContainsPoint(currentVertex))
                    {
                        overlapsWithHardObstacle = true;

                        break;
                    }
                }

                if (!overlapsWithHardObstacle)
                {
                    CyManhattanOrientation orientation = ct.Orientation;

                    CyProjectionDirection dir = ct.ClosestEdge(currentVertex, orientation);

                    bool rev;
                    
                    // Only rev is used. It sets the sign of every one-unit step along the wire.
                    dir.OrientationForDirection(out rev);
                    
                    // Example: a vertical wire of height 6 allows at most 6 slide attempts.
                    int width = orientation == CyManhattanOrientation.VERTICAL ? ct.Height : ct.Width;
                    
                    int i = 0;
                    
                    CyVertex modV = new CyVertex(currentVertex);
                 
                    // Try the projection in one direction.
                    while (!(rc) && i < width)
                    {

                        int incX = 0;
                       
                        int incY = 0;
                       
                        switch (orientation)
                        {
                            case CyManhattanOrientation.VERTICAL:

                                incY = rev ? 1 : -1;

                                break;

                            case CyManhattanOrientation.HORIZONTAL:

                                incX = rev ? 1 : -1;

                                break;
                        }

                        modV = modV.Translate(incX, incY);

                        if (isStart)
                        {
                            // The shifted point is written into the pair, because
                            // ProjectTerminalsOntoBoundary reads the terminal from
                            // m_startEndPairs.
                            m_startEndPairs[index].First = modV;
                        }
                        else
                        {
                            m_startEndPairs[index].Second = modV;
                        }

                        rc = ProjectTerminalsOntoBoundary(index, isStart);

                        i++;
                    }

                    // Restores the pair even on success. Only the shifted list keeps the moved
                    // point.
                    if (isStart)
                    {
                        m_startEndPairs[index].First = currentVertex;
                    }
                    else
                    {
                        m_startEndPairs[index].Second = currentVertex;
                    }

                    if (rc)
                    {
                        if (isStart)
                        {
                            m_shiftedStartEndPairs.Add(new CyPair<CyVertex, CyVertex>(modV, null));
                        }
                        else
                        {
                            m_shiftedStartEndPairs[index].Second = modV;
                        }

                        return true;
                    }

                    if (isStart)
                    {
                        // Stores the unshifted terminal even on failure, so the shifted list stays
                        // index-aligned.
                        m_shiftedStartEndPairs.Add(new CyPair<CyVertex, CyVertex>(currentVertex, null));
                    }
                    else
                    {
                        m_shiftedStartEndPairs[index].Second = currentVertex;
                    }
                }
                else
                {
                    // A terminal that also sits in a hard obstacle is not slid.
                    return false;
                }
            }

            // Terminals on hard obstacles fail without sliding.
            return false;
        }

        /// <summary>
        /// Tries the preferred projection first. A soft obstacle then falls back to the other three
        /// directions in order. A hard obstacle tries the nearest edge, or any orientation where
        /// the terminal is exactly centred, and accepts a limited overlap through other hard
        /// obstacles.
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryNonTrivialFirstTerminal(CyVertex currentVertex, int pairIndex, bool isStart)
        {
            CyProjectionDirection startDir;
            
            // NONE means no direction is forbidden on the first try.
            CyVertex proj = FindProjection(currentVertex, pairIndex, CyProjectionDirection.NONE, out startDir);
           
            // No offset and no pass through other hard obstacles are allowed on this first
            // attempt.
            CyVertex projectionV = ProjectOutOfAllObstacles(proj, startDir, false, 0, false);

            if (projectionV != null)
            {
                AddProjectedVertex(projectionV, pairIndex, isStart);

                return true;
            }

            //==================
            //Project in all 4 directions.
            
            CyRectangularObstacle ct = m_obsIdToObstacleMap[currentVertex.ObsId];

            if (!ct.IsHard)
            {
                HashSet<CyProjectionDirection> projDirSet = new HashSet<CyProjectionDirection>(CyRbrUtil.NontrivialDirections);
               
                // Stops at the first direction that gets out. The direction that already failed is
                // skipped.
                for (int i = 0; projectionV == null && i < CyRbrUtil.NontrivialDirections.Count; i++)
                {
                    CyProjectionDirection dir = CyRbrUtil.NontrivialDirections[i];

                    if (startDir != dir && projDirSet.Contains(dir))
                    {
                        // The two-argument overload copies the terminal's ObsId, so the stepping
                        // starts inside its own obstacle.
                        proj = ProjectToObstacleEdge(currentVertex, dir);

                        projectionV = ProjectOutOfAllObstacles(proj, dir, false, 0, false);
                    }
                }

                if (projectionV != null)
                {
                    AddProjectedVertex(projectionV, pairIndex, isStart);

                    return true;
                }

                return false;
            }

            //========================
            //Try Maintaining Obstacle Boundary
            
            Dictionary<CyManhattanOrientation, bool> colinearOrientation = new Dictionary<CyManhattanOrientation, bool>();

            // Example: left edge 0, right edge 10 and x 5 give 5 == 5, so the terminal is centred
            // horizontally. At x 4 the distances are 4 and 6, so it is not.
            colinearOrientation[CyManhattanOrientation.HORIZONTAL] = ((currentVertex.X - ct.GetEdge(CyProjectionDirection.LEFT) == ct.GetEdge(CyProjectionDirection.RIGHT) - currentVertex.X));
                    
            colinearOrientation[CyManhattanOrientation.VERTICAL] = (ct.GetEdge(CyProjectionDirection.DOWN) - currentVertex.Y == currentVertex.Y - ct.GetEdge(CyProjectionDirection.UP));
                    
            int hGap, vGap;
                    
            CyProjectionDirection pDir = ct.ClosestEdge(currentVertex, CyManhattanOrientation.HORIZONTAL, out hGap);
                    
            CyProjectionDirection pDir2 = ct.ClosestEdge(currentVertex, CyManhattanOrientation.VERTICAL, out vGap);
                    
            CyProjectionDirection pDir3;
                    
            // The axis with the smaller gap wins. On a tie the horizontal edge is used, unless it
            // is the direction that already failed.
            if (hGap < vGap)
            {
                pDir3 = pDir;
            }
            else
            {
                if (hGap == vGap && startDir != pDir)
                {
                    pDir3 = pDir;
                }
                else
                {
                    pDir3 = pDir2;
                }
            }
           
            // If the nearest edge is the one that already failed, switch to the reverse edge only
            // when it is within one unit of the same distance and closer than the nearest edge
            // across. Otherwise use that nearest cross edge.
            if (pDir3 == startDir)
            {
                CyManhattanOrientation invOrientation = CyRbrUtil.InvertOrientation(CyRbrUtil.OrientationForDirection(pDir3));
              
                CyProjectionDirection rev3 = CyRbrUtil.ReverseDirection(pDir3);
              
                int posG = ct.DistanceToEdge(currentVertex, rev3);
              
                // Example: 3 to the failed edge and 4 to its reverse differ by 1, so the reverse
                // is allowed if 4 is less than the gap to the nearest cross edge.
                bool colokdir1 = Math.Abs(posG - ct.DistanceToEdge(currentVertex, pDir3)) <= 1;
              
                CyProjectionDirection invDir = ct.ClosestEdge(currentVertex, invOrientation, out vGap);
              
                pDir3 = (colokdir1 && posG < vGap) ? rev3 : invDir;
            }

            // If the terminal is blocked in any direction, the nearest-edge choice is dropped and
            // the matching orientation is no longer treated as centred.
            foreach (CyProjectionDirection projDir in CyRbrUtil.NontrivialDirections)
            {
                bool? clear = currentVertex.ClearInDirection(projDir);

                if (clear.HasValue && !clear.Value)
                {
                    CyManhattanOrientation orientation = CyRbrUtil.OrientationForDirection(projDir);

                    colinearOrientation[orientation] = false;

                    pDir3 = CyProjectionDirection.NONE;
                }
            }

            foreach (CyProjectionDirection projDir in CyRbrUtil.NontrivialDirections)
            {
                CyManhattanOrientation orientation = CyRbrUtil.OrientationForDirection(projDir);

                // Centred orientations allow both their directions. The first direction whose
                // projection gets out wins.
                if (colinearOrientation[orientation] || pDir3 == projDir)
                {
                    proj = ProjectToObstacleEdge(currentVertex, projDir);

                    // Only this attempt lets the step pass through one hard obstacle that overlaps
                    // the terminal's own.
                    projectionV = ProjectOutOfAllObstacles(proj, projDir, false, 0, true);

                    if (projectionV != null)
                    {
                        break;
                    }
                }
            }

            if (projectionV != null)
            {
                AddProjectedVertex(projectionV, pairIndex, isStart);

                return true;
            }

            return false;
        }

        /// <summary>
        /// offset is how many earlier terminals share the line, so this wire is stepped past the
        /// earlier ones. If the offset projection fails, it is retried with no offset.
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryNonTrivialSameLine(CyVertex currentVertex, 
            int pairIndex, SortedDictionary<int, 
            List<CyVertex>> map, 
            CyManhattanOrientation orientation, 
            bool isStart)
        {
            CyManhattanOrientation invOrientation = orientation.Invert();

            int obsId = currentVertex.ObsId;

            CyRectangularObstacle ct = m_obsIdToObstacleMap[obsId];

            // Example: two earlier terminals in the same column give offset 2, so the first step
            // moves 1 + 2 = 3 units.
            int offset = map[currentVertex.GetCoordinate(invOrientation)].Count;

            // The first earlier terminal on this line, in pair order, is used as the reference.
            CyVertex startVertex = map[currentVertex.GetCoordinate(invOrientation)][0];

            CyVertex modStartVertex = null;

            // Only pairs before the last are searched. The current pair is assumed to be last, so
            // its own projection, which is still incomplete, is never matched.
            for (int i = 0; i < m_startEndPairs.Count - 1; i++)
            {
                CyVertex tmpVertex = isStart ? m_startEndPairs[i].First : m_startEndPairs[i].Second;
                
                // Looks for the reference terminal in the same role (start or end) first, then in
                // the other role below.
                if (startVertex.Equals(tmpVertex))
                {
                    modStartVertex = isStart ? m_projectedStartEndPairs[i].First : m_projectedStartEndPairs[i].Second;

                    break;
                }
            }

            if (modStartVertex == null)
            {
                for (int i = 0; i < m_startEndPairs.Count - 1; i++)
                {
                    CyVertex tmpVertex = isStart ? m_startEndPairs[i].Second : m_startEndPairs[i].First;
                    
                    if (startVertex.Equals(tmpVertex))
                    {
                        modStartVertex = isStart ? m_projectedStartEndPairs[i].Second : m_projectedStartEndPairs[i].First;

                        break;
                    }
                }
            }

            if (modStartVertex == null)
            {
                return false;
            }

            CyVertex endProjection;

            CyProjectionDirection endDir;
            
            int modStartCoordinate = modStartVertex.GetCoordinate(invOrientation);

            if ( modStartCoordinate == currentVertex.GetCoordinate(invOrientation))
            {
                // If the earlier projection lies before the obstacle's northwest corner along the
                // line, start is true. The negative direction (pos false) is then forbidden, so
                // this terminal projects to the other side.
                bool start = modStartVertex.GetCoordinate(orientation) < ct.NorthWest.GetCoordinate(orientation);
                
                CyProjectionDirection dir = CyRbrUtil.GetDirectionForOrientation(orientation, !start);
                
                endProjection = FindProjection(currentVertex, pairIndex, dir, out endDir);
            }
            else
            {
                if (orientation == CyManhattanOrientation.VERTICAL)
                {
                    // For VERTICAL, the terminal jumps across to the reference projection's X.
                    // Example: reference at x 15 and terminal (12,20) give (15,20), moving in the
                    // positive horizontal direction.
                    endProjection = new CyVertex(modStartCoordinate, currentVertex.Y);
                }
                else
                {
                    endProjection = new CyVertex(currentVertex.X, modStartCoordinate);
                }

                bool pos = modStartCoordinate > currentVertex.GetCoordinate(invOrientation);
                
                endDir = CyRbrUtil.GetDirectionForOrientation(invOrientation, pos);
                
                endProjection.ObsId = currentVertex.ObsId;
            }

            // The offset steps this wire past the ones already on the line.
            CyVertex projectionV = ProjectOutOfAllObstacles(endProjection, endDir, false, offset, false);
            
            if (projectionV == null)
            {
                projectionV = ProjectOutOfAllObstacles(endProjection, endDir, false, 0, false);

                if (projectionV == null)
                {
                    return false;
                }
            }

            AddProjectedVertex(projectionV, pairIndex, isStart);

            return true;

        }

        /// <summary>
        /// Terminals on a hard obstacle that already has an earlier pair's terminal in the same
        /// column or row reuse that terminal's projection to keep the wires in line. Everything
        /// else is projected on its own.
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryNonTrivial(CyVertex currentVertex, int pairIndex, bool isStart)
        {
            int obsId = currentVertex.ObsId;

            CyRectangularObstacle ct = m_obsIdToObstacleMap[obsId];

            List<CyVertex> collectOfPoly = new List<CyVertex>();

            // Only earlier pairs are scanned, so their projections already exist.
            for (int i = 0; i < pairIndex; i++)
            {
                CyPair<CyVertex, CyVertex> key = m_startEndPairs[i];

                if (key.First.ObsId == obsId)
                {
                    collectOfPoly.Add(key.First);
                }

                if (key.Second.ObsId == obsId)
                {
                    collectOfPoly.Add(key.Second);
                }
            }

            SortedDictionary<int, List<CyVertex>> xMap = new SortedDictionary<int, List<CyVertex>>();

            SortedDictionary<int, List<CyVertex>> yMap = new SortedDictionary<int, List<CyVertex>>();
            
            foreach (CyVertex colPoint in collectOfPoly)
            {
                xMap.AddToList(colPoint.X, colPoint);
                
                yMap.AddToList(colPoint.Y, colPoint);
            }

            // Soft obstacles, and hard obstacles with no earlier terminal in line, are projected
            // on their own. A shared column is checked before a shared row.
            if (!ct.IsHard || (!xMap.ContainsKey(currentVertex.X) && !yMap.ContainsKey(currentVertex.Y)))
            {
                return ProjectTerminalsOntoBoundaryNonTrivialFirstTerminal(currentVertex, pairIndex, isStart);
            } 
            else if (xMap.ContainsKey(currentVertex.X))
            {
                return ProjectTerminalsOntoBoundaryNonTrivialSameLine(currentVertex, pairIndex, xMap, CyManhattanOrientation.VERTICAL, isStart);
            }
            else if (yMap.ContainsKey(currentVertex.Y))
            {
                return ProjectTerminalsOntoBoundaryNonTrivialSameLine(currentVertex, pairIndex, yMap, CyManhattanOrientation.HORIZONTAL, isStart);
            }

            return false;
        }

        private bool ProjectTerminalsOntoBoundary(int index, bool isStart)
        {
            CyVertex currentVertex = isStart ? m_startEndPairs[index].First : m_startEndPairs[index].Second;

            int obsId = currentVertex.ObsId;

            // A terminal outside every obstacle is its own projection.
            if (obsId == -1)
            {
                AddProjectedVertex(currentVertex, index, isStart);

                return true;
            }

            return ProjectTerminalsOntoBoundaryNonTrivial(currentVertex, index, isStart);
        }
        
        /// <summary>
        /// Steps from the vertex in the given direction until the point is outside every soft
        /// obstacle it belongs to. Returns null if the step enters a hard obstacle, if a second
        /// colinear foreign wire is met, or if the direction is NONE. projectionOffset is added on
        /// the first step only.
        /// </summary>
        private CyVertex ProjectOutOfAllObstacles(CyVertex currentVertex, CyProjectionDirection direction, bool continueOutsideSelf, int projectionOffset, bool checkOverlaps)
        {
            int xTemp = currentVertex.X;

            int yTemp = currentVertex.Y;

            bool keepProjecting = false;

            bool insideForeignHardObstacle = false;

            bool insideOwnObstacle = false;

            // The first scan stops at the terminal's own obstacle or at the first soft obstacle.
            // Foreign hard obstacles are only noted.
            foreach (CyRectangularObstacle rectObs in m_rectangularObstacleSet)
            {
                if (rectObs.FullyContainsPoint(currentVertex))
                {
                    if (rectObs.Id == currentVertex.ObsId)
                    {
                        keepProjecting = true;

                        insideOwnObstacle = true;

                        break;
                    }

                    if (rectObs.IsHard)
                    {
                        insideForeignHardObstacle = true;
                    }
                    else
                    {
                        keepProjecting = true;
                        
                        break;
                    }
                }
            }

            // A point that starts inside a foreign hard obstacle, and not inside its own obstacle,
            // is not projected unless continueOutsideSelf is set.
            if (!continueOutsideSelf && !insideOwnObstacle)
            {
                if (insideForeignHardObstacle)
                {
                    return null;
                }
            }

            // A point that is not inside its own obstacle or any soft obstacle is already outside,
            // so a copy of it is returned.
            if (!keepProjecting)
            {
                // Returns a new vertex, so the caller never shares the input vertex.
                return new CyVertex(xTemp, yTemp);
            }

            CyRectangularObstacle ct = m_obsIdToObstacleMap[currentVertex.ObsId];

            bool mayPassOneHardObstacle = false;

            // Counts other hard obstacles that overlap the terminal's own hard obstacle, stopping
            // after three. Exactly two overlaps allow one step through a hard obstacle that
            // overlaps at least two corners.
            if (checkOverlaps && ct.IsHard)
            {
                int i = 0;

                foreach (CyRectangularObstacle rectObs in m_rectangularObstacleSet)
                {
                    // Counting stops once a third overlap is found, because only a count of
                    // exactly 2 matters.
                    if (i > 2)
                    {
                        break;
                    }

                    if (rectObs.IsHard && rectObs.Id != ct.Id && rectObs.OverlapsWith(ct))
                    {
                        i++;
                    }
                }

                if (i == 2)
                {
                    mayPassOneHardObstacle = true;
                }
            }

            int num = 0;

            bool firstStep = true;

            do
            {
                switch (direction)
                {
                    case CyProjectionDirection.LEFT:

                        // Example: LEFT from x 10 with offset 2 gives 7 on the first step, then 6,
                        // 5 and so on.
                        xTemp--;

                        if (firstStep)
                        {
                            xTemp -= projectionOffset;
                        }

                        break;

                    case CyProjectionDirection.RIGHT:
                        
                        xTemp++;
                        
                        if (firstStep)
                        {
                            xTemp += projectionOffset;
                        }

                        break;

                    case CyProjectionDirection.UP:

                        yTemp--;

                        if (firstStep)
                        {
                            yTemp -= projectionOffset;
                        }

                        break;

                    case CyProjectionDirection.DOWN:

                        yTemp++;

                        if (firstStep)
                        {
                            yTemp += projectionOffset;
                        }

                        break;

                    default:

                        return null;
                }

                firstStep = false;

                keepProjecting = false;

                foreach (CyRectangularObstacle rectObs in m_rectangularObstacleSet)
                {
                    // Each new position is checked against every obstacle.
                    if (rectObs.FullyContainsPoint(xTemp, yTemp))
                    {
                        if (rectObs.IsHard)
                        {
                            keepProjecting = true;

                            // The single allowed pass through a hard obstacle applies only when
                            // checkOverlaps is set and the obstacle covers at least two corners of
                            // the terminal's hard owner.
                            if (checkOverlaps && rectObs.OverlapsAtLeastTwoCorners(ct) && ct.IsHard)
                            {
                                if (mayPassOneHardObstacle)
                                {
                                    num++;

                                    if (num <= 1)
                                    {
                                        // break leaves keepProjecting true, so stepping continues
                                        // past this obstacle.
                                        break;
                                    }

                                    return null;
                                }
                            }

                            // Any other hard obstacle ends the projection with null.
                            return null;
                        }

                        keepProjecting = true;

                        // A soft obstacle on the same signal is passed through freely. Meeting a
                        // different signal colinearly is allowed once and then fails.
                        if (rectObs.SignalName == null || rectObs.SignalName != ct.SignalName)
                        {
                            // Meeting a foreign wire lengthwise counts toward the same single
                            // allowance as the hard-obstacle pass.
                            if (rectObs.IsColinear(xTemp, yTemp))
                            {
                                num++;

                                if (num <= 1)
                                {
                                    break;
                                }

                                return null;
                            }
                        }

                        // Without continueOutsideSelf, a soft obstacle that is passed through does
                        // not keep the loop running. The loop continues only while the point is
                        // inside a hard obstacle.
                        if (!continueOutsideSelf)
                        {
                            keepProjecting = false;
                        }
                    }
                }
            } while (keepProjecting);

            // The first position found outside every obstacle that matters.
            return new CyVertex(xTemp, yTemp);
        }
        #endregion


        #region Draw Method
        /// <summary>
        /// Splits the route into horizontal edges keyed by Y and vertical edges keyed by X. It then
        /// adds the stubs from each original terminal to its projection and to its shifted
        /// position, so merging can join them with the route. Always returns true.
        /// </summary>
        private bool FinalizeRoute(out SortedDictionary<int, List<CyEdge>> horizontalEdges, out SortedDictionary<int, List<CyEdge>> verticalEdges, IEnumerable<CyEdge> edgeSet, int pairIndex)
        {
            horizontalEdges = new SortedDictionary<int, List<CyEdge>>();

            verticalEdges = new SortedDictionary<int, List<CyEdge>>();
            
            List<CyEdge> projectionEdges = new List<CyEdge>();

            foreach (CyEdge edge in edgeSet)
            {
                switch (edge.ManhattanOrientation)
                {
                    case CyManhattanOrientation.VERTICAL:

                        // Vertical edges are grouped by X and horizontal edges by Y, so each group
                        // lies on one line.
                        verticalEdges.AddToList(edge.From.X, edge);

                        break;

                    case CyManhattanOrientation.HORIZONTAL:

                        horizontalEdges.AddToList(edge.From.Y, edge);

                        break;
                }
            }

            CyPair<CyVertex, CyVertex> startEndPair = m_startEndPairs[pairIndex];
            
            CyPair<CyVertex, CyVertex> projectedStartEndPair = m_projectedStartEndPairs[pairIndex];

            for (int i = 0; i < 2; i++)
            {
                CyVertex start = i == 0 ? startEndPair.First : startEndPair.Second;

                CyVertex projectedStart = i == 0 ? projectedStartEndPair.First : projectedStartEndPair.Second;

                // Adds a stub from each original terminal to its projection when they differ.
                if (!start.Equals(projectedStart))
                {
                    CyEdge edge = new CyEdge(start, projectedStart);
                   
                    projectionEdges.Add(edge);

                    switch (edge.ManhattanOrientation)
                    {
                        case CyManhattanOrientation.VERTICAL:

                            verticalEdges.AddToList(start.X, edge);

                            break;

                        case CyManhattanOrientation.HORIZONTAL:

                            horizontalEdges.AddToList(start.Y, edge);
                            
                            break;

                        default:
                           // Do Nothing        
                        break;
                    }
                }
            }

            CyPair<CyVertex, CyVertex> startEndPair2 = m_startEndPairs[pairIndex];
            
            CyPair<CyVertex, CyVertex> shiftedStartEndPair2 = m_shiftedStartEndPairs[pairIndex];

            // Adds a stub from each terminal to its slid position. It adds nothing when the
            // terminal was not slid.
            AddEdgesForShifting(startEndPair2.First, shiftedStartEndPair2.First, horizontalEdges, verticalEdges, projectionEdges);

            AddEdgesForShifting(startEndPair2.Second, shiftedStartEndPair2.Second, horizontalEdges, verticalEdges, projectionEdges);

            return true;
        }

        private void AddEdgesForShifting(CyVertex vertex, 
            CyVertex shiftedVertex, 
            SortedDictionary<int, List<CyEdge>> horizontalEdges, 
            SortedDictionary<int, List<CyEdge>> verticalEdges, 
            List<CyEdge> projectionEdges)
        {
            if (!vertex.Equals(shiftedVertex))
            {
                CyEdge edge = new CyEdge(vertex,shiftedVertex);
                
                projectionEdges.Add(edge);

                // A slide moves along one axis only. The same X means a vertical stub keyed by X;
                // otherwise it is horizontal, keyed by Y.
                if (vertex.X == shiftedVertex.X)
                {
                    verticalEdges.AddToList(vertex.X, edge);
                }
                else
                {
                    horizontalEdges.AddToList(vertex.Y, edge);
                }
            }
        }

        /// <summary>
        /// Turns graph waypoints into right-angle edges, then shortens the path wherever a single
        /// bend can replace a run of bends.
        /// </summary>
        private List<CyEdge> ConstructManhattanPath(List<CyVertex> path)
        {
            path = InsertManhattanMidpoints(path);

            path = RemoveBends(path);

            List<CyEdge> edges = new List<CyEdge>();
            
            // n vertices give n - 1 edges, and a single vertex gives none.
            for (int i = 0; i < path.Count - 1; i++)
            {
                edges.Add(new CyEdge(path[i], path[i + 1]));
            }

            return edges;
        }

        private List<CyVertex> InsertManhattanMidpoints(List<CyVertex> path)
        {
            List<CyVertex> newPath = new List<CyVertex>(path.Count);

            // An empty ignore set means the inserted bends respect every obstacle, including the
            // terminals' own.
            HashSet<int> ignoredObstacles = new HashSet<int>();

            for (int i = 0; i < path.Count - 1; i++)
            {
                CyVertex start = path[i];

                CyVertex end = path[i + 1];

                // Example: (0,0) to (4,3) with horizontal clear inserts (4,0).
                CyManhattanOrientation m = FindManhattanRoute(start, end, ignoredObstacles);

                CyVertex midpoint = GetManhattanMidpoint(start, end, m);

                newPath.Add(start);

                // When neither L orientation is clear, the midpoint is null and is skipped, which
                // leaves a possibly diagonal edge. SingleRouteIteration rejects such edges later.
                if (midpoint != null && !start.Equals(midpoint) && !end.Equals(midpoint))
                {
                    newPath.Add(midpoint);
                }
            }

            // Callers pass non-empty paths, so the last vertex always exists.
            newPath.Add(path[path.Count - 1]);

            return newPath;
        }

        /// <summary>
        /// Repeatedly replaces any run of at least two bends with a single L route where one is
        /// clear, trying the farthest end first, until nothing changes.
        /// </summary>
        private List<CyVertex> RemoveBends(IEnumerable<CyVertex> path)
        {
            List<CyVertex> list = new List<CyVertex>(path);

            HashSet<int> ignoredObstacles = new HashSet<int>();

            bool bendRemoved;
            
            do
            {
                bendRemoved = false;
                
                // i stops three short of the end, because a replacement needs at least two inner
                // vertices.
                for (int i = 0; i < list.Count - 3; i++)
                {
                    CyVertex start = list[i];
                    
                    // Tries the farthest end first. Example: [A,B,C,D] with a clear L from A to D
                    // becomes [A,M,D].
                    for (int j = list.Count - 1; j - i > 2; j--)
                    {
                        CyVertex end = list[j];
                        
                        CyManhattanOrientation orientation = FindManhattanRoute(start, end, ignoredObstacles);
                     
                        if (orientation != CyManhattanOrientation.NONE)
                        {
                            int numBends = j - i - 1;
                         
                            list.RemoveRange(i + 1, numBends);
                           
                            // The new bend comes from the same orientation test that just
                            // succeeded.
                            CyVertex newVertex = GetManhattanMidpoint(start, end, orientation);
                           
                            list.Insert(i + 1, newVertex);
                            
                            bendRemoved = true; 
                            
                            break;
                        }
                    }
                }
            } while (bendRemoved);

            return list;
        }
        #endregion


        #region Grid Alignment Methods
        /// <summary>
        /// Converts terminals, obstacles and a non-empty bounding box to grid units. Any item off
        /// the grid aborts the call, which Route reports as a failure.
        /// </summary>
        private bool PerformGridAlignment()
        {
            for (int i = 0; i < m_startEndPairs.Count; i++)
            {
                CyVertex From = m_startEndPairs[i].First;
                
                CyVertex To = m_startEndPairs[i].Second;

                // A single off-grid terminal aborts the whole alignment.
                if (!From.IsGridAligned() || !To.IsGridAligned())
                {
                    return false;
                }

                From = From.TransformedToGrid();
                
                To = To.TransformedToGrid();
                
                // The pair is rebuilt from the converted terminals.
                m_startEndPairs[i] = new CyPair<CyVertex, CyVertex>(From, To);
            }

            for (int i = 0; i < m_rectangularObstacleSet.Count; i++)
            {
                CyRectangularObstacle obstacle = m_rectangularObstacleSet[i];
                
                if (!obstacle.IsGridAligned())
                {
                    return false;
                }
                
                // Converted obstacles replace the originals in the set.
                m_rectangularObstacleSet[i] = obstacle.TransformedToGrid();
            }

            // An empty box is left alone, so Area 0 keeps meaning no box.
            if (m_boundingBox.Area > 0)
            {
                if (!m_boundingBox.IsGridAligned())
                {
                    return false;
                }
                m_boundingBox = m_boundingBox.TransformedToGrid();
            }
        
            return true;
        }
        #endregion


        #region BoundingBox Methods
        /// <summary>
        /// Pads the terminals' extent by (MAX_GRID_POINTS + routes) grid units for a hard box, or
        /// (MAX_SPREAD + routes) for a soft one. With 2 routes a hard box gets 12 × 6 = 72 units of
        /// padding.
        /// </summary>
        private void ReduceBoundingBox(List<KeyValuePair<CyVertex, CyVertex>> startEndPairs)
        {
            int minX = int.MaxValue;
            
            int maxX = int.MinValue;

            int minY = int.MaxValue;

            int maxY = int.MinValue;

            // The extent covers both terminals of every pair. This runs before grid alignment, so
            // it is in drawing units, which is why the padding is scaled by GRID_UNIT.
            foreach (KeyValuePair<CyVertex, CyVertex> startEndPair in startEndPairs)
            {
                CyVertex start = startEndPair.Key;

                CyVertex end = startEndPair.Value;

                minX = Math.Min(minX, start.X);
                
                maxX = Math.Max(maxX, start.X);
                
                minY = Math.Min(minY, start.Y);
                
                maxY = Math.Max(maxY, start.Y);

                minX = Math.Min(minX, end.X);

                maxX = Math.Max(maxX, end.X);

                minY = Math.Min(minY, end.Y);

                maxY = Math.Max(maxY, end.Y);
            }

            // Recorded here so the dense grid spread can widen with the number of routes.
            m_numRoutes = startEndPairs.Count;

            int offset = ((MAX_GRID_POINTS + m_numRoutes)*GRID_UNIT);

            if(!m_boundingBox.IsHard)
            {
                offset = ((MAX_SPREAD + m_numRoutes) * GRID_UNIT);
            }

            CyVertex nw = new CyVertex(m_boundingBox.NorthWest, minX - offset, minY - offset);

            CyVertex sw = new CyVertex(m_boundingBox.SouthWest, minX - offset, maxY + offset);

            CyVertex ne = new CyVertex(m_boundingBox.NorthEast, maxX + offset, minY - offset);

            CyVertex se = new CyVertex(m_boundingBox.SouthEast, maxX + offset, maxY + offset);

            // Keeps the box's id and hardness and replaces only its corners.
            m_boundingBox = new CyRectangularObstacle(m_boundingBox.Id, m_boundingBox.IsHard, nw, sw, se, ne);
        }

        /// <summary>
        /// Obstacles that own a terminal are always kept, even if they lie outside the box.
        /// </summary>
        private void GatherObstaclesInsideBoundingBox(IEnumerable<KeyValuePair<CyVertex, CyVertex>> savedStartEndPairs,
            IEnumerable<CyRectangularObstacle> rectObstacles,
            IEnumerable<CyLineObstacle> lineObstacles,
            out ISet<CyRectangularObstacle> rectObsInside,
            out ISet<CyLineObstacle> lineObsInside)
        {
            HashSet<CyRectangularObstacle> temporaryRectObsInside = new HashSet<CyRectangularObstacle>();

            HashSet<int> tempObsIds = new HashSet<int>();

            foreach (KeyValuePair<CyVertex, CyVertex> startEnd in savedStartEndPairs)
            {
                int obsIdForStart = startEnd.Key.ObsId;

                int obsIdForEnd = startEnd.Value.ObsId;

                // Ids of free terminals (-1) are collected too.
                tempObsIds.Add(obsIdForStart);

                tempObsIds.Add(obsIdForEnd);
            }

            foreach (CyRectangularObstacle rOb in rectObstacles)
            {
                if (tempObsIds.Contains(rOb.Id))
                {
                    temporaryRectObsInside.Add(rOb);
                }
                else if (m_boundingBox.ContainsObstacle(rOb))
                {
                    temporaryRectObsInside.Add(rOb);
                }
            }

            HashSet<CyLineObstacle> temporaryLineObsInside = new HashSet<CyLineObstacle>();
            
            foreach (CyLineObstacle lOb in lineObstacles)
            {
                if (tempObsIds.Contains(lOb.Id))
                {
                    temporaryLineObsInside.Add(lOb);
                }

                // A line that is both an owner and inside the box is added twice, which the set
                // collapses.
                if (m_boundingBox.ContainsObstacle(lOb))
                {
                    temporaryLineObsInside.Add(lOb);
                }
            }

            rectObsInside = temporaryRectObsInside;

            lineObsInside = temporaryLineObsInside;
        }

        private bool RouteExceedsBoundingBox(List<CyEdge> route)
        {
            // Only edge endpoints are tested. An edge lies on one row or column, so a box
            // containing both ends contains the edge.
            return route.Exists(edge => (!m_boundingBox.ContainsPoint(edge.From) || !m_boundingBox.ContainsPoint(edge.To)));
        }
        #endregion


        #region Routing Methods
        /// <summary>
        /// Above 150 obstacles, routing first runs inside a hard bounding box around the terminals.
        /// That attempt is used only if the obstacles inside are at most half of all obstacles.
        /// With 200 obstacles, for example, 100 or fewer must fall inside the box.
        /// </summary>
        public bool PerformRouting(List<KeyValuePair<CyVertex, CyVertex>> startEndPairs,
            List<CyRectangularObstacle> rectangularObstacleList, List<CyLineObstacle> lineObstacleList)
        {
            bool rc1 = false;

            bool done = false;

            // Using the hard box means routes that leave it are rejected in SingleRouteIteration.
            // Only the obstacles inside it are considered.
            if ((rectangularObstacleList.Count + lineObstacleList.Count) > 150)
            {
                // The box is made hard before it is sized, so it gets the wider MAX_GRID_POINTS
                // padding.
                m_boundingBox.IsHard = true;

                ReduceBoundingBox(startEndPairs);

                ISet<CyRectangularObstacle> rectObsInside;
                
                ISet<CyLineObstacle> lineObsInside;
                
                GatherObstaclesInsideBoundingBox(startEndPairs, rectangularObstacleList, lineObstacleList, out rectObsInside, out lineObsInside);
                
                // The float cast avoids integer division, which would give 0 for any fraction
                // below 1.
                if ((rectObsInside.Count + lineObsInside.Count)/
                    ((float)rectangularObstacleList.Count + lineObstacleList.Count) <= 0.5)
                {
                    rc1 = Route(startEndPairs, rectObsInside, lineObsInside);
                    
                    done = true;
                }
            }

            if (!done && (rectangularObstacleList.Count + lineObstacleList.Count) <= 150)
            {
                // With 150 or fewer obstacles, a soft box with the smaller MAX_SPREAD padding is
                // used.
                m_boundingBox.IsHard = false;
                
                ReduceBoundingBox(startEndPairs);
                
                rc1 = Route(startEndPairs, rectangularObstacleList, lineObstacleList);
                
                done = true;
            }

            // Reached when the box attempt was skipped (many obstacles but the box held over half
            // of them), or when the first attempt returned false. In both cases routing is redone
            // with an empty bounding box, which turns off all box filtering.
            if (rc1 || !done)
            {
                m_boundingBox = new CyRectangularObstacle(false, new CyVertex(0, 0), new CyVertex(0, 0), new CyVertex(0, 0), new CyVertex(0, 0));

                // Route's result is returned as it stands, so true still means failure.
                rc1 = Route(startEndPairs, rectangularObstacleList, lineObstacleList);
            }

            return rc1;
        }
    
        /// <summary>
        /// Returns true when routing failed and false on success, the opposite of most
        /// bool-returning methods here. Routes come from GetRoutes after a false return. A timeout
        /// or input that is off the grid is reported as a failure.
        /// </summary>
        public bool Route(IEnumerable<KeyValuePair<CyVertex, CyVertex>> startEndPairs,
            IEnumerable<CyRectangularObstacle> rectangularObstacleList,
            IEnumerable<CyLineObstacle> lineObstacleList)
        {
            if (StopRouting)
            {
                FailureMessage = "Rubber banding for wires timed out.";

                return true;
            }

            bool failedRouting = false;

            // Timing is measured only when an app exists with performance logging on.
            CyApp p = CyApp.GetCurrentApp();

            CyProfTimer profTimer = new CyProfTimer();

            if(p!= null && p.PerformanceLoggingEnabled)
            {
                profTimer.Start();
            }
            

            ClearAllAtStart();

            m_routeOrder.Clear();

            int loopCtr = 0;

            foreach (KeyValuePair<CyVertex, CyVertex> startEnd in startEndPairs)
            {
                CyVertex start = startEnd.Key;

                CyVertex end = startEnd.Value;

                // Records the caller's positions 0, 1, 2 and so on before any reordering.
                m_routeOrder.Add(loopCtr);

                // Puts the terminal with the smaller half-perimeter length first. Reversing a pair
                // does not change m_routeOrder.
                if (start.HalfPerimeterLength < end.HalfPerimeterLength)
                {
                    AddStartEndPair(start, end);
                }
                else
                {
                    AddStartEndPair(end, start);
                }

                loopCtr++;
            }

            
            // Obstacles are loaded before alignment, so they are converted together with the
            // terminals.
            m_rectangularObstacleSet.AddRange(rectangularObstacleList);

            bool rc1 = PerformGridAlignment();

            if (!rc1)
            {
                // FailureMessage stays empty for off-grid input, because ClearAllAtStart cleared
                // it and nothing sets it here.
                return true;
            }

            // Line rectangles are added after alignment, because AddRectangularObstaclesForLines
            // converts the lines itself.
            AddRectangularObstaclesForLines(lineObstacleList);
            
            // Snapshots of the aligned pairs and obstacles, reloaded at every pass and retry.
            List<CyPair<CyVertex, CyVertex>> tempPair = new List<CyPair<CyVertex, CyVertex>>(m_startEndPairs);

            List<CyRectangularObstacle> tempRO = new List<CyRectangularObstacle>(m_rectangularObstacleSet);

            // Tries at most MAX_ITERATIONS passes. Pass 0 uses the caller's order with no guide
            // points. Pass 1 adds sparse guide points and reverses the pair order, reversing
            // m_routeOrder with it so GetRoutes can restore the caller's order. Any later pass
            // would also merge split obstacles. Each pass that fails is retried once with dense
            // guide points and smart projection turned off.
            for (int run = 0; ; )
            {
                // Every pass starts from the grid-aligned snapshot in tempPair and tempRO. Without
                // this reset, obstacles created from the previous pass's routes would block the
                // next pass.
                ClearAll();

                m_rectangularObstacleSet.AddRange(tempRO);

                m_startEndPairs.AddRange(tempPair);


                if (StopRouting)
                {
                    FailureMessage = "Rubber banding for wires timed out.";

                    failedRouting = true;

                    break;
                }

                if (run > 0)
                {
                    m_needToTryWithSparseGuidePoints = true;
                }

                if(run > 1)
                {
                    m_combineSplitObs = true;
                }

                if(run == 1)
                {
                    m_startEndPairs.Reverse();

                    // The order list is reversed together with the pairs, so GetRoutes can still
                    // map each route back.
                    m_routeOrder.Reverse();
                }

                // Projected and shifted pairs are appended by index as routing goes, so every list
                // must be empty before a pass starts.
                failedRouting = SingleRouteIteration();
                
                if (failedRouting)
                {
                    ClearAll();

                    m_needToTryWithMoreGuidePoints = true;

                    m_trySmartProj = false;

                    m_startEndPairs.AddRange(tempPair);

                    m_rectangularObstacleSet.AddRange(tempRO);

                    failedRouting = SingleRouteIteration();
                    
                    // The retry flags are cleared afterwards, so the next pass starts without
                    // dense points and with smart projection on.
                    m_needToTryWithMoreGuidePoints = false;

                    m_trySmartProj = true;
                }

                run++;

                // Stops after a pass succeeds, or once MAX_ITERATIONS passes have run.
                if (run >= MAX_ITERATIONS || failedRouting == false)
                {
                    break;
                }
            }

            if(p != null && p.PerformanceLoggingEnabled)
            {
                profTimer.Stop();

                p.MessageManager.WriteLine("Time Spent in last router call :=> {0}", profTimer.TotalTimeSpan);
            }
            
            return failedRouting;
        }

        private void TransformToPositiveCoordinate(out int leastX, out int leastY, out int maxX, out int maxY)
        {
            // Starting at 0 puts the origin inside the range. The minimum is therefore never above
            // 0, and the shift is never negative.
            leastX = leastY = maxX = maxY = 0;

            foreach (CyPair<CyVertex, CyVertex> startEndPair in m_startEndPairs)
            {
                CyVertex[] v = { startEndPair.First, startEndPair.Second };

                foreach (CyVertex p in v)
                {
                    leastX = Math.Min(leastX, p.X);

                    leastY = Math.Min(leastY, p.Y);

                    maxX = Math.Max(maxX, p.X);

                    maxY = Math.Max(maxY, p.Y);
                }
            }

            foreach (CyRectangularObstacle n in m_rectangularObstacleSet)
            {
                leastX = Math.Min(leastX, n.GetEdge(CyProjectionDirection.LEFT));

                leastY = Math.Min(leastY, n.GetEdge(CyProjectionDirection.UP));

                maxX = Math.Max(maxX, n.GetEdge(CyProjectionDirection.RIGHT));

                maxY = Math.Max(maxY, n.GetEdge(CyProjectionDirection.DOWN));
            }

            if (m_boundingBox.Area > 0)
            {
                leastX = Math.Min(leastX, m_boundingBox.GetEdge(CyProjectionDirection.LEFT));

                leastY = Math.Min(leastY, m_boundingBox.GetEdge(CyProjectionDirection.UP));

                maxX = Math.Max(maxX, m_boundingBox.GetEdge(CyProjectionDirection.RIGHT));

                maxY = Math.Max(maxY, m_boundingBox.GetEdge(CyProjectionDirection.DOWN));
            }

            int translatingX = 0;

            int translatingY = 0;

            if (leastX < 0)
            {
                // Example: leastX -4 shifts everything by +4, so the smallest X becomes 0.
                translatingX = leastX*-1;
            }

            if (leastY < 0)
            {
                translatingY = leastY*-1;
            }

            TranslateAllItems(translatingX, translatingY);
        }

        private void TranslateAllItems(int transX, int transY)
        {
            for (int i = 0; i < m_startEndPairs.Count; i++)
            {
                // Translate's results rebuild the pair. The projected and shifted lists are not
                // moved here.
                CyVertex start = m_startEndPairs[i].First.Translate(transX, transY);
                
                CyVertex end = m_startEndPairs[i].Second.Translate(transX, transY);
                
                m_startEndPairs[i] = new CyPair<CyVertex, CyVertex>(start, end);
            }

            for (int i = 0; i < m_rectangularObstacleSet.Count; i++)
            {
                m_rectangularObstacleSet[i] = m_rectangularObstacleSet[i].Translate(transX, transY);
            }

            if (m_boundingBox.Area > 0)
            {
                m_boundingBox = m_boundingBox.Translate(transX, transY);
            }
        }

        /// <summary>
        /// Reverses the shift made by TransformToPositiveCoordinate, both on the routes and on the
        /// stored inputs.
        /// </summary>
        private void TranslateToOriginalCoordinate(int leastX, int leastY)
        {
            int transX = 0;

            int transY = 0;

            if (leastX < 0)
            {
                // Undoes the earlier shift. Example: leastX -4 moves everything by -4.
                transX = leastX;
            }

            if (leastY < 0)
            {
                transY = leastY;
            }

            if (transX != 0 || transY != 0)
            {
                List<List<CyEdge>> finalRouteShifted = new List<List<CyEdge>>();

                for (int i = 0; i < m_finalRoutes.Count; i++)
                {
                    List<CyEdge> edgeList = new List<CyEdge>();
                   
                    for (int j = 0; j < m_finalRoutes[i].Count; j++)
                    {
                        CyEdge edge = m_finalRoutes[i][j];

                        // Builds translated copies of each edge and keeps the route order.
                        CyEdge translatedEdge = new CyEdge(edge.From.Translate(transX, transY), 
                            edge.To.Translate(transX, transY));

                        edgeList.Add(translatedEdge);
                    }

                    finalRouteShifted.Add(edgeList);
                }

                m_finalRoutes = finalRouteShifted;
            }
            
            // The pairs, obstacles and box are moved back as well, so the stored inputs match the
            // routes.
            TranslateAllItems(transX, transY);
        }

        /// <summary>
        /// Edges in the same group lie on one line. Two of them are merged when one end of each has
        /// the same coordinate along that line. An edge is merged at most once per call, so three
        /// touching pieces can leave two edges. A single zero-length edge is dropped.
        /// </summary>
        private List<CyEdge> MergeColinearWires(SortedDictionary<int, List<CyEdge>> groupedEdges, CyManhattanOrientation direction)
        {
            List<CyEdge> newEdges = new List<CyEdge>();

            foreach (List<CyEdge> edgeList in groupedEdges.Values)
            {
                // A line with a single edge keeps it unless it has zero length.
                if (edgeList.Count == 1)
                {
                    if (!edgeList[0].IsTrivial)
                    {
                        newEdges.Add(edgeList[0]);
                    }
                }
                else
                {
                    // Holds edges already used in a merge, so each is used at most once.
                    HashSet<CyEdge> indicesMerged = new HashSet<CyEdge>();

                    for (int i = 0; i < edgeList.Count; i++)
                    {
                        CyEdge iEdge = edgeList[i];

                        if (indicesMerged.Contains(iEdge))
                        {
                            continue;
                        }

                        bool merged = false;

                        for (int j = i + 1; j < edgeList.Count; j++)
                        {
                            CyEdge jEdge = edgeList[j];
                           
                            if (indicesMerged.Contains(jEdge))
                            {
                                continue;
                            }

                            CyVertex[] v = { iEdge.To, iEdge.From };

                            foreach (CyVertex iv in v)
                            {
                                CyVertex[] u = { jEdge.To, jEdge.From };

                                foreach (CyVertex ju in u)
                                {
                                    // Example: horizontal edges (2,5)-(6,5) and (6,5)-(9,5) share
                                    // x 6, so they become (2,5)-(9,5), joined at their far ends.
                                    if (iv.GetCoordinate(direction) == ju.GetCoordinate(direction))
                                    {
                                        CyEdge newColinearEdge = new CyEdge(iEdge.GetOtherEnd(iv), jEdge.GetOtherEnd(ju));
                                       
                                        merged = true;

                                        newEdges.Add(newColinearEdge);

                                        indicesMerged.Add(iEdge);

                                        indicesMerged.Add(jEdge);

                                        break;
                                    }
                                }
                            }

                            if (merged)
                            {
                                break;
                            }
                        }

                        if (!merged)
                        {
                            // An edge that found no partner is kept as it is, even if it has zero
                            // length.
                            newEdges.Add(edgeList[i]);
                        }
                    }
                }
            }

            return newEdges;
        }

        private bool SingleRouteIteration()
        {
            int minX;
            
            int minY;

            int maxX;

            int maxY;

            // Moves everything into non-negative coordinates for the pass.
            // TranslateToOriginalCoordinate later undoes this using the same minX and minY.
            TransformToPositiveCoordinate(out minX, out minY, out maxX, out maxY);

            bool failedRouting = false;

            // Pairs are routed in list order, and each sees the routes placed before it as
            // obstacles.
            for (int i = 0; i < m_startEndPairs.Count; i++)
            {
                if (StopRouting)
                {    
                    FailureMessage = "Rubber banding for wires timed out.";

                    failedRouting = true;

                    break;
                }

                bool trivialRouteCompleted;

                if (!BuildOASG(i, out trivialRouteCompleted))
                {
                    failedRouting = true;

                    break;
                }

                if (!trivialRouteCompleted)
                {
                    // The graph path runs between the projected terminals. FinalizeRoute adds the
                    // stubs back to the real terminals.
                    CyVertex start = m_projectedStartEndPairs[i].First;

                    CyVertex end = m_projectedStartEndPairs[i].Second;

                    List<CyVertex> path;

                    try
                    {
                        HashSet<CyVertex> path2 = new HashSet<CyVertex>();

                        path = m_obstacleAvoidingGraph.ExtractPath(start, end, path2);
                    }
                    catch (StackOverflowException)
                    {
                        failedRouting = true;

                        break;
                    }

                    List<CyEdge> newPath;
                    
                    if (path != null && path.Count > 0)
                    {
                        newPath = ConstructManhattanPath(path);
                    }
                    else
                    {
                        // If the graph gives no path but a single-bend route is clear, the
                        // projected terminals are joined directly.
                        CyManhattanOrientation mDir = FindManhattanRoute(start, end, new HashSet<int>());
                        
                        if (mDir != CyManhattanOrientation.NONE)
                        {
                            // A two-point path goes through the same midpoint and bend-removal
                            // steps as a graph path.
                            newPath = ConstructManhattanPath(new List<CyVertex> {start, end});
                        }
                        else
                        {
                            FailureMessage = FAILED_TOO_CONGESTED;

                            failedRouting = true;

                            // These flags are set for the retry that Route makes after this
                            // iteration fails.
                            m_needToTryWithMoreGuidePoints = true;

                            m_trySmartProj = false;
                            
                            break;
                        }
                    }

                    SortedDictionary<int, List<CyEdge>> groupedHorEdges;
                    
                    SortedDictionary<int, List<CyEdge>> groupedVerEdges;
                   
                    // FinalizeRoute currently always returns true.
                    if (!FinalizeRoute(out groupedHorEdges, out groupedVerEdges, newPath, i))
                    {
                        failedRouting = true;
                        
                        break;
                    }

                    // Vertical edges are grouped by X and merged where they meet on the Y axis.
                    // The name of the result does not match its content, but FlattenPath only
                    // concatenates the two lists before looking for intersections.
                    List<CyEdge> newHorizontalEdges = MergeColinearWires(groupedVerEdges, CyManhattanOrientation.VERTICAL);

                    List<CyEdge> newVerticalEdges = MergeColinearWires(groupedHorEdges, CyManhattanOrientation.HORIZONTAL);

                    List<CyEdge> newEdges = FlattenPath(newHorizontalEdges, newVerticalEdges);

                    // With a hard box, a route that leaves the box fails the whole iteration at
                    // once and is never added to m_finalRoutes.
                    if (m_boundingBox.Area > 0 && m_boundingBox.IsHard)
                    {
                        if (RouteExceedsBoundingBox(newEdges))
                        {
                            return true;
                        }

                        m_finalRoutes.Add(newEdges);
                    }
                    else
                    {
                        m_finalRoutes.Add(newEdges);
                    }
                }

                // Every route found so far becomes a soft obstacle tagged with its signal name.
                // Later pairs avoid it, but a later pair on the same signal may attach to it.
                // m_finalRoutes[i] must exist here, so every branch above has to add exactly one
                // route for pair i.
                string signalName = m_startEndPairs[i].First.SignalName;

                m_rectangularObstacleSet.AddRange(CreateObstaclesFromRoute(m_finalRoutes[i], false, signalName));
            }

            // Undoes the shift using the minimums from TransformToPositiveCoordinate.
            TranslateToOriginalCoordinate(minX, minY);

            if (StopRouting)
            {
                FailureMessage = "Rubber banding for wires timed out.";

                // A timeout discards every route from this iteration.
                m_finalRoutes.Clear();

                failedRouting = true;
            }

            // Final check on the routes. A diagonal edge, or an endpoint more than MAX_GRID_POINTS
            // units outside the extent of the inputs, counts as a failed iteration.
            foreach (List<CyEdge> edgeList in m_finalRoutes)
            {
                foreach (CyEdge edge in edgeList)
                {
                    // Check if this is a diagonal
                    if (edge.From.X != edge.To.X && edge.From.Y != edge.To.Y)
                    {
                        return true;
                    }

                    // Check if the route includes unrouted points
                    if (edge.From.X > maxX + MAX_GRID_POINTS || edge.From.Y > maxY + MAX_GRID_POINTS ||
                        edge.From.X < minX - MAX_GRID_POINTS || edge.From.Y < minY - MAX_GRID_POINTS ||
                        edge.To.X > maxX + MAX_GRID_POINTS || edge.To.Y > maxY + MAX_GRID_POINTS ||
                        edge.To.X < minX - MAX_GRID_POINTS || edge.To.Y < minY - MAX_GRID_POINTS)
                    {
                        return true;
                    }
                }
            }

            return failedRouting;
        }

        /// <summary>
        /// If the horizontal and vertical edges cross at exactly one point, the loop at that
        /// crossing is cut out. If they cross at more than one point, the route is returned
        /// unchanged.
        /// </summary>
        private List<CyEdge> FlattenPath(IEnumerable<CyEdge> horizontalEdges, IEnumerable<CyEdge> verticalEdges)
        {
            List<CyEdge> fixedRoute = new List<CyEdge>();

            // Starts with every edge and changes the list only when there is exactly one crossing.
            fixedRoute.AddRange(horizontalEdges);

            fixedRoute.AddRange(verticalEdges);

            CyEdge verticalIntersectionEdge = null;
            
            CyEdge horizontalIntersectionEdge = null;
            
            CyVertex intersection = null;

            foreach (CyEdge h in horizontalEdges)
            {
                foreach (CyEdge v in verticalEdges)
                {
                    // The first crossing is recorded, and a second one returns the route
                    // unchanged.
                    if ((intersection = h.IntersectionWith(v)) != null)
                    {
                        if (verticalIntersectionEdge != null)
                        {
                            return fixedRoute;
                        }
                        
                        verticalIntersectionEdge = v;
                        
                        horizontalIntersectionEdge = h;
                    }
                }
            }

            if (verticalIntersectionEdge != null)
            {   
                List<CyEdge> toAdd;
               
                List<CyEdge> toRemove;
               
                LoopReduce(horizontalIntersectionEdge, verticalIntersectionEdge, horizontalEdges, verticalEdges,
                           intersection, out toAdd, out toRemove);
              
                // Drops the edges LoopReduce marked and adds its two shortened edges.
                fixedRoute.RemoveAll(toRemove.Contains);
               
                fixedRoute.AddRange(toAdd);
            }
            return fixedRoute;
        }

        /// <summary>
        /// Loop removal happens only when each crossing edge has at most two neighbours of the
        /// other orientation. If it would not produce exactly two replacement edges, nothing is
        /// removed or added.
        /// </summary>
        private void LoopReduce(CyEdge horizontalIntersectionEdge, 
            CyEdge verticalIntersectionEdge, 
            IEnumerable<CyEdge> horizontalEdges, 
            IEnumerable<CyEdge> verticalEdges, 
            CyVertex intersection, 
            out List<CyEdge> toAdd, 
            out List<CyEdge> toRemove)
        {
            toRemove = new List<CyEdge>();

            toAdd = new List<CyEdge>();

            // The two crossing edges are always marked for removal; the check at the end can undo
            // this.
            toRemove.Add(horizontalIntersectionEdge);
            
            toRemove.Add(verticalIntersectionEdge);

            List<CyEdge> adjHorizontalEdges = new List<CyEdge>();

            foreach (CyEdge edge in horizontalEdges)
            {
                // Horizontal edges touching the vertical crossing edge are its neighbours.
                if (edge.ConnectedWith(verticalIntersectionEdge))
                {
                    adjHorizontalEdges.Add(edge);
                }
            }

            List<CyEdge> adjVerticalEdges = new List<CyEdge>();

            foreach (CyEdge edge in verticalEdges)
            {
                if (edge.ConnectedWith(horizontalIntersectionEdge))
                {
                    adjVerticalEdges.Add(edge);
                }
            }

            if (adjHorizontalEdges.Count <= 2 && adjVerticalEdges.Count <= 2)
            {
                foreach (var hEdge in adjHorizontalEdges)
                {
                    foreach (var vEdge in adjVerticalEdges)
                    {
                        // A horizontal and a vertical neighbour that touch each other form the
                        // corner that closes the loop.
                        if (hEdge.ConnectedWith(vEdge))
                        {
                            toRemove.Add(hEdge);
                            toRemove.Add(vEdge);

                            CyVertex common = hEdge.FindCommonEnd(verticalIntersectionEdge);

                            if (common != null)
                            {
                                // The vertical crossing edge is cut to run from the crossing to
                                // its end that is not shared with hEdge, and it keeps its
                                // hardness.
                                toAdd.Add(new CyEdge(intersection, verticalIntersectionEdge.GetOtherEnd(common))
                                    {
                                        IsHard = verticalIntersectionEdge.IsHard
                                    });
                            }

                            common = vEdge.FindCommonEnd(horizontalIntersectionEdge);

                            if (common != null)
                            {
                                toAdd.Add(new CyEdge(intersection, horizontalIntersectionEdge.GetOtherEnd(common))
                                    {
                                        IsHard = horizontalIntersectionEdge.IsHard
                                    });
                            }
                        }
                    }
                }
            }

            // Anything other than exactly two replacements leaves the route untouched.
            if (toAdd.Count != 2)
            {
                toAdd.Clear();
                toRemove.Clear();
            }
        }
        #endregion

        #endregion
    }
}

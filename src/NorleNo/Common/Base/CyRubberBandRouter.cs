/*
 * Answers obstacle questions for the router and keeps the data those answers use. AddObstacleToBin
 * puts a rectangle into every x and y interval bin its extent touches. GetObstaclesInBin reads
 * those bins back by a vertex's coordinates, so MarkContainedCornerVertices tests fewer
 * rectangles. MarkContainedCornerVertices flags start, end and blockage-edge vertices that lie
 * inside obstacles, and can add a merged bounding rectangle when a vertex sits in several.
 * ManhattanDirection uses NoObstaclesManhattan, which sweeps sorted vertical then horizontal
 * blockage edges, with OkToCrossSoftObstacle deciding which soft edges may be crossed.
 * CheckSanityTrivialRoute checks a route's endpoints against their own obstacles, vertically or
 * horizontally.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    public partial class CyRubberBandRouter : IDisposable
    {
        /// <summary>
        /// Get all obstacles that (might) intersect an edge that contains a given
        /// "fixed" coordinate (where the other end of the edge might move around,
        /// this edge is always a part of the minimum spanning tree).
        /// (There can be no false negatives, but there can be false positives.)
        /// </summary>
        public void GetObstaclesInBin(CyVertex v /*the "fixed" coordinate of the edge*/,
                               ref List<CyRectangularObstacle> tmp /*list of (all) neighboring edges*/, bool noX)
        {
            int i;
            // With noX set, the x bins are skipped and only y-bin matches are added.
            // MarkContainedCornerVertices uses this for the second end of an edge. Bin bounds are
            // inclusive at both ends, so a coordinate on a shared boundary matches two bins and
            // both bins contribute.
            if (!noX)
            {
                for (i = 0; i < m_numBins; i++)
                {
                    //find the interval that has this coordinate
                    if (v.X >= m_xBins[i].Start && v.X <= m_xBins[i].End && m_xBins[i].GetElements().Count > 0)
                    {
                        // The bin elements are enumerated as DictionaryEntry, and the obstacle is
                        // the entry's key, not its value.
                        foreach (DictionaryEntry m in m_xBins[i].GetElements())
                        {
                            CyRectangularObstacle x = (CyRectangularObstacle)m.Key;
                            // The linear Contains check keeps tmp free of duplicates across both
                            // axes and across repeated calls on the same list. A rectangle stored
                            // in several matching bins is still listed once.
                            if (!tmp.Contains(x))
                                tmp.Add(x);
                        }
                    }
                }
            }
            int j;
            // The y bins are scanned whatever noX is, so every call adds at least the y-bin
            // matches.
            for (j = 0; j < m_numBins; j++)
            {
                //find the interval that has this coordinate
                if (v.Y >= m_yBins[j].Start && v.Y <= m_yBins[j].End && m_yBins[j].GetElements().Count > 0)
                {
                    foreach (DictionaryEntry m in m_yBins[j].GetElements())
                    {
                        CyRectangularObstacle x = (CyRectangularObstacle)m.Key;
                        if (!tmp.Contains(x))
                            tmp.Add(x);
                    }
                }
            }
        }

        public void AddObstacleToBin(CyRectangularObstacle x)
        {
            // Returns without change when no bins exist or binning has not been done yet, so
            // calling this early files nothing.
            if (m_numBins <= 0 || !m_performedBinning)
                return;
            int i;
            // The same index i is used for both axis lists, so each non-empty list is expected to
            // hold m_numBins bins.
            for (i = 0; i < m_numBins; i++)
            {
                if (m_xBins.Count > 0)
                {
                    // Three cases file the rectangle: its left edge is in the bin, its right edge
                    // is in the bin, or it spans the whole bin. Example: for bin [100,200], an
                    // obstacle from X 50 to 250 fails the first two tests and passes the third,
                    // because 50 <= 100 and 250 >= 200. The else-if chain adds the rectangle to a
                    // bin at most once.
                    if (x.GetVertex(CyVertexLocation.TOPLEFT).X >= m_xBins[i].Start && x.GetVertex(CyVertexLocation.TOPLEFT).X <= m_xBins[i].End)
                    {
                        m_xBins[i].AddElement(x);
                    }
                    else if (x.GetVertex(CyVertexLocation.TOPRIGHT).X >= m_xBins[i].Start && x.GetVertex(CyVertexLocation.TOPRIGHT).X <= m_xBins[i].End)
                    {
                        m_xBins[i].AddElement(x);
                    }
                    else if (x.GetVertex(CyVertexLocation.TOPLEFT).X <= m_xBins[i].Start && x.GetVertex(CyVertexLocation.TOPRIGHT).X >= m_xBins[i].End)
                    {
                        m_xBins[i].AddElement(x);
                    }
                }
                if (m_yBins.Count > 0)
                {
                    CyIntervalBins b = m_yBins[i];
                    // Same three cases on Y, using the top edge and the bottom edge. Bottom Y is
                    // taken as the larger value, so Y grows downward.
                    if (x.GetVertex(CyVertexLocation.TOPLEFT).Y >= m_yBins[i].Start && x.GetVertex(CyVertexLocation.TOPLEFT).Y <= m_yBins[i].End)
                    {
                        m_yBins[i].AddElement(x);
                    }
                    else if (x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y >= m_yBins[i].Start && x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y <= m_yBins[i].End)
                    {
                        m_yBins[i].AddElement(x);
                    }
                    else if (x.GetVertex(CyVertexLocation.TOPLEFT).Y <= m_yBins[i].Start && x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y >= m_yBins[i].End)
                    {
                        m_yBins[i].AddElement(x);
                    }
                }
            }
        }

        private void MarkContainedCornerVertices(bool checkObs)
        {
            // All start and end flags are cleared first, so the flags reflect only this pass.
            foreach (CyVertex v in m_startVertices)
                v.CornerContained = false;
            foreach (CyVertex v in m_endVertices)
                v.CornerContained = false;
            List<CyRectangularObstacle> tmp;
            // With checkObs, the bins are rebuilt and the ends of each m_verticalObs edge are
            // re-tested against other obstacles.
            if (checkObs)
            {
                PerformBinning();
                // All endpoint flags are cleared in a separate loop before any marking. An
                // endpoint shared by two edges could otherwise be set by the first edge and then
                // cleared again by the second.
                foreach (KeyValuePair<CyEdge, CyEdge> kvp in m_verticalObs)
                {
                    kvp.Key.From().CornerContained = false;
                    kvp.Key.To().CornerContained = false;
                }
                foreach (KeyValuePair<CyEdge, CyEdge> kvp in m_verticalObs)
                {
                    tmp = new List<CyRectangularObstacle>();
                    // With bins, From gets x- and y-bin candidates, but To gets y-bin candidates
                    // only. The x-range test below also uses From's X for both ends, so both ends
                    // are treated as sharing one X.
                    if (m_numBins > 0)
                    {
                        GetObstaclesInBin(kvp.Key.From(), ref tmp, false);
                        GetObstaclesInBin(kvp.Key.To(), ref tmp, true);
                    }
                    else
                        tmp = m_rectangularObstacleSet;
                    foreach (CyRectangularObstacle obs in tmp)
                    {
                        if (obs.GetVertex(CyVertexLocation.TOPRIGHT).X >= kvp.Key.From().X && obs.GetVertex(CyVertexLocation.TOPLEFT).X <= kvp.Key.From().X)
                        {
                            // A vertex's own obstacle is skipped, so a corner is not reported as
                            // contained in the rectangle it belongs to.
                            if (obs.getId() != kvp.Key.From().ObsId)
                            {
                                if (IsPointContainedInRectangle(obs, kvp.Key.From()))
                                    kvp.Key.From().CornerContained = true;
                            }
                            if (obs.getId() != kvp.Key.To().ObsId)
                            {
                                if (IsPointContainedInRectangle(obs, kvp.Key.To()))
                                    kvp.Key.To().CornerContained = true;
                            }
                        }
                    }
                }
            }
            int minLeft, maxRight, minTop, maxBottom;
            List<int> tmpObsId;
            List<CyRectangularObstacle> tmpObs;
            // For each start vertex, gather its owning obstacle (if the id is still mapped) and
            // every obstacle that contains it. Then choose or build an owner, and record the ids
            // found.
            foreach (CyVertex u in m_startVertices)
            {
                // These are the seeds for the bounding box of the containing obstacles. The min
                // and max only move when coordinates fall between 0 and 100000.
                minLeft = 100000;
                maxRight = 0;
                minTop = 100000;
                maxBottom = 0;
                tmpObsId = new List<int>();
                tmpObs = new List<CyRectangularObstacle>();
                // An ObsId of -1 means the vertex has no owner. An id that is no longer in the map
                // is reset to -1, so it is not trusted later.
                if (u.ObsId != -1)
                {
                    if (m_obsIdToObstacleMap.ContainsKey(u.ObsId))
                    {
                        tmpObs.Add((CyRectangularObstacle)m_obsIdToObstacleMap[u.ObsId]);
                        tmpObsId.Add(u.ObsId);
                    }
                    else
                        u.ObsId = -1;
                }
                // Here the whole obstacle set is scanned, not the bins. It includes any merged
                // rectangles added for earlier vertices in this loop.
                foreach (CyRectangularObstacle obs in m_rectangularObstacleSet)
                {
                    // The x-range test is a cheap filter before the full containment test.
                    if (obs.GetVertex(CyVertexLocation.TOPRIGHT).X >= u.X && obs.GetVertex(CyVertexLocation.TOPLEFT).X <= u.X)
                    {
                        if (IsPointContainedInRectangle(obs, u))
                        {
                            u.CornerContained = true;
                            // The owner was already added above, so it is skipped here to avoid
                            // listing it twice.
                            if (obs.getId() != u.ObsId)
                            {
                                tmpObs.Add(obs);
                                tmpObsId.Add(obs.getId());
                            }
                        }
                    }
                }
                // With exactly one candidate, it becomes the owner only if the vertex had none. A
                // vertex whose only candidate is its existing owner also lands here, and nothing
                // changes.
                if (tmpObs.Count == 1)
                {
                    if (u.ObsId == -1)
                        u.ObsId = tmpObs[0].getId();
                }
                else if (tmpObs.Count > 1)
                {
                    // With several candidates, the first one that fully contains the vertex
                    // becomes its owner, but only when it has none. An existing owner is kept.
                    foreach (CyRectangularObstacle obs in tmpObs)
                    {
                        if (IsPointFullyContainedInRectangle(obs, u))
                        {
                            u.CornerContained = true;
                            if (u.ObsId != -1)
                                break;
                            else
                            {
                                u.ObsId = obs.getId();
                                break;
                            }
                        }
                    }
                    // Merging replaces ownership with one bounding rectangle over all candidates.
                    // Example: (10,10)-(50,40) and (40,20)-(90,60) give a merged rectangle from
                    // (10,10) to (90,60). This overrides any owner chosen above.
                    if (m_combineSplitObs)
                    {
                        foreach (CyRectangularObstacle obs in tmpObs)
                        {
                            if (obs.GetVertex(CyVertexLocation.TOPLEFT).X < minLeft)
                                minLeft = obs.GetVertex(CyVertexLocation.TOPLEFT).X;
                            if (obs.GetVertex(CyVertexLocation.TOPRIGHT).X > maxRight)
                                maxRight = obs.GetVertex(CyVertexLocation.TOPRIGHT).X;
                            if (obs.GetVertex(CyVertexLocation.TOPLEFT).Y < minTop)
                                minTop = obs.GetVertex(CyVertexLocation.TOPLEFT).Y;
                            if (obs.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y > maxBottom)
                                maxBottom = obs.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y;
                        }
                        // The arguments are passed in the order left, top, right, bottom.
                        CyRectangularObstacle combinedObs = createRectangularObstacle(true, minLeft, minTop, maxRight, maxBottom);
                        // The merged rectangle joins the shared obstacle set and the id map. Later
                        // vertices in this loop and in the end-vertex loop will see it in their
                        // scans.
                        m_rectangularObstacleSet.Add(combinedObs);
                        u.CornerContained = true;
                        u.ObsId = combinedObs.getId();
                        // The id list ends up holding the original candidates followed by the
                        // merged rectangle's id.
                        tmpObsId.Add(combinedObs.getId());
                        m_obsIdToObstacleMap[combinedObs.getId()] = combinedObs;
                    }
                }

                // Lists are appended in m_startVertices order. Index k belongs to start vertex k
                // only when m_obsIdForStarts was empty before this call.
                m_obsIdForStarts.Add(tmpObsId);
                tmpObs.Clear();
            }
            // End vertices go through the same procedure, and their id lists are appended to
            // m_obsIdForEnds in m_endVertices order.
            foreach (CyVertex u in m_endVertices)
            {
                minLeft = 100000;
                maxRight = 0;
                minTop = 100000;
                maxBottom = 0;
                tmpObsId = new List<int>();
                tmpObs = new List<CyRectangularObstacle>();
                if (u.ObsId != -1)
                {
                    if (m_obsIdToObstacleMap.ContainsKey(u.ObsId))
                    {
                        tmpObs.Add((CyRectangularObstacle)m_obsIdToObstacleMap[u.ObsId]);
                        tmpObsId.Add(u.ObsId);
                    }
                    else
                        u.ObsId = -1;
                }
                foreach (CyRectangularObstacle obs in m_rectangularObstacleSet)
                {
                    if (obs.GetVertex(CyVertexLocation.TOPRIGHT).X >= u.X && obs.GetVertex(CyVertexLocation.TOPLEFT).X <= u.X)
                    {
                        if (IsPointContainedInRectangle(obs, u))
                        {
                            u.CornerContained = true;
                            if (obs.getId() != u.ObsId)
                            {
                                tmpObs.Add(obs);
                                tmpObsId.Add(obs.getId());
                            }
                        }
                    }
                }
                if (tmpObs.Count == 1)
                {
                    if (u.ObsId == -1)
                        u.ObsId = tmpObs[0].getId();
                }
                else if (tmpObs.Count > 1)
                {
                    foreach (CyRectangularObstacle obs in tmpObs)
                    {
                        if (IsPointFullyContainedInRectangle(obs, u))
                        {
                            u.CornerContained = true;
                            if (u.ObsId != -1)
                                break;
                            else
                            {
                                u.ObsId = obs.getId();
                                break;
                            }
                        }
                    }
                    if (m_combineSplitObs)
                    {
                        foreach (CyRectangularObstacle obs in tmpObs)
                        {
                            if (obs.GetVertex(CyVertexLocation.TOPLEFT).X < minLeft)
                                minLeft = obs.GetVertex(CyVertexLocation.TOPLEFT).X;
                            if (obs.GetVertex(CyVertexLocation.TOPRIGHT).X > maxRight)
                                maxRight = obs.GetVertex(CyVertexLocation.TOPRIGHT).X;
                            if (obs.GetVertex(CyVertexLocation.TOPLEFT).Y < minTop)
                                minTop = obs.GetVertex(CyVertexLocation.TOPLEFT).Y;
                            if (obs.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y > maxBottom)
                                maxBottom = obs.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y;
                        }
                        CyRectangularObstacle combinedObs = createRectangularObstacle(true, minLeft, minTop, maxRight, maxBottom);
                        m_rectangularObstacleSet.Add(combinedObs);
                        u.CornerContained = true;
                        u.ObsId = combinedObs.getId();
                        m_obsIdToObstacleMap[combinedObs.getId()] = combinedObs;
                        tmpObsId.Add(combinedObs.getId());
                    }
                }

                m_obsIdForEnds.Add(tmpObsId);
                tmpObs.Clear();
            }
        }

        public int GetArea(CyRectangularObstacle x)
        {
            int area = 0;

            // Width times height, with Y growing downward. Example: TOPLEFT (10,20), TOPRIGHT
            // (60,20) and BOTTOMLEFT (10,50) give 50 * 30 = 1500.
            area = (x.GetVertex(CyVertexLocation.TOPRIGHT).X - x.GetVertex(CyVertexLocation.TOPLEFT).X) * (x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y);
            return area;
        }

        private int ManhattanDirection(CyVertex u, CyVertex v, ref SortedDictionary<CyEdge, CyEdge> verticalBlockage, ref SortedDictionary<CyEdge, CyEdge> horizontalBlockage, ref int firstObsId, bool checkSoftObs, List<int> ignoreObs)
        {
            // Horizontal is tried first, so it wins when both directions are free. If both fail,
            // firstObsId holds the obstacle reported by the second, vertical test, because each
            // failing test overwrites it.
            if (NoObstaclesManhattan(u, v, ref verticalBlockage, ref horizontalBlockage, 0, ref firstObsId, checkSoftObs, ignoreObs))
                return 0;                 // 0 == horizontal
            if (NoObstaclesManhattan(u, v, ref verticalBlockage, ref horizontalBlockage, 1, ref firstObsId, checkSoftObs, ignoreObs))
                return 1;                 // 1 == vertical						 
            return -1;
        }

        private bool OkToCrossSoftObstacle(CyEdge e, CyVertex currentEnd, CyVertex otherEnd, bool checkForSoftObs)
        {
            int halfSpace = SoftSep;

            // When soft checks are off, no edge is crossable, so every overlapping edge blocks.
            if (!checkForSoftObs)
                return false;
            // Edges whose type attribute is set are never crossable.
            if (e.GetEdgeTypeAttribute())
                return false;
            int obstacleId = e.From().ObsId;
            bool vert = (e.From().X == e.To().X);
            // The obstacle is looked up by the edge's From vertex id, so From must carry a mapped
            // ObsId.
            CyRectangularObstacle obs = (CyRectangularObstacle)m_obsIdToObstacleMap[obstacleId];
            if (vert)
            {//verticle edge
                int height = (e.From().Y > e.To().Y) ? (e.From().Y - e.To().Y) : (e.To().Y - e.From().Y);
                // An edge exactly 2 * SoftSep long may not be crossed.
                if (height == 2 * halfSpace)
                    return false;
                int bottom = (e.From().Y > e.To().Y) ? (e.From().Y) : (e.To().Y);
                int top = (e.From().Y > e.To().Y) ? (e.To().Y) : (e.From().Y);
                int current = currentEnd.Y;
                // The path may not cross exactly SoftSep from either end of the edge. Example:
                // with SoftSep 5 and an edge from Y 100 to Y 140, crossing at Y 105 gives 105 -
                // 100 = 5, so the crossing is refused. Crossing at Y 120 passes this test.
                if (bottom - current == halfSpace || current - top == halfSpace)
                    return false;
                // Direction comes from where the other end lies. Crossing is allowed if the edge
                // starts at one of the obstacle's corners on that side, or if the other end
                // reaches at least that side of the obstacle. In both cases the path clears the
                // whole rectangle.
                bool goingRight = (otherEnd.X > e.From().X);
                if (goingRight)
                {
                    if (obs.GetVertex(CyVertexLocation.BOTTOMRIGHT).Equals(e.From()) ||
                        obs.GetVertex(CyVertexLocation.TOPRIGHT).Equals(e.From()))
                        return true;//no other obstacle will be crossed on the way
                    if (otherEnd.X >= obs.GetVertex(CyVertexLocation.BOTTOMRIGHT).X)
                        return true;
                    return false;
                }
                //else going left
                if (obs.GetVertex(CyVertexLocation.TOPLEFT).Equals(e.From()) ||
                    obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Equals(e.From()))
                    return true;//no other obstacle will be crossed on the way
                if (otherEnd.X <= obs.GetVertex(CyVertexLocation.TOPLEFT).X)
                    return true;
                return false;
            }
            //else not vertical
            int length = (e.From().X > e.To().X) ? (e.From().X - e.To().X) : (e.To().X - e.From().X);
            // This is the same check for a horizontal edge, with X lengths and a downward or
            // upward direction.
            if (length == 2 * halfSpace)
                return false;
            int right = (e.From().X > e.To().X) ? (e.From().X) : (e.To().X);
            int left = (e.From().X > e.To().X) ? (e.To().X) : (e.From().X);
            int cur = currentEnd.X;
            if (right - cur == halfSpace || cur - left == halfSpace)
                return false;
            bool goingDown = (otherEnd.Y > e.From().Y);
            if (goingDown)
            {
                if (obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Equals(e.From()) ||
                    obs.GetVertex(CyVertexLocation.BOTTOMRIGHT).Equals(e.From()))
                    return true;
                if (otherEnd.Y >= obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y)
                    return true;
                return false;
            }
            //else going up
            if (obs.GetVertex(CyVertexLocation.TOPLEFT).Equals(e.From()) ||
                obs.GetVertex(CyVertexLocation.TOPRIGHT).Equals(e.From()))
                return true;
            if (otherEnd.Y <= obs.GetVertex(CyVertexLocation.TOPLEFT).Y)
                return true;
            return false;
        }

        //No obstacles in between 'u' and 'v' if moved manhattan and that
        //direction parameter = 0 => horizontal
        //direction parameter = 1 => vertical
        //direction parameter = 2 => both
        private bool NoObstaclesManhattan(CyVertex u, CyVertex v, ref SortedDictionary<CyEdge, CyEdge> verticalBlockage, ref SortedDictionary<CyEdge, CyEdge> horizontalBlockage, int direction, ref int firstObsId, bool checkSoftObs, List<int> ignoreObsId)
        {
            // Returns false at the first blocking edge and sets firstObsId to that edge's upper or
            // left endpoint id. Otherwise it returns true.
            bool result = true;

            CyVertex temp = new CyVertex();

            //For Vertical Obstacle Testing
            if (v.X < u.X)
            {   // make U u travel left to right
                temp = u;
                u = v;
                v = temp;
            }

            //linear time loop
            foreach (KeyValuePair<CyEdge, CyEdge> k in verticalBlockage)
            {
                // The early break below relies on the dictionary yielding edges in increasing
                // From().X order. Edges with the type attribute set must lie strictly right of u,
                // while other edges may lie at u's own X.
                if ((k.Key.GetEdgeTypeAttribute() && k.Key.From().X > u.X) || (!k.Key.GetEdgeTypeAttribute() && k.Key.From().X >= u.X))
                {
                    // An edge identical to u→v ends the whole scan, not just this step, and leaves
                    // result true.
                    if (k.Key.From().X == u.X && k.Key.From().Y == u.Y &&
                        k.Key.To().X == v.X && k.Key.To().Y == v.Y)
                        break;
                    // Edges belonging to listed obstacles are skipped entirely, including the
                    // past-v break test.
                    if (!ignoreObsId.Contains(k.Key.From().ObsId))
                    {
                        // Only edges strictly left of v's X can lie between the two points.
                        if (v.X > k.Key.From().X)
                        {
                            CyVertex a = new CyVertex();
                            a = k.Key.From();
                            CyVertex b = new CyVertex();
                            b = k.Key.To();
                            CyVertex temp1 = new CyVertex();
                            // After this swap, a is the upper end (smaller Y) and b is the lower
                            // end.
                            if (a.Y > b.Y)
                            {
                                //swap
                                temp1 = a;
                                a = b;
                                b = temp1;
                            }
                            // The horizontal-leg test uses the smaller Y of the pair. The edge
                            // blocks only when that Y lies strictly inside its span. Example: an
                            // edge at X 50 from Y 10 to 60, with u(0,30) and v(100,80), tests Y
                            // 30. Since 10 < 30 < 60, it blocks unless the soft crossing is
                            // allowed. A leg at exactly Y 10 does not block.
                            if (direction == 0 || direction >= 2)
                            {
                                // 0 signifies horizontal
                                CyVertex lesserVertex = (u.Y > v.Y) ? v : u;
                                CyVertex greaterVertex = (u.Y > v.Y) ? u : v;
                                if (a.Y < lesserVertex.Y && lesserVertex.Y < b.Y &&
                                    !OkToCrossSoftObstacle(k.Key, lesserVertex, greaterVertex, checkSoftObs))
                                {
                                    result = false;
                                    firstObsId = a.ObsId;
                                    return result;
                                }
                            }
                            // Since u.X <= v.X here, lesserVertex is always v, so this branch
                            // tests v's Y against the edge.
                            if (direction == 1 || direction >= 2)
                            {
                                //1 signifies vertical
                                CyVertex lesserVertex = (u.X > v.X) ? u : v;
                                CyVertex greaterVertex = (u.X > v.X) ? v : u;
                                if (a.Y < lesserVertex.Y && lesserVertex.Y < b.Y &&
                                    !OkToCrossSoftObstacle(k.Key, lesserVertex, greaterVertex, checkSoftObs))
                                {
                                    result = false;
                                    firstObsId = a.ObsId;
                                    return result;
                                }
                            }
                        }
                        // Once edges begin past v's X, none further in the order can lie between
                        // the points.
                        if (k.Key.From().X > v.X)
                        {
                            break;
                        }
                    }
                }
            }

            //reset (u,v) just in case
            if (v.X < u.X)
            {
                temp = u;
                u = v;
                v = temp;
            }
            // The points are reordered by Y so the horizontal edges are swept top to bottom, using
            // the same ordering assumption as above.
            if (v.Y < u.Y)
            {   // make U u travel top to bottom
                temp = u;
                u = v;
                v = temp;
            }
            foreach (KeyValuePair<CyEdge, CyEdge> k in horizontalBlockage)
            {
                if ((k.Key.GetEdgeTypeAttribute() && k.Key.From().Y > u.Y) || (!k.Key.GetEdgeTypeAttribute() && k.Key.From().Y >= u.Y))
                {
                    if (k.Key.From().X == u.X && k.Key.From().Y == u.Y &&
                        k.Key.To().X == v.X && k.Key.To().Y == v.Y)
                        break;
                    if (!ignoreObsId.Contains(k.Key.From().ObsId))
                    {
                        if (v.Y > k.Key.From().Y)
                        {
                            CyVertex a = new CyVertex();
                            a = k.Key.From();
                            CyVertex b = new CyVertex();
                            b = k.Key.To();
                            CyVertex temp1 = new CyVertex();
                            if (a.X > b.X)
                            {
                                temp1 = a;
                                a = b;
                                b = temp1;
                            }
                            if (direction == 0 || direction >= 2)
                            {
                                // 0 signifies horizontal
                                CyVertex lesserVertex = (u.Y > v.Y) ? u : v;
                                CyVertex greaterVertex = (u.Y > v.Y) ? v : u;
                                if (a.X < lesserVertex.X && lesserVertex.X < b.X &&
                                    !OkToCrossSoftObstacle(k.Key, lesserVertex, greaterVertex, checkSoftObs))
                                {
                                    result = false;
                                    firstObsId = a.ObsId;
                                    return result;
                                }
                            }
                            if (direction == 1 || direction >= 2)
                            {
                                //1 signifies vertical
                                CyVertex lesserVertex = (u.X < v.X) ? u : v;
                                CyVertex greaterVertex = (u.X < v.X) ? v : u;
                                if (a.X < lesserVertex.X && lesserVertex.X < b.X &&
                                    !OkToCrossSoftObstacle(k.Key, lesserVertex, greaterVertex, checkSoftObs))
                                {
                                    result = false;
                                    firstObsId = a.ObsId;
                                    return result;
                                }
                            }
                        }
                        // Once edges begin below v's Y, none further in the order can lie between
                        // the points.
                        if (k.Key.From().Y > v.Y)
                        {
                            break;
                        }
                    }
                }
            }

            //reset (u,v) just in case
            if (v.Y < u.Y)
            {
                temp = u;
                u = v;
                v = temp;
            }
            return result;
        }

        private CyObstacleAvoidanceGraph GetGraph()
        {
            return m_obstacleAvoidingGraph;
        }

        private bool CheckSanityTrivialRouteVertical(bool soft, bool isStart, int pairIndex, List<CyEdge> tmp, CyVertex s, CyVertex e, CyRectangularObstacle sO, CyRectangularObstacle eO)
        {
            bool result = false;

            // Returns true when any rule flags the start or the end. "Left" here means toward
            // smaller Y (upward). ClearUp and ClearDown are nullable, and null means unknown.
            if (sO != null)
            {
                bool projectLeft = s.Y > e.Y;
                // clear is true when s is no farther from the top of its obstacle than from the
                // bottom, meaning the top is the nearer exit.
                bool clear = (s.Y - sO.GetVertex(CyVertexLocation.TOPLEFT).Y) <= (sO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - s.Y);

                // On a tie, the exit side follows the travel direction.
                if ((s.Y - sO.GetVertex(CyVertexLocation.TOPLEFT).Y) == (sO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - s.Y))
                    clear = projectLeft;

                // A known-clear side in the travel direction forces agreement. A known-blocked
                // side in that direction flags the route.
                if (projectLeft && s.ClearUp != null && s.ClearUp == true)
                {
                    clear = projectLeft;
                }
                else if (!projectLeft && s.ClearDown != null && s.ClearDown == true)
                {
                    clear = projectLeft;
                }
                else
                {
                    if ((projectLeft && s.ClearUp != null && s.ClearUp == false) || (!projectLeft && s.ClearDown != null && s.ClearDown == false))
                        result = true;
                }

                // Leaving through the farther side flags the route.
                if (projectLeft != clear)
                {
                    result = true;
                }
                else
                {
                    // Otherwise, unless relaxed projection is on and clearance is known, the exit
                    // distance is compared with the nearer horizontal side. Example: sO spans X
                    // 0..40 and Y 0..100, s is at (10,30) and e is at Y 0. Travel is up and clear
                    // is true (30 <= 70). Then minDist is min(10,30) = 10, and projectionDist 30 >
                    // 10 flags the route.
                    if (!m_tryRelaxedProjection || (s.ClearUp == null && s.ClearDown == null))
                    {
                        int distToLeft = s.X - sO.GetVertex(CyVertexLocation.TOPLEFT).X;
                        int distToRight = sO.GetVertex(CyVertexLocation.TOPRIGHT).X - s.X;
                        int minDist = distToLeft < distToRight ? distToLeft : distToRight;

                        int projectionDist = 0;
                        if (projectLeft)
                            projectionDist = s.Y - sO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                        else
                            projectionDist = sO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - s.Y;

                        if (projectionDist > minDist)
                        {
                            result = true;
                        }
                    }
                }
            }
            if (eO != null)
            {
                // This is the same test for the end, with the direction taken from e toward s.
                bool projectLeft = e.Y > s.Y;
                bool clear = (e.Y - eO.GetVertex(CyVertexLocation.TOPLEFT).Y) <= (eO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - e.Y);

                // On a tie here, the direction follows clear instead, so the mismatch test cannot
                // fire on a tie.
                if ((e.Y - eO.GetVertex(CyVertexLocation.TOPLEFT).Y) == (eO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - e.Y))
                    projectLeft = clear;
                if (projectLeft && e.ClearUp != null && e.ClearUp == true)
                {
                    clear = projectLeft;
                }
                else if (!projectLeft && e.ClearDown != null && e.ClearDown == true)
                {
                    clear = projectLeft;
                }
                else
                {
                    if ((projectLeft && e.ClearUp != null && e.ClearUp == false) || (!projectLeft && e.ClearDown != null && e.ClearDown == false))
                        result = true;
                }

                if (projectLeft != clear)
                {
                    result = true;
                }
                else
                {
                    if (!m_tryRelaxedProjection || (e.ClearUp == null && e.ClearDown == null))
                    {
                        int distToLeft = e.X - eO.GetVertex(CyVertexLocation.TOPLEFT).X;
                        int distToRight = eO.GetVertex(CyVertexLocation.TOPRIGHT).X - e.X;
                        int minDist = distToLeft < distToRight ? distToLeft : distToRight;
                        int projectionDist = 0;
                        if (projectLeft)
                            projectionDist = e.Y - eO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                        else
                            projectionDist = eO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - e.Y;
                        if (projectionDist > minDist)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        private bool CheckSanityTrivialRouteHorizontal(bool soft, bool isStart, int pairIndex,
                List<CyEdge> tmp, CyVertex s, CyVertex e,
                CyRectangularObstacle sO, CyRectangularObstacle eO)
        {
            bool result = false;

            if (sO != null)
            {
                // This is the horizontal form of the same checks: "left" means toward smaller X,
                // and the fallback compares against the nearer top or bottom distance.
                bool projectLeft = e.X < s.X;
                bool clear = (s.X - sO.GetVertex(CyVertexLocation.TOPLEFT).X) <= (sO.GetVertex(CyVertexLocation.TOPRIGHT).X - s.X);

                // On a tie, the direction follows the nearer side.
                if ((s.X - sO.GetVertex(CyVertexLocation.TOPLEFT).X) == (sO.GetVertex(CyVertexLocation.TOPRIGHT).X - s.X))
                    projectLeft = clear;
                if (projectLeft && s.ClearLeft != null && s.ClearLeft == true)
                {
                    clear = projectLeft;
                }
                else if (!projectLeft && s.ClearRight != null && s.ClearRight == true)
                {
                    clear = projectLeft;
                }
                else
                {
                    if ((projectLeft && s.ClearLeft != null && s.ClearLeft == false) || (!projectLeft && s.ClearRight != null && s.ClearRight == false))
                        result = true;
                }

                if (projectLeft != clear)
                {
                    result = true;
                }
                else
                {
                    // Without relaxed projection, or with no clearance information, the route is
                    // flagged when the exit distance exceeds the nearer vertical distance.
                    if (!m_tryRelaxedProjection || (s.ClearLeft == null && s.ClearRight == null))
                    {
                        int distToUp = s.Y - sO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                        int distToDown = sO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - s.Y;
                        int minDist = distToUp < distToDown ? distToUp : distToDown;
                        int projectionDist = 0;

                        if (projectLeft)
                            projectionDist = s.X - sO.GetVertex(CyVertexLocation.TOPLEFT).X;
                        else
                            projectionDist = sO.GetVertex(CyVertexLocation.TOPRIGHT).X - s.X;

                        if (projectionDist > minDist)
                        {
                            result = true;
                        }
                    }

                }
            }
            if (eO != null)
            {
                // This is the end's check, with the direction taken from e toward s.
                bool projectLeft = s.X < e.X;
                bool clear = (e.X - eO.GetVertex(CyVertexLocation.TOPLEFT).X) <= (eO.GetVertex(CyVertexLocation.TOPRIGHT).X - e.X);

                // The tie rule applies at the end only when both obstacles are soft.
                if (soft && (e.X - eO.GetVertex(CyVertexLocation.TOPLEFT).X) == (eO.GetVertex(CyVertexLocation.TOPRIGHT).X - e.X))
                    projectLeft = clear;
                if (projectLeft && e.ClearLeft != null && e.ClearLeft == true)
                {
                    clear = projectLeft;
                }
                else if (!projectLeft && e.ClearRight != null && e.ClearRight == true)
                {
                    clear = projectLeft;
                }
                else
                {
                    if ((projectLeft && e.ClearLeft != null && e.ClearLeft == false) || (!projectLeft && e.ClearRight != null && e.ClearRight == false))
                        result = true;
                }

                if (projectLeft != clear)
                {
                    result = true;
                }
                else
                {
                    if (!m_tryRelaxedProjection || (e.ClearLeft == null && e.ClearRight == null))
                    {
                        int distToUp = e.Y - eO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                        int distToDown = eO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - e.Y;
                        int minDist = distToUp < distToDown ? distToUp : distToDown;
                        int projectionDist = 0;
                        if (projectLeft)
                            projectionDist = e.X - eO.GetVertex(CyVertexLocation.TOPLEFT).X;
                        else
                            projectionDist = eO.GetVertex(CyVertexLocation.TOPRIGHT).X - e.X;
                        if (projectionDist > minDist)
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        private bool CheckSanityTrivialRoute(bool isStart, int pairIndex, 
                List<CyEdge> tmp, CyVertex s, CyVertex e, 
                         CyRectangularObstacle sO, CyRectangularObstacle eO)
        {
            bool result = false;
            CyRectangularObstacle sObs = sO;
            CyRectangularObstacle eObs = eO;
            sO = sObs;
            eO = eObs;
            bool soft = false;
            // soft is true only when both obstacles are present and neither is hard.
            if (sO != null && eO != null)
                soft = !sO.IsHardObs() && !eO.IsHardObs();
            // Orientation comes from tmp's first edge: equal X means vertical. tmp must therefore
            // hold at least one edge.
            bool vert = (tmp[0].From().X == tmp[0].To().X);           
            if (vert)
            {
                result = CheckSanityTrivialRouteVertical(soft, isStart, pairIndex, tmp, s, e, sO, eO);
            }
            else
            {
                result = CheckSanityTrivialRouteHorizontal(soft, isStart, pairIndex, tmp, s, e, sO, eO);
            }
            return result;
        }
    }
}

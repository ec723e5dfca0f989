/*
 * Routes connections as chains of Manhattan edges through a vertex graph and rescales routing
 * geometry between real and grid units. ManhattanPathFinder walks orderedEdge depth-first from a
 * start vertex and records chosen edges in resultPath. When an earlier vertex on the walk can
 * reach a new neighbour with an obstacle-free Manhattan route, it shortcuts from that vertex.
 * FinalObstacleAvoidanceCheckOk re-tests finished edges with the direction stored on each.
 * PerformGridAlignment divides or multiplies every start/end pair, obstacle and the bounding box
 * by GridUnits in place, and ReduceBoundingBox fits the box around the endpoints. CreateChopLine
 * clips a line obstacle that has one endpoint inside a rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    public partial class CyRubberBandRouter : IDisposable
    {
        /// <summary>
        /// Recursive depth-first search from start towards end over the adjacency lists in
        /// orderedEdge. All ref arguments are shared by every frame of the recursion. resultPath
        /// accumulates outgoing edges per vertex, isVisited marks expanded vertices, and
        /// prevStartList holds earlier vertices that may serve as shortcut origins. endReached
        /// stops the whole search once a direct route to end is placed. The search does not
        /// backtrack: marks and recorded edges stay after a branch fails.
        /// </summary>
        private void ManhattanPathFinder(CyVertex start, CyVertex end,
            ref List<CyVertex> prevStartList,
            ref SortedDictionary<CyVertex, List<CyEdge>> orderedEdge,
            ref SortedDictionary<CyVertex, List<CyEdge>> resultPath, ref Hashtable isVisited,
            ref bool endReached, bool noHistory)
        {
            // isVisited is never cleared here, so each vertex is expanded at most once per search,
            // even if a later branch would reach it by a better path.
            if (isVisited.ContainsKey(start))
            {
                return;
            }
            // endReached is shared by reference, so once any frame connects to end, every pending
            // frame returns without adding more edges.
            if (endReached)
            {
                return;
            }

            // The vertex is marked before its neighbours are tried, so a cycle in orderedEdge that
            // leads back here stops at the check above.
            isVisited.Add(start, true);

            // One variable is passed by reference to every obstacle query in this call, so
            // whatever a query leaves in it is what the next query receives.
            int is_end_reachable = -1;
            // A non-negative direction means start can reach end directly with a Manhattan route.
            // That closing edge is recorded and ends the search, so no neighbour is explored.
            int mDir = ManhattanDirection(start, end, ref m_verticalObs, ref m_horizontalObs, ref is_end_reachable, true,
                    new List<int>());
            if (mDir >= 0)
            {
                CyEdge edge = new CyEdge(start, end);
                // The direction is stored on the edge so FinalObstacleAvoidanceCheckOk can later
                // re-test the route with the same bend.
                edge.SetManhattanAttribute(mDir);
                // resultPath maps a vertex to the edges leaving it. Append to an existing list, or
                // create a one-edge list the first time.
                if (resultPath.ContainsKey(start))
                {
                    resultPath[start].Add(edge);
                }
                else
                {
                    List<CyEdge> edgeList = new List<CyEdge>();
                    edgeList.Add(edge);
                    resultPath.Add(start, edgeList);
                }
                endReached = true;
                return;
            }

            // start must be a key of orderedEdge, because the SortedDictionary indexer throws
            // KeyNotFoundException otherwise. The order of this list decides which neighbour is
            // explored first.
            List<CyEdge> edgeList2 = orderedEdge[start];
            int numberedOfStartPointsTried = 0;

            foreach (CyEdge tmp_edge in edgeList2)
            {
                CyVertex childOfCurrent;
                // Edges are not directed here, so the neighbour is whichever end is not start.
                if (tmp_edge.From().Equals(start))
                {
                    childOfCurrent = tmp_edge.To();
                }
                else
                {
                    childOfCurrent = tmp_edge.From();
                }
                // Neighbours already expanded anywhere in the search are skipped, not only those
                // on the current branch.
                if (isVisited.ContainsKey(childOfCurrent))
                {
                    continue;
                }
                // A recursive call from an earlier neighbour may have reached end, so the
                // remaining neighbours are abandoned.
                if (endReached)
                {
                    return;
                }

                numberedOfStartPointsTried++;

                // Before taking the graph edge, look for an earlier vertex on the walk that can
                // jump straight to the neighbour. This replaces the detour through intermediate
                // vertices.
                bool foundMDirectionUsingPreviousPoint = false;
                int m_ok_vertex_index = -1;
                List<CyVertex> tmp_vertex_list = new List<CyVertex>();
                int tmp_last_edge_dir2 = -1;
                bool no_route_for_cur_vertex_found = true;

                // The scan runs from the oldest entry and stops at the first match, so the
                // earliest usable vertex wins and the longest stretch of the walk is cut out.
                for (int i = 0; i < prevStartList.Count && no_route_for_cur_vertex_found!=false; i++)
                {
                    CyVertex tmp_vertex = prevStartList[i];
                    // start is excluded because joining start to the neighbour is the ordinary
                    // case handled in the else branch below.
                    if (tmp_vertex.Equals(start))
                    {
                        continue;
                    }
                    // Direction 0 is tried before direction 1, and tmp_last_edge_dir2 records
                    // whichever succeeded so the new edge carries that bend.
                    if (NoObstaclesManhattan(tmp_vertex, childOfCurrent, ref m_verticalObs, ref m_horizontalObs, 0,
                                                ref is_end_reachable, true, new List<int>()))
                    {
                        m_ok_vertex_index = i;
                        no_route_for_cur_vertex_found = false;
                        foundMDirectionUsingPreviousPoint = true;
                        tmp_last_edge_dir2 = 0;
                    }
                    else if (NoObstaclesManhattan(tmp_vertex, childOfCurrent, ref m_verticalObs, ref m_horizontalObs, 1,
                                                     ref is_end_reachable, true,
                                                             new List<int>()))
                    {
                        m_ok_vertex_index = i;
                        no_route_for_cur_vertex_found = false;
                        foundMDirectionUsingPreviousPoint = true;
                        tmp_last_edge_dir2 = 1;
                        foundMDirectionUsingPreviousPoint = true;
                    }
                }
                if (foundMDirectionUsingPreviousPoint)
                {
                    List<CyVertex> tmp_new_vertex_list = new List<CyVertex>();
                    // Keep entries up to the matched index and drop resultPath entries of every
                    // later vertex. For example, [A,B,C,D] matched at B (index 1) loses the
                    // recorded edges of C and D and becomes [A,B].
                    for (int i = 0; i < prevStartList.Count; i++)
                    {
                        if (i > m_ok_vertex_index)
                        {
                            CyVertex del_vertex = prevStartList[i];
                            resultPath.Remove(del_vertex);
                        }
                        else
                        {
                            tmp_new_vertex_list.Add(prevStartList[i]);
                        }
                    }
                    // The list is refilled in place rather than replaced, so the same object,
                    // shared by reference through all frames, shows the truncation.
                    prevStartList.Clear();
                    for (int i = 0; i < tmp_new_vertex_list.Count; i++)
                    {
                        prevStartList.Add(tmp_new_vertex_list[i]);
                    }

                    // After truncation the list holds m_ok_vertex_index + 1 items, so this index
                    // is its last element, the matched vertex.
                    CyVertex new_start = prevStartList[m_ok_vertex_index];

                    // The matched vertex's earlier outgoing edges are discarded, so it leaves only
                    // through the shortcut edge added next.
                    resultPath.Remove(new_start);

                    CyEdge edge = new CyEdge(new_start, childOfCurrent);
                    edge.SetManhattanAttribute(tmp_last_edge_dir2);
                    if (resultPath.ContainsKey(new_start))
                    {
                        resultPath[new_start].Add(edge);
                    }
                    else
                    {
                        List<CyEdge> edgeList3 = new List<CyEdge>();
                        edgeList3.Add(edge);
                        resultPath.Add(new_start, edgeList3);
                    }
                    // The walk continues from the neighbour. start is not added to prevStartList
                    // on this path, so it cannot serve as a later shortcut origin.
                    ManhattanPathFinder(childOfCurrent, end, ref prevStartList, 
                        ref orderedEdge, ref resultPath,
                                                  ref isVisited, ref endReached, noHistory);
                }
                else
                {
                    // No shortcut was found, so the graph edge itself is used. Its direction is
                    // computed from the edge's own From to To, which may run towards start rather
                    // than away from it.
                    mDir = ManhattanDirection(tmp_edge.From(), tmp_edge.To(), ref m_verticalObs, ref m_horizontalObs,
                        ref is_end_reachable, true,
                                                    new List<int>());
                    tmp_edge.SetManhattanAttribute(mDir);
                    // The edge is filed under start whatever its orientation, so resultPath
                    // entries may hold edges whose From is not the key.
                    if (resultPath.ContainsKey(start))
                    {
                        resultPath[start].Add(tmp_edge);
                    }
                    else
                    {
                        List<CyEdge> edgeList4 = new List<CyEdge>();
                        edgeList4.Add(tmp_edge);
                        resultPath.Add(start, edgeList4);
                    }
                    // With noHistory false, start becomes a candidate origin for later shortcut
                    // scans. With it true, prevStartList is never extended here, and only vertices
                    // already in it can be used.
                    if (noHistory == false)
                    {
                        prevStartList.Add(start);
                    }

                    ManhattanPathFinder(childOfCurrent, end, ref prevStartList, ref orderedEdge, ref resultPath,
                                              ref isVisited, ref endReached, noHistory);
                }

            }

        }

        /// <summary>
        /// Returns true only if every edge passes an obstacle-free Manhattan test in the direction
        /// stored on it; the obstacles in ignoreObs are handed through to that test. The first
        /// failing edge returns false at once, and an empty list returns true.
        /// </summary>
        public bool FinalObstacleAvoidanceCheckOk(List<CyEdge> edgeList, List<int> ignoreObs)
        {
            // One reachability variable is shared by reference across the tests of all edges in
            // the list.
            int is_end_reachable = -1;
            foreach (CyEdge tmp in edgeList)
            {
                if (NoObstaclesManhattan(tmp.From(), tmp.To(), ref m_verticalObs, ref m_horizontalObs, tmp.GetManhattanAttribute(),
                                            ref is_end_reachable, true, ignoreObs) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rescales all routing geometry in place. With multiply false, each coordinate is divided
        /// by GridUnits after checking it divides exactly; with multiply true, each is multiplied
        /// back. Groups are handled in order: start/end pairs, rectangles, the bounding box if it
        /// has area, then lines. A false return stops at the first misaligned coordinate, leaving
        /// any group or item already handled in divided form.
        /// </summary>
        public bool PerformGridAlignment(ref List<KeyValuePair<CyVertex, CyVertex>> startEndPairs,
            ref List<CyRectangularObstacle> savedRectangularObstacleList,
            ref List<CyLineObstacle> savedLineObstacleList,
                                                     bool multiply)
        {
            for (int i = 0; i < startEndPairs.Count; i++)
            {
                if (multiply == false)
                {
                    // All four coordinates of a pair are checked before any is changed, so a
                    // single pair is never left half converted.
                    if (startEndPairs[i].Key.X % GridUnits != 0)
                    {
                        return false;
                    }
                    if (startEndPairs[i].Key.Y % GridUnits != 0)
                    {
                        return false;
                    }
                    if (startEndPairs[i].Value.X % GridUnits != 0)
                    {
                        return false;
                    }
                    if (startEndPairs[i].Value.Y % GridUnits != 0)
                    {
                        return false;
                    }

                    // Division is exact after the checks above. With GridUnits 10, X 130 becomes
                    // 13; a negative value such as -130 also passes, since its remainder is 0, and
                    // becomes -13.
                    int tmp_val = 0;
                    tmp_val = startEndPairs[i].Key.X / GridUnits;
                    // The write goes through Key to the vertex object itself, so every other
                    // holder of that vertex sees the scaled value.
                    startEndPairs[i].Key.X = tmp_val;
                    tmp_val = startEndPairs[i].Key.Y / GridUnits;
                    startEndPairs[i].Key.Y = tmp_val;

                    tmp_val = startEndPairs[i].Value.X / GridUnits;
                    startEndPairs[i].Value.X = tmp_val;
                    tmp_val = startEndPairs[i].Value.Y / GridUnits;
                    startEndPairs[i].Value.Y = tmp_val;
                }
                else
                {
                    // Multiply mode does no check and reverses the divide mode: with GridUnits 10,
                    // 13 becomes 130.
                    int tmp_val = 0;
                    tmp_val = startEndPairs[i].Key.X * GridUnits;
                    startEndPairs[i].Key.X = tmp_val;
                    tmp_val = startEndPairs[i].Key.Y * GridUnits;
                    startEndPairs[i].Key.Y = tmp_val;
                    tmp_val = startEndPairs[i].Value.X * GridUnits;
                    startEndPairs[i].Value.X = tmp_val;
                    tmp_val = startEndPairs[i].Value.Y * GridUnits;
                    startEndPairs[i].Value.Y = tmp_val;
                }
            }

            // Rectangular obstacles have all four corners checked first, then all four scaled, in
            // the same way as the pairs.
            for (int i = 0; i < savedRectangularObstacleList.Count; i++)
            {
                if (multiply == false)
                {
                    if ((savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y % GridUnits) != 0)
                    {
                        return false;
                    }

                    int tmp_val = 0;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X / GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y / GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X / GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y / GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X / GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y / GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X / GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y / GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = tmp_val;
                }
                else
                {
                    int tmp_val = 0;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X * GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y * GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X * GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y * GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X * GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y * GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X * GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X = tmp_val;
                    tmp_val = savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y * GridUnits;
                    savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = tmp_val;
                }
            }
            // The bounding box is scaled only when its area is positive; a zero-area box is left
            // untouched in both modes.
            if (GetArea(m_boundingBox) > 0)
            {
                if (multiply == false)
                {
                    if ((m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y % GridUnits) != 0)
                    {
                        return false;
                    }

                    int tmp_val = 0;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X / GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y / GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X / GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y / GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X / GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y / GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X / GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y / GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = tmp_val;
                }
                else
                {
                    int tmp_val = 0;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X * GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y * GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X * GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y * GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X * GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y * GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X * GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X = tmp_val;
                    tmp_val = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y * GridUnits;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = tmp_val;
                }

            }
            // A line obstacle keeps its two endpoints at TOPLEFT and BOTTOMLEFT, so only those two
            // vertices are checked and scaled.
            for (int i = 0; i < savedLineObstacleList.Count; i++)
            {
                if (multiply == false)
                {
                    if ((savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X % GridUnits) != 0)
                    {
                        return false;
                    }
                    if ((savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y % GridUnits) != 0)
                    {
                        return false;
                    }

                    int tmp_val = 0;
                    tmp_val = savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X / GridUnits;
                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X = tmp_val;
                    tmp_val = savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y / GridUnits;
                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y = tmp_val;
                    tmp_val = savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X / GridUnits;
                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X = tmp_val;
                    tmp_val = savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y / GridUnits;
                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y = tmp_val;
                }
                else
                {
                    int tmp_val = 0;
                    tmp_val = savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X * GridUnits;
                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X = tmp_val;
                    tmp_val = savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y * GridUnits;
                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y = tmp_val;
                    tmp_val = savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X * GridUnits;
                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X = tmp_val;
                    tmp_val = savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y * GridUnits;
                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y = tmp_val;
                }
            }
            // The flag is set only after a complete divide pass; a multiply pass leaves it as it
            // was.
            if (multiply == false)
            {
                m_performedGridAlignment = true;
            }

            return true;
        }

        /// <summary>
        /// Rewrites the corners of boundingBox in place around the extreme start and end
        /// coordinates of all pairs, padded by a margin that grows with the number of routes. It
        /// also stores the route count in m_numRoutes. The obstacle list arguments are not read.
        /// </summary>
        public void ReduceBoundingBox(ref CyRectangularObstacle boundingBox,
            List<KeyValuePair<CyVertex, CyVertex>>
                              savedStartEndPairs,
            ref List<CyRectangularObstacle> savedRectangularObstacleList,
                                          ref List<CyLineObstacle> savedLineObstacleList)
        {
            // Starting extremes for the min/max scan. With no pairs they survive unchanged, and
            // the box comes out with its left edge to the right of its right edge.
            int min_x = 100000;
            int max_x = -1000000;
            int min_y = 100000;
            int max_y = -1000000;

            List<CyRectangularObstacle> tmp_obstacleList = new List<CyRectangularObstacle>();
            List<CyLineObstacle> tmp_lineList = new List<CyLineObstacle>();

            // Both the start (Key) and end (Value) of every pair widen the extremes.
            for (int i = 0; i < savedStartEndPairs.Count; i++)
            {
                if (savedStartEndPairs[i].Key.X < min_x)
                {
                    min_x = savedStartEndPairs[i].Key.X;
                }
                if (savedStartEndPairs[i].Value.X < min_x)
                {
                    min_x = savedStartEndPairs[i].Value.X;
                }
                if (savedStartEndPairs[i].Key.X > max_x)
                {
                    max_x = savedStartEndPairs[i].Key.X;
                }
                if (savedStartEndPairs[i].Value.X > max_x)
                {
                    max_x = savedStartEndPairs[i].Value.X;
                }
                if (savedStartEndPairs[i].Key.Y < min_y)
                {
                    min_y = savedStartEndPairs[i].Key.Y;
                }
                if (savedStartEndPairs[i].Value.Y < min_y)
                {
                    min_y = savedStartEndPairs[i].Value.Y;
                }

                if (savedStartEndPairs[i].Key.Y > max_y)
                {
                    max_y = savedStartEndPairs[i].Key.Y;
                }

                if (savedStartEndPairs[i].Value.Y > max_y)
                {
                    max_y = savedStartEndPairs[i].Value.Y;
                }
            }

            // The route count is stored in a field as a side effect and also sizes the margin
            // below.
            m_numRoutes = savedStartEndPairs.Count;
            // The margin is 6 per unit of (base + route count). With 3 routes it is (10+3)*6 = 78
            // for a hard bounding box and (5+3)*6 = 48 otherwise.
            int extender = (10 + m_numRoutes) * 6;

            // Hardness is read from the m_boundingBox field, not from the boundingBox argument
            // that is written below.
            if (m_boundingBox.IsHardObs() == false)
            {
                extender = (5 + m_numRoutes) * 6;
            }

            // TOP corners use the smallest Y and BOTTOM corners the largest, so Y grows downward.
            // With one hard route between (20,30) and (50,10), the margin is 66, giving TOPLEFT
            // (-46,-56) and BOTTOMRIGHT (116,96).
            boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X = (min_x - extender);
            boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y = (min_y - extender);

            boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X = (min_x - extender);
            boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y = (max_y + extender);

            boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X = (max_x + extender);
            boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y = (min_y - extender);

            boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X = (max_x + extender);
            boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = (max_y + extender);
        }

        /// <summary>
        /// Builds a shortened copy of line obstacle o that ends at a border of rectangle bb, when
        /// exactly the clipping case below applies. Hardness and id come from o. Returns null when
        /// neither endpoint lies inside bb.
        /// </summary>
        private CyLineObstacle CreateChopLine(CyRectangularObstacle bb, CyLineObstacle o)
        {
            // The line's two endpoints are read from TOPLEFT (first) and BOTTOMLEFT (second).
            int x1 = o.GetVertex(CyVertexLocation.TOPLEFT).X;
            int y1 = o.GetVertex(CyVertexLocation.TOPLEFT).Y;

            int x2 = o.GetVertex(CyVertexLocation.BOTTOMLEFT).X;
            int y2 = o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;

            // Different X values take the horizontal path, which is clipped along X. Equal X
            // values mean a vertical line, which is clipped along Y.
            if (x1 != x2)
            {
                CyLineObstacle slash_line_start_is_left;
                // The endpoints are reordered so the first point has the smaller X, making "first"
                // the left end.
                if (x1 > x2)
                {
                    slash_line_start_is_left = createLineObstacle(o.IsHardObs(), x2, y2, x1, y1);
                }
                else
                {
                    slash_line_start_is_left = createLineObstacle(o.IsHardObs(), x1, y1, x2, y2);

                }
                // If the left end is inside bb, the copy runs from it to bb's right edge, taking
                // its Y from the right endpoint.
                bool p1_is_contained = IsPointContainedInRectangle(bb,
                                                                   slash_line_start_is_left.GetVertex((CyVertexLocation.TOPLEFT)));

                if (p1_is_contained)
                {
                    CyLineObstacle left_chop_line = createLineObstacle(slash_line_start_is_left.IsHardObs(),
                                                                       slash_line_start_is_left.GetVertex(
                                                                           (CyVertexLocation.TOPLEFT)).X,
                                                                       slash_line_start_is_left.GetVertex(
                                                                           (CyVertexLocation.TOPLEFT)).Y
                                                                       , bb.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                                                                       slash_line_start_is_left.GetVertex(
                                                                           (CyVertexLocation.BOTTOMLEFT)).Y);

                    // The clipped copy keeps the original id so it is still identified as the same
                    // obstacle.
                    left_chop_line.SetId(o.getId());

                    return left_chop_line;
                }
                // Otherwise, if the right end is inside bb, the copy starts at bb's left edge,
                // with the left endpoint's Y. For example, with bb spanning X 0 to 100, the line
                // (-20,50)-(40,50) becomes (0,50)-(40,50).
                bool p2_is_contained = IsPointContainedInRectangle(bb,
                                                                   slash_line_start_is_left.GetVertex((CyVertexLocation.BOTTOMLEFT)));
                if (p2_is_contained)
                {
                    CyLineObstacle right_chop_line = createLineObstacle(slash_line_start_is_left.IsHardObs(),
                                                                        bb.GetVertex(CyVertexLocation.TOPLEFT).X,
                                                                        slash_line_start_is_left.GetVertex(
                                                                            (CyVertexLocation.TOPLEFT)).Y
                                                                        ,
                                                                        slash_line_start_is_left.GetVertex(
                                                                            (CyVertexLocation.BOTTOMLEFT)).X,
                                                                        slash_line_start_is_left.GetVertex(
                                                                            (CyVertexLocation.BOTTOMLEFT)).Y);

                    right_chop_line.SetId(o.getId());
                    return right_chop_line;
                }

            }
            else
            {
                // For a vertical line the endpoints are reordered so the first has the smaller Y,
                // which is the upper end given that Y grows downward.
                CyLineObstacle slash_line_start_is_left;
                if (y1 > y2)
                {

                    slash_line_start_is_left = createLineObstacle(o.IsHardObs(), x2, y2, x1, y1);
                }
                else
                {
                    slash_line_start_is_left = createLineObstacle(o.IsHardObs(), x1, y1, x2, y2);
                }
                bool p1_is_contained = IsPointContainedInRectangle(bb,
                                                                   slash_line_start_is_left.GetVertex((CyVertexLocation.TOPLEFT)));

                // If the upper end is inside bb, the copy runs from it down to bb's bottom edge at
                // the same X.
                if (p1_is_contained)
                {
                    CyLineObstacle left_chop_line = createLineObstacle(slash_line_start_is_left.IsHardObs(),
                                                                       slash_line_start_is_left.GetVertex(
                                                                           (CyVertexLocation.TOPLEFT)).X,
                                                                       slash_line_start_is_left.GetVertex(
                                                                           (CyVertexLocation.TOPLEFT)).Y
                                                                       , slash_line_start_is_left.GetVertex(
                                                                           (CyVertexLocation.TOPLEFT)).X,
                                                                       bb.GetVertex(CyVertexLocation.BOTTOMLEFT).Y);

                    left_chop_line.SetId(o.getId());
                    return left_chop_line;
                }

                bool p2_is_contained = IsPointContainedInRectangle(bb,
                                                                   slash_line_start_is_left.GetVertex((CyVertexLocation.BOTTOMLEFT)));

                // Otherwise, if the lower end is inside bb, the copy starts at bb's top edge and
                // runs down to the lower end.
                if (p2_is_contained)
                {
                    CyLineObstacle right_chop_line = createLineObstacle(slash_line_start_is_left.IsHardObs(),
                                                                        slash_line_start_is_left.GetVertex(
                                                                            (CyVertexLocation.TOPLEFT)).X,
                                                                        bb.GetVertex(CyVertexLocation.TOPLEFT).Y
                                                                        ,
                                                                        slash_line_start_is_left.GetVertex(
                                                                            (CyVertexLocation.BOTTOMLEFT)).X,
                                                                        slash_line_start_is_left.GetVertex(
                                                                            (CyVertexLocation.BOTTOMLEFT)).Y);

                    right_chop_line.SetId(o.getId());
                    return right_chop_line;
                }
            }
            // Neither endpoint is inside bb, whether the line lies wholly outside or crosses the
            // box, so no clipped line is produced.
            return null;
        }


    }
}

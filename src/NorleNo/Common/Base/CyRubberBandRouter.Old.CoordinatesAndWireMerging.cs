/*
 * Shifts routing input into a frame with no negative coordinates, maps the finished routes and the
 * input back out of it, and joins collinear wire pieces that meet at an endpoint.
 * TransformToPositiveCoordinate finds the extremes of the start and end vertices, both kinds of
 * obstacle and a bounding box of non-zero area. It then moves all of them in place by one common
 * offset and hands leastX and leastY back through ref. TransformToOriginalCoordinate takes those
 * two values, rebuilds m_finalRoutes without the offset and removes the offset from the same
 * inputs, so the two calls must be paired with the same lists and values. MergeColinearWires
 * groups vertical or horizontal edges by the line they lie on, pairs pieces that share an end
 * coordinate and refills the caller's list with the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    public partial class CyRubberBandRouter : IDisposable
    {
        /// <summary>
        /// Finds the coordinate extremes of everything the router works with and moves every item
        /// by the same amount, so that no X or Y stays below zero. leastX and leastY are the values
        /// the caller must later pass to TransformToOriginalCoordinate. Vertex objects are changed
        /// in place, so the caller's lists and m_boundingBox see the new positions.
        /// </summary>
        private void TransformToPositiveCoordinate(ref List<CyVertex> startVs,
           ref List<CyVertex> endVs, ref List<CyRectangularObstacle> rectangularObstacleList,
           ref List<CyLineObstacle> lineObstacleList, ref int leastX, ref int leastY,
           ref int maxX, ref int maxY)
        {
            // Starting at zero means leastX and leastY can never end above 0, and maxX and maxY
            // can never end below 0. Example: if every X lies between 5 and 40, leastX stays 0,
            // maxX becomes 40 and no X shift happens.
            leastX = 0;
            leastY = 0;
            maxX = 0;
            maxY = 0;

            #region Find Minimum
            // Both lists of route end vertices count toward the extremes, exactly like the
            // obstacle corners below.
            foreach (CyVertex startV in startVs)
            {
                if (startV.X < leastX)
                    leastX = startV.X;
                if (startV.Y < leastY)
                    leastY = startV.Y;

                if (startV.X > maxX)
                    maxX = startV.X;
                if (startV.Y > maxY)
                    maxY = startV.Y;
            }
            foreach (CyVertex endV in endVs)
            {
                if (endV.X < leastX)
                    leastX = endV.X;
                if (endV.Y < leastY)
                    leastY = endV.Y;

                if (endV.X > maxX)
                    maxX = endV.X;
                if (endV.Y > maxY)
                    maxY = endV.Y;
            }
            // All four corners are tested on both axes, so the extremes come out right even if a
            // rectangle's corners do not sit where their labels suggest.
            foreach (CyRectangularObstacle rO in rectangularObstacleList)
            {
                // X-axis
                if (rO.GetVertex(CyVertexLocation.TOPLEFT).X < leastX)
                    leastX = rO.GetVertex(CyVertexLocation.TOPLEFT).X;
                if (rO.GetVertex(CyVertexLocation.BOTTOMLEFT).X < leastX)
                    leastX = rO.GetVertex(CyVertexLocation.BOTTOMLEFT).X;
                if (rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).X < leastX)
                    leastX = rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).X;
                if (rO.GetVertex(CyVertexLocation.TOPRIGHT).X < leastX)
                    leastX = rO.GetVertex(CyVertexLocation.TOPRIGHT).X;

                if (rO.GetVertex(CyVertexLocation.TOPLEFT).X > maxX)
                    maxX = rO.GetVertex(CyVertexLocation.TOPLEFT).X;
                if (rO.GetVertex(CyVertexLocation.BOTTOMLEFT).X > maxX)
                    maxX = rO.GetVertex(CyVertexLocation.BOTTOMLEFT).X;
                if (rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).X > maxX)
                    maxX = rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).X;
                if (rO.GetVertex(CyVertexLocation.TOPRIGHT).X > maxX)
                    maxX = rO.GetVertex(CyVertexLocation.TOPRIGHT).X;

                if (rO.GetVertex(CyVertexLocation.TOPLEFT).Y < leastY)
                    leastY = rO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                if (rO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y < leastY)
                    leastY = rO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                if (rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y < leastY)
                    leastY = rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y;
                if (rO.GetVertex(CyVertexLocation.TOPRIGHT).Y < leastY)
                    leastY = rO.GetVertex(CyVertexLocation.TOPRIGHT).Y;

                if (rO.GetVertex(CyVertexLocation.TOPLEFT).Y > maxY)
                    maxY = rO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                if (rO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y > maxY)
                    maxY = rO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                if (rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y > maxY)
                    maxY = rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y;
                if (rO.GetVertex(CyVertexLocation.TOPRIGHT).Y > maxY)
                    maxY = rO.GetVertex(CyVertexLocation.TOPRIGHT).Y;
            }
            // A line obstacle is read through only its TOPLEFT and BOTTOMLEFT vertices, here and
            // in both shift passes, so those two are taken to be the line's ends.
            foreach (CyLineObstacle lO in lineObstacleList)
            {
                if (lO.GetVertex(CyVertexLocation.TOPLEFT).X < leastX)
                    leastX = lO.GetVertex(CyVertexLocation.TOPLEFT).X;
                if (lO.GetVertex(CyVertexLocation.BOTTOMLEFT).X < leastX)
                    leastX = lO.GetVertex(CyVertexLocation.BOTTOMLEFT).X;

                if (lO.GetVertex(CyVertexLocation.TOPLEFT).X > maxX)
                    maxX = lO.GetVertex(CyVertexLocation.TOPLEFT).X;
                if (lO.GetVertex(CyVertexLocation.BOTTOMLEFT).X > maxX)
                    maxX = lO.GetVertex(CyVertexLocation.BOTTOMLEFT).X;

                if (lO.GetVertex(CyVertexLocation.TOPLEFT).Y < leastY)
                    leastY = lO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                if (lO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y < leastY)
                    leastY = lO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;

                if (lO.GetVertex(CyVertexLocation.TOPLEFT).Y > maxY)
                    maxY = lO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                if (lO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y > maxY)
                    maxY = lO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
            }
            // A bounding box with zero area neither widens the extremes nor gets moved by the
            // shift passes below.
            if (GetArea(m_boundingBox) > 0)
            {
                CyRectangularObstacle rO = m_boundingBox;
                // X-axis
                if (rO.GetVertex(CyVertexLocation.TOPLEFT).X < leastX)
                    leastX = rO.GetVertex(CyVertexLocation.TOPLEFT).X;
                if (rO.GetVertex(CyVertexLocation.BOTTOMLEFT).X < leastX)
                    leastX = rO.GetVertex(CyVertexLocation.BOTTOMLEFT).X;
                if (rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).X < leastX)
                    leastX = rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).X;
                if (rO.GetVertex(CyVertexLocation.TOPRIGHT).X < leastX)
                    leastX = rO.GetVertex(CyVertexLocation.TOPRIGHT).X;

                if (rO.GetVertex(CyVertexLocation.TOPLEFT).X > maxX)
                    maxX = rO.GetVertex(CyVertexLocation.TOPLEFT).X;
                if (rO.GetVertex(CyVertexLocation.BOTTOMLEFT).X > maxX)
                    maxX = rO.GetVertex(CyVertexLocation.BOTTOMLEFT).X;
                if (rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).X > maxX)
                    maxX = rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).X;
                if (rO.GetVertex(CyVertexLocation.TOPRIGHT).X > maxX)
                    maxX = rO.GetVertex(CyVertexLocation.TOPRIGHT).X;

                if (rO.GetVertex(CyVertexLocation.TOPLEFT).Y < leastY)
                    leastY = rO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                if (rO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y < leastY)
                    leastY = rO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                if (rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y < leastY)
                    leastY = rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y;
                if (rO.GetVertex(CyVertexLocation.TOPRIGHT).Y < leastY)
                    leastY = rO.GetVertex(CyVertexLocation.TOPRIGHT).Y;

                if (rO.GetVertex(CyVertexLocation.TOPLEFT).Y > maxY)
                    maxY = rO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                if (rO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y > maxY)
                    maxY = rO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                if (rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y > maxY)
                    maxY = rO.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y;
                if (rO.GetVertex(CyVertexLocation.TOPRIGHT).Y > maxY)
                    maxY = rO.GetVertex(CyVertexLocation.TOPRIGHT).Y;
            }
            #endregion

            #region Scale
            // The shift is the distance from leastX up to zero. Example: leastX = -15 gives
            // difference 15, so a start vertex at X = -15 lands on 0 and an obstacle corner at X =
            // 20 moves to 35. maxX and maxY were collected before this point and are not shifted,
            // so they keep their input-frame values.
            if (leastX < 0)
            {
                int difference = leastX * -1;
                for (int i = 0; i < startVs.Count; i++)
                {
                    startVs[i].X = startVs[i].X + difference;
                }
                for (int i = 0; i < endVs.Count; i++)
                {
                    endVs[i].X = endVs[i].X + difference;
                }
                for (int i = 0; i < rectangularObstacleList.Count; i++)
                {
                    // Assigning to a member of GetVertex's return value only compiles when
                    // CyVertex is a reference type, so this moves the obstacle's own corner
                    // objects rather than copies.
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X = rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X = rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X = rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X = rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X + difference;
                }
                for (int i = 0; i < lineObstacleList.Count; i++)
                {
                    lineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X = lineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X + difference;
                    lineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X = lineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X + difference;
                }
                if (GetArea(m_boundingBox) > 0)
                {
                    m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X = m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X = m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X + difference;
                }
            }
            // Same pass on the Y axis. It runs independently of the X pass, so either axis, both
            // or neither may move.
            if (leastY < 0)
            {
                int difference = leastY * -1;
                for (int i = 0; i < startVs.Count; i++)
                {
                    startVs[i].Y = startVs[i].Y + difference;
                }
                for (int i = 0; i < endVs.Count; i++)
                {
                    endVs[i].Y = endVs[i].Y + difference;
                }
                for (int i = 0; i < rectangularObstacleList.Count; i++)
                {
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y = rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y = rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y = rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y + difference;
                }
                for (int i = 0; i < lineObstacleList.Count; i++)
                {
                    lineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y = lineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y + difference;
                    lineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y = lineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y + difference;
                }
                if (GetArea(m_boundingBox) > 0)
                {
                    m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y = m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y = m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y + difference;
                }
            }
            #endregion
        }

        /// <summary>
        /// Reverses TransformToPositiveCoordinate. It first moves the stored routes out of the
        /// shifted frame, then moves the same inputs back. leastX and leastY must be the values the
        /// forward call produced; any other value leaves routes and inputs offset from where they
        /// started.
        /// </summary>
        private void TransformToOriginalCoordinate(ref List<CyVertex> startVs,
           ref List<CyVertex> endVs, ref List<CyRectangularObstacle> rectangularObstacleList,
           ref List<CyLineObstacle> lineObstacleList, int leastX, int leastY)
        {
            // When neither axis was shifted, the routes are already in input coordinates and are
            // left as they are.
            if (leastX < 0 || leastY < 0)
            {
                // Each route is rebuilt edge by edge into new CyEdge objects, and the new lists
                // then replace m_finalRoutes as a whole.
                List<List<CyEdge>> newEdges = new List<List<CyEdge>>();
                for (int i = 0; i < m_finalRoutes.Count; i++)
                {
                    List<CyEdge> path = new List<CyEdge>();
                    for (int j = 0; j < m_finalRoutes[i].Count; j++)
                    {
                        CyEdge edge = new CyEdge();
                        // Copying both coordinates first means an axis that was not shifted still
                        // carries its value into the new edge.
                        edge.From().X = m_finalRoutes[i][j].From().X;
                        edge.From().Y = m_finalRoutes[i][j].From().Y;
                        edge.To().X = m_finalRoutes[i][j].To().X;
                        edge.To().Y = m_finalRoutes[i][j].To().Y;

                        // Adding the negative leastX undoes the forward shift. Example: leastX =
                        // -15, so a route point at X = 0 in the shifted frame goes back to X =
                        // -15.
                        if (leastX < 0)
                        {
                            edge.From().X = m_finalRoutes[i][j].From().X + leastX;
                            edge.To().X = m_finalRoutes[i][j].To().X + leastX;                            
                        }
                        if (leastY < 0)
                        {
                            edge.From().Y = m_finalRoutes[i][j].From().Y + leastY;
                            edge.To().Y = m_finalRoutes[i][j].To().Y + leastY;
                        }

                        path.Add(edge);
                    }
                    newEdges.Add(path);
                }
                // The old outer list is emptied before m_finalRoutes is pointed at the rebuilt
                // one.
                m_finalRoutes.Clear();
                m_finalRoutes = newEdges;
            }

            // Here the shift is leastX itself, which is negative, so each coordinate goes back
            // down by the amount the forward pass added.
            if (leastX < 0)
            {
                int difference = leastX;
                for (int i = 0; i < startVs.Count; i++)
                {
                    startVs[i].X = startVs[i].X + difference;
                }
                for (int i = 0; i < endVs.Count; i++)
                {
                    endVs[i].X = endVs[i].X + difference;
                }
                for (int i = 0; i < rectangularObstacleList.Count; i++)
                {
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X = rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X = rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X = rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X = rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).X + difference;
                }
                for (int i = 0; i < lineObstacleList.Count; i++)
                {
                    lineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X = lineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X + difference;
                    lineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X = lineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X + difference;
                }
                // The bounding box is moved back only if it still has non-zero area, matching the
                // test the forward pass used.
                if (GetArea(m_boundingBox) > 0)
                {
                    m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X = m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).X + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).X + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X = m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X + difference;
                }
            }
            // Y is restored on its own and runs only when the forward pass also shifted Y.
            if (leastY < 0)
            {
                int difference = leastY;
                for (int i = 0; i < startVs.Count; i++)
                {
                    startVs[i].Y = startVs[i].Y + difference;
                }
                for (int i = 0; i < endVs.Count; i++)
                {
                    endVs[i].Y = endVs[i].Y + difference;
                }
                for (int i = 0; i < rectangularObstacleList.Count; i++)
                {
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y = rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y = rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = rectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y + difference;
                    rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y = rectangularObstacleList[i].GetVertex(CyVertexLocation.TOPRIGHT).Y + difference;
                }
                for (int i = 0; i < lineObstacleList.Count; i++)
                {
                    lineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y = lineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y + difference;
                    lineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y = lineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y + difference;
                }
                if (GetArea(m_boundingBox) > 0)
                {
                    m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y = m_boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y = m_boundingBox.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y + difference;
                    m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y = m_boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).Y + difference;
                }
            }
        }

        /// <summary>
        /// Joins pairs of edges that lie on one vertical line (isVertical true) or one horizontal
        /// line and share an end coordinate. The result replaces the contents of edgeList. Each
        /// piece is paired at most once per call, so a chain of three pieces needs more than one
        /// call to become a single edge.
        /// </summary>
        private void MergeColinearWires(ref List<CyEdge> edgeList, bool isVertical)
        {
            List<CyEdge> finalList = new List<CyEdge>();

            #region IsVertical
            if (isVertical)
            {
                // Edges are grouped only by their From end's X, so each edge in the list is taken
                // to have matching X at both ends. Because the dictionary is sorted, groups come
                // out in ascending X order.
                SortedDictionary<int, List<CyEdge>> allVerticalWiresDictionary =
                   new SortedDictionary<int, List<CyEdge>>();
                foreach (CyEdge edge in edgeList)
                {
                    if (allVerticalWiresDictionary.ContainsKey(edge.From().X))
                    {
                        allVerticalWiresDictionary[edge.From().X].Add(edge);
                    }
                    else
                    {
                        List<CyEdge> list = new List<CyEdge>();
                        list.Add(edge);
                        allVerticalWiresDictionary.Add(edge.From().X, list);
                    }
                }
                foreach (KeyValuePair<int, List<CyEdge>> currKeyValuePair
                   in allVerticalWiresDictionary)
                {
                    // A lone edge on its line is kept only if its two Y values differ, so a
                    // zero-length lone edge is dropped.
                    if (currKeyValuePair.Value.Count == 1)
                    {
                        if (currKeyValuePair.Value[0].From().Y !=
                            currKeyValuePair.Value[0].To().Y)
                            finalList.Add(currKeyValuePair.Value[0]);
                    }
                    else
                    {
                        // Pieces already merged go into this list, so later passes over the group
                        // skip them.
                        List<CyEdge> edgesToAvoid = new List<CyEdge>();
                        for (int i = 0; i < currKeyValuePair.Value.Count; i++)
                        {
                            if (edgesToAvoid.Contains(currKeyValuePair.Value[i]))
                                continue;
                            bool bResult = false;
                            // Only later pieces in the group are tried, and the first one that
                            // shares an end coordinate wins. Example: (5,0)-(5,10), (5,10)-(5,20)
                            // and (5,20)-(5,30) give (5,0)-(5,20), while the third piece is kept
                            // alone because its only possible partner is already used.
                            for (int j = i + 1; j < currKeyValuePair.Value.Count; j++)
                            {
                                if (edgesToAvoid.Contains(currKeyValuePair.Value[j]))
                                    continue;

                                CyEdge edge1 = currKeyValuePair.Value[i];
                                CyEdge edge2 = currKeyValuePair.Value[j];

                                // The four tests check which ends the two pieces have in common.
                                // The new edge runs between the two ends that are not shared, except
                                // when both pieces leave a shared start the same way; it then runs
                                // from that start to the farther end.
                                // Example: (5,0)-(5,10) and (5,10)-(5,20) match on edge1.To().Y ==
                                // edge2.From().Y, giving (5,0)-(5,20). The first test that matches
                                // decides the result.
                                if (edge1.From().Y == edge2.From().Y)
                                {
                                    // A zero-length piece counts as pointing toward smaller Y,
                                    // because its To().Y is not greater than its From().Y. On
                                    // equal lengths edge1's To end is used. Example: (5,0)-(5,10)
                                    // and (5,0)-(5,4) point the same way, so the result is
                                    // (5,0)-(5,10). With (5,0)-(5,-6) they point opposite ways, so
                                    // the result is (5,10)-(5,-6).
                                    CyEdge toAdd = ((edge1.To().Y > edge1.From().Y) == (edge2.To().Y > edge2.From().Y))
                                        ? new CyEdge(edge1.From(), Math.Abs(edge1.To().Y - edge1.From().Y) >= Math.Abs(edge2.To().Y - edge2.From().Y) ? edge1.To() : edge2.To())
                                        : new CyEdge(edge1.To(), edge2.To());
                                    bResult = true;
                                    finalList.Add(toAdd);
                                    edgesToAvoid.Add(edge1);
                                    edgesToAvoid.Add(edge2);
                                }
                                else if (edge1.To().Y == edge2.To().Y)
                                {
                                    // The pieces meet at their To ends, so the new edge joins the
                                    // two From ends. Example: (5,0)-(5,10) and (5,20)-(5,10) give
                                    // (5,0)-(5,20).
                                    CyEdge toAdd = new CyEdge(edge1.From(), edge2.From());
                                    bResult = true;
                                    finalList.Add(toAdd);
                                    edgesToAvoid.Add(edge1);
                                    edgesToAvoid.Add(edge2);
                                }
                                else if (edge1.From().Y == edge2.To().Y)
                                {
                                    // edge1 starts where edge2 ends, so the result runs from
                                    // edge1's To end to edge2's From end. Example: (5,10)-(5,20)
                                    // and (5,0)-(5,10) give (5,20)-(5,0), pointing opposite to
                                    // both pieces.
                                    CyEdge toAdd = new CyEdge(edge1.To(), edge2.From());
                                    bResult = true;
                                    finalList.Add(toAdd);
                                    edgesToAvoid.Add(edge1);
                                    edgesToAvoid.Add(edge2);
                                }
                                else if (edge1.To().Y == edge2.From().Y)
                                {
                                    CyEdge toAdd = new CyEdge(edge1.From(), edge2.To());
                                    bResult = true;
                                    finalList.Add(toAdd);
                                    edgesToAvoid.Add(edge1);
                                    edgesToAvoid.Add(edge2);
                                }
                                // Once edge i has a partner, the search stops, so one piece never
                                // takes part in two merges within a single call.
                                if (bResult)
                                    break;
                            }
                            // A piece with no partner goes through unchanged. Unlike a lone edge,
                            // it is kept even when it has zero length.
                            if (!bResult)
                                finalList.Add(currKeyValuePair.Value[i]);
                        }
                    }
                }
            }
            #endregion 

            #region IsHorizontal
            else
            {
                // Horizontal edges are grouped by their From end's Y in ascending order, so each
                // edge is taken to have matching Y at both ends.
                SortedDictionary<int, List<CyEdge>> allHorizontalWiresDictionary =
                   new SortedDictionary<int, List<CyEdge>>();
                foreach (CyEdge edge in edgeList)
                {
                    if (allHorizontalWiresDictionary.ContainsKey(edge.From().Y))
                    {
                        allHorizontalWiresDictionary[edge.From().Y].Add(edge);
                    }
                    else
                    {
                        List<CyEdge> list = new List<CyEdge>();
                        list.Add(edge);
                        allHorizontalWiresDictionary.Add(edge.From().Y, list);
                    }
                }
                foreach (KeyValuePair<int, List<CyEdge>> currKeyValuePair
                   in allHorizontalWiresDictionary)
                {
                    // As in the vertical branch, a lone edge that is zero-length in X is dropped.
                    if (currKeyValuePair.Value.Count == 1)
                    {
                        if (currKeyValuePair.Value[0].From().X !=
                            currKeyValuePair.Value[0].To().X)
                            finalList.Add(currKeyValuePair.Value[0]);
                    }
                    else
                    {
                        List<CyEdge> edgesToAvoid = new List<CyEdge>();
                        for (int i = 0; i < currKeyValuePair.Value.Count; i++)
                        {
                            if (edgesToAvoid.Contains(currKeyValuePair.Value[i]))
                                continue;
                            bool bResult = false;
                            for (int j = i + 1; j < currKeyValuePair.Value.Count; j++)
                            {
                                if (edgesToAvoid.Contains(currKeyValuePair.Value[j]))
                                    continue;

                                CyEdge edge1 = currKeyValuePair.Value[i];
                                CyEdge edge2 = currKeyValuePair.Value[j];

                                // Pieces are tested in the same order as in the vertical branch.
                                // Here, when the pieces share a start X, the result always joins
                                // the two To ends, with no direction test.
                                if (edge1.From().X == edge2.From().X)
                                {
                                    CyEdge toAdd = new CyEdge(edge1.To(), edge2.To());
                                    bResult = true;
                                    finalList.Add(toAdd);
                                    edgesToAvoid.Add(edge1);
                                    edgesToAvoid.Add(edge2);
                                }
                                else if (edge1.To().X == edge2.To().X)
                                {
                                    // Pieces that meet at their To ends yield an edge joining
                                    // their From ends. Example: (0,5)-(10,5) and (20,5)-(10,5)
                                    // give (0,5)-(20,5).
                                    CyEdge toAdd = new CyEdge(edge1.From(), edge2.From());
                                    bResult = true;
                                    finalList.Add(toAdd);
                                    edgesToAvoid.Add(edge1);
                                    edgesToAvoid.Add(edge2);
                                }
                                else if (edge1.From().X == edge2.To().X)
                                {
                                    CyEdge toAdd = new CyEdge(edge1.To(), edge2.From());
                                    bResult = true;
                                    finalList.Add(toAdd);
                                    edgesToAvoid.Add(edge1);
                                    edgesToAvoid.Add(edge2);
                                }
                                else if (edge1.To().X == edge2.From().X)
                                {
                                    // edge1 ends where edge2 starts, so the two continue each
                                    // other. Example: (0,5)-(10,5) and (10,5)-(25,5) give
                                    // (0,5)-(25,5).
                                    CyEdge toAdd = new CyEdge(edge1.From(), edge2.To());
                                    bResult = true;
                                    finalList.Add(toAdd);
                                    edgesToAvoid.Add(edge1);
                                    edgesToAvoid.Add(edge2);
                                }
                                if (bResult)
                                    break;
                            }
                            // An unmatched horizontal piece is kept as it is, in its group's
                            // original order.
                            if (!bResult)
                                finalList.Add(currKeyValuePair.Value[i]);
                        }
                    }
                }
            }
            #endregion

            // The caller's list object is emptied and refilled rather than replaced, so any other
            // reference to it also sees the merged edges.
            edgeList.Clear();
            foreach (CyEdge edge in finalList)
            {
                edgeList.Add(edge);
            }
        }
    }
}

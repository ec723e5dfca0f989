/*
 * Moves route terminals that sit inside rectangular obstacles out to points beyond those
 * obstacles. FindProjection and FindProjectionToDir drop a vertex straight onto one edge of its
 * own obstacle. The edge is given as a direction code: 0 for the left edge, 1 for the right, 3 for
 * the top and 4 for the bottom, with smaller Y treated as up. FindPointOutsideBox is then called
 * from that edge point, and whatever it returns is appended to psL for a start terminal or peL for
 * an end terminal. ProjectTerminalsOntoBoundaryNonTrivial groups the other terminals on the same
 * obstacle by shared X or Y and hands off to one of three handlers.
 * ProjectTerminalsOntoBoundaryIter wraps the projection, retries from nudged positions inside
 * non-hard obstacles, and records handled vertices in m_shiftedStartVertices or
 * m_shiftedEndVertices.
 */
using System;
using System.Collections.Generic;
using LanmeFen.BaseClasses;

namespace NorleNo.Common.Base
{
    public partial class CyRubberBandRouter : IDisposable
    {
        #region "Private methods"

        /// <summary>
        /// Chooses the obstacle edge onto which currentVertex is dropped, writing the edge point to
        /// tmp and its code to direction. It first measures the distance to each of the four edges
        /// and sets four preference flags, then narrows the flags by the vertex's clearance flags.
        /// All of this state goes by reference through three helper checks, any of which may change
        /// it or set direction. The nearest-edge fallback below runs only if direction is still -1
        /// afterwards. forbiddenDir and trySmartProj are only forwarded to the helpers, and tmp
        /// always ends with the vertex's obstacle id.
        /// </summary>
        private void FindProjection(bool isStart, int pairIndex, ref CyVertex tmp, CyVertex currentVertex, ref int direction, int forbiddenDir, bool trySmartProj)
        {
            #region "Local Vars"

            // -1 means no edge has been chosen yet; the fallback block keys on it after the three
            // helper calls.
            direction = -1;

            // The vertex's ObsId must name a rectangular obstacle in m_obsIdToObstacleMap, because
            // the lookup is cast straight to CyRectangularObstacle.
            CyRectangularObstacle obs = (CyRectangularObstacle)m_obsIdToObstacleMap[currentVertex.ObsId];
            CyRectangularObstacle curObstacle = obs;

            // Distances are measured inward from each edge, so they are non-negative while the
            // vertex lies within the obstacle's box.
            Int32 distanceToLeft = currentVertex.X - curObstacle.GetVertex(CyVertexLocation.TOPLEFT).X;
            Int32 distanceToRight = curObstacle.GetVertex(CyVertexLocation.TOPRIGHT).X - currentVertex.X;

            Int32 distanceUp = currentVertex.Y - curObstacle.GetVertex(CyVertexLocation.TOPLEFT).Y;
            Int32 distanceDown = curObstacle.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - currentVertex.Y;

            // horizontalVertMin means the left edge is strictly nearer and verticallyMin means the
            // right edge is nearer or tied, so before the clearance checks exactly one of the two
            // holds. For example, distances of 2 to the left and 18 to the right give true and
            // false.
            bool horizontalVertMin = (distanceToLeft < distanceToRight);
            bool verticallyMin = (distanceToLeft >= distanceToRight);

            // The same split applies vertically: verticallyMinUp needs the top edge to be strictly
            // nearer, while verticallyMinDown takes ties to the bottom.
            bool verticallyMinUp = (distanceUp < distanceDown);
            bool verticallyMinDown = (distanceUp >= distanceDown);


            #region "Blocked Directions Check"

            // A clearance flag that is set and false vetoes its side, while a null flag leaves the
            // distance preference unchanged. After these checks both flags of a pair can be false.
            if (currentVertex.ClearLeft != null)
            {
                horizontalVertMin = horizontalVertMin && currentVertex.ClearLeft.Value;
            }

            if (currentVertex.ClearRight != null)
            {
                verticallyMin = verticallyMin && currentVertex.ClearRight.Value;
            }

            if (currentVertex.ClearUp != null)
            {
                verticallyMinUp = verticallyMinUp && currentVertex.ClearUp.Value;
            }

            if (currentVertex.ClearDown != null)
            {
                verticallyMinDown = verticallyMinDown && currentVertex.ClearDown.Value;
            }

            #endregion

            #endregion

            #region "Colinearity checks"

            // The three helpers run in this fixed order, each seeing whatever the previous one
            // left in direction, tmp, the distances and the flags.
            FindProjectionColinearityCheck(
                isStart,
                pairIndex,
                ref tmp,
                currentVertex,
                ref direction,
                forbiddenDir,
                trySmartProj,
                ref distanceToLeft,
                ref distanceToRight,
                ref distanceUp,
                ref distanceDown,
                ref horizontalVertMin,
                ref verticallyMin,
                ref verticallyMinDown,
                ref verticallyMinUp
                );
            
            #endregion

            #region"Forbidden dir checks"

            ForbiddenDirectionCheck(
                isStart,
                pairIndex,
                ref tmp,
                currentVertex,
                ref direction,
                forbiddenDir,
                trySmartProj,
                ref distanceToLeft,
                ref distanceToRight,
                ref distanceUp,
                ref distanceDown,
                ref horizontalVertMin,
                ref verticallyMin,
                ref verticallyMinDown,
                ref verticallyMinUp
                );

            #endregion

            #region "Update Projection (from to sides to edge)"

            UpdateProjection(
                isStart,
                pairIndex,
                ref tmp,
                currentVertex,
                ref direction,
                forbiddenDir,
                trySmartProj,
                ref distanceToLeft,
                ref distanceToRight,
                ref distanceUp,
                ref distanceDown,
                ref horizontalVertMin,
                ref verticallyMin,
                ref verticallyMinDown,
                ref verticallyMinUp
                );

            #endregion

            #region "If no blocked dirs, project to shortest path"

            // In the nearest-edge fallback a horizontal edge wins ties against a vertical one.
            // Example: vertex (12,15) in an obstacle with top-left (10,10), right edge 30 and
            // bottom 40 gives left 2, right 18, up 5 and down 25. Left and up are preferred, and
            // since 2 <= 5 the result is direction 0 with tmp (10,15).
            if (direction == -1)
            {
                if (horizontalVertMin)
                {
                    if (verticallyMinUp)
                    {
                        if (distanceToLeft <= distanceUp)
                        {
                            direction = 0;
                            tmp.X = obs.GetVertex(CyVertexLocation.TOPLEFT).X;
                            tmp.Y = currentVertex.Y;
                        }
                        else
                        {
                            direction = 3;
                            tmp.Y = obs.GetVertex(CyVertexLocation.TOPLEFT).Y;
                            tmp.X = currentVertex.X;
                        }
                    }
                    else
                    {
                        // When the bottom is not allowed, the left edge is taken even if it is
                        // farther away than the bottom.
                        if (distanceToLeft <= distanceDown || (verticallyMinDown == false))
                        {
                            direction = 0;
                            tmp.X = obs.GetVertex(CyVertexLocation.TOPLEFT).X;
                            tmp.Y = currentVertex.Y;
                        }
                        else
                        {
                            direction = 4;
                            tmp.Y = obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                            tmp.X = currentVertex.X;
                        }
                    }
                }
                else
                {
                    // This half runs when the left edge was not preferred or was vetoed. The right
                    // edge is chosen only while verticallyMin still holds; otherwise a vertical
                    // edge is chosen.
                    if (verticallyMinUp)
                    {
                        // Right wins a tie with the top, but only while the right side is still
                        // allowed.
                        if (distanceToRight <= distanceUp && verticallyMin != false)
                        {
                            direction = 1;
                            tmp.X = obs.GetVertex(CyVertexLocation.TOPRIGHT).X;
                            tmp.Y = currentVertex.Y;
                        }
                        else
                        {
                            direction = 3;
                            tmp.Y = obs.GetVertex(CyVertexLocation.TOPLEFT).Y;
                            tmp.X = currentVertex.X;
                        }
                    }
                    else
                    {
                        // In this branch the bottom edge is the last choice, and verticallyMinDown
                        // is not consulted, so the bottom can be chosen when both the right and
                        // bottom flags are false.
                        if (distanceToRight <= distanceDown && verticallyMin != false)
                        {
                            direction = 1;
                            tmp.X = obs.GetVertex(CyVertexLocation.TOPRIGHT).X;
                            tmp.Y = currentVertex.Y;
                        }
                        else
                        {
                            direction = 4;
                            tmp.Y = obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                            tmp.X = currentVertex.X;
                        }
                    }
                }
            }
            #endregion

            // This is set after every branch, including one where a helper chose the edge, so the
            // projected point can be traced back to its obstacle.
            tmp.ObsId = currentVertex.ObsId;
        }

        /// <summary>
        /// Drops currentVertex onto a given edge of its own obstacle. Codes 0 and 1 move X to the
        /// left or right edge, codes 3 and 4 move Y to the top or bottom edge, and the other
        /// coordinate is kept. Any other code leaves tmp's coordinates as they were and only sets
        /// its ObsId. Example: vertex (12,15) with code 4 and bottom edge 40 gives (12,40).
        /// </summary>
        private void FindProjectionToDir(
            ref CyVertex tmp,
            CyVertex currentVertex,
            int direction)
        {
            CyRectangularObstacle obs = (CyRectangularObstacle)m_obsIdToObstacleMap[currentVertex.ObsId];

            if (direction == 0)
            {
                tmp.X = obs.GetVertex(CyVertexLocation.TOPLEFT).X;
                tmp.Y = currentVertex.Y;
            }
            if (direction == 1)
            {
                tmp.X = obs.GetVertex(CyVertexLocation.TOPRIGHT).X;
                tmp.Y = currentVertex.Y;
            }
            if (direction == 3)
            {
                tmp.Y = obs.GetVertex(CyVertexLocation.TOPLEFT).Y;
                tmp.X = currentVertex.X;
            }
            if (direction == 4)
            {
                tmp.Y = obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                tmp.X = currentVertex.X;
            }

            tmp.ObsId = currentVertex.ObsId;
        }

        /// <summary>
        /// Returns true at the first obstacle in m_rectangularObstacleSet whose inclusive bounding
        /// box holds v and for which IsPointContainedInRectangle also returns true. Border points
        /// pass the box test, and the finer call runs only after the box test passes. An empty set
        /// gives false.
        /// </summary>
        private bool IsVertexContained(CyVertex v)
        {
            foreach (CyRectangularObstacle o in m_rectangularObstacleSet)
            {
                if (v.X >= o.GetVertex(CyVertexLocation.TOPLEFT).X &&
                    v.X <= o.GetVertex(CyVertexLocation.TOPRIGHT).X &&
                    v.Y >= o.GetVertex(CyVertexLocation.TOPLEFT).Y &&
                    v.Y <= o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y)
                {
                    if (IsPointContainedInRectangle(o, v))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Projects terminal index of sL (when isStart) or of eL. If the first try fails, it
        /// retries from nudged positions inside a non-hard obstacle, and a vertex is added to
        /// m_shiftedStartVertices or m_shiftedEndVertices whenever a projection is accepted or the
        /// nudging runs. Retries happen only when index is the last index of both lists and the
        /// terminal does not also sit inside a hard obstacle; otherwise false is returned at once.
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryIter(int pairIndex,
            ref List<CyVertex> sL,
            ref List<CyVertex> eL,
            ref List<CyVertex> psL,
            ref List<CyVertex> peL,
            Int32 index,
            bool isStart)
        {
            // The lists are passed by reference, so ProjectTerminalsOntoBoundary may change
            // sL[index] or eL[index] before they are read below.
            bool foundGoodVal = ProjectTerminalsOntoBoundary(
                pairIndex,
                ref sL,
                ref eL,
                ref psL,
                ref peL,
                index,
                isStart);

            // On a first-try success the list entry as it stands after the call is what gets
            // recorded.
            if (foundGoodVal)
            {
                if (isStart)
                {
                    m_shiftedStartVertices.Add(sL[index]);
                }
                else
                {
                    m_shiftedEndVertices.Add(eL[index]);
                }

                return foundGoodVal;
            }

            // Nudging is attempted only for a terminal whose index is last in both lists; any
            // other failing index returns false. For example, with 3 start and 3 end terminals
            // only index 2 is retried.
            if (sL.Count - 1 != index ||
                    eL.Count - 1 != index)
            {
                return false;
            }

            Int32 obsId = -1;
            // This placeholder is always replaced by the list entry chosen just below.
            CyVertex v = new CyVertex(0, 0);
            if (isStart)
            {
                v = sL[index];
            }
            else
            {
                v = eL[index];
            }
            obsId = v.ObsId;

            #region "Iteratively move it inwards"

            // Nudging applies only to non-hard obstacles; for a hard obstacle the block is skipped
            // and the failed result is returned at the end.
            CyRectangularObstacle o = (CyRectangularObstacle)m_obsIdToObstacleMap[obsId];

            if (!o.IsHardObs())
            {
                // Before nudging, checks whether v also lies inside some hard obstacle and keeps
                // the id of the first one found in set order.
                Int32 inObstacle = -1;
                foreach (CyRectangularObstacle tmpO in m_rectangularObstacleSet)
                {
                    if (v.X >= tmpO.GetVertex(CyVertexLocation.TOPLEFT).X &&
                        v.X <= tmpO.GetVertex(CyVertexLocation.TOPRIGHT).X &&
                        v.Y >= tmpO.GetVertex(CyVertexLocation.TOPLEFT).Y &&
                        v.Y <= tmpO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y)
                    {
                        if (IsPointContainedInRectangle(tmpO, v))
                        {
                            if (tmpO.IsHardObs())
                            {
                                inObstacle = tmpO.getId();
                                break;
                            }
                        }
                    }
                }

                if (inObstacle == -1)
                {
                    // The nudge runs along the obstacle's longer side, and a square obstacle
                    // counts as wider, so X is nudged. loopSize is the length of that side, which
                    // is also the maximum number of trials.
                    bool verticalLarger = ((o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - o.GetVertex(CyVertexLocation.TOPLEFT).Y) >
                                (o.GetVertex(CyVertexLocation.BOTTOMRIGHT).X - o.GetVertex(CyVertexLocation.BOTTOMLEFT).X));

                    Int32 loopSize = verticalLarger ?
                        (o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - o.GetVertex(CyVertexLocation.TOPLEFT).Y) :
                        (o.GetVertex(CyVertexLocation.BOTTOMRIGHT).X - o.GetVertex(CyVertexLocation.BOTTOMLEFT).X);

                    for (Int32 i = 0; i < loopSize && !foundGoodVal; i++)
                    {
                        // Each trial restarts from the original v, so trial i is offset by i+1
                        // units rather than adding to the previous trial's offset.
                        CyVertex tmpV = v;
                        if (verticalLarger)
                        {
                            // vertMore is true when v is farther from the top than from the
                            // bottom, and trials then move toward the top, away from the nearer
                            // edge. Example: top 0, bottom 40 and v.Y 30 give vertMore, so the
                            // trials try Y 29, 28, 27 and so on.
                            bool vertMore = (v.Y - o.GetVertex(CyVertexLocation.TOPLEFT).Y >
                                (o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - v.Y));

                            if (vertMore)
                            {
                                tmpV.Y = tmpV.Y - (i + 1);
                            }
                            else
                            {
                                tmpV.Y = tmpV.Y + (i + 1);
                            }
                        }
                        else
                        {
                            // The horizontal rule is the same: a point farther from the left edge
                            // than from the right edge is moved left.
                            bool horiMore = (v.X - o.GetVertex(CyVertexLocation.TOPLEFT).X >
                                (o.GetVertex(CyVertexLocation.TOPRIGHT).X - v.X));

                            if (horiMore)
                            {
                                tmpV.X = tmpV.X - (i + 1);
                            }
                            else
                            {
                                tmpV.X = tmpV.X + (i + 1);
                            }
                        }

                        // Each trial position is written into the list because
                        // ProjectTerminalsOntoBoundary is handed the lists and index, not the
                        // vertex.
                        if (isStart)
                        {
                            sL[index] = tmpV;
                        }
                        else
                        {
                            eL[index] = tmpV;
                        }

                        foundGoodVal = ProjectTerminalsOntoBoundary(
                            pairIndex,
                            ref sL,
                            ref eL,
                            ref psL,
                            ref peL,
                            index,
                            isStart);
                    }

                    // On success the original, unnudged v is recorded as shifted, while the list
                    // keeps the nudged position that worked.
                    if (foundGoodVal)
                    {
                        if (isStart)
                        {
                            m_shiftedStartVertices.Add(v);
                        }
                        else
                        {
                            m_shiftedEndVertices.Add(v);
                        }

                        return foundGoodVal;
                    }

                    // When every trial fails, v is still recorded and the list entry is restored
                    // to its original position before false is returned.
                    if (isStart)
                    {
                        m_shiftedStartVertices.Add(v);
                        sL[index] = v;
                    }
                    else
                    {
                        m_shiftedEndVertices.Add(v);
                        eL[index] = v;
                    }
                }
                else
                {
                    // The terminal is also inside a hard obstacle, so the failed result is
                    // returned without nudging.
                    return foundGoodVal;
                }
            }
            #endregion

            return foundGoodVal;
        }

        /// <summary>
        /// Returns true once tmp has been found inside at least one hard obstacle and at least one
        /// non-hard obstacle, using the same box-then-IsPointContainedInRectangle test as
        /// IsVertexContained. The flag named inSoft is set by hard obstacles and inHard by non-hard
        /// ones; only the pair of them together decides the result.
        /// </summary>
        private bool IsInsideHardAndSoft(CyVertex tmp)
        {
            bool inSoft = false;
            bool inHard = false;

            foreach (CyRectangularObstacle o in
                m_rectangularObstacleSet)
            {
                if (tmp.X >= o.GetVertex(CyVertexLocation.TOPLEFT).X &&
                    tmp.X <= o.GetVertex(CyVertexLocation.TOPRIGHT).X &&
                    tmp.Y >= o.GetVertex(CyVertexLocation.TOPLEFT).Y &&
                    tmp.Y <= o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y)
                {
                    if (IsPointContainedInRectangle(o, tmp))
                    {
                        if (o.IsHardObs())
                        {
                            inSoft = true;
                        }
                        else
                        {
                            inHard = true;
                        }
                    }
                    
                    // The combined test sits inside the box check, so it is evaluated only for
                    // obstacles whose box holds tmp.
                    if (inSoft && inHard)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Projects a terminal that shares neither X nor Y with another terminal on its obstacle,
        /// or that lies in a non-hard obstacle. The nearest allowed edge from FindProjection is
        /// tried first. If FindPointOutsideBox finds nothing there, further edges are tried in the
        /// order 0, 1, 3, 4, with separate permit rules for non-hard and hard obstacles. The first
        /// point found is appended to psL or peL and true is returned.
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryNonTrivialFirstTerminal(CyVertex currentVertex,
            SortedDictionary<int, List<CyVertex>> xMap,
            SortedDictionary<int, List<CyVertex>> yMap,
            int pairIndex,
            ref List<CyVertex> sL,
            ref List<CyVertex> eL,
            ref List<CyVertex> psL,
            ref List<CyVertex> peL,
            int index,
            bool isStart)
        {
            #region "Find initial projection to closest edge"

            Int32 direction = 0;
            CyVertex tmp = new CyVertex(); 
            Int32 obsId = currentVertex.ObsId;
            // forbiddenDir is -1 here and the shared m_trySmartProj setting is used. The chosen
            // edge code comes back in direction and drives the retry rules below.
            FindProjection(isStart, pairIndex, ref tmp, currentVertex, ref direction, -1, m_trySmartProj);
            
            #endregion
            
            #region "Find vertical point outside box of closest edge"

            CyVertex v = new CyVertex();         
            // This first attempt passes 0 and false as the last two options; the hard-obstacle
            // retries below pass true as the last option instead.
            bool foundPoint = FindPointOutsideBox(ref v, tmp, direction, false, 0, false);

            if (foundPoint)
            {
                if (isStart)
                {
                    psL.Add(v);
                }
                else
                {
                    peL.Add(v);
                }
                return true;
            }

            #endregion
            
            #region "Handle soft obstacle case if all directions fail"

            CyRectangularObstacle obs = (CyRectangularObstacle)m_obsIdToObstacleMap[obsId];
            if (!obs.IsHardObs())
            {
                // All four edges start out permitted, and at most one is withdrawn below. That
                // happens only for a vertex exactly m_soft_sep inside the left edge of a tall
                // obstacle or the top edge of a wide one.
                bool firstPermit = true;
                bool secondPermit = true;
                bool thirdPermit = true;
                bool fourthPermit = true;

                // A height strictly greater than the width selects the left-side test; a tie
                // selects the top-side test.
                bool verticalLarger = ((obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - obs.GetVertex(CyVertexLocation.TOPLEFT).Y) >
                                (obs.GetVertex(CyVertexLocation.TOPRIGHT).X - obs.GetVertex(CyVertexLocation.TOPLEFT).X));

                if (verticalLarger)
                {
                    // The left-side test needs X to be exactly m_soft_sep right of the left edge
                    // and Y strictly between top and bottom. Example, if m_soft_sep were 2: left
                    // 10, top 10, bottom 40 and vertex (12,15) pass the test. Since 5 < 25 the
                    // vertex is nearer the top, so direction 3 is withdrawn.
                    bool leftSide = (currentVertex.X == obs.GetVertex(CyVertexLocation.TOPLEFT).X + m_soft_sep);
                    leftSide = leftSide && ((obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y > currentVertex.Y) && (obs.GetVertex(CyVertexLocation.TOPLEFT).Y < currentVertex.Y));
                    if (leftSide)
                    { 
                        // on the left side of the obstacle
                        if ((currentVertex.Y - obs.GetVertex(CyVertexLocation.TOPLEFT).Y) < (obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - currentVertex.Y))
                        { 
                            // the node is closer to the top
                            thirdPermit = false;
                        }
                        else
                        { 
                            // the node is closer to the bottom
                            fourthPermit = false;
                        }
                    }
                }
                else
                {
                    // The top-side test mirrors it: Y exactly m_soft_sep below the top edge and X
                    // strictly between left and right. A vertex nearer the left withdraws
                    // direction 1; otherwise direction 0 is withdrawn.
                    bool topSide = (currentVertex.Y == obs.GetVertex(CyVertexLocation.TOPLEFT).Y + m_soft_sep);
                    topSide = topSide && ((obs.GetVertex(CyVertexLocation.TOPRIGHT).X > currentVertex.X) && (obs.GetVertex(CyVertexLocation.TOPLEFT).X < currentVertex.X));
                    if (topSide)
                    { 
                        // on the top side of the obstacle
                        if ((currentVertex.X - obs.GetVertex(CyVertexLocation.TOPLEFT).X) < (obs.GetVertex(CyVertexLocation.TOPRIGHT).X - currentVertex.X))
                        { 
                            // the node is closer to the left
                            secondPermit = false;
                        }
                        else
                        { 
                            // the node is closer to the right
                            firstPermit = false;
                        }
                    }
                }

                // Retries run in the fixed order 0, 1, 3, 4. They skip the edge FindProjection
                // already chose and any withdrawn edge, and they stop at the first success. Each
                // retry first reprojects tmp onto its edge with FindProjectionToDir. foundPoint is
                // false on entry, because a success above has already returned.
                if (!foundPoint && direction != 0)
                {
                    if (firstPermit)
                    {
                        FindProjectionToDir(ref tmp,
                            currentVertex,
                            0);
                        
                        #region "Find vertical point outside box of closest edge"

                        foundPoint = FindPointOutsideBox(
                            ref v,
                            tmp,
                            0,
                            false,
                            0,
                            false);           
                        #endregion
                    }
                }

                if (!foundPoint && direction != 1)
                {
                    if (secondPermit)
                    {
                        FindProjectionToDir(ref tmp,
                            currentVertex,
                            1);

                        #region "Find vertical point outside box of closest edge"

                        foundPoint = FindPointOutsideBox(
                            ref v,
                            tmp,
                            1,
                            false,
                            0,
                            false);
                        #endregion
                    }
                }

                if (!foundPoint && direction != 3)
                {
                    if (thirdPermit)
                    {
                        FindProjectionToDir(ref tmp,
                            currentVertex,
                            3);
                        
                        #region "Find vertical point outside box of closest edge"

                        foundPoint = FindPointOutsideBox(
                            ref v,
                            tmp,
                            3,
                            false,
                            0,
                            false);
                        #endregion
                    }
                }

                if (!foundPoint && direction != 4)
                {
                    if (fourthPermit)
                    {
                        FindProjectionToDir(ref tmp,
                            currentVertex,
                            4);
                        
                        #region "Find vertical point outside box of closest edge"

                        foundPoint = FindPointOutsideBox(
                            ref v,
                            tmp,
                            4,
                            false,
                            0,
                            false);
                        #endregion
                    }
                }

                // v holds the point from the last successful call; on failure nothing is appended.
                if (foundPoint)
                {
                    if (isStart)
                    {
                        psL.Add(v);
                    }
                    else
                    {
                        peL.Add(v);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            #endregion
            #region "Handle clearance directions for hard obstacle"
            else if (obs.IsHardObs())
            {
                // For hard obstacles the retry set comes from the vertex's exact position. A
                // vertex centred between left and right, or between top and bottom, later permits
                // both edges of that axis.
                bool horizontalEven = (currentVertex.X - obs.GetVertex(CyVertexLocation.TOPLEFT).X == obs.GetVertex(CyVertexLocation.TOPRIGHT).X - currentVertex.X);
                bool verticalEven = (obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - currentVertex.Y == currentVertex.Y - obs.GetVertex(CyVertexLocation.TOPLEFT).Y);

                Int32 distLeft = currentVertex.X - obs.GetVertex(CyVertexLocation.TOPLEFT).X;
                Int32 distRight = obs.GetVertex(CyVertexLocation.TOPRIGHT).X - currentVertex.X;
                Int32 distUp = currentVertex.Y - obs.GetVertex(CyVertexLocation.TOPLEFT).Y;
                Int32 distDown = obs.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - currentVertex.Y;

                // newDir is the nearest edge, with horizontal edges winning ties. The exception is
                // a tie between the nearest horizontal and nearest vertical edges when the
                // horizontal one is the edge FindProjection already chose; then the vertical edge
                // is taken. Example: left 3, right 7, up 3, down 9 give newDir 0, or 3 if
                // direction was already 0.
                Int32 newDir = -1;
                if (distLeft <= distRight)
                {
                    if (distUp <= distDown)
                    {
                        if (distLeft <= distUp)
                        {
                            if (distLeft == distUp)
                            {
                                if (direction != 0)
                                {
                                    newDir = 0;
                                }
                                else
                                {
                                    newDir = 3;
                                }
                            }
                            else
                            {
                                newDir = 0;
                            }
                        }
                        else
                        { 
                            // d = 3
                            newDir = 3;
                        }
                    }
                    else if (distLeft <= distDown)
                    {
                        if (distLeft == distDown)
                        {
                            if (direction != 0)
                            {
                                newDir = 0;
                            }
                            else
                            {
                                newDir = 4;
                            }
                        }
                        else
                        {
                            newDir = 0;
                        }
                    }
                    else
                    { 
                        // d = 4
                        newDir = 4;
                    }
                }
                else if (distUp <= distDown)
                {
                    if (distRight <= distUp)
                    {
                        if (distRight == distUp)
                        {
                            if (direction != 1)
                            {
                                newDir = 1;
                            }
                            else
                            {
                                newDir = 3;
                            }
                        }
                        else
                        {
                            newDir = 1;
                        }
                    }
                    else
                    { 
                        // d = 3
                        newDir = 3;
                    }
                }
                else if (distRight <= distDown)
                {
                    if (distRight == distDown)
                    {
                        if (direction != 1)
                        {
                            newDir = 1;
                        }
                        else
                        {
                            newDir = 4;
                        }
                    }
                    else
                    {
                        newDir = 1;
                    }
                }
                else
                { 
                    // d = 4
                    newDir = 4;
                }

                // moreDirection names a runner-up only when newDir repeats the edge already tried.
                // The runner-up must be strictly nearer than the two remaining edges and at most
                // m_soft_sep farther than newDir's edge; later tests in each block override
                // earlier ones. Example with newDir 0, left 2, up 5, right 20, down 30 and
                // m_soft_sep of 4: up passes since 5-2 = 3 <= 4, so moreDirection is 3.
                Int32 moreDirection = -1;
                Int32 projectSep = m_soft_sep;
                // no effect dist
                if (newDir == direction)
                {
                    if (newDir == 0)
                    {
                        if ((distRight < distUp) && (distRight < distDown) && ((distRight - distLeft) <= projectSep))
                        {
                            moreDirection = 1;
                        }
                        if ((distUp < distRight) && (distUp < distDown) && ((distUp - distLeft) <= projectSep))
                        {
                            moreDirection = 3;
                        }
                        if ((distDown < distRight) && (distDown < distUp) && ((distDown - distLeft) <= projectSep))
                        {
                            moreDirection = 4;
                        }
                    }
                    if (newDir == 1)
                    {
                        if ((distLeft < distUp) && (distLeft < distDown) && ((distLeft - distRight) <= projectSep))
                        {
                            moreDirection = 0;
                        }
                        if ((distUp < distLeft) && (distUp < distDown) && ((distUp - distRight) <= projectSep))
                        {
                            moreDirection = 3;
                        }
                        if ((distDown < distLeft) && (distDown < distUp) && ((distDown - distRight) <= projectSep))
                        {
                            moreDirection = 4;
                        }
                    }
                    if (newDir == 3)
                    {
                        if ((distLeft < distDown) && (distLeft < distRight) && ((distLeft - distUp) <= projectSep))
                        {
                            moreDirection = 0;
                        }
                        if ((distDown < distLeft) && (distDown < distRight) && ((distDown - distUp) <= projectSep))
                        {
                            moreDirection = 4;
                        }
                        if ((distRight < distLeft) && (distRight < distDown) && ((distRight - distUp) <= projectSep))
                        {
                            moreDirection = 1;
                        }
                    }
                    if (newDir == 4)
                    {
                        if ((distLeft < distUp) && (distLeft < distRight) && ((distLeft - distDown) <= projectSep))
                        {
                            moreDirection = 0;
                        }
                        if ((distUp < distLeft) && (distUp < distRight) && ((distUp - distDown) <= projectSep))
                        {
                            moreDirection = 3;
                        }
                        if ((distRight < distLeft) && (distRight < distUp) && ((distRight - distDown) <= projectSep))
                        {
                            moreDirection = 1;
                        }
                    }
                }

                // The centring flags open both edges of an axis. A blocked side below withdraws
                // its axis and also clears newDir and moreDirection, so after any block only the
                // other axis's centring flag can permit a retry. For example, with the left side
                // blocked and the vertex centred vertically, only 3 and 4 are tried.
                bool firstPermit = horizontalEven;
                bool thirdPermit = verticalEven;

                // A null clearance flag counts as not blocked; only an explicit false blocks, and
                // the other three sides follow the same rule.
                bool leftBlocked = (currentVertex.ClearLeft != null);
                if (leftBlocked)
                {
                    leftBlocked = (!currentVertex.ClearLeft.Value);
                }
                if (leftBlocked)
                {
                    firstPermit = false;
                    newDir = -1;
                    moreDirection = -1;
                }

                bool rightBlocked = (currentVertex.ClearRight != null);
                if (rightBlocked)
                {
                    rightBlocked = (!currentVertex.ClearRight.Value);
                }
                if (rightBlocked)
                {
                    firstPermit = false;
                    newDir = -1;
                    moreDirection = -1;
                }

                bool upBlocked = (currentVertex.ClearUp != null);
                if (upBlocked)
                {
                    upBlocked = (!currentVertex.ClearUp.Value);
                }
                if (upBlocked)
                {
                    thirdPermit = false;
                    newDir = -1;
                    moreDirection = -1;
                }

                bool downBlocked = (currentVertex.ClearDown != null);
                if (downBlocked)
                {
                    downBlocked = (!currentVertex.ClearDown.Value);
                }
                if (downBlocked)
                {
                    thirdPermit = false;
                    newDir = -1;
                    moreDirection = -1;
                }

                // Retries run in the order 0, 1, 3, 4 with true as the last FindPointOutsideBox
                // option, stopping at the first success. Unlike the non-hard branch, the edge
                // FindProjection already chose is not skipped, so it is tried again with that
                // option.
                if (!foundPoint)
                {
                    if (firstPermit || newDir == 0 || moreDirection == 0)
                    {   
                        FindProjectionToDir(ref tmp, currentVertex, 0);
                        #region "Find vertical point outside box of closest edge"

                        foundPoint = FindPointOutsideBox(
                            ref v,
                            tmp,
                            0,
                            false,
                            0,
                            true);
                        #endregion
                    }
                }
                
                if (!foundPoint)
                {
                    if (firstPermit || newDir == 1 || moreDirection == 1)
                    {
                        FindProjectionToDir(ref tmp, currentVertex, 1);
                        #region "Find vertical point outside box of closest edge"

                        foundPoint = FindPointOutsideBox(
                            ref v,
                            tmp,
                            1,
                            false,
                            0,
                            true);
                        #endregion
                    }
                }
                
                if (!foundPoint)
                {
                    if (thirdPermit || newDir == 3 || moreDirection == 3)
                    {
                        FindProjectionToDir(ref tmp, currentVertex, 3);
                        #region "Find vertical point outside box of closest edge"

                        foundPoint = FindPointOutsideBox(
                            ref v,
                            tmp,
                            3,
                            false,
                            0,
                            true);
                        #endregion
                    }
                }

                if (!foundPoint)
                {
                    if (thirdPermit || newDir == 4 || moreDirection == 4)
                    {
                        FindProjectionToDir(ref tmp, currentVertex, 4);
                        #region "Find vertical point outside box of closest edge"

                        foundPoint = FindPointOutsideBox(
                            ref v,
                            tmp,
                            4,
                            false,
                            0,
                            true);
                        #endregion
                    }
                }

                if (foundPoint)
                {
                    if (isStart)
                    {
                        psL.Add(v);
                    }
                    else
                    {
                        peL.Add(v);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            #endregion
            return false;
        }

        /// <summary>
        /// Projects a hard-obstacle terminal whose X is shared by another terminal on the same
        /// obstacle, lining it up with that terminal's projection. The first entry of xMap's list
        /// for this X is the reference terminal. Its index j in sL or eL is used to read its
        /// projection from psL or peL, so those lists must already have an entry at j. The outside
        /// point is sought with rCount and then with 0, and is appended to psL or peL.
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryNonTrivialSameVertical(CyVertex currentVertex,
            SortedDictionary<int, List<CyVertex>> xMap,
            SortedDictionary<int, List<CyVertex>> yMap,
            int pairIndex,
            ref List<CyVertex> sL,
            ref List<CyVertex> eL,
            ref List<CyVertex> psL,
            ref List<CyVertex> peL,
            int index,
            bool isStart)
        {
            #region "Local Vars"

            Int32 obsId = currentVertex.ObsId;
            CyRectangularObstacle obs = (CyRectangularObstacle)m_obsIdToObstacleMap[obsId];
            // rCount, the number of listed terminals at this X, is passed to the first
            // FindPointOutsideBox try.
            Int32 rCount = xMap[currentVertex.X].Count;
            List<CyVertex> rectangularTerminals = xMap[currentVertex.X];

            Int32 nonFixedProjIndex = -1;

            CyVertex rGridPair = new CyVertex();
            #endregion

            #region "Find alignment constraints"

            if (isStart)
            {
                Int32 relVal = 0;
                // For a start terminal the start list is searched first, without its last entry,
                // and the first exact (X,Y) match wins.
                for (Int32 j = 0; j < sL.Count - 1; j++)
                {
                    if (rectangularTerminals[0].X == sL[j].X &&
                        rectangularTerminals[0].Y == sL[j].Y)
                    {
                        nonFixedProjIndex = j;
                        relVal = psL[nonFixedProjIndex].X;
                        rGridPair = psL[nonFixedProjIndex];
                        break;
                    }
                }

                // End terminals are consulted only when no start terminal matches, and their
                // projection is read from peL at the same index.
                if (nonFixedProjIndex == -1)
                {
                    for (Int32 j = 0; j < eL.Count - 1; j++)
                    {
                        if (rectangularTerminals[0].X == eL[j].X &&
                            rectangularTerminals[0].Y == eL[j].Y)
                        {
                            nonFixedProjIndex = j;
                            relVal = peL[nonFixedProjIndex].X;
                            rGridPair = peL[nonFixedProjIndex];
                            break;
                        }
                    }
                }

                // No listed terminal matches the reference, so nothing is appended and false is
                // returned.
                if (nonFixedProjIndex < 0)
                {
                    return false;
                }

                CyVertex fixedVertex = new CyVertex();
                int targetDir = 0;
                // Here the reference projection has the same X as this vertex. The terminal is
                // reprojected with FindProjection, passing forbiddenDir 0 when the reference
                // projection lies above the obstacle's top edge and 2 otherwise.
                if (relVal == currentVertex.X)
                {
                    #region "Line up constraints on S->P, try to find colinear projection with projection of non-trivial terminal"
                    bool topAddition = (rGridPair.Y < obs.GetVertex(CyVertexLocation.TOPLEFT).Y);

                    Int32 forbiddenDir = -1;
                    if (topAddition)
                    {
                        forbiddenDir = 0;
                    }
                    else
                    {
                        forbiddenDir = 2;
                    }

                    FindProjection(
                        isStart,
                        pairIndex,
                        ref fixedVertex,
                        currentVertex,
                        ref targetDir,
                        forbiddenDir,
                        m_trySmartProj);

                    #endregion
                }
                else
                {
                    #region "Line up constraints on S->P, need to snap to grid of rectangular terminal"
                    // Here the X differs. The point is placed at the reference projection's X and
                    // this vertex's Y, heading left (0) toward a smaller X and otherwise right
                    // (1). Example: vertex (20,15) with reference projection (12,30) gives
                    // fixedVertex (12,15) and direction 0.
                    fixedVertex = new CyVertex(relVal, currentVertex.Y);
                    if (relVal < currentVertex.X)
                    {
                        targetDir = 0;
                    }
                    else
                    {
                        targetDir = 1;
                    }
                    fixedVertex.ObsId = currentVertex.ObsId;

                    #endregion
                }
                CyVertex projectVertex = new CyVertex();

                // rCount is tried first and 0 as a fallback; only when both fail does the method
                // return false with nothing appended.
                bool foundPoint = FindPointOutsideBox(
                    ref projectVertex,
                    fixedVertex,
                    targetDir,
                    false,
                    rCount,
                    false);

                if (!foundPoint)
                {
                    foundPoint = FindPointOutsideBox(
                        ref projectVertex,
                        fixedVertex,
                        targetDir,
                        false,
                        0,
                        false);

                    if (!foundPoint)
                    {
                        return false;
                    }
                }

                psL.Add(projectVertex);
            }
            else
            {
                // For an end terminal the end list is searched first, without its last entry, then
                // the whole start list including its last entry.
                Int32 relVal = 0;

                CyVertex sGridPair = new CyVertex();
                for (Int32 j = 0; j < eL.Count - 1; j++)
                {
                    if (rectangularTerminals[0].X == eL[j].X &&
                        rectangularTerminals[0].Y == eL[j].Y)
                    {
                        nonFixedProjIndex = j;
                        relVal = peL[nonFixedProjIndex].X;
                        sGridPair = peL[nonFixedProjIndex];
                        break;
                    }
                }

                if (nonFixedProjIndex == -1)
                {
                    for (Int32 j = 0; j < sL.Count; j++)
                    {
                        if (rectangularTerminals[0].X == sL[j].X &&
                            rectangularTerminals[0].Y == sL[j].Y)
                        {
                            nonFixedProjIndex = j;
                            relVal = psL[nonFixedProjIndex].X;
                            sGridPair = psL[nonFixedProjIndex];
                            break;
                        }
                    }
                }

                if (nonFixedProjIndex < 0)
                {
                    return false;
                }


                CyVertex fixedVertex = new CyVertex();
                int targetDir = 0;
                // The same choice as in the start branch: colinear reprojection when the X values
                // match, otherwise a horizontal snap.
                if (relVal == currentVertex.X)
                {
                    #region "Line up constraints on E->Q, try to find colinear projection with projection of non-trivial terminal"
                    // Smaller Y is above, so this is true when the reference projection lies above
                    // the obstacle's top edge.
                    bool topAddition = (sGridPair.Y < obs.GetVertex(CyVertexLocation.TOPLEFT).Y);

                    Int32 forbiddenDir = -1;
                    if (topAddition)
                    {
                        forbiddenDir = 0;
                    }
                    else
                    {
                        forbiddenDir = 2;
                    }

                    FindProjection(
                        isStart,
                        pairIndex,
                        ref fixedVertex,
                        currentVertex,
                        ref targetDir,
                        forbiddenDir,
                        m_trySmartProj);
                    #endregion
                }
                else
                {
                    #region "Line up constraints on E->Q, need to snap to grid of rectangular terminal"
                    fixedVertex = new CyVertex(relVal, currentVertex.Y);
                    if (relVal < currentVertex.X)
                    {
                        targetDir = 0;
                    }
                    else
                    {
                        targetDir = 1;
                    }
                    fixedVertex.ObsId = currentVertex.ObsId;

                    #endregion
                }

                // As in the start branch, rCount is tried before 0, and the result goes to peL.
                CyVertex projectVertex = new CyVertex();

                // add offset || check rectangular terminal
                bool foundPoint = FindPointOutsideBox(
                    ref projectVertex,
                    fixedVertex,
                    targetDir,
                    false,
                    rCount,
                    false);

                if (!foundPoint)
                {
                    foundPoint = FindPointOutsideBox(
                        ref projectVertex,
                        fixedVertex,
                        targetDir,
                        false,
                        0,
                        false);

                    if (!foundPoint)
                    {
                        return false;
                    }
                }
                peL.Add(projectVertex);
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Horizontal counterpart of the same-vertical case. The reference terminal is the first
        /// entry of yMap's list for this Y, and alignment uses the projections' Y. FindProjection
        /// gets forbiddenDir 1 when the reference projection lies left of the obstacle's left edge
        /// and 3 otherwise. A snapped point moves up (3) toward a smaller Y and otherwise down (4).
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryNonTrivialSameHorizontal(CyVertex currentVertex,
            SortedDictionary<int, List<CyVertex>> xMap,
            SortedDictionary<int, List<CyVertex>> yMap,
            int pairIndex,
            ref List<CyVertex> sL,
            ref List<CyVertex> eL,
            ref List<CyVertex> psL,
            ref List<CyVertex> peL,
            int index,
            bool isStart)
        {
            #region "Local Vars"

            Int32 obsId = currentVertex.ObsId;
            CyRectangularObstacle obs = (CyRectangularObstacle)m_obsIdToObstacleMap[obsId];
            // rCount counts the listed terminals on this obstacle sharing this Y and is passed to
            // the first FindPointOutsideBox try.
            Int32 rCount = yMap[currentVertex.Y].Count;
            List<CyVertex> rectangularTerminals = yMap[currentVertex.Y];
            Int32 nonFixedProjIndex = -1;
            #endregion

            #region "Find alignment constraints"

            if (isStart)
            {
                Int32 relVal = 0;
                CyVertex sGridPair = new CyVertex();
                for (Int32 j = 0; j < sL.Count - 1; j++)
                {
                    if (rectangularTerminals[0].X == sL[j].X &&
                        rectangularTerminals[0].Y == sL[j].Y)
                    {
                        nonFixedProjIndex = j;
                        relVal = psL[nonFixedProjIndex].Y;
                        sGridPair = psL[nonFixedProjIndex];
                        break;
                    }
                }

                // End terminals are searched only when no start terminal matches, reading their
                // projection from peL.
                if (nonFixedProjIndex == -1)
                {
                    for (Int32 j = 0; j < eL.Count - 1; j++)
                    {
                        if (rectangularTerminals[0].X == eL[j].X &&
                            rectangularTerminals[0].Y == eL[j].Y)
                        {
                            nonFixedProjIndex = j;
                            relVal = peL[nonFixedProjIndex].Y;
                            sGridPair = peL[nonFixedProjIndex];
                            break;
                        }
                    }
                }

                if (nonFixedProjIndex < 0)
                {
                    return false;
                }

                // targetDir starts at 3; FindProjection overwrites it in the colinear case, and
                // the snap case sets it explicitly.
                Int32 targetDir = 3;
                CyVertex fixedVertex = new CyVertex();
                if (relVal == currentVertex.Y)
                {
                    #region "Line up constraints on S->P, try to find colinear projection with projection of non-trivial terminal"

                    // True when the reference projection lies left of the obstacle's left edge.
                    bool rightAddition = (sGridPair.X < obs.GetVertex(CyVertexLocation.TOPLEFT).X);

                    Int32 forbiddenDir = -1;
                    if (rightAddition)
                    {
                        forbiddenDir = 1;
                    }
                    else
                    {
                        forbiddenDir = 3;
                    }

                    FindProjection(
                        isStart,
                        pairIndex,
                        ref fixedVertex,
                        currentVertex,
                        ref targetDir,
                        forbiddenDir,
                        m_trySmartProj);

                    #endregion
                }
                else
                {
                    #region "Line up constraints on S->P, need to snap to grid of rectangular terminal"

                    // Example: vertex (20,15) with reference projection (35,10) gives fixedVertex
                    // (20,10) and direction 3.
                    fixedVertex = new CyVertex(currentVertex.X, relVal);
                    if (relVal < currentVertex.Y)
                    {
                        targetDir = 3;
                    }
                    else
                    {
                        targetDir = 4;
                    }
                    fixedVertex.ObsId = currentVertex.ObsId;

                    #endregion
                }

                CyVertex projectVertex = new CyVertex();

                // add offset || check rectangular terminal
                bool foundPoint = FindPointOutsideBox(
                    ref projectVertex,
                    fixedVertex,
                    targetDir,
                    false,
                    rCount,
                    false);

                if (!foundPoint)
                {
                    foundPoint = FindPointOutsideBox(
                        ref projectVertex,
                        fixedVertex,
                        targetDir,
                        false,
                        0,
                        false);

                    if (!foundPoint)
                    {
                        return false;
                    }
                }

                // Appended only after one of the two FindPointOutsideBox tries succeeded.
                psL.Add(projectVertex);
            }
            else
            {
                Int32 relVal = 0;
                CyVertex sGridPair = new CyVertex();
                // For an end terminal the end list is searched first, without its last entry, then
                // the whole start list.
                for (Int32 j = 0; j < eL.Count - 1; j++)
                {
                    if (rectangularTerminals[0].X == eL[j].X &&
                        rectangularTerminals[0].Y == eL[j].Y)
                    {
                        nonFixedProjIndex = j;
                        relVal = peL[nonFixedProjIndex].Y;
                        sGridPair = peL[nonFixedProjIndex];
                        break;
                    }
                }
                if (nonFixedProjIndex == -1)
                {
                    for (Int32 j = 0; j < sL.Count; j++)
                    {
                        if (rectangularTerminals[0].X == sL[j].X &&
                            rectangularTerminals[0].Y == sL[j].Y)
                        {
                            nonFixedProjIndex = j;
                            relVal = psL[nonFixedProjIndex].Y;
                            sGridPair = psL[nonFixedProjIndex];
                            break;
                        }
                    }
                }

                if (nonFixedProjIndex < 0)
                {
                    return false;
                }

                Int32 targetDir = 3;
                CyVertex fixedVertex = new CyVertex();
                // Same Y as this vertex, so the terminal is reprojected with FindProjection
                // instead of being snapped.
                if (relVal == currentVertex.Y)
                {
                    #region "Line up constraints on E->Q, try to find colinear projection with projection of non-trivial terminal"

                    bool rightAddition = (sGridPair.X < obs.GetVertex(CyVertexLocation.TOPLEFT).X);

                    Int32 forbiddenDir = -1;
                    if (rightAddition)
                    {
                        forbiddenDir = 1;
                    }
                    else
                    {
                        forbiddenDir = 3;
                    }

                    FindProjection(
                        isStart,
                        pairIndex,
                        ref fixedVertex,
                        currentVertex,
                        ref targetDir,
                        forbiddenDir,
                        m_trySmartProj);

                    #endregion
                }
                else
                {
                    #region "Line up constraints on E->Q, need to snap to grid of rectangular terminal"

                    // A smaller Y for the reference projection means the snapped point moves up;
                    // otherwise it moves down.
                    fixedVertex = new CyVertex(currentVertex.X, relVal);
                    if (relVal < currentVertex.Y)
                    {
                        targetDir = 3;
                    }
                    else
                    {
                        targetDir = 4;
                    }
                    fixedVertex.ObsId = currentVertex.ObsId;

                    #endregion
                }

                CyVertex projectVertex = new CyVertex();

                // add offset || check rectangular terminal
                bool foundPoint = FindPointOutsideBox(
                    ref projectVertex,
                    fixedVertex,
                    targetDir,
                    false,
                    rCount,
                    false);

                if (!foundPoint)
                {
                    foundPoint = FindPointOutsideBox(
                        ref projectVertex,
                        fixedVertex,
                        targetDir,
                        false,
                        0,
                        false);

                    if (!foundPoint)
                    {
                        return false;
                    }
                }

                peL.Add(projectVertex);
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Dispatches terminals that need more than a plain projection. It gathers the other
        /// terminals on currentVertex's obstacle and indexes them by X and by Y. A terminal that
        /// lines up with none of them, or whose obstacle is not hard, goes to the first-terminal
        /// handler. Otherwise a shared X takes precedence over a shared Y.
        /// </summary>
        private bool ProjectTerminalsOntoBoundaryNonTrivial(CyVertex currentVertex, 
            int pairIndex,
            ref List<CyVertex> sL,
            ref List<CyVertex> eL,
            ref List<CyVertex> psL,
            ref List<CyVertex> peL,
            int index,
            bool isStart)
        {
            #region "Copy terminal list for this algorithm, and set up lists for sorting"

            List<CyVertex> cVertexListCopy = new List<CyVertex>();

            Int32 vertexObsId = currentVertex.ObsId;

            // For a start terminal all of sL except its last entry is gathered, and for an end
            // terminal all of sL. eL's last entry is left out in both cases.
            int numPairEnds = isStart ? (sL.Count - 1) : (sL.Count);
            int numIdxEnds = isStart ? (eL.Count - 1) : (eL.Count - 1);

            for (int i = 0; i < numPairEnds; i++)
            {
                if (sL[i].ObsId == vertexObsId)
                {
                    cVertexListCopy.Add(sL[i]);
                }
            }

            for (int i = 0; i < numIdxEnds; i++)
            {
                if (eL[i].ObsId == vertexObsId)
                {
                    cVertexListCopy.Add(eL[i]);
                }
            }

            // Each coordinate maps to a list kept in insertion order, with start terminals added
            // before end terminals. The handlers therefore use the earliest gathered terminal at
            // that coordinate as the reference.
            SortedDictionary<int, List<CyVertex>> xCoordToPointListMap = new SortedDictionary<int, List<CyVertex>>();
            SortedDictionary<int, List<CyVertex>> yCoordToPointListMap = new SortedDictionary<int, List<CyVertex>>();

            foreach (CyVertex rectV in cVertexListCopy)
            {
                if (xCoordToPointListMap.ContainsKey(rectV.X))
                {
                    xCoordToPointListMap[rectV.X].Add(rectV);
                }
                else
                {
                    List<CyVertex> tmpRList = new List<CyVertex>();
                    tmpRList.Add(rectV);
                    xCoordToPointListMap.Add(rectV.X, tmpRList);
                }
                if (yCoordToPointListMap.ContainsKey(rectV.Y))
                {
                    yCoordToPointListMap[rectV.Y].Add(rectV);
                }
                else
                {
                    List<CyVertex> tmpRList = new List<CyVertex>();
                    tmpRList.Add(rectV);
                    yCoordToPointListMap.Add(rectV.Y, tmpRList);
                }
            }
            #endregion

            #region "If only one on vertical or horizontal line, "
            CyRectangularObstacle parentObs = (CyRectangularObstacle)m_obsIdToObstacleMap[vertexObsId];

            // Example: terminals (20,30) and (35,15) on the same hard obstacle with current vertex
            // (20,15). Both X 20 and Y 15 are present, so the vertical handler is chosen.
            if ((xCoordToPointListMap.ContainsKey(currentVertex.X) == false && 
                yCoordToPointListMap.ContainsKey(currentVertex.Y) == false) ||
                (parentObs.IsHardObs() == false))
            {
                return ProjectTerminalsOntoBoundaryNonTrivialFirstTerminal(currentVertex,
                    xCoordToPointListMap,
                    yCoordToPointListMap,
                    pairIndex,
                    ref sL,
                    ref eL,
                    ref psL,
                    ref peL,
                    index,
                    isStart);
            }
            
            else if (xCoordToPointListMap.ContainsKey(currentVertex.X))
            {
                return ProjectTerminalsOntoBoundaryNonTrivialSameVertical(currentVertex,
                    xCoordToPointListMap,
                    yCoordToPointListMap,
                    pairIndex,
                    ref sL,
                    ref eL,
                    ref psL,
                    ref peL,
                    index,
                    isStart);
            }
            else if (yCoordToPointListMap.ContainsKey(currentVertex.Y))
            {
                return ProjectTerminalsOntoBoundaryNonTrivialSameHorizontal(currentVertex,
                    xCoordToPointListMap,
                    yCoordToPointListMap,
                    pairIndex,
                    ref sL,
                    ref eL,
                    ref psL,
                    ref peL,
                    index,
                    isStart);
            }
            #endregion

            return false;
        }
        
        #endregion
    }
}

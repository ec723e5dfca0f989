/*
 * Tries to connect two terminal vertices s and e with a straight or one-bend Manhattan path that
 * avoids obstacles, and appends the first acceptable path to m_finalRoutes. EasyRoute tries up to
 * three layouts in turn: bend at (e.X, s.Y) after NoObstaclesManhattan mode 0, bend at (s.X, e.Y)
 * after mode 1, then a layout checked one leg at a time. Each candidate is rejected if its bend
 * point sits badly inside an obstacle or if a leg leaves its terminal's obstacle on the wrong
 * side. DoTrivialRoute, AdjustContainerObstacle, isTerminalOnVerticalSide and
 * CheckSanityTrivialRouteOneEnd supply those tests. All of them read shared fields:
 * m_obsIdToObstacleMap, the per-pair lists m_obsIdForStarts and m_obsIdForEnds, and the flags
 * m_tryRelaxedProjection and m_combineSplitObs.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base {
    public partial class CyRubberBandRouter
    {
        /// <summary>
        /// Returns true when the axis-aligned leg tmp, which ends at terminal s on obstacle sO,
        /// leaves sO in a way that breaks the end-point clearance rules, and false when there is no
        /// objection. The clearance flags on s (ClearUp, ClearDown, ClearLeft, ClearRight) are
        /// three-valued: null means unknown, true means known clear and false means known blocked.
        /// </summary>
        bool CheckSanityTrivialRouteOneEnd(CyEdge tmp, CyVertex s, CyRectangularObstacle sO)
        {
            // With no obstacle there is nothing to clear, so the leg is accepted; this also covers
            // an obstacle that AdjustContainerObstacle has set to null.
            if (sO == null)
            {
                return false;
            }
            bool badEndPoints = false;

            CyVertex other;
            // Picks the far end of the leg. If From coincides with s, the far end is To; otherwise
            // it is From.
            if (tmp.From().X == s.X && tmp.From().Y == s.Y)
            {
                other = tmp.To();
            }
            else
            {
                other = tmp.From();
            }

            //consider horizontal or vertical.
            if (tmp.From().X == tmp.To().X)
            {
                //vertical
                bool downwardsRouting = false;
                // True when the far end has a smaller Y, so the leg heads toward the TOPLEFT.Y
                // edge. That direction is paired with ClearUp and with the distance to that edge
                // below.
                downwardsRouting = (s.Y > other.Y);
                bool downwards = false;
                // True when s is at least as close to the TOPLEFT.Y edge as to the BOTTOMLEFT.Y
                // edge. Example: obstacle Y range 0..100 and s.Y = 30 gives 30 <= 70, so true.
                downwards = s.Y - sO.GetVertex(CyVertexLocation.TOPLEFT).Y <= sO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - s.Y ? true : false;
                // When s is exactly midway, neither edge is nearer, so the nearness flag follows
                // the leg's direction and the mismatch test below cannot fire.
                if (s.Y - sO.GetVertex(CyVertexLocation.TOPLEFT).Y == sO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - s.Y)
                {
                    downwards = downwardsRouting;
                }

                // A known-clear flag on the side the leg heads toward overrides nearness, so a leg
                // toward the far edge is still allowed.
                if ( ((downwardsRouting) && s.ClearUp != null && s.ClearUp.Value) || ((!downwardsRouting) && s.ClearDown != null && s.ClearDown.Value) )
                {
                    downwards = downwardsRouting;
                }
                // A known-blocked flag on the side the leg heads toward marks the end bad without
                // returning. Every later exit then returns true.
                if ( ((downwardsRouting) && s.ClearUp != null && !s.ClearUp.Value) || ((!downwardsRouting) && s.ClearDown != null && !s.ClearDown.Value))
                {
                    badEndPoints = true;
                }
                bool alreadyKnown = false;
                // Either vertical flag being known counts; only together with
                // m_tryRelaxedProjection does this skip the projection test.
                alreadyKnown = s.ClearUp != null || s.ClearDown != null;
                // The leg heads toward the edge farther from s and no clear flag excused it.
                if (downwardsRouting != downwards)
                {
                    //if the direction is different, then it is definitely bad, thus return true immediately
                    badEndPoints = true;
                    return badEndPoints;
                }
                else if (!m_tryRelaxedProjection || !alreadyKnown)
                {
                    //otherwise, unless relaxed projections are allowed and the clearance is known, check the projections.
                    //measure the horizontal distance to either side.
                    int distToLeft = s.X - sO.GetVertex(CyVertexLocation.TOPLEFT).X;
                    int distToRight = sO.GetVertex(CyVertexLocation.TOPRIGHT).X - s.X;
                    // Nearer of the left and right edge distances, taken from TOPLEFT.X and
                    // TOPRIGHT.X.
                    int smallerDist = distToLeft < distToRight ? distToLeft : distToRight;
                    //measure the vertical distance to the side that we route to.
                    int distToIntendedSide = 0;
                    // Example: obstacle X 0..40, Y 0..100, s = (10,30) and far end (10,0).
                    // smallerDist = min(10,30) = 10 and distToIntendedSide = 30, and 30 > 10
                    // reports the end as bad.
                    if (downwardsRouting)
                    {
                        distToIntendedSide = s.Y - sO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                    }
                    else
                    {
                        distToIntendedSide = sO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - s.Y;
                    }
                    //if the horizontal projection to the smaller side is already longer, then we know that this is infeasible
                    if (distToIntendedSide > smallerDist)
                    {
                        badEndPoints = true;
                        return badEndPoints;
                    }
                }
            }
            else
            {
                //horizontal
                bool leftwardsRouting = false;
                // True when the far end has a smaller X. That direction is paired with ClearLeft
                // and with the distance to the TOPLEFT.X edge.
                leftwardsRouting = (other.X < s.X);
                bool leftwards = false;
                // True when s is at least as close to the left edge as to the right edge.
                leftwards = s.X - sO.GetVertex(CyVertexLocation.TOPLEFT).X <= sO.GetVertex(CyVertexLocation.TOPRIGHT).X - s.X ? true : false;
                // When s is exactly midway, the routing flag itself is overwritten with the
                // nearness flag, so the direction test below passes on a tie.
                if (s.X - sO.GetVertex(CyVertexLocation.TOPLEFT).X == sO.GetVertex(CyVertexLocation.TOPRIGHT).X - s.X)
                {
                    //this is for continuity
                    leftwardsRouting = leftwards;
                }

                // A known-clear flag on the side the leg heads toward forces the nearness flag to
                // agree with the direction.
                if (((leftwardsRouting) && s.ClearLeft != null && s.ClearLeft.Value) || ((!leftwardsRouting) && s.ClearRight != null && s.ClearRight.Value))
                {
                    leftwards = leftwardsRouting;
                }
                // A known-blocked flag in the leg's direction makes the final result true,
                // whatever the checks below decide.
                if (((leftwardsRouting) && s.ClearLeft != null && !s.ClearLeft.Value) || ((!leftwardsRouting) && s.ClearRight != null && !s.ClearRight.Value))
                {
                    badEndPoints = true;
                }
                bool alreadyKnown = false;
                // Either horizontal flag being known counts as already known for the
                // relaxed-projection shortcut.
                alreadyKnown = s.ClearLeft != null || s.ClearRight != null;

                // A mismatch means the leg leaves through the side farther from s.
                if (leftwardsRouting != leftwards)
                {
                    //if the direction is different, then it is definitely bad, thus return true immediately
                    badEndPoints = true;
                    return badEndPoints;
                }
                else if (!m_tryRelaxedProjection || !alreadyKnown)
                {
                    //otherwise, unless relaxed projections are allowed and the clearance is known, check the projections.
                    //measure the vertical distance to either side.
                    int distToTop = s.Y - sO.GetVertex(CyVertexLocation.TOPLEFT).Y;
                    int distToBottom = sO.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - s.Y;
                    // Nearer of the top and bottom edge distances, taken from TOPLEFT.Y and
                    // BOTTOMLEFT.Y.
                    int smallerDist = distToTop < distToBottom ? distToTop : distToBottom;
                    //measure the horizontal distance to the side that we route to.
                    int distToIntendedSide = 0;
                    // Example: obstacle X 0..100, Y 0..40, s = (30,10) and far end (0,10). Then
                    // leftwardsRouting is true and leftwards is 30 <= 70; smallerDist = 10 and
                    // distToIntendedSide = 30 > 10, so the end is bad.
                    if (leftwardsRouting)
                    {
                        distToIntendedSide = s.X - sO.GetVertex(CyVertexLocation.TOPLEFT).X;
                    }
                    else
                    {
                        distToIntendedSide = sO.GetVertex(CyVertexLocation.TOPRIGHT).X - s.X;
                    }
                    //if the horizontal projection to the smaller side is already longer, then we know that this is infeasible
                    if (distToIntendedSide > smallerDist)
                    {
                        badEndPoints = true;
                        return badEndPoints;
                    }
                }
            }
            // Reaching this point with true happens only through a known-blocked flag set above.
            return badEndPoints;
        }

        //s and e are indeed the edge mid points splitter obstacles affected, including start and end points
        bool DoTrivialRoute(CyVertex s, CyVertex e)
        {
            //calculate a trivial route allowing for a route with one bend.
            //this route must connect edges that mark the mid-point of edges.
            //assume that the base attach vertices or edge-mid point vertices do not allow bends to route into them.
            CyRectangularObstacle sO = s.ObsId != -1 ? (CyRectangularObstacle)m_obsIdToObstacleMap[s.ObsId] : null;
            // ObsId -1 means the terminal has no obstacle. The lookup then yields null and the
            // matching containment flag stays false.
            CyRectangularObstacle eO = e.ObsId != -1 ? (CyRectangularObstacle)m_obsIdToObstacleMap[e.ObsId] : null;
            bool sCompletelyContained = false;
            bool eCompletelyContained = false;
            if (sO != null)
            {
                // Asks whether e lies inside s's obstacle, as judged by
                // IsPointFullyContainedInRectangle.
                sCompletelyContained = IsPointFullyContainedInRectangle(sO, e);
            }
            if (eO != null)
            {
                // Asks whether s lies inside e's obstacle.
                eCompletelyContained = IsPointFullyContainedInRectangle(eO, s);
            }
            
            // True only when both obstacles exist and each contains the other terminal. EasyRoute
            // reads this as checkedStartOutOfTwo and then skips CheckSanityTrivialRoute.
            if (sCompletelyContained && eCompletelyContained)
            {
                return true;
            }

            //return false.
            return false;
        }

        /// <summary>
        /// May set sO or eO (passed by ref) to null when it is the obstacle a start or end terminal
        /// sits on, so CheckSanityTrivialRouteOneEnd imposes no clearance for that leg. Both s and
        /// e are compared against both refs because EasyRoute may have swapped them. If either list
        /// of the pair holds a hard obstacle, both refs come back unchanged.
        /// </summary>
        void AdjustContainerObstacle(bool allSoft1, bool allSoft2, CyVertex s, CyVertex e, ref CyRectangularObstacle sO, ref CyRectangularObstacle eO, int pairIndex)
        {
            if (allSoft1 && allSoft2)
            {
                if (allSoft1)
                {
                    // A pair with a single start obstacle keeps it; it is cleared only when
                    // several start obstacle ids are listed.
                    if (m_obsIdForStarts[pairIndex].Count > 1)
                    {
                        // s is a start terminal, so whichever ref holds s's own obstacle id is
                        // dropped.
                        if (s.GetStartVertex())
                        {
                            if (sO != null && s.ObsId == sO.getId())
                            {
                                sO = null;
                            }
                            if (eO != null && s.ObsId == eO.getId())
                            {
                                eO = null;
                            }
                        }
                        // The same test for e, which may be the start terminal after a swap.
                        if (e.GetStartVertex())
                        {
                            if (sO != null && e.ObsId == sO.getId())
                            {
                                sO = null;
                            }
                            if (eO != null && e.ObsId == eO.getId())
                            {
                                eO = null;
                            }
                        }
                    }
                }
                if (allSoft2)
                {
                    // The same rule applied to the end-obstacle list, with end terminals.
                    if (m_obsIdForEnds[pairIndex].Count > 1)
                    {
                        // s may be the end terminal after EasyRoute's swap.
                        if (s.GetEndVertex())
                        {
                            if (sO != null && s.ObsId == sO.getId())
                            {
                                sO = null;
                            }
                            if (eO != null && s.ObsId == eO.getId())
                            {
                                eO = null;
                            }
                        }
                        // e as end terminal: drop its obstacle from whichever ref holds it.
                        if (e.GetEndVertex())
                        {
                            if (sO != null && e.ObsId == sO.getId())
                            {
                                sO = null;
                            }
                            if (eO != null && e.ObsId == eO.getId())
                            {
                                eO = null;
                            }
                        }
                    }
                }
            }
        }

        //return -1 if the terminal does not violate the end point cleareance constraint, otherwise return the direction that is allowed, 0 for verticle and 1 for horizontal
        int isTerminalOnVerticalSide(CyVertex s, CyVertex e, CyRectangularObstacle x)
        {
            // With no obstacle neither terminal can touch it.
            if (x == null)
            {
                return -1;
            }

            // s is tested first. If s belongs to x, e is never examined, even when e belongs to x
            // too.
            if (s.ObsId == x.getId())
            {
                // Distances from the terminal to the left, right, top and bottom edges;
                // BOTTOMRIGHT supplies both the right X and the bottom Y.
                int dist1 = s.X - x.GetVertex(CyVertexLocation.TOPLEFT).X;
                int dist2 = x.GetVertex(CyVertexLocation.BOTTOMRIGHT).X - s.X;
                int dist3 = s.Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y;
                int dist4 = x.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y - s.Y;
                // The nearest edge is left or right; ties with top or bottom fall into this
                // branch. Example: x spanning 0..40 by 0..100 with s = (5,50) gives dist1 = 5 and
                // dist3 = dist4 = 50, so this branch.
                if ((dist1 <= dist3 && dist1 <= dist4) || (dist2 <= dist3 && dist2 <= dist4))
                {
                    // Returns 1 only when a horizontal clearance flag is known false; null or true
                    // flags give -1.
                    if ((s.ClearLeft != null && !s.ClearLeft.Value) || (s.ClearRight != null && !s.ClearRight.Value))
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    // The nearest edge is top or bottom; 0 is returned only for a vertical flag
                    // known false.
                    if ((s.ClearUp != null && !s.ClearUp.Value) || (s.ClearDown != null && !s.ClearDown.Value))
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            // The same classification for e when x is e's obstacle and not s's.
            if (e.ObsId == x.getId())
            {
                int dist1 = e.X - x.GetVertex(CyVertexLocation.TOPLEFT).X;
                int dist2 = x.GetVertex(CyVertexLocation.BOTTOMRIGHT).X - e.X;
                int dist3 = e.Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y;
                int dist4 = x.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y - e.Y;
                if ((dist1 <= dist3 && dist1 <= dist4) || (dist2 <= dist3 && dist2 <= dist4))
                {
                    if ((e.ClearLeft != null && !e.ClearLeft.Value) || (e.ClearRight != null && !e.ClearRight.Value))
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if ((e.ClearUp != null && !e.ClearUp.Value) || (e.ClearDown != null && !e.ClearDown.Value))
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            // x holds neither terminal.
            return -1;
        }

        /// <summary>
        /// Returns true once a path is appended to m_finalRoutes, or when TrivialRoute succeeds on
        /// a straight route. Returns false when no case fits. Swaps of s and e only reassign the
        /// local parameters; each case restores the order before the next one.
        /// </summary>
        bool EasyRoute(CyVertex s, CyVertex e, SortedDictionary<CyEdge, CyEdge> verticalBlockage, SortedDictionary<CyEdge, CyEdge> horizontalBlockage, Int32 pairIndex)
        {
            // Collects, without duplicates, the obstacle ids from the pair's start and end lists
            // that pass the test below. The list is handed to every NoObstaclesManhattan call.
            List<Int32> containingObsIdSet = new List<Int32>();
            // A route between two terminals that belong to no obstacle is never handled here.
            if (s.ObsId == -1 && e.ObsId == -1)
            {
                return false;
            }

            // Obstacles of the terminals in the caller's order; later lookups repeat this after
            // swaps.
            CyRectangularObstacle s2 = s.ObsId != -1 ? (CyRectangularObstacle)m_obsIdToObstacleMap[s.ObsId] : null;
            CyRectangularObstacle e2 = e.ObsId != -1 ? (CyRectangularObstacle)m_obsIdToObstacleMap[e.ObsId] : null;

            // Turns false as soon as any start obstacle is hard. AdjustContainerObstacle acts only
            // if both this and allSoft2 stay true.
            bool allSoft1 = true;
            for (int i = 0; i < m_obsIdForStarts[pairIndex].Count; i++)
            {
                CyRectangularObstacle tempObstacle = (CyRectangularObstacle)m_obsIdToObstacleMap[m_obsIdForStarts[pairIndex][i]];
                if (tempObstacle.IsHardObs())
                {
                    allSoft1 = false;
                }
                // An id is included when it is s's or e's own obstacle, is first in the list, when
                // s2 or it is soft, or when it overlaps s2 at two corners. So only hard obstacles
                // that are none of these are left out.
                if (tempObstacle.getId() == s.ObsId || tempObstacle.getId() == e.ObsId || i < 1 || !s2.IsHardObs() || !tempObstacle.IsHardObs() || IsAtLeastTwoCornersOverLapping(s2, tempObstacle))
                {
                    // The start and end lists may share ids, so each id is added once.
                    if (!containingObsIdSet.Contains(m_obsIdForStarts[pairIndex][i]))
                    {
                        containingObsIdSet.Add(m_obsIdForStarts[pairIndex][i]);
                    }
                }
            }
            // Same collection over the end list, measured against e's obstacle e2.
            bool allSoft2 = true;
            for (int i = 0; i < m_obsIdForEnds[pairIndex].Count; i++)
            {
                CyRectangularObstacle tempObstacle = (CyRectangularObstacle)m_obsIdToObstacleMap[m_obsIdForEnds[pairIndex][i]];
                if (tempObstacle.IsHardObs())
                {
                    allSoft2 = false;
                }
                if (tempObstacle.getId() == s.ObsId || tempObstacle.getId() == e.ObsId || i < 1 || !e2.IsHardObs() || !tempObstacle.IsHardObs() || IsAtLeastTwoCornersOverLapping(e2, tempObstacle))
                {
                    if (!containingObsIdSet.Contains(m_obsIdForEnds[pairIndex][i]))
                    {
                        containingObsIdSet.Add(m_obsIdForEnds[pairIndex][i]);
                    }
                }
            }
            int firstBlockingObsId = -1;
            // One list serves all three cases and is cleared after each case that does not return.
            List<CyEdge> tempPath = new List<CyEdge>();
            // implement the "EasyRoute" function in the paper, cases 1 and 2
            if (NoObstaclesManhattan(s, e, ref verticalBlockage, ref horizontalBlockage,0, ref firstBlockingObsId, true, containingObsIdSet))
            {
                //redundant code alert.
                CyVertex tmpVertex = new CyVertex();
                // Orders the terminals so s has the smaller or equal Y; switched1 records the swap
                // for CheckSanityTrivialRoute and for the restore at the end of this case.
                bool switched1 = false;
                if (e.Y < s.Y)
                {
                    tmpVertex = s;
                    s = e;
                    e = tmpVertex;

                    switched1 = true;
                }

                // Looked up after the swap, so eObs is the current s's obstacle and e2Obs the
                // current e's.
                CyRectangularObstacle eObs = s.ObsId != -1 ? (CyRectangularObstacle)m_obsIdToObstacleMap[s.ObsId] : null;
                CyRectangularObstacle e2Obs = e.ObsId != -1 ? (CyRectangularObstacle)m_obsIdToObstacleMap[e.ObsId] : null;

                AdjustContainerObstacle(allSoft1, allSoft2, s, e, ref eObs, ref e2Obs, pairIndex);
                // Bend at (e.X, s.Y): the route runs horizontally along s.Y, then vertically along
                // e.X. Example: s = (10,20) and e = (50,80) give midPoint (50,20), tmp
                // (50,20)-(50,80) and tmp2 (10,20)-(50,20).
                CyVertex midPoint = new CyVertex((int)e.X, (int)s.Y);
                CyEdge tmp = new CyEdge(new CyVertex((int)e.X, (int)s.Y), new CyVertex((int)e.X, (int)e.Y));
                CyEdge tmp2 = new CyEdge(new CyVertex((int)s.X, (int)s.Y), new CyVertex((int)e.X, (int)s.Y));

                // Counts legs of nonzero length; a zero-length leg is left out. Example: s =
                // (10,20) and e = (10,80) make tmp2 zero length, so only tmp remains.
                int zeroDistCount = 0;
                if (tmp.From().X != tmp.To().X || tmp.From().Y != tmp.To().Y)
                {
                    zeroDistCount++;
                    tempPath.Add(tmp);
                }
                if (tmp2.From().X != tmp2.To().X || tmp2.From().Y != tmp2.To().Y)
                {
                    zeroDistCount++;
                    tempPath.Add(tmp2);
                }
                // When s and e coincide both legs are empty; tmp is kept so the path is never
                // empty.
                if (zeroDistCount == 0)
                {
                    tempPath.Add(tmp);
                }

                // A single edge means the terminals share an X or a Y, so there is no bend to
                // check.
                if (tempPath.Count == 1)
                {
                    bool badEndPoints = false;
                    //now we enforce perimeter clearance constraints between tempPath[0] and the edge obstacle.
                    bool checkedStartOutOfTwo = DoTrivialRoute(s, e);
                    if (checkedStartOutOfTwo)
                    {
                        // With relaxed projection, TrivialRoute(s, e, null, null) decides, and on
                        // success returns true without adding tempPath. If it fails, badEndPoints
                        // stays false and the one-edge tempPath is added below.
                        if (m_tryRelaxedProjection)
                        {
                            if (TrivialRoute(s, e, null, null))
                            {
                                return true;
                            }
                        }
                        else if (m_obsIdForStarts[pairIndex].Count != 1 || m_obsIdForEnds[pairIndex].Count != 1)
                        {
                            // Without relaxed projection, unequal start and end obstacle counts
                            // reject the straight route unless both lists hold exactly one id.
                            if (m_obsIdForStarts[pairIndex].Count != m_obsIdForEnds[pairIndex].Count)
                            {
                                //a bad situation that could cause horrible situations.
                                badEndPoints = true;
                            }
                        }
                    }
                    else
                    {
                        // Passes true while s and e are in the caller's order and false after the
                        // swap above.
                        if (!switched1)
                        {
                            badEndPoints = CheckSanityTrivialRoute(true, pairIndex, tempPath, s, e, eObs, e2Obs);
                        }
                        else
                        {
                            badEndPoints = CheckSanityTrivialRoute(false, pairIndex, tempPath, s, e, eObs, e2Obs);
                        }
                    }
                    if (!badEndPoints)
                    {
                        // The straight path becomes the final route for this pair.
                        m_finalRoutes.Add(tempPath);
                        return true;
                    }
                }
                if (tempPath.Count == 2)
                {
                    bool badDetour = false;
                    // Without m_combineSplitObs, more than three obstacle ids at either end
                    // rejects the bend route outright.
                    if (!m_combineSplitObs)
                    {
                        if (m_obsIdForStarts[pairIndex].Count > 3 || m_obsIdForEnds[pairIndex].Count > 3)
                        {
                            badDetour = true;
                        }
                    }
                    if (!badDetour)
                    {
                        // Checks the bend point against every obstacle; the first reason to reject
                        // ends the scan.
                        foreach (CyRectangularObstacle x in m_rectangularObstacleSet)
                        {
                            // Inclusive bounding-box test on midPoint, applied before
                            // IsPointFullyContainedInRectangle.
                            if (x.GetVertex(CyVertexLocation.TOPRIGHT).X >= midPoint.X && x.GetVertex(CyVertexLocation.TOPLEFT).X <= midPoint.X && x.GetVertex(CyVertexLocation.TOPLEFT).Y <= midPoint.Y && x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y >= midPoint.Y)
                            {
                                if (IsPointFullyContainedInRectangle(x, midPoint))
                                {
                                    // Without relaxed projection, any obstacle containing the bend
                                    // rejects the route at the else branch below.
                                    if (m_tryRelaxedProjection)
                                    {
                                        // A bend inside an obstacle but outside its padding region
                                        // is rejected.
                                        if (!IsInPaddingRegion(x, midPoint))
                                        {
                                            //don't care if it is splitter obstacle 
                                            badDetour = true;
                                            break;
                                        }
                                        //if it is within an obstacle. see if it crosses the diagonal
                                        bool aboveDiagonal = midPoint.X - x.GetVertex( CyVertexLocation.TOPLEFT).X <= x.GetVertex(CyVertexLocation.TOPRIGHT).X - midPoint.X;
                                        // aboveDiagonal is true when midPoint is at least as near
                                        // the left X edge as the right; leftDiagonal is true when
                                        // it is at least as near the top Y edge as the bottom.
                                        // Example: x spanning X 0..100, Y 0..60 with midPoint
                                        // (30,10) gives 30 <= 70 and 10 <= 50, so both true.
                                        bool leftDiagonal = midPoint.Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y <= x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - midPoint.Y;

                                        CyVertex terminalOnOppEdge = new CyVertex();
                                        // Takes the far end of the horizontal leg tempPath[1],
                                        // which here is s.
                                        if (tempPath[1].From().X == midPoint.X && tempPath[1].From().Y == midPoint.Y)
                                        {
                                            terminalOnOppEdge = tempPath[1].To();
                                        }
                                        else
                                        {
                                            terminalOnOppEdge = tempPath[1].From();
                                        }

                                        CyVertex terminalOnTerminalEdge = new CyVertex();
                                        // Takes the far end of the vertical leg tempPath[0], which
                                        // here is e.
                                        if (tempPath[0].From().X == midPoint.X && tempPath[0].From().Y == midPoint.Y)
                                        {
                                            terminalOnTerminalEdge = tempPath[0].To();
                                        }
                                        else
                                        {
                                            terminalOnTerminalEdge = tempPath[0].From();
                                        }

                                        // Applies the same left-or-right test to s's X and the
                                        // top-or-bottom test to e's Y. Each terminal differs from
                                        // midPoint only along its own leg, so a mismatch means
                                        // that leg crosses the obstacle's centre line on that
                                        // axis.
                                        bool isAbove = terminalOnOppEdge.X - x.GetVertex(CyVertexLocation.TOPLEFT).X <= x.GetVertex(CyVertexLocation.TOPRIGHT).X - terminalOnOppEdge.X;
                                        bool isLeft = terminalOnTerminalEdge.Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y <= x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - terminalOnTerminalEdge.Y;
                                        
                                        // Continuing the example: s = (80,10) gives isAbove as 80
                                        // <= 20, which is false, so isOppEdgeOk is false because
                                        // the horizontal leg crosses the X centre line.
                                        bool isOppEdgeOk = (aboveDiagonal && isAbove) || (!aboveDiagonal && !isAbove);
                                        
                                        bool isTerminalOk = (leftDiagonal && isLeft) || (!leftDiagonal && !isLeft);


                                        //check if terminal is on anyone of the edge. there must be a better way of doing this.
                                        bool okEndpoints = false;
                                        // The side code decides which half-test can excuse the
                                        // obstacle: 1 uses the horizontal leg's test and 0 the
                                        // vertical leg's. -1 excuses nothing.
                                        int whichSide = isTerminalOnVerticalSide(s, e, x);
                                        if (whichSide == -1)
                                        {
                                            //only potential problem is that the terminals are on the edge of the other obstacle.
                                            //and now the space between the obstacle and the edge is too small.
                                            okEndpoints = false;
                                        }
                                        else if (whichSide == 1)
                                        {
                                            okEndpoints = isOppEdgeOk;
                                        }
                                        else if (whichSide == 0)
                                        {
                                            okEndpoints = isTerminalOk;
                                        }
                                        // An excused obstacle needs no padding check; go to the
                                        // next one.
                                        if (okEndpoints)
                                        {
                                            continue;
                                        }

                                        // The horizontal leg crosses the X centre line, so only a
                                        // bend inside the strict padding region survives.
                                        if (((aboveDiagonal && !isAbove) || (!aboveDiagonal && isAbove)))
                                        {
                                            if (!IsInPaddingRegionStrict(x, midPoint))
                                            {
                                                //fail!
                                                badDetour = true;
                                                break;
                                            }                                            
                                        }
                                        // The vertical leg stays on one side of the Y centre line,
                                        // so this obstacle passes; otherwise the strict padding
                                        // test decides.
                                        if ((leftDiagonal && isLeft) || (!leftDiagonal && !isLeft))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            if (!IsInPaddingRegionStrict(x, midPoint))
                                            {
                                                //fail!
                                                badDetour = true;
                                                break;
                                            }                                            
                                        }
                                    }
                                    else
                                    {
                                        // A bend inside an obstacle always fails when relaxed
                                        // projection is off.
                                        badDetour = true;
                                        break;
                                    }
                                }
                            }
                        }
                    } 
                    //we always ignore the case when s and e are the same index, because we combine splitter obstacles based on which we determined the index of edge mid points are overlapping
                    if (!m_tryRelaxedProjection && s.ObsId == e.ObsId)
                    {
                        badDetour = true;
                    }
                    if (!badDetour)
                    {
                        // Per-leg end checks: the vertical leg with e and e's obstacle, then the
                        // horizontal leg with s and s's obstacle. The || skips the second call
                        // once the first reports bad.
                        badDetour = badDetour || CheckSanityTrivialRouteOneEnd(tmp, e, e2Obs);
                        badDetour = badDetour || CheckSanityTrivialRouteOneEnd(tmp2, s, eObs);
                    }
                     
                    if (!badDetour)
                    {
                        // The bent path is accepted as the final route.
                        m_finalRoutes.Add(tempPath);
                        return true;
                    }

                }
                // Restores the caller's order so case 2 starts from the original s and e.
                if (switched1)
                {
                    tmpVertex = s;
                    s = e;
                    e = tmpVertex;

                    switched1 = false;
                }
            }
            // Drops any legs left by case 1.
            tempPath.Clear();

            //easy route case 2. now we flip the edges.
            if (NoObstaclesManhattan(s, e, ref verticalBlockage, ref horizontalBlockage,1, ref firstBlockingObsId, true, containingObsIdSet))
            {
                CyVertex tmpVertex = new CyVertex();
                //redundant code alert.
                bool switched2 = false;
                // Orders the terminals so s has the smaller or equal X; switched2 plays the same
                // role as switched1.
                if (e.X < s.X)
                {
                    tmpVertex = s;
                    s = e;
                    e = tmpVertex;

                    switched2 = true;
                }

                // Looked up after the swap: eObs is s's obstacle and e2Obs is e's.
                CyRectangularObstacle eObs = s.ObsId != -1 ? (CyRectangularObstacle)m_obsIdToObstacleMap[s.ObsId] : null;
                CyRectangularObstacle e2Obs = e.ObsId != -1 ? (CyRectangularObstacle)m_obsIdToObstacleMap[e.ObsId] : null;

                AdjustContainerObstacle(allSoft1, allSoft2, s, e, ref eObs, ref e2Obs, pairIndex);
                // Bend at (s.X, e.Y): the route runs vertically from s, then horizontally to e.
                // Example: s = (10,20) and e = (50,80) give midPoint (10,80), tmp (10,20)-(10,80)
                // and tmp2 (10,80)-(50,80).
                CyVertex midPoint = new CyVertex((int)s.X, (int)e.Y);
                CyEdge tmp = new CyEdge(new CyVertex((int)s.X, (int)s.Y), new CyVertex((int)s.X, (int)e.Y));
                CyEdge tmp2 = new CyEdge(new CyVertex((int)s.X, (int)e.Y), new CyVertex((int)e.X, (int)e.Y));

                // Zero-length legs are dropped as in case 1, so aligned terminals give a single
                // edge.
                int zeroDistCount = 0;
                if (tmp.From().X != tmp.To().X || tmp.From().Y != tmp.To().Y)
                {
                    zeroDistCount++;
                    tempPath.Add(tmp);
                }
                if (tmp2.From().X != tmp2.To().X || tmp2.From().Y != tmp2.To().Y)
                {
                    zeroDistCount++;
                    tempPath.Add(tmp2);
                }
                // Coinciding terminals keep tmp so tempPath has one edge.
                if (zeroDistCount == 0)
                {
                    tempPath.Add(tmp);
                }

                if (tempPath.Count == 1)
                {
                    bool badEndPoints = false;
                    // Same mutual-containment test as in case 1, on the X-ordered terminals.
                    bool checkedStartOutOfTwo = DoTrivialRoute(s, e);
                    if (checkedStartOutOfTwo)
                    {
                        if (m_tryRelaxedProjection)
                        {
                            // Success of TrivialRoute returns without adding tempPath; failure
                            // falls through with badEndPoints false.
                            if (TrivialRoute(s, e, null, null))
                            {
                                return true;
                            }
                        }
                        else if (m_obsIdForStarts[pairIndex].Count != 1 || m_obsIdForEnds[pairIndex].Count != 1)
                        {
                            // Unequal start and end obstacle counts reject, unless both lists hold
                            // exactly one id.
                            if (m_obsIdForStarts[pairIndex].Count != m_obsIdForEnds[pairIndex].Count)
                            {
                                //a bad situation that could cause horrible situations.
                                badEndPoints = true;
                            }
                        }

                    }
                    else
                    {
                        if (!switched2)
                        {
                            // true while s and e are unswapped in this case.
                            badEndPoints = CheckSanityTrivialRoute(true, pairIndex, tempPath, s, e, eObs, e2Obs);
                        }
                        else
                        {
                            badEndPoints = CheckSanityTrivialRoute(false, pairIndex, tempPath, s, e, eObs, e2Obs);
                        }
                    }
                    if (!badEndPoints)
                    {
                        // The straight path becomes the final route.
                        m_finalRoutes.Add(tempPath);
                        return true;
                    }
                }
                if (tempPath.Count == 2)
                {
                    bool badDetour = false;
                    if (!m_combineSplitObs)
                    {
                        // The same over-three-ids rejection as in case 1.
                        if (m_obsIdForStarts[pairIndex].Count > 3 || m_obsIdForEnds[pairIndex].Count > 3)
                        {
                            badDetour = true;
                        }
                    }
                    if (!badDetour)
                    {
                        foreach (CyRectangularObstacle x in m_rectangularObstacleSet)
                        {
                            // Inclusive bounding-box filter on the bend point.
                            if (x.GetVertex(CyVertexLocation.TOPRIGHT).X >= midPoint.X && x.GetVertex(CyVertexLocation.TOPLEFT).X <= midPoint.X && x.GetVertex(CyVertexLocation.TOPLEFT).Y <= midPoint.Y && x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y >= midPoint.Y)
                            {
                                if (IsPointFullyContainedInRectangle(x, midPoint))
                                {

                                    if (m_tryRelaxedProjection)
                                    {
                                        // Outside the padding region, the containing obstacle
                                        // rejects the bend.
                                        if (!IsInPaddingRegion(x, midPoint))
                                        {
                                            //don't care if it is splitter obstacle 
                                            badDetour = true;
                                            break;
                                        }
                                        //if it is within an obstacle. see if it crosses the diagonal
                                        bool aboveDiagonal = midPoint.X - x.GetVertex( CyVertexLocation.TOPLEFT).X <= x.GetVertex(CyVertexLocation.TOPRIGHT).X - midPoint.X;
                                        // Same nearest-half flags for midPoint as in case 1.
                                        bool leftDiagonal = midPoint.Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y <= x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - midPoint.Y;

                                        CyVertex terminalOnOppEdge = new CyVertex();
                                        // Here tempPath[1] is the horizontal leg starting at
                                        // midPoint, so its To end, e, is taken.
                                        if (tempPath[1].From().X == midPoint.X && tempPath[1].From().Y == midPoint.Y)
                                        {
                                            terminalOnOppEdge = tempPath[1].To();
                                        }
                                        else
                                        {
                                            terminalOnOppEdge = tempPath[1].From();
                                        }

                                        CyVertex terminalOnTerminalEdge = new CyVertex();
                                        // Here tempPath[0] is the vertical leg starting at s, so
                                        // its From end, s, is taken.
                                        if (tempPath[0].From().X == midPoint.X && tempPath[0].From().Y == midPoint.Y)
                                        {
                                            terminalOnTerminalEdge = tempPath[0].To();
                                        }
                                        else
                                        {
                                            terminalOnTerminalEdge = tempPath[0].From();
                                        }

                                        bool isAbove = terminalOnOppEdge.X - x.GetVertex(CyVertexLocation.TOPLEFT).X <= x.GetVertex(CyVertexLocation.TOPRIGHT).X - terminalOnOppEdge.X;
                                        // Both half-tests again compare a terminal with midPoint
                                        // along the axis of that terminal's leg.
                                        bool isLeft = terminalOnTerminalEdge.Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y <= x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - terminalOnTerminalEdge.Y;

                                        bool isOppEdgeOk = (aboveDiagonal && isAbove) || (!aboveDiagonal && !isAbove);

                                        bool isTerminalOk = (leftDiagonal && isLeft) || (!leftDiagonal && !isLeft);
                                        //check if terminal is on anyone of the edge. there must be a better way of doing this.
                                        bool okEndpoints = false;
                                        // The side code picks which half-test excuses x, as in
                                        // case 1.
                                        int whichSide = isTerminalOnVerticalSide(s, e, x);
                                        if (whichSide == -1)
                                        {
                                            //only potential problem is that the terminals are on the edge of the other obstacle.
                                            //and now the space between the obstacle and the edge is too small.
                                            okEndpoints = false;
                                        }
                                        else if (whichSide == 1)
                                        {
                                            okEndpoints = isOppEdgeOk;
                                        }
                                        else if (whichSide == 0)
                                        {
                                            okEndpoints = isTerminalOk;
                                        }
                                        // Excused obstacle: next one.
                                        if (okEndpoints)
                                        {
                                            continue;
                                        }
                                        // A crossed X centre line needs the strict padding region.
                                        if (((aboveDiagonal && !isAbove) || (!aboveDiagonal && isAbove)))
                                        {
                                            if (!IsInPaddingRegionStrict(x, midPoint))
                                            {
                                                //fail!
                                                badDetour = true;
                                                break;
                                            }                                            
                                        }
                                        // Same Y half: next obstacle; otherwise the strict padding
                                        // test decides.
                                        if ((leftDiagonal && isLeft) || (!leftDiagonal && !isLeft))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            if (!IsInPaddingRegionStrict(x, midPoint))
                                            {
                                                //fail!
                                                badDetour = true;
                                                break;
                                            }                                            
                                        }
                                    }
                                    else
                                    {
                                        // Non-relaxed mode rejects any contained bend.
                                        badDetour = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                        
                    // Without relaxed projection, terminals on the same obstacle never take a bend
                    // route.
                    if (!m_tryRelaxedProjection && s.ObsId == e.ObsId)
                    {
                        badDetour = true;
                    }
                    if (!badDetour)
                    {
                        // The vertical leg is checked with s and s's obstacle, and the horizontal
                        // leg with e and e's obstacle.
                        badDetour = badDetour || CheckSanityTrivialRouteOneEnd(tmp, s, eObs);
                        badDetour = badDetour || CheckSanityTrivialRouteOneEnd(tmp2, e, e2Obs);
                    }
                    if (!badDetour)
                    {
                        // The bent path is accepted as the final route.
                        m_finalRoutes.Add(tempPath);

                        return true;
                    }

                }
                // Restores the caller's order before case 3.
                if (switched2)
                {
                    tmpVertex = s;
                    s = e;
                    e = tmpVertex;

                    switched2 = false;
                }
                //s and e are indeed the edge mid points
            }
            // Drops any legs left by case 2.
            tempPath.Clear();

            // Entered only when the terminals' X order and Y order are opposite. Example: s =
            // (50,10) and e = (10,40), where 10 <= 50 and 10 <= 40.
            if ((e.X <= s.X && s.Y <= e.Y) || (s.X <= e.X && e.Y <= s.Y))
            {
                CyVertex tmpVertex = new CyVertex();
                //redundant code alert.
                if (e.X < s.X)
                {
                    // Makes s the terminal with the smaller X. Continuing the example, s = (10,40)
                    // and e = (50,10).
                    tmpVertex = s;
                    s = e;
                    e = tmpVertex;
                }

                //so on the top obstacle, on the SOUTH edge.
                CyVertex midPoint = new CyVertex((int)e.X, (int)s.Y);
                // Each leg is tested separately in mode 0, s to the bend and then e to the bend;
                // both must be free.
                if (NoObstaclesManhattan(s, midPoint, ref verticalBlockage, ref horizontalBlockage, 0, ref firstBlockingObsId, true, containingObsIdSet))
                {
                    if (NoObstaclesManhattan(e, midPoint, ref verticalBlockage, ref horizontalBlockage, 0, ref firstBlockingObsId, true, containingObsIdSet))
                    {
                        // AdjustContainerObstacle is not applied here, so both terminals' own
                        // obstacles take part in the end checks below.
                        CyRectangularObstacle sOutside = (CyRectangularObstacle)m_obsIdToObstacleMap[s.ObsId];
                        CyRectangularObstacle e2Outside = (CyRectangularObstacle)m_obsIdToObstacleMap[e.ObsId];

                        // Continuing the example: tmp is (50,10)-(50,40) and tmp2 is
                        // (10,40)-(50,40).
                        CyEdge tmp = new CyEdge(new CyVertex((int)e.X, (int)e.Y), new CyVertex((int)e.X, (int)s.Y));
                        CyEdge tmp2 = new CyEdge(new CyVertex((int)s.X, (int)s.Y), new CyVertex((int)e.X, (int)s.Y));

                        int zeroDistCount = 0;
                        if (tmp.From().X != tmp.To().X || tmp.From().Y != tmp.To().Y)
                        {
                            zeroDistCount++;
                            tempPath.Add(tmp);
                        }
                        if (tmp2.From().X != tmp2.To().X || tmp2.From().Y != tmp2.To().Y)
                        {
                            zeroDistCount++;
                            tempPath.Add(tmp2);
                        }
                        // Coinciding terminals keep tmp, giving a one-edge path.
                        if (zeroDistCount == 0)
                        {
                            tempPath.Add(tmp);
                        }

                        // Only a bent path is handled here; a one-edge path falls through to
                        // return false.
                        if (tempPath.Count == 2)
                        {
                            bool badDetour = false;
                            if (!m_combineSplitObs)
                            {
                                // The same over-three-ids rejection without m_combineSplitObs.
                                if (m_obsIdForStarts[pairIndex].Count > 3 || m_obsIdForEnds[pairIndex].Count > 3)
                                {
                                    badDetour = true;
                                }
                            }
                            if (!badDetour)
                            {
                                foreach (CyRectangularObstacle x in m_rectangularObstacleSet)
                                {
                                    // Inclusive bounding-box filter on the bend point.
                                    if (x.GetVertex(CyVertexLocation.TOPRIGHT).X >= midPoint.X && x.GetVertex(CyVertexLocation.TOPLEFT).X <= midPoint.X && x.GetVertex(CyVertexLocation.TOPLEFT).Y <= midPoint.Y && x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y >= midPoint.Y)
                                    {

                                        if (IsPointFullyContainedInRectangle(x, midPoint))
                                        {
                                            if (m_tryRelaxedProjection)
                                            {
                                                // Outside the padding region, the containing
                                                // obstacle rejects the bend.
                                                if (!IsInPaddingRegion(x, midPoint))
                                                {
                                                    //don't care if it is splitter obstacle 
                                                    badDetour = true;
                                                    break;
                                                }
                                                //if it is within an obstacle. see if it crosses the diagonal
                                                bool aboveDiagonal = midPoint.X - x.GetVertex( CyVertexLocation.TOPLEFT).X <= x.GetVertex(CyVertexLocation.TOPRIGHT).X - midPoint.X;
                                                // Nearest-half flags for the bend point, as in the
                                                // earlier cases.
                                                bool leftDiagonal = midPoint.Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y <= x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - midPoint.Y;

                                                CyVertex terminalOnOppEdge = new CyVertex();
                                                // tempPath[1] is tmp2, which starts at s, so s is
                                                // taken as its far end.
                                                if (tempPath[1].From().X == midPoint.X && tempPath[1].From().Y == midPoint.Y)
                                                {
                                                    terminalOnOppEdge = tempPath[1].To();
                                                }
                                                else
                                                {
                                                    terminalOnOppEdge = tempPath[1].From();
                                                }

                                                CyVertex terminalOnTerminalEdge = new CyVertex();
                                                // tempPath[0] is tmp, which starts at e, so e is
                                                // taken as its far end.
                                                if (tempPath[0].From().X == midPoint.X && tempPath[0].From().Y == midPoint.Y)
                                                {
                                                    terminalOnTerminalEdge = tempPath[0].To();
                                                }
                                                else
                                                {
                                                    terminalOnTerminalEdge = tempPath[0].From();
                                                }

                                                bool isAbove = terminalOnOppEdge.X - x.GetVertex(CyVertexLocation.TOPLEFT).X <= x.GetVertex(CyVertexLocation.TOPRIGHT).X - terminalOnOppEdge.X;
                                                bool isLeft = terminalOnTerminalEdge.Y - x.GetVertex(CyVertexLocation.TOPLEFT).Y <= x.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - terminalOnTerminalEdge.Y;

                                                bool isOppEdgeOk = (aboveDiagonal && isAbove) || (!aboveDiagonal && !isAbove);

                                                bool isTerminalOk = (leftDiagonal && isLeft) || (!leftDiagonal && !isLeft);
                                                //check if terminal is on anyone of the edge. there must be a better way of doing this.
                                                bool okEndpoints = false;
                                                // The side code decides which half-test excuses x.
                                                int whichSide = isTerminalOnVerticalSide(s, e, x);
                                                if (whichSide == -1)
                                                {
                                                    //only potential problem is that the terminals are on the edge of the other obstacle.
                                                    //and now the space between the obstacle and the edge is too small.
                                                    okEndpoints = false;
                                                }
                                                else if (whichSide == 1)
                                                {
                                                    okEndpoints = isOppEdgeOk;
                                                }
                                                else if (whichSide == 0)
                                                {
                                                    okEndpoints = isTerminalOk;
                                                }
                                                // Excused obstacle: next one.
                                                if (okEndpoints)
                                                {
                                                    continue;
                                                }

                                                // A crossed X centre line needs the strict padding
                                                // region.
                                                if (((aboveDiagonal && !isAbove) || (!aboveDiagonal && isAbove)))
                                                {
                                                    if (!IsInPaddingRegionStrict(x, midPoint))
                                                    {
                                                        //fail!
                                                        badDetour = true;
                                                        break;
                                                    }                                                    
                                                }
                                                // Same Y half: next obstacle; otherwise the strict
                                                // padding test decides.
                                                if ((leftDiagonal && isLeft) || (!leftDiagonal && !isLeft))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    if (!IsInPaddingRegionStrict(x, midPoint))
                                                    {
                                                        //fail!
                                                        badDetour = true;
                                                        break;
                                                    }                                                    
                                                }
                                            }
                                            else
                                            {
                                                // Non-relaxed mode rejects any contained bend.
                                                badDetour = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                                
                            // Without relaxed projection, terminals on the same obstacle are
                            // rejected.
                            if (!m_tryRelaxedProjection && s.ObsId == e.ObsId)
                            {
                                badDetour = true;
                            }
                            if (!badDetour)
                            {
                                // The vertical leg is checked against e's obstacle and the
                                // horizontal leg against s's, with both obstacles taken straight
                                // from the map.
                                badDetour = badDetour || CheckSanityTrivialRouteOneEnd(tmp, e, e2Outside);
                                badDetour = badDetour || CheckSanityTrivialRouteOneEnd(tmp2, s, sOutside);
                            }
                            if (!badDetour)
                            {
                                // The bent path is accepted as the final route.
                                m_finalRoutes.Add(tempPath);

                                return true;
                            }
                        }
                    }
                }
            }
            // None of the three cases produced an acceptable path.
            return false;
        }
    }
}

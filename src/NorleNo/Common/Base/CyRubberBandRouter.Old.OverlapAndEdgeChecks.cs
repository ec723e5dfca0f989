/*
 * Geometry checks for the rubber-band router over rectangular obstacles whose Y grows downward, so
 * TOPLEFT.Y is the smallest Y and "up" decreases Y. Terminal projection, corner-based overlap
 * tests and a directional walk out of obstacles all read m_rectangularObstacleSet,
 * m_obsIdToObstacleMap and the separation m_soft_sep. CheckConsistency first calls AddEdges, which
 * splits each cover-graph edge into a vertical piece filed by X and a horizontal piece filed by Y.
 * It then merges pieces that overlap, adds the start and end shift edges, and passes every
 * terminal edge to FinalObstacleAvoidanceCheckOk. Per-connection data is read through pairIndex,
 * and failure is reported by returning false rather than throwing.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// description: CyRubberBandRouter computes connections between modules and wire them together in a rubberband-style manner
    /// </summary>
    public partial class CyRubberBandRouter : IDisposable
    {
        /// <summary>
        /// Projects the terminal at the given index onto its obstacle boundary.
        ///  - A free vertex (not inside any obstacle) is added unchanged to the projected list
        /// </summary>
        private bool ProjectTerminalsOntoBoundary(int pairIndex, ref List<CyVertex> sL, ref List<CyVertex> eL, ref List<CyVertex> psL, ref List<CyVertex> peL, int index, bool isStart)
        {
            // Only the last element of both sL and eL can be projected. If index points anywhere
            // else, the method returns false and neither projected list is touched.
            if (sL.Count - 1 != index || eL.Count - 1 != index)              // this can occur after once shifting and after projecting terminals - cannot handle this case right now
                return false;

            int oId = -1;
            CyVertex checkMe = new CyVertex(0, 0);
            if (isStart) 
                checkMe = sL[index];
            else
                checkMe = eL[index];
            // ObsId -1 marks a vertex that lies in no obstacle. Any other value is the id of the
            // obstacle the terminal must be projected out of.
            oId = checkMe.ObsId;


            if (oId == -1)     // free vertex
            {
                // Only the projected list for the side chosen by isStart grows, by exactly one
                // vertex; the other projected list is left as it was.
                if (isStart)
                    psL.Add(sL[index]);
                else
                    peL.Add(eL[index]);

                return true;
            }

            // A terminal inside an obstacle is handed to ProjectTerminalsOntoBoundaryNonTrivial
            // with the same lists, and that call alone decides the result.
            return ProjectTerminalsOntoBoundaryNonTrivial(checkMe, pairIndex, ref sL, ref eL, ref psL, ref peL, index, isStart);
        }       

        /// <summary>
        /// Reports overlap when any of the four corners of one rectangle passes
        /// IsPointContainedInRectangle for the other. It tests o1's corners in o2 first, then o2's
        /// corners in o1, and returns at the first hit. Only corners are tested, so a true result
        /// needs at least one corner of one rectangle to fall in the other. FindPointOutsideBox
        /// uses it to count the hard obstacles touching the current vertex's obstacle.
        /// </summary>
        private bool IsOverLapping(CyRectangularObstacle o1, CyRectangularObstacle o2)
        {
            if (IsPointContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.TOPLEFT)))
                return true;
            if (IsPointContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.BOTTOMLEFT)))
                return true;
            if (IsPointContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.TOPRIGHT)))
                return true;
            if (IsPointContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
                return true;

            // check for reverse
            if (IsPointContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.TOPLEFT)))
                return true;
            if (IsPointContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.BOTTOMLEFT)))
                return true;
            if (IsPointContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.TOPRIGHT)))
                return true;
            if (IsPointContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
                return true;


            return false;
        }


        /// <summary>
        /// Counts o1's corners inside o2 and o2's corners inside o1 separately with
        /// IsPointContainedInRectangle, and returns true when either count reaches two. For
        /// example, it is true when o1's two right corners sit in o2. The two counts are never
        /// added, so a diagonal overlap with one corner of each inside the other gives 1 and 1 and
        /// returns false.
        /// </summary>
        private bool IsAtLeastTwoCornersJustOverLapping(CyRectangularObstacle o1, CyRectangularObstacle o2)
        {
            int cornersOfOneInsideOther = 0;
            int cornersOfOtherInsideOne = 0;

            if (IsPointContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.TOPLEFT)))
                cornersOfOneInsideOther++;
            if (IsPointContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.BOTTOMLEFT)))
                cornersOfOneInsideOther++;
            if (IsPointContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.TOPRIGHT)))
                cornersOfOneInsideOther++;
            if (IsPointContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
                cornersOfOneInsideOther++;


            if (IsPointContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.TOPLEFT)))
                cornersOfOtherInsideOne++;
            if (IsPointContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.BOTTOMLEFT)))
                cornersOfOtherInsideOne++;
            if (IsPointContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.TOPRIGHT)))
                cornersOfOtherInsideOne++;
            if (IsPointContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
                cornersOfOtherInsideOne++;

            if (cornersOfOneInsideOther >= 2)
                return true;
            if (cornersOfOtherInsideOne >= 2)
                return true;

            return false;
        }


        /// <summary>
        /// Uses the same two-corner rule as IsAtLeastTwoCornersJustOverLapping, but each corner
        /// must pass IsPointFullyContainedInRectangle. FindPointOutsideBox uses it to let its walk
        /// pass through a hard obstacle that shares at least two such corners with the current
        /// vertex's obstacle.
        /// </summary>
        private bool IsAtLeastTwoCornersOverLapping(CyRectangularObstacle o1, CyRectangularObstacle o2)
        {
            int cornersOfOneInsideOther = 0;
            int cornersOfOtherInsideOne = 0;

            if (IsPointFullyContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.TOPLEFT)))
                cornersOfOneInsideOther++;
            if (IsPointFullyContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.BOTTOMLEFT)))
                cornersOfOneInsideOther++;
            if (IsPointFullyContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.TOPRIGHT)))
                cornersOfOneInsideOther++;
            if (IsPointFullyContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
                cornersOfOneInsideOther++;

            if (IsPointFullyContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.TOPLEFT)))
                cornersOfOtherInsideOne++;
            if (IsPointFullyContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.BOTTOMLEFT)))
                cornersOfOtherInsideOne++;
            if (IsPointFullyContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.TOPRIGHT)))
                cornersOfOtherInsideOne++;
            if (IsPointFullyContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
                cornersOfOtherInsideOne++;

            if (cornersOfOneInsideOther >= 2)
                return true;
            if (cornersOfOtherInsideOne >= 2)
                return true;

            return false;
        }

        /// <summary>
        /// Like IsAtLeastTwoCornersOverLapping, but a single corner inside the other rectangle can
        /// also count. It counts when that corner lies at least 2 * m_soft_sep from one of the other
        /// rectangle's sides.
        /// </summary>
        private bool IsAtLeastTwoCornersOverLappingRelaxed(CyRectangularObstacle o1, CyRectangularObstacle o2)
        {
            int cornersOfOneInsideOther = 0;
            int cornersOfOtherInsideOne = 0;

            // Each of these keeps the last corner found inside the other rectangle, and later hits
            // overwrite earlier ones. That only matters when the count is exactly one, which is
            // the only case in which the stored corner is read.
            CyVertex insideCornerOfOne = new CyVertex();
            CyVertex insideCornerOfOther = new CyVertex();

            if (IsPointFullyContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.TOPLEFT)))
            {
                cornersOfOneInsideOther++;
                insideCornerOfOne = o1.GetVertex(CyVertexLocation.TOPLEFT);
            }
            if (IsPointFullyContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.BOTTOMLEFT)))
            {
                cornersOfOneInsideOther++;
                insideCornerOfOne = o1.GetVertex(CyVertexLocation.BOTTOMLEFT);
            }
            if (IsPointFullyContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.TOPRIGHT)))
            {
                cornersOfOneInsideOther++;
                insideCornerOfOne = o1.GetVertex(CyVertexLocation.TOPRIGHT);
            }
            if (IsPointFullyContainedInRectangle(o2, o1.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
            {
                cornersOfOneInsideOther++;
                insideCornerOfOne = o1.GetVertex(CyVertexLocation.BOTTOMRIGHT);
            }

            if (IsPointFullyContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.TOPLEFT)))
            {
                cornersOfOtherInsideOne++;
                insideCornerOfOther = o2.GetVertex(CyVertexLocation.TOPLEFT);
            }
            if (IsPointFullyContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.BOTTOMLEFT)))
            {
                cornersOfOtherInsideOne++;
                insideCornerOfOther = o2.GetVertex(CyVertexLocation.BOTTOMLEFT);
            }
            if (IsPointFullyContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.TOPRIGHT)))
            {
                cornersOfOtherInsideOne++;
                insideCornerOfOther = o2.GetVertex(CyVertexLocation.TOPRIGHT);
            }
            if (IsPointFullyContainedInRectangle(o1, o2.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
            {
                cornersOfOtherInsideOne++;
                insideCornerOfOther = o2.GetVertex(CyVertexLocation.BOTTOMRIGHT);
            }

            // Two or more contained corners on either side return true exactly as in
            // IsAtLeastTwoCornersOverLapping, before the single-corner relaxation is tried.
            if (cornersOfOneInsideOther >= 2)
                return true;
            if (cornersOfOtherInsideOne >= 2)
                return true;

            // The corner is measured against the sides of the rectangle that contains it. For
            // example, with m_soft_sep = 5 and o2 spanning X 0..20, a corner of o1 at X 12 inside
            // o2 is 12 from the left side, which is at least 10, so this returns true.
            if (cornersOfOneInsideOther == 1)
            {
                // The four tests measure the corner's distance from o2's left, right, top and
                // bottom sides. Any one of them reaching 2 * m_soft_sep is enough, so a corner
                // that is deep inside along only one axis still counts.
                if (insideCornerOfOne.X - o2.GetVertex(CyVertexLocation.TOPLEFT).X >= 2 * m_soft_sep)
                    return true;
                if (o2.GetVertex(CyVertexLocation.TOPRIGHT).X - insideCornerOfOne.X >= 2 * m_soft_sep)
                    return true;
                if (insideCornerOfOne.Y - o2.GetVertex(CyVertexLocation.TOPLEFT).Y >= 2 * m_soft_sep)
                    return true;
                if (o2.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - insideCornerOfOne.Y >= 2 * m_soft_sep)
                    return true;
            }

            // This is the mirror case: a single corner of o2 inside o1 is measured against o1's
            // sides. When each rectangle holds one corner of the other, both checks get their
            // chance before false is returned.
            if (cornersOfOtherInsideOne == 1)
            {
                if (insideCornerOfOther.X - o1.GetVertex(CyVertexLocation.TOPLEFT).X >= 2 * m_soft_sep)
                    return true;
                if (o1.GetVertex(CyVertexLocation.TOPRIGHT).X - insideCornerOfOther.X >= 2 * m_soft_sep)
                    return true;
                if (insideCornerOfOther.Y - o1.GetVertex(CyVertexLocation.TOPLEFT).Y >= 2 * m_soft_sep)
                    return true;
                if (o1.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - insideCornerOfOther.Y >= 2 * m_soft_sep)
                    return true;
            }


            return false;
        }





        /// <summary>
        /// description: find a point outside the obstacles by moving from the current vertex in the given direction
        /// </summary>
        private bool FindPointOutsideBox(ref CyVertex finalVertex, CyVertex currentVertex, int direction, bool truelyOutside, int poff, bool contForOverlaps)
        {
            // initialize
            finalVertex.X = currentVertex.X;
            finalVertex.Y = currentVertex.Y;

            // insideObstacle stays -1 unless the start point lies in the vertex's own obstacle or
            // in a soft obstacle; hard obstacles only set hardEncounter. A value of -1 after the
            // scan means the start point is returned as it is.
            int insideObstacle = -1;

            bool hardEncounter = false;
            bool sameObstacle = false;
            // A point counts as inside only if both the coordinate-range test and
            // IsPointContainedInRectangle pass. The scan stops at the first own or soft obstacle
            // in m_rectangularObstacleSet order, so a hard obstacle listed after it never sets
            // hardEncounter.
            foreach (CyRectangularObstacle o in m_rectangularObstacleSet)
            {
                if (finalVertex.X >= o.GetVertex(CyVertexLocation.TOPLEFT).X && finalVertex.X <= o.GetVertex(CyVertexLocation.TOPRIGHT).X
                        && finalVertex.Y >= o.GetVertex(CyVertexLocation.TOPLEFT).Y && finalVertex.Y <= o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y
                        && this.IsPointContainedInRectangle(o, finalVertex))
                {
                    // Finding the point inside its own obstacle sets sameObstacle. That exempts it
                    // from the hard-obstacle rejection below, even when truelyOutside is false.
                    if (o.getId() == currentVertex.ObsId)
                    {
                        insideObstacle = o.getId();
                        sameObstacle = true;
                        break;
                    }
                    if (o.IsHardObs())
                        hardEncounter = true;
                    else
                    {
                        insideObstacle = o.getId();
                        break;
                    }
                }
            }

            if (!truelyOutside && !sameObstacle)   // Case 1: GOAL is outside an hard obstacle and finalVertex is contained in that particular hard obstacle. Then reject this location (try new point from this vertex onwards)
            {
                if (hardEncounter)          // Cannot find better location
                    return false;
            }

            // tmpO is the obstacle the current vertex belongs to, looked up by its ObsId. The
            // overlap tests below compare other hard obstacles against it.
            CyRectangularObstacle tmpO = (CyRectangularObstacle)(m_obsIdToObstacleMap[currentVertex.ObsId]);
            bool ok = false;

            // determine whether estimated vertex is overlapping with another obstacle (hard or soft)
            if (contForOverlaps && tmpO.IsHardObs())          // if trueily outside, we have already fixed it. otherwise this same check will reset locations to their original positions
            {
                // count how many obstacles overlapp with the current obs
                int overlapCount = 0;
                // Counting stops once the total passes 2, and ok is set only when exactly two
                // other hard obstacles overlap tmpO. ok is read only in the hard-obstacle case of
                // the walk below.
                foreach (CyRectangularObstacle p in m_rectangularObstacleSet)
                {
                    if (p.IsHardObs() && (p.getId() != tmpO.getId()))
                    {
                        if (IsOverLapping(p, tmpO))       // OVERLAP CALC
                        {
                            overlapCount++;
                        }
                        if (overlapCount > 2)    // SHIFT AFTER ROUTING ASSUME THAT THERE ARE NO 3 OBSTACLES OVERLAPPING AT A POINT
                            break;
                    }
                }
                if (overlapCount == 2)
                    ok = true;
            }

            // already an outside point - EXTRA CHECK FOR OVERLAPS
            if (insideObstacle == -1)
                return true;


            // search once more to see if you find something appropriate (allow free, soft and same obstacles)...
            bool foundOutside = false;
            // overlappingObstacles is a single counter shared by the hard-overlap and colinear
            // cases across every step. Once it passes search_distance, which equals m_soft_sep,
            // the walk gives up; with m_soft_sep = 5, the sixth tolerated step returns false.
            int overlappingObstacles = 0;
            int search_distance = m_soft_sep;
            int stepCount = 0;
            while (!foundOutside)
            {
                // The first step jumps 1 + poff and each later step moves by 1. For example,
                // direction 1 from X 10 with poff 3 tries X 14, then 15, 16 and so on until a
                // point is accepted.
                stepCount++;

                // Direction codes are 0 left, 1 right, 3 up (Y decreases) and 4 down. Any other
                // value, 2 included, returns false while finalVertex still equals currentVertex.
                switch (direction)
                {

                    case 0:     // left
                        if (stepCount == 1)
                            finalVertex.X = finalVertex.X - 1 - poff;
                        else
                            finalVertex.X = finalVertex.X - 1;
                        break;

                    case 1:     // right
                        if (stepCount == 1)
                            finalVertex.X = finalVertex.X + 1 + poff;
                        else
                            finalVertex.X = finalVertex.X + 1;
                        break;

                    case 3:     // up
                        if (stepCount == 1)
                            finalVertex.Y = finalVertex.Y - 1 - poff;
                        else
                            finalVertex.Y = finalVertex.Y - 1;
                        break;

                    case 4:     // down
                        if (stepCount == 1)
                            finalVertex.Y = finalVertex.Y + 1 + poff;
                        else
                            finalVertex.Y = finalVertex.Y + 1;
                        break;

                    default:
                        return false;
                }

                // Each step rescans every obstacle from scratch. The point is accepted only if
                // insideObstacle is still -1 when that scan ends.
                insideObstacle = -1;

                foreach (CyRectangularObstacle o in m_rectangularObstacleSet)
                {
                    if (o.GetVertex(CyVertexLocation.TOPLEFT).X <= finalVertex.X && finalVertex.X <= o.GetVertex(CyVertexLocation.TOPRIGHT).X
                            && o.GetVertex(CyVertexLocation.TOPLEFT).Y <= finalVertex.Y && finalVertex.Y <= o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y
                            && this.IsPointContainedInRectangle(o, finalVertex))
                    {
                        // Landing in any hard obstacle, the vertex's own included, ends the walk
                        // with false, with one exception. If contForOverlaps is set, tmpO is hard,
                        // ok holds and this obstacle shares at least two fully contained corners
                        // with tmpO, the step is tolerated. The break then leaves insideObstacle
                        // set, so the next step is taken.
                        if (o.IsHardObs())
                        {
                            insideObstacle = o.getId();

                            // check for atleast two overlapping corners
                            if (contForOverlaps && IsAtLeastTwoCornersOverLapping(o, tmpO) && tmpO.IsHardObs())
                            {
                                if (ok)
                                {
                                    overlappingObstacles++;
                                    if (overlappingObstacles <= search_distance)
                                        break;
                                    return false;
                                }
                            }
                            return false;
                        }
                        // For a non-hard obstacle, landing on one of its inset separation lines
                        // (BecomingColinear) is tolerated up to search_distance times, and the
                        // walk moves on. Otherwise, when truelyOutside is false, being inside a
                        // soft obstacle is accepted.
                        insideObstacle = o.getId();
                        CyRectangularObstacle p = o;

                        // check also for becoming colinear with obstacles
                        if (BecomingColinear(p, finalVertex))
                        {
                            overlappingObstacles++;
                            if (overlappingObstacles <= search_distance)
                                break;
                            return false;
                        }
                        else if (!truelyOutside)
                        {
                            // Resetting to -1 accepts the point unless a later obstacle in the
                            // same scan sets insideObstacle again. With truelyOutside set, the id
                            // stays and the walk keeps stepping until it clears every soft
                            // obstacle.
                            insideObstacle = -1;
                        }
                    }
                }
                if (insideObstacle == -1)
                {
                    foundOutside = true;
                }
            }
            if (!foundOutside)
                return false;
            return true;  
        }

        /// <summary>
        /// Tests whether v lies on lines set m_soft_sep inside the obstacle's sides. An obstacle
        /// exactly 2 * m_soft_sep wide takes the first branch, where both inset vertical lines meet
        /// at the centre. With m_soft_sep = 5, X 0..10 and Y 0..30, v = (5, 17) has X = left + 5
        /// within the Y span and returns true. Every other obstacle takes the second branch, which
        /// tests the inset horizontal lines at top + m_soft_sep and bottom - m_soft_sep within the
        /// X span.
        /// </summary>
        private bool BecomingColinear(CyRectangularObstacle o, CyVertex v)
        {
            if (o.GetVertex(CyVertexLocation.TOPRIGHT).X - o.GetVertex(CyVertexLocation.TOPLEFT).X == 2 * m_soft_sep)    // cover veritical sides
            {
                // The first two tests match v on an inset Y row, either on the left or right side
                // itself or on the inset vertical line. The third matches any Y within the
                // obstacle's span on the inset vertical line.
                if (v.Y == o.GetVertex(CyVertexLocation.TOPLEFT).Y + m_soft_sep || v.Y == o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - m_soft_sep)
                {
                    if (v.X == o.GetVertex(CyVertexLocation.TOPLEFT).X || v.X == o.GetVertex(CyVertexLocation.TOPRIGHT).X)
                    {
                        return true;
                    }
                }
                if (v.Y == o.GetVertex(CyVertexLocation.TOPLEFT).Y + m_soft_sep || v.Y == o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - m_soft_sep)
                {
                    if (v.X == o.GetVertex(CyVertexLocation.TOPLEFT).X + m_soft_sep || v.X == o.GetVertex(CyVertexLocation.TOPRIGHT).X - m_soft_sep)
                        return true;
                }

                if (o.GetVertex(CyVertexLocation.TOPLEFT).Y <= v.Y && v.Y <= o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y)
                {
                    if (v.X == o.GetVertex(CyVertexLocation.TOPLEFT).X + m_soft_sep || v.X == o.GetVertex(CyVertexLocation.TOPRIGHT).X - m_soft_sep)
                        return true;
                }
            }
            else  // cover the horizontal sides
            {
                if (v.X == o.GetVertex(CyVertexLocation.TOPLEFT).X + m_soft_sep || v.X == o.GetVertex(CyVertexLocation.TOPRIGHT).X - m_soft_sep)
                {
                    if (v.Y == o.GetVertex(CyVertexLocation.TOPLEFT).Y && v.Y == o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y)
                        return true;
                }
                if (v.X == o.GetVertex(CyVertexLocation.TOPLEFT).X + m_soft_sep || v.X == o.GetVertex(CyVertexLocation.TOPRIGHT).X - m_soft_sep)
                {
                    if (v.Y == o.GetVertex(CyVertexLocation.TOPLEFT).Y + m_soft_sep && v.Y == o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - m_soft_sep)
                        return true;
                }

                if (o.GetVertex(CyVertexLocation.TOPLEFT).X <= v.X && v.X <= o.GetVertex(CyVertexLocation.TOPRIGHT).X)
                {
                    if (v.Y == o.GetVertex(CyVertexLocation.TOPLEFT).Y + m_soft_sep || v.Y == o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y - m_soft_sep)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Description: splits the cover-graph edges into vertical and horizontal segments and adds the terminal projection edges
        /// </summary>
        private bool AddEdges(ref SortedDictionary<int, List<CyEdge>> vertEdges, ref SortedDictionary<int, List<CyEdge>> horiEdges, ref SortedDictionary<CyVertex, List<CyEdge>> edgeSet, int pairIndex, ref List<CyEdge> projectionEdges)
        {
            #region ADD THE INPUT EDGES TO THIS MAP
            // Each edge becomes an L of one vertical and one horizontal piece. Vertical pieces go
            // into vertEdges under their X and horizontal pieces into horiEdges under their Y,
            // with a list created on first use. A straight edge yields one zero-length piece,
            // which CheckConsistency skips when it looks for shared endpoints.
            foreach (KeyValuePair<CyVertex, List<CyEdge>> a in edgeSet)
            {
                foreach (CyEdge ce in a.Value)
                {
                    // Attribute 1 places the vertical leg at the endpoint with the smaller X and
                    // the horizontal leg at the Y of the larger-X endpoint. For (2,8)-(6,3) this
                    // gives vertical (2,8)-(2,3) under X 2 and horizontal (2,3)-(6,3) under Y 3.
                    if (ce.GetManhattanAttribute() == 1)
                    {
                        CyVertex tmpLesser = (ce.From().X < ce.To().X ? ce.From() : ce.To());
                        CyVertex tmpGreater = (ce.From().X < ce.To().X ? ce.To() : ce.From());
                        CyEdge tE1 = new CyEdge(new CyVertex(tmpLesser.X, tmpLesser.Y), new CyVertex(tmpLesser.X, tmpGreater.Y));
                        CyEdge tE2 = new CyEdge(new CyVertex(tmpLesser.X, tmpGreater.Y), new CyVertex(tmpGreater.X, tmpGreater.Y));
                        if (!(tE1.From().X == tE1.To().X && tE2.From().Y == tE2.To().Y))
                            return false;
                        if (vertEdges.ContainsKey(tmpLesser.X))
                        {
                            vertEdges[tmpLesser.X].Add(tE1);
                        }
                        else
                        {
                            List<CyEdge> ll = new List<CyEdge>();
                            ll.Add(tE1);
                            vertEdges.Add(tmpLesser.X, ll);
                        }
                        if (horiEdges.ContainsKey(tmpGreater.Y))
                        {
                            horiEdges[tmpGreater.Y].Add(tE2);
                        }
                        else
                        {
                            List<CyEdge> ll = new List<CyEdge>();
                            ll.Add(tE2);
                            horiEdges.Add(tmpGreater.Y, ll);
                        }
                    }
                    else
                    {
                        // Any other attribute orders the endpoints by Y. The horizontal leg runs
                        // along the smaller Y and the vertical leg sits at the X of the larger-Y
                        // endpoint. For (2,8)-(6,3) this gives horizontal (6,3)-(2,3) under Y 3
                        // and vertical (2,3)-(2,8) under X 2.
                        CyVertex tmpLesser = (ce.From().Y < ce.To().Y ? ce.From() : ce.To());
                        CyVertex tmpGreater = (ce.From().Y < ce.To().Y ? ce.To() : ce.From());
                        CyEdge tE1 = new CyEdge(new CyVertex(tmpGreater.X, tmpLesser.Y), new CyVertex(tmpGreater.X, tmpGreater.Y));
                        CyEdge tE2 = new CyEdge(new CyVertex(tmpLesser.X, tmpLesser.Y), new CyVertex(tmpGreater.X, tmpLesser.Y));
                        if (!(tE1.From().X == tE1.To().X && tE2.From().Y == tE2.To().Y))
                            return false;
                        if (vertEdges.ContainsKey(tmpGreater.X))
                        {
                            vertEdges[tmpGreater.X].Add(tE1);
                        }
                        else
                        {
                            List<CyEdge> ll = new List<CyEdge>();
                            ll.Add(tE1);
                            vertEdges.Add(tmpGreater.X, ll);
                        }
                        if (horiEdges.ContainsKey(tmpLesser.Y))
                        {
                            horiEdges[tmpLesser.Y].Add(tE2);
                        }
                        else
                        {
                            List<CyEdge> ll = new List<CyEdge>();
                            ll.Add(tE2);
                            horiEdges.Add(tmpLesser.Y, ll);
                        }
                    }
                }
            }
            #endregion

            #region ADD CENTER PROJECTION EDGES ALSO
            CyVertex tmpPoint = m_startVertices[pairIndex];
            CyVertex tmpPoint2 = m_projectedStartVertices[pairIndex];

            // The first pass handles the start terminal and its projected copy, the second the end
            // terminal and its projected copy.
            for (int i = 0; i < 2; i++)                 // add both the projection edges
            {
                if (i == 0)
                {
                    tmpPoint = m_startVertices[pairIndex];
                    tmpPoint2 = m_projectedStartVertices[pairIndex];
                }
                else
                {
                    tmpPoint = m_endVertices[pairIndex];
                    tmpPoint2 = m_projectedEndVertices[pairIndex];
                }
                // A terminal equal to its projection adds nothing. Otherwise the edge always goes
                // into projectionEdges, but into vertEdges or horiEdges only when it is
                // axis-aligned, so a diagonal edge appears only in projectionEdges.
                if (tmpPoint.Equals(tmpPoint2))
                    continue;
                CyEdge pse = new CyEdge(tmpPoint, tmpPoint2);
                projectionEdges.Add(pse);

                if (tmpPoint.X == tmpPoint2.X)
                {
                    if (vertEdges.ContainsKey(tmpPoint.X))
                    {
                        vertEdges[tmpPoint.X].Add(pse);
                    }
                    else
                    {
                        List<CyEdge> ll = new List<CyEdge>();
                        ll.Add(pse);
                        vertEdges.Add(tmpPoint.X, ll);
                    }
                }
                else if (tmpPoint.Y == tmpPoint2.Y)
                {
                    if (horiEdges.ContainsKey(tmpPoint.Y))
                    {
                        horiEdges[tmpPoint.Y].Add(pse);
                    }
                    else
                    {
                        List<CyEdge> ll = new List<CyEdge>();
                        ll.Add(pse);
                        horiEdges.Add(tmpPoint.Y, ll);
                    }
                }
            }
            #endregion
            return true;
        }

        /// <summary>
        /// description: checks whether more than two edges collide at any given vertex and merges collinear cover-graph edges
        /// </summary>
        private bool CheckConsistency(ref SortedDictionary<int, List<CyEdge>> vertEdges, ref SortedDictionary<int, List<CyEdge>> horiEdges, ref SortedDictionary<CyVertex, List<CyEdge>> edgeSet, int pairIndex)
        {
            bool ok = true;

            // 1. ADD THE CENTER ALSO (CAVEAT: m_startVertices[pairIndex] has been modified to +1 earlier but m_projectedstartvertices[pairIndex] has not, so adding center can collide with shifted vertices!
            List<CyEdge> projEdges = new List<CyEdge>();

            // AddEdges fills vertEdges, horiEdges and projEdges. If it returns false, that false
            // is passed straight back before any merging.
            ok = AddEdges(ref vertEdges, ref horiEdges, ref edgeSet, pairIndex, ref projEdges);
            if (!ok)
                return false;

            // 2.
            foreach (KeyValuePair<int, List<CyEdge>> arg in vertEdges)
            {
                // For each X column holding more than one edge, triggerList maps every endpoint Y
                // to the non-zero-length edges ending there, so each edge is listed under both its
                // ends. The list is built before any merge, so a segment created by a merge is not
                // checked again in this pass.
                SortedDictionary<int, List<CyEdge>> triggerList = new SortedDictionary<int, List<CyEdge>>();
                List<CyEdge> tmp = arg.Value;

                if (tmp.Count != 1)
                {
                    foreach (CyEdge newHoriSegment in arg.Value)
                    {
                        if (!(newHoriSegment.From().X == newHoriSegment.To().X && newHoriSegment.From().Y == newHoriSegment.To().Y))
                        {
                            if (triggerList.ContainsKey(newHoriSegment.From().Y))
                            {
                                triggerList[newHoriSegment.From().Y].Add(newHoriSegment);
                            }
                            else
                            {
                                List<CyEdge> ll = new List<CyEdge>();
                                ll.Add(newHoriSegment);
                                triggerList.Add(newHoriSegment.From().Y, ll);
                            }

                            // separate count for each vertex
                            if (triggerList.ContainsKey(newHoriSegment.To().Y))
                            {
                                triggerList[newHoriSegment.To().Y].Add(newHoriSegment);
                            }
                            else
                            {
                                List<CyEdge> ll = new List<CyEdge>();
                                ll.Add(newHoriSegment);
                                triggerList.Add(newHoriSegment.To().Y, ll);
                            }
                        }
                    }

                    foreach (KeyValuePair<int, List<CyEdge>> arg2 in triggerList)
                    {
                        // Three or more edges meeting at one Y clear ok and stop only this column.
                        // Other columns are still merged, and the shift edges are still added,
                        // before ok is checked.
                        if (arg2.Value.Count > 1)
                        {
                            if (arg2.Value.Count > 2)
                            {
                                ok = false;
                                break;
                            }
                            CyVertex commonPoint = new CyVertex(arg2.Value[0].From().X, arg2.Key);
                            CyVertex other1 = ((commonPoint.Y == arg2.Value[0].From().Y) ? arg2.Value[0].To() : arg2.Value[0].From());
                            CyVertex other2 = ((commonPoint.Y == arg2.Value[1].From().Y) ? arg2.Value[1].To() : arg2.Value[1].From());

                            // Two edges meeting at a Y are merged only when both run from it in
                            // the same direction, meaning they overlap. At X 4, edges Y 0..10 and
                            // Y 0..4 share Y 0 with far ends 10 and 4, so both are replaced by the
                            // single segment Y 4..10. Edges that meet end to end, such as Y 0..4
                            // and Y 4..9, are kept.
                            if ((other1.Y > commonPoint.Y && other2.Y > commonPoint.Y) || (other1.Y < commonPoint.Y && other2.Y < commonPoint.Y))
                            {       // not to compress compliant ones
                                CyEdge newVertSegment = new CyEdge(other1, other2);
                                vertEdges[commonPoint.X].Remove(arg2.Value[0]);
                                vertEdges[commonPoint.X].Remove(arg2.Value[1]);

                                if (!(newVertSegment.From().X == newVertSegment.To().X))     // check for validity of the CG edge
                                    return false;

                                vertEdges[commonPoint.X].Add(newVertSegment);
                            }
                        }
                    }
                }
            }

            // Rows get the same treatment: within each Y, horizontal edges are grouped by endpoint
            // X. Two edges leaving a shared X in the same direction are replaced by the segment
            // between their far ends, and three at one X clear ok.
            foreach (KeyValuePair<int, List<CyEdge>> arg in horiEdges)
            {
                SortedDictionary<int, List<CyEdge>> triggerList = new SortedDictionary<int, List<CyEdge>>();
                List<CyEdge> tmp = arg.Value;

                if (tmp.Count != 1)
                {
                    foreach (CyEdge newVertSegment in arg.Value)
                    {
                        if (!(newVertSegment.From().X == newVertSegment.To().X && newVertSegment.From().Y == newVertSegment.To().Y))
                        {
                            if (triggerList.ContainsKey(newVertSegment.From().X))
                            {
                                triggerList[newVertSegment.From().X].Add(newVertSegment);
                            }
                            else
                            {
                                List<CyEdge> ll = new List<CyEdge>();
                                ll.Add(newVertSegment);
                                triggerList.Add(newVertSegment.From().X, ll);
                            }
                            if (triggerList.ContainsKey(newVertSegment.To().X))
                            {
                                triggerList[newVertSegment.To().X].Add(newVertSegment);
                            }
                            else
                            {
                                List<CyEdge> ll = new List<CyEdge>();
                                ll.Add(newVertSegment);
                                triggerList.Add(newVertSegment.To().X, ll);
                            }
                        }
                    }

                    foreach (KeyValuePair<int, List<CyEdge>> arg2 in triggerList)
                    {
                        if (arg2.Value.Count > 1)
                        {
                            if (arg2.Value.Count > 2)
                            {
                                ok = false;
                                break;
                            }
                            CyVertex commonPoint = new CyVertex(arg2.Key, arg2.Value[0].From().Y);
                            CyVertex other1 = ((commonPoint.X == arg2.Value[0].From().X) ? arg2.Value[0].To() : arg2.Value[0].From());
                            CyVertex other2 = ((commonPoint.X == arg2.Value[1].From().X) ? arg2.Value[1].To() : arg2.Value[1].From());

                            if ((other1.X > commonPoint.X && other2.X > commonPoint.X) || (other1.X < commonPoint.X && other2.X < commonPoint.X))
                            {       // not to compress compliant ones
                                CyEdge newHoriSegment = new CyEdge(other1, other2);
                                horiEdges[commonPoint.Y].Remove(arg2.Value[0]);
                                horiEdges[commonPoint.Y].Remove(arg2.Value[1]);

                                if (!(newHoriSegment.From().Y == newHoriSegment.To().Y))     // check for validity of the CG edge
                                    return false;

                                horiEdges[commonPoint.Y].Add(newHoriSegment);
                            }
                        }
                    }
                }
            }

            // ADD MISSING EDGES
            CyVertex tmpPoint = m_startVertices[pairIndex];
            CyVertex tmpPoint2 = m_shiftedStartVertices[pairIndex];
            // When the start vertex differs from its shifted copy, an edge between them is added.
            // It goes under vertEdges when X matches, and otherwise under horiEdges by the start
            // vertex's Y. It also joins projEdges for the final obstacle check.
            if (tmpPoint.X != tmpPoint2.X || tmpPoint.Y != tmpPoint2.Y)
            {
                CyEdge pse = new CyEdge(tmpPoint, tmpPoint2);
                projEdges.Add(pse);
                if (tmpPoint.X == tmpPoint2.X)
                {
                    if (vertEdges.ContainsKey(tmpPoint.X))
                    {
                        vertEdges[tmpPoint.X].Add(pse);
                    }
                    else
                    {
                        List<CyEdge> ll = new List<CyEdge>();
                        ll.Add(pse);
                        vertEdges.Add(tmpPoint.X, ll);
                    }
                }
                else
                {
                    if (horiEdges.ContainsKey(tmpPoint.Y))
                    {
                        horiEdges[tmpPoint.Y].Add(pse);
                    }
                    else
                    {
                        List<CyEdge> ll = new List<CyEdge>();
                        ll.Add(pse);
                        horiEdges.Add(tmpPoint.Y, ll);
                    }
                }
            }
            CyVertex tmpPoint3 = m_endVertices[pairIndex];
            CyVertex tmpPoint4 = m_shiftedEndVertices[pairIndex];
            // The end vertex and its shifted copy are handled the same way.
            if (tmpPoint3.X != tmpPoint4.X || tmpPoint3.Y != tmpPoint4.Y)
            {
                CyEdge pse = new CyEdge(tmpPoint3, tmpPoint4);
                projEdges.Add(pse);
                if (tmpPoint3.X == tmpPoint4.X)
                {
                    if (vertEdges.ContainsKey(tmpPoint3.X))
                    {
                        vertEdges[tmpPoint3.X].Add(pse);
                    }
                    else
                    {
                        List<CyEdge> ll = new List<CyEdge>();
                        ll.Add(pse);
                        vertEdges.Add(tmpPoint3.X, ll);
                    }
                }
                else
                {
                    if (horiEdges.ContainsKey(tmpPoint3.Y))
                    {
                        horiEdges[tmpPoint3.Y].Add(pse);
                    }
                    else
                    {
                        List<CyEdge> ll = new List<CyEdge>();
                        ll.Add(pse);
                        horiEdges.Add(tmpPoint3.Y, ll);
                    }
                }
            }

            // An ok cleared by a three-way junction takes effect only here, after the shift edges
            // have already been added to the maps.
            if (!ok)
                return false;

            // construct an array
            List<int> cObsId = new List<int>();
            // cObsId collects the distinct obstacle ids recorded for this pair's starts and then
            // its ends, in first-seen order, for FinalObstacleAvoidanceCheckOk.
            for (int i = 0; i < m_obsIdForStarts[pairIndex].Count; i++)
            {
                if (!cObsId.Contains(m_obsIdForStarts[pairIndex][i]))
                {
                    cObsId.Add(m_obsIdForStarts[pairIndex][i]);
                }
            }
            for (int i = 0; i < m_obsIdForEnds[pairIndex].Count; i++)
            {
                if (!cObsId.Contains(m_obsIdForEnds[pairIndex][i]))
                {
                    cObsId.Add(m_obsIdForEnds[pairIndex][i]);
                }
            }
            if (!FinalObstacleAvoidanceCheckOk(projEdges, cObsId))               // false not to allow if overall search processs has overlapping obstacles added earlier
                return false;
            return true;
        }

        /// <summary>
        /// description: compute HPWL of this vertex
        /// </summary>
        private int GetHPWL(CyVertex v)
        {
            // Sums the absolute X and Y, which is the Manhattan distance of v from the origin:
            // (-3, 4) gives 3 + 4 = 7. In an unchecked context, negating int.MinValue leaves it
            // negative.
            int calHPWL = (v.X < 0 ? v.X * -1 : v.X) + (v.Y < 0 ? v.Y * -1 : v.Y);
            return calHPWL;
        }
    }
}

#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db.GarreTec;
using Base = NorleNo.Common.Base;

#endregion

namespace NorleNo.Gde.Common
{
    public static class CyRbrSchematicParser
    {
        #region Properties

        /// <summary>
        /// Depth to which connectivity may traverse wires before simply banding between the two endpoints of wires.
        /// </summary>
        public static int WireRemovalDepth
        {
            get; set;
        }

        /// <summary>
        /// Flag to write extra data to a txt file, so the schematics can be picked up and run as a unit test.
        /// </summary>
        public static bool GenerateTestCase
        {
            get; set;
        }
        #endregion

        static CyRbrSchematicParser()
        {
            WireRemovalDepth = 2;
        }

        /// <summary>
        /// Find all the terminals and wires that are touching a selected item, or touching another wire
        /// touching one of the above, recursively.  This is a way to do a "uber-select."
        /// </summary>
        /// <param name="canvas"></param>
        public static void TouchUpSelection(NorleNoCanvas canvas)
        {
            // Anchors are keyed by exact float location, so a wire end and a terminal only count
            // as touching when their points are equal; nearly coincident points land in separate
            // lists.
            Base.CyDictionary<PointF, List<ICyRbrMovableAnchor>> connPointsByLocation = 
                new Base.CyDictionary<PointF, List<ICyRbrMovableAnchor>>();
            List<ICyRbrMovableAnchor> selectedAnchors = new List<ICyRbrMovableAnchor>();
            // Each call builds a fresh anchor graph with every Visited flag false, so a traversal
            // left over from an earlier call cannot affect this one.
            GetConnectionPoints(canvas, connPointsByLocation, selectedAnchors);
            // iterate through the selected anchors, and select what they are touching
            foreach (ICyRbrMovableAnchor anchor in selectedAnchors)
            {
                // The traversal only marks anchors through NeedsSelection; nothing is selected
                // until every traversal has finished, so selecting early cannot change the
                // Selected tests a later traversal relies on.
                TraverseAndSelect(anchor, connPointsByLocation);
            }
            // clear the visited flags, and select everything that was marked as needing selection
            foreach (List<ICyRbrMovableAnchor> anchorList in connPointsByLocation.Values)
            {
                foreach (ICyRbrMovableAnchor anchor in anchorList) 
                {
                    // Visited is reset for every anchor in the map, including those the traversals
                    // never reached.
                    anchor.Visited = false;
                    if (anchor.NeedsSelection)
                    {
                        // Every anchor marked NeedsSelection is added with NewSelection, once for
                        // each flagged anchor, so a wire flagged at both ends is passed twice.
                        canvas.SetSelectedItems(CySelectionType.NewSelection, anchor.Shape);
                    }
                }
            }
        }

        /// <summary>
        /// Return a list of all the currently selected shapes in the schematic, so they can be reselected
        /// after a re-layout.  The layout process can muck with what the user has currently selected, so
        /// we want to preserve it.
        /// </summary>
        /// <param name="canvas"></param>
        /// <returns></returns>
        public static List<CyShape> CaptureCurrentSelection(NorleNoCanvas canvas)
        {
            // The result is a copy, so the selection changes made by the layout do not alter the
            // returned list.
            List<CyShape> ret = new List<CyShape>();
            ret.AddRange(canvas.SelectedShapes);
            return ret;
        }

        /// <summary>
        /// Depth-first traversal to mark all terminals and wires that are adjacent to either a selected
        /// shape or one of its wires as selected.
        /// </summary>
        /// <param name="currentAnchor"></param>
        /// <param name="conPointsByLocation"></param>
        static bool TraverseAndSelect(ICyRbrMovableAnchor currentAnchor, 
                                                 Base.CyDictionary<PointF, List<ICyRbrMovableAnchor>> conPointsByLocation)
        {
            // Result: true when the unselected wire reached through this anchor ends free, or ends
            // at another wire that also qualifies; the caller stores it in NeedsSelection.
            List<ICyRbrMovableAnchor>adjacentWires = new List<ICyRbrMovableAnchor>();
            List<ICyRbrMovableAnchor>adjacentTerms = new List<ICyRbrMovableAnchor>();
            FindAdjacent(currentAnchor, conPointsByLocation, adjacentWires, adjacentTerms);     
            bool ret = false;

            // Visited is set only after FindAdjacent, but before any recursion, so the other end
            // of the same wire sees this end as already handled and cycles stop.
            currentAnchor.Visited = true;
            // A terminal anchor always returns false; it only starts traversals into the wires
            // attached to it.
            if (currentAnchor is CyRbrTermAnchor)
            {
                // Every wire touching a terminal lands in adjacentWires, so this cast holds.
                foreach (CyRbrWireAnchor otherTerm in adjacentWires)
                {
                    if (!otherTerm.Selected)
                    {
                        // Only unselected wires are followed; a wire that is already selected
                        // needs nothing.
                        otherTerm.NeedsSelection = TraverseAndSelect(otherTerm, conPointsByLocation);
                    }
                }
            }
            else if (currentAnchor is CyRbrWireAnchor)
            {
                // A selected wire end never marks itself; it only passes the traversal on to a
                // single unselected wire it runs straight into.
                if (currentAnchor.Selected)
                {
                    // a selected wire touching only a single unselected wire continues into that wire
                    if (adjacentTerms.Count == 0 && adjacentWires.Count == 1 && !adjacentWires[0].Selected)
                    {
                        TraverseAndSelect(adjacentWires[0], conPointsByLocation);
                    }
                }
                else
                {
                    CyRbrWireAnchor otherEnd = ((CyRbrWireAnchor)currentAnchor).OtherEnd;
                    if (adjacentTerms.Count > 0)
                    {
                        // if this end is touching a selected terminal, the wire needs selection when its other end does
                        if (NumberSelected(adjacentTerms) > 0)
                        {
                            // Visited on the other end short-circuits to true, so a wire whose far
                            // end is already in progress counts as needing selection without a
                            // second traversal.
                            ret = (otherEnd.Visited || TraverseAndSelect(otherEnd, conPointsByLocation));
                            ((CyRbrWireAnchor)currentAnchor).NeedsSelection = ret;
                        }
                    }
                    else if (adjacentWires.Count == 1)
                    {
                        // an already handled wire means we continue at the other end; otherwise, follow the wire
                        if ((adjacentWires[0].Selected || adjacentWires[0].Visited))
                        {
                            // The neighbour is already selected or handled, so the decision rests
                            // on this wire's far end.
                            ret = (otherEnd.Visited || TraverseAndSelect(otherEnd, conPointsByLocation));
                        }
                        else
                        {
                            // The result of the continuing wire decides this wire too, so a chain
                            // of plain wires is selected all together or not at all.
                            ret = TraverseAndSelect(adjacentWires[0], conPointsByLocation);
                        }
                        ((CyRbrWireAnchor)currentAnchor).NeedsSelection = ret;
                    }
                    else if (adjacentWires.Count == 0)
                    {
                        ((CyRbrWireAnchor)currentAnchor).NeedsSelection =  ret = true;
                    }
                }
            }
            // A wire end touching a terminal none of whose shapes are selected, or touching two or
            // more wires, returns false and leaves NeedsSelection unchanged.
            return ret;
        }

        /// <summary>
        /// Collect the connection points of all visible connectable shapes on the canvas, keyed by their location.
        /// Wires contribute an anchor for each end; the anchors of selected shapes are also added to the selected list.
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="connectionPoints"></param>
        /// <param name="selectedConnectionPoints"></param>
        private static void GetConnectionPoints(NorleNoCanvas canvas,
                                                Base.CyDictionary<PointF, List<ICyRbrMovableAnchor>> connectionPoints,
                                                List<ICyRbrMovableAnchor> selectedConnectionPoints)
        {
            // Only top-level shapes are visited here; Apply walks their nested shapes, and parent
            // stays the top-level shape so terminal anchors can report their containing instance.
            foreach (CyShape shape in canvas.Shapes)
            {
                CyShape parent = shape;
                shape.Apply(new CyShape.CyApplyToDelegate(subShape =>
                {
                    // Hidden shapes add no anchors, so they neither connect nor take part in
                    // selection or routing.
                    if (!subShape.Visible)
                    {
                        return;
                    }

                    ICyConnectable connectable = subShape as ICyConnectable;
                    if (connectable == null)
                    {
                        return;
                    }

                    if (connectable.IsWire)
                    {
                        // A wire yields two anchors that point at each other through OtherEnd; the
                        // traversals use that link to cross a wire from end to end.
                        CyWireShape wire = connectable as CyWireShape;

                        PointF firstPoint = connectable.Point1;
                        if (!connectionPoints.ContainsKey(firstPoint))
                        {
                            connectionPoints[firstPoint] = new List<ICyRbrMovableAnchor>();
                        }
                        CyRbrWireAnchor firstEnd = new CyRbrWireAnchor(wire, CyPointNumber.POINT_1);
                        connectionPoints[firstPoint].Add(firstEnd);
                        // A selected wire puts both of its ends into the selected list, so
                        // traversal starts from each end.
                        if (subShape.Selected)
                        {
                            selectedConnectionPoints.Add(firstEnd);
                        }

                        PointF secondPoint = connectable.Point2;
                        if (!connectionPoints.ContainsKey(secondPoint))
                        {
                            connectionPoints[secondPoint] = new List<ICyRbrMovableAnchor>();
                        }
                        CyRbrWireAnchor secondEnd = new CyRbrWireAnchor(wire, CyPointNumber.POINT_2);
                        connectionPoints[secondPoint].Add(secondEnd);
                        if (subShape.Selected)
                        {
                            selectedConnectionPoints.Add(secondEnd);
                        }

                        firstEnd.OtherEnd = secondEnd;
                        secondEnd.OtherEnd = firstEnd;
                    }
                    else
                    {
                        PointF point = connectable.Point1;
                        if (!connectionPoints.ContainsKey(point))
                        {
                            connectionPoints[point] = new List<ICyRbrMovableAnchor>();
                        }
                        // A non-wire connectable adds a single anchor, at Point1 only.
                        CyRbrTermAnchor termAnchor = new CyRbrTermAnchor(subShape, parent);
                        connectionPoints[point].Add(termAnchor);
                        if (subShape.Selected)
                        {
                            selectedConnectionPoints.Add(termAnchor);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Traverse the schematic, gathering up all the start and end points of "banding" connections.  This is derived
        /// from the breakpoints based on hull touching, dangling wires, and connection through removed wires.
        /// Returns a list of all breakpoints.
        /// </summary>
        /// <param name="canvas"></param>
        /// <returns></returns>
        public static List<CyRbrAnchorPointPair> FindBandingPoints(NorleNoCanvas canvas, out List<CyWireShape> wiresToDropOut)
        {
            // Wires dropped during traversal are passed back, and GetObstacleShapes leaves them
            // out, since they will be re-routed rather than block the router.
            wiresToDropOut = new List<CyWireShape>();

            List<CyRbrAnchorPointPair> ret = new List<CyRbrAnchorPointPair>();
            Base.CyDictionary<PointF, List<ICyRbrMovableAnchor>> connPointsByLocation = 
                new Base.CyDictionary<PointF, List<ICyRbrMovableAnchor>>();
            List<ICyRbrMovableAnchor> selectedAnchors = new List<ICyRbrMovableAnchor>();
            // The anchor graph is built fresh, so the Visited flags TraverseForRbrPoints relies on
            // start out false.
            GetConnectionPoints(canvas, connPointsByLocation, selectedAnchors);
            // Use the connection points to build up a list of all the terminals.  This
            // way we can retain the hash table keyed on the connection location, to make
            // adjacency searching easy.
            CyVertexComparer comparer = new CyVertexComparer(CyManhattanOrientation.x);
            foreach (ICyRbrMovableAnchor anchor in selectedAnchors)
            {
                // Traversals start in selected-list order and share Visited flags, so an
                // unselected wire reached from two selected shapes is claimed by whichever
                // traversal gets to it first.
                TraverseForRbrPoints(anchor, connPointsByLocation, ret, wiresToDropOut, 0);
            }
            // Each pair is ordered by the end that compares greater under an x-first vertex
            // comparison, then pairs are sorted on those ends. This makes the output order depend
            // only on geometry, not on traversal order.
            ret.Sort((pair0, pair1) => 
            {
                CyVertex start0 = pair0.Start.CurrentLocation;
                int ret0 = comparer.Compare(start0, pair0.End.CurrentLocation);
                if (ret0 < 0)
                {
                    start0 = pair0.End.CurrentLocation;
                }
                CyVertex start1 = pair1.Start.CurrentLocation;
                int ret1 = comparer.Compare(start1, pair1.End.CurrentLocation);
                if (ret1 < 0)
                {
                    start1 = pair1.End.CurrentLocation;
                }
                return comparer.Compare(start0, start1);
            });
            return ret;
        }

        /// <summary>
        /// Traverse the circuit description to find all the banding points.
        /// </summary>
        /// <param name="currentAnchor"></param>
        /// <param name="conPointsByLoc"></param>
        /// <param name="rbrConnections"></param>
        /// <returns></returns>
        private static ICyRbrAnchor TraverseForRbrPoints(ICyRbrMovableAnchor currentAnchor,
                                                 Base.CyDictionary<PointF, List<ICyRbrMovableAnchor>> conPointsByLocation, 
                                                 List<CyRbrAnchorPointPair> rbrConnections, List<CyWireShape> wiresToDropOut, int currentDepth)
        {
            // Marked first, so a wire reached again through its other end or a loop of wires stops
            // instead of recursing forever.
            currentAnchor.Visited = true;
            ICyRbrAnchor stub = null;

            List<ICyRbrMovableAnchor>adjacentWires = new List<ICyRbrMovableAnchor>();
            List<ICyRbrMovableAnchor>adjacentTerms = new List<ICyRbrMovableAnchor>();
            FindAdjacent(currentAnchor, conPointsByLocation, adjacentWires, adjacentTerms);     
            // Selected neighbours move together with this anchor, so only unselected ones can need
            // a banding connection.
            List<ICyRbrMovableAnchor> unselectedConnections = new List<ICyRbrMovableAnchor>(Unselected(adjacentWires));
            unselectedConnections.AddRange(Unselected(adjacentTerms));

            if (currentAnchor is CyRbrTermAnchor)
            {
                // derive connections to all unselected anchor points
                if (currentAnchor.Selected)
                {
                   foreach (ICyRbrMovableAnchor anchor in unselectedConnections)
                   {
                       // A neighbour already claimed by another traversal is skipped, so each
                       // unselected path gets one pair.
                       if (!anchor.Visited)
                       {
                           // a selected terminal connected to an unselected wire with a name
                           if (anchor is CyRbrWireAnchor && (anchor as CyRbrWireAnchor).HasName)
                           {
                               // A named unselected wire ends the search: the pair joins straight
                               // to that wire end and carries its name, keeping the net name.
                               rbrConnections.Add(new CyRbrAnchorPointPair(currentAnchor, 
                                                                           anchor, 
                                                                           WireName(anchor)));
                           }
                           else
                           {
                               // The -1000 depth keeps a traversal started from a selected
                               // terminal below WireRemovalDepth for many steps, so unnamed wires
                               // chained to the terminal are followed far and dropped.
                               ICyRbrAnchor stubEnd = 
                                   TraverseForRbrPoints(anchor, conPointsByLocation, 
                                                        rbrConnections, wiresToDropOut,
                                                        -1000);
                               // could have been visited on another branch of the schematic; all paths will not have
                               // much to search; null is sufficient
                               if (stubEnd != null)
                               {
                                   rbrConnections.Add(new CyRbrAnchorPointPair(currentAnchor, stubEnd, 
                                                                               WireName(anchor)));
                               }
                           }
                       }
                   }
                }
                else  // unselected anchors thing is an endpoint - banding point
                {
                    // An unselected terminal reached from a wire is a fixed end point, returned as
                    // the stub for the caller's pair.
                    stub = currentAnchor;
                }
            }
            else if (currentAnchor is CyRbrWireAnchor)
            {
                // 1. if an unselected wire leads here, whatever we return gets connected to the names in the problem.
                //
                // 2. if this wire is within the wire removal depth, keep going
                //
                // 3. If branching into wires, branch into any unselected wires and terminals
                if (currentAnchor.Selected)
                {
                    // wire ending at unselected terminals; keep the name
                    if (adjacentTerms.Count > 0 && Unselected(adjacentTerms).Count == adjacentTerms.Count)
                    {
                        rbrConnections.Add(new CyRbrAnchorPointPair(currentAnchor, adjacentTerms[0], WireName(currentAnchor)));
                    }
                    else if (adjacentWires.Count == 1 && !adjacentWires[0].Selected && !adjacentWires[0].Visited)
                    {
                        // no deep connection; keep the name, too. A wire another traversal has
                        // reached is left to it, or it would be dropped twice.
                        if (currentDepth < WireRemovalDepth && !((adjacentWires[0] as CyRbrWireAnchor).HasName))
                        {
                            // The prefix ++ makes the recursive call see the new depth, and the
                            // rest of this call keeps it too.
                            stub = TraverseForRbrPoints(adjacentWires[0], conPointsByLocation,
                                                        rbrConnections, wiresToDropOut, ++currentDepth);
                        }
                        else
                        {
                            stub = adjacentWires[0];
                        }

                        // A null stub means the path ran into anchors already claimed elsewhere,
                        // so no pair is added.
                        if (stub != null)
                        {
                            rbrConnections.Add(new CyRbrAnchorPointPair(currentAnchor, stub, WireName(currentAnchor)));
                        }
                    }
                    else if (adjacentWires.Count > 1)
                    {
                        // branching wire; banding needed so all are electrically connected
                        List<ICyRbrMovableAnchor> toBranch = Unvisited(Unselected(adjacentWires));
                        if (toBranch.Count > 0)
                        {
                            // A fixed anchor at the branch's original location keeps all the
                            // branches tied to one spot while the selected wire moves.
                            CyRbrStaticAnchor branchPoint = new CyRbrStaticAnchor(currentAnchor.StartingLocation);
                            rbrConnections.Add(new CyRbrAnchorPointPair(currentAnchor, branchPoint,
                                                                        WireName(currentAnchor)));
                            foreach (ICyRbrMovableAnchor newAnchor in toBranch)
                            {
                                // The branches are marked visited but not entered, so their wires
                                // stay in place and attach at the static branch point.
                                newAnchor.Visited = true;
                            }
                        }
                    }
                }
                else // traverse through unselected wires
                {
                    CyRbrWireAnchor otherEnd = ((CyRbrWireAnchor)currentAnchor).OtherEnd;
                    if (!otherEnd.Visited)
                    {
                        // Crossing an unselected wire keeps the depth unchanged; only moving from
                        // one wire to the next raises it.
                        stub = TraverseForRbrPoints(otherEnd, conPointsByLocation, rbrConnections, wiresToDropOut,
                                                    currentDepth);
                    }
                    else
                    {
                        // terminate at a terminal, lose the name
                        if (adjacentTerms.Count > 0)
                        {
                            // The wire is dropped and the pair ends at the first terminal; the
                            // wire's name is lost, as only the starting wire's name goes on the
                            // pair.
                            wiresToDropOut.Add((CyWireShape)currentAnchor.Shape);
                            stub = adjacentTerms[0];
                        }
                        else if (adjacentWires.Count == 0)
                        {
                            // dangling end; dump the wire
                            wiresToDropOut.Add((CyWireShape)currentAnchor.Shape);
                            // A dangling end gives a fixed anchor at its original spot as the band
                            // end.
                            stub = new CyRbrStaticAnchor(currentAnchor.StartingLocation);
                        }
                        else if (adjacentWires.Count == 1)
                        {
                            // If the only neighbouring wire is selected or already visited, the
                            // stub stays null and the wire is kept.
                            if (!adjacentWires[0].Selected && !adjacentWires[0].Visited)
                            {
                                // no deep connection; keep the name; the terminal end gets a name
                                wiresToDropOut.Add((CyWireShape) currentAnchor.Shape);
                                // This mirrors the selected-wire case, but the wire at this end is
                                // also dropped, so only a chain up to WireRemovalDepth deep is
                                // removed.
                                if (currentDepth < WireRemovalDepth && !((adjacentWires[0] as CyRbrWireAnchor).HasName))
                                {
                                    stub = TraverseForRbrPoints(adjacentWires[0], conPointsByLocation,
                                        rbrConnections, wiresToDropOut, ++currentDepth);
                                }
                                else
                                {
                                    stub = adjacentWires[0];
                                }
                            }
                        }
                        else if (adjacentWires.Count > 1)
                        {
                            // branch wire; banding needed so all are electrically connected
                            wiresToDropOut.Add((CyWireShape)currentAnchor.Shape);
                            // Branches stay in place; the dropped wire is replaced by a fixed
                            // anchor at the junction.
                            stub = new CyRbrStaticAnchor(currentAnchor.StartingLocation);
                        }
                    }
                }
            }

            // Null means no end point was found for this path; callers add no pair for it.
            return stub;
        }

        /// <summary>
        /// Return the WireName of a wire point, if applicable.  CyWireAnchors are the only ones that qualify; for others
        /// this returns an empty string.
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        private static string WireName(ICyRbrMovableAnchor w)
        {
            // Terminals and static anchors have no wire name, so their pairs keep an empty name.
            string ret = String.Empty;
            CyRbrWireAnchor wire;
            if ((wire = w as CyRbrWireAnchor) != null)
            {
                // EffectiveName is used rather than a stored name, so the name the wire shows is
                // the one that is kept.
                ret = ((CyWireShape)wire.Shape).EffectiveName;
            }
            return ret;
        }

        /// <summary>
        /// Create a list of all the unselected terminal anchor points from the given terminal anchor point list.
        /// </summary>
        /// <param name="termlist"></param>
        /// <returns></returns>
        private static List<ICyRbrMovableAnchor> Unselected(IEnumerable<ICyRbrMovableAnchor> termlist)
        {
            List<ICyRbrMovableAnchor> ret = new List<ICyRbrMovableAnchor>();
            foreach (ICyRbrMovableAnchor term in termlist)
            {
                if (!term.Selected)
                {
                    ret.Add(term);
                }
            }
            return ret;
        }

        /// <summary>
        /// Create a list of all the unvisited terminal anchor points from the given terminal anchor point list.
        /// </summary>
        /// <param name="termList"></param>
        /// <returns></returns>
        private static List<ICyRbrMovableAnchor> Unvisited(IEnumerable<ICyRbrMovableAnchor> termList)
        {
            List<ICyRbrMovableAnchor> ret = new List<ICyRbrMovableAnchor>();
            foreach (ICyRbrMovableAnchor term in termList)
            {
                if (!term.Visited)
                {
                    ret.Add(term);
                }
            }
            return ret;
        }

        /// <summary>
        /// Count the anchors in the list whose shapes are selected.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static int NumberSelected(IEnumerable<ICyRbrMovableAnchor> list)
        {
            int ret = 0;
            foreach (ICyRbrMovableAnchor term in list)
            {
                // This reads the shape's Selected flag, not the anchor's, so it counts terminals
                // whose shape is selected.
                if (term.Shape.Selected)
                {
                    ret++;
                }
            }
            return ret;
        }

        /// <summary>
        /// Using the rbr connections that have been generated, create the start and end points
        /// that can be created from our local database back in RBRouter's virtual table, including
        /// the lookup of which instances will be moved in obstacles that will be added back here
        /// in the local database on a /layoutPartialSchematicById call.
        /// </summary>
        /// <param name="rbrConnections"></param>
        /// <param name="instTranslateTable"></param>
        public static IEnumerable<KeyValuePair<CyVertex, CyVertex>> DeriveStartEnd(IEnumerable<CyRbrAnchorPointPair> rbrConnections,
                                                                Base.CyDictionary<uint, int> instTranslateTable)
        {
            // any unselected terminals we link to get mapped as obstacle #0; this is the default
            // behavior of the StartEnd creation logic.
            instTranslateTable.Add(0, -1);
            List<KeyValuePair<CyVertex, CyVertex>> ret = new List<KeyValuePair<CyVertex, CyVertex>>();
            foreach (CyRbrAnchorPointPair rbr in rbrConnections)
            {
                // The ObsId values are written into the vertices of the pair's StartEnd; an id
                // missing from the table leaves its vertex unchanged.
                KeyValuePair<CyVertex, CyVertex> pair = rbr.StartEnd;
                // These locals are not used; the lookups below read ObstacleId again.
                uint startOid = rbr.Start.ObstacleId;
                uint endOid = rbr.End.ObstacleId;

                if (instTranslateTable.ContainsKey(rbr.Start.ObstacleId))
                {
                    pair.Key.ObsId = instTranslateTable[rbr.Start.ObstacleId];
                }

                if (instTranslateTable.ContainsKey(rbr.End.ObstacleId))
                {
                    pair.Value.ObsId = instTranslateTable[rbr.End.ObstacleId];
                }
                ret.Add(pair);
            }
            return ret;
        }



        /// <summary>
        /// Generate the obstacles that will be used for routing between RBR points.  This includes the obstacles from each
        /// of the instances, from the terminals' clearance information, from the wires; and since anything marked need selection
        /// doesn't move in this design furue, the wires and instances are added to the obstacle lists as if they'll never move (Selected
        /// = false).
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="instObstacles"></param>
        /// <param name="wireObstacles"></param>
        public static Base.CyDictionary<CyShape, ISet<Base.CyProjectionDirection>> GetObstacleShapes(NorleNoCanvas canvas,
                                                   List<CyInstObstacle> instObstacles, List<CyWireObstacle> wireObstacles,
                                                   List<CyWireShape> wiresToRemove,
                                                   Base.CyDictionary<CyShape, uint> shapeObstacleTable)
        {
            // Returned table: terminal shape to the directions in which it needs clearance;
            // ElaborateStartEndVertices reads it.
            Base.CyDictionary<CyShape, ISet<Base.CyProjectionDirection>> termTable = 
                new Base.CyDictionary<CyShape, ISet<Base.CyProjectionDirection>>();
            // get a list of all the instances, and wires, and sort out which ones are selected    
            foreach (CyShape shape in canvas.Shapes)
            {
                CyInstShape shapeAsInst = shape as CyInstShape;
                CyWireShape shapeAsWire = shape as CyWireShape;
                CySheetConnShape shapeAsSCS = shape as CySheetConnShape;
                CyTermShape shapeAsTerm = shape as CyTermShape;

                if (shapeAsInst != null)
                {
                    CyInstObstacle obstacle = new CyInstObstacle(shapeAsInst);
                    instObstacles.Add(obstacle);
                    // shapeObstacleTable.Add throws on a duplicate, so the caller must pass an
                    // empty table for each run.
                    shapeObstacleTable.Add(obstacle.Shape, obstacle.UniqueId);
                    foreach (KeyValuePair<CyShape, ISet<Base.CyProjectionDirection>> term in 
                        SortAndCategorizeTerminals(shapeAsInst))
                    {
                        // The first clearance set found for a terminal wins; later duplicates are
                        // ignored.
                        if (!termTable.ContainsKey(term.Key))
                        {
                            termTable.Add(term.Key, term.Value);
                        }
                    }
                }
                else if (shapeAsWire != null)
                {
                    // Wires about to be re-routed must not block their own new path.
                    if (!wiresToRemove.Contains(shapeAsWire))  // if we're not ignoring it
                    {
                        CyWireObstacle obstacle = new CyWireObstacle(shapeAsWire);
                        wireObstacles.Add(obstacle);
                        // Wires are keyed by obstacle.Parent while instances are keyed by
                        // obstacle.Shape.
                        shapeObstacleTable.Add(obstacle.Parent, obstacle.UniqueId);
                    }
                }
                else if (shapeAsSCS != null)
                {
                    // SheetConns are represented as instances whose size equals the size of its contents.
                    CyInstObstacle obstacle = new CyInstObstacle(shapeAsSCS);
                    instObstacles.Add(obstacle);
                    shapeObstacleTable.Add(obstacle.Shape, obstacle.UniqueId);
                    // add each SCS to the term table, with clearance in every direction
                    ISet<Base.CyProjectionDirection> clearances =
                        new HashSet<Base.CyProjectionDirection>(Base.CyRbrUtil.NontrivialDirections);
                    if (!termTable.ContainsKey(shapeAsSCS))
                    {
                        termTable.Add(shapeAsSCS, clearances);
                    }
                }
                else if (shapeAsTerm != null)
                {
                    // top-level pins are just a single, not two-terminal wire shape
                    CyInstObstacle obstacle = new CyInstObstacle(shapeAsTerm);
                    instObstacles.Add(obstacle);
                    shapeObstacleTable.Add(obstacle.Shape, obstacle.UniqueId);
                    // add each pin to the term table, with the clearances derived from its contact point
                    if (!termTable.ContainsKey(shapeAsTerm))
                    {
                        // The value can be null when no side could be picked; CopyClearances then
                        // sets all four flags to null.
                        termTable.Add(shapeAsTerm, SingleBlockageForTerm(shapeAsTerm));
                    }
                }
            }
            
            return termTable;
        }

        /// <summary>
        /// This method essentially intuits the clearances that exist for the terminals on the given shape.
        /// This is something that isn't represented in the shapes at this time, and is something
        /// that may be well represented in a future release.  Note that the order of terminals is in
        /// a true rectangle going clockwise from the upper-left corner.  Note also that when looking 
        /// at four adjacent terminals on a side, the inner two get only one clearance, opposite to 
        /// get clearance.
        /// </summary>
        /// <param name="grandShape"></param>
        /// <returns></returns>
        private static IEnumerable<KeyValuePair<CyShape, ISet<Base.CyProjectionDirection>>> SortAndCategorizeTerminals(CyShape grandShape)
        {
            // The clearance rules assume terminals sit on the edges of the instance hull.
            List<CyTermShape> leftRightTerms = new List<CyTermShape>();
            List<CyTermShape> topBotTerms = new List<CyTermShape>();
            // The extents start inverted (left from Right, top from Bottom), so the first visible
            // subshape sets them; with no visible subshapes the hull has negative size.
            float maxLeft = grandShape.EditBounds.Right;
            float maxRight = grandShape.EditBounds.Left;
            float maxTop = grandShape.EditBounds.Bottom;
            float maxBot = grandShape.EditBounds.Top;

            // look for all the CyTerm subclasses at the root of this shape, recursively;
            // and maintain a running tally of the maximum extents of the full subhull
            foreach (CyShape subShape in ((CyInstShape)grandShape).Shapes)
            {
                // Annotations are left out so text does not enlarge the hull used for edge tests.
                if (subShape.Visible && !(subShape is CyAnnotation))
                {
                    maxLeft = Math.Min(maxLeft, subShape.EditBounds.Left);
                    maxRight = Math.Max(maxRight, subShape.EditBounds.Right);
                    maxTop = Math.Min(maxTop, subShape.EditBounds.Top);
                    maxBot = Math.Max(maxBot, subShape.EditBounds.Bottom);

                    CyTermShape term = subShape as CyTermShape;
                    if (term != null)
                    {
                        // Square terminals are UNKNOWN and go into neither list, so they get no
                        // clearance entry from here.
                        if (Orientation(term) == TerminalOrientation.VERTICAL)
                        {
                            topBotTerms.Add(term);
                        }
                        else if (Orientation(term) == TerminalOrientation.HORIZONTAL)
                        {
                            leftRightTerms.Add(term);
                        }
                    }
                }
            }

            // what we really need here is for a categorization to be done that returns (Left, Right), (Left, None)
            // (Right, None), (Right, Right).  In other words, sort them into "lists" where the entries each have two
            // boolean indicators; it would be nice to have this be something like a dictionary![PointF]<bool, bool>>,
            // indexed by the terminal shape that returns the two boolean indicators.
            Rectangle hull = new Rectangle((int) maxLeft, (int) maxTop, (int) (maxRight - maxLeft), (int) (maxBot - maxTop));
            IDictionary<CyShape, ISet<Base.CyProjectionDirection>> ret = CategorizeEdgeTerminals(leftRightTerms, topBotTerms, hull);
            return ret;
        }

        /// <summary>
        /// Determine the orientation of the terminal.
        /// </summary>
        /// <param name="term">the terminal to categorize as horizontal or vertical</param>
        /// <returns>
        /// TerminalOrientation.UNKNOWN if unable to determine.
        /// TerminalOrientation.VERTICAL if term.height > term.width.
        /// TerminalOrientation.HORIZONTAL if term.width > term.height.
        /// </returns>
        internal static TerminalOrientation Orientation(CyTermShape term)
        {
            TerminalOrientation orientation = TerminalOrientation.UNKNOWN;

            // Equal height and width give UNKNOWN.
            if (term.Shape.EditBounds.Height > term.Shape.EditBounds.Width)
            {
                orientation = TerminalOrientation.VERTICAL; 
            }
            else if (term.Shape.EditBounds.Height < term.Shape.EditBounds.Width)
            {
                orientation = TerminalOrientation.HORIZONTAL; 
            }

            return orientation;
        }

        /// <summary>
        /// Given a single terminal that isn't held inside a macro with no clearance information
        /// (namely a top-level pins), return the clearances that the pin will have.
        /// </summary>
        /// <param name="term"></param>
        /// <returns></returns>
        private static ISet<Base.CyProjectionDirection> SingleBlockageForTerm(CyTermShape term)
        {
            // Start open on every side, then close the side away from the contact point.
            HashSet<Base.CyProjectionDirection> ret =
                new HashSet<Base.CyProjectionDirection>(Base.CyRbrUtil.NontrivialDirections);
            TerminalOrientation orien = Orientation(term);
            if (orien == TerminalOrientation.HORIZONTAL)
            {
                // For example, a contact 2 from the left and 8 from the right is on the left end,
                // so Right is removed and the pin keeps Left, Top and Bottom.
                float distToLeft = term.ContactPoint.X - term.EditBounds.Left;
                float distToRight = term.EditBounds.Right - term.ContactPoint.X;
                if (distToLeft < distToRight)
                {
                    ret.Remove(Base.CyProjectionDirection.Right);
                }
                else if (distToLeft > distToRight)
                {
                    ret.Remove(Base.CyProjectionDirection.Left);
                }
            }
            else if (orien == TerminalOrientation.VERTICAL)
            {
                float distToTop = term.ContactPoint.Y - term.EditBounds.Top;
                float distToBot = term.EditBounds.Bottom - term.ContactPoint.Y;
                if (distToTop < distToBot)
                {
                    ret.Remove(Base.CyProjectionDirection.Bottom);
                }
                else if (distToTop > distToBot)
                {
                    ret.Remove(Base.CyProjectionDirection.Top);
                }
            }

            // Nothing removed (a UNKNOWN orientation or a centred contact) means no side was
            // found; null tells CopyClearances to clear all flags.
            if (ret.Count == Base.CyRbrUtil.NontrivialDirections.Count)
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Given the left-to-right and top-to-bottom not-None-not-None lists of categorized pairs,
        /// generate the full list with three different categorizations.
        /// </summary>
        /// <param name="leftRightTerms"></param>
        /// <param name="topBotTerms"></param>
        /// <param name="hull"></param>
        /// <returns></returns>
        private static IDictionary<CyShape, ISet<Base.CyProjectionDirection>> CategorizeEdgeTerminals
            (IEnumerable<CyTermShape> leftRightTerms, IEnumerable<CyTermShape> topBotTerms, Rectangle hull)
        {
            IDictionary<CyShape, ISet<Base.CyProjectionDirection>> ret = new 
                Base.CyDictionary<CyShape, ISet<Base.CyProjectionDirection>>();
            // Horizontal terminals are grouped by their truncated X, one group for each column of
            // pins.
            Base.CyDictionary<int, List<CyTermShape>> xance = new Base.CyDictionary<int, List<CyTermShape>>();
            // cluster by x location
            foreach (CyTermShape term in leftRightTerms)
            {
                int x = (int)term.Shape.EditBounds.X;
                xance.AddToList(x, term);
            }

            foreach (int x in xance.Keys)
            {
                // Sorted top to bottom, so only the first and last in a column get Top and Bottom
                // clearance.
                xance[x].Sort(CompareY);
                bool hullEdge = (x == hull.Left);
                // The column counts as the right edge when it lies within its first terminal's
                // width plus 2 of the hull's right side.
                bool outerEdge = (hull.Right - x) < (int)xance[x][0].Shape.EditBounds.Width + 2;
                if (!outerEdge && !hullEdge)
                {
                    // A column on neither edge is assigned to whichever side is closer; a tie goes
                    // to the left (hull) edge.
                    if (Math.Abs(hull.Right - x) < Math.Abs((hull.Left - x)))
                    {
                        outerEdge = true;
                    }
                    else
                    {
                        hullEdge = true;
                    }
                }
                int count = xance[x].Count;
                for (int k = 0; k < count; k++)
                {
                    CyTermShape term = xance[x][k];
                    var clearances = new HashSet<Base.CyProjectionDirection>();
                    if (k == 0)
                    {
                        clearances.Add(Base.CyProjectionDirection.Top);
                    }
                    if (k == count - 1)
                    {
                        clearances.Add(Base.CyProjectionDirection.Bottom);
                    }
                    if (hullEdge)
                    {
                        clearances.Add(Base.CyProjectionDirection.Left);
                    }
                    if (outerEdge)
                    {
                        clearances.Add(Base.CyProjectionDirection.Right);
                    }
                    // Add throws if one terminal appears twice; it can appear in only one
                    // orientation list.
                    ret.Add(term, clearances);
                }
            }

            {
                // The same rules for vertical terminals, grouped by row: Left and Right for the
                // row's ends, Top and Bottom for the hull side.
                Base.CyDictionary<int, List<CyTermShape>> yance = new Base.CyDictionary<int, List<CyTermShape>>();
                foreach (CyTermShape term in topBotTerms)
                {
                    int y = (int)term.Shape.EditBounds.Y;
                    yance.AddToList(y, term);
                }

                foreach (int y in yance.Keys)
                {
                    yance[y].Sort(CompareX);
                    bool hullEdge = (y == hull.Top);
                    bool outerEdge = (hull.Bottom - y) < (int)yance[y][0].Shape.EditBounds.Height + 2;
                    if (!outerEdge && !hullEdge)
                    {
                        if (Math.Abs(hull.Bottom - y) < Math.Abs(hull.Top - y))
                        {
                            outerEdge = true;
                        }
                        else
                        {
                            hullEdge = true;
                        }
                    }
                    int count = yance[y].Count;
                    for (int k = 0; k < count; k++)
                    {
                        CyTermShape term = yance[y][k];
                        HashSet<Base.CyProjectionDirection> clearances = new HashSet<Base.CyProjectionDirection>();
                        if (k == 0)
                        {
                            clearances.Add(Base.CyProjectionDirection.Left);
                        }
                        if (k == count - 1)
                        {
                            clearances.Add(Base.CyProjectionDirection.Right);
                        }
                        if (hullEdge)
                        {
                            clearances.Add(Base.CyProjectionDirection.Top);
                        }
                        if (outerEdge)
                        {
                            clearances.Add(Base.CyProjectionDirection.Bottom);
                        }
                        ret.Add(term, clearances);
                    }
                }
                return ret;
            }
        }

        private static int CompareX(CyShape s1, CyShape s2)
        {
            float x1Diff = s1.EditBounds.X;
            return x1Diff.CompareTo(s2.EditBounds.X);
        }

        private static int CompareY(CyShape s1, CyShape s2)
        {
            float y1Diff = s1.EditBounds.Y;
            return y1Diff.CompareTo(s2.EditBounds.Y);
        }

        /// <summary>
        /// Given a collection of CyInstObstacles, generate the vertex coordinates that will be
        /// written to the circuit description file, as well as setting up a translate table
        /// to the local database indices that can be used to connect up the vertices to
        /// the local database instances when the differential is returned.
        /// </summary>
        /// <param name="obstacles"></param>
        /// <param name="translateTable">output param that lets us go from obst #1 in the 
        /// circuit description to the item in the local database that maps to obst #1</param>
        public static IEnumerable<CyRectangularObstacle> InstanceObstacleCoordinates(IEnumerable<CyInstObstacle> obstacles,
                                                                     Base.CyDictionary<uint, int> translateTable)
        {
            List<CyRectangularObstacle> ret = new List<CyRectangularObstacle>();
            foreach (CyInstObstacle instObs in obstacles)
            {
                CyRectangularObstacle obstacle = instObs.Obstacle;
                // Maps the local unique id to the router's obstacle id; DeriveStartEnd later uses
                // it to turn anchor obstacle ids into router ids.
                translateTable.Add(instObs.UniqueId, obstacle.Id);
                ret.Add(obstacle);
            }
            return ret;
        }

        /// <summary>
        /// Given a collection of CyWireObstacles, generate the vertex coordinates that will be
        /// written to the circuit description file, as well as setting up a translate table
        /// to the local database indices that can be used to connect up the vertices to
        /// the local database instances when the differential is returned.
        /// </summary>
        /// <param name="wireObstacles"></param>
        /// <param name="translateTable">output param that lets us go from obst #1 in the 
        /// circuit description to the item in the local database that maps to obst #1</param>
        public static IEnumerable<CyLineObstacle> WireObstacleCoordinates(IEnumerable<CyWireObstacle> wireObstacles, 
            Base.CyDictionary<uint, int> translateTable)
        {
            List<CyLineObstacle> ret = new List<CyLineObstacle>();
            foreach (CyWireObstacle wire in wireObstacles)
            {
                CyLineObstacle obstacle = wire.Obstacle;
                // Wire ids share the translate table with instance ids, so the two kinds of unique
                // id must not clash or Add throws.
                translateTable.Add(wire.UniqueId, obstacle.Id);
                ret.Add(obstacle);
            }
            return ret;
        }

        /// <summary>
        /// Given the ends of a wire, find all the terminals connected at the given ending points.
        /// This will let the wire know who it's touching so we can change the selection status accordingly.
        /// </summary>
        /// <param name="current"></param>
        /// <param name="allConnectionPoints"></param>
        /// <param name="adjacentWires"></param>
        /// <param name="adjacentTerms"></param>
        static void FindAdjacent(ICyRbrMovableAnchor current,
                                  Base.CyDictionary<PointF, List<ICyRbrMovableAnchor>> allConnectionPoints,
                                  List<ICyRbrMovableAnchor> adjacentWires,
                                  List<ICyRbrMovableAnchor> adjacentTerms)
        {
            adjacentWires.Clear();
            adjacentTerms.Clear();

            // all connections will be present via the start locations
            List<ICyRbrMovableAnchor> vertsHere = allConnectionPoints[current.StartingLocation.ToPointF()];
            foreach (ICyRbrMovableAnchor other in vertsHere)
            {
                // Reference comparison: every other anchor at the same point counts, including the
                // other end of a zero-length wire.
                if (other != current)
                {
                    if (other is CyRbrWireAnchor)
                    {
                        adjacentWires.Add(other);
                    }
                    else
                    {
                        adjacentTerms.Add(other);
                    }
                }
            }
        }

        /// <summary>
        /// Certain kinds of vertices in an RBR Circuit Description can't specify their shape at ends of connections; instead,
        /// they specify the shape as zero, and then add a pickable clearance in each direction (left, right, up, down) when the
        /// edges are not at the Hull.  We indicated above that this information should be on the CyRbrTermAnchors
        /// for easy hierarchical lookup.  So, when we process a connection pair and it is a CyRbrTermAnchor, we will want
        /// to pull this clearance information out of the terminal's containing shape and cache it for use with the
        /// RBR connection pair as a whole.
        /// 
        /// The first parameter of the table is null if this feature doesn't exist for this shape; it's set to false
        /// if it does exist, and it does exist, but the terminal in question doesn't have that clearance.  It's only
        /// set to true if all the necessary criteria are met.
        /// </summary>
        /// <param name="connections"></param>
        /// <param name="termTable"></param>
        public static void ElaborateStartEndVertices(IEnumerable<CyRbrAnchorPointPair> connections, 
            Base.CyDictionary<CyShape, uint> shapeObstacleTable,
            Base.CyDictionary<CyShape, ISet<Base.CyProjectionDirection>> termTable)
        {
            foreach (CyRbrAnchorPointPair pair in connections)
            {
                // Anchors whose parent has no obstacle keep their current ObstacleId, which maps
                // through key 0 in DeriveStartEnd.
                if (pair.Start.Parent != null && shapeObstacleTable.ContainsKey(pair.Start.Parent))
                {
                    pair.Start.ObstacleId = shapeObstacleTable[pair.Start.Parent];
                }

                CyRbrTermAnchor start;
                if ((start = (pair.Start as CyRbrTermAnchor)) != null)
                {
                    CopyClearances(start, termTable);
                }


                if (pair.End.Parent != null && shapeObstacleTable.ContainsKey(pair.End.Parent))
                {
                    pair.End.ObstacleId = shapeObstacleTable[pair.End.Parent];
                }

                CyRbrTermAnchor end;
                if ((end = (pair.End as CyRbrTermAnchor)) != null)
                {
                    CopyClearances(end, termTable);
                }
            }
        }

        private static void CopyClearances(CyRbrTermAnchor anchor, Base.CyDictionary<CyShape, ISet<Base.CyProjectionDirection>> termTable)
        {
            ISet<Base.CyProjectionDirection> clearances;
            // A missing entry and a null entry are treated alike: every direction flag becomes
            // null, meaning there is no clearance information, not "no clearance".
            if (termTable.TryGetValue(anchor.Shape, out clearances) && clearances != null)
            {
                anchor.ClearLeft = clearances.Contains(Base.CyProjectionDirection.Left);
                anchor.ClearRight = clearances.Contains(Base.CyProjectionDirection.Right);
                anchor.ClearUp = clearances.Contains(Base.CyProjectionDirection.Top);
                anchor.ClearDown = clearances.Contains(Base.CyProjectionDirection.Bottom);
            }
            else
            {
                anchor.ClearLeft = anchor.ClearRight = anchor.ClearUp = anchor.ClearDown = null;
            }
        }

        internal enum TerminalOrientation
        {
            UNKNOWN,
            HORIZONTAL, // like an IO pin; current flows to and from left-to-right
            VERTICAL,   // like a power or ground terminal; current flows from up-to-down or down-to-up
        }

    }
}

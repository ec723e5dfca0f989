/*
 * Routes wires as orthogonal paths between paired start and end vertices, one pair at a time,
 * around rectangular and line obstacles. SingleRouteIteration moves all geometry into positive
 * coordinates and loads the obstacles. For each pair it builds the search graph and extracts a
 * path, or uses a direct Manhattan segment when the path tree does not reach both ends. It then
 * checks the path, merges colinear pieces and appends the result to m_finalRoutes. After each pair
 * the obstacles are reloaded and every route found so far goes to ConvertToRectangularObstacles.
 * IsIntersecting, RemoveLoop, ConnectedEdge and LoopReduce find a horizontal and a vertical edge
 * that cross and replace the closed corner loop they form with two shorter edges.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace NorleNo.Common.Base
{
	public partial class CyRubberBandRouter : IDisposable
	{
		#region Dispose
		/// <summary>
		/// The body is empty, so calling Dispose releases nothing and has no effect.
		/// </summary>
		public void Dispose()
		{
		}
		#endregion

		/// <summary>
		/// Returns true to signal a stop or failure and false otherwise. A stop or failure is a
		/// timeout, a failed graph build, an exception during path extraction, a failed obstacle or
		/// consistency check, or a finished route that fails the final checks. startVs and endVs
		/// are paired by index, so endVs needs at least as many entries as startVs. Both obstacle
		/// lists are rewritten: rectangularObstacleList ends up holding m_rectangularObstacleSet,
		/// and lineObstacleList is emptied.
		/// </summary>
		private bool SingleRouteIteration(List<CyVertex> startVs, List<CyVertex> endVs,
			List<CyRectangularObstacle> rectangularObstacleList,
			List<CyLineObstacle> lineObstacleList)
		{
			Hashtable connectedEnd;
			Hashtable parents;
			Hashtable visited;
			Hashtable leafNode;
			Hashtable edgeType;
			SortedDictionary<int, List<CyVertex>> fromLeafNode;

			
			// Copy of the caller's line obstacles, from which m_lineObstacleSet is rebuilt at the
			// end.
			List<CyLineObstacle> tmpLineObstacleList = new List<CyLineObstacle>();

			connectedEnd = new Hashtable();
			parents = new Hashtable();
			visited = new Hashtable();
			leafNode = new Hashtable();
			edgeType = new Hashtable();
			fromLeafNode = new SortedDictionary<int, List<CyVertex>>();

			int minX = 0, minY = 0, maxX = 0, maxY = 0;
			// The minX and minY returned here are needed later to shift everything back, and all
			// four bounds are reused for the final range check.
			TransformToPositiveCoordinate(ref startVs, ref endVs, ref rectangularObstacleList, ref lineObstacleList, ref minX, ref minY, ref maxX, ref maxY);
			this.minX=minX;
			this.minY=minY;
			this.maxX=maxX;
			this.maxY=maxY;
			bool exitRouter = false;
			ClearAll(true);
			foreach (CyRectangularObstacle obs in rectangularObstacleList)
			{
				AddRectangularObstacle(obs);
			}

			foreach (CyLineObstacle obs in lineObstacleList)
			{

				// An id of -1 means none was assigned, so the overload without an id is used.
				if (obs.getId() != -1)
					AddLineObstacle(obs, obs.getId());
				else
					AddLineObstacle(obs);

				tmpLineObstacleList.Add(obs);


			}

			// The caller's lists are replaced: the rectangle list is refilled from
			// m_rectangularObstacleSet and used for the reloads between pairs, while the line list
			// stays empty from here on.
			rectangularObstacleList.Clear();
			lineObstacleList.Clear();

			foreach (CyRectangularObstacle obs in m_rectangularObstacleSet)
			{
				rectangularObstacleList.Add(obs);
			}
			
			// For each start-end point construct path
			for (int q = 0; q < startVs.Count && !exitRouter; q++)
			{
				// Checked before each pair, so a timeout stops the remaining pairs; routes already
				// in m_finalRoutes are dropped after the loop when StopRouting is set.
				if (StopRouting)
				{
					m_failureMessage = "Rubber banding for wires timed out.";
					exitRouter = true;
					break;
				}
				CyVertex sv;
				CyVertex ev;
				CyVertex startpoint2 = new CyVertex();

				sv = startVs[q];
				ev = endVs[q];
 
				// Marks each endpoint as exactly one of start or end, and not a corner, before it
				// is registered with the router.
				sv.Corner = false;
				sv.SetStartVertex(true);
				sv.SetEndVertex(false);
				ev.Corner = false;
				ev.SetEndVertex(true);
				ev.SetStartVertex(false);

				AddStartVertex(sv); 
				AddEndVertex(ev); 
 
				int diffX;
				int diffY;
				diffX = sv.X - ev.X;
				diffY = sv.Y - ev.Y;
				if (diffX < 0)
					diffX *= -1;
				if (diffY < 0)
					diffY *= -1;
				// When the vertical distance is at least the horizontal one, the choice goes by X,
				// otherwise by Y. Example: sv=(0,0), ev=(10,50) gives diffX=10 <= diffY=50 and
				// sv.X < ev.X, so start 1 and end 0; sv=(0,0), ev=(50,10) gives start 3 and end 2.
				if (diffX <= diffY)
				{
					if (sv.X < ev.X)
					{
						m_prefStartProj = 1; // Better into right direction 
						m_prefEndProj = 0;
					}
					else
					{
						m_prefStartProj = 0;
						m_prefEndProj = 1;
					}
				}
				else
				{
					if (sv.Y < ev.Y)
					{
						m_prefStartProj = 3; // Better into down direction 
						m_prefEndProj = 2;
					}
					else
					{
						m_prefStartProj = 2;
						m_prefEndProj = 3;
					}
				}

				//
				// Build orthogonal shortest path graph
				//
				if (!BuildOASG(true, q == 0))
				{
					// A graph that cannot be built ends routing for this pair and all later ones;
					// the second argument to BuildOASG is true only for the first pair.
					exitRouter = true;
					break;
				}

				// Route edges grouped by their start vertex and ordered by CyVertexComparerOASG;
				// filled either by the direct Manhattan check or by ManhattanPathFinder.
				SortedDictionary<CyVertex, List<CyEdge>> rt = new SortedDictionary<CyVertex, List<CyEdge>>(new CyVertexComparerOASG());
				// When m_trivialRouteCompleted is set, the path search is skipped and this pair
				// adds nothing to m_finalRoutes here; the clearing and reload below still run.
				if (!m_trivialRouteCompleted)
				{
					//
					// Do more sophisticated shortest path
					//

					SortedDictionary<CyVertex, List<CyEdge>> orderedEdges = GetGraph().GetOrderedEdges();

					Hashtable edgeType2 = new Hashtable();

					bool manhattanConstructed = false;
					List<CyVertex> sMV = new List<CyVertex>();
					
					
						// From here the search runs between the projected points for pair q, not
						// the raw vertices.
						sv = GetProjectedStartPoint(q);
						ev = GetProjectedEndPoint(q);
					
					
					// ExtractPaths is called before ExtractRootToLeafPath with the same
					// connectedEnd table, and parents, passed to the second call, is what the
					// endpoint test below inspects.
					try
					{
						///<summary>
						/// Get paths
						///</summary
						GetGraph().ExtractPaths(sv, ev, ref visited, ref connectedEnd);

					}
					catch (System.StackOverflowException)
					{
						exitRouter = true;
						break;
					}
					try
					{
						///<summary>
						/// Get paths
						///</summary
						GetGraph().ExtractRootToLeafPath(sv, ev, ref parents, ref connectedEnd);
					}
					catch (System.StackOverflowException)
					{
						exitRouter = true;
						break;
					}

					bool isDone = false;
					if (!(parents.ContainsKey(sv) || parents.ContainsValue(sv))
						|| !(parents.ContainsKey(ev) || parents.ContainsValue(ev)))
					{
						// So we have situations where an obstacle is encircling the start or end point.
						// Therefore we could not extract a route from leaf node to root. 
						// We can try to construct a direct line from start to end point and check whether
						// that's line is free. In this case we can skip the elaborate path search...
						int manhDir = -1;
						List<int> lineCoordIgnore = new List<int>();
						#region directManhattanCheck
						// A non-negative result is used as the Manhattan attribute of a single
						// straight edge from sv to ev; a negative result means no such edge is
						// placed.
						int direction = ManhattanDirection(sv, ev, ref m_verticalObs, ref m_horizontalObs, ref manhDir, true, lineCoordIgnore);
						#endregion

						if (direction >=0)
						{
							CyEdge me = new CyEdge(sv, ev);
							me.SetManhattanAttribute(direction);

							if (rt.ContainsKey(sv))
							{
								rt[sv].Add(me);
							}
							else
							{
								List<CyEdge> newRoute = new List<CyEdge>();
								newRoute.Add(me);
								rt.Add(sv, newRoute);
							}
							isDone = true;
						}
						else
						{
							// Besides the message, this sets m_needToTryWithMoreGuidePoints and
							// clears m_trySmartProj for whoever reads them after this call; all
							// later pairs are abandoned.
							m_failureMessage = "Rubber banding could not find enough room to place the wires. The schematic region involved in the rubber banding move could be too crowded.";
							exitRouter = true;
							m_needToTryWithMoreGuidePoints=true;
							m_trySmartProj = false;
							break;
						}
					}
					if (!isDone)
					{
						// The path finder is seeded with the start vertex in sMV; sMV and rt are
						// cleared once the route is stored.
						sMV.Add(sv);
						ManhattanPathFinder(sv, ev, ref sMV, ref orderedEdges, ref rt,
							ref edgeType2, ref manhattanConstructed, false);
					}
					// Flattens rt into one list so the obstacle check sees every edge of this
					// route, whatever its start vertex.
					List<CyEdge> allKeys = new List<CyEdge>();
					foreach (KeyValuePair<CyVertex, List<CyEdge> > anE in rt)
					{
						foreach (CyEdge e in anE.Value)
						{
							allKeys.Add(e);
						}
					}
					if(!FinalObstacleAvoidanceCheckOk(allKeys, new List<int>() )) 
					{
                        exitRouter = true;
                        break;
					}
					
					SortedDictionary<int, List<CyEdge> > finalMapHori = new SortedDictionary<int, List<CyEdge>>();
					SortedDictionary<int, List<CyEdge> > finalMapVert = new SortedDictionary<int, List<CyEdge>>();

					// CheckConsistency sorts the route into finalMapHori and finalMapVert, keyed
					// by an int; a false result ends all routing.
					if (!CheckConsistency(ref finalMapHori, ref finalMapVert,
							ref rt, q))
					{
						exitRouter = true;
						break;
					}

					List<CyEdge> tempFinalEdges = new List<CyEdge>();
                    List<CyEdge> vedges = new List<CyEdge>();
                    List<CyEdge> hedges = new List<CyEdge>();
                    // Merge horizontal and vertical edges
					foreach (KeyValuePair<int, List<CyEdge> >iter in finalMapHori)
                    {
						foreach (CyEdge ee in iter.Value){
							// Only edges from finalMapHori whose endpoints share X are collected.
							// Any other edge ends the whole call at once with true, before the
							// coordinates are shifted back and before m_lineObstacleSet is
							// rebuilt.
							if(ee.From().X != ee.To().X){ return true; }
                            hedges.Add(ee);
						}
					}
                    // Each list is merged on its own, so an edge from one map is never joined with
                    // an edge from the other.
                    MergeColinearWires( ref hedges, true);
					foreach (KeyValuePair<int, List<CyEdge> >iter in finalMapVert){
						foreach (CyEdge ee in iter.Value){
							// Same rule for finalMapVert: only edges whose endpoints share Y are
							// kept, and any other edge returns true at once.
							if(ee.From().Y != ee.To().Y){ return true; }
                            vedges.Add(ee);
						}
					}
                    MergeColinearWires( ref vedges, false);
                    // There is a rare condition that an inner loop with 
                    // equal lines and overlapping start and endpoint vertices crossing
                    // the path of the current route is created. 
                    // Optically it should be removed instead of introducing unnecessary
                    // corner points. We test this case and remove such loops
                    if(CanRemoveLoop(hedges, vedges))
                    {
                        RemoveLoop(ref hedges, ref vedges);
                    }
                    foreach (CyEdge ee in hedges)
                    {
					    tempFinalEdges.Add(ee);
                    }
                    foreach (CyEdge ee in vedges)
                    {
					    tempFinalEdges.Add(ee);
                    }
					// One list per routed pair, with the finalMapHori edges first, then the
					// finalMapVert ones.
					m_finalRoutes.Add(tempFinalEdges);
					rt.Clear();
					sMV.Clear();
				} //if(!m_trivialRouteCompleted)
					
					// These tables are shared by all pairs, so they are emptied even when the path
					// search was skipped.
					parents.Clear();
					visited.Clear();
					connectedEnd.Clear();
					leafNode.Clear();
					edgeType.Clear();
					fromLeafNode.Clear();
					
					#region ClearAndReload

					// Reloads obstacles from the snapshot taken before the loop; lineObstacleList
					// was emptied there, so only rectangles are re-added.
					ClearAll(false);

					foreach (CyRectangularObstacle obs in rectangularObstacleList)
					{
						AddRectangularObstacle(obs);
					}

					foreach (CyLineObstacle obs in lineObstacleList)
					{

						AddLineObstacle(obs, obs.getId());
					}
					#endregion
                    
					// Rectangle approach
					List<CyEdge> tempList = new List<CyEdge>();
					// Gathers every edge of all routes so far, not only this pair's, before the
					// call to ConvertToRectangularObstacles.
					foreach (List<CyEdge> rList in m_finalRoutes)
					{
						foreach (CyEdge me in rList)
						{
							tempList.Add(me);
						}

					}
					
					ConvertToRectangularObstacles(tempList, false);
			}
			// Shifts everything back by the same minX and minY found at the start.
			TransformToOriginalCoordinate(ref startVs, ref endVs, ref rectangularObstacleList, ref lineObstacleList, minX, minY);           

			// The line obstacle set is rebuilt from the copy made before routing.
			m_lineObstacleSet.Clear();
			foreach(CyLineObstacle oll in tmpLineObstacleList)
			{
				m_lineObstacleSet.Add(oll);
			}
			
			// A timeout discards all routes, including those finished before it.
			if (StopRouting == true)
			{
				m_failureMessage = "Rubber banding for wires timed out.";
				m_finalRoutes.Clear();
				exitRouter = true;
			}
			
			#region Return
			// With a hard bounding box of positive area, only CheckRouteResultsAgainstBoundingBox
			// decides, and a false from it falls through to exitRouter. Otherwise each edge is
			// tested below for being diagonal or lying outside the transform bounds.
			if (GetArea(m_boundingBox) > 0 && m_boundingBox.IsHardObs())
			{
				if (CheckRouteResultsAgainstBoundingBox(m_boundingBox))
					return true;
			}
			else
			{
				foreach (List<CyEdge> rList in m_finalRoutes)
				{
					foreach (CyEdge me in rList)
					{
						if (me.From().X != me.To().X && me.From().Y != me.To().Y)
						{
							//corner -> error message
							return true;
						}
						// Up to 10 units past the bounds are tolerated. Example: with maxX=200, a
						// point at X=210 passes and one at X=211 makes the call return true.
						if (me.From().X > maxX + 10 || me.From().Y > maxY + 10 || me.To().X > maxX + 10 || me.To().Y > maxY + 10)
						{
							//point out of total boundingbox -> error message
							return true;
						}
						if (me.From().X < minX - 10 || me.From().Y < minY - 10 || me.To().X < minX - 10 || me.To().Y < minY - 10)
						{
							//point out of total boundingbox -> error message
							return true;
						}
					}
				}
			}
			#endregion Retrun
			return exitRouter;
		}
        /// <summary>
        /// Finds a strict crossing of one vertical and one horizontal edge and writes the point
        /// into the v the caller supplies. An edge counts as horizontal when its endpoints differ
        /// in X, so a zero-length edge counts as vertical. Same-orientation edges never cross here,
        /// and touching at an endpoint does not count because every comparison is strict. Example:
        /// e1=(5,0)-(5,10), e2=(0,3)-(8,3) gives 0&lt;5&lt;8 and 0&lt;3&lt;10, so v=(5,3).
        /// </summary>
        private bool IsIntersecting(CyEdge e1, CyEdge e2, ref CyVertex v)
        {
            bool e1Hori = (e1.From().X == e1.To().X) ? false: true;
            bool e2Hori = (e2.From().X == e2.To().X) ? false: true;
            if(e1Hori == e2Hori){
                return false;
            }
            if(!e1Hori){
                // The paired branches cover both orders of From and To on each edge, so the result
                // does not depend on edge direction.
                if(e2.From().X < e1.From().X && e1.From().X < e2.To().X){
                    if(e1.From().Y < e2.From().Y && e2.From().Y < e1.To().Y){
                        v.X = e1.From().X; v.Y = e2.From().Y;
                        return true;
                    }
                    if(e1.To().Y <  e2.From().Y && e2.From().Y < e1.From().Y){
                        v.X = e1.From().X; v.Y = e2.From().Y;
                        return true;
                    }
                }
                if(e2.To().X < e1.From().X && e1.From().X < e2.From().X){
                    if(e1.From().Y < e2.From().Y && e2.From().Y < e1.To().Y){
                        v.X = e1.From().X; v.Y = e2.From().Y;
                        return true;
                    }
                    if(e1.To().Y <  e2.From().Y && e2.From().Y < e1.From().Y){
                        v.X = e1.From().X; v.Y = e2.From().Y;
                        return true;
                    }
                }
            }
            else{
                if(e1.From().X < e2.From().X && e2.From().X < e1.To().X){
                    if(e2.From().Y < e1.From().Y && e1.From().Y < e2.To().Y){
                        v.X = e2.From().X; v.Y = e1.From().Y;
                        return true;
                    }
                    if(e2.To().Y <  e1.From().Y && e1.From().Y < e2.From().Y){
                        v.X = e2.From().X; v.Y = e1.From().Y;
                        return true;
                    }
                }
                if(e1.To().X < e2.From().X && e2.From().X < e1.From().X){
                    if(e2.From().Y < e1.From().Y && e1.From().Y < e2.To().Y){
                        v.X = e2.From().X; v.Y = e1.From().Y;
                        return true;
                    }
                    if(e2.To().Y <  e1.From().Y && e1.From().Y < e2.From().Y){
                        v.X = e2.From().X; v.Y = e1.From().Y;
                        return true;
                    }
                }
            }
            return false;
        }
        private bool CanRemoveLoop(List<CyEdge> horiE, List<CyEdge> vertE)
        {
            return false;
        }
        /// <summary>
        /// Scans horizontal-vertical pairs in list order and reduces only the first crossing found,
        /// so at most one loop is removed per call.
        /// </summary>
        private void RemoveLoop(ref List<CyEdge> horiE, ref List<CyEdge> vertE)
        {
            for(int ix = 0; ix < horiE.Count; ix++)
            {
                for(int iy = 0; iy < vertE.Count; iy++)
                {
                    CyVertex v = new CyVertex(0,0);
                    if(IsIntersecting(horiE[ix], vertE[iy], ref v))
                    {
                        LoopReduce(ix, iy, ref horiE, ref vertE, v);
                        return;
                    }
                 }
            }
        }
         /// <summary>
         /// True when the two edges share any endpoint by coordinates, whatever their direction; a
         /// crossing in the middle of an edge does not count.
         /// </summary>
         private bool ConnectedEdge(CyEdge x, CyEdge y)
        {
                if(x.From().X == y.From().X && x.From().Y == y.From().Y) return true;
                if(x.From().X == y.To().X && x.From().Y == y.To().Y) return true;
                if(x.To().X == y.From().X && x.To().Y == y.From().Y) return true;
                if(x.To().X == y.To().X && x.To().Y == y.To().Y) return true;
				return false;
        }
         /// <summary>
         /// Removes a closed loop made of four edges: the crossing edges hedge and vedge, an edge
         /// left[x] joined to vedge and an edge right[y] joined to hedge, where left[x] and
         /// right[y] meet. The four are replaced by two edges from v to the far ends of hedge and
         /// vedge, keeping those edges' type and Manhattan attributes. Example: hedge=(0,5)-(10,5),
         /// vedge=(5,0)-(5,10), left=(0,0)-(5,0), right=(0,5)-(0,0) yield (5,5)-(10,5) and
         /// (5,5)-(5,10).
         /// </summary>
         private void LoopReduce(int ix, int iy, ref List<CyEdge> horiE, ref List<CyEdge> vertE, CyVertex v)
        {
            CyEdge vedge = vertE[iy];
            CyEdge hedge = horiE[ix];
            List<CyEdge>toRemove = new List<CyEdge>();
            List<CyEdge>newList = new List<CyEdge>();
            toRemove.Add(horiE[ix]);
            toRemove.Add(vertE[iy]);
            List<CyEdge>left = new List<CyEdge>();
            // Horizontal edges sharing an endpoint with vedge; hedge meets vedge only at interior
            // points, so it is never picked up here.
            foreach(CyEdge ce in horiE)
            {
                if(ConnectedEdge(ce, vedge))
                {
                    left.Add(ce);
                }
            }
            List<CyEdge>right = new List<CyEdge>();
            foreach(CyEdge ce in vertE)
            {
                if(ConnectedEdge(ce, hedge))
                {
                    right.Add(ce);
                }
            }
            // With more than two candidates on either side nothing is attempted and the lists stay
            // unchanged.
            if(left.Count <= 2 && right.Count <= 2)
            {
                // Tries the four left/right pairings; indices past a list's end are skipped, so a
                // single candidate on a side still works.
                for(int i=0;i<4;i++)
                {
                    int x, y;
                    x = y = 0;
                    if(i==0){ x = 0; y = 0;}
                    if(i==1){ x = 0; y = 1;}
                    if(i==2){ x = 1; y = 0;}
                    if(i==3){ x = 1; y = 1;}
                    if(x >= left.Count) continue;
                    if(y >= right.Count) continue;
                    if(ConnectedEdge(left[x], right[y]))
                    {

                        toRemove.Add(left[x]);
                        toRemove.Add(right[y]);
                        // The endpoint of vedge touched by the left edge lies on the loop, so the
                        // new edge runs from v to vedge's other end.
                        if(left[x].From().X == vedge.From().X && left[x].From().Y == vedge.From().Y)
                        {
                            CyEdge e = new CyEdge(v, vedge.To());
                            e.SetEdgeTypeAttribute( vedge.GetEdgeTypeAttribute());
                            e.SetManhattanAttribute( vedge.GetManhattanAttribute());
                            newList.Add(e);
                        }
                        if(left[x].To().X == vedge.From().X && left[x].To().Y == vedge.From().Y)
                        {
                            CyEdge e = new CyEdge(v, vedge.To());
                            e.SetEdgeTypeAttribute( vedge.GetEdgeTypeAttribute());
                            e.SetManhattanAttribute( vedge.GetManhattanAttribute());
                            newList.Add(e);
                        }
                        if(left[x].From().X == vedge.To().X && left[x].From().Y == vedge.To().Y)
                        {
                            CyEdge e = new CyEdge(v, vedge.From());
                            e.SetEdgeTypeAttribute( vedge.GetEdgeTypeAttribute());
                            e.SetManhattanAttribute( vedge.GetManhattanAttribute());
                            newList.Add(e);
                        }
                        if(left[x].To().X == vedge.To().X && left[x].To().Y == vedge.To().Y)
                        {
                            CyEdge e = new CyEdge(v, vedge.From());
                            e.SetEdgeTypeAttribute( vedge.GetEdgeTypeAttribute());
                            e.SetManhattanAttribute( vedge.GetManhattanAttribute());
                            newList.Add(e);
                        }
                        // Likewise, the endpoint of hedge touched by the right edge lies on the
                        // loop, so the new edge runs from v to hedge's other end.
                        if(right[y].From().X == hedge.From().X && right[y].From().Y == hedge.From().Y)
                        {
                            CyEdge e = new CyEdge(v, hedge.To());
                            e.SetEdgeTypeAttribute( hedge.GetEdgeTypeAttribute());
                            e.SetManhattanAttribute( hedge.GetManhattanAttribute());
                            newList.Add(e);
                        }
                        if(right[y].To().X == hedge.From().X && right[y].To().Y == hedge.From().Y)
                        {
                            CyEdge e = new CyEdge(v, hedge.To());
                            e.SetEdgeTypeAttribute( hedge.GetEdgeTypeAttribute());
                            e.SetManhattanAttribute( hedge.GetManhattanAttribute());
                            newList.Add(e);
                        }
                        if(right[y].From().X == hedge.To().X && right[y].From().Y == hedge.To().Y)
                        {
                            CyEdge e = new CyEdge(v, hedge.From());
                            e.SetEdgeTypeAttribute( hedge.GetEdgeTypeAttribute());
                            e.SetManhattanAttribute( hedge.GetManhattanAttribute());
                            newList.Add(e);
                        }
                        if(right[y].To().X == hedge.To().X && right[y].To().Y == hedge.To().Y)
                        {
                            CyEdge e = new CyEdge(v, hedge.From());
                            e.SetEdgeTypeAttribute( hedge.GetEdgeTypeAttribute());
                            e.SetManhattanAttribute( hedge.GetManhattanAttribute());
                            newList.Add(e);
                        }
                    }
                }
                // Only a result of exactly two new edges is applied; with any other count the
                // lists stay as they were.
                if(newList.Count == 2)
                {	
                    List<CyEdge> newHori = new List<CyEdge>();
                    List<CyEdge> newVert = new List<CyEdge>();
                    // Edges in toRemove are dropped and the rest kept in order; each new edge goes
                    // to the vertical list when its endpoints share X.
                    foreach(CyEdge x in horiE){
                            if(!toRemove.Contains(x)){
                                newHori.Add(x);
                            }
                    }
                    foreach(CyEdge y in vertE){
                        if(!toRemove.Contains(y)){
                            newVert.Add(y);
                        }
                    }
                    foreach(CyEdge n in newList){
                        if(n.From().X == n.To().X){
                            newVert.Add(n);
                        }else{
                            newHori.Add(n);
                        }
                    }
                    // The lists are cleared and refilled in place, so the caller's list objects
                    // see the change.
                    horiE.Clear();
                    vertE.Clear();
                    foreach(CyEdge x in newHori){
                         horiE.Add(x);
                    }
                    foreach(CyEdge y in newVert){
                        vertE.Add(y);
                    }
                }
                                                    
            }

        }

    }
    }

/*
 * Routes wires around rectangular and line obstacles for the rubber banding step, within the
 * partial class CyRubberBandRouter. PerformRouting drives the flow: it snapshots the obstacle
 * lists, and when there are more than 150 obstacles it shrinks the work area with
 * ReduceBoundingBox and RemoveObstaclesOutsideBoundingBox before calling Route. When the trimmed
 * set is not used it restores the snapshots and resets m_boundingBox before routing again. Route
 * copies the start/end pairs and obstacles, grid-aligns the copies, writes the aligned obstacles
 * back into the caller's lists, then runs up to two passes of SingleRouteIteration, changing route
 * order and guide-point flags between passes. Instance fields such as m_boundingBox, m_routeOrder,
 * m_finalRoutes, the guide-point and smart-projection flags, StopRouting and m_failureMessage
 * carry settings and results between these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Class that handles the computation of wire bends in the rubber banding step
    /// </summary>
    public partial class CyRubberBandRouter : IDisposable
    {
        #region Public Wire Processing Methods

        /// <summary>
        /// Method to remove obstacles outside the opposite corners of the bounding box. Obstacles that overlap
        /// the bounding box are kept. Also the obstacles that hold a start or end point of a key value pair
        /// are always kept
        /// </summary>
        /// <param name="boundingBox">the bounding box rectangle</param>
        /// <param name="savedStartEndPairs">List of key value pairs of sources and sinks</param>
        /// <param name="savedRectangularObstacleList">List of shapes</param>
        /// <param name="savedLineObstacleList">list of line obstacles</param>
        public void RemoveObstaclesOutsideBoundingBox(CyRectangularObstacle boundingBox,
                                                        List<KeyValuePair<CyVertex, 
                                                        CyVertex>> savedStartEndPairs,
                                                        ref List<CyRectangularObstacle> 
                                                        savedRectangularObstacleList,
                                                        ref List<CyLineObstacle> savedLineObstacleList)
        {
            // The kept obstacles are gathered in a fresh list, which replaces the caller's
            // reference at the end, so the loop never edits the list it is walking.
            List<CyRectangularObstacle> newRectangularObstacleList = new List<CyRectangularObstacle>();
            // Set of obstacle ids that own an endpoint of some start/end pair, used as a Hashtable
            // key set (key and value are the same id). An obstacle whose id is in this set is kept
            // even when it lies wholly outside the box, so no wire loses the shape it starts or
            // ends on.
            Hashtable obsIds = new Hashtable();
            // Both endpoints of every pair are added. The ContainsKey checks stop Hashtable.Add
            // from throwing when two pairs share an obstacle. An endpoint whose ObsId is -1 puts
            // -1 in the set like any other id, so an obstacle whose getId() is -1 is kept too.
            for (int i = 0; i < savedStartEndPairs.Count; i++)
            {
                KeyValuePair<CyVertex, CyVertex> kvp = savedStartEndPairs[i];
				
				CyVertex src = kvp.Key as CyVertex;
                int obsId1 = src.ObsId;
				
				CyVertex dest = savedStartEndPairs[i].Value as CyVertex;
                int obsId2 = dest.ObsId;
				
                if (!obsIds.ContainsKey(obsId1))
                {
                    obsIds.Add(obsId1, obsId1);
                }
                if (!obsIds.ContainsKey(obsId2))
                {
                    obsIds.Add(obsId2, obsId2);
                }
            }
            // Each rectangle is kept if it owns a pair endpoint or touches the box. The Contains
            // checks keep an obstacle that appears more than once in the input from being added
            // twice.
            foreach (CyRectangularObstacle o in savedRectangularObstacleList)
            {
                if (obsIds.ContainsKey(o.getId()))
                {
                    if (!newRectangularObstacleList.Contains(o))
                    {
                        newRectangularObstacleList.Add(o);
                    }
                    // Endpoint-owning obstacles skip the geometric test entirely.
                    continue;
                }
                //if the rectangular obstacle is at least partially overlapping, keep it
                if (o.GetVertex(CyVertexLocation.TOPRIGHT).X >= boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X &&
                    o.GetVertex(CyVertexLocation.TOPLEFT).X <= boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X &&
                    o.GetVertex(CyVertexLocation.TOPLEFT).Y <= boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y &&                    
                    o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y >= boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y)
                {
                    // Reached only when the overlap test above passes. That test uses inclusive
                    // comparisons with Y growing downward (TOPLEFT.Y at or above BOTTOMLEFT.Y), so
                    // a rectangle that only shares an edge with the box still counts as
                    // overlapping. Example: box from (0,0) to (100,100) and obstacle from (100,40)
                    // to (150,60): 150 >= 0, 100 <= 100, 40 <= 100 and 60 >= 0, so it is kept.
                    if (!newRectangularObstacleList.Contains(o))
                    {
                        newRectangularObstacleList.Add(o);
                    }
                }
            }
            // Clear empties the list object the caller passed in, before the ref parameter is
            // pointed at the new list. Any other variable still holding the old list object sees
            // it empty from here on.
            savedRectangularObstacleList.Clear();
            savedRectangularObstacleList = newRectangularObstacleList;

            {
                // Line obstacles go through the same two-step filter: a kept id first, then an
                // overlap test against the box.
                List<CyLineObstacle> newLineObstacleList = new List<CyLineObstacle>();
                foreach (CyLineObstacle o in savedLineObstacleList)
                {
                    // Lines that own a pair endpoint are kept no matter where they lie.
                    if (obsIds.ContainsKey(o.getId()))
                    {
                        if (!newLineObstacleList.Contains(o))
                        {
                            newLineObstacleList.Add(o);
                        }
                        continue;
                    }
                    //find the X and Y bounds of the line. Note that is a vertical or horizontal line these
                    //bounds form the bounding box
                    int lowX = o.GetVertex(CyVertexLocation.TOPLEFT).X <= 
                                        o.GetVertex(CyVertexLocation.BOTTOMLEFT).X ? 
                                        o.GetVertex(CyVertexLocation.TOPLEFT).X : 
                                        o.GetVertex(CyVertexLocation.BOTTOMLEFT).X;
                    // A line stores its two endpoints in TOPLEFT and BOTTOMLEFT, in either order.
                    // Taking min and max of each axis gives its extent. Example: endpoints (10,50)
                    // and (10,20) give lowX = highX = 10, lowY = 20, highY = 50.
                    int highX = o.GetVertex(CyVertexLocation.TOPLEFT).X >
                                        o.GetVertex(CyVertexLocation.BOTTOMLEFT).X ?
                                        o.GetVertex(CyVertexLocation.TOPLEFT).X :
                                        o.GetVertex(CyVertexLocation.BOTTOMLEFT).X;
                    int lowY = o.GetVertex(CyVertexLocation.TOPLEFT).Y <=
                                        o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y ? 
                                        o.GetVertex(CyVertexLocation.TOPLEFT).Y : 
                                        o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                    int highY = o.GetVertex(CyVertexLocation.TOPLEFT).Y >
                                        o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y ?
                                        o.GetVertex(CyVertexLocation.TOPLEFT).Y :
                                        o.GetVertex(CyVertexLocation.BOTTOMLEFT).Y;
                    // Same inclusive overlap test as for rectangles, applied to the line's extent.
                    // With the example line and a box from (0,0) to (30,40): 10 >= 0, 10 <= 30, 20
                    // <= 40 and 50 >= 0, so the line is kept even though it runs past the box
                    // bottom.
                    if (highX >= boundingBox.GetVertex(CyVertexLocation.TOPLEFT).X &&
                        lowX <= boundingBox.GetVertex(CyVertexLocation.TOPRIGHT).X &&
                        lowY <= boundingBox.GetVertex(CyVertexLocation.BOTTOMLEFT).Y &&
                        highY >= boundingBox.GetVertex(CyVertexLocation.TOPLEFT).Y)
                    {
                        if (!newLineObstacleList.Contains(o))
                        {
                            newLineObstacleList.Add(o);
                        }
                    }
                }
                // As with the rectangles, the caller's original list object is emptied and the ref
                // parameter then points at the filtered list.
                savedLineObstacleList.Clear();
                savedLineObstacleList = newLineObstacleList;
            }
        }

        //  Method to check if a routed wire is going outside the input bounding box
        public bool CheckRouteResultsAgainstBoundingBox(CyRectangularObstacle boundingBox)
        {
            // Walks every edge of every final route and stops at the first endpoint found outside
            // the box. Returns true as soon as any wire leaves the box, and false when all
            // endpoints are inside or m_finalRoutes is empty.
            for (int i = 0; i < m_finalRoutes.Count; i++)
            {
                List<CyEdge> thisEdgeList = new List<CyEdge>();
                for (int j = 0; j < m_finalRoutes[i].Count; j++)
                {
                    int thisFromXVertexVal = m_finalRoutes[i][j].From().X;
                    int thisFromYVertexVal = m_finalRoutes[i][j].From().Y;
                    int thisToXVertexVal = m_finalRoutes[i][j].To().X;
                    int thisToYVertexVal = m_finalRoutes[i][j].To().Y;
                    // Fresh vertices are built from the edge coordinates alone, so only position
                    // is tested and no other vertex data of the route edges is involved.
                    CyVertex from = new CyVertex(thisFromXVertexVal, thisFromYVertexVal);
                    CyVertex to = new CyVertex(thisToXVertexVal, thisToYVertexVal);
                    // Both ends are tested because an edge can start inside the box and end
                    // outside it.
                    if (!IsPointContainedInRectangle(boundingBox, from))
                    {
                        return true;
                    }
                    if (!IsPointContainedInRectangle(boundingBox, to))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
		
        //function that performs router repeated attempts if the disposition of shapes is such that optimal routing
        //cannot be achieved on the first attempt
        public bool PerformRouting(List<KeyValuePair<CyVertex, CyVertex>> savedStartEndPairs, 
                                    List<CyRectangularObstacle> savedRectangularObstacleList, 
                                    List<CyLineObstacle> savedLineObstacleList)
        {
            // success holds the value returned by the last Route call, or true when the trimmed
            // set is judged not worth using.
            bool success = false;
            // Full copies of every obstacle, made before any trimming or grid alignment. Later
            // steps restore the lists from these copies, so the copies must be taken before
            // ReduceBoundingBox or Route change anything.
            List<CyRectangularObstacle> savedRectangularObstacleListBeforeBoundingBoxRestriction = new List<CyRectangularObstacle>();
            List<CyLineObstacle> savedLineObstacleListBeforeBoundingBoxRestriction = new List<CyLineObstacle>();
            // Copy constructors with the obstacle's own id keep ids intact, so
            // endpoint-to-obstacle links through ObsId still resolve after a restore.
            foreach (CyRectangularObstacle ob in savedRectangularObstacleList)
            {
                CyRectangularObstacle o = new CyRectangularObstacle(ob, ob.getId());
                savedRectangularObstacleListBeforeBoundingBoxRestriction.Add(o);
            }
            foreach (CyLineObstacle o in savedLineObstacleList)
            {
                CyLineObstacle lo = new CyLineObstacle(o, o.getId());
                savedLineObstacleListBeforeBoundingBoxRestriction.Add(lo);
            }
            bool continueToTryAgain = false;
            // Bounding-box trimming is tried only when there are more than 150 obstacles in total.
            // At 150 or fewer the full set is routed below.
            if ((savedRectangularObstacleList.Count + savedLineObstacleList.Count) > 150)
            {
                //trim only if lot of overhead
                m_boundingBox.SetHardObs(true);
                // The box is marked hard before it is reduced. The later restore paths replace
                // m_boundingBox with a new zero-sized box.
                ReduceBoundingBox(ref m_boundingBox, 
                                    savedStartEndPairs, 
                                    ref savedRectangularObstacleList,
                                    ref savedLineObstacleList);
                // Drops every obstacle that neither touches the reduced box nor owns a pair
                // endpoint. Because these lists are passed by ref, from here on the locals refer
                // to the filtered lists.
                RemoveObstaclesOutsideBoundingBox(m_boundingBox, 
                                                    savedStartEndPairs, 
                                                    ref savedRectangularObstacleList, 
                                                    ref savedLineObstacleList);
                // Ratio of obstacles left to obstacles before trimming, computed in floating point
                // by the *1.0. Example: 200 obstacles trimmed to 80 gives 0.4, so routing runs on
                // the trimmed set. Trimmed to 120 gives 0.6, so the trimmed set is not routed. The
                // divisor is always above 150 here, so it is never zero.
                if (((savedRectangularObstacleList.Count + savedLineObstacleList.Count)/
                    ((savedRectangularObstacleListBeforeBoundingBoxRestriction.Count + 
                    savedLineObstacleListBeforeBoundingBoxRestriction.Count)*1.0)) <= 0.5)
                {
                    // Routing on the trimmed set. Setting continueToTryAgain skips the full-set
                    // branch below, but the final block still runs whenever Route returns true.
                    success = Route(savedStartEndPairs, savedRectangularObstacleList, savedLineObstacleList);
                    continueToTryAgain = true;
                }
                else
                {
                    // Trimming removed too little. No routing happens here. success is set true,
                    // which sends control to the final block, and continueToTryAgain stays false,
                    // so the full-set branch below also runs when 150 or fewer obstacles remain.
                    success = true;
                }
            }
            if (!continueToTryAgain)
            {
                // Runs when trimming was not attempted (at most 150 obstacles), or when it was
                // skipped and the remaining count is 150 or less. With 120 remaining from the 0.6
                // example, this branch runs.
                if ((savedRectangularObstacleList.Count + savedLineObstacleList.Count) <= 150)
                {
                    // The lists are emptied and refilled from the snapshots, so this pass sees
                    // every original obstacle, not the trimmed subset.
                    savedRectangularObstacleList.Clear();
                    savedLineObstacleList.Clear();
                    foreach (CyRectangularObstacle o in savedRectangularObstacleListBeforeBoundingBoxRestriction)
                    {
                        savedRectangularObstacleList.Add(o);
                    }
                    foreach (CyLineObstacle o in savedLineObstacleListBeforeBoundingBoxRestriction)
                    {
                        savedLineObstacleList.Add(o);
                    }
                    // A new zero-sized box replaces any box reduced earlier, so ReduceBoundingBox
                    // starts from nothing, this time with the hard flag off.
                    m_boundingBox = new CyRectangularObstacle(true, new CyVertex(0, 0),
                                                    new CyVertex(0, 0),
                                                    new CyVertex(0, 0),
                                                    new CyVertex(0, 0));
                    m_boundingBox.SetHardObs(false);
                    ReduceBoundingBox(ref m_boundingBox, 
                                        savedStartEndPairs, 
                                        ref savedRectangularObstacleList, 
                                        ref savedLineObstacleList);
                    // Route grid-aligns the obstacles and writes the aligned copies back into
                    // these lists. That is why the final block restores from the snapshots again.
                    success = Route(savedStartEndPairs, savedRectangularObstacleList, savedLineObstacleList);
                    continueToTryAgain = true;
                }
            }
            // Runs when the last Route result (or the skip above) is true, or when no branch set
            // continueToTryAgain, which happens when trimming was skipped and more than 150
            // obstacles remain. It restores the full snapshot and routes once more.
            if (success || !continueToTryAgain)
            {
                savedRectangularObstacleList.Clear();
                savedLineObstacleList.Clear();
                foreach (CyRectangularObstacle o in savedRectangularObstacleListBeforeBoundingBoxRestriction)
                {
                    savedRectangularObstacleList.Add(o);
                }
                foreach (CyLineObstacle o in savedLineObstacleListBeforeBoundingBoxRestriction)
                {
                    savedLineObstacleList.Add(o);
                }
                // Unlike the branch above, the box is reset here without SetHardObs or
                // ReduceBoundingBox before Route is called.
                m_boundingBox = new CyRectangularObstacle(true, new CyVertex(0, 0),
                                                new CyVertex(0, 0),
                                                new CyVertex(0, 0),
                                                new CyVertex(0, 0));
                success = Route(savedStartEndPairs, savedRectangularObstacleList, savedLineObstacleList);
            }
            // The value returned by the last Route call made, or true only if no Route call
            // happened at all.
            return success;
        }

        /// <summary>
        /// Returns true when SingleRouteIteration returns true on the last attempt made, when the
        /// grid alignment returns true and no pass runs, or when routing is stopped by StopRouting.
        /// The caller's obstacle lists are overwritten with their grid-aligned copies as a side
        /// effect.
        /// </summary>
        public bool Route(List<KeyValuePair<CyVertex, CyVertex>> savedStartEndPairs,
                        List<CyRectangularObstacle> savedRectangularObstacleList,
                        List<CyLineObstacle> savedLineObstacleList)
        {
            // An already set stop flag ends the call before any state is cleared, and returns true
            // with the timeout message stored.
            if (StopRouting)
            {
                //Rubber banding timed out. return
                m_failureMessage = "Rubber banding for wires timed out.";
                return true;
            }
            // The timer only runs when an app exists and both performance logging and verbose are
            // on. The same condition guards the log line at the end.
            CyApp app = CyApp.GetCurrentApp();
            CyProfTimer mytimer = new CyProfTimer();
            if (app != null)
            {
                if (app.PerformanceLoggingEnabled && verbose)
                {
                    mytimer.Start();
                }
            }
            // Clears routing state left by an earlier call before any new attempt is built.
            ClearAllAtStart();
            // maxRetry of 2 allows retryIter values 0 and 1 inside the loop, so at most two passes
            // run, each calling SingleRouteIteration up to twice.
            int maxRetry = 2;
            bool continueToTryAgain = true;
            // Holds the latest true/false result from grid alignment or SingleRouteIteration. A
            // true value after a pass triggers the next pass.
            bool checkRouteResultsAgainstBoundingBox = true;
            List<CyVertex> orig_edges_from = new List<CyVertex>();
            List<CyVertex> orig_edges_to = new List<CyVertex>();
            int retryIter = 0;
            List<CyRectangularObstacle> beforeGridAlignRecObs = new List<CyRectangularObstacle>();
            List<CyRectangularObstacle> destBeforeGridAlignRecObs = new List<CyRectangularObstacle>();
            List<KeyValuePair<CyVertex, CyVertex>> beforeGridAlignSEPairs = new List<KeyValuePair<CyVertex, CyVertex>>();
            // Builds new vertex objects for each start/end pair, so PerformGridAlignment, which
            // takes these lists by ref, works on copies and never moves the caller's vertices.
            for (int i = 0; i < savedStartEndPairs.Count; i++)
            {
                KeyValuePair<CyVertex, CyVertex> kvp = savedStartEndPairs[i];
                CyVertex fromVertex = new CyVertex(kvp.Key.X, savedStartEndPairs[i].Key.Y);
                CyVertex toVertex = new CyVertex(kvp.Value.X, savedStartEndPairs[i].Value.Y);
                // ObsId is copied only when it is not -1. For -1 the new vertex keeps whatever
                // value its constructor gives it.
                if (kvp.Key.ObsId != -1)
                {
                    fromVertex.ObsId = savedStartEndPairs[i].Key.ObsId;                    
                }                
                // The four Clear flags of each endpoint are copied along with the position.
                fromVertex.ClearUp = savedStartEndPairs[i].Key.ClearUp;
                fromVertex.ClearDown = savedStartEndPairs[i].Key.ClearDown;
                fromVertex.ClearLeft = savedStartEndPairs[i].Key.ClearLeft;
                fromVertex.ClearRight = savedStartEndPairs[i].Key.ClearRight;

                if (kvp.Value.ObsId != -1)
                {
                    toVertex.ObsId = kvp.Value.ObsId;
                }                
                toVertex.ClearUp = kvp.Value.ClearUp;
                toVertex.ClearDown = kvp.Value.ClearDown;
                toVertex.ClearLeft = kvp.Value.ClearLeft;
                toVertex.ClearRight = kvp.Value.ClearRight;
                
                KeyValuePair <CyVertex, CyVertex> myPair = new KeyValuePair<CyVertex, CyVertex>(fromVertex, toVertex);
                beforeGridAlignSEPairs.Add(myPair);
            }
            List<CyLineObstacle> beforeGridAlignLnObs = new List<CyLineObstacle>();
            List<CyLineObstacle> destBeforeGridAlignLnObs = new List<CyLineObstacle>();
            // Rectangles are rebuilt from their TOPLEFT and BOTTOMRIGHT corners with the same hard
            // flag, so grid alignment changes copies and not the caller's obstacles.
            for (int i = 0; i < savedRectangularObstacleList.Count; i++)
            {
                int shapeIndex = savedRectangularObstacleList[i].getId();
                CyRectangularObstacle shapeClone =
                    createRectangularObstacle(
                        savedRectangularObstacleList[i].IsHardObs(),
                        savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X,
                        savedRectangularObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y,
                        savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                        savedRectangularObstacleList[i].GetVertex(CyVertexLocation.BOTTOMRIGHT).Y
                        );
                // An id of -1 is not copied, so the clone keeps the id createRectangularObstacle
                // gave it.
                if (shapeIndex != -1)
                {
                    shapeClone.SetId(shapeIndex);
                }                
                destBeforeGridAlignRecObs.Add(shapeClone);
            }
            // Lines are rebuilt from their two endpoints, TOPLEFT and BOTTOMLEFT, in the same way.
            for (int i = 0; i < savedLineObstacleList.Count; i++)
            {
                int lineIndex = savedLineObstacleList[i].getId();
                CyLineObstacle lineClone =
                    createLineObstacle(savedLineObstacleList[i].IsHardObs(),
                        savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X,
                        savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y,
                        savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X,
                        savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y);
                if (lineIndex != -1)
                {
                    lineClone.SetId(lineIndex);
                }
                destBeforeGridAlignLnObs.Add(lineClone);
            }
            // Aligns the copied pairs and obstacles. The final argument is false. Its return value
            // seeds the result that Route returns if no pass runs.
            checkRouteResultsAgainstBoundingBox = PerformGridAlignment(
                                        ref beforeGridAlignSEPairs,
                                        ref destBeforeGridAlignRecObs,
                                        ref destBeforeGridAlignLnObs,
                                        false);
            // The caller's list objects are cleared and refilled with the aligned clones. Every
            // pass below reads obstacles from these lists, and the caller sees the aligned
            // obstacles afterwards.
            savedRectangularObstacleList.Clear();
			
            for (int i = 0; i < destBeforeGridAlignRecObs.Count; i++)
            {
                savedRectangularObstacleList.Add(destBeforeGridAlignRecObs[i]);
            }
            savedLineObstacleList.Clear();
            for (int i = 0; i < destBeforeGridAlignLnObs.Count; i++)
            {
                savedLineObstacleList.Add(destBeforeGridAlignLnObs[i]);
            }
            if (!checkRouteResultsAgainstBoundingBox)
            {
                continueToTryAgain = true;
            }
            // Runs at most maxRetry passes. Each pass rebuilds its working lists from the aligned
            // obstacles in savedRectangularObstacleList and savedLineObstacleList.
            while (retryIter < maxRetry && continueToTryAgain)
            {
                // A stop that arrives between passes ends the loop with a true result and the
                // timeout message, and any routes built so far are left as they are.
                if (StopRouting)
                {
                    //Rubber banding timed out. return
                    m_failureMessage = "Rubber banding for wires timed out.";
                    continueToTryAgain = true;
                    checkRouteResultsAgainstBoundingBox = true;
                    break;
                }
                // First pass: pairs are routed in their given order.
                if (retryIter == 0)
                {
                    // Rectangles are shared by reference with the saved list, while line obstacles
                    // are cloned anew for each SingleRouteIteration call. The same split is
                    // repeated before every call below.
                    beforeGridAlignRecObs.Clear();
                    beforeGridAlignLnObs.Clear();
                    for (int i = 0; i < savedRectangularObstacleList.Count; i++)
                    {
                        beforeGridAlignRecObs.Add(savedRectangularObstacleList[i]);
                    }
                    for (int i = 0; i < savedLineObstacleList.Count; i++)
                    {
                        int lineIndex = savedLineObstacleList[i].getId();
                        CyLineObstacle lineClone = 
                            createLineObstacle(savedLineObstacleList[i].IsHardObs(), 
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X,
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y, 
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X, 
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y);
                        if (lineIndex != -1)
                        {
                            lineClone.SetId(lineIndex);
                        }
                        beforeGridAlignLnObs.Add(lineClone);
                    }
                    orig_edges_from.Clear();
                    orig_edges_to.Clear();
                    // m_routeOrder is filled with the pair indices in the order they are fed to
                    // SingleRouteIteration. Here that is 0, 1, ..., n-1.
                    m_routeOrder.Clear();
                    for (int i = 0; i < beforeGridAlignSEPairs.Count; i++)
                    {
                        m_routeOrder.Add(i);
                        // The endpoint with the smaller GetHPWL value becomes the start of the
                        // edge. On a tie the Value endpoint becomes the start. Example: Key 5 and
                        // Value 9 make Key the start, while 7 and 7 make Value the start.
                        if (GetHPWL(beforeGridAlignSEPairs[i].Key) < GetHPWL(beforeGridAlignSEPairs[i].Value))
                        {
                            orig_edges_from.Add(beforeGridAlignSEPairs[i].Key);
                            orig_edges_to.Add(beforeGridAlignSEPairs[i].Value);
                        }
                        else
                        {
                            orig_edges_to.Add(beforeGridAlignSEPairs[i].Key);
                            orig_edges_from.Add(beforeGridAlignSEPairs[i].Value);
                        }
                    }
                    // A true result clears the routes and reruns the same order with more guide
                    // points and smart projection off. A true result after that rerun sends the
                    // loop on to the next pass.
                    checkRouteResultsAgainstBoundingBox = SingleRouteIteration(orig_edges_from, orig_edges_to, beforeGridAlignRecObs, beforeGridAlignLnObs);
                    if (checkRouteResultsAgainstBoundingBox)
                    {
                        //remove connecttions before smart projection
                        ClearAll(true);
                        m_needToTryWithMoreGuidePoints = true;
                        m_trySmartProj = false; //overlapping shapes could skew the smart projection
                        beforeGridAlignRecObs.Clear();
                        beforeGridAlignLnObs.Clear();
                        for (int i = 0; i < savedRectangularObstacleList.Count; i++)
                        {
                            beforeGridAlignRecObs.Add(savedRectangularObstacleList[i]);
                        }
                        for (int i = 0; i < savedLineObstacleList.Count; i++)
                        {
                            int lineIndex = savedLineObstacleList[i].getId();
                            CyLineObstacle lineClone =
                                createLineObstacle(savedLineObstacleList[i].IsHardObs(),
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y);
                            if (lineIndex != -1)
                            {
                                lineClone.SetId(lineIndex);
                            }
                            beforeGridAlignLnObs.Add(lineClone);
                        }
                        // The second call gets freshly rebuilt obstacle lists, so it does not
                        // reuse objects the first call was given.
                        checkRouteResultsAgainstBoundingBox = SingleRouteIteration(orig_edges_from, orig_edges_to, beforeGridAlignRecObs, beforeGridAlignLnObs);

                        // The more-guide-points and smart-projection flags are put back to their
                        // defaults before the next pass or the return.
                        m_needToTryWithMoreGuidePoints = false;
                        m_trySmartProj = true;
                        if (checkRouteResultsAgainstBoundingBox)
                        {
                            //remove connecttions before smart projection
                            ClearAll(true);
                        }
                    }
                }
                else if (retryIter == 1)
                {
                    //try with sparser guide points
                    m_needToTryWithSparseGuidePoints = true;
                    // This method never resets m_needToTryWithSparseGuidePoints, so it stays set
                    // for every routing call after the second pass has started.
                    beforeGridAlignRecObs.Clear();
                    beforeGridAlignLnObs.Clear();
                    
                    for (int i = 0; i < savedRectangularObstacleList.Count; i++)
                    {
                        beforeGridAlignRecObs.Add(savedRectangularObstacleList[i]);
                    }
                    for (int i = 0; i < savedLineObstacleList.Count; i++)
                    {
                        int lineIndex = savedLineObstacleList[i].getId();
                        CyLineObstacle lineClone =
                            createLineObstacle(savedLineObstacleList[i].IsHardObs(),
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X,
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y,
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X,
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y);
                        if (lineIndex != -1)
                        {
                            lineClone.SetId(lineIndex);
                        }
                        beforeGridAlignLnObs.Add(lineClone);
                    }
                    orig_edges_from.Clear();
                    orig_edges_to.Clear();
                    m_routeOrder.Clear();
                    // Second pass routes the pairs in reverse, so m_routeOrder becomes n-1 down to
                    // 0. Example: three pairs give [2, 1, 0].
                    for (int i = beforeGridAlignSEPairs.Count - 1; i >= 0; i--)
                    {
                        m_routeOrder.Add(i);
                        if (GetHPWL(beforeGridAlignSEPairs[i].Key) < GetHPWL(beforeGridAlignSEPairs[i].Value))
                        {
                            orig_edges_from.Add(beforeGridAlignSEPairs[i].Key);
                            orig_edges_to.Add(beforeGridAlignSEPairs[i].Value);
                        }
                        else
                        {
                            orig_edges_to.Add(beforeGridAlignSEPairs[i].Key);
                            orig_edges_from.Add(beforeGridAlignSEPairs[i].Value);
                        }
                    }
                    // Same two-step pattern as the first pass: one plain attempt, then a rerun
                    // with more guide points if the result is true.
                    checkRouteResultsAgainstBoundingBox = SingleRouteIteration(orig_edges_from, orig_edges_to, beforeGridAlignRecObs, beforeGridAlignLnObs);

                    if (checkRouteResultsAgainstBoundingBox)
                    {
                        ClearAll(true);
                        m_needToTryWithMoreGuidePoints = true;
                        m_trySmartProj = false;//overlapping shapes could skew the smart projection
                        beforeGridAlignRecObs.Clear();
                        beforeGridAlignLnObs.Clear();
                        for (int i = 0; i < savedRectangularObstacleList.Count; i++)
                        {
                            beforeGridAlignRecObs.Add(savedRectangularObstacleList[i]);
                        }
                        for (int i = 0; i < savedLineObstacleList.Count; i++)
                        {
                            int lineIndex = savedLineObstacleList[i].getId();
                            CyLineObstacle lineClone =
                                createLineObstacle(savedLineObstacleList[i].IsHardObs(),
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y);
                            if (lineIndex != -1)
                            {
                                lineClone.SetId(lineIndex);
                            }
                            beforeGridAlignLnObs.Add(lineClone);
                        }
                        checkRouteResultsAgainstBoundingBox = SingleRouteIteration(orig_edges_from, orig_edges_to, beforeGridAlignRecObs, beforeGridAlignLnObs);
                        m_needToTryWithMoreGuidePoints = false;
                        m_trySmartProj = true;
                        if (checkRouteResultsAgainstBoundingBox)
                        {
                            //remove connecttions before smart projection
                            ClearAll(true);
                        }
                    }
                }
                else if (retryIter == 2)
                {
                    //combine border overlienet
                    m_combineSplitObs = true;
                    beforeGridAlignRecObs.Clear();
                    beforeGridAlignLnObs.Clear();
                    for (int i = 0; i < savedRectangularObstacleList.Count; i++)
                    {
                        beforeGridAlignRecObs.Add(savedRectangularObstacleList[i]);
                    }
                    for (int i = 0; i < savedLineObstacleList.Count; i++)
                    {
                        int lineIndex = savedLineObstacleList[i].getId();
                        CyLineObstacle lineClone =
                            createLineObstacle(savedLineObstacleList[i].IsHardObs(),
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X,
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y,
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X,
                                savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y);
                        if (lineIndex != -1)
                        {
                            lineClone.SetId(lineIndex);
                        }
                        beforeGridAlignLnObs.Add(lineClone);
                    }
                    orig_edges_from.Clear();
                    orig_edges_to.Clear();
                    m_routeOrder.Clear();
                    for (int i = beforeGridAlignSEPairs.Count - 1; i >= 0; i--)
                    {
                        m_routeOrder.Add(i);
                        if (GetHPWL(beforeGridAlignSEPairs[i].Key) < GetHPWL(beforeGridAlignSEPairs[i].Value))
                        {
                            orig_edges_from.Add(beforeGridAlignSEPairs[i].Key);
                            orig_edges_to.Add(beforeGridAlignSEPairs[i].Value);
                        }
                        else
                        {
                            orig_edges_to.Add(beforeGridAlignSEPairs[i].Key);
                            orig_edges_from.Add(beforeGridAlignSEPairs[i].Value);
                        }
                    }
                    checkRouteResultsAgainstBoundingBox = SingleRouteIteration(orig_edges_from, orig_edges_to, beforeGridAlignRecObs, beforeGridAlignLnObs);

                    if (checkRouteResultsAgainstBoundingBox)
                    {
                        ClearAll(true);
                        m_needToTryWithMoreGuidePoints = true;
                        m_trySmartProj = false;//overlapping shapes could skew the smart projection
                        beforeGridAlignRecObs.Clear();
                        beforeGridAlignLnObs.Clear();
                        for (int i = 0; i < savedRectangularObstacleList.Count; i++)
                        {
                            beforeGridAlignRecObs.Add(savedRectangularObstacleList[i]);
                        }
                        for (int i = 0; i < savedLineObstacleList.Count; i++)
                        {
                            int lineIndex = savedLineObstacleList[i].getId();
                            CyLineObstacle lineClone =
                                createLineObstacle(savedLineObstacleList[i].IsHardObs(),
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).X,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.TOPLEFT).Y,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).X,
                                    savedLineObstacleList[i].GetVertex(CyVertexLocation.BOTTOMLEFT).Y);
                            if (lineIndex != -1)
                            {
                                lineClone.SetId(lineIndex);
                            }
                            beforeGridAlignLnObs.Add(lineClone);
                        }
                        checkRouteResultsAgainstBoundingBox = SingleRouteIteration(orig_edges_from, orig_edges_to, beforeGridAlignRecObs, beforeGridAlignLnObs);
                        m_needToTryWithMoreGuidePoints = false;
                        m_trySmartProj = true;
                        if (checkRouteResultsAgainstBoundingBox)
                        {
                            //remove connecttions before smart projection
                            ClearAll(true);
                        }
                    }
                }
                // Goes on to the next pass only while passes remain and the last result is true. A
                // false result, or the last allowed pass, ends the loop.
                retryIter++;
                if (retryIter < maxRetry && checkRouteResultsAgainstBoundingBox)
                {
                    continue;
                }
                break;
            }
            // Stops and reports the timer under the same condition that started it.
            if (app != null)
            {
                if (app.PerformanceLoggingEnabled && verbose)
                {
                    mytimer.Stop();
                    app.MessageManager.WriteLine("Time Spent in last router call :=> {0}", mytimer.TotalTimeSpan);
                }
            }
            // Routes built in m_finalRoutes stay in place. Only the true/false outcome of the last
            // step goes to the caller.
            return checkRouteResultsAgainstBoundingBox;
        }
        #endregion Public Wire Processing Methods

        #region Chopping Methods
		
        //Function to create rectangle corresponding to the chopping event
        private CyRectangularObstacle CreateChopRectangle(CyRectangularObstacle bb, CyRectangularObstacle o)
        {
            // Works out which corners of o lie inside bb and returns the part of o that falls
            // within bb, with the same id and hard flag as o. Y grows downward: each rectangle
            // runs from its TOPLEFT to its BOTTOMRIGHT corner.
            bool upperLeftContained = false;
            bool lowerLeftContained = false;
            bool upperRightContained = false;
            bool lowerRightContained = false;
            int numContained = 0;

            // Each corner of o is tested on its own. The flags record which corners are inside,
            // and numContained counts them.
            if (IsPointContainedInRectangle(bb, o.GetVertex(CyVertexLocation.TOPLEFT)))
            {
                numContained++;
                upperLeftContained = true;
            }

            if (IsPointContainedInRectangle(bb, o.GetVertex(CyVertexLocation.TOPRIGHT)))
            {
                numContained++;
                upperRightContained = true;
            }

            if (IsPointContainedInRectangle(bb, o.GetVertex(CyVertexLocation.BOTTOMLEFT)))
            {
                numContained++;
                lowerLeftContained = true;
            }

            if (IsPointContainedInRectangle(bb, o.GetVertex(CyVertexLocation.BOTTOMRIGHT)))
            {
                numContained++;
                lowerRightContained = true;
            }

            // One corner inside means o crosses a corner of bb. The result spans from that corner
            // of o to the opposite corner of bb.
            if (numContained == 1)
            {
                // Example: bb from (0,0) to (100,100) and o from (80,90) to (120,130). Only o's
                // top left is inside, so the result spans (80,90) to (100,100).
                if (upperLeftContained)
                {
                    CyRectangularObstacle chopped = createRectangularObstacle(
                                                        o.IsHardObs(),
                                                        o.GetVertex(CyVertexLocation.TOPLEFT).X,
                                                        o.GetVertex(CyVertexLocation.TOPLEFT).Y,
                                                        bb.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                                                        bb.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y);
                    chopped.SetId(o.getId());
                    // The three corners that lie on bb's edges, rather than at o's original
                    // contained corner, are marked CornerContained.
                    chopped.GetVertex(CyVertexLocation.TOPRIGHT).CornerContained = true;
                    chopped.GetVertex(CyVertexLocation.BOTTOMRIGHT).CornerContained = true;
                    chopped.GetVertex(CyVertexLocation.BOTTOMLEFT).CornerContained = true;

                    return chopped;
                }
                else if (upperRightContained)
                {
                    // Only the top right is inside: the result runs from bb's left edge and o's
                    // top down to o's right edge and bb's bottom.
                    CyRectangularObstacle chopped = createRectangularObstacle(
                                                        o.IsHardObs(),
                                                        bb.GetVertex(CyVertexLocation.TOPLEFT).X,
                                                        o.GetVertex(CyVertexLocation.TOPLEFT).Y,
                                                        o.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                                                        bb.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y);

                    chopped.SetId(o.getId());
                    chopped.GetVertex(CyVertexLocation.TOPLEFT).CornerContained = true;
                    chopped.GetVertex(CyVertexLocation.BOTTOMRIGHT).CornerContained = true;
                    chopped.GetVertex(CyVertexLocation.BOTTOMLEFT).CornerContained = true;
                    return chopped;
                }
                else if (lowerLeftContained)
                {
                    // Only the bottom left is inside: the result runs from o's left edge and bb's
                    // top to bb's right edge and o's bottom.
                    CyRectangularObstacle chopped = createRectangularObstacle(
                                o.IsHardObs(),
                                o.GetVertex(CyVertexLocation.TOPLEFT).X,
                                bb.GetVertex(CyVertexLocation.TOPLEFT).Y,
                                bb.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                                o.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y);

                    chopped.SetId(o.getId());
                    chopped.GetVertex(CyVertexLocation.TOPRIGHT).CornerContained = true;
                    chopped.GetVertex(CyVertexLocation.BOTTOMRIGHT).CornerContained = true;
                    chopped.GetVertex(CyVertexLocation.TOPLEFT).CornerContained = true;
                    return chopped;
                }
                else if (lowerRightContained)
                {
                    // Only the bottom right is inside: the result spans from bb's top left to o's
                    // bottom right.
                    CyRectangularObstacle chopped = createRectangularObstacle(
                                                            o.IsHardObs(),
                                                            bb.GetVertex(CyVertexLocation.TOPLEFT).X,
                                                            bb.GetVertex(CyVertexLocation.TOPLEFT).Y,
                                                            o.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                                                            o.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y);
                    chopped.SetId(o.getId());
                    chopped.GetVertex(CyVertexLocation.TOPRIGHT).CornerContained = true;
                    chopped.GetVertex(CyVertexLocation.BOTTOMLEFT).CornerContained = true;
                    chopped.GetVertex(CyVertexLocation.TOPLEFT).CornerContained = true;
                    return chopped;
                }
            }
            else if (numContained == 2)
            {
                // Two corners inside means o sticks out through one side of bb. Only pairs that
                // share a side of o are handled here, and any other pair falls through to return
                // null.
                if (upperLeftContained)
                {
                    if (upperRightContained)
                    {
                        // Top edge of o inside: o is cut off at bb's bottom, and the two new
                        // bottom corners are marked.
                        CyRectangularObstacle chopped = createRectangularObstacle(
                                                            o.IsHardObs(),
                                                            o.GetVertex(CyVertexLocation.TOPLEFT).X,
                                                            o.GetVertex(CyVertexLocation.TOPLEFT).Y,
                                                            o.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                                                            bb.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y);
                        chopped.SetId(o.getId());
                        chopped.GetVertex(CyVertexLocation.BOTTOMRIGHT).CornerContained = true;
                        chopped.GetVertex(CyVertexLocation.BOTTOMLEFT).CornerContained = true;
                        return chopped;
                    }
                    else if (lowerLeftContained)
                    {
                        // Left edge of o inside: o is cut off at bb's right side, and the two new
                        // right corners are marked.
                        CyRectangularObstacle chopped = createRectangularObstacle(
                                                        o.IsHardObs(),
                                                        o.GetVertex(CyVertexLocation.TOPLEFT).X,
                                                        o.GetVertex(CyVertexLocation.TOPLEFT).Y,
                                                        bb.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                                                        o.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y);
                        
                        chopped.SetId(o.getId());
                        chopped.GetVertex(CyVertexLocation.TOPRIGHT).CornerContained = true;
                        chopped.GetVertex(CyVertexLocation.BOTTOMRIGHT).CornerContained = true;
                        return chopped;
                    }
                }
                else if (lowerLeftContained)
                {
                    if (lowerRightContained)
                    {
                        // Bottom edge of o inside: o is cut off at bb's top, and the two new top
                        // corners are marked.
                        CyRectangularObstacle chopped = createRectangularObstacle(
                            o.IsHardObs(),
                            o.GetVertex(CyVertexLocation.BOTTOMLEFT).X,
                            bb.GetVertex(CyVertexLocation.TOPLEFT).Y,
                            o.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                            o.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y);
                        chopped.SetId(o.getId());
                        chopped.GetVertex(CyVertexLocation.TOPRIGHT).CornerContained = true;
                        chopped.GetVertex(CyVertexLocation.TOPLEFT).CornerContained = true;
                        return chopped;
                    }
                }
                else if (lowerRightContained)
                {
                    if (upperRightContained)
                    {
                        // Right edge of o inside: o is cut off at bb's left side, and the two new
                        // left corners are marked.
                        CyRectangularObstacle chopped = createRectangularObstacle(
                                                        o.IsHardObs(),
                                                        bb.GetVertex(CyVertexLocation.TOPLEFT).X,
                                                        o.GetVertex(CyVertexLocation.TOPLEFT).Y,
                                                        o.GetVertex(CyVertexLocation.BOTTOMRIGHT).X,
                                                        o.GetVertex(CyVertexLocation.BOTTOMRIGHT).Y);
                        chopped.SetId(o.getId());
                        chopped.GetVertex(CyVertexLocation.TOPLEFT).CornerContained = true;
                        chopped.GetVertex(CyVertexLocation.BOTTOMLEFT).CornerContained = true;
                        return chopped;
                    }
                }
            }
            // Null is returned when zero, three or four corners are inside, or when two contained
            // corners do not share a side of o, so callers must check for null.
            return null;
        }		
        #endregion Chopping Methods
    }
}

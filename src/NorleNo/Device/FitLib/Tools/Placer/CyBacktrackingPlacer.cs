/*
 * Searches for a complete cell-to-block assignment by constraint propagation with depth-first
 * backtracking. Each step clones a CyPlacementData snapshot, places the cell with the fewest
 * remaining options, then places every cell left with exactly one option. Successful snapshots are
 * pushed on a stack. A snapshot's NextPlacementOption counter selects which option index the next
 * step tries, and Backtrack advances it after a failure. When a snapshot runs out of options it is
 * popped and its parent advanced. The public entry point builds start data from the rules, runs
 * the search, validates the result with CanPlaceAt, and writes a placement report.
 */
#region Using directives
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;

#endregion // Using directives


namespace NorleNo.Device.FitLib.Tools.Placer
{
    public static class CyBacktrackingPlacer
    {
        #region Public Members
        /// <summary>
        /// A single shared error instance that is returned whenever the search exceeds the
        /// maxBacktracks limit.
        /// </summary>
        public static readonly CyErr TIMEOUT_ERROR = new CyErr(ralrilor.Placer_PlacementTimeOut);
        #endregion // Public Members

        #region Public Methods

        /// <summary>
        /// Runs the whole pipeline: rules-built start data, then the search, then validation. Any
        /// failure in these stages becomes the returned error.
        /// </summary>
        public static CyRsltOrErr<CyPlacementData> Place(ICyPlacerInputData inputData, TextWriter rptFile, long maxBacktracks, bool verboseLogging = false)
        {
            if (verboseLogging)
            {
                rptFile.WriteLine();
                rptFile.WriteLine("Verbose Placement Logging");
            }
            var err = CyErr.Ok;
            CyRsltOrErr<CyPlacementData> rslt = null;
            var startResult = inputData.Rules.CreateStartData(inputData, rptFile, verboseLogging);
            if (startResult.IsOk)
            {
                rslt = Place(startResult.Value, rptFile, inputData.Chip, maxBacktracks, verboseLogging);
                // Validation runs only on a successful search. A search error is passed through
                // unchanged.
                err = rslt.IsOk ? Validate(inputData.Rules, inputData.Design, rslt.Value) : rslt.Error;
            }
            else
            {
                err = startResult.Error;
            }
            if (err != CyErr.Ok)
            {
                return new CyRsltOrErr<CyPlacementData>(err);
            }
            return new CyRsltOrErr<CyPlacementData>(rslt.Value);                
        }
        
        /// <summary>
        /// Returns a snapshot with no unplaced cells, or the first error recorded since the last
        /// successful step. If the backtrack limit is passed, it returns TIMEOUT_ERROR instead. A
        /// positive maxBacktracks caps the number of stack pops; zero or less means no limit.
        /// </summary>
        public static CyRsltOrErr<CyPlacementData> Place(CyPlacementData startData, TextWriter rptFile,
          ICyBacktrackingBlockProvider chip, long maxBacktracks, bool verboseLogging)
        {
            var fullTimer = new CyProfTimer("FFB/IO Pre-placement");
            fullTimer.Start();
            var backtrackCount = 0;
            CyPlacementData finalData = null;
            var data = startData;
            // The top of the stack is always the snapshot the next step extends. Below it is the
            // chain of earlier choices to return to.
            Stack<CyPlacementData> backtrackStack = new Stack<CyPlacementData>();

            // Place all cells with only one option and push a backtrack data point
            // If we can't then return error.
            var onlyOnesResult = PlaceAllCellsWithOnlyOneOption(startData, rptFile, chip, verboseLogging);
            var err = onlyOnesResult.Error;
            if (err.IsOk)
            {
                finalData = data = onlyOnesResult.Value;
                backtrackStack.Push(finalData);
            }
            
            // The loop ends on a snapshot with nothing unplaced (success), on an empty stack
            // (search exhausted), or on a timeout.
            while (finalData != null && finalData.UnplacedCells.Count > 0)
            {
                var singlePlacementResult = PlaceOneMostConstrainedCell(finalData, rptFile, chip, verboseLogging);
                if (singlePlacementResult.IsOk)
                {
                    var onlyOnesResult2 = PlaceAllCellsWithOnlyOneOption(singlePlacementResult.Value, rptFile, chip, verboseLogging);
                    if (onlyOnesResult2.IsOk)
                    {
                        // The new snapshot was cloned with the parent's counter. Resetting it
                        // makes the next level start at option 0.
                        onlyOnesResult2.Value.ResetBacktrackCounter();
                        // If we had encountered an error placing an cell earlier, we should reset it
                        // because we succeeded in placing another which is the point of this tool.
                        // For issue where we couldn't place a starred io but could place the other normal io.
                        err = CyErr.Ok;
                        data = onlyOnesResult2.Value;
                        backtrackStack.Push(onlyOnesResult2.Value);
                    }
                    else
                    {
                        if (verboseLogging)
                        {
                            rptFile.WriteLine("Backtracking");
                        }
                        // If we encounter a failure placing an cell but we can still happily place
                        // the other cells, we don't want to report an error.
                        if (err.IsOk)
                        {
                            err = onlyOnesResult2.Error;
                            // data keeps the partial snapshot at the first failure, so the report
                            // shows how far placement got.
                            data = singlePlacementResult.Value;
                        }
                        if (backtrackStack.Count > 0)
                        {
                            // The top snapshot stays, and its counter advances so the next pass
                            // tries the following option for the same cell.
                            backtrackStack.Peek().Backtrack();
                        }
                    }
                }
                else
                {
                    if (verboseLogging)
                    {
                        rptFile.WriteLine("Backtracking");
                    }
                    // The top snapshot has no options left for its chosen cell. Popping it and
                    // advancing the parent makes the parent try its next option instead.
                    backtrackStack.Pop();
                    if (backtrackStack.Count > 0) 
                    {
                        backtrackStack.Peek().Backtrack();
                    }
                    if (err.IsOk)
                    {
                        err = singlePlacementResult.Error;
                        data = finalData;
                    }
                    // Only pops count toward the limit; failed single-option propagation does not.
                    backtrackCount++;
                }
                finalData = backtrackStack.Count > 0 ? backtrackStack.Peek() : null;
                // For example, with maxBacktracks 3 the search gives up on the fourth pop.
                if (maxBacktracks > 0 && backtrackCount > maxBacktracks)
                {
                    // Placement is taking too long. Give up.
                    finalData = null;
                    err = TIMEOUT_ERROR;
                }
            }

            // We can get here with a failure to find a placement but will need
            // the very first data set so we have something to print out in report.
            PrintPlacementReport(data, chip, rptFile);
            fullTimer.Stop(verboseLogging);

            // A non-null finalData here can only be a snapshot with no unplaced cells.
            if (finalData != null)
            {
                return new CyRsltOrErr<CyPlacementData>(finalData);
            }
            return new CyRsltOrErr<CyPlacementData>(err);
        }

        #region CyPlacementStatus

        /// <summary>
        /// Outcome of one placement pass. AssignedSomething keeps the single-option loop running.
        /// </summary>
        private enum CyPlacementStatus
        {
            NothingToDo,
            AssignedSomething,
            CouldNotPlaceSomething,
        }
        #endregion // CyPlacementStatus

        /// <summary>
        /// Works on a clone and repeatedly assigns any unplaced cell that has exactly one option.
        /// Each Assign prunes the others' option lists, which can leave new cells with one option.
        /// For example, A{b1} and B{b1,b2} become A=b1, then B{b2}, then B=b2. It fails as soon as
        /// some cell has zero options.
        /// </summary>
        private static CyRsltOrErr<CyPlacementData> PlaceAllCellsWithOnlyOneOption(CyPlacementData startData, 
          TextWriter rptFile, ICyBacktrackingBlockProvider chip, bool verboseLogging)
        {
            var err = CyErr.Ok;
            CyBookmarkWriter writer = null;
            var data = startData.Clone();
            var status = CyPlacementStatus.NothingToDo;
            ICyBacktrackingPlacerCell couldNotPlaceCell = null;
            do
            {
                status = CyPlacementStatus.NothingToDo;
                // This picks the first cell, in dictionary order, with fewer than two options. A
                // default pair has a null Key, meaning no such cell remains.
                var kvp = data.UnplacedCells.FirstOrDefault(kvp2 => kvp2.Value.Count < 2);
                if (kvp.Key == null)
                {
                    status = CyPlacementStatus.NothingToDo;
                }
                else
                {
                    var cell = kvp.Key;
                    var curOptions = kvp.Value;
                    if (curOptions.Count == 0)
                    {
                        status = CyPlacementStatus.CouldNotPlaceSomething;
                        couldNotPlaceCell = cell;
                        if (verboseLogging)
                        {
                            rptFile.WriteLine(ralrilor.Placer_LogCouldNotPlaceCell, cell.Name);
                        }
                    }
                    else if (1 == curOptions.Count)
                    {
                        // Assign removes the cell from UnplacedCells and reruns availability on
                        // all other cells.
                        err = data.Assign(curOptions[0], cell);
                        if (err.IsOk)
                        {
                            status = CyPlacementStatus.AssignedSomething;
                            if (verboseLogging)
                            {
                                if (writer == null)
                                {
                                    // The writer is created on the first logged assignment, so the
                                    // bookmark header appears only when something was placed.
                                    writer = new CyBookmarkWriter(rptFile);
                                    writer.WriteStart("Single option placements");
                                }
                                LogPlacement(rptFile, chip, cell, curOptions[0], curOptions.Count);
                                
                            }
                        }
                        else
                        {
                            status = CyPlacementStatus.CouldNotPlaceSomething;
                            couldNotPlaceCell = cell;
                            if (verboseLogging)
                            {
                                rptFile.WriteLine(ralrilor.Placer_LogCouldNotPlaceCell, cell.Name);
                            }
                        }
                    }
                }
            } while (status == CyPlacementStatus.AssignedSomething);
            if (verboseLogging && writer != null)
            {
                writer.WriteEnd();
            }
            // The loop stops at the first failing cell. That cell is named in the error, and the
            // partial clone is dropped.
            if (status == CyPlacementStatus.CouldNotPlaceSomething)
            {
                return new CyRsltOrErr<CyPlacementData>(
                                new CyErr(ralrilor.Placer_PlacementFailed, couldNotPlaceCell.Name));
            }
            return new CyRsltOrErr<CyPlacementData>(data);

        }

        /// <summary>
        /// Places a single cell chosen by the rules' priority filters and the fewest-options rule.
        /// It uses the option index given by the snapshot's NextPlacementOption and returns a new
        /// clone. A failure tells the caller to backtrack.
        /// </summary>
        private static CyRsltOrErr<CyPlacementData> PlaceOneMostConstrainedCell(CyPlacementData startData, 
                                                              TextWriter rptFile, ICyBacktrackingBlockProvider chip, bool verboseLogging)        
        {
            var err = CyErr.Ok;
            var status = CyPlacementStatus.NothingToDo;
            var data = startData.Clone();

            ICyBacktrackingPlacerCell mostConstrainedCell = null;
            // The filters are tried in order, and the first filter that yields any cell decides
            // the choice.
            foreach (var cellPriorityFilter in startData.Rules.GetCellPriorityFilters(chip))
            {
                mostConstrainedCell = GetMostConstrainedCell(data, cellPriorityFilter);
                if (mostConstrainedCell != null) break;
            }


            ICyBacktrackingPlacerCell couldNotPlaceCell = null;
            if (mostConstrainedCell != null)
            {
                var curOptions = data.UnplacedCells[mostConstrainedCell];
                // The dead-end check uses the preferred count when a non-empty preferred list
                // exists, yet the assignment still indexes the full option list.
                int options = data.PreferredPlacements.ContainsKey(mostConstrainedCell) && data.PreferredPlacements[mostConstrainedCell].Count > 0 ? data.PreferredPlacements[mostConstrainedCell].Count : curOptions.Count;
                if (options == 0)
                {
                    // Dead End. Need to back track.
                    status = CyPlacementStatus.CouldNotPlaceSomething;
                    couldNotPlaceCell = mostConstrainedCell;
                    if (verboseLogging)
                    {
                        rptFile.WriteLine(ralrilor.Placer_LogCouldNotPlaceCell, mostConstrainedCell.Name);
                    }
                }
                else if (startData.NextPlacementOption < curOptions.Count)
                {
                    err = data.Assign(curOptions[startData.NextPlacementOption], mostConstrainedCell);
                    if (err.IsOk)
                    {
                        status = CyPlacementStatus.AssignedSomething;
                        if (verboseLogging)
                        {
                            LogPlacement(rptFile, chip, mostConstrainedCell, curOptions[startData.NextPlacementOption], options);
                        }
                    }
                    else
                    {
                        status = CyPlacementStatus.CouldNotPlaceSomething;
                        couldNotPlaceCell = mostConstrainedCell;
                        if (verboseLogging)
                        {
                            rptFile.WriteLine(ralrilor.Placer_LogCouldNotPlaceCell, mostConstrainedCell.Name);
                        }
                    }
                }
                else
                {
                    // The counter has moved past the last option, e.g. counter 2 with two options,
                    // so every choice for this cell has been tried.
                    status = CyPlacementStatus.CouldNotPlaceSomething;
                    couldNotPlaceCell = mostConstrainedCell;
                    if (verboseLogging)
                    {
                        rptFile.WriteLine(ralrilor.Placer_LogExhaustedPlacements, mostConstrainedCell.Name);
                    }
                }
            }

            // Nothing Assigned but need to backtrack.
            if (status == CyPlacementStatus.CouldNotPlaceSomething)
            {
                return new CyRsltOrErr<CyPlacementData>(
                                new CyErr(ralrilor.Placer_PlacementFailed, couldNotPlaceCell.Name));
            }
            return new CyRsltOrErr<CyPlacementData>(data);
        }

        /// <summary>
        /// Returns the unplaced cell passing the filter with the smallest option count, or null if
        /// none passes. On ties, the first cell encountered keeps the spot because the comparison
        /// is strict.
        /// </summary>
        private static ICyBacktrackingPlacerCell GetMostConstrainedCell(CyPlacementData data, Predicate<ICyBacktrackingPlacerCell> cellFilter = null)
        {
            var minCount = Int32.MaxValue;
            ICyBacktrackingPlacerCell mostConstrainedCell = null;
            foreach (var kvp in data.UnplacedCells)
            {
                var key = kvp.Key;
                var val = kvp.Value;

                var s = cellFilter == null || cellFilter(key);
                if (s)
                {
                    var numOptions = val.Count;
                    // Preferred options are just a filter of the possible options. So change only if there will
                    // actually be preferred options.
                    IList<ICyBacktrackingBlock> preferred;
                    // The preferred count is used only when the preferred list is longer than the
                    // current option counter. For example, A with 3 options and B with 5 options
                    // but 2 preferred gives B a count of 2 at counter 0, so B is picked.
                    if (data.PreferredPlacements.TryGetValue(key, out preferred) && preferred.Count > 0 && 
                        preferred.Count > data.NextPlacementOption)
                    {
                        numOptions = preferred.Count;
                    }

                    if (numOptions < minCount)
                    {
                        minCount = numOptions;
                        mostConstrainedCell = key;
                    }
                }
            }
            return mostConstrainedCell;
        }

        /// <summary>
        /// Writes one verbose line per assignment. IO blocks are labelled Pin and others Instance,
        /// and count is whatever option count the caller passes.
        /// </summary>
        public static void LogPlacement(TextWriter rptFile, ICyBacktrackingBlockProvider chip,
                                        ICyBacktrackingPlacerCell cell, ICyBacktrackingBlock placement, int count)
        {
            var isIo = chip.IsIo(placement.BlockType);
            rptFile.WriteLine("Cell:{0} is assigned to Block: {1}, {2}:{3} and has Options:{4}",
                              cell.Name, placement.BlockType, isIo ? "Pin" : "Instance",
                              chip.GetLocationDisplayName(placement), count);
        }

        // Now verify the solution, we need to sort the constraints of the cells by which need
        // to be validated first.
        public static CyErr Validate(
          ICyBacktrackingPlacementRules rules,
          ICyMappedDesign design,
          ICyBacktrackingPlacementQuery placement)
        {
            CyErr rslt = null;
            // Each placeable design cell must have a location, and that location must still pass
            // CanPlaceAt. The first cell failing either check ends the scan and supplies the
            // error.
            foreach (var cell in design.GetCells())
            {
                if (rules.IsBlockTypePlaceable(cell))
                {
                    var loc = placement.GetLocation(cell);
                    if (loc == null)
                    {
                        rslt = new CyErr("{0} does not have a location", cell);
                        break;
                    }
                    var err = rules.CanPlaceAt(cell, loc, placement);
                    if (err.IsNotOk)
                    {
                        rslt = err;
                        break;
                    }
                }
            }
            // rslt stays null when every cell passed, which maps to CyErr.Ok.
            return rslt ?? CyErr.Ok;
        }

        /// <summary>
        /// Writes the placement table and the list of cells still unplaced. It is called whether or
        /// not the search succeeded.
        /// </summary>
        private static void PrintPlacementReport(CyPlacementData finalPlacement, ICyBacktrackingBlockProvider blockProvider, TextWriter rpt)
        {
            // A null writer skips the report entirely.
            if (rpt == null) return;
            var writer = new CyBookmarkWriter(rpt);
            writer.WriteStart("Placement");
            if (finalPlacement.CellPlacements.Count > 0)
            {
                var header = String.Format("{0,-35} : {1,-35}", ralrilor.Cell, ralrilor.Block);
                rpt.WriteLine();
                rpt.WriteLine(header);
                rpt.WriteLine(new string('=', header.Length));
                foreach (var kvp in finalPlacement.CellPlacements)
                {
                    string str;
                    // IO cells show only the location display name. Other cells show the block
                    // type and display name joined by an underscore.
                    if (blockProvider.IsIo(kvp.Key.BlockType))
                    {
                        str = String.Format("{0,-35} : {1,-35}", kvp.Key.Name,
                                            String.Format(blockProvider.GetLocationDisplayName(kvp.Value)));
                    }
                    else
                    {
                        str = String.Format("{0,-35} : {1,-35}", kvp.Key.Name,
                                            String.Format(String.Format("{0}_{1}", kvp.Value.BlockType, blockProvider.GetLocationDisplayName(kvp.Value))));
                    }
                    rpt.WriteLine(str);
                }
                rpt.WriteLine();
            }
            // Unplaced cells are listed by name alone, after the placed ones.
            if (finalPlacement.UnplacedCells.Count > 0)
            {
                rpt.WriteLine();
                rpt.WriteLine("------ Cells not Placed ------");
                foreach (var kvp in finalPlacement.UnplacedCells)
                {
                    rpt.WriteLine(kvp.Key.Name);
                }
                rpt.WriteLine();
            }
            writer.WriteEnd();
        }

        #endregion

    }
}

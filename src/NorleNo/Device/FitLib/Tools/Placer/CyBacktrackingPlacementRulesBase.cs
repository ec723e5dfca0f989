/*
 * Builds the starting state for a backtracking placer and supplies default placement rules that
 * subclasses can override. CreateStartData is left to subclasses. A subclass can build its start
 * data and then pass it through ApplyFixedPlacements to commit user-fixed cell locations before
 * the search runs. CanPlaceAt is the core legality check. GetUpdatedPlacements reuses it to narrow
 * each unplaced cell's option list after every assignment, and Validate in the placer reuses it to
 * recheck the finished result. Diagnostics for fixed placements go to a per-instance notice set.
 */
#region Using directives
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
#endregion // Using directives

namespace NorleNo.Device.FitLib.Tools.Placer
{
    public abstract class CyBacktrackingPlacementRulesBase : ICyBacktrackingPlacementRules
    {
        #region Protected Members

        /// <summary>
        /// Receives the directive warnings and errors raised while applying fixed placements.
        /// MakeDocLocs supplies the document locations attached to those messages.
        /// </summary>
        protected readonly CyStsMsgNoticeSet m_noticeSet;

        #endregion // Protected Members

        #region Constructors

        protected CyBacktrackingPlacementRulesBase()
        {
            // Each rules instance gets its own non-retracting notice set, so messages from one
            // instance are not mixed with another's.
            m_noticeSet = new CyStsMsgNonRetractingNoticeSet(EvreRen.DsFitMsgMgr);
        }

        #endregion // Constructors

        #region ICyBacktrackingPlacementRules Members

        public abstract CyRsltOrErr<CyPlacementData> CreateStartData(ICyPlacerInputData inputData, 
            System.IO.TextWriter rptFile, bool verboseLogging);
        
        /// <summary>
        /// By default every cell counts as placeable. Validate uses this to decide which design
        /// cells must end up with a location.
        /// </summary>
        public virtual bool IsBlockTypePlaceable(ICyBacktrackingPlacerCell blockType)
        {
            return true;
        }

        /// <summary>
        /// The default returns no scope. A null resource in a C# using statement skips Dispose, so
        /// UpdatePlacementAvailability can wrap its loop with this call without an override.
        /// </summary>
        public virtual IDisposable SetIntermediatePlacements(ICyBacktrackingPlacementQuery placements)
        {
            return null;
        }

        /// <summary>
        /// The filters are tried in order by PlaceOneMostConstrainedCell. Non-IO cells are
        /// therefore chosen first, and IO cells only once no non-IO cell remains unplaced.
        /// </summary>
        public virtual IEnumerable<Predicate<ICyBacktrackingPlacerCell>> GetCellPriorityFilters(ICyBacktrackingBlockProvider chip)
        {
            return new[] {new Predicate<ICyBacktrackingPlacerCell>(c => !chip.IsIo(c.BlockType)),
                          new Predicate<ICyBacktrackingPlacerCell>(c => true)};
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure wins: disabled block, type
        /// mismatch, cell already placed elsewhere, block already holding another cell.
        /// </summary>
        public virtual CyErr CanPlaceAt(ICyBacktrackingPlacerCell cell, ICyBacktrackingBlock block, ICyBacktrackingPlacementQuery placement)
        {
            if (!block.IsEnabled)
            {
                return new CyErr(ralrilor.Placer_LocationNotAvailable, cell.Name, block.Location);
            }

            if (cell.BlockType != block.BlockType)
            {
                return new CyErr(ralrilor.Placer_LocationTypeMismatch, cell.Name, block.Location);
            }

            var existingCellLocation = placement.GetLocation(cell);
            // A cell already sitting at this same block passes. This lets Validate recheck a
            // committed placement against its own location.
            if (existingCellLocation != null && !existingCellLocation.Location.Equals(block.Location))
            {
                return new CyErr(ralrilor.Placer_CellAlreadyPlaced, cell.Name, block.Location, existingCellLocation.Location);
            }
            var existingBlockCell = placement.GetCellAt(block);
            if (existingBlockCell != null && !existingBlockCell.Equals(cell))
            {
                return new CyErr(ralrilor.Placer_LocationAlreadyUsed, cell.Name, block.Location, existingBlockCell.Name);
            }
            return CyErr.Ok;
        }
        
        #endregion // ICyBacktrackingPlacementRules Members

        #region Protected Methods

        /// <summary>
        /// Clones the start data and commits each user-fixed placement in turn. It keeps going
        /// after failures so every bad directive gets reported, and returns the first error or the
        /// updated clone.
        /// </summary>
        protected CyRsltOrErr<CyPlacementData> ApplyFixedPlacements(CyPlacementData startData, ICyPlacerInputData inputData, 
            System.IO.TextWriter rptFile, bool verboseLogging)
        {
            CyBookmarkWriter writer = null;
            if (verboseLogging)
            {
                writer = new CyBookmarkWriter(rptFile);
                writer.WriteStart("User Fixed Placements:");
            }

            // Working on a clone leaves startData unchanged if any fixed placement fails.
            var data = startData.Clone();
            var err = CyErr.Ok;
            foreach (var kvp in inputData.FixedPlacements)
            {
                string cellName = kvp.Key;
                object blockLocation = kvp.Value;
                var cell = inputData.Design.GetCell(cellName);
                var placement = inputData.Chip.GetBlock(blockLocation, true);

                var docLocs = MakeDocLocs(cell, inputData.Design, inputData.Chip);
                // An unknown cell name is only a warning and does not set err, so the remaining
                // directives still succeed.
                if (cell == null)
                {
                    fit.PlacerDirectiveWarning(m_noticeSet, null, null, docLocs, CyApp.Current.ExecutableName, cellName,
                                               String.Format(ralrilor.PlacementRules_CellNotFound, cellName));
                    continue;
                }
                else if (placement == null)
                {
                    var msg = String.Format(ralrilor.Placer_LocationNotAvailable, cell.Name, blockLocation);
                    if (err.IsOk)
                    {
                        err = new CyErr(msg);
                    }
                    fit.PlacerDirectiveError(m_noticeSet, null, null, docLocs, CyApp.Current.ExecutableName, cell.Name, msg);
                    continue;
                }

                // -1 marks a cell absent from the unplaced set. The value is used only as the
                // option count in the verbose log line.
                var unplacedOptions = data.UnplacedCells.ContainsKey(cell) ? data.UnplacedCells[cell].Count : -1;
                // Assign runs only after CanPlaceAt succeeds, and Assign then prunes the other
                // cells' options.
                var opErr = data.Rules.CanPlaceAt(cell, placement, data);
                if (opErr.IsOk)
                {
                    opErr = data.Assign(placement, cell);
                }
                if (opErr.IsOk)
                {
                    if (verboseLogging)
                    {
                        CyBacktrackingPlacer.LogPlacement(rptFile, inputData.Chip, cell, placement, unplacedOptions);
                    }
                }
                else
                {
                    fit.PlacerDirectiveError(m_noticeSet, null, null, docLocs, CyApp.Current.ExecutableName, cell.Name, opErr.Message);
                }
                // err holds only the first failure. Later failures are reported through the notice
                // set but do not replace it.
                if (err.IsOk)
                {
                    err = opErr;
                }
            }
            if (verboseLogging)
            {
                writer.WriteEnd();
            }
            if (!err.IsOk)
            {
                return new CyRsltOrErr<CyPlacementData>(err);
            }
            return new CyRsltOrErr<CyPlacementData>(data);
        }

        /// <summary>
        /// Only IO cells get document locations, taken from their pin name. Null or non-IO cells
        /// get an empty array.
        /// </summary>
        private IEnumerable<CyDocLoc> MakeDocLocs(ICyBacktrackingPlacerCell cell, ICyMappedDesign design, ICyBacktrackingBlockProvider provider)
        {
            if (cell != null && provider.IsIo(cell.BlockType))
            {
                return design.CreateDocLocsForPin(cell.Name);
            }
            return new CyDocLoc[0];
        }

        #endregion // Protected Methods

        #region Public Methods

        /// <summary>
        /// Filters existingPlacements down to the blocks where CanPlaceAt still succeeds. Because
        /// it walks backwards, valid comes out in reverse order, e.g. [b1,b2,b3] with b2 blocked
        /// gives [b3,b1]. Preferred is always empty here, so UpdatePlacementAvailability drops the
        /// cell's preferred entry.
        /// </summary>
        public virtual void GetUpdatedPlacements(ICyBacktrackingPlacerCell cell, IList<ICyBacktrackingBlock> existingPlacements,
            ICyBacktrackingPlacementQuery placement, out IList<ICyBacktrackingBlock> valid, out IList<ICyBacktrackingBlock> preferred)
        {
            valid = new List<ICyBacktrackingBlock>();
            preferred = new ICyBacktrackingBlock[0];
            for (int locationIndex = existingPlacements.Count - 1; locationIndex >= 0; locationIndex--)
            {
                ICyBacktrackingBlock location = existingPlacements[locationIndex];
                if (CanPlaceAt(cell, location, placement).IsOk)
                {
                    valid.Add(location);
                }
            }
        }

        #endregion // Public Methods
    }
}

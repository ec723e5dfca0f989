using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.Placer
{
    /// <summary>A cell of the mapped design that the placer puts on a block of the chip.</summary>
    public interface ICyBacktrackingPlacerCell
    {
        string Name { get; }
        /// <summary>Kind of block the cell needs.</summary>
        string BlockType { get; }
    }

    /// <summary>A block of the chip a cell can be placed on.</summary>
    public interface ICyBacktrackingBlock
    {
        string BlockType { get; }
        /// <summary>Where the block is on the chip.</summary>
        object Location { get; }
        bool IsEnabled { get; }
    }

    /// <summary>The chip's blocks, as the placer sees them.</summary>
    public interface ICyBacktrackingBlockProvider
    {
        bool IsIo(string blockType);
        string GetLocationDisplayName(ICyBacktrackingBlock block);
        /// <summary>The block at the location; with mustExist, null when there is none.</summary>
        ICyBacktrackingBlock GetBlock(object location, bool mustExist);
    }

    /// <summary>The design to place: its cells and where their pins are in the sources.</summary>
    public interface ICyMappedDesign
    {
        IEnumerable<ICyBacktrackingPlacerCell> GetCells();
        /// <summary>The cell of that name, or null.</summary>
        ICyBacktrackingPlacerCell GetCell(string name);
        IEnumerable<CyDocLoc> CreateDocLocsForPin(string cellName);
    }

    /// <summary>Where the cells are placed so far.</summary>
    public interface ICyBacktrackingPlacementQuery
    {
        ICyBacktrackingPlacerCell GetCellAt(ICyBacktrackingBlock block);
        ICyBacktrackingBlock GetLocation(ICyBacktrackingPlacerCell cell);
        IEnumerable<KeyValuePair<ICyBacktrackingPlacerCell, ICyBacktrackingBlock>> CurrentPlacements { get; }
    }

    /// <summary>The rules of an architecture the placer follows.</summary>
    public interface ICyBacktrackingPlacementRules
    {
        CyRsltOrErr<CyPlacementData> CreateStartData(ICyPlacerInputData inputData, TextWriter rptFile, bool verboseLogging);
        bool IsBlockTypePlaceable(ICyBacktrackingPlacerCell blockType);
        IDisposable SetIntermediatePlacements(ICyBacktrackingPlacementQuery placements);
        IEnumerable<Predicate<ICyBacktrackingPlacerCell>> GetCellPriorityFilters(ICyBacktrackingBlockProvider chip);
        CyErr CanPlaceAt(ICyBacktrackingPlacerCell cell, ICyBacktrackingBlock block, ICyBacktrackingPlacementQuery placement);
        void GetUpdatedPlacements(ICyBacktrackingPlacerCell cell, IList<ICyBacktrackingBlock> existingPlacements,
            ICyBacktrackingPlacementQuery placement, out IList<ICyBacktrackingBlock> valid, out IList<ICyBacktrackingBlock> preferred);
    }
}

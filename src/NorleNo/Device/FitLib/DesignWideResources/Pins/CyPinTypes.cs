using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    /// <summary>
    /// How a physical pin can take the signal being dragged onto it in the pin editor.
    /// </summary>
    public enum CyDropTargetState
    {
        Unset,
        Valid,
        NotPreferred,
        DesignContrained,
        SiliconContrained,
    }

    /// <summary>
    /// Guidance for placing a logical pin on a pad: usable, usable but not recommended, or
    /// blocked by the design or by the silicon.
    /// </summary>
    public enum CyGuidedPinState
    {
        Valid,
        Recommended,
        NotRecommended,
        DesignContrained,
        SiliconContrained,
    }

    /// <summary>Progress of the pin guidance computation.</summary>
    public enum CyGuidedPinPhase
    {
        UPDATING,
        UPDATED,
        FAILED,
    }

    /// <summary>A pin of the chip drawing in the pin editor.</summary>
    public interface ICyDWRPin
    {
        CyPin PhysicalPin { get; }
        CyLogicalPin LogicalPin { get; set; }
        string PinId { get; }
        string ReservedText { get; set; }
        CyDropTargetState DropTargetState { get; set; }
        bool IsBeingUnassigned { get; set; }
        bool IsDraggingSource { get; set; }
    }

    /// <summary>The pin assignment model as other parts query it.</summary>
    public interface ICyPinModel : ICyResourceModel
    {
        CyPinPackage PinPackage { get; }
    }

    /// <summary>
    /// Splits the pin components of the design into contiguous logical segments when no other
    /// guidance is at hand.
    /// </summary>
    public interface ICyFallbackPinGuidance
    {
        List<CyContiguousLogicalSegment> GenerateSegments(List<CyInst> instances, CyFullDesign design, List<CyContiguousLogicalSegment> existing);
    }
}

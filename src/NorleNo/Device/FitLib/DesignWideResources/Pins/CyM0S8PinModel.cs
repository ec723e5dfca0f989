using System.Collections.Generic;

using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    /// <summary>
    /// The pins of an M0S8 device. Each pins instance of the design is one segment; the pins a
    /// segment may take are every port pin where it fits, marked by the package's and the system
    /// and clock reservations' restrictions.
    /// </summary>
    public class CyM0S8PinModel : CyPinModel
    {
        private readonly ICyFallbackPinGuidance m_fallbackGuidance;

        public CyM0S8PinModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework)
        {
            m_fallbackGuidance = new CyM0S8FallbackPinGuidance(this);
        }

        public override bool IsPins(string blockName)
        {
            return CySystemComponents.IsValidSystemComponent(blockName, CySystemComponents.Set.PIN, CySystemComponents.Set.PIN_PDL);
        }

        protected override ICyFallbackPinGuidance FallbackGuidance
        {
            get { return m_fallbackGuidance; }
        }

        protected override void SetGuidanceData()
        {
            CyPinPackage package = PinPackage;
            if (package != null)
            {
                foreach (CyContiguousLogicalSegment segment in ContiguousLogicalSegments)
                {
                    var guidance = new List<CyPinGuidance>();
                    foreach (CyPad pad in package.BondedPads)
                    {
                        if (!pad.IsPortPin)
                        {
                            continue;
                        }
                        CyPadCollection pins = CyGuidedPinData.GetCollection(segment.Width, pad, package);
                        var err = CyGuidedPinPlacerUtils.CheckPortRestrictions(pins, segment.Width, package);
                        CyGuidedPinState errState = CyGuidedPinState.SiliconContrained;
                        if (err.IsOk)
                        {
                            err = CyGuidedPinPlacerUtils.CheckReservedStatus(DWRMgr, pins);
                            errState = CyGuidedPinState.DesignContrained;
                        }
                        guidance.Add(new CyPinGuidance(pins, CyGuidedPinPlacerUtils.GetGuidanceFromErr(err, errState)));
                    }
                    segment.SetGuidanceData(new CyPinGuidanceCollection(guidance, true));
                }
            }

            OnCurrentPhaseChanged(new CyGuidedPinPhaseEventArgs(CyGuidedPinPhase.UPDATED, false));
        }

        /// <summary>
        /// One segment per pins instance, made for the instance's current copy; a segment that
        /// already existed for the instance passes on its assignment and lock, a new one takes the
        /// assignment stored in the design-wide resources.
        /// </summary>
        private class CyM0S8FallbackPinGuidance : ICyFallbackPinGuidance
        {
            private readonly CyM0S8PinModel m_model;

            public CyM0S8FallbackPinGuidance(CyM0S8PinModel model)
            {
                m_model = model;
            }

            public List<CyContiguousLogicalSegment> GenerateSegments(List<CyInst> instances, CyFullDesign design, List<CyContiguousLogicalSegment> existing)
            {
                var segments = new List<CyContiguousLogicalSegment>();
                foreach (CyInst inst in instances)
                {
                    if (inst == null)
                    {
                        continue;
                    }
                    CyContiguousLogicalSegment old = null;
                    if (existing != null)
                    {
                        old = existing.Find(s => s.Inst != null && s.Inst.InstGuidPath == inst.InstGuidPath);
                    }
                    // Each elaboration brings new instance copies (a renamed instance keeps its GUID
                    // path), so the segment is made for this copy; one that existed keeps its
                    // assignment and lock.
                    CyContiguousLogicalSegment segment = CyContiguousLogicalSegment.CreateCyContiguousLogicalSegmentFm(inst);
                    if (old == null)
                    {
                        m_model.UpdateAssignmentInfo(new[] { segment });
                    }
                    else
                    {
                        segment.SetAssignment(old.Assignment, old.AssignmentIsLocked);
                    }
                    segments.Add(segment);
                }
                return segments;
            }
        }
    }
}

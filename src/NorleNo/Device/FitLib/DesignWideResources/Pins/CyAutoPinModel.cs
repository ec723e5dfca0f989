/*
 * Gives automation callers control over pin assignment: locking, unlocking, unassigning, assigning
 * by pin ID or port-pin string, and querying current and candidate assignments with their
 * guidance. The pin model is held only through a weak reference and is resolved at the start of
 * each call through GetPinModel. Each method wraps its body in SafeCall, or SafeCallCustom for the
 * property, and returns whatever that call produces. Per-segment methods first find the segment by
 * display name and return a "Cannot find segment" error naming it if none matches, before the
 * model is touched. Query methods fill locals inside the lambda and copy them to their out
 * parameters after SafeCall returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using System.Threading;
using System.Windows.Forms;
using System.Collections;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    /// <summary> 
    /// This class is the automation interface for the pin assignment design wide resource
    /// 
    /// </summary>
    public class CyAutoPinModel : CyAutoFwkBase, NorleNo.JalneMex.ICyAutoDwrCategoryPins
    {
        /// <summary>
        /// Holding the model weakly means this automation object does not keep it alive. Reach it
        /// only through GetPinModel, never by reading Target directly.
        /// </summary>
        private WeakReference m_pinModel; 
        
        public CyAutoPinModel(WellaTo fmk, CyPinModel pinModel)
            : base(fmk)
        {
            m_pinModel = new WeakReference(pinModel);            
        }

        /// <summary>
        /// The reference is resolved on every call rather than cached, so a collected model is seen
        /// by every operation. The message string is handed to Strong along with the reference.
        /// </summary>
        protected CyPinModel GetPinModel()
        {
            return Strong<CyPinModel>(m_pinModel, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// Locks whatever the named segment currently has. A name with no matching segment returns
        /// an error and leaves the model unchanged.
        /// </summary>
        public NorleNo.JalneMex.CyAutoErr LockPin(string dispName)
        {
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                CyContiguousLogicalSegment seg = GetContiguousSegment(dispName, model);
                       
                if (seg == null)
                {
                    return new NorleNo.JalneMex.CyAutoErr("Cannot find segment {0}", dispName);
                }

                model.Lock(seg); // no need for busy event since state notification should be fired.
                return CyAutomation.CyAutoErr.Ok;
            });
            return err;
        }

        /// <summary>
        /// Same lookup-then-delegate pattern as LockPin, but the segment's assignment is removed
        /// through model.UnAssign.
        /// </summary>
        public NorleNo.JalneMex.CyAutoErr UnAssignPin(string dispName)
        {
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                CyContiguousLogicalSegment seg = GetContiguousSegment(dispName, model);

                if (seg == null)
                {
                    return new NorleNo.JalneMex.CyAutoErr("Cannot find segment {0}", dispName);
                }

                model.UnAssign(seg); // no need for busy event since state notification should be fired.
                
                return CyAutomation.CyAutoErr.Ok;
            });
            return err;
        }

        /// <summary>
        /// No segment lookup is done, so the only failures come from resolving the model or from
        /// LockAll itself.
        /// </summary>
        public NorleNo.JalneMex.CyAutoErr LockAll()
        {
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();   
                model.LockAll();  // no need for busy event since state notification should be fired.
                return CyAutomation.CyAutoErr.Ok;
            });
            return err;
        }

        /// <summary>
        /// Reverses LockPin for one segment. An unknown name is reported exactly as in LockPin.
        /// </summary>
        public NorleNo.JalneMex.CyAutoErr UnlockPin(string dispName)
        {
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                CyContiguousLogicalSegment seg = GetContiguousSegment(dispName, model);

                if (seg == null)
                {
                    return new NorleNo.JalneMex.CyAutoErr("Cannot find segment {0}", dispName);
                }

                model.UnLock(seg);  // no need for busy event since state notification should be fired.
                return CyAutomation.CyAutoErr.Ok;
            });
            return err;
        }

        public NorleNo.JalneMex.CyAutoErr UnlockAll()
        {
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                model.UnLockAll();  // no need for busy event since state notification should be fired.
                return CyAutomation.CyAutoErr.Ok;
            });
            return err;
        }

        public NorleNo.JalneMex.CyAutoErr UnassignAll()
        {
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                model.UnAssignAll();  // no need for busy event since state notification should be fired.
                return CyAutomation.CyAutoErr.Ok;
            });
            return err;
        }

        /// <summary>
        /// The out values default to null, null and false. If the segment is missing, all three
        /// keep those defaults even though an error is returned.
        /// </summary>
        public NorleNo.JalneMex.CyAutoErr GetPinAssignment(string dispName, out CyAutomation.CyAutoDWRPhysicalPinInfo assignment, out String errMsg, out bool isLocked)
        {
            CyAutomation.CyAutoDWRPhysicalPinInfo _assignment = null;
            String _errMsg = null;
            bool _isLocked = false;
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                CyContiguousLogicalSegment seg = GetContiguousSegment(dispName, model);
                       
                if (seg == null)
                {
                    return new NorleNo.JalneMex.CyAutoErr("Cannot find segment {0}", dispName);
                }

                // The error message and lock state are read before the assignment check, so a
                // segment with no assignment still reports them while assignment stays null.
                _errMsg = seg.Err.Message;
                _isLocked = seg.AssignmentIsLocked;
                if (seg.Assignment != null)
                {
                    // GetPins may return several pins per pad, and the set removes duplicate IDs
                    // across pads. portPinList keeps one entry per pad in pad order: pads at port
                    // 2 pins 0 and 1 give [(2,0),(2,1)].
                    var pinIds = new HashSet<String>();
                    var portPinList = new List<Tuple<int,int>>();

                    foreach (CyPad pad in seg.Assignment.Pads)
                    {
                        var pins = model.PinPackage.GetPins(pad);
                        pinIds.UnionWith( pins.Select( pin => pin.ID));
                        portPinList.Add(new Tuple<int,int>(pad.Port, pad.PortPin));
                    }

                    CyGuidedPinData guidance = seg.GetGuidanceFor(seg.Assignment);
                    _assignment = new CyAutomation.CyAutoDWRPhysicalPinInfo(seg.DisplayName, 
                        Convert(guidance.Phase, guidance.State), guidance.Details, guidance.IsPreferred, 
                        pinIds, portPinList);
                }

                return CyAutomation.CyAutoErr.Ok;
            });
            // C# does not allow out parameters to be captured by a lambda, so results travel
            // through the underscore locals and are copied here after SafeCall returns.
            assignment = _assignment;
            errMsg = _errMsg;
            isLocked = _isLocked;
            return err;
        }

        /// <summary>
        /// Scans model.ContiguousLogicalSegments in order with an exact, case-sensitive string
        /// comparison. The first match wins if names repeat, and null is returned when none match.
        /// </summary>
        private static CyContiguousLogicalSegment GetContiguousSegment(String dispName, CyPinModel model)
        {
            CyContiguousLogicalSegment seg = null;
            foreach (var unAssignedSegment in model.ContiguousLogicalSegments)
            {
                if (unAssignedSegment.DisplayName == dispName)
                {
                    seg = unAssignedSegment;
                    break;
                }
            }
            return seg;
        }
        /// <summary>
        /// Phase takes precedence over state: UPDATING or FAILED yields INVALID whatever the state.
        /// For example, FAILED with Valid gives INVALID, while UPDATED with NotRecommended gives
        /// NOT_RECOMMENDED.
        /// </summary>
        private static NorleNo.JalneMex.CyAutoDWRPinGuidanceState Convert(CyGuidedPinPhase phase, CyGuidedPinState state)
        {
            switch (phase)
            {
                case CyGuidedPinPhase.UPDATING: // this should never happen
                case CyGuidedPinPhase.FAILED:
                    return CyAutomation.CyAutoDWRPinGuidanceState.INVALID;
                default:
                    switch (state)
                    {
                        case CyGuidedPinState.Valid:
                            return CyAutomation.CyAutoDWRPinGuidanceState.VALID;
                        case CyGuidedPinState.NotRecommended:
                            return CyAutomation.CyAutoDWRPinGuidanceState.NOT_RECOMMENDED;
                        case CyGuidedPinState.SiliconContrained:
                            return CyAutomation.CyAutoDWRPinGuidanceState.SI_CONSTRAINED;
                        case CyGuidedPinState.DesignContrained:
                            return CyAutomation.CyAutoDWRPinGuidanceState.DESIGN_CONSTRAINED;
                        default: // this should never happen
                            return CyAutomation.CyAutoDWRPinGuidanceState.INVALID;
                    }
            }
        }

        /// <summary>
        /// Builds one pin info per candidate pad collection, in the order of
        /// PhysicalPinCollectionsSortedByPort. Each entry carries the segment's display name and
        /// that candidate's own guidance.
        /// </summary>
        public NorleNo.JalneMex.CyAutoErr GetAllPossiblePinAssignementsFor(string dispName, out IEnumerable<NorleNo.JalneMex.CyAutoDWRPhysicalPinInfo> pins)
        {
            // Starting from an empty array means a missing segment yields an empty sequence, not
            // null.
            IEnumerable<NorleNo.JalneMex.CyAutoDWRPhysicalPinInfo> _pins = new CyAutomation.CyAutoDWRPhysicalPinInfo[0];
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                CyContiguousLogicalSegment seg = GetContiguousSegment(dispName, model);
                       
                if (seg == null)
                {
                    return new NorleNo.JalneMex.CyAutoErr("Cannot find segment {0}", dispName);
                }
                List<CyAutomation.CyAutoDWRPhysicalPinInfo> pinList = new List<NorleNo.JalneMex.CyAutoDWRPhysicalPinInfo>();
                foreach (CyPadCollection lineAssignment in seg.PhysicalPinCollectionsSortedByPort)
                {
                    var pinIds = new HashSet<String>();
                    var portPinList = new List<Tuple<int,int>>();
                    foreach (CyPad pad in lineAssignment.Pads)
                    {
                        var padPins = model.PinPackage.GetPins(pad);
                        pinIds.UnionWith(padPins.Select(pin => pin.ID));
                        portPinList.Add(new Tuple<int, int>(pad.Port, pad.PortPin));
                    }

                    CyGuidedPinData guidance = seg.GetGuidanceFor(lineAssignment);
                    pinList.Add(new CyAutomation.CyAutoDWRPhysicalPinInfo(seg.DisplayName,
                        Convert(guidance.Phase, guidance.State), guidance.Details, guidance.IsPreferred,
                        pinIds, portPinList));

                }


                // The list is published only after the loop finishes, so if the loop does not
                // complete, pins stays the empty array.
                _pins = pinList;
                return CyAutomation.CyAutoErr.Ok;
            });
            pins = _pins;
            return err;
        }

        /// <summary>
        /// Here assignment is a pin ID. An unknown ID is turned into an error through
        /// CyPinEditor.GenerateInvalidPinIdMsg and CyAutoHost.CreateAutoErr before any change is
        /// made. Despite the method's name, the segment is changed through model.Assign.
        /// </summary>
        public NorleNo.JalneMex.CyAutoErr LockPinToPinID(string dispName, string assignment)
        {
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                CyContiguousLogicalSegment seg = GetContiguousSegment(dispName, model);

                if (seg == null)
                {
                    return new NorleNo.JalneMex.CyAutoErr("Cannot find segment {0}", dispName);
                }

                CyPin pin = model.PinPackage.GetPinFromId(assignment);                
                if (pin == null)
                {
                    var err2 = CyPinEditor.GenerateInvalidPinIdMsg(model.PinPackage, assignment);
                    return CyAutoHost.CreateAutoErr(err2);
                }
                // The pad collection is built from the segment, the model and the chosen pin
                // together, so the same pin ID can give different collections for different
                // segments.
                CyPadCollection pc = CyPadCollection.CreateAssignmentFromStartingPin(seg, model, pin);

                model.Assign(seg, pc);
                
                return CyAutomation.CyAutoErr.Ok;
            });
            return err;
        }

        /// <summary>
        /// Here assignment is a port-pin string parsed by CyPadCollection.CreateFromPortPinString.
        /// A parse error is returned before model.Assign runs, so a bad string leaves the current
        /// assignment in place.
        /// </summary>
        public NorleNo.JalneMex.CyAutoErr LockPinToPortPin(string dispName, string assignment)
        {            
            var err = SafeCall(() =>
            {
                CyPinModel model = GetPinModel();
                CyContiguousLogicalSegment seg = GetContiguousSegment(dispName, model);

                if (seg == null)
                {
                    return new NorleNo.JalneMex.CyAutoErr("Cannot find segment {0}", dispName);
                }

                CyErr err2;
                CyPadCollection pc = CyPadCollection.CreateFromPortPinString(model, assignment, out err2);
                if (err2.IsNotOk)
                {
                    return CyAutoHost.CreateAutoErr(err2);
                }

                model.Assign(seg, pc); // no need for busy event since state notification should be fired.
                
                return CyAutomation.CyAutoErr.Ok;
            });
            return err;
        }

        /// <summary>
        /// Reports true for both UPDATED and FAILED, so a caller polling this property stops
        /// waiting when the update fails as well. Only UPDATING, or an unrecognised phase, gives
        /// false.
        /// </summary>
        public bool IsGuidanceUpdateComplete
        {
            get
            {
                return SafeCallCustom<bool>( () =>
                {
                    CyPinModel pinModel = GetPinModel();
                    switch (pinModel.CurrentPhase)
                    {                    
                        case CyGuidedPinPhase.UPDATING:
                            return false;
                        case CyGuidedPinPhase.FAILED:                       
                        case CyGuidedPinPhase.UPDATED:
                            return true;
                        default: // should never happen
                            return false;
                    }
                });
            }
        }
    }
}

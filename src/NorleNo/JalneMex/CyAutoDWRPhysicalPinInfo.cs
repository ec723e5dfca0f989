/*
 * Bundles what is known about one physical pin into read-only fields: an editor display name, a
 * guidance state with its details and preference flag, the pin IDs, and the integer pairs received
 * as pads.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public class CyAutoDWRPhysicalPinInfo : CyAutoMarshalByRefObject
    {
        public readonly string PinEditorDisplayName;
        public readonly CyAutoDWRPinGuidanceState GuidanceState;
        public readonly string GuidanceDetails;
        public readonly bool GuidanceIsPreferred;
        public readonly IEnumerable<string> PinIDs;
        public readonly IEnumerable<Tuple<int,int>> PortPins;

        public CyAutoDWRPhysicalPinInfo(string pinEditorDisplayName,
                                        CyAutoDWRPinGuidanceState guidanceState,
                                        string guidanceDetails,
                                        bool guidanceIsPreferred,
                                        IEnumerable<string> pinIDs,
                                        IEnumerable<Tuple<int, int>> pads)
        {
            this.PinEditorDisplayName = pinEditorDisplayName;
            this.GuidanceState = guidanceState;
            this.GuidanceDetails = guidanceDetails;
            this.GuidanceIsPreferred = guidanceIsPreferred;
            // Both sequences are copied into new lists, so later changes to the caller's
            // collections do not show here; a null argument throws ArgumentNullException.
            this.PinIDs = new List<string>(pinIDs);
            this.PortPins = new List<Tuple<int,int>>(pads);
        }
    } //CyAutoDWRPhysicalPinInfo
} //namespace NorleNo.JalneMex

/*
 * Holds an immutable record of a pin's guidance: a state, a details string, a preferred flag and a
 * phase. Equality and hashing use all four fields. Display text depends on the phase. Sorting
 * ranks by state order, then by the preferred flag, with nulls last. A static helper gathers the
 * pads of a port, walking down from a given pad.
 */
using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    public class CyGuidedPinData : IEquatable<CyGuidedPinData>
    {
        #region constructors
        /// <summary>
        /// Copies every field from other except the phase, which is replaced.
        /// </summary>
        public CyGuidedPinData(CyGuidedPinData other, CyGuidedPinPhase phase) : this(other.State, other.Details, other.IsPreferred, phase)
        {
        }
        public CyGuidedPinData(CyGuidedPinState state, string details, bool isPreferred, CyGuidedPinPhase phase)
        {
            State = state;
            Details = details;
            IsPreferred = isPreferred;
            Phase = phase;
        }   
        #endregion

        #region object overrides
        public override bool Equals(object obj)
        {
            return Equals(obj as CyGuidedPinData);
        }
        
        public bool Equals(CyGuidedPinData other)
        {
            if (other == null)
                return false;

            // Details is compared by string value, so two null Details count as equal.
            return State == other.State && Details == other.Details && IsPreferred == other.IsPreferred && Phase == other.Phase;
        }
        
        public override int GetHashCode()
        {
            // A null Details adds 0 to the hash, which keeps the hash consistent with Equals.
            return State.GetHashCode() ^ (Details == null ? 0 : Details.GetHashCode()) ^ IsPreferred.GetHashCode() ^ Phase.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", State, Details);
        }
        #endregion

        #region display
        public string DisplayDetails
        {
            get
            {
                // Only the UPDATED phase shows the stored Details. UPDATING and FAILED show fixed
                // resource text, and any other phase shows nothing.
                switch (Phase)
                {
                    case CyGuidedPinPhase.UPDATING:
                        return ralrilor.PinGuidanceDetails_Updating;
                    case CyGuidedPinPhase.FAILED:
                        return ralrilor.PinGuidanceDetails_Failed;
                    case CyGuidedPinPhase.UPDATED:
                        return Details;
                    default:
                        return string.Empty;
                }
            }
        }
        #endregion

        #region scratchpad access
        public static CyPadCollection GetCollection(int width, CyPad p, CyPinPackage package)
        {
            var pads = new List<CyPad>(width);

            if (p.IsPortPin)
            {
                int port = p.Port;
                int portPin = p.PortPin;
                // Walks downward from the given pin. For example, width 3 at port pin 5 asks for
                // pins 5, 4 and 3. Pins the package lacks are skipped, so the collection can hold
                // fewer than width pads.
                for (int i = 0; i < width; i++)
                {
                    CyPad pad = package.GetPad(port, portPin - i);
                    if (pad != null)
                    {
                        pads.Add(pad);
                    }
                }
            }
            else
            {
                // A pad that is not a port pin is used alone, whatever the width.
                pads.Add(p);
            }

            var correspondingPads = new CyPadCollection(pads, package);
            return correspondingPads;
        }
        #endregion

        #region comparer support
        public int CompareDisplayValuesTo(CyGuidedPinData other)
        {
            // Returning -1 here, and 1 for a null x below, puts nulls after all real values.
            if (other == null)
                return -1;

            int r = CompareState(State, other.State);
            if (r != 0)
                return r;

            // Since false sorts before true, non-preferred entries come first when states tie.
            r = IsPreferred.CompareTo(other.IsPreferred);
            return r;
        }

        private static int CompareState(CyGuidedPinState state0, CyGuidedPinState state1)
        {
            // Ranks come from CyOrderedGuidedPinStates rather than from the enum's own values.
            int order0 = CyOrderedGuidedPinStates.GetOrder(state0);
            int order1 = CyOrderedGuidedPinStates.GetOrder(state1);
            return order0.CompareTo(order1);
        }

        public static int CompareDisplayValues(CyGuidedPinData x, CyGuidedPinData y)
        {
            if (ReferenceEquals(x, y))
                return 0;

            if (x == null)
                return 1;

            return x.CompareDisplayValuesTo(y);
        }
        #endregion

        #region members
        public readonly CyGuidedPinState State;
        public readonly string Details;
        public readonly bool IsPreferred;
        public readonly CyGuidedPinPhase Phase;
        #endregion
    }
}

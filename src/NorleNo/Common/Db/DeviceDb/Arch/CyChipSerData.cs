using System;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Encapsulates the serialization data we need from a chip.
    /// </summary>
    [CyTypeMapper]
    [CySerializable(Version = 1u)]
    [System.Runtime.InteropServices.Guid("6EC7CE06-343A-4270-8923-E9C4B29C3F16")]
    public class CyChipSerData
    {
        public CyChipSerData(CyChip chip)
        {
            // All three tables are keyed by carrier Key, so keys must be unique across the whole
            // chip tree or Add will throw.
            m_carriedInfo = new CyDictionary<long, CyLogObject>();
            m_jackInfo = new CyDictionary<long, CyDictionary<int, CySignal>>();
            m_markedSwitches = new CyDictionary<long, CyVector<ulong>>();
            GatherSerializationData(chip);
        }

        protected CyChipSerData(CyArchiver ar)
        {
            // Fields stay null after deserialisation construction until the archiver fills them,
            // which is why Restore checks each for null.
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Recursive algorithm to gather relevant serialization data related to
        /// boxes and carriers.
        /// </summary>
        /// <param name="hod_in">The top level hod to begin the gathering process; i.e. the chip.</param>
        private void GatherSerializationData(CyHod hod_in)
        {
            // Recursion ends at non-hod carriers, which are never passed in; a null chip yields
            // empty tables.
            if (hod_in == null)
                return;

            // Gather box specific data.
            foreach (CyCarrier c in hod_in.Owned)
            {
                // Nested hods are descended before the carrier itself is inspected, so their
                // entries are added first.
                if (c.IsHod)
                    GatherSerializationData(c.AsHod);
                if (c.IsBox)
                {
                    // Get the signal list of the box.
                    CyDictionary<int, CySignal> tempBoxTable = c.AsBox.GetSignalList();
                    // Boxes with no signals are skipped, so restore leaves their existing signal
                    // list untouched.
                    if (tempBoxTable.Count > 0)
                    {
                        // Storing the hash-code alogn with the box table
                        this.m_jackInfo.Add(c.Key, tempBoxTable);

                        // Have to store more markup for switch boxes.
                        if (c.AsBox is CySwitchBox)
                            this.m_markedSwitches.Add(c.Key, ((CySwitchBox)c).pvt_GetMarkedList());
                    }
                }
                // Carried objects are recorded for every carrier kind, including hods and buses.
                if (c.Carrying != null)
                    this.m_carriedInfo.Add(c.Key, c.Carrying);
            }
        }

        // Returns null in the event that the key is not found.
        static CyCarrier LocateByKey (CyHod hod_in, long key)
        {
            if (hod_in == null) return null;
            // Sorting first is required because LocateByKey on the owned vector relies on ordered
            // entries; this mutates the hod's order.
            hod_in.Owned.Sort();
            CyCarrier carrier = hod_in.Owned.LocateByKey(key);
            if (carrier == null)
            {
                // Depth-first fallback: the key was not directly owned, so each child hod is
                // searched until one returns a match.
                foreach (CyCarrier c in hod_in.Owned)
                {
                    if (c.IsHod)
                    {
                        carrier = LocateByKey(c.AsHod, key);
                        if (carrier != null)
                            break;
                    }
                }
            }
            return carrier;
        }

        /// <summary>
        /// Restores the serialization info under the box.
        /// </summary>
        /// <param name="chip">Existing chip.</param>
        public virtual void RestoreSerializationInfo(CyChip chip)
        {
            if (this.m_jackInfo != null)
            {
                foreach (long key in this.m_jackInfo.Keys)
                {
                    // A key saved from a different chip layout would yield null here and fail on
                    // the next line.
                    CyCarrier carrier = LocateByKey(chip, key);
                    // Restore the box data
                    carrier.AsBox.SetSignalList(this.m_jackInfo[key]);

                    // Restore the more data that exists for the switch boxes.
                    if (carrier.AsBox is CySwitchBox && this.m_markedSwitches != null)
                        ((CySwitchBox)carrier).pvt_SetMarkedList(this.m_markedSwitches[key]);
                }
            }

            // Restore carrier serialization information.
            if (this.m_carriedInfo != null)
                foreach (long tmpKey in this.m_carriedInfo.Keys)
                {
                    CyCarrier tmpCarrier = LocateByKey(chip, tmpKey);
                    // Re-attaches each carried object to the carrier with the same key in the
                    // existing chip.
                    this.m_carriedInfo[tmpKey].Carrier = tmpCarrier;
                }
        }


        // Private Members
        CyDictionary<long, CyLogObject> m_carriedInfo;
        CyDictionary<long, CyDictionary<int, CySignal>> m_jackInfo;
        CyDictionary<long, CyVector<ulong>> m_markedSwitches;
    }
}

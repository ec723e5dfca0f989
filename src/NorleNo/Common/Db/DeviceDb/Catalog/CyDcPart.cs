/*
 * Represents a part whose revision mapping, revision comparison, silicon-ID matching and
 * register-map lookup are answered by its parent base die. Most overrides first replace
 * CyDcSiliconRev.DEFAULT with the die's default revision and then forward the call to the die.
 * CompareRevision forwards both revisions unchanged.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
    internal class CyDcPart : CyDcDevice {
        internal CyDcPart(String name, CyDcDeviceFamily family, CyDcDeviceStatus status, IDictionary<CyDevCatRscs, CyDcResource> resources)
            : base(name, family, status, resources) {

        }

        internal CyDcBaseDie HardwareDie {
            // The as-cast yields null when the base die is not a CyDcBaseDie.
            get { return base.HardwareDie as CyDcBaseDie; }
        }

        public override CyDcMiscArch MiscArchData {
            get { return HardwareDie.MiscArch; }
        }

        public override CyDcSiliconRev GetReverseSiliconRevMapping(int revision) {
            return HardwareDie.GetReverseSiliconRevMapping(revision);
        }

        public override CyDcSiliconRev DefaultSiliconRevision {
            get { return HardwareDie.DefaultSiliconRevision; }
        }

        public override int GetSiliconRevMapping(CyDcSiliconRev rev) {
            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }
            return HardwareDie.GetSiliconRevMapping(rev);
        }

        public override bool IsRevisionEquivilant(CyDcSiliconRev rev) {
            CyDcSiliconRev thisRev = Revision;
            if (thisRev == CyDcSiliconRev.DEFAULT) {
                thisRev = DefaultSiliconRevision;
            }
            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }

            return HardwareDie.AreRevisionsEquivilant(thisRev, rev);
        }

        /// <summary>
        /// NEWER is checked before OLDER, so the die's flag result maps to 1 for newer, -1 for
        /// older, and 0 otherwise, including when the revisions are equivalent with equal highest
        /// versions.
        /// </summary>
        public override int CompareRevision(CyDcSiliconRev rev) {
            //Returns a value less than zero, equal to zero, or a value of greater than zero to indicate that the object is less than, equal to,
            // or greater than the object parameter. 
            CyDcSiRevRelative result = HardwareDie.CompareRevisions(Revision, rev);
            int toReturn = 0;
            if ((result & CyDcSiRevRelative.NEWER) == CyDcSiRevRelative.NEWER) {
                toReturn = 1;
            } else if ((result & CyDcSiRevRelative.OLDER) == CyDcSiRevRelative.OLDER) {
                toReturn = -1;
            }
            return toReturn;
        }

        public override bool IsEquivilant(UInt32 siliconID, CyDcSiliconRev rev) {
            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }
            // Parts that carry a JTAGID resource use the base device comparison; the masking path
            // below applies only to parts without one.
            if (HasResource(CyDevCatRscs.JTAGID)) {
                return base.IsEquivilant(siliconID, rev);
            }
            // Compares the two IDs with bits 8 to 15 cleared, the byte then decoded as the
            // revision; e.g. 0x0E341269 and 0x0E342369 match here, and their revision bytes 0x12
            // and 0x23 are mapped separately.
            if ((siliconID & ~(0x0000ff00)) == (GetSiliconID() & ~(0x0000ff00))) {
                //Lookup the JTAG Rev ID Matching System Verilog
                CyDcSiliconRev compareRev = HardwareDie.GetReverseSiliconRevMapping((int)((siliconID & 0x0000ff00) >> 8));
                CyDcSiRevRelative revCheck = HardwareDie.CompareRevisions(Revision, compareRev);
                // Matches only when this part's revision shares a hardware version with the
                // decoded revision and is not older than it, so a newer revision that shares a
                // version still matches.
                return (revCheck & CyDcSiRevRelative.EQUIVALENT) == CyDcSiRevRelative.EQUIVALENT && (revCheck & CyDcSiRevRelative.OLDER) == 0;
            }
            return false;
        }

        protected override CyBlockRegMap GetRegisterMap(CyDcSiliconRev rev) {
            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }
            return HardwareDie.RegisterMap(rev);
        }
    }
}

/*
 * Models a wire segment on one track of its owner, spanning Start to End, with the jacks attached
 * to it and an optional source jack. On construction the wire registers itself with its
 * ICyWireOwner, which returns the wire's offset within the track. Owner, track index and that
 * offset then identify the wire for Equals, GetHashCode and Name, while IsSibling compares owner
 * and span instead. Enumerating the wire yields its attached jacks, and after deserialization
 * PostDeserializeFixup points the source and each jack back at the wire.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("34B13037-ED18-4628-BF56-9D45A96ECD2F")]
    [DebuggerDisplay("{Name}")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    public class CyWire : IEnumerable<CyJack>
    {
        private CyVector<CyJack> m_jacks;
        private CyJack m_srcJack;
        private ICyWireOwner m_owner;
        private int m_trackIdx;
        private int m_trackOffset;
        private int m_start;
        private int m_end;
        private bool m_dedicated;

        protected CyWire(CyArchiver ar)
        {
            // Every field keeps its default value here; the archiver argument is not read.
            ZalroVio.SuppressUnused(ar);
        }

        public CyWire(ICyWireOwner owner, int trackIdx, int start, int end)
        {
            // Owner and TrackIdx are assigned first because the registration step reads both, and
            // the offset it returns becomes TrackOffset.
            Owner = owner;
            m_start = start;
            m_end = end;
            m_jacks = new CyVector<CyJack>();
            TrackIdx = trackIdx;
            TrackOffset = Owner.AddOwnedWire(this, TrackIdx );
        }

        public ICyWireOwner Owner
        {
            get
            {
                return m_owner;
            }
            protected set
            {
                m_owner = value;
            }
        }
        public int TrackIdx
        {
            get
            {
                return m_trackIdx;
            }
            protected set
            {
                m_trackIdx = value;
            }
        }
        public int TrackOffset
        {
            get
            {
                return m_trackOffset;
            }
            protected set
            {
                m_trackOffset = value;
            }
        }
        public bool Dedicated
        {
            get
            {
                return m_dedicated;
            }
            set
            {
                m_dedicated = value;
            }
        }
        public string Name
        {
            get
            {
                // Appends the span to the owner's name for this wire, e.g. " {3, 7}" for a wire
                // from 3 to 7.
                return Owner.GetOwnedWireName(TrackIdx, TrackOffset) + " {" + Start + ", " + End + "}";
            }
        }
        public CyJack Source
        {
            get
            {
                return m_srcJack;
            }
            set
            {
                // Setting the source does not add the jack to the attached jacks; enumeration and
                // JackCount cover only jacks added through AddJack.
                m_srcJack = value;
            }
        }

        public void AddJack(CyJack jack)
        {
            // No duplicate check, so adding the same jack twice lists it twice.
            m_jacks.Add(jack);
        }

        public void RemoveJack(CyJack jack)
        {
            m_jacks.Remove(jack);
        }

        public bool IsSibling(CyWire otherWire)
        {
            // Siblings share owner, Start and End but may lie on different tracks, since track
            // index and offset are not compared; null is never a sibling.
            if ((null == otherWire) || (Owner != otherWire.Owner) ||
                (Start != otherWire.Start) || ( End != otherWire.End) )
                return false;
            return true;
        }

        public override bool Equals(System.Object obj)
        {
	        // Same instance is always equal.
	        if (Object.ReferenceEquals(obj, this))
	        {
		        return true;
	        }

	        // If parameter cannot be cast to CyWire return false.
	        CyWire w = obj as CyWire;
	        if (w == null)
	        {
		        return false;
	        }

	        // Return true if the fields match:
	        return (Owner == w.Owner) && 
                (TrackIdx == w.TrackIdx) && (TrackOffset == w.TrackOffset);
        }

        /// <summary>
        /// Combines owner, track index and track offset, the same fields compared by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // A null owner contributes 0; unchecked lets the multiplications wrap on overflow,
                // e.g. owner hash h, track 2 and offset 5 give (h*31+2)*31+5.
                int hash = (Owner == null) ? 0 : Owner.GetHashCode();
                hash = hash * 31 + TrackIdx;
                hash = hash * 31 + TrackOffset;
                return hash;
            }
        }

        public int JackCount
        {
            get
            {
                return m_jacks.Count;
            }
        }
        public int Start
        {
            get
            {
                return m_start;
            }
        }
        public int End
        {
            get
            {
                return m_end;
            }
        }

        internal CyErr PostDeserializeFixup()
        {
            // Points the source and every non-null attached jack back at this wire; always returns
            // Ok.
            if (m_srcJack != null)
                m_srcJack.Wire = this;
            foreach (CyJack jack in m_jacks.NonNull)
            {
                jack.Wire = this;
            }
            return CyErr.Ok;
        }

        public IEnumerator<CyJack> GetEnumerator()
        {
            // Yields only jacks added through AddJack; the source jack is included only if it was
            // also added that way.
            return m_jacks.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    } // class CyWire

} // namespace NorleNo.Common.Db.DeviceDb.Arch

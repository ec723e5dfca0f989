/*
 * Models a placeable box that owns numbered jacks and can report which signal each jack carries.
 * Jacks are held in a dictionary keyed by jack index, which also defines the order of enumeration.
 * A second dictionary, keyed the same way, stores signals set through SetOwnedJackSignal.
 * Subclasses supply the jacks for a port through GetOwnedJacksForPort and create jacks in
 * CreateJacks, which runs only when Initialize is called after construction. Printing, signal
 * snapshots and signal searches all go through the jack dictionary. A deserialization fixup
 * rebuilds that dictionary from the older tree-based field when loading version 1 data.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
	[Guid("6AB42397-0917-4612-800A-F19F706E9C74")]
	[CySerializable( Version = 2 )]
	[CyTypeMapper]
	[DebuggerDisplay("Name={Name}")]
    public abstract class CyBox
        : CyBrick,
          ICyJackOwner,
          IEnumerable<CyJack>
    {
        #region Instance variables
        private string m_boxName;

        /// <summary>
        /// Jacks keyed by their jack index. Adding a second jack under an index already present is
        /// left to CyDictionary's Add behaviour.
        /// </summary>
        private CyDictionary<int, CyJack> m_jacksDict = new CyDictionary<int, CyJack>();
        /// <summary>
        /// Signals recorded per jack index by SetOwnedJackSignal; this map is separate from the
        /// Signal each jack reports.
        /// </summary>
        private CyDictionary<int, CySignal> m_signals;
        #endregion

        #region Constructor
		protected CyBox( CyHod owner, CyLocation loc, string boxName )
			: base( owner, loc )
		{
			m_signals = new CyDictionary<int, CySignal>();
            m_boxName = boxName;
		}

        protected CyBox(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Must be called after construction, because the constructors do not create jacks
        /// themselves.
        /// </summary>
        public virtual void Initialize()
        {
            CreateJacks();
        }
        #endregion // Constructor

        #region Member functions

        public abstract ICollection<CyJack> GetOwnedJacksForPort(CyPort port);

        /// <summary>
        /// A box checks only the logical object it carries; with nothing carried there is nothing
        /// to check.
        /// </summary>
        public override void AssertConsistent()
        {
        	CyLogObject o = this.Carrying;
        	if (o != null)
        		o.AssertConsistent();
        	return;
        }

		public virtual bool IsInternalPort(CyPort p)
		{
			return false;
		}
		public CyJack GetJack( CyPort port )
		{
			return GetOwnedJackForPort( port, 0 );
		}
		public CyJack GetJack( CyPort port, int index )
		{
			return GetOwnedJackForPort( port, index );
		}

		/// <summary>
		/// Returns a fresh map from jack index to the jack's Signal, skipping jacks with no signal.
		/// It reads each jack's Signal rather than m_signals, and changing the returned map does
		/// not alter the box.
		/// </summary>
		public CyDictionary<int, CySignal> GetSignalList()
		{
			CyDictionary<int, CySignal> signals = new CyDictionary<int, CySignal>();
			foreach (CyJack jack in m_jacksDict.Values)
			{
				if (jack.Signal != null)
				{
					signals.Add(jack.JackIdx, jack.Signal);
				}
			}
			return signals;
		}
		/// <summary>
		/// Restores signals from a map such as GetSignalList returns. Jacks whose index is absent
		/// from the map keep their current signal, and entries for indices with no jack are
		/// ignored.
		/// </summary>
		public void SetSignalList( CyDictionary<int, CySignal> signals)
		{
			CySignal sigToSet;
			foreach (CyJack jack in m_jacksDict.Values)
			{
				if (signals.TryGetValue(jack.JackIdx, out sigToSet))
				{
					jack.SetSignal(sigToSet);
				}
			}
		}

        public override bool IsBox
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Prints the base header, then any carried cell or block one indent level deeper, then one
        /// line per jack that has a signal. The connectivity heading is printed once, before the
        /// first such jack. The extra indent it adds is removed only when the heading was printed,
        /// so the style's indent returns to where it started.
        /// </summary>
        public override void Print( TextWriter dst, CyPrintStyle style )
        {
            base.Print( dst, style );

			if ( this.IsCarryingCell )
			{
				style.PrintIndent ( dst );
				dst.WriteLine ( "Is Carrying Cell:" );
				style.IncrIndent();
				this.CarriedAsCell.Print(dst, style);
				style.DecrIndent();
			}

			if ( this.IsCarryingBlock )
			{
				style.PrintIndent ( dst );
				dst.WriteLine ( "Is Carrying Block:" );
				style.IncrIndent();
				this.CarriedAsBlock.Print(dst, style);
				style.DecrIndent();
			}

            // show any internal connections
            bool seenHeader = false;
            foreach ( CyJack jack in this )
            {
                if (jack.Signal != null)
                {
                    if ( ! seenHeader )
                    {
                        seenHeader = true;
                        style.PrintIndent( dst );
                        dst.WriteLine( "Signal <-> Jack Connectivity information:" );
                        style.IncrIndent();
                    }
                    style.PrintIndent( dst );
                    dst.WriteLine( "Signal {0} is connected to jack {1}", jack.Signal.Name, jack.Name );
                }
            }
            if ( seenHeader ) style.DecrIndent();
        }

        public virtual void AddOwnedJack(CyJack jack, int jackIdx)
        {
            m_jacksDict.Add(jackIdx, jack);
        }

        public void RemoveOwnedJack(int jackIdx)
        {
            m_jacksDict.Remove(jackIdx);
        }

        public virtual int OwnedJackCount
        {
            get
            {
                return m_jacksDict.Count;
            }
        }

        public virtual CyJack GetOwnedJackAt(int jackIdx)
        {
            return m_jacksDict[jackIdx];
        }

        /// <summary>
        /// A box's jacks lie on no particular side unless a subclass says otherwise.
        /// </summary>
        public virtual CyAxis GetOwnedJackSide(int jackIdx)
        {
            return CyAxis.UNSPECIFIED;
        }

        /// <summary>
        /// Builds a readable label. For example, a jack tagged "A" at index 3 on a box named "B"
        /// gives "'A' on B @ JackIdx=3".
        /// </summary>
        public virtual string GetOwnedJackName(int jackIdx)
        {
            CyJack jack = m_jacksDict[jackIdx];
            StringBuilder s = new StringBuilder(50);
            s.Append("'");
            s.Append(jack.NameTag);
            s.Append("' on ");
            s.Append((string)this.Name);
            s.Append(" @ JackIdx=");
            s.Append(jackIdx);
            return s.ToString();
        }

        /// <summary>
        /// Returns null when no signal was recorded for the index through SetOwnedJackSignal.
        /// </summary>
        public CySignal GetOwnedJackSignal(int jackIdx)
        {
            CySignal signal;
            if (!m_signals.TryGetValue(jackIdx, out signal))
            {
                return null;
            }
            return signal;
        }

        /// <summary>
        /// The index must equal the port's Offset, as the assertion requires; after that check it
        /// plays no part in choosing the jack.
        /// </summary>
        CyJack GetOwnedJackForPort(CyPort port, int portIndex)
		{
			Trace.Assert( portIndex == port.Offset );
			return GetOwnedJackForPort(port);
		}

		/// <summary>
		/// Returns the first jack the subclass's collection yields for the port, or null when it
		/// yields none.
		/// </summary>
		public CyJack GetOwnedJackForPort(CyPort port)
		{
			ICollection<CyJack> jacks = GetOwnedJacksForPort(port);
			if (jacks.Count == 0)
			{
				return null;
			}

			IEnumerator<CyJack> jackEnumerator = jacks.GetEnumerator();
			jackEnumerator.MoveNext();
			return jackEnumerator.Current;
		}

		public virtual CyBox JackOwnerAsBox
		{
			get
			{
				return this;
			}
		}

        public virtual void SetOwnedJackSignal(int jackIdx, CySignal cySignal)
        {
            m_signals[jackIdx] = cySignal;
        }

		/// <summary>
		/// Runs lazily: nothing is looked up until the result is enumerated. It checks indices from
		/// minIdx up to but not including maxIdx. A null signal yields nothing, so jacks without a
		/// signal are never matched.
		/// </summary>
		public IEnumerable<CyJack> FindJacksBySignal(CySignal signal, int minIdx, int maxIdx)
		{
			if (signal == null)
			{
				yield break;
			}

			for (int i = minIdx; i < maxIdx; ++i)
			{
				CyJack jack = GetOwnedJackAt(i);
				if (jack.Signal == signal)
				{
					yield return jack;
				}
			}
		}

		/// <summary>
		/// Same scan as FindJacksBySignal, but it stops after the first match, so the sequence
		/// holds zero or one jack.
		/// </summary>
		public IEnumerable<CyJack> FindFirstJackBySignal(CySignal signal, int minIdx, int maxIdx)
		{
			if (signal == null)
			{
				yield break;
			}

			for (int i = minIdx; i < maxIdx; ++i)
			{
				CyJack jack = GetOwnedJackAt(i);
				if (jack.Signal == signal)
				{
					yield return jack;
					break;
				}
			}
		}
		#region IEnumerable<CyJack> Members
		/// <summary>
		/// Enumerates jacks in the dictionary's value order; foreach over a box, as in Print, uses
		/// this.
		/// </summary>
		public IEnumerator<CyJack> GetEnumerator()
		{
			return m_jacksDict.Values.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		#endregion // IEnumerable Members
        /// <summary>
        /// The name given at construction becomes the base of the carrier's cached names.
        /// </summary>
        public override string GenerateBaseName()
        {
            return m_boxName;
        }

        protected virtual void CreateJacks()
        {
            
        }
        #endregion // Member functions

        /// <summary>
        /// For data saved at version 1, reads the old "m_jacks" tree field and copies each jack
        /// into the dictionary under its own JackIdx.
        /// </summary>
        [CyOnDeserializationFixupV2]
		public void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
		{
			// Old cards had this called "m_jacks" as a Red-Black tree (not an option any more).
			if (oldCD.Version < 2)
			{
				CyRBTree<CyJack, int> trees =
				(CyRBTree<CyJack, int>)inst.GetCustomField(oldCD, "m_jacks");
				foreach (CyJack jack in trees)
				{
					m_jacksDict.Add(jack.JackIdx, jack);
				}
			}
		}
    }
}

/*
 * Represents a product term: an AND of signal literals, each with a polarity bit, kept in two
 * parallel vectors sorted by signal Id. Insert and And fold in constants and contradictions: a
 * literal together with its complement turns the term into the constant zero, marked by the
 * CONFLICT flag with both vectors cleared. An empty term that is not in conflict is the constant
 * one. CyPtermMgr owns the terms, and Freeze either returns a term the manager already holds or
 * registers this one. Comparison orders zero first, then literal terms, then one, which the sorted
 * literal layout makes a simple element-by-element scan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("B28B9F82-4F2C-41f8-BF49-AEEE271432B9")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [DebuggerDisplay("{Display}")]
    public class CyPterm : CyLogObject, IComparable<CyPterm>
	{
        #region Constructors
		protected CyPterm(CyArchiver ar) : base(ar)
		{
		}

		/// <summary>
		/// initialSize only sizes the signals vector, which starts with no literals.
		/// </summary>
		public CyPterm(CyPtermMgr mgr, int initialSize)
		{
            m_ptermMgr = mgr;

			m_signals = new CyVector<CySignal>(initialSize);
			m_onBits = new CyVector<bool>();
			m_other = null;

			m_flags = CyPtermFlags.NONE;
		}
		/// <summary>
		/// The flags start at NONE, so the copy is neither frozen, used nor linked to an
		/// equivalent. Only a conflict is carried over, through IsZero.
		/// </summary>
		public CyPterm(CyPtermMgr mgr, CyPterm copy)
		{
            m_ptermMgr = mgr;

			m_signals = new CyVector<CySignal>(copy.Signals);
			m_onBits = new CyVector<bool>();
			m_other = null;
			m_flags = CyPtermFlags.NONE;

            OnBits = copy.OnBits;
					
			if (copy.IsZero)
				IsZero = true;
		}
        #endregion

        #region Members
		public void Insert(CySignal signal, CyPolarity polarity)
		{
			if (IsZero)
				return;

			// For a constant signal, 0 with positive polarity or 1 with negative polarity makes
			// the whole term zero, while 0 negative or 1 positive is a true literal and adds
			// nothing.
			if (signal.IsConstant)
			{		
				if (signal.IsZero && CyArchBasic.IsPositivePol(polarity) ||
					signal.IsOne  && !CyArchBasic.IsPositivePol(polarity))
				{
					IsZero = true;
					return;
				}
				
				if (signal.IsZero && !CyArchBasic.IsPositivePol(polarity) ||
					signal.IsOne  && CyArchBasic.IsPositivePol(polarity))
				{
					return;
				}
			}

			bool newOnBit = (polarity == CyPolarity.POSITIVE);
			// With Ids [2, 5, 9], inserting Id 5 lands on index 1 and meets the duplicate check,
			// while inserting Id 7 goes to index 2 and shifts 9 up.
			int find = FindIndex(signal);

			// find can equal the literal count when the new Id is larger than every stored one, so
			// the slot is checked before it is read.
			if (m_signals.IsInUse(find) && m_signals[find] == signal)
			{
				// The same signal with the same bit is a repeat and changes nothing. A stored
				// opposite bit means x * !x, so the term becomes zero.
				if (polarity == CyPolarity.POSITIVE && m_onBits[find] == newOnBit ||
					polarity == CyPolarity.NEGATIVE && m_onBits[find] == newOnBit)
				{
					return;
				}
				IsZero = true;
			}
			else
			{
				m_signals.Insert(find, signal);
				m_onBits.Insert(find, newOnBit);
			}
		}

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "polarity")]
        public void Remove(CySignal signal, CyPolarity polarity)
        {
            int find = FindIndex(signal);
            bool OnBit = m_onBits[find];

            m_signals.RemoveAt(find);
            m_onBits.RemoveAt(find);
        }
        #endregion

		/// <summary>
		/// A term with exactly one literal is the signal itself or its complement. For any other
		/// count, this returns null with pol left POSITIVE.
		/// </summary>
		public CySignal IsWire(out CyPolarity pol)
		{
			pol = CyPolarity.POSITIVE;

			if (LiteralCount != 1)
				return null;

			bool b = m_onBits[0];
			CyPolarity lp = b ? CyPolarity.POSITIVE : CyPolarity.NEGATIVE;

			pol = lp;
			return m_signals[0];
		}

		public override void AssertValid()
		{
			if ((m_flags & CyPtermFlags.CONFLICT) == CyPtermFlags.CONFLICT)
				return;
			
			CySigMgr sigMgr = PtermMgr.Design.SigMgr;
			CySignal last = null;

			foreach(CySignal s in m_signals.NonNull)
				if (last != null)
					last = s;
		}

		/// <summary>
		/// When the manager already has a matching term, that instance is returned and this one
		/// stays unfrozen, so callers must keep the returned reference.
		/// </summary>
		public CyPterm Freeze()
		{
			CyPterm canonF = PtermMgr.Locate(this);
			if (canonF != null)
				return canonF;

			IsFrozen = true;
			return this;
		}

		/// <summary>
		/// Each literal adds its signal name's hash XOR 255 for a positive bit, so literal order
		/// does not matter. Both constants hash to 0, and a * b gives h(a)^h(b) because the two
		/// 255s cancel.
		/// </summary>
		public override int GetHashCode()
		{
			int hc = 0;
			for (int i = 0, sz = m_signals.Count; i < sz; ++i)
			{
				hc ^= m_signals[i].Name.Value.GetHashCode();
				hc ^= m_onBits[i] ? 255 : 0;
			}
			return hc;
		}

		#region Utility Functions
		public void GatherUnorderedSignals(CySet<CySignal> signals)
		{
			GatherUnorderedSignals(signals, false, false);
		}
		public void GatherUnorderedSignals(CySet<CySignal> signals, bool excGClocks)
		{
			GatherUnorderedSignals(signals, excGClocks, false);
		}
		public void GatherUnorderedSignals(CySet<CySignal> signals, bool excGClocks, bool excGControls)
		{
			// When nothing is excluded, every signal is added. Otherwise non-global signals are
			// always added, global clocks are dropped if excGClocks is set, and other global
			// signals are dropped if excGControls is set.
			bool bExc = (!excGClocks) && (!excGControls);

			foreach(CySignal s in m_signals.NonNull)
				if (bExc || !s.IsGlobalSignal)
					signals.Add(s);
				else //we have to exc one of them
				if (s.IsGlobalClock)
				{
					if (excGClocks == false)
						signals.Add(s);
				}
				else //global control						
					if (excGControls == false)	
						signals.Add(s);
		}
		public void GatherSignals(CySet<CySignal> signals)
		{
			GatherSignals(signals, false, false);
		}

		public void GatherSignals(CySet<CySignal> signals, bool excGClocks)
		{
			GatherSignals(signals, excGClocks, false);
		}

		public void GatherSignals(CySet<CySignal> signals, bool excGClocks, bool excGControls)
		{
			GatherUnorderedSignals(signals, excGClocks, excGControls);

			// The gathered set is then put in the signal manager's canonical form.
			PtermMgr.SigMgr.Canonicalize(signals);
		}
        
		public bool HasGlobalClock()
		{
			CySignal sig = null;
			return HasGlobalClock(ref sig);
		}

		/// <summary>
		/// Returns the first global clock in literal order. sig is left untouched when there is
		/// none.
		/// </summary>
		public bool HasGlobalClock(ref CySignal sig)
		{
			foreach (CySignal s in m_signals.NonNull)
				if (s.IsGlobalClock)
				{
					sig = s;
					return true;
				}
			return false;
		}

		public bool HasGlobalControl()
		{
			CySignal sig = null;
			return HasGlobalControl(ref sig);
		}

		public bool HasGlobalControl(ref CySignal sig)
		{
			foreach (CySignal s in m_signals.NonNull)
				if (s.IsGlobalControl)
				{
					sig = s;
					return true;
				}
			return false;
		}

		public bool HasGlobalSignals()
		{
			CySignal sig = null;
			return HasGlobalSignals(ref sig);
		}

		public bool HasGlobalSignals(ref CySignal sig)
		{
			foreach (CySignal s in m_signals.NonNull)
				if (s.IsGlobalSignal)
				{
					sig = s;
					return true;
				}
			return false;
		}

		/// <summary>
		/// pol is written only when the signal is found.
		/// </summary>
		public bool Exists(CySignal find, ref CyPolarity pol)
		{
			for(int i = 0; i <= m_signals.MaxIndex; i++)
				if( m_signals[i] == find)
				{
					pol = m_onBits[i] ? CyPolarity.POSITIVE : CyPolarity.NEGATIVE;
					return true;
				}

			return false;
		}

		public bool Exists(CySignal find)
		{
			foreach (CySignal s in m_signals.NonNull)
				if (s == find)
					return true;

			return false;
		}

		public int IndexOf(CySignal find)
		{
			for(int i = 0; i <= Signals.MaxIndex; i++)
				if( Signals[i] == find)
					return i;

			return -1;
		}

		/// <summary>
		/// A new term is returned and this one is not changed. Insert re-sorts the replacement
		/// literal and can collapse the result: replacing b in a * b with !a gives zero. The result
		/// is not frozen.
		/// </summary>
		public CyPterm ReplaceSignal(CySignal from, CySignal to)
		{
			CyPterm rslt = new CyPterm(PtermMgr, this);
			int index = IndexOf(from);

			if( index >= 0)
			{
				CyPolarity pol = OnBits[index] ? CyPolarity.POSITIVE: CyPolarity.NEGATIVE;
				rslt.Signals.RemoveAt(index);
				rslt.OnBits.RemoveAt( index);
				rslt.Insert(to, pol);
			}

			return rslt;
		}

		public void PrintSingleLine(TextWriter dst)
		{
			dst.Write(Display);
		}

		public string Display
		{
			get
			{
				string outputString = "";
				
				if( IsConstant)
				{
					outputString = IsZero ? "0" : "1";
					return outputString;
				}
				String sep = "";
				int last = LiteralCount;
				for (int i = 0; i < last; i++)
				{
					CySignal sig = m_signals[i];
					CyPolarity tp = m_onBits[i] ? CyPolarity.POSITIVE: CyPolarity.NEGATIVE;
			
					outputString += sep;
					sep = " * ";
					outputString += CyArchBasic.ToString(tp);
					outputString += sig.Name.Value;
				}
				return outputString;
			}
		}

		/// <summary>
		/// Lines wrap near column 80. Each literal is counted as its name length, plus 1 when
		/// negative, plus 3. A break happens only when something is already on the line (wid &gt;
		/// maxWid). With indent 4, maxWid is 6, and continuation lines start at the indent plus two
		/// spaces.
		/// </summary>
		public override void PrintUser(TextWriter dst, CyPrintStyle style)
		{
			if (IsConstant)
			{
				dst.Write(IsZero ? "0" : "1");
				return;
			}

			int maxWid = style.Indent + 2;
			int wid = maxWid;

			string sep = "";
			int last = LiteralCount;
			for (int i = 0; i < last; i++)
			{
				CySignal sig = m_signals[i];
				CyPolarity tp = m_onBits[i] ? CyPolarity.POSITIVE : CyPolarity.NEGATIVE;

				dst.Write(sep);

				// reserved one for write polarity covers space before
				// sig name, reserved 2 covers spaces in " * " beyond
				// the one already counted for
				int itemLen = sig.Name.Value.Length + (CyArchBasic.IsNegativePol(tp) ? 1 : 0) + 3 /* reserved */;

				// break if this wouldn't fit on the line
				if (wid > maxWid && itemLen + wid > 80)
				{
					dst.WriteLine();
					CyPrintStyle.PrintIndent(dst, style);
					dst.Write("  ");
					wid = maxWid;
				}

				wid += itemLen;

				sep = " * ";
				dst.Write(CyArchBasic.ToString(tp));
				dst.Write(sig.Name.Value);
			}
		}

		public override void Print(TextWriter dst, CyPrintStyle style)
		{
            CyPrintStyle.PrintIndent(dst, style);
			PrintSingleLine(dst);
		}

		/// <summary>
		/// Each of pt2's literals goes through Insert, so a contradiction such as a * !a zeroes
		/// this term in place.
		/// </summary>
		public void And(CyPterm pt2)
		{
			if (IsZero)
				return;

			if (pt2.IsZero)
			{
				IsZero = true;
				return;
			}

			for (int maxPt2 = pt2.LiteralCount, i = 0; i < maxPt2; i++)
			{
				CySignal sig = pt2.Signals[i];
				CyPolarity tp = pt2.OnBits[i] ? CyPolarity.POSITIVE : CyPolarity.NEGATIVE;
				Insert(sig, tp);
			}
		}

		public static CyPterm And(CyPterm pt1, CyPterm pt2)
		{
			// The static form leaves both operands unchanged by working on a copy of pt1 that the
			// manager creates.
			CyPterm ret = pt1.PtermMgr.Create(pt1);				
			ret.And(pt2);
			return ret;
		}

		/// <summary>
		/// For a * !b split on b, neg becomes the frozen term a while pos and rem stay the
		/// manager's zero. If the signal is absent, rem is this term itself.
		/// </summary>
		public void CoFactor(CySignal signal, out CyPterm pos, out CyPterm neg, out CyPterm rem)
		{
			pos = neg = rem = PtermMgr.Zero;

			CyPolarity pol = CyPolarity.POSITIVE;
			if (Exists(signal, ref pol))
			{
				CyPterm remFactor = PtermMgr.Create(this);
				remFactor.Remove(signal, pol);

				if (pol == CyPolarity.POSITIVE)
					pos = remFactor.Freeze();
				else
					neg = remFactor.Freeze();
			}
			else
				rem = this;
		}

		/// <summary>
		/// Writes one PLA row: a character per input, '1' or '0' for a literal in the term and '-'
		/// otherwise, followed by the output bit. For inputs [a, b, c], the term a * !c writes "1-0
		/// 1". i advances only on a match, so inputs must list the term's signals in the same
		/// relative order.
		/// </summary>
		public void WritePla(TextWriter dst, CySet<CySignal> inputs)
		{
			int last = LiteralCount;
			int max = inputs.Count;
			int i = 0;

			if (IsOne)
			{
				for (; i < max; i++)
					dst.Write('-');
				dst.WriteLine(" 1");
			}
			else if (IsZero)
			{
				for (; i < max; i++)
					dst.Write('-');
				dst.WriteLine(" 0");
			}
			else
			{
				for (int j = 0; j < max; j++)
				{
					char val = '-';
				
					if (i < last && m_signals[i] == inputs[j])
					{
						val = (m_onBits[i]) ? '1' : '0';
						i++;
					}
					dst.Write(val);
				}
				dst.WriteLine(" 1");
			}
		}

		/// <summary>
		/// The lengths are compared first. Because both vectors are sorted by Id, equal terms match
		/// slot by slot.
		/// </summary>
		private bool IsEqual(CyPterm other)
		{
			CyVector<CySignal> sigs = other.Signals;
			CyVector<bool> onBits = other.OnBits;
			int myMax = m_signals.MaxIndex;

			if (myMax != sigs.MaxIndex)
				return false;

			if (IsZero)
				return other.IsZero;

			if (IsOne)
				return other.IsOne;

			for (int i = 0; i <= myMax; i++)
				if (m_signals[i] != sigs[i] || m_onBits[i] != onBits[i])
					return false;

			return true;
		}

		/// <summary>
		/// The order is zero, then non-constant terms, then one. Literal terms are compared by Id
		/// and then by bit, with negative before positive, and a shorter term whose literals are a
		/// prefix of the other's is less: [a] is before [a, b].
		/// </summary>
		private bool IsLess(CyPterm other)
		{
			// caller has checked for equality, don't test here

			bool retVal;
			if (other.IsZero)
				retVal = false;
			else if (IsZero)
				retVal = true;
			else if (IsOne)
				retVal = false;
			else if (other.IsOne)
				retVal = true;
			else
			{
				CyVector<CySignal> sigs = other.Signals;
				CyVector<bool> onBits = other.OnBits;
				int myMax = m_signals.MaxIndex;
				int otherMax = sigs.MaxIndex;

				int max;
				if (myMax < otherMax)
				{
					max = myMax;
					retVal = true;
				}
				else
				{
					max = otherMax;
					retVal = false;
				}

				for (int i = 0; i <= max; i++)
				{
					int myOrd = m_signals[i].Id;
					int otherOrd = sigs[i].Id;

					if (myOrd < otherOrd)
					{
						retVal = true;
						break;
					}

					if (myOrd > otherOrd)
					{
						retVal = false;
						break;
					}

					bool myVal = m_onBits[i];
					bool otherVal = onBits[i];

					if (!myVal && otherVal)
					{
						retVal = true;
						break;
					}

					if (myVal && !otherVal)
					{
						retVal = false;
						break;
					}
				}
			}
			return retVal;
		} // IsLess

		public int CompareTo(CyPterm other)
		{
			if (object.ReferenceEquals(other, null))
				return 1;

            if (this.IsEqual(other) == true)
                return 0;
            else if (this.IsLess(other) == true)
                return -1;

            return 1;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Clone and Equivalent share m_other, but only the Equivalent setter sets HASEQUIV.
		/// </summary>
		public CyPterm Clone
		{
			get { return m_other; } 
			set { m_other = value; }
		}

		public CyVector<CySignal> Signals
		{
			get { return m_signals; }
		}
		   
		public CyVector<bool> OnBits
		{
			get { return m_onBits; }
			set 
			{ 
				// The bits are appended to the current vector, which in the copy constructor is
				// still empty.
				m_onBits.Capacity = value.Count;
				for (int i = 0; i <= value.MaxIndex; i++)
				    m_onBits.Add(value[i] == true);
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "value")]
		public bool IsFrozen
		{
			get { return (m_flags & CyPtermFlags.FROZEN) == CyPtermFlags.FROZEN; } 
			set
			{
				m_flags |= CyPtermFlags.FROZEN;
				PtermMgr.Insert(this);
			}
		}
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "value")]
		public bool IsZero
		{
			get { return (m_flags & CyPtermFlags.CONFLICT) == CyPtermFlags.CONFLICT; } 
			set
			{
				// The flags are replaced by CONFLICT alone, which drops FROZEN, USED and HASEQUIV.
				// The assigned value is not read.
				m_flags = CyPtermFlags.CONFLICT;
				m_signals.Clear();
				m_onBits.Clear();
			}
		}

		public bool IsOne
		{
			get { return !IsZero && IsEmpty; }
		}

		public bool IsConstant
		{
			// An empty term is constant both as zero, because conflict clears the vectors, and as
			// one.
			get { return IsEmpty; }
		}
	
		public int LiteralCount
		{
			get { return m_signals.Count; }
		}

		public CyPtermMgr PtermMgr
		{
			get { return m_ptermMgr; }
		}

		public bool HasEquivalent
		{
			get { return (m_flags & CyPtermFlags.HASEQUIV) == CyPtermFlags.HASEQUIV; }
		}
		public CyPterm Equivalent
		{
			get { return m_other; }
			protected set 
			{ 
				m_other = value;
				m_flags |= CyPtermFlags.HASEQUIV;
			}
		}

		public bool IsUsed
		{
			get { return (m_flags & CyPtermFlags.USED) == CyPtermFlags.USED; }
			set 
			{
				if (value)
					m_flags |= CyPtermFlags.USED;
				else
					m_flags &= (~CyPtermFlags.USED);
			}
		}

		public bool IsUnused
		{
			get { return !IsUsed; }
			set { IsUsed = !value; }
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Returns the first slot whose Id is at least the wanted Id, or the literal count if there
		/// is none. This is what keeps literals sorted by ascending Id.
		/// </summary>
		protected int FindIndex(CySignal wantSig)
		{
			int id = wantSig.Id;
			int i;
			for (i = 0; i <= m_signals.MaxIndex; i++)
			{
				int ord = m_signals[i].Id;
				if (ord >= id)
					return i;
			}
			return i;
		}

		protected int FindIndex(CySignal wantSig, CyPolarity pol)
		{
			for (int i = 0; i <= m_signals.MaxIndex; i++)
			{
				if (m_signals[i] == wantSig)
				{
					bool val = m_onBits[i];
					CyPolarity tp = val ? CyPolarity.POSITIVE : CyPolarity.NEGATIVE;
					if (tp == pol)
						return i;
				}
			}
			return -1;
		}

		protected bool IsEmpty
		{
			get { return m_signals.MaxIndex == -1; }
		}
		#endregion

		internal void pvt_Append(CySignal sig)
		{
			m_signals.Add(sig);
		}

		/// <summary>
		/// A zero or one term that is not the manager's shared instance is pointed at that
		/// instance. Otherwise, any literal on a constant signal triggers a rebuild through
		/// AssociateEquivalent.
		/// </summary>
		internal void pvt_PropagateConstants()
		{
			if (IsZero && PtermMgr.Zero != this)
			{
				Equivalent = PtermMgr.Zero;
				return;
			}
			if (IsOne && PtermMgr.One != this)
			{
				Equivalent = PtermMgr.One;
				return;
			}

			foreach (CySignal sig in m_signals.NonNull)
				if (sig.IsConstant)
				{
					AssociateEquivalent();
					break;
				}
		}

		/// <summary>
		/// Rebuilding literal by literal through Insert folds the constants, so a * 1 becomes a and
		/// a * !1 becomes zero. The frozen result is recorded as the Equivalent.
		/// </summary>
		protected void AssociateEquivalent()
		{
			CyPterm eq = PtermMgr.Create(LiteralCount);
            IEnumerator<CyPair<CySignal, int>> e = m_signals.NonNullWithIndex.GetEnumerator();

            while (e.MoveNext())
            {

                int index = e.Current.Second;
			
				CyPolarity pol = m_onBits[index] ? CyPolarity.POSITIVE : CyPolarity.NEGATIVE;
				eq.Insert(e.Current.First, pol);
			}
			CyPterm frz = eq.Freeze();
			
			Equivalent = frz;
		}

        #region Data Members
        /// <summary>
        /// CONFLICT marks the zero term, FROZEN marks a term registered with the manager, and
        /// HASEQUIV means m_other holds an equivalent term.
        /// </summary>
        [Guid("2057B7C6-82A3-4cfa-A406-BD743BD72753")]
        [CyTypeMapper]
        [Flags]
        protected enum CyPtermFlags
		{
			NONE = 0,

			FROZEN = (1 << 0),
			CONFLICT = (1 << 1),
			USED = (1 << 2),
			HASEQUIV = (1 << 3)
		}

		private CyPtermMgr m_ptermMgr;

        /// <summary>
        /// Slot i of m_signals and slot i of m_onBits describe one literal, and a true bit means
        /// positive polarity.
        /// </summary>
        CyVector<CySignal> m_signals;
		CyVector<bool> m_onBits;
		CyPterm m_other;
		CyPtermFlags m_flags;
        #endregion
    }
}

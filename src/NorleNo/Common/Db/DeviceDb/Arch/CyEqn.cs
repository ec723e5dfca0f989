/*
 * Represents a Boolean function as a sum of product terms (pterms) owned by a CyEqnMgr. An empty
 * pterm list is constant zero, and a list holding a single one pterm is constant one. Otherwise
 * the pterms are kept in CompareTo order with no repeats, so two lists holding the same pterms
 * line up index by index. Insert keeps that order and the constant rules, and the And, Or,
 * inversion, cofactor and signal-replacement operations build their results through it. WritePla
 * and ReadPla carry an equation out to and back from the Espresso PLA text format, with one shared
 * inputs set fixing the column order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [DebuggerDisplay("Display = {Display}")]
    [Guid("2FDAA07D-962D-4480-90EE-A689CBBCD3C5")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class CyEqn : CyLogObject
    {
        /// <summary>
        /// The new equation holds no pterms, so it is constant zero until Insert adds one.
        /// </summary>
        internal CyEqn(CyEqnMgr mgr, int id, int initialSize)
        {
            m_eqnMgr = mgr;
            m_id = id;
            m_pterms = new CyVector<CyPterm>(initialSize);
        }

        /// <summary>
        /// Takes copy's pterm list in its existing order, so no re-sorting through Insert is
        /// needed. CyEqnMgr.Create(CyEqn) uses this when copy belongs to the same manager.
        /// </summary>
        internal CyEqn(CyEqnMgr mgr, int id, CyEqn copy)
        {
            m_eqnMgr = mgr;
            m_id = id;
            m_pterms = new CyVector<CyPterm>(copy.Pterms);
        }

        protected CyEqn(CyArchiver ar) : base(ar) { }

        public CyEqnMgr EqnMgr { get { return m_eqnMgr; } }        

        public CyVector<CyPterm> Pterms { get { return m_pterms; } }

        public int PtermCount { get { return m_pterms.Count; } }

        /// <summary>
        /// Index of this equation in the manager's equation vector. CyEqnMgr.CompressEqnVec
        /// rewrites it when it closes the gaps left by destroyed equations.
        /// </summary>
        internal int Id { get { return m_id; } set { m_id = value; } }
        
        /// <summary>
        /// A single pterm or a constant trivially fits one product term, with POSITIVE polarity.
        /// Otherwise every pterm must have at most one literal. A sum of single literals such as a
        /// + !b is the complement of the single product !a·b, so it is reported with NEGATIVE
        /// polarity. Any pterm with two or more literals makes the result false.
        /// </summary>
        public bool CanBeSinglePt(out CyPolarity pol)
        {
            pol = CyPolarity.POSITIVE;
            if (PtermCount == 1 || IsConstant)
                return true;

            foreach (CyPterm pt in Pterms.NonNull)
            {
                if (pt.LiteralCount > 1)
                    return false;
            }

            pol = CyPolarity.NEGATIVE;
            return true;
        }

        /// <summary>
        /// Returns the complement when De Morgan gives it directly, or null otherwise. Constants
        /// swap with the manager's shared Zero and One. A sum of single-literal pterms becomes one
        /// pterm of the flipped literals, so a + !b gives !a·b. A single pterm becomes a sum of
        /// one-literal pterms, so a·!b gives !a + b.
        /// </summary>
        public CyEqn TrivialInvert()
        {
            if (IsZero)
                return EqnMgr.One;
            else if (IsOne)
                return EqnMgr.Zero;

            // A pterm with more than one literal makes the inversion non-trivial. The partly built
            // pterm is then handed back to its manager and null is returned.
            if (PtermCount > 1)
            {
                CyPterm pterm = GetPterm(0);
                CyPtermMgr mgr = pterm.PtermMgr;
                CyPterm newPt = mgr.Create(PtermCount);

                foreach (CyPterm pt in Pterms.NonNull)
                {
                    if (pt.LiteralCount > 1)
                    {
                        mgr.Destroy(newPt);
                        return null;
                    }

                    // A true OnBits entry is added back with NEGATIVE polarity and a false one
                    // with POSITIVE, so each literal is flipped.
                    newPt.Insert(pt.Signals[0], pt.OnBits[0] ? CyPolarity.NEGATIVE : CyPolarity.POSITIVE);
                }

                CyEqn ret = EqnMgr.Create(1);
                ret.Insert(newPt.Freeze());
                return ret;
            }
            else
            {
                // Exactly one pterm is left here, because an empty list is IsZero and was handled
                // above.
                CyPterm pterm = GetPterm(0);
                CyPtermMgr mgr = pterm.PtermMgr;
                int litCount = pterm.LiteralCount;

                CyVector<CySignal> sigArr = pterm.Signals;
                CyVector<bool> onArr = pterm.OnBits;

                CyEqn ret = EqnMgr.Create(litCount);
                for (int i = 0; i < litCount; i++)
                {
                    CySignal sig = sigArr[i];
                    CyPolarity pol = (onArr[i] == true) ? CyPolarity.NEGATIVE : CyPolarity.POSITIVE;

                    // Each literal becomes its own one-literal pterm with the opposite polarity,
                    // and the new equation ORs them together.
                    pterm = mgr.Create(1);
                    pterm.Insert(sig, pol);

                    ret.Insert(pterm.Freeze());
                }

                return ret;
            }
        }

        public CyPterm GetPterm(int ix) { return m_pterms[ix]; }
        
        public bool IsConstant { get { return IsZero || IsOne; } }

        /// <summary>
        /// Zero is an empty list, never a stored zero pterm, because Insert drops zero pterms.
        /// </summary>
        public bool IsZero { get { return m_pterms.MaxIndex == -1; } }

        /// <summary>
        /// A one pterm cannot sit beside others, because Insert clears the list whenever one
        /// arrives.
        /// </summary>
        public bool IsOne { get { return m_pterms.MaxIndex == 0 && m_pterms[0].IsOne; } }

        /// <summary>
        /// Only a single-pterm equation can be a plain wire, and that pterm decides and sets pol.
        /// For any other count the result is null and pol is POSITIVE.
        /// </summary>
        public CySignal IsWire(out CyPolarity pol)
        {
            pol = CyPolarity.POSITIVE;
            if (PtermCount != 1)
                return null;

            return GetPterm(0).IsWire(out pol); 
        }

        /// <summary>
        /// Compares the two lists element by element with the pterm == operator, which relies on
        /// both keeping Insert's order. A null key counts as unequal, even when this equation is
        /// zero.
        /// </summary>
        public bool IsEqual(CyEqn key)
        {
            if (key == null)
                return false;

            CyVector<CyPterm> pterms2 = key.Pterms;
            int last = m_pterms.MaxIndex;
            if (last != pterms2.MaxIndex)
                return false;

            for (int ix = 0; ix <= last; ix++)
                if (m_pterms[ix] != pterms2[ix])
                    return false;

            return true;
        }

        /// <summary>
        /// Orders the sorted pterm lists lexicographically: the first differing position decides
        /// through CompareTo. If one list is a prefix of the other, the shorter one is less, so
        /// [p1] against [p1, p2] returns true. Equal lists return false, and key must not be null.
        /// </summary>
        public bool IsLess(CyEqn key)
        {
            bool ret;
            CyVector<CyPterm> pterms2 = key.Pterms;

            int last1 = m_pterms.MaxIndex;
            int last2 = pterms2.MaxIndex;
            int last;
            if (last1 < last2)
            {
                last = last1;
                ret = true;
            }
            else
            {
                last = last2;
                ret = false;
            }

            for (int ix = 0; ix <= last; ix++)
            {
                if (m_pterms[ix] != pterms2[ix])
                    return m_pterms[ix].CompareTo(pterms2[ix]) < 0;
            }

            return ret;
        }

        /// <summary>
        /// Treats a null equation as constant zero, so null equals any zero equation. Two nulls are
        /// equal through the reference check, and any other pair is compared by the instance
        /// IsEqual.
        /// </summary>
        public static bool IsEqual(CyEqn eq1, CyEqn eq2)
        {
            if (eq1 != null && eq2 == null)
                return eq1.IsZero;

            if (eq2 != null && eq1 == null)
                return eq2.IsZero;

            return ((eq1 == eq2) || (eq1.IsEqual(eq2)));
        }

        /// <summary>
        /// Constant pterms are never stored beside others, so they match only an equation that is
        /// that same constant. Otherwise FindIndex gives the slot where pterm would sit, which can
        /// be one past the end. That slot is checked with IsInUse before the stored pterm is
        /// compared.
        /// </summary>
        public bool Exists(CyPterm pterm)
        {
            if (pterm.IsConstant)
            {
                if (pterm.IsZero && IsZero)
                    return true;

                if (pterm.IsOne && IsOne)
                    return true;

                return false;
            }

            int ix = FindIndex(pterm);
            return m_pterms.IsInUse(ix) && m_pterms[ix] == pterm;
        }     

        /// <summary>
        /// Constant equations hold no signals, so the scan is skipped for them.
        /// </summary>
        public bool Exists(CySignal sig)
        {
            if (!IsConstant)
            {
                foreach (CyPterm pt in Pterms.NonNull)
                    if (pt.Exists(sig))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// The rules are applied in order. Once the equation is one, nothing changes it. A zero
        /// pterm adds nothing to a sum. A one pterm absorbs everything and replaces the list. Any
        /// other pterm goes to its CompareTo position unless an equal pterm already sits there. For
        /// example, p2 inserted into [p1, p3] lands at index 1, and inserting p1 again changes
        /// nothing.
        /// </summary>
        public void Insert(CyPterm pterm)
        {
            if (IsOne)
                return;

            if (pterm.IsZero)
                return;

            if (pterm.IsOne)
            {
                m_pterms.Clear();
                m_pterms.Add(pterm);
                return;
            }

            int ix = FindIndex(pterm);
            if (m_pterms.IsInUse(ix) && m_pterms[ix] == pterm)
                return;
            m_pterms.Insert(ix, pterm);
        }

        /// <summary>
        /// Finds the pterm by IndexOf rather than FindIndex, and does nothing when it is absent.
        /// </summary>
        public void Remove(CyPterm pterm)
        {
            int indx = this.m_pterms.IndexOf(pterm);
            bool present = indx >= 0;

            if (present)
            {
                RemoveAt(indx);
            }
        }

        public void RemoveAll()
        {
            m_pterms.Clear();
        }

        public void GatherSignals(CySet<CySignal> sigSet)
        {
            GatherSignals(sigSet, false, false);
        }

        public void GatherSignals(CySet<CySignal> sigSet, bool excGClocks)
        {
            GatherSignals(sigSet, excGClocks, false);
        }

        /// <summary>
        /// The set is not cleared, so signals are added to whatever it already holds. After every
        /// pterm has contributed, the design's signal manager canonicalizes the whole set. The
        /// shorter overloads pass false for both exclusions.
        /// </summary>
        public void GatherSignals(CySet<CySignal> signals, bool excGClocks, bool excGControls)
        {
            foreach (CyPterm pterm in Pterms.NonNull)
                pterm.GatherUnorderedSignals(signals, excGClocks, excGControls);

            EqnMgr.Design.SigMgr.Canonicalize(signals);
        }

        public bool HasGlobalClock()
        {
            CySignal sig = null;
            return HasGlobalClock(ref sig);
        }

        /// <summary>
        /// Stops at the first pterm that reports a global clock, so sig holds what that pterm's
        /// check left in it.
        /// </summary>
        public bool HasGlobalClock(ref CySignal sig)
        {
            foreach (CyPterm pt in Pterms.NonNull)
                if (pt.HasGlobalClock(ref sig)) return true;

            return false;
        }

        public bool HasGlobalControl()
        {
            CySignal sig = null;
            return HasGlobalControl(ref sig);
        }

        /// <summary>
        /// Checks global controls through pt.HasGlobalControl.
        /// </summary>
        public bool HasGlobalControl(ref CySignal sig)
        {
            foreach (CyPterm pt in Pterms.NonNull)
                if (pt.HasGlobalControl(ref sig)) return true;

            return false;
        }

        public bool HasGlobalSignals()
        {
            CySignal sig = null;
            return HasGlobalSignals(ref sig);
        }

        public bool HasGlobalSignals(ref CySignal sig)
        {
            foreach (CyPterm pt in Pterms.NonNull)
                if (pt.HasGlobalSignals(ref sig)) return true;

            return false;
        }

        /// <summary>
        /// Each pterm's own CoFactor splits it with respect to signal into a positive part, a
        /// negative part and a remainder. Each part is ORed into the matching output through
        /// Insert, so zero parts vanish and duplicates collapse. All three outputs are emptied
        /// first, so their earlier contents are lost.
        /// </summary>
        public void CoFactor(CySignal signal, CyEqn posFactor, CyEqn negFactor, CyEqn remainder)
        {
            posFactor.RemoveAll();
            negFactor.RemoveAll();
            remainder.RemoveAll();

            CyPterm posPt = null;
            CyPterm negPt = null;
            CyPterm remPt = null;

            foreach (CyPterm pt in this.Pterms.NonNull)
            {
                pt.CoFactor(signal, out posPt, out negPt, out remPt);
                posFactor.Insert(posPt);
                negFactor.Insert(negPt);
                remainder.Insert(remPt);
            }
        }

        /// <summary>
        /// XORs the pterm hashes, seeded with 1 for constant one, so the result does not depend on
        /// pterm order. Zero has no pterms and hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int h = IsConstant && IsOne ? 1 : 0;

            int n = this.PtermCount;
            for (int ix = 0; ix < n; ix++)
            {
                CyPterm t = this.GetPterm(ix);
                h ^= t.GetHashCode();
            }

            return h;
        }

        /// <summary>
        /// Adds eqn AND pt to ret without clearing ret, and creates ret when it is null. Each pterm
        /// of eqn is ANDed with pt and the frozen product inserted, so for eqn = a + b and pt = c,
        /// ret gains a·c and b·c.
        /// </summary>
        public static void And(CyEqn eqn, CyPterm pt, ref CyEqn ret)
        {
            ret = ret != null ? ret : eqn.EqnMgr.Create();

            if (eqn.IsOne)
            {
                ret.Insert(pt);
                return;
            }

            int nn = eqn.PtermCount;
            for (int i = 0; i < nn; i++)
            {
                CyPterm x = eqn.GetPterm(i);
                CyPterm y = CyPterm.And(pt, x);
                ret.Insert(y.Freeze());
            }
        }

        /// <summary>
        /// A zero operand returns the manager's shared Zero, and a one pt returns a fresh copy of
        /// eqn. Only the general case goes through the accumulating overload.
        /// </summary>
        public static CyEqn And(CyEqn eqn, CyPterm pt)
        {
            if (pt.IsZero || eqn.IsZero)
                return eqn.EqnMgr.Zero;

            CyEqnMgr mgr = eqn.EqnMgr;

            if (pt.IsOne)
                return mgr.Create(eqn);

            CyEqn ret = mgr.Create();
            if (eqn.IsOne)
                ret.Insert(pt);

            else
                And(eqn, pt, ref ret);

            return ret;
        }

        /// <summary>
        /// Multiplies out two sums by distributing each pterm of eqn2 over eqn1 into the same
        /// result. For example, (a + b)·(c + d) collects a·c, b·c, a·d and b·d, which Insert orders
        /// and de-duplicates. A zero operand returns the shared Zero, and a one operand returns a
        /// copy of the other.
        /// </summary>
        public static CyEqn And(CyEqn eqn1, CyEqn eqn2)
        {
            CyEqnMgr mgr = eqn1.EqnMgr;

            if (eqn1.IsZero || eqn2.IsZero)
                return mgr.Zero;

            if (eqn1.IsOne)
                return mgr.Create(eqn2);

            if (eqn2.IsOne)
                return mgr.Create(eqn1);

            CyEqn ret = mgr.Create();
            int n2 = eqn2.PtermCount;
            for (int i = 0; i < n2; i++)
            {
                CyPterm pt = eqn2.GetPterm(i);
                And(eqn1, pt, ref ret);
            }

            return ret;
        }

        public void Or(CyPterm pt)
        {
            Insert(pt);
            return;
        }

        /// <summary>
        /// Every pterm of eqn goes through Insert, so the sum keeps the ordering and constant
        /// rules.
        /// </summary>
        public void Or(CyEqn eqn)
        {
            foreach (CyPterm pt in eqn.Pterms)
                Insert(pt);
        }

        /// <summary>
        /// Leaves eqn unchanged: the result is a new copy in eqn's manager with pt added.
        /// </summary>
        public static CyEqn Or(CyEqn eqn, CyPterm pt)
        {
            CyEqn ret = eqn.EqnMgr.Create(eqn);
            ret.Insert(pt);
            return ret;
        }

        public static CyEqn Or(CyEqn eqn1, CyEqn eqn2)
        {
            CyEqn ret = eqn1.EqnMgr.Create(eqn1);
            ret.Or(eqn2);
            return ret;
        }

        /// <summary>
        /// Pterms that mention from are pulled out and rewritten, then inserted back afterwards.
        /// This is needed because a rewritten pterm may sort to a new place or equal a pterm
        /// already present. Walking from the last index down means RemoveAt only shifts entries
        /// that were already visited.
        /// </summary>
        public void ReplaceSignal(CySignal from, CySignal to)
        {
            int i = PtermCount;
            CyVector<CyPterm> fix = new CyVector<CyPterm>();

            // Loop over terms in inverse index order
            while (i-- > 0)
            {
                // find pterms that contain "from"
                CyPterm pt = m_pterms[i];
                if (pt.Exists(from))
                {
                    // remove term that has "from"
                    RemoveAt(i);

                    // replace "from" with "to"
                    pt = pt.ReplaceSignal(from, to);

                    // add term to fix list
                    fix.Add(pt);
                }
            }

            // add the full set back as a new eqn
            i = fix.Count;
            while (i-- > 0)
            {
                // Insert restores the sorted order, merges duplicates and applies the constant
                // rules to each rewritten pterm.
                Insert(fix[i].Freeze());
            }
        }

        /// <summary>
        /// Writes an Espresso PLA description of the equation. First, inputs is cleared and
        /// refilled with the canonical signal set, whose order fixes the input columns. Then come a
        /// header, one row per pterm and the .e end marker. With three signals the header is ".mv 4
        /// 3 1". Every line is also copied to espLog when one is given. ReadPla needs this same
        /// inputs set to map columns back to signals.
        /// </summary>
        public void WritePla(TextWriter dst, CySet<CySignal> inputs, StreamWriter espLog)
        {
            if (espLog != null)
                espLog.WriteLine(String.Format("[[WritePla Id={0}]]", Id));

            inputs.Clear();
            GatherSignals(inputs);
            int ni = inputs.Count;

            dst.WriteLine(".mv " + (ni + 1) + " " + ni + " 1");
            if (espLog != null)
                espLog.WriteLine(".mv " + (ni + 1) + " " + ni + " 1");

            foreach (CyPterm pt in Pterms.NonNull)
            {
                pt.WritePla(dst, inputs);
                if (espLog != null)
                    pt.WritePla(espLog, inputs);
            }

            dst.WriteLine(".e");
            if (espLog != null)
                espLog.WriteLine(".e");
        }

        /// <summary>
        /// Parses Espresso's PLA output into a new equation, with input column j standing for
        /// inputs[j]. The expected output character starts at '1'. A ".type f" or ".type r" line
        /// sets it to '1' or '0', and each "#.phase " comment carrying a '0' toggles it. Any
        /// malformed line stops reading. The result is destroyed and null returned unless a .e line
        /// was reached and any .p count matches the rows seen.
        /// </summary>
        public static CyEqn ReadPla(TextReader src, CySet<CySignal> inputs, CyEqnMgr eqnMgr, StreamWriter espLog)
        {
            CyEqn ret = eqnMgr.Create();
            CyPtermMgr ptMgr = eqnMgr.PtermMgr;

            if (espLog != null)
                espLog.WriteLine(String.Format("[[ReadPla Id={0}]]", ret.Id));

            int nin = inputs.Count;
            // decPt stays -1 when no .p directive is seen, which turns off the row-count check at
            // the end.
            int decPt = -1;
            char phase = '1';

            int nPterms = 0;
            bool hasEnd = false;

            try
            {
                String line;
                while ((line = src.ReadLine()) != null)
                {
                    if (espLog != null)
                        espLog.WriteLine(line);

                    // skip white space at start of line
                    StringBuilder sb = new StringBuilder(line);
                    int i = 0;
                    // Leading whitespace is stripped so every test below can start at index 0, and
                    // blank lines are skipped.
                    for (; (i < line.Length) && Char.IsWhiteSpace(sb[i]); i++) ;

                    if (i >= line.Length)
                        continue;

                    if (i > 0)
                    {
                        sb.Remove(0, i);
                        i = 0;
                    }

                    String str = sb.ToString();

                    // handle comments
                    if ((str.Length-1 >= i + 8) && str.Substring(i, 8).Equals("#.phase "))
                    {
                        // A phase comment carrying '0' flips the expected output character; any
                        // other value leaves it alone.
                        if (sb[i + 8] == '0')
                            phase = (phase == '0') ? '1' : '0';
                        continue;
                    }

                    // handle output type
                    if ((str.Length - 1 >= i + 6) && str.Substring(i, 6).Equals(".type "))
                    {
                        bool err = false;
                        switch (sb[i + 6])
                        {
                            case 'f':                            
                                phase = '1';
                                break;

                            case 'r':
                                phase = '0';
                                break;

                            // An unknown .type stops reading, which leaves hasEnd false and so
                            // fails the parse.
                            default:
                                err = true;
                                break;
                        }
                        if (err)
                            break;
                        continue;
                    }

                    // handle directives (anything starting with a period)
                    if (sb[i] == '.')
                    {
                        bool err = false;
                        // Only the second character is examined. The .e directive ends the input,
                        // .i must match the number of input columns, .o must declare a single
                        // output, .p records the declared row count, and anything else is ignored.
                        // When int.TryParse cannot read the number it leaves 0, which fails the .o
                        // check.
                        switch (sb[i + 1])
                        {
                            case 'e':
                                hasEnd = true;
                                break;

                            case 'i':
                                int cnt;
                                int.TryParse(str.Substring(i + 2, str.Length - (i + 2)), out cnt);
                                if (cnt != nin)
                                    err = true;
                                break;

                            case 'o':
                                int.TryParse(str.Substring(i + 2, str.Length - (i + 2)), out cnt);
                                if (cnt != 1)
                                    err = true;
                                break;

                            case 'p':
                                int.TryParse(str.Substring(i + 2, str.Length - (i + 2)), out cnt);
                                decPt = cnt;
                                break;
                        }
                        if (hasEnd)
                            break;

                        if (err)
                            break;

                        continue;
                    }

                    CyPterm pt = ptMgr.Create();
                    nPterms++;

                    // Each input character is read in turn. A '1' adds the signal as positive, a
                    // '0' as negative, and a '-' leaves it out. With inputs a, b, c, the row "1-0
                    // 1" gives a·!c.
                    int j = 0;
                    for (; j < nin; j++)
                    {
                        int c = sb[i + j];
                        if ((c != '0') && (c != '1') && (c != '-'))
                            break;

                        if ((c == '0') || (c == '1'))
                        {
                            CySignal sig = inputs[j];
                            CyPolarity pol = (c == '1') ? CyPolarity.POSITIVE : CyPolarity.NEGATIVE;
                            pt.Insert(sig, pol);
                        }
                    }
                    // A row with fewer than nin valid input characters stops reading, so the parse
                    // fails for lack of .e.
                    if (nin != j) break;

                    // start of output phase
                    while (Char.IsWhiteSpace(sb[i + j])) j++;

                    // Only rows whose output character equals the current phase are accepted; any
                    // other value stops reading.
                    if (sb[i + j] != phase) break;

                    ret.Insert(pt.Freeze());
                }
            }
            catch (IOException)
            {
                // A read error can only happen before .e was seen, so after it is logged the
                // result fails below.
                if (espLog != null)
                    espLog.WriteLine("*** Read error ***");
            }

            bool espError = false;

            // A missing .e means the output was cut short or a line was rejected. A .p count that
            // disagrees with the rows seen is also a failure.
            if (!hasEnd)
                espError = true;

            else if ((decPt != -1) && (nPterms != decPt))
                espError = true;

            if (espError)
            {
                // The partly built equation is handed back to the manager before null is returned.
                eqnMgr.Destroy(ret);
                if (espLog != null)
                    espLog.WriteLine("***Espresso failed***");
                return null;
            }

            return ret;
        }

        public override void AssertValid()
        {
            if (IsZero || IsOne)
                return;

            _ = EqnMgr.PtermMgr;
            CyPterm tmp = null;
            foreach (CyPterm pt in Pterms.NonNull)
            {
                _ = pt.IsConstant;

                tmp = pt;
            }

        }

        /// <summary>
        /// Prints one pterm per line, the first indented by two spaces and later ones led by "+ ".
        /// A constant prints as a lone 0 or 1.
        /// </summary>
        public override void PrintUser(TextWriter dst, CyPrintStyle style)
        {
            if (IsConstant)
            {
                CyPrintStyle.PrintIndent(dst, style);
                string str = IsZero ? "0" : "1";
                dst.WriteLine(str);
            }
            else
            {
                String prefix = "  ";
                foreach (CyPterm pt in Pterms.NonNull)
                {
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.Write(prefix);
                    prefix = "+ ";
                    pt.PrintUser(dst, style);
                    dst.WriteLine();
                }
            }
        }

        /// <summary>
        /// The header shows "[id=Id.EpochId]", and the epoch tells apart ids given before and after
        /// the manager renumbers equations. A sum of several pterms opens with its count in two
        /// digits, such as "#03 ", and continuation lines begin with "  + ".
        /// </summary>
        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintIndent(dst, style);
            dst.WriteLine("[id=" + Id + "." + EqnMgr.EpochId + "]");
            if (IsConstant)
            {
                CyPrintStyle.PrintIndent(dst, style);
                string str = IsZero ? "0" : "1";
                dst.WriteLine(str);
            }
            else
            {
                String prefix = "";
                if (PtermCount > 1)
                    prefix = "#" + PtermCount.ToString("D2") + " ";

                // Pterms are printed with a copy of the style whose indent is zero, because the
                // indent was already written before each one.
                CyPrintStyle style2 = new CyPrintStyle(style);
                style2.Indent = 0;

                foreach (CyPterm pt in Pterms.NonNull)
                {
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.Write(prefix);
                    prefix = "  + ";
                    pt.Print(dst, style2);
                    dst.WriteLine();
                }
            }
        }

        /// <summary>
        /// Single-line form shown by the DebuggerDisplay attribute: the id and epoch, then each
        /// pterm's Display in parentheses, joined by " + ".
        /// </summary>
        public string Display
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("[id = " + Id + "." + EqnMgr.EpochId + "] ");
                if (IsConstant)
                {
                    sb.Append(IsZero ? "0" : "1");
                }
                else
                {
                    String prefix = "";
                    foreach (CyPterm pt in Pterms.NonNull)
                    {
                        sb.Append(prefix);
                        prefix = " + ";
                        sb.Append("(" + pt.Display + ")");
                    }
                }
                return sb.ToString();
            }
        }
        
        /// <summary>
        /// CyEqnMgr.CleanUp runs this for each live equation. A pterm with an equivalent is swapped
        /// for it, and a zero pterm is removed, because Insert drops the re-inserted zero. A one
        /// pterm among several turns the equation into one. Each change alters the list being
        /// enumerated, so the scan restarts until a full pass changes nothing. Surviving pterms are
        /// marked IsUsed before the manager calls PtermMgr.pvt_DestroyUnusedPterms.
        /// </summary>
        internal void pvt_CleanUp()
        {
            bool done = false;
            while (!done)
            {
                done = true;

                foreach (CyPterm pt in this.Pterms.NonNull)
                {
                    CyPterm equiv = null;

                    if (pt.HasEquivalent)
                        equiv = pt.Equivalent;

                    else if (pt.IsZero)
                        equiv = pt;
                    
                    else if ((PtermCount != 1) && pt.IsOne)
                        equiv = pt;

                    if (equiv != null)
                    {
                        this.Remove(pt);
                        this.Insert(equiv);
                        done = false;
                        break;
                    }

                    pt.IsUsed = true;
                }
            }
        }

        /// <summary>
        /// Appends without Insert's ordering, duplicate and constant checks. CyEqnMgr.DeepClone
        /// uses it to append clones in the source's order.
        /// </summary>
        internal void pvt_Append(CyPterm pterm)
        {
            this.m_pterms.Add(pterm);
        }

        #region Protected Methods

        /// <summary>
        /// Removes by position; ReplaceSignal relies on this while walking backwards.
        /// </summary>
        protected void RemoveAt(int j)
        {
            m_pterms.RemoveAt(j);
        }
        
        #endregion

        #region Protected Methods

        /// <summary>
        /// Scans linearly for the first stored pterm that compares greater than or equal to want.
        /// That index is both where want would be found and where it must go to keep the order. If
        /// every pterm sorts lower, the result is MaxIndex + 1. For [p1, p3], want p2 gives 1 and
        /// want p4 gives 2.
        /// </summary>
        protected int FindIndex(CyPterm want)
        {
            int ix;
            for (ix = 0; ix <= m_pterms.MaxIndex; ix++)
                if (m_pterms[ix].CompareTo(want) >= 0)
                    return ix;

            return ix;
        }

        #endregion

        #region Protected Data Members

        private CyEqnMgr m_eqnMgr;
        private int m_id;
        private CyVector<CyPterm> m_pterms;
        #endregion
    }
}

/*
 * Represents one net of the netlist: a named signal held by a CySigMgr that links at most one
 * source port to a sorted vector of target ports. An analog signal instead keeps every connected
 * port among its targets and never has a source. Ports are attached and detached through the
 * internal pvt_Insert and pvt_Remove methods, and PostDeserializeFixup rebuilds those links after
 * loading by handing each stored port back this signal. Beside its connections the signal carries
 * a property set created on first use and flags for global clocks, external pins and constants.
 * The digital and analog clock setters also register the signal with its manager unless it is an
 * external pin, and Print writes a text dump of the net.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("4A1B3FE2-00C1-433c-893F-6A645C325266")]
    [DebuggerDisplay("Name={Name.Value} PinDirection={PinDirection} *Src={Source != null ? Source.Comp.Name.Value + \".\" + Source.Name.Value : null} NumTargets={NumTargets} Type={SignalType}")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 2)]
    public class CySignal : CyLogObject, IComparable<CySignal>, IComparable<string>
    {
        /// <summary>
        /// Name of the property that IsClockDriver looks up in the signal's property set.
        /// </summary>
        public const string CLOCK_DRIVER_ATTRIBUTE_NAME = "clock_driver";

        /// @name Data

        /// The manager of this signal.
        private CySigMgr m_sigMgr;

        /// The unique id within the manager.
        private int m_id;

        /// The name.  Used internally only when generating Verilog for the netlist.
        private CyName m_name;

        /// At most a single source.
        /// 
        /// The source is null if there is no source.
        /// The source is assigned if it has 1 source.
        /// If "IsAnalog" is true, then the source is always null and
        /// the "m_targets" is a bus with all connected signals.
        private CyPort m_source;

        /// A potentially empty set of targets.
        private CyVector<CyPort> m_targets;

        /// The clone, if any.  If there is no clone, this is null.
        private CySignal m_clone;

        /// The original, if any (this signal is a clone of the original).
        private CySignal m_original;

        /// A potentially empty set of props.
        private CyPropSet m_propSet;
        /// <summary>
        /// Clock id set by the Make*GlobalClock methods; ClockId exposes it only while
        /// IsGlobalClock is true and returns -1 otherwise.
        /// </summary>
        private int m_nClockNum;
        private bool m_bIsGlobalClock;
        /// <summary>
        /// Set by MakeAnalogGlobalClock together with the global-clock flag.
        /// </summary>
        private bool m_bIsAnalogClock;
        /// <summary>
        /// Global control id; ControlId exposes it only while IsGlobalControl is true and returns
        /// -1 otherwise.
        /// </summary>
        private int m_nGlobalControl;
        private bool m_bIsGlobalControl;
        /// <summary>
        /// Pin direction; starts as IN and is set back to IN by UnMakeExternalPin.
        /// </summary>
        private CyDirection m_direction;

        /// This signal is part of the external pin declarations of the netlist.
        private bool m_bIsExternalPin;

        /// This signal is an external pin and belongs to the package
        /// associated with the target device.
        private bool m_bIsIntraPackage;
        private bool m_bIsExtraPackage;
        /// <summary>
        /// Meaningful only while m_bIsConstant is true: true means the constant is HIGH, false
        /// means LOW.
        /// </summary>
        private bool m_bConstantValue;
        private bool m_bIsConstant;
        /// <summary>
        /// Set by pvt_MarkDuplicated and copied by neither clone method.
        /// </summary>
        private bool m_bIsDuplicated;
        /// <summary>
        /// Bit flags; IsDigital and IsAnalog test the DIGITAL and ANALOG bits separately, so both
        /// can be true at once.
        /// </summary>
        private CySignalType m_signalType;

        /* ====================================================================== */

        protected CySignal(CyArchiver ar)
            : base(ar)
        {
        }

        public CySignal(CySigMgr mgr, int id, CyName name, CySignalType sigType)
        {
	        m_sigMgr = mgr;
	        m_id = id;
	        // Stores a new CyName built from the argument rather than the caller's instance.
	        m_name = new CyName(name);
	        m_source = null;
	        // Targets start empty but never null, so NumTargets and the loops over Targets need no
	        // null check.
	        m_targets = new CyVector<CyPort>();
	        m_clone = null;
	        m_original = null;
	        m_propSet = null;
	        m_nClockNum = 0;
	        m_bIsGlobalClock = false;
	        m_bIsAnalogClock = false;
	        m_nGlobalControl = 0;
	        m_bIsGlobalControl = false;
	        m_bIsDuplicated = false;
	        m_direction = CyDirection.IN;
	        m_bIsExternalPin = false;
	        m_bIsIntraPackage = false;
	        m_bIsExtraPackage = false;
	        m_bConstantValue = false;
	        m_bIsConstant = false;

            m_signalType = sigType;
        }

        /* ====================================================================== */

        public CySigMgr SigMgr
        {
            get { return m_sigMgr; }
        }

        public DralaLix Design
        {
            // Forwards to the manager, so it needs a signal built with a non-null manager.
            get { return SigMgr.Design; }
        }

        public int Id
        {
            get { return m_id; }
        }

        public CyName Name
        {
            get { return m_name; }
        }

        public void Rename(CyName nm)
        {
            // UnAttach runs while the old name is still set and ReAttach after the new one is
            // stored; swapping the steps would give the manager the new name on both calls. An
            // unchanged name makes no call to the manager.
            if(m_name != nm)
            {
                CySigMgr mgr = SigMgr;
                mgr.UnAttach(this);
                m_name = nm;
                mgr.ReAttach(this);
            }
        }

        /// <summary>
        /// The source will be null if there is no source.
        /// </summary>
        public CyPort Source
        {
            get { return m_source; }
        }

        /// The set of targets for this signal.
        /// 
        /// Note that #NumTargets always returns a
        /// non-negative value - either a value
        /// greater than zero, or 0.
        public CyVector<CyPort> Targets
        {
            get { return m_targets; }
        }

        public int NumTargets
        {
            get { return m_targets.Count; }
        }

        /// <summary>
        /// Indexes the sorted targets; i must lie in 0..NumTargets-1.
        /// </summary>
        public CyPort GetTarget(int i)
        {
            return m_targets[i];
        }

        public CySignal Clone
        {
            get { return m_clone; }
            internal set { m_clone = value; }
        }

        public CySignal Original
        {
            get { return m_original; }
            internal set { m_original = value; }
        }

        public bool IsPropSet
        {
            get { return m_propSet != null; }
        }

        public CyPropSet PropSet
        {
            get 
            {
                // Reading PropSet allocates an empty set on first use, after which IsPropSet is
                // true; use IsPropSet or GetProp to test without that side effect.
                if (m_propSet == null)
                    m_propSet = new CyPropSet();
                return m_propSet;
            }
        }

        public CyProp GetProp(CyName name)
        {
            // Returns null without creating a property set when none exists yet.
            if (m_propSet == null)
                return null;
            return m_propSet.Locate(name);
        }

        public CySignalType SignalType
        {
            get { return m_signalType; }
        }

        public bool IsDigital
        {
            get { return (SignalType & CySignalType.DIGITAL) != 0; }
        }
        public bool IsAnalog
        {
            get { return (SignalType & CySignalType.ANALOG) != 0; }
        }

        /// Merges all attributes from the give signal.
        /// The signal must not be uninitialized.
        /// The is no effect of the given signal is uninitialized.
        /// If replace is true, properties set in this signal
        /// and also in the given signal will utilize the property
        /// value in the group.  Otherwise, those properties will
        /// be ignored (so the value in this group is used).
        public void MergePropSet(CySignal sig, bool replace)
        {
            // IsPropSet is checked before sig.PropSet is read so the lazy getter does not give the
            // other signal an empty set; a null or property-less sig leaves this signal unchanged.
            if (sig == null || !sig.IsPropSet)
                return;
            CyPropSet src = sig.PropSet;
            // With no set of its own this signal gets a new set built from the source's; otherwise
            // the source's properties are merged in and replace decides which value wins on a
            // shared property.
            if (!IsPropSet)
                m_propSet = new CyPropSet(src);
            else
                m_propSet.MergeProps(src, replace);
        }

        /// <summary>
        /// Writes, for example, "n1 [ Id=3 ] : " plus the source's qualified name and " =&gt;",
        /// then a braced block with each target's qualified name on its own line one indent deeper,
        /// then the property set one indent deeper if present. An analog signal prints "[[no
        /// source]]" because its source stays null.
        /// </summary>
        public void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintIndent(dst, style);
            dst.Write(Name.Value);
            PrintAttributes(dst);
            dst.Write(" : ");
            CyPort src = Source;
            if (src != null)
                src.PrintQualifiedName(dst);
            else
                dst.Write("[[no source]]");
            dst.WriteLine(" =>");
            CyPrintStyle.PrintIndent(dst, style);
            dst.WriteLine(@"{");
            // IncrIndent and DecrIndent are paired around each nested block, so the style's indent
            // is back at its starting level when Print returns.
            style.IncrIndent();
            foreach (CyPort p in Targets)
            {
                CyPrintStyle.PrintIndent(dst, style);
                p.PrintQualifiedName(dst);
                dst.WriteLine();
            }
            style.DecrIndent();
            CyPrintStyle.PrintIndent(dst, style);
            dst.WriteLine(@"}");

            if (IsPropSet)
            {
                style.IncrIndent();
                PropSet.Print(dst, style);
                style.DecrIndent();
            }
        }

        public void MakeGlobalClock()
        {
            IsGlobalClock = true;
        }
        /// <summary>
        /// Marks the signal as a global clock and stores the id, but unlike the digital and analog
        /// variants does not register it with the manager.
        /// </summary>
        public void MakeFFGlobalClock(int id)
        {
            MakeGlobalClock();
            m_nClockNum = id;
        }
        /// <summary>
        /// Replaces only the stored id; the global-clock flag is left as it is.
        /// </summary>
        public void ResetFFGlobalClockId(int id)
        {
            m_nClockNum = id;
        }
        public void MakeDigitalGlobalClock(int id)
        {
            MakeGlobalClock();
            m_nClockNum = id;
            // External pins get the flag and the id but are not registered with the manager.
            if (!IsExternalPin)
                SigMgr.pvt_SetDigitalGlobalClock(this, id);
        }
        public void ResetDigitalGlobalClockId(int id)
        {
            // The flag is cleared and then set again by MakeDigitalGlobalClock, which stores the
            // new id and registers the signal with the manager again unless it is an external pin.
            IsGlobalClock = false;
            MakeDigitalGlobalClock(id);
        }
        public void MakeAnalogGlobalClock(int id)
        {
            MakeGlobalClock();
            IsAnalogClock = true;
            m_nClockNum = id;
            if (!IsExternalPin)
                SigMgr.pvt_SetAnalogGlobalClock(this, id);
        }
        /// Returns -1 if not a global clock.
        public int ClockId
        {
            get
            {
                return IsGlobalClock ? m_nClockNum : -1;
            }
        }
        /// Used by component glocal assignment
        public int ControlId
        {
            get
            {
                return IsGlobalControl ? m_nGlobalControl : -1;
            }
        }
        public bool IsGlobalClock
        {
            get
            {
                return m_bIsGlobalClock;
            }
            protected set
            {
                m_bIsGlobalClock = value;
            }
        }
        public bool IsAnalogClock
        {
            get
            {
                return m_bIsAnalogClock;
            }
            protected set
            {
                m_bIsAnalogClock = value;
            }
        }
        public bool IsGlobalControl
        {
            get
            {
                return m_bIsGlobalControl;
            }
            protected set
            {
                m_bIsGlobalControl = value;
            }
        }
        public bool IsClockDriver
        {
            get
            {
                if (IsPropSet)
                {
                    // The attribute name is resolved through the design's name manager before the
                    // lookup; the signal counts as a clock driver only if the property exists and
                    // its CyName value is not the empty string.
                    CyProp prop = GetProp(m_sigMgr.Design.NameMgr.FindName(CLOCK_DRIVER_ATTRIBUTE_NAME));
                    if( null != prop && prop.GetAs<CyName>().Value != String.Empty )
                        return true;
                }
                return false;
            }
        }
        public bool IsGlobalSignal
        {
            get
            {
                // True when either the clock flag or the control flag is set.
                return (IsGlobalClock || IsGlobalControl);
            }
        }

        public bool IsDuplicated
        {
            get
            {
                return m_bIsDuplicated;
            }
            protected set
            {
                m_bIsDuplicated = value;
            }
        }

        public void MakeExternalPin(CyDirection direction)
        {
            MakeExternalPin(direction, false);
        }
        /// <summary>
        /// Sets the direction and the intra-package flag together; the extra-package flag is left
        /// unchanged.
        /// </summary>
        public void MakeExternalPin(CyDirection direction, bool isIntraPackage)
        {
            IsExternalPin = true;
            m_direction = direction;
            IsIntraPackage = isIntraPackage;
        }
        public void UnMakeExternalPin()
        {
            // Restores the state a new signal starts with: not an external pin, neither package
            // flag set, direction IN.
            IsExternalPin = false;
            IsIntraPackage = false;
            m_bIsExtraPackage = false;
            m_direction = CyDirection.IN;
        }
        public bool IsExternalPin
        {
            get
            {
                return m_bIsExternalPin;
            }
            protected set
            {
                m_bIsExternalPin = value;
            }
        }
        public bool IsIntraPackage
        {
	        get
	        {
		        return m_bIsIntraPackage;
	        }
	        protected set
	        {
		        m_bIsIntraPackage = value;
	        }
        }
        public bool IsExtraPackage
        {
	        get
	        {
		        return m_bIsExtraPackage;
	        }
        }
        public CyDirection PinDirection
        {
	        get
	        {
		        return m_direction;
	        }
        }

        public void MakeConstant(bool value)
        {
            IsConstant = true;
            ConstantValue = value;
        }
        /// Returns true if HIGH,
        /// false either if LOW or if is not a constant.
        public bool ConstantValue
        {
            get
            {
                return m_bConstantValue;
            }
            protected set
            {
                m_bConstantValue = value;
            }
        }
        public bool IsConstant
        {
            get
            {
                return m_bIsConstant;
            }
            protected set
            {
                m_bIsConstant = value;
            }
        }
        public bool IsZero
        {
            get
            {
                // IsZero and IsOne are both false for a non-constant signal, so ConstantValue
                // alone cannot tell LOW from not constant.
                return IsConstant && !ConstantValue;
            }
        }
        public bool IsOne
        {
            get
            {
                return IsConstant && ConstantValue;
            }
        }

        /// Clones all attributes from the given signal to this signal.
        public void CloneAttributes(CySignal src)
        {
            // The property set is copied only when src has one; otherwise this signal's current
            // set is kept. Id, name, connections, clock, control and duplicate state are not
            // copied.
            if (src.IsPropSet)
                m_propSet = new CyPropSet(src.PropSet);

            m_direction = src.m_direction;
            m_bIsExternalPin = src.m_bIsExternalPin;
            m_bIsIntraPackage = src.m_bIsIntraPackage;
            m_bIsExtraPackage = src.m_bIsExtraPackage;
            m_bConstantValue = src.m_bConstantValue;
            m_bIsConstant = src.m_bIsConstant;

            m_signalType = src.m_signalType;
        }
        public void CloneAttributesMergeProps(CySignal copy, bool bReplace)
        {
            // Unlike CloneAttributes, an existing property set is merged with the copy's, with
            // bReplace deciding which value wins on a shared property; the plain fields are
            // overwritten in the same way.
            if (copy.IsPropSet)
            {
                if (m_propSet != null)
                    m_propSet.MergeProps(copy.PropSet, bReplace);
                else
                    m_propSet = new CyPropSet(copy.PropSet);
            }

            m_direction = copy.m_direction;
            m_bIsExternalPin = copy.m_bIsExternalPin;
            m_bIsIntraPackage = copy.m_bIsIntraPackage;
            m_bIsExtraPackage = copy.m_bIsExtraPackage;
            m_bConstantValue = copy.m_bConstantValue;
            m_bIsConstant = copy.m_bIsConstant;

            m_signalType = copy.m_signalType;
        }

        /* ===================================================================== */

        public int CompareTo(CySignal other)
        {
            // A null argument sorts before this signal; otherwise signals are ordered by name.
            if (Object.ReferenceEquals(other, null))
                return 1;
            return Name.CompareTo(other.Name);
        }
        public int CompareTo(string other)
        {
            return Name.CompareTo(other);
        }

        internal void pvt_MarkDuplicated()
        {
            IsDuplicated = true;
        }

        /// Dump the attribute list to the given stream.
        protected void PrintAttributes(TextWriter dst)
        {
            // Produces, for example, " [ Id=7 GlobalClock=2 Constant=True ]"; only flags that are
            // set add an entry.
            dst.Write(@" [ Id=" + Id);
            if (IsGlobalClock)
                dst.Write(@" GlobalClock=" + ClockId);
            if (IsGlobalControl)
                dst.Write(@" GlobalControl=" + ControlId);
            if (IsExternalPin)
                dst.Write( " ExternalPin="+CyArchBasic.ToString(PinDirection) );
            if (IsIntraPackage)
                dst.Write(@" IsIntraPackage");
            if (IsExtraPackage)
                dst.Write(@" IsExtraPackage");
            if (IsConstant)
                dst.Write(@" Constant=" + ConstantValue);
            if (IsDuplicated)
                dst.Write(@" IsDuplicated");
            if (Original != null)
                dst.Write(@" DuplicateOf=" + Original.Name.Value);
            dst.Write(@" ]");
        }

        internal void pvt_InsertSource(CyPort port)
        {
            // An analog signal has no source, so a port offered as its source is inserted among
            // the sorted targets instead.
            if (IsAnalog)
            {
                pvt_InsertTarget(port);
            }
            else
            {
                // For a digital signal the new port replaces any existing source.
                m_source = port;
            }
        }

        /// Keep target vector sorted
        internal void pvt_InsertTarget(CyPort port)
        {
            // Scans linearly for the first target that compares greater than or equal to port;
            // inserting there keeps the vector ascending and places a new port before any equal
            // ones. Example: targets [a, c] and port b stop at index 1, giving [a, b, c]; an empty
            // vector inserts at 0.
            int nTargets = m_targets.Count;
            int xx = 0;
            for (; xx < nTargets; ++xx)
            {
                if (m_targets[xx].CompareTo(port) >= 0)
                    break;
            }
            m_targets.Insert(xx, port);
        }

        internal void pvt_RemoveTarget(CyPort port)
        {
            m_targets.RemoveValue(port);
        }

        internal void pvt_RemoveSource(CyPort port)
        {
            // For an analog signal the port is removed from the targets; for a digital one the
            // source is cleared and the port argument is not read.
            if (IsAnalog)
            {
                pvt_RemoveTarget(port);
            }
            else
            {
                m_source = null;
            }
        }

        private bool VerifyIsConsistent(CyPort port, bool oo)
        {
            // A port is consistent only when its Signal is this very instance; a mismatch forces
            // false and nothing sets oo back to true, so one failed check makes the result false.
            if (!ReferenceEquals(port.Signal, this))
                oo = false;
            return oo;
        }

        /// <summary>
        /// Pass true to start; the result stays true only if the source and every target point back
        /// to this signal, and oo can be threaded through several signals to get one combined
        /// result.
        /// </summary>
        public bool VerifyIsConsistent(bool oo)
        {
            if (m_source != null)
                oo = VerifyIsConsistent(m_source, oo);
            foreach (CyPort p in Targets)
            {
                oo = VerifyIsConsistent(p, oo);
            }
            return oo;
        }

        /* We have to jam in port pointers.  Need to delete the nulls from targets. */
        internal CyErr PostDeserializeFixup()
        {
            if (m_source != null)
            {
                // Source and targets are emptied before each stored port is handed this signal
                // through pvt_JamSignal; the old targets are walked through NonNull, so null
                // entries left by deserialization are dropped.
                CyPort tmp = m_source;
                m_source = null;
                tmp.pvt_JamSignal(this);
            }
            CyVector<CyPort> targets = m_targets;
            m_targets = new CyVector<CyPort>();
            foreach (CyPort p in targets.NonNull)
            {
                p.pvt_JamSignal(this);
            }
            // Always reports success.
            return CyErr.Ok;
        }
    } // class CySignal

} // namespace NorleNo.Common.Db.DeviceDb.Arch

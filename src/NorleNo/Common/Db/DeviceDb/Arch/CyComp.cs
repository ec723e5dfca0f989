/*
 * Represents one component instance in a design: a named use of a component definition, the ports
 * that bind its port definitions to signals, and an optional property set. The constructor
 * registers the component with the design's component manager, and Destroy removes it there. A
 * port is identified by its port definition plus an offset, and -1 is the offset used by the
 * overloads that omit one. SetSignal rebinds an existing port or adds a new one. GatherSignals
 * collects port signals through combinable filters, the property set is created on demand, and
 * CleanUpAfterRemove tears down all ports before detaching.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CyTypeMapper]
    [Guid("F3E06162-A602-4683-9731-B6785F5D5E3C")]
    [DebuggerDisplay("Name={Name != null ? Name : null} CompDef={CompDef.Name}")]
    [CySerializable(Version = 1)]
    public class CyComp : CyLogObject,
                          IEnumerable<CyPort>,
                          IComparable<CyComp>, IComparable<string>
    {
        #region Class properties

        private DralaLix m_design;
        private CyCompDef m_compDef;
        private CyName m_name;

        /// <summary>
        /// Set by FinishGenerating and read through IsFinishedGenerating.
        /// </summary>
        private bool m_isFinished;

        /// <summary>
        /// Ports in the order they were added; every lookup scans this list linearly.
        /// </summary>
        private CyVector<CyPort> m_ports;

        /// <summary>
        /// Null until PropSet is read or assigned, or a merge creates it; IsPropSet tests this
        /// without creating one.
        /// </summary>
        private CyPropSet m_propSet;

        #endregion

        #region Factory methods

        // Needed by serialization
        protected CyComp(CyArchiver ar) : base(ar)
        { }

        public static CyComp Create(DralaLix design, CyCompDef cd, CyName name)
        {
            return new CyComp(design, cd, name);
        }
        public static void Destroy(CyComp comp)
        {
            // Removal goes through the design's component manager, the counterpart of the
            // registration done in the constructor.
            comp.Design.CompMgr.pvt_Remove(comp);
        }

        #endregion

        #region Class methods

        public CyCompDef CompDef { get { return m_compDef; } }
        public CyName Name { get { return m_name; } }
        public DralaLix Design { get { return m_design; } }
        public CyDB DB { get { return Design.DB; } }

        #region Port methods

        public CyPortDef GetPortDef(CyName widePort)
        {
            return CompDef.GetPortDef(widePort);
        }
        public CyPort AddPort(CySignal s, CyPortDef pd, CySignalType portType)
        {
            return AddPort(s, pd, -1, portType);
        }
        public CyPort AddPort(CySignal s, CyPortDef pd, int off)
        {
            return AddPort(s, pd, off, CySignalType.UNDEFINED);
        }
        public CyPort AddPort(CySignal s, CyPortDef pd, int off, CySignalType portType)
        {
            // For a generated definition, the port definition is told the offset through
            // TellKnownWidth before the port joins the list.
            CyPort p = new CyPort(this, s, pd, off, portType);
            if (CompDef.IsGenerated)
                pd.TellKnownWidth(off);
            Add(p);
            return p;
        }
        public void DropPort(CyPortDef pd)
        {
            DropPort(pd, -1);
        }
        public void DropPort(CyPortDef pd, int off)
        {
            CyPort p = GetPort(pd, off);
            Drop(p);
        }
        /// <summary>
        /// Counts the ports bound to pd, one per offset. A non-wide definition gives -1 rather than
        /// a count; a wide one with no ports gives 0.
        /// </summary>
        public int GetPortWidth(CyPortDef pd)
        {
            if (!pd.IsWide)
                return -1;
            int w = 0;
            foreach(CyPort p in m_ports)
            {
                if (p.PortDef == pd)
                    ++w;
            }
            return w;
        }
        public CyPort GetPort(CyPortDef pd)
        {
            return GetPort(pd, -1);
        }
        public CyPort GetPort(CyName widePort)
        {
            return GetPort(widePort, -1);
        }
        public CyPort GetPort(CyName widePort, int off)
        {
            return GetPort(GetPortDef(widePort), off);
        }
        public CyPort GetPort(CyPortDef pd, int off)
        {
            // Returns the first port whose definition is the same object and whose offset is
            // equal, or null if there is none.
            foreach (CyPort p in m_ports)
            {
                if ((p.PortDef == pd) &&
                   (p.Offset == off))
                {
                    return p;
                }
            }
            return null;
        }
        public CyVector<CyPort> Ports { get { return m_ports; } }

        #endregion

        #region Signal methods

        // both are merely wrappers to SetSignal( sig, pd, -1 )
        public void SetSignal(CySignal sig, CyPortDef pd)
        {
            SetSignal(sig, pd, -1);
        }
        public void SetSignal(CySignal sig, string port)
        {
            SetSignal(sig, CompDef.GetPortDef(port));
        }
        public void SetSignal(CySignal sig, CyName widePort)
        {
            SetSignal(sig, widePort, -1);
        }
        public void SetSignal(CySignal sig, CyName widePort, int off)
        {
            SetSignal(sig, GetPortDef(widePort), off);
        }
        public void SetSignal(CySignal sig, CyPortDef pd, int off)
        {
            // An existing port only has its signal replaced; a missing one is created through
            // AddPort with port type UNDEFINED.
            CyPort p = GetPort(pd, off);
            if (p == null)
                AddPort(sig, pd, off);
            else
                p.Signal = sig;
        }
        // both are merely wrappers to GetSignal( pd, -1)
        public CySignal GetSignal(CyPortDef pd)
        {
            return GetSignal(pd, -1);
        }
        public CySignal GetSignal(string portName)
        {
            // The string is resolved to a name through the design's name manager and then looked
            // up as a single port at offset -1.
            return GetSignal(Design.NameMgr.FindName(portName));
        }
        public CySignal GetSignal(CyName widePort)
        {
            return GetSignal(widePort, -1);
        }
        public CySignal GetSignal(CyName widePort, int off)
        {
            return GetSignal(GetPortDef(widePort), off);
        }
        public CySignal GetSignal(CyPortDef pd, int off)
        {
            CyPort p = GetPort(pd, off);
            // Null both when the port does not exist and when it exists without a signal.
            return p != null ? p.Signal : null;
        }
        // this gathers @ all signals
        public void GatherAllSignals(CySet<CySignal> sigSet)
        {
            GatherSignals(sigSet, false, false, false, CySignalType.UNDEFINED, null);
        }
        // this gathers @ all analog signals
        public void GatherAnalogSignals(CySet<CySignal> sigSet)
        {
            GatherSignals(sigSet, false, false, false, CySignalType.ANALOG, null);
        }
        public void GatherAnalogSignals(CySet<CySignal> sigSet, bool excGClocks)
        {
            GatherSignals(sigSet, excGClocks, false, false, CySignalType.ANALOG, null);
        }
        // this gathers @ all digital signals
        public void GatherDigitalSignals(CySet<CySignal> sigSet)
        {
            GatherSignals(sigSet, false, false, false, CySignalType.DIGITAL, null);
        }
        public void GatherDigitalSignals(CySet<CySignal> sigSet, bool excGClocks)
        {
            GatherSignals(sigSet, excGClocks, false, false, CySignalType.DIGITAL, null);
        }
        // this gathers @ all digital signals
        // - exc. global clocks means "do not gather in my set signals that happen to
        //      be global clocks;"
        // - inputsOnly means "only gather @ signals that are inputs to this component;"
        // - sigType is the signal type the user wishes to gather
        public void GatherSignals(CySet<CySignal> sigSet, bool excGClocks, bool excGControls, bool inputsOnly, CySignalType sigType, Predicate<CySignal> filterPredicate)
        {
            if (sigSet == null)
                sigSet = new CySet<CySignal>();

            // addAll skips the per-port test when no filter is active. Otherwise a signal is added
            // only if it passes every active test: IN ports only when inputsOnly, no global clocks
            // when excGClocks, no global controls when excGControls, acceptance by
            // filterPredicate, and a matching type unless sigType is UNDEFINED. Example:
            // GatherDigitalSignals(set, true) adds the digital signals of all ports except global
            // clocks. Ports without a signal are always skipped.
            bool addAll = !inputsOnly && !excGClocks && !excGControls && (filterPredicate == null) && (sigType == CySignalType.UNDEFINED);
            foreach (CyPort p in m_ports)
            {
                CySignal sig = p.Signal;
                if (sig != null)
                {
                    if (addAll ||
                        (
                            (!inputsOnly || (p.PortDef.Direction == CyDirection.IN)) &&
                            (!excGClocks || !sig.IsGlobalClock) &&
                            (!excGControls || !sig.IsGlobalControl) &&
                            ((filterPredicate == null) || filterPredicate(sig)) &&
                            ((sigType == CySignalType.UNDEFINED) || (sig.SignalType == sigType))
                        )
                       )
                        sigSet.Add(sig);
                }
            } // for comp's ports
        } // GatherSignals

        #endregion

        #region Properties methods

        public bool IsPropSet
        {
            get
            {
                return m_propSet != null;
            }
        }
        /// <summary>
        /// Reading creates an empty set on first use, so code that only needs to test for
        /// properties should use IsPropSet or GetProp, which create nothing.
        /// </summary>
        public CyPropSet PropSet
        {
            get
            {
                if (m_propSet == null)
                {
                    m_propSet = new CyPropSet();
                }
                return m_propSet;
            }
            set
            {
                m_propSet = value;
            }
        }
        public CyProp GetProp(CyName name)
        {
            // Creates no set; returns null when there is no set or no property of that name.
            if (m_propSet != null)
                return m_propSet.Locate(name);
            return null;
        }
        public void DestroyProp(CyName name)
        {
            CyProp prop = GetProp(name);
            if (prop != null)
                m_propSet.Destroy(prop);
        }
        /// <summary>
        /// A signal without properties changes nothing. If this component has no set yet, it gets a
        /// new one built from the signal's set and no merge takes place, so replace matters only
        /// when both sides have properties.
        /// </summary>
        public void MergePropSet(CySignal sig, bool replace)
        {
            if ((sig == null) || (!sig.IsPropSet))
                return;

            CyPropSet propSetSig = sig.PropSet;
            if (!IsPropSet)
            {
                m_propSet = new CyPropSet(propSetSig);
                return;
            }

            m_propSet.MergeProps(propSetSig, replace);
        }
        /// <summary>
        /// Same rules as the signal overload, with another component as the source.
        /// </summary>
        public void MergePropSet(CyComp comp, bool replace)
        {
            if ((comp == null) || (!comp.IsPropSet))
                return;

            CyPropSet propSetComp = comp.PropSet;
            if (!IsPropSet)
            {
                m_propSet = new CyPropSet(propSetComp);
                return;
            }

            m_propSet.MergeProps(propSetComp, replace);
        }
        #endregion

        #region Utility class methods

        /// <summary>
        /// The component counts as used once any port whose direction is not IN carries a signal
        /// with at least one target; a component with no ports is unused.
        /// </summary>
        public virtual bool IsUnused
        {
            get
            {
                bool isUnused = true;
                foreach (CyPort p in m_ports)
                {
                    CyPortDef pd = p.PortDef;
                    if ( pd.Direction != CyDirection.IN )
                    {
                        // means it is output
                        CySignal sig = p.Signal;
                        if ((sig != null) && (sig.NumTargets != 0))
                        {
                            isUnused = false;
                            break;
                        }
                    }
                }
                return isUnused;
            }
        }

        public void ReplaceSignal(CySignal from, CySignal to)
        {
            // Defaults to rebinding input ports only.
            ReplaceSignal(from, to, true);
        }

        /// <summary>
        /// Every port bound to from is rebound to to; with insOnly set, ports whose direction is
        /// not IN are skipped.
        /// </summary>
        public void ReplaceSignal(CySignal from, CySignal to, bool insOnly)
        {
            foreach (CyPort p in m_ports)
            {
                CySignal sig = p.Signal;
                if (sig == from)
                {
                    if (insOnly)
                    {
                        CyPortDef pd = p.PortDef;
                        if (pd.Direction != CyDirection.IN)
                            continue;
                    }
                    p.pvt_SetSignal(to, true);
                }
            }
        }

        /// <summary>
        /// Prints the name and definition, then the generics when a property set exists, then the
        /// port map, all indented one level.
        /// </summary>
        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            style.PrintIndent( dst );
            dst.WriteLine( Name.Value + ": " + CompDef.Name);
            style.IncrIndent();

            PrintGenerics(dst, style);
            PrintPorts(dst, style);

            style.DecrIndent();
        }
        /// <summary>
        /// User format: definition and name first, then the port map, then the properties if there
        /// are any.
        /// </summary>
        public override void PrintUser(TextWriter dst, CyPrintStyle style)
        {
            style.PrintIndent( dst );
            dst.WriteLine( CompDef.Name + ": Name =" + Name.Value);
            style.IncrIndent();

            PrintPorts(dst, style);
            if (IsPropSet)
            {
                style.PrintIndent( dst );
                dst.WriteLine("Properties:");
                style.PrintIndent( dst );
                PropSet.PrintNested( dst, style );
            }
            style.DecrIndent();
        }
        public virtual void CleanUpEqnsPorts()
        {
            // it does not have any eqns
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Registration with the component manager comes last, after every field it might read has
        /// been set.
        /// </summary>
        protected CyComp( DralaLix design, CyCompDef compDef, CyName name )
        {
            m_design = design;
            m_compDef = compDef;
            m_name = name;
            m_isFinished = false;
            m_ports = new CyVector<CyPort>();
            Design.CompMgr.pvt_Insert( this );
        }

        #endregion

        #region IComparable<CyComp> Members

        public int CompareTo(CyComp other)
        {
            // A null other compares as smaller, so this returns 1; otherwise components are
            // ordered by name.
            if (Object.ReferenceEquals(other, null))
                return 1;
            return this.Name.CompareTo(other.Name);
        }

        #endregion

        #region IComparable<string> Members

        public int CompareTo(string other)
        {
            return this.Name.CompareTo(other);
        }

        #endregion

        #endregion

        #region Implementation

        ///////////////////////////////////////////////////////////////////////
        // Class implementation
        ///////////////////////////////////////////////////////////////////////

        internal void PostDeserializationFixup()
        {
            // Gives each port its back-reference to this component once deserialization is
            // complete.
            foreach (CyPort p in Ports)
            {
                p.PostDeserializeSetComp(this);
            }
        }

        internal bool IsFinishedGenerating
        {
            get { return m_isFinished; }
        }

        internal void FinishGenerating()
        {
            // The flag is set before the ports are told to finish.
            m_isFinished = true;

            foreach (CyPort p in Ports)
                p.FinishGenerating();
        }

        protected void Add( CyPort port )
        {
            m_ports.Add( port );
        }

        protected void Drop( CyPort port )
        {
            // The port is cleaned up only if RemoveValue reports that it was actually in the list.
            if ( m_ports.RemoveValue(port) )
                port.CleanUpAfterRemove();
        }

        protected void DropPorts( CyPortDef pd )
        {
            // Walks backward so that RemoveAt does not shift the ports still to be visited.
            for(int i=m_ports.MaxIndex; i>=0; i--)
            {
                CyPort p = m_ports[i];
                if (p.PortDef == pd)
                {
                    m_ports.RemoveAt(i);
                    p.CleanUpAfterRemove();
                }
            }
        }

        protected void SetEqn( CyEqn eqn, CyPortDef pd )
        {
            // All existing ports of pd are dropped first. The equation's distinct signals then get
            // new ports at offsets 0, 1, 2 and so on; for example, signals a, b, a give two ports
            // at offsets 0 and 1. A null eqn only clears the ports.
            DropPorts( pd );
            if (eqn != null)
            {
                CySet<CySignal> set = new CySet<CySignal>();    // dupes removed
                eqn.GatherSignals( set );            // grab the signals

                int i = 0;
                foreach (CySignal s in set)
                {
                    AddPort( s, pd, i++ );
                }
            }
        }

        protected void PrintGenerics( TextWriter tw, CyPrintStyle style)
        {
            if (!IsPropSet)
                return;

            style.PrintIndent(tw);
            tw.Write("GENERICS ");
            PropSet.PrintNested( tw, style );
        }

        protected void PrintPorts( TextWriter tw, CyPrintStyle style)
        {
            style.PrintIndent(tw);
            tw.WriteLine("PORT MAP (");
            style.IncrIndent();

            // delim stays empty until a port is printed, so the first entry has no leading
            // separator and an empty map can be detected afterwards.
            string delim = "";
            foreach (CyPort p in m_ports)
            {
                CySignal s = p.Signal;
                if (s != null)
                {
                    if ( ( style.Level == CyPrintStyleLevel.USER ) &&        // in user level
                         ( s.NumTargets <= 0 ) )                                 // don't print if no targets
                        continue;                                           // to the next signal

                    tw.Write( delim );
                    delim = " ,\n";
                    style.PrintIndent( tw );
                    tw.Write(p.Name.Value + " => " + s.Name.Value);
                }
            } // for

            // When nothing was printed, the closing bracket is indented on its own line.
            if (string.IsNullOrEmpty(delim))
            {
                style.PrintIndent( tw );
            }

            tw.WriteLine(" );");

            style.DecrIndent();
        }

        internal void CleanUpAfterRemove()
        {
            // Cleans up every port, empties the list and then detaches; the null check covers a
            // component whose port list is null.
            if (m_ports != null)
            {
                foreach (CyPort p in m_ports)
                {
                    p.CleanUpAfterRemove();
                }
                m_ports.Clear();
            }

            Detach();
        }
        #region IEnumerable<CyPort> Members

        public IEnumerator<CyPort> GetEnumerator()
        {
            return m_ports.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_ports.GetEnumerator();
        }

        #endregion

        #endregion
    }
}

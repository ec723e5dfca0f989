/*
 * Represents one connection point of a component, made up of a port definition, an offset into it,
 * an effective signal type and the signal attached to it. Attaching goes through pvt_SetSignal,
 * which keeps the signal's source and target lists in step with the port's direction. IN ports
 * become targets, OUT ports become the source, and INOUT ports take the source role only while it
 * is vacant. The Signal setter honors the definition's IsAllowSetSignal flag, while forced calls
 * from the constructor, pvt_JamSignal and CleanUpAfterRemove ignore it. Names are resolved lazily
 * through the design's name manager, and ports are ordered by component name, definition name and
 * offset.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;

using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [DebuggerDisplay("Name={Name != null ? Name : null} Comp={Comp != null ? (Comp.Name != null ? Comp.Name : \"unnamed\") : null}")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [System.Runtime.InteropServices.Guid("DD8C0B32-D85D-4a9a-85A1-4F9EB0E2E15F")]
    public class CyPort : CyLogObject, IComparable<CyPort>
    {
        /// <summary>
        /// The component and signal are excluded from serialization; PostDeserializeSetComp
        /// restores the component afterwards.
        /// </summary>
        [CyNonSerializable]
        private CyComp m_comp;
        private CyPortDef m_portDef;
        private int m_offset; // offset into portDef. -1 indicates 'whole thing'.
        private CyName m_name;

        /// <summary>
        /// Effective signal type: the definition's type, or the requested one when the definition
        /// allows it.
        /// </summary>
        CySignalType m_sigType;

        private bool m_isFinished;
        [CyNonSerializable]
        private CySignal m_signal;

        protected CyPort(CyArchiver ar) : base(ar) { }

        public CyPort(CyComp comp, CySignal sig, CyPortDef portDef, int offset)
            : this(comp, sig, portDef, offset, CySignalType.UNDEFINED)
        {
        }

        public CyPort(CyComp comp, CySignal sig, CyPortDef portDef, int offset, CySignalType sigType)
        {
            m_comp = comp;
            m_portDef = portDef;
            m_offset = offset;
            m_signal = null;
            m_isFinished = false;
            // UNDEFINED means the port inherits the definition's type. An explicit type is
            // accepted only if the definition is EITHER or already has that type; otherwise the
            // field keeps its default value.
            if (sigType == CySignalType.UNDEFINED)
                m_sigType = portDef.SignalType;
            else if (portDef.SignalType == CySignalType.EITHER ||
                     sigType == portDef.SignalType)
                m_sigType = sigType;
            if (sig != null)
            {
                // The attach is forced, so a definition that forbids setting signals does not
                // block the initial connection.
                pvt_SetSignal(sig, true);
            }
        }

        internal void FinishGenerating()
        {
            if (!m_isFinished)
            {
                // The definition is finished first because finishing can turn a one-bit generated
                // definition narrow, and the IsWide test below must see that.
                if (!PortDef.pvt_IsFinishedGenerating)
                {
                    PortDef.pvt_FinishGenerating();
                }

                if (!PortDef.IsWide)
                {
                    // A port on a non-wide definition uses offset -1, so its name gets no
                    // "_offset" suffix.
                    m_offset = -1;
                }

                m_isFinished = true;
            }
        }

        public CyComp Comp { get { return m_comp; } }

        internal void PostDeserializeSetComp(CyComp comp)
        {
            m_comp = comp;
        }

        public CyPortDef PortDef { get { return m_portDef; } }

        public CyDirection Direction { get { return PortDef.Direction; } }

        public int Offset { get { return m_offset; } }

        public CySignal Signal { get { return m_signal; } set { pvt_SetSignal(value, false); } }


        public bool IsDigital { get { return (m_sigType & CySignalType.DIGITAL) != 0; } }

        public bool IsAnalog { get { return (m_sigType & CySignalType.ANALOG) != 0; } }

        public CySignalType SignalType { get { return m_sigType; } }

        CyName GetName(CyNameMgr nmgr, string baseName, int offset)
        {
            CyName name;
            if (offset == -1)
            {
                name = nmgr.FindName(baseName);
            }
            else
            {
                string s = baseName + "_" + offset;
                name = nmgr.FindName(s);
            }
            return name;
        }

        public CyName Name
        {
            get
            {
                // Resolved on first use and cached; a definition named "data" gives "data" for
                // offset -1 and "data_3" for offset 3. Comp and its Design must be set by then.
                if (m_name == null || m_name.IsNull)
                {
                    CyName name = GetName(Comp.Design.NameMgr, PortDef.Name, Offset);
                    Name = name;
                }
                return m_name;
            }

            protected set { m_name = value; }
        }

        public CyName QualifiedName
        {
            get
            {
                // The format is "<component>:<component definition>.<port>", such as "u1:and2.a",
                // looked up in the same name manager.
                string s = "";
                s = s + Comp.Name.Value + ":";
                s = s + Comp.CompDef.Name + ".";
                s = s + Name.Value;
                return Comp.Design.NameMgr.FindName(s);
            }
        }

        public void PrintQualifiedName(TextWriter tw)
        {
            tw.Write((string)QualifiedName);
        }

        public bool IsLess(CyPort other)
        {
            // Orders by component name, then definition name, then offset. A lower name wins at
            // once. Otherwise, distinct objects whose names are not lower return false, so
            // distinct components with equal names are never less than each other.
            if (Comp.Name.CompareTo(other.Comp.Name) < 0)
            {
                return true;
            }
            if (Comp != other.Comp)
            {
                return false;
            }
            if (PortDef.Name.CompareTo(other.PortDef.Name) < 0)
            {
                return true;
            }
            if (PortDef != other.PortDef)
            {
                return false;
            }
            return (m_offset < other.m_offset);
        }

        public bool IsEqual(CyPort other)
        {
            // Ports are equal only when they share the same component object, the same definition
            // object and the same offset; the name checks reject mismatches early.
            if (Comp.Name.CompareTo(other.Comp.Name) != 0)
            {
                return false;
            }
            if (Comp != other.Comp)
            {
                return false;
            }
            if (PortDef.Name.CompareTo(other.PortDef.Name) != 0)
            {
                return false;
            }
            if (PortDef != other.PortDef)
            {
                return false;
            }
            return (m_offset == other.m_offset);
        }

        public int CompareTo(CyPort other)
        {
            // A null other sorts before this port. Any pair that is neither less nor equal,
            // including distinct objects with equal names, yields 1.
            if (ReferenceEquals(other, null))
            {
                return 1;
            }
            if (IsLess(other))
            {
                return -1;
            }
            else if (IsEqual(other))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        internal void pvt_JamSignal(CySignal signal)
        {
            // Unlike the Signal setter, this does not update the current signal's source and
            // target lists; only the reference is dropped before a forced attach.
            m_signal = null;
            pvt_SetSignal(signal, true);
        }

        internal void pvt_SetSignal(CySignal signal, bool isForced)
        {
            // A type mismatch is reported but does not stop the attach.
            if (IsAnalog && signal != null && !signal.IsAnalog ||
                IsDigital && signal != null && !signal.IsDigital)
            {
                var app = CyApp.GetCurrentApp();
                ddb.MixedSignalTypes(app.MessageManager, app.ExecutableName, Name, signal.Name);
            }

            var mode = isForced;

            // Non-forced calls, which come from the Signal setter, attach only when the definition
            // allows it; otherwise the call does nothing.
            if (!isForced)
                mode = m_portDef.IsAllowSetSignal;

            if (mode)
            {
                // Delink the signal now so we don't memory leak.
                if (m_signal != null)
                {
                    bool clearingSource = false;

                    // Remove on right side.
                    if (Direction == CyDirection.IN)
                    {
                        m_signal.pvt_RemoveTarget(this);
                    }
                    else if (Direction == CyDirection.INOUT)
                    {
                        if (m_signal.Source == this)
                        {
                            m_signal.pvt_RemoveSource(this);
                            clearingSource = true;
                        }
                        else
                        {
                            m_signal.pvt_RemoveTarget(this);
                        }
                    }
                    else /* if(Direction == OUT) */
                    {
                        m_signal.pvt_RemoveSource(this);
                        clearingSource = true;
                    }

                    // When the driver is removed, the first INOUT target is promoted to source so
                    // the signal keeps a driver. The loop stops there, so the shifted Targets
                    // index is never reused.
                    if (clearingSource && m_signal.NumTargets > 0)
                    {
                        for (int i = 0; i < m_signal.NumTargets; i++)
                        {
                            if (m_signal.Targets[i].Direction == CyDirection.INOUT)
                            {
                                var tmp = m_signal.Targets[i];
                                m_signal.pvt_RemoveTarget(tmp);
                                m_signal.pvt_InsertSource(tmp);
                                break;
                            }
                        }
                    }
                }
                m_signal = signal;
                if (m_signal != null)
                {
                    // Store in correct place.
                    if (Direction == CyDirection.IN)
                    {
                        m_signal.pvt_InsertTarget(this);
                    }
                    else if (Direction == CyDirection.INOUT)
                    {
                        if (m_signal.Source == null)
                        {
                            m_signal.pvt_InsertSource(this);
                        }
                        else
                        {
                            m_signal.pvt_InsertTarget(this);
                        }
                    }
                    else /* OUT */
                    {
                        // An OUT port takes over the source role. An INOUT source steps down to a
                        // target, while any other existing source is reported as a second driver,
                        // and this port is inserted as source regardless.
                        var src = m_signal.Source;
                        if (src != null)
                        {
                            if (src.Direction == CyDirection.INOUT)
                            {
                                m_signal.pvt_RemoveSource(src);
                                m_signal.pvt_InsertTarget(src);
                            }
                            else
                            {
                                var app = CyApp.GetCurrentApp();
                                ddb.TooManySignalDrivers(app.MessageManager, app.ExecutableName, m_signal.Name);
                            }
                        }

                        m_signal.pvt_InsertSource(this);
                    }
                }
            }
        }

        internal void CleanUpAfterRemove()
        {
            // Detaches with force, so the signal's lists drop this port even when the definition
            // forbids setting signals.
            if (m_signal != null)
            {
                pvt_SetSignal(null, true);
            }
        }
    }
}

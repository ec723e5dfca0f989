/*
 * Models an instance terminal, which copies its direction, type, default Verilog value and
 * user-given name from a symbol terminal and belongs to one instance. Undo, removal and paste
 * requests go to the owning instance, so the terminal is handled through that instance and not
 * alone. With no instance, the undo calls return null, paste returns an error, CanPasteIntoTarget
 * is false and removal does nothing. Accepting or rejecting an owner only links or unlinks the
 * terminal shape's connection.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A terminal of an instance, copied from a terminal of the component's symbol. Its shape is
    /// part of the instance shape; wires connect to its contact point.
    /// </summary>
    [Guid("8D4C1E96-7B2A-4F35-9E81-3C5A7D0B6F29")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyInstTerminal : CyTerminal
    {
        /// <summary>
        /// The owning instance. The archive constructor leaves it null unless pvt_SetInstance later
        /// sets it, and each delegating member below checks for null.
        /// </summary>
        private CyInst m_inst;

        public CyInstTerminal(CyInst inst, CyTerminal symbolTerminal)
            : base(inst.Host as CySsModel, symbolTerminal.Direction, symbolTerminal.TermType, symbolTerminal.DefaultVlogValue)
        {
            m_inst = inst;
            JamUserGivenName(symbolTerminal.UserGivenName);
        }

        protected CyInstTerminal(CyArchiver ar)
            : base(ar)
        {
        }

        protected CyInstTerminal(CyInstTerminal copy)
            : base(copy)
        {
            // The undo copy shares the same instance object and does not copy it.
            m_inst = copy.m_inst;
        }

        public CyInst Instance
        {
            get { return m_inst; }
        }

        internal void pvt_SetInstance(CyInst inst)
        {
            m_inst = inst;
        }

        public override bool IsInstTerminal { get { return true; } }
        public override bool IsSchematicTerminal { get { return false; } }

        /// <summary>
        /// The terminal's shape is part of the instance shape, so only its connection joins the
        /// schematic.
        /// </summary>
        public override void AcceptOwner()
        {
            if (TermShape != null)
            {
                // The shape is pointed back at this terminal before its connection is accepted.
                TermShape.pvt_SetTerminal(this);
                ((ICyConnectable)TermShape).AcceptConnectable();
            }
        }

        public override void RejectOwner()
        {
            if (TermShape != null) ((ICyConnectable)TermShape).RejectConnectable();
        }

        /// <summary>
        /// These do nothing for an instance terminal; its shape's connection joins and leaves only
        /// through AcceptOwner and RejectOwner.
        /// </summary>
        protected override void InsertCommon()
        {
        }

        protected override void RemoveCommon()
        {
        }

        /// <summary>
        /// The undo objects are the instance's, so a terminal change is recorded as a change to its
        /// whole instance.
        /// </summary>
        public override ICyUndoObj UndoInsert(ICyUndoHost host) { return m_inst == null ? null : m_inst.UndoInsert(host); }
        public override ICyUndoObj UndoRemove(ICyUndoHost host) { return m_inst == null ? null : m_inst.UndoRemove(host); }
        public override ICyUndoObj UndoModify(ICyUndoHost host) { return m_inst == null ? null : m_inst.UndoModify(host); }

        public override ICyUndoObj CopyForUndo()
        {
            return new CyInstTerminal(this);
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            if (m_inst != null) m_inst.RemoveFromHost(host);
        }

        public override CyErr PasteIntoTarget(ICyPasteTarget tgt, PointF delta, CyNameChangeMap nameMap, CyPasteType type)
        {
            // A terminal with no instance gives an error; otherwise the instance is pasted with
            // the same offset, name map and paste type.
            return m_inst == null ? new CyErr("An instance terminal is pasted with its instance.") : m_inst.PasteIntoTarget(tgt, delta, nameMap, type);
        }

        public override bool CanPasteIntoTarget(ICyPasteTarget tgt)
        {
            return m_inst != null && m_inst.CanPasteIntoTarget(tgt);
        }

        public override void PastedItemsRenamed(CyNameChangeMap nameMap)
        {
        }
    }
}

/*
 * Models a plain status register with eight bits and no interrupt, built on the shared
 * status-register base. Each bit starts sticky with the default expression. A change to the name
 * or bits calls OnDataChanged, which pushes the configuration into the attached shape. Params
 * reports Interrupt and MaskValue as "0", and undo and paste work through copies that clone every
 * bit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    #region CyUdbStatusReg

    [CySerializable(Version = 1)]
    [Guid("180729F8-22A4-470b-926E-9D450B8948BE")]
    [CyTypeMapper]
    public class CyUdbStatusReg :
        CyUdbStatusOrStatusIntReg<CyUdbStatusBit, CyUdbStatusReg>,
        ICyUdbStatusReg
    {
        public static readonly string COMPONENT_TYPE = CySystemComponents.GetComponentBaseName(CySystemComponents.Set.STATUS_REGISTER);

        public const string DEFAULT_NAME_PREFIX = "StatusReg_";
        /// <summary>
        /// Eight bits, one more than CyUdbStatusIntReg.MAX_BITS.
        /// </summary>
        public const int MAX_BITS = 8;

        protected override CyUdbNameSrc NameSrc { get { return CyUdbNameSrc.StatusReg; } }

        protected CyUdbStatusReg(CyArchiver ar) : base(ar) { }

        public CyUdbStatusReg(CyUdbModel model, string name, CyUdbStatusRegShape shape)
            : base(model, name, shape, COMPONENT_TYPE)
        {
            // The base model constructor does not create m_bits, so it is assigned here before the
            // eight default sticky bits are added.
            m_bits = new CyVector<CyUdbStatusBit>();
            for (int i = 0; i < MAX_BITS; ++i )
            {
                m_bits.Add(new CyUdbStatusBit(this, DEFAULT_EXPR, DEFAULT_STICKY));
            }
        }

        public CyUdbStatusReg(CyUdbStatusReg src) : base(src)
        {
            // The base copy constructor leaves m_bits empty, and this loop fills it with bits
            // rebound to the copy.
            foreach (var bit in src.Bits)
            {
                m_bits.Add(new CyUdbStatusBit(bit, this));
            }
        }

        public override string DefaultNamePrefix { get { return DEFAULT_NAME_PREFIX; } }

        #region ICyUdbStatusReg

        public void PushConfig(ICyUdbStatusReg dst)
        {
            // Follows the same name, bits, PushComplete order as the base PushConfig, but typed to
            // ICyUdbStatusReg.
            dst.SetInstName(InstName.CanonicalName);
            dst.SetAllBits(Bits, BitCount);
            dst.PushComplete();
        }

        public void PullConfig(ICyUdbStatusReg src)
        {
            SetInstName(src.InstName.CanonicalName);
            SetAllBits(src.Bits, src.BitCount);
            // SetInstName and SetAllBits have already called OnDataChanged, so this call makes a
            // third push to the shape.
            OnDataChanged();
        }
        #endregion

        protected override void OnDataChanged()
        {
            // Relies on GdeShape holding a CyUdbStatusRegShape, since Shape uses an "as" cast.
            PushConfig(Shape);
        }

        protected override CyUdbStatusBit CloneBit(CyUdbStatusBit bit)
        {
            return new CyUdbStatusBit(bit, this);
        }

        public CyUdbStatusRegShape Shape { get { return GdeShape.Shape as CyUdbStatusRegShape; } }

        public override ICyUndoObj CopyForUndo()
        {
            return new CyUdbStatusReg(this);
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            // The host must be a CyUdbModel, because the cast result is used without a check.
            var model = host as CyUdbModel;
            model.RemoveStatusReg(this);
        }

        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            var err = base._pasteIntoTarget(tgt, nameMap, type);
            // Only a successful paste syncs the shape and registers the copy with the model.
            if (err.IsOk)
            {
                PostDeserializeFixup();
                UdbModel.AddStatusReg(this);
            }
            return err;
        }

        internal void PostDeserializeFixup()
        {
            PushConfig(Shape);
        }

        public override Dictionary<string, string> Params
        {
            get
            {
                // Keeps the base per-bit modes, BusDisplay and NumInputs, and fixes Interrupt and
                // MaskValue at "0" because this register has no interrupt or mask.
                var paramValues = base.Params;
                paramValues.Add("Interrupt", "0");
                paramValues.Add("MaskValue", "0");
                return paramValues;
            }
        }

        public override bool IsSelected { get { return Shape.Selected; } }
    }

    #endregion
}

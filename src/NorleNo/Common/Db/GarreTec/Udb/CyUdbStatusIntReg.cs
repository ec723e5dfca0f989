/*
 * Models a status register with interrupt support inside a UDB model. It holds seven bits, each
 * with a sticky flag and a mask flag, plus an interrupt alias name. Changing the name, the bits or
 * the alias calls OnDataChanged, which pushes the whole configuration into the attached shape
 * through PushConfig. Copies made for undo or paste clone every bit with the new register as its
 * host. Params extends the base sticky-mode entries with an interrupt flag and a mask word built
 * from the bits' mask flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    #region CyUdbStatusIntBit

    /// <summary>
    /// A status bit that also records whether it is masked; the flag is fixed at construction and
    /// is read by CyUdbStatusIntReg.Params when it builds MaskValue.
    /// </summary>
    [CySerializable(Version = 1)]
    [Guid("b5e6033c-e2e8-4fc2-beec-5aa579642e31")]
    [CyTypeMapper]
    public class CyUdbStatusIntBit : CyUdbStatusBit
    {
        private readonly bool m_isMasked;

        protected CyUdbStatusIntBit(CyArchiver ar) : base(ar) { }

        public CyUdbStatusIntBit(ICyDocLocCreator host, string expr, bool isSticky, bool isMasked)
            : base(host, expr, isSticky)
        {
            m_isMasked = isMasked;
        }

        /// <summary>
        /// Copies the mask flag and rebinds the bit to newHost, so each cloned register owns its
        /// own bits.
        /// </summary>
        public CyUdbStatusIntBit(CyUdbStatusIntBit src, ICyDocLocCreator newHost)
            : base(src, newHost)
        {
            m_isMasked = src.m_isMasked;
        }

        public bool IsMasked
        {
            get { return m_isMasked; }
        }
    }

    #endregion

    #region CyUdbStatusIntReg

    [Guid("5a5ec393-3dc8-4490-8a9c-f44f9ad83e22")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class CyUdbStatusIntReg : 
        CyUdbStatusOrStatusIntReg<CyUdbStatusIntBit, CyUdbStatusIntReg>,
        ICyUdbStatusIntReg
    {
        public static readonly string COMPONENT_TYPE = CySystemComponents.GetComponentBaseName(CySystemComponents.Set.STATUS_REGISTER);

        public const string DEFAULT_NAME_PREFIX = "StatusIntReg_";
        public const bool DEFAULT_MASKED = true;
        /// <summary>
        /// Seven bits, one fewer than CyUdbStatusReg.MAX_BITS.
        /// </summary>
        public const int MAX_BITS = 7;

        private GarreTecName m_interruptAlias;

        protected override CyUdbNameSrc NameSrc { get { return CyUdbNameSrc.StatusIntReg; } }

        protected CyUdbStatusIntReg(CyArchiver ar) : base(ar) { }


        public CyUdbStatusIntReg(CyUdbModel model, string name, CyUdbStatusIntRegShape shape)
            : base(model, name, shape, COMPONENT_TYPE)
        {
            // Every bit starts with DEFAULT_EXPR, sticky and masked, and the alias is the name
            // plus "_int", so "StatusIntReg_1" gets "StatusIntReg_1_int".
            m_bits = new CyVector<CyUdbStatusIntBit>();
            for (int i = 0; i < MAX_BITS; ++i)
            {
                m_bits.Add(new CyUdbStatusIntBit(this, DEFAULT_EXPR, DEFAULT_STICKY, DEFAULT_MASKED));
            }
            m_interruptAlias = new GarreTecName(name + "_int");
        }

        public CyUdbStatusIntReg(CyUdbStatusIntReg src) : base(src)
        {
            // The base copy constructor leaves m_bits empty, so this loop fills it with bits
            // rebound to the new copy.
            foreach (var bit in src.Bits)
            {
                m_bits.Add(new CyUdbStatusIntBit(bit, this));
            }
            m_interruptAlias = new GarreTecName(src.m_interruptAlias);
        }

        public override string DefaultNamePrefix { get { return DEFAULT_NAME_PREFIX; } }

        #region ICyUdbStatusIntReg

        public void PushConfig(ICyUdbStatusIntReg dst)
        {
            // The alias goes to dst first; base.PushConfig then sends the name and bits and calls
            // PushComplete.
            dst.SetInterruptAlias(InterruptAlias.CanonicalName);
            base.PushConfig(dst);
        }

        public void PullConfig(ICyUdbStatusIntReg src)
        {
            // SetInterruptAlias already calls OnDataChanged, and base.PullConfig calls it again
            // after copying the name and bits.
            SetInterruptAlias(src.InterruptAlias.CanonicalName);
            base.PullConfig(src);
        }

        #endregion
        protected override void OnDataChanged()
        {
            // Mirrors every change into the shape; this relies on GdeShape holding a
            // CyUdbStatusIntRegShape, since Shape uses an "as" cast.
            PushConfig(Shape);
        }

        protected override CyUdbStatusIntBit CloneBit(CyUdbStatusIntBit bit)
        {
            return new CyUdbStatusIntBit(bit, this);
        }

        public CyUdbStatusIntRegShape Shape { get { return GdeShape.Shape as CyUdbStatusIntRegShape; } }

        public override ICyUndoObj CopyForUndo()
        {
            return new CyUdbStatusIntReg(this);
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            // The host must be a CyUdbModel, because the cast result is used without a check.
            var model = host as CyUdbModel;
            model.RemoveStatusIntReg(this);
        }

        #region ICyUdbModelItem
        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            var err = base._pasteIntoTarget(tgt, nameMap, type);
            // Only after a successful paste is the shape synced and the register added to the
            // model.
            if (err.IsOk)
            {
                PostDeserializeFixup();
                UdbModel.AddStatusIntReg(this);
            }
            return err;
        }
        #endregion

        internal void PostDeserializeFixup()
        {
            PushConfig(Shape);
        }

        public override void CreateLegalHdlNames(CyUdbModel model)
        {
            base.CreateLegalHdlNames(model);

            // Runs after the base has legalised the instance name, so a missing or empty alias is
            // rebuilt from that name.
            if (InterruptAlias == null || string.IsNullOrEmpty(InterruptAlias.CanonicalName))
            {
                SetInterruptAlias(InstName + "_int");
            }

            // A taken alias is replaced by an available name that the model derives from the
            // instance base name plus "_int".
            if (!model.IsAvailableHdlName(InterruptAlias.CanonicalName))
            {
                string aliasName = InstName.BaseName + "_int";
                string fixedAlias = model.GetAvailableHdlName(aliasName);
                SetInterruptAlias(fixedAlias);
            }
        }

        public override IEnumerable<CyUdbHdlName> GetHdlNames()
        {
            foreach (var name in AvoidStupidVsWarningsHdlNames())
            {
                yield return name;
            }
            // The alias follows the instance name and is the only HDL name here flagged true.
            yield return new CyUdbHdlName(InterruptAlias, CyUdbNameSrc.StatusIntReg, true);
        }

        /// <summary>
        /// Wraps base.GetHdlNames so that the iterator above does not call a base member from
        /// inside its own body.
        /// </summary>
        private IEnumerable<CyUdbHdlName> AvoidStupidVsWarningsHdlNames()
        {
            return base.GetHdlNames();
        }

        public override bool IsSelected { get { return Shape.Selected; } }

        public GarreTecName InterruptAlias
        {
            get { return m_interruptAlias; }
        }

        public void SetInterruptAlias(string name)
        {
            // Keeps the rest of the existing name and replaces only its base name, then pushes the
            // change to the shape.
            m_interruptAlias = GarreTecName.CreateWithNewBaseName(m_interruptAlias, name);
            OnDataChanged();
        }

        public override Dictionary<string, string> Params
        {
            get
            {
                var paramValues = base.Params;
                paramValues.Add("Interrupt", "1");
                // Bit i of MaskValue is set when bit i is masked: all seven masked gives 127, and
                // only bits 0 and 2 masked gives 5.
                int maskValue = 0;
                for (int i = 0; i < m_bits.Count; ++i)
                {
                    CyUdbStatusIntBit bit = m_bits[i];
                    if (bit.IsMasked) { maskValue += 1 << i; }
                }
                paramValues.Add("MaskValue", maskValue.ToString(CultureInfo.InvariantCulture));
                return paramValues;
            }
        }
    }

    #endregion
}

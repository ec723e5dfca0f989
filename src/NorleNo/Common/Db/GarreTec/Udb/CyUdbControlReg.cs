/*
 * Models a control register in the UDB editor model: a named register with eight control bits,
 * each holding an HDL alias, an initial value flag and a mode. The register keeps its own copies
 * of the bits. Whenever its name or bits change, it pushes its whole configuration to its shape
 * through PushConfig. PullConfig runs the other way: it takes the name and bits from another
 * ICyUdbControlReg and then pushes them back to the shape. CreateLegalHdlNames and GetHdlNames
 * keep the register name and the bit aliases unique against the model, and Params turns the bits
 * into string parameters for the component.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// One control bit: an HDL alias that can be replaced after creation, plus an initial value
    /// flag and a mode that are fixed once constructed.
    /// </summary>
    [Guid("5CCE4378-DA56-4c5b-86F9-E86ABE7F71C1")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyUdbControlBit
    {
        private GarreTecName m_alias;
        private readonly bool m_initValueIs0;
        private readonly CyUdbControlMode m_mode;

        /// <summary>
        /// Archive constructor; it assigns no fields itself.
        /// </summary>
        protected CyUdbControlBit(CyArchiver ar)
        {
            // Silence "unused" warning.
            ZalroVio.SuppressUnused(ar);
        }

        public CyUdbControlBit(string name, bool initValueIs0, CyUdbControlMode mode)
        {
            m_alias = new GarreTecName(name);
            m_initValueIs0 = initValueIs0;
            m_mode = mode;
        }

        /// <summary>
        /// The copy gets its own GarreTecName built from the source alias, while the flag and mode
        /// are plain value copies.
        /// </summary>
        public CyUdbControlBit(CyUdbControlBit src)
        {
            m_alias = new GarreTecName(src.m_alias);
            m_initValueIs0 = src.m_initValueIs0;
            m_mode = src.m_mode;
        }

        public GarreTecName Alias
        {
            get { return m_alias; }
            set { m_alias = value; }
        }

        public bool InitValueIs0
        {
            get { return m_initValueIs0; }
        }

        public CyUdbControlMode Mode
        {
            get { return m_mode; }
        }
    }

    [CySerializable(Version = 1)]
    [Guid("288F9A37-8BE2-4ce7-9855-81AAB043503C")]
    [CyTypeMapper]
    public class CyUdbControlReg : CyUdbItem<CyUdbControlReg>, ICyUdbComponentItem, ICyUdbNamedEntity, ICyDocLocCreator, ICyUdbControlReg, ICyUdbCtrlStatReg<CyUdbControlBit>
    {
        public const string DEFAULT_BIT_PREFIX = "ctrl_";
        public const string DEFAULT_NAME_PREFIX = "CtrlReg_";
        public const int MAX_CONTROL_BITS = 8;
        public const int MAX_BITS = 8;
        public const CyUdbControlMode DEFAULT_MODE = CyUdbControlMode.Sync;
        public const bool DEFAULT_INIT_VAL_IS_0 = true;

        public static readonly string COMPONENT_TYPE = CySystemComponents.GetComponentBaseName(CySystemComponents.Set.CONTROL_REGISTER);

        private GarreTecName m_name;
        private string m_componentName;
        /// <summary>
        /// Bits in index order, so index i becomes Bit{i}Mode and bit i of BitValue in Params.
        /// SetAllBits copies each incoming bit, so the list never holds the caller's own bit
        /// objects.
        /// </summary>
        protected readonly CyVector<CyUdbControlBit> m_bits;

        #region CyUdbCtrlStatReg<CyUdbControlBit> implementation

        public int BitCount
        {
            get
            {
                return m_bits.Count;
            }
        }

        public IEnumerable<CyUdbControlBit> Bits
        {
            get
            {
                return m_bits;
            }
        }

        public CyUdbControlBit GetBit(int index)
        {
            return m_bits[index];
        }

        /// <summary>
        /// Clears the list, adds a copy of each incoming bit and then pushes to the shape. The bits
        /// argument must not be this register's own Bits: the list is cleared before it is read,
        /// which would leave it empty.
        /// </summary>
        public void SetAllBits(IEnumerable<CyUdbControlBit> bits, int count)
        {
            m_bits.Clear();
            foreach (CyUdbControlBit bit in bits)
                    m_bits.Add(new CyUdbControlBit(bit));

            OnDataChanged();
        }

        #endregion
        #region OnDataChanged

        /// <summary>
        /// Called when one or more properties have changed; pushes the configuration to the shape.
        /// </summary>
        protected void OnDataChanged()
        {
            // The push happens at once with no suspension, so each setter call causes a full push
            // to the shape.
            PushConfig(Shape);
        }

        #endregion

        protected CyUdbControlReg(CyArchiver ar) : base(ar) { }

        /// <summary>
        /// Creates eight bits with the default initial value of 0 and the default mode. Each alias
        /// is drawn from the model with DEFAULT_BIT_PREFIX and then added to extraNames. That way
        /// later bits in the loop skip names already handed out, even though none of them is
        /// registered in the model yet.
        /// </summary>
        public CyUdbControlReg(CyUdbModel model, string name, CyUdbControlRegShape shape) : base(shape, model)
        {
            ShapeName = model.GetAvailableShapeName();
            m_name = new GarreTecName(name);
            m_componentName = model.GetLatestComponentName(COMPONENT_TYPE);

            m_bits = new CyVector<CyUdbControlBit>(MAX_BITS);
            CyExtraNameProvider extraNames = new CyExtraNameProvider(model);
            for (int i = 0; i < 8; i++)
            {
                m_bits.Add(new CyUdbControlBit(model.GetAvailableHdlName(extraNames, DEFAULT_BIT_PREFIX, 0), DEFAULT_INIT_VAL_IS_0, DEFAULT_MODE));
                extraNames.Add(m_bits[i].Alias.CanonicalName);
            }
        }

        /// <summary>
        /// Deep copy used by CopyForUndo. The name and every bit are new objects, so renaming a bit
        /// alias on one register does not touch the other.
        /// </summary>
        public CyUdbControlReg(CyUdbControlReg src)
            : base(src)
        {
            m_name = new GarreTecName(src.m_name);
            m_componentName = src.m_componentName;
            m_bits = new CyVector<CyUdbControlBit>(src.BitCount);
            for (int i = 0; i < src.m_bits.Count; i++ )
                m_bits.Add(new CyUdbControlBit(src.m_bits[i]));
        }



        #region Push, Pull, PostDeserializeFixup, .
        /// <summary>
        /// Sends the name, then the bits, then PushComplete to the destination; in this class
        /// PushComplete does nothing.
        /// </summary>
        public void PushConfig(ICyUdbControlReg dst)
        {
            dst.SetInstName(InstName.CanonicalName);
            dst.SetAllBits(Bits, BitCount);
            dst.PushComplete();
        }

        /// <summary>
        /// SetInstName and SetAllBits each push to the shape already; the final PushConfig pushes
        /// once more with every value in place.
        /// </summary>
        public void PullConfig(ICyUdbControlReg src)
        {
            SetInstName(src.InstName.CanonicalName);
            SetAllBits(src.Bits, src.BitCount);
            PushConfig(Shape);
        }

        /// <summary>
        /// Brings the shape in line with the register state; the paste path calls it before the
        /// register is added to the model.
        /// </summary>
        internal void PostDeserializeFixup()
        {
            PushConfig(Shape);
        }
        #endregion

        public CyUdbControlRegShape Shape
        {
            // Null when the graphic shape is not a CyUdbControlRegShape.
            get { return GdeShape.Shape as CyUdbControlRegShape; }
        }

        public GarreTecName InstName
        {
            get { return m_name; }
        }

        /// <summary>
        /// Replaces m_name with a name built from the current one and the new string, then pushes
        /// to the shape.
        /// </summary>
        public void SetInstName(string name)
        {
            m_name = GarreTecName.CreateWithNewBaseName(m_name, name);
            OnDataChanged();
        }

        public void PushComplete()
        {
            
        }

        public override ICyUndoObj CopyForUndo()
        {
            return new CyUdbControlReg(this);
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            // The host must be the owning CyUdbModel; for any other host the as-cast yields null.
            CyUdbModel udb = host as CyUdbModel;
            udb.RemoveControlReg(this);
        }

        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            // The shape push and the registration in the model follow only a successful base
            // paste. On an error the result is returned and the register is not added.
            CyErr retVal = base._pasteIntoTarget(tgt, nameMap, type);
            if (retVal.IsOk)
            {
                PostDeserializeFixup();
                UdbModel.AddControlReg(this);
            }
            return retVal;
        }

        #region ICyUdbNamedEntity Members

        void ICyUdbNamedEntity.CreateLegalHdlNames(CyUdbModel model)
        {
            CyExtraNameProvider extraNames = new CyExtraNameProvider(model);
            // A missing or empty name first becomes the bare DEFAULT_NAME_PREFIX, which the
            // availability check below may then replace.
            if (null == InstName || string.IsNullOrEmpty(InstName.CanonicalName))
                SetInstName(DEFAULT_NAME_PREFIX);

            // A name the model does not accept is replaced by an available one with the same
            // prefix. That name is then reserved in extraNames so no bit alias can take it.
            if (!model.IsAvailableHdlName(InstName.CanonicalName))
            {
                SetInstName(model.GetAvailableHdlName(extraNames, CySsModel.GetPrefix(InstName.CanonicalName)));
                extraNames.Add(InstName.CanonicalName);
            }

            // A bit alias is reassigned only when it is missing, not available in the model or
            // already taken by a name chosen above.
            foreach (CyUdbControlBit controlBit in m_bits)
            {
                if (null == controlBit.Alias || string.IsNullOrEmpty(controlBit.Alias.CanonicalName) ||
                    model.IsAvailableHdlName(extraNames, controlBit.Alias.CanonicalName).IsNotOk)
                    controlBit.Alias = new GarreTecName(model.GetAvailableHdlName(extraNames, DEFAULT_BIT_PREFIX, 0));
                extraNames.Add(controlBit.Alias.CanonicalName);
            }
        }

        /// <summary>
        /// Yields the register name first, with false as the last argument, then each bit alias in
        /// index order with true.
        /// </summary>
        IEnumerable<CyUdbHdlName> ICyUdbNamedEntity.GetHdlNames() 
        {
            yield return new CyUdbHdlName(InstName, CyUdbNameSrc.CtrlReg, false); 
            
            foreach (CyUdbControlBit controlBit in m_bits)
                yield return new CyUdbHdlName(controlBit.Alias, CyUdbNameSrc.CtrlReg, true);
        }

        bool ICyUdbNamedEntity.IsSelected
        {
            get { return Shape.Selected; }
        }

        #endregion

        #region ICyUdbComponentItem Members

        public string ComponentName
        {
            get
            {
                return m_componentName;
            }
            set
            {
                m_componentName = value;
            }
        }

        /// <summary>
        /// Builds a new dictionary on each read. Each bit i adds Bit{i}Mode as the mode's numeric
        /// value. Each bit whose InitValueIs0 is false sets bit i of BitValue: with bits 0 and 2
        /// starting at 1, BitValue is 1 + 4 = 5, and with all eight starting at 1 it is 255.
        /// </summary>
        public Dictionary<string, string> Params
        {
            get
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Figure out the value of the control bits
                int bitValue = 0;
                for(int i = 0; i < m_bits.Count; ++i)
                {
                    CyUdbControlBit bit = m_bits[i];
                    parameters.Add("Bit" + i + "Mode", ((int)bit.Mode).ToString(CultureInfo.InvariantCulture));
                    if (!bit.InitValueIs0)
                        bitValue += (1 << i);
                }

                // ExtrReset and BusDisplay are always sent as 0. NumOutputs follows the actual bit
                // count, which is eight for a register built by the main constructor.
                parameters.Add("ExtrReset", "0");
                parameters.Add("BusDisplay", "0");
                parameters.Add("NumOutputs", BitCount.ToString(CultureInfo.InvariantCulture));
                parameters.Add("BitValue", bitValue.ToString(CultureInfo.InvariantCulture));
                return parameters;
            }
        }

        #endregion
    }
}
#pragma warning restore 1591

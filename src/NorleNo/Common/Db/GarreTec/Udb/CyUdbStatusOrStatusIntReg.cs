/*
 * Shared base for status registers with and without interrupt support. It holds the instance name,
 * component name, reset expression and bit list, and supplies name legalisation, HDL names, config
 * push and pull through ICyUdbCtrlStatReg, and the common Params. Subclasses provide the name
 * source, default prefix, bit cloning and the OnDataChanged hook, which the name and bit setters
 * call. Neither constructor here fills m_bits: the model constructor never assigns it, and the
 * copy constructor leaves it empty, so derived constructors must populate it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [Guid("B3555197-4318-40bf-8313-E9D217DE6F6C")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyUdbStatusOrStatusIntReg<TBit, TClass> :
        CyUdbItem<TClass>, 
        ICyUdbCtrlStatReg<TBit>, ICyUdbComponentItem
        where TBit : CyUdbStatusBit
        where TClass : CyUdbStatusOrStatusIntReg<TBit, TClass>
    {
        #region Serialized members
        protected GarreTecName m_name;
        protected string m_componentName;
        protected CyVector<TBit> m_bits;
        protected string m_resetExpression;

        [CyNonSerializable]
        protected string m_busWire;
        #endregion

        protected abstract CyUdbNameSrc NameSrc { get; }

        public abstract bool IsSelected { get; }
        public abstract string DefaultNamePrefix { get; }

        protected CyUdbStatusOrStatusIntReg(CyArchiver ar)
            : base(ar)
        { }

        protected CyUdbStatusOrStatusIntReg(CyUdbModel model, string name, IValleRixShape shape, string componentType)
            : base(shape, model)
        {
            // Takes a free shape name from the model, the model's latest component name for
            // componentType, and the default reset expression.
            ShapeName = model.GetAvailableShapeName();
            m_name = new GarreTecName(name);
            m_componentName = model.GetLatestComponentName(componentType);
            m_resetExpression = DEFAULT_EXPR;
        }

        protected CyUdbStatusOrStatusIntReg(CyUdbStatusOrStatusIntReg<TBit, TClass> src) : base(src)
        {
            // Copies the name, component name and reset expression.
            m_name = new GarreTecName(src.m_name);
            m_componentName = src.m_componentName;
            m_resetExpression = src.m_resetExpression;
            // Left empty so that derived copy constructors can add bits rebound to the new owner.
            m_bits = new CyVector<TBit>();
        }

        /// <summary>
        /// A Verilog-style literal for a one-bit zero, used as the default bit and reset
        /// expression.
        /// </summary>
        internal const string DEFAULT_EXPR = "1'b0";
        internal const bool DEFAULT_STICKY = true;

        protected abstract void OnDataChanged();
        protected abstract TBit CloneBit(TBit bit);

        public virtual IEnumerable<CyUdbHdlName> GetHdlNames()
        {
            yield return new CyUdbHdlName(InstName, NameSrc, false);
        }

        public virtual void CreateLegalHdlNames(CyUdbModel model)
        {
            // An empty name falls back to the subclass prefix, and that name is then checked for
            // availability like any other.
            if (string.IsNullOrEmpty(InstName.CanonicalName))
            {
                SetInstName(DefaultNamePrefix);
            }

            // When the base name is already taken, the model supplies an available HDL name built
            // from the prefix that CySsModel.GetPrefix returns.
            if (!model.IsAvailableHdlName(InstName.BaseName))
            {
                SetInstName(model.GetAvailableHdlName(CySsModel.GetPrefix(InstName.BaseName), 0));
            }
        }
        /// <summary>
        /// Sends the name, then the bits, then PushComplete, so the destination is told the push is
        /// finished only after all data has arrived.
        /// </summary>
        public virtual void PushConfig(ICyUdbCtrlStatReg<TBit> dst)
        {
            dst.SetInstName(InstName.CanonicalName);
            dst.SetAllBits(Bits, BitCount);
            dst.PushComplete();
        }

        /// <summary>
        /// SetInstName and SetAllBits each call OnDataChanged already, so one pull fires the hook
        /// three times.
        /// </summary>
        public virtual void PullConfig(ICyUdbCtrlStatReg<TBit> src)
        {
            SetInstName(src.InstName.CanonicalName);
            SetAllBits(src.Bits, src.BitCount);

            OnDataChanged();
        }

        #region ICyUdbCtrlStatReg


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

        public virtual Dictionary<string, string> Params
        {
            get
            {
                // A new dictionary is built on each call, so subclasses can add keys to it. For
                // example, eight sticky bits give Bit0Mode to Bit7Mode all "1" and NumInputs "8",
                // while non-sticky bits get "0".
                var paramValues = new Dictionary<string, string>();
                for (int i = 0; i < m_bits.Count; ++i)
                {
                    var mode = "Bit" + i + "Mode";
                    var paramStr = (m_bits[i].IsSticky ? 1 : 0).ToString(CultureInfo.InvariantCulture);
                    paramValues.Add(mode, paramStr);
                }
                paramValues.Add("BusDisplay", "0");
                paramValues.Add("NumInputs", m_bits.Count.ToString(CultureInfo.InvariantCulture));
                return paramValues;
            }
        }

        public TBit GetStatusBit(int index)
        {
            return m_bits[index];
        }

        public GarreTecName InstName
        {
            get { return m_name; }
        }

        /// <summary>
        /// Replaces only the base name of the existing name, then notifies the subclass through
        /// OnDataChanged.
        /// </summary>
        public void SetInstName(string name)
        {
            m_name = GarreTecName.CreateWithNewBaseName(m_name, name);
            OnDataChanged();
        }

        public int BitCount { get { return m_bits.Count; } }

        public IEnumerable<TBit> Bits
        {
            get { return m_bits; }
        }

        public void SetAllBits(IEnumerable<TBit> bits, int count)
        {
            // The current bits are discarded, and each incoming bit is cloned through CloneBit so
            // that the register owns its copies.
            m_bits.Clear();
            foreach (var bit in bits)
            {
                m_bits.Add(CloneBit(bit));
            }
            OnDataChanged();
        }

        /// <summary>
        /// Does nothing on the register itself; it only ends a push when the register is the
        /// destination.
        /// </summary>
        public void PushComplete()
        {
        }

        #endregion
    }
}

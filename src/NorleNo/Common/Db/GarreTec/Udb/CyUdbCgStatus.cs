using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Codegen-extended representation of UDB status bit within status/int registers.
    /// </summary>
    public class CyUdbCgStatusBit
    {
        /// <summary>
        /// The source bit configuration
        /// </summary>
        public CyUdbStatusBit Src { get; private set; }

        /// <summary>
        /// Set after construction; it must be assigned before WireDecls or Wires is read, or the
        /// declarations will carry a null name.
        /// </summary>
        internal GarreTecName WireName { get; set; }

        /// <summary>
        /// The output expression used to drive a wire
        /// associated with downstream logic.
        /// </summary>
        public ICyUdbExpr Output { get { return Src.Output; } }

        public CyUdbCgStatusBit(CyUdbStatusBit src)
        {
            Src = src;
        }
    }

    /// <summary>
    /// Codegen-extended configuration type for CyUdbStatusIntBit.
    /// </summary>
    public class CyUdbCgStatusIntBit : CyUdbCgStatusBit
    {
        public CyUdbCgStatusIntBit(CyUdbStatusIntBit src)
            : base(src)
        {
        }
    }

    /// <summary>
    /// Codegen-extended representation of either CyUdbStatusReg or CyUdbStatusIntReg.
    /// </summary>
    /// <typeparam name="TBit">The bit-type to extend.</typeparam>
    /// <typeparam name="TSrc">The source to extend.</typeparam>
    /// <remarks>
    /// Shares the code generation for both register types.
    /// </remarks>
    public abstract class CyUdbCgStatusOrStatusIntReg<TBit, TSrc> : CyUdbCodeGenComponentItem<TSrc>, ICyUdbSignalDecl
        where TBit : CyUdbCgStatusBit
        where TSrc : class, ICyUdbComponentItem, ICyDocLocCreator
    {
        /// <summary>
        /// Derived constructors replace this list with one of their own bit type after the base
        /// constructor runs.
        /// </summary>
        protected List<TBit> m_bits;

        /// <summary>
        /// Gets the count of status bits.
        /// </summary>
        public int BitCount { get { return m_bits.Count; } }

        /// <summary>
        /// Gets the i'th status bit, for integer i in [0, BitCount).
        /// </summary>
        /// <param name="ix">0-based index to retrieve.</param>
        public TBit GetStatusBit(int ix)
        {
            return m_bits[ix];
        }

        protected CyUdbCgStatusOrStatusIntReg(TSrc src, CyUdbModel model) : base(src, model)
        {
            m_bits = new List<TBit>();
        }

        /// <summary>
        /// Gets a enumeration over declared signals.
        /// </summary>
        /// <remarks>
        /// Mutating is undefined.
        /// </remarks>
        /// <returns>Reference to enumerable.</returns>
        public virtual IEnumerable<CyUdbDeclaredSignal> WireDecls
        {
            get
            {
                for (int ix = 0; ix < m_bits.Count; ix++)
                {
                    // The cast lets bit.Src be read as the base status-bit type.
                    var bit = (CyUdbCgStatusBit)m_bits[ix];
                    var interpolated = CyUdbExpr.Interpolate(bit.Src.Output, m_model).Value;
                    // An empty output expression is tied low so that every status wire is driven.
                    string expr = string.IsNullOrEmpty(interpolated) ? "1'b0" : interpolated;
                    yield return new CyUdbDeclaredSignal(bit.WireName, expr);
                }
            }
        }

        /// <summary>
        /// OVERRIDE Recovers net to bit mapping.
        /// </summary>
        public override Dictionary<string, GarreTecName> Wires { get {
            var bits = new Dictionary<string, GarreTecName>();
            bits.Add("clock", CyUdbModel.CLOCK_NAME);
            for (int i = 0; i < m_bits.Count; i++)
            {
                // Bit i maps to the port "status_i", in m_bits order.
                var name = "status_" + i;
                var item = m_bits[i];
                var alias = item.WireName;
                bits.Add(name, alias);
            }
            return bits;
        }}
    }

    /// <summary>
    /// Codegen reference for UDB status register.
    /// </summary>
    public class CyUdbCgStatusReg : CyUdbCgStatusOrStatusIntReg<CyUdbCgStatusBit, CyUdbStatusReg>
    {
        #region ctor

        public CyUdbCgStatusReg(CyUdbStatusReg src, CyUdbModel model)
            : base(src, model)
        {
            m_bits = new List<CyUdbCgStatusBit>();
            foreach (var item in src.Bits)
            {
                m_bits.Add(new CyUdbCgStatusBit(item));
            }
        }
        #endregion
    }

    /// <summary>
    /// Codegen reference for UDB status/int register.
    /// </summary>
    public class CyUdbCgStatusIntReg : CyUdbCgStatusOrStatusIntReg<CyUdbCgStatusIntBit, CyUdbStatusIntReg>
    {
        #region ctor

        public CyUdbCgStatusIntReg(CyUdbStatusIntReg src, CyUdbModel model)
            : base(src, model)
        {
            m_bits = new List<CyUdbCgStatusIntBit>();
            for (var i = 0; i < src.BitCount; ++i)
            {
                m_bits.Add(new CyUdbCgStatusIntBit(src.GetStatusBit(i)));
            }
        }


        /// <summary>
        /// OVERRIDE Implements ICyUdbSignalDecl.WireDecls
        /// </summary>
        public override IEnumerable<CyUdbDeclaredSignal> WireDecls
        {
            get
            {
                // Yields the base status-bit declarations through a helper, because this.WireDecls
                // inside the iterator would recurse without end.
                foreach (var declSig in AvoidStupidVSWarningWireDecls())
                { yield return declSig; }
                // The interrupt wire is declared last and undriven; the register drives it.
                yield return new CyUdbDeclaredSignal(m_src.InterruptAlias, null);
            }
        }

        /// <summary>
        /// Makes base.WireDecls available to enumerations in this class,
        /// rather than calling this.WireDecls (which results in an infinite loop).
        /// </summary>
        IEnumerable<CyUdbDeclaredSignal> AvoidStupidVSWarningWireDecls()
        {
            return base.WireDecls;
        }
        #endregion

        /// <summary>
        /// OVERRIDE Recovers net to bit mapping.
        /// </summary>
        public override Dictionary<string, GarreTecName> Wires { 
        get {
            // The base builds a fresh dictionary on each call, so adding "intr" here does not
            // affect other callers.
            var bits = base.Wires;
            bits.Add("intr", m_src.InterruptAlias);
            return bits;
        }}

    }
}

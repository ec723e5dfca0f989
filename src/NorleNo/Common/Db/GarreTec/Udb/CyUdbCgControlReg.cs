using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Internal representation of a UDB control register; configured for codegen.
    /// </summary>
    public class CyUdbCgControlReg : CyUdbCodeGenComponentItem<CyUdbControlReg>, ICyUdbSignalDecl
    {
        /// <summary>
        /// Wrap a CyUdbControlReg.
        /// </summary>
        /// <param name="src">a UDB that has been opened with <see cref="CyUdbProject.OpenUdb" />. Must not be null.</param>
        public CyUdbCgControlReg(CyUdbControlReg src, CyUdbModel model)
            : base(src, model)
        {
        }

        #region ICyUdbSignalDecl Members

        /// <summary>
        /// Implements ICyUdbSignalDecl.WireDecls
        /// </summary>
        /// <remarks>
        /// Declares a wire for the alias of each control register bit.
        /// </remarks>
        IEnumerable<CyUdbDeclaredSignal> ICyUdbSignalDecl.WireDecls 
        {
            // Declared with no driving expression, because the register itself drives these wires.
            get
            {
                foreach (var bit in m_src.Bits)
                {
                    yield return new CyUdbDeclaredSignal(bit.Alias, null);
                }
            }
        }

        #endregion

        /// <summary>
        /// OVERRIDE Recovers net to bit mapping.
        /// </summary>
        public override Dictionary<string, GarreTecName> Wires { get {
            // Keys are port names; "clock" always maps to the model clock.
            var bits = new Dictionary<string, GarreTecName>();
            bits.Add("clock", CyUdbModel.CLOCK_NAME);
            for (int i = 0; i < m_src.BitCount; i++)
            {
                // Bit i maps to the port "control_i", for example control_0 to the alias of bit 0.
                var name = "control_" + i;
                var alias = m_src.GetBit(i).Alias;
                bits.Add(name, alias);
            }
            return bits;
        }}
    }
}

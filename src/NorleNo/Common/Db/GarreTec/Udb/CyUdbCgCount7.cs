using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// UDB counter - internal representation.
    /// </summary>
    public class CyUdbCgCount7 : CyUdbCodeGenComponentItem<CyUdbCount7>,ICyUdbSignalDecl
    {
        /// <summary>
        /// The wire name carrying the counter's enable expression.
        /// </summary>
        protected internal GarreTecName EnWireName { get; set; }

        /// <summary>
        /// The wire name carrying the counter's load expression.
        /// </summary>
        protected internal GarreTecName LoadWireName { get; set; }

        /// <summary>
        /// The wire name carrying the counter's reset expression.
        /// </summary>
        protected internal GarreTecName ResetWireName { get; set; }

        /// <summary>
        /// The wire name carrying the counter's count value.
        /// </summary>
        protected internal GarreTecName CountWireName { get; set; }

        /// <summary>
        /// Wrap a CyUdbCount7.
        /// </summary>
        /// <param name="src">a UDB that has been opened with <see cref="CyUdbProject.OpenUdb" />. Must not be null.</param>
        public CyUdbCgCount7(CyUdbCount7 src, CyUdbModel model)
            : base(src, model)
        {
        }

        #region ICyUdbSignalDecl Members

        /// <summary>
        /// Implements ICyUdbSignalDecl.WireDecls
        /// </summary>
        IEnumerable<CyUdbDeclaredSignal> ICyUdbSignalDecl.WireDecls 
        { 
            get
            {
                // Enable, load and reset are driven from interpolated expressions; count and the
                // terminal-count alias are declared without a driver.
                var enExpr = CyUdbExpr.Interpolate(m_src.Enable, m_model).Value;
                yield return new CyUdbDeclaredSignal(EnWireName, enExpr);

                var loadExpr = CyUdbExpr.Interpolate(m_src.Load, m_model).Value;
                yield return new CyUdbDeclaredSignal(LoadWireName, loadExpr);

                var resetExpr = CyUdbExpr.Interpolate(m_src.Reset, m_model).Value;
                yield return new CyUdbDeclaredSignal(ResetWireName, resetExpr);

                yield return new CyUdbDeclaredSignal(CountWireName, null);
                yield return new CyUdbDeclaredSignal(m_src.TcAlias, null);
                yield break;
            }
        }
        #endregion
        /// <summary>
        /// OVERRIDE Recovers net to bit mapping.
        /// </summary>
        public override Dictionary<string, GarreTecName> Wires { get {
            // A fresh dictionary is built on each call, and it holds whatever wire names are
            // currently set, including null ones.
            return new Dictionary<string, GarreTecName>()
            {
                { "en", EnWireName },
                { "load", LoadWireName },
                { "clock", CyUdbModel.CLOCK_NAME },
                { "reset", ResetWireName },
                { "cnt[6:0]", CountWireName },
                { "tc", m_src.TcAlias }
            };
        }}

        /// <summary>
        /// Enumerate all the class members of type CyUdbExpr.
        /// </summary>
        public IEnumerable<CyUdbExpr> Exprs { get { return m_src.Exprs; } }
    }
}

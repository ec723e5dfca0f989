/*
 * Holds an expression string, the kind of source it came from, and a host that supplies its
 * document locations. A copy can be rebound to a new host while keeping the expression and source
 * kind. The static Interpolate helpers evaluate an expression string against a model's evaluation
 * context. They return either the interpolated text or the evaluator's error.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    [Guid("821F970E-08FA-4845-AC11-E2A544C3B541"), CyTypeMapper, CySerializable(Version = 1)]
    public class CyUdbExpr : ICyUdbExpr {

        /// <summary>
        /// The archive constructor leaves host, expression and source kind at their default values.
        /// </summary>
        protected CyUdbExpr(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
        }
        public CyUdbExpr(ICyDocLocCreator host, string expression, CyUdbNameSrc src) {
            this.m_host = host;
            this.m_expression = expression;
            this.m_src = src;
        }

        /// <summary>
        /// This copy shares the expression and source kind with src, but document locations now
        /// come from newHost.
        /// </summary>
        public CyUdbExpr(CyUdbExpr src, ICyDocLocCreator newHost) {
            this.m_host = newHost;
            this.m_expression = src.m_expression;
            this.m_src = src.m_src;
        }

        public string Expression { get { return this.m_expression; } protected set { this.m_expression = value; } }
        public CyUdbNameSrc Src { get { return this.m_src; } }
        public ICyDocLocCreator Host { get { return this.m_host; } }

        public static CyRsltOrErr<string> Interpolate(string expr, CyUdbModel model) {
            // A missing expression or model gives a successful empty string, not an error.
            if(expr == null || model == null) {
                return new CyRsltOrErr<string>(String.Empty);
            }
            var evaluator = CyExprEval.Create(model.Project.AggTypeMgr);
            var vars = model.EvalContext;
            // With no evaluation context, the expression text is returned unchanged as a success.
            if (vars == null) {
                return new CyRsltOrErr<string>(expr);
            }
            CyErr err;
            var result = evaluator.Interpolate(expr, vars, out err);
            // The interpolated text is used only when the evaluator reports Ok; otherwise its
            // error is carried in the result.
            return err.IsOk ? new CyRsltOrErr<string>(result) : new CyRsltOrErr<string>(err);
        }

        public static CyRsltOrErr<string> Interpolate(ICyUdbExpr expr, CyUdbModel model) {
            if(expr == null) {
                return new CyRsltOrErr<string>(String.Empty);
            }
            return Interpolate(expr.Expression, model);
        }

        public IEnumerable<CyDocLoc> CreateDocLocs() {
            // Document locations come from the host alone; the expression text plays no part.
            return this.m_host.CreateDocLocs();
        }

        readonly private ICyDocLocCreator m_host;
        private string m_expression;
        readonly private CyUdbNameSrc m_src;
    }
}

/*
 * Evaluates expressions against a small context whose $ names resolve to string items and whose
 * every function call returns twice its first argument, then checks results, error items,
 * backquote interpolation and the renaming and removal of enum types in a type manager. Failures
 * come back as items of the error type rather than as exceptions.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class ExprEvalTests
    {
        class Context : ICyExprContext
        {
            /// <summary>
            /// Values are held as strings, even the number; "$WIDTH * 2" giving "16" shows the
            /// evaluator converts it for arithmetic.
            /// </summary>
            readonly Dictionary<string, string> m_values = new Dictionary<string, string> { { "$WIDTH", "8" }, { "$NAME", "uart" } };

            public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx)
            {
                // The same context serves every lookup.
                newCtx = this;
                string value;
                // An unknown name returns null, which the evaluator turns into an error item, as
                // "$MISSING + 1" shows.
                if (false == m_values.TryGetValue(name, out value)) return null;
                CyExprItem item = new CyExprItem(typeMgr.StringType, value);
                item.SetValue(value);
                return item;
            }

            /// <summary>
            /// The function name is not checked, so any call, Twice included, doubles args[0]:
            /// Twice(21) gives 42.
            /// </summary>
            public CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
            {
                CyExprItem item = new CyExprItem(typeMgr.IntType, name);
                item.SetValue(args[0].GetValueAsInt() * 2);
                return item;
            }

            public string GetEnumName(string enumType, int enumValue) { return string.Empty; }
        }

        static CyExprItem Eval(string expr)
        {
            // Each evaluation gets a new type manager and context, so no test sees types made by
            // another.
            return CyExprEval.Create(new CyExprTypeMgr("test")).Evaluate(expr, new Context());
        }

        /// <summary>
        /// "." joins strings, a zero condition picks the else branch, and a boolean result prints
        /// as "true".
        /// </summary>
        [Theory]
        [InlineData("1 + 2 * 3", "7")]
        [InlineData("(1 + 2) * 3", "9")]
        [InlineData("0x10 >> 2", "4")]
        [InlineData("3 != 4 && !(2 > 3)", "true")]
        [InlineData("$WIDTH * 2", "16")]
        [InlineData("$NAME . \"_rx\"", "uart_rx")]
        [InlineData("Twice(21)", "42")]
        [InlineData("0 ? 1 : 2", "2")]
        public void EvaluatesExpressions(string expr, string expected)
        {
            CyExprItem item = Eval(expr);
            // The expression is the assertion's message, so a failing row names its input.
            Assert.False(item.ValueType.IsErrorType, expr);
            Assert.Equal(expected, item.GetValueAsString());
        }

        /// <summary>
        /// An empty expression is an error too.
        /// </summary>
        [Theory]
        [InlineData("1 +")]
        [InlineData("(1 + 2")]
        [InlineData("1 @ 2")]
        [InlineData("$MISSING + 1")]
        [InlineData("")]
        public void ReportsErrorsAsErrorItems(string expr)
        {
            CyExprItem item = Eval(expr);
            Assert.True(item.ValueType.IsErrorType, expr);
            Assert.True(item.GetValueAsError().IsNotOk);
        }

        [Fact]
        public void InterpolatesBackquotedParts()
        {
            ICyExprEval eval = CyExprEval.Create(new CyExprTypeMgr("test"));
            CyErr err;
            // Each `=...` part is evaluated and spliced in: $WIDTH - 1 is 8 - 1, giving 7.
            Assert.Equal("uart_rx[7:0]", eval.Interpolate("`=$NAME`_rx[`=$WIDTH - 1`:0]", new Context(), out err));
            Assert.True(err.IsOk);

            // When a part fails, the text comes back unchanged and err reports the failure.
            Assert.Equal("x `=$NOPE` y", eval.Interpolate("x `=$NOPE` y", new Context(), out err));
            Assert.True(err.IsNotOk);
        }

        [Fact]
        public void InstanceIsAssignableNameGivesABool()
        {
            CyExprTypeMgr mgr = new CyExprTypeMgr("test");
            CyExprItem name = new CyExprItem(mgr.StringType, "name");
            // The name starts with a digit; the instance link answers IsAssignableName with a bool
            // item holding false.
            name.SetValue("1bad");

            CyExprItem ok = new CyInstLink(new CyInst("Comp", string.Empty), new CyParamSet()).CallFunction("IsAssignableName", mgr, name);
            Assert.True(ok.ValueType.IsBoolType);
            Assert.False(ok.GetValueAsBool());
        }

        [Fact]
        public void RenamedEnumTypeGoesUnderItsNewName()
        {
            CyExprTypeMgr mgr = new CyExprTypeMgr("test");
            CyExprTypeEnum a, b;
            mgr.CreateEnumType("ModeA", out a);
            mgr.CreateEnumType("ModeB", out b);

            // Renaming onto a name already in use is refused and leaves b under its old name.
            Assert.True(mgr.ReplaceTypeName(b, "ModeA").IsNotOk);
            Assert.Same(b, mgr.GetExprType("ModeB"));

            // After a successful rename, removing the type also drops its new name.
            Assert.True(mgr.ReplaceTypeName(a, "ModeX").IsOk);
            mgr.RemoveType(a);
            Assert.False(mgr.IsKnownTypeName("ModeX"));

            mgr.ReplaceTypeName(b, "ModeY");
            // ClearNonBuiltinTypes removes a renamed enum type as well.
            mgr.ClearNonBuiltinTypes();
            Assert.False(mgr.IsKnownTypeName("ModeY"));
        }
    }
}

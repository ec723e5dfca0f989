/*
 * Defines the expression tree for a Verilog netlist: constants, whole or ranged signal references,
 * concatenations, and unary and binary operators. It also defines the port connections and specify
 * delay entries that carry these expressions. Every expression supports Substitute, which replaces
 * signal references by name with known expressions, and TakeSlice, which extracts a range. A
 * ranged reference substitutes by slicing its replacement, so known values reach sliced uses too.
 * Binary AND/OR fold constants during substitution, and one-bit constants are shared singletons
 * compared by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    public class CyVerilogPortConnection
    {
        /// <summary>
        /// The only member settable after construction; Port and Expression stay fixed.
        /// </summary>
        public CyVerilogModuleInst Instance { get; set; }

        public string Port { get; private set; }
        public ICyVerilogExpr Expression { get; private set; }

        public CyVerilogPortConnection(string port, ICyVerilogExpr expression)
        {
            Port = port;
            Expression = expression;
        }

        /// <summary>
        /// A null Port prints as the bare expression, otherwise as named-port syntax, e.g. .a(x).
        /// </summary>
        public override string ToString()
        {
            if (Port == null)
            {
                return Expression.ToString();
            }

            return string.Format(".{0}({1})",
                Port, Expression);
        }
    }

    /// <summary>
    /// Holds its elements in order, and its width is the sum of their widths.
    /// </summary>
    public class CyVerilogExprConcat : ICyVerilogExpr
    {
        public ICyVerilogExpr[] Expression;
        /// <summary>
        /// Computed on the first read of Width and then cached, so it reflects Expression as it was
        /// at that time.
        /// </summary>
        private readonly Lazy<uint> m_width;

        public CyVerilogExprConcat(ICyVerilogExpr[] expr)
        {
            Expression = expr;
            m_width = new Lazy<uint>(GetWidth);
        }

        /// <summary>
        /// Returns a new concatenation of each element's substitution and leaves this instance as
        /// it was.
        /// </summary>
        public ICyVerilogExpr Substitute(IDictionary<string, ICyVerilogExpr> exprValues)
        {
            var expr = new ICyVerilogExpr[Expression.Length];
            for (int i = 0; i < Expression.Length; ++i)
            {
                expr[i] = Expression[i].Substitute(
                    exprValues);
            }

            return new CyVerilogExprConcat(expr);
        }

        /// <summary>
        /// Indexes elements of Expression, not bits, and walks from first toward second, so the
        /// result keeps that order. Example: on four elements, TakeSlice(3, 1) gives {E3, E2, E1}
        /// and TakeSlice(0, 2) gives {E0, E1, E2}. An empty concatenation returns itself, and equal
        /// bounds return the bare element.
        /// </summary>
        public ICyVerilogExpr TakeSlice(uint first, uint second)
        {
            if (Expression.Length == 0)
            {
                return this;
            }

            if (first >= Expression.Length)
            {
                throw new ArgumentOutOfRangeException("first");
            }
            if (second >= Expression.Length)
            {
                throw new ArgumentOutOfRangeException("second");
            }

            if (first == second)
            {
                return Expression[first];
            }

            // Widening to long before subtracting keeps first - second from wrapping when second
            // is larger.
            uint width = (uint)Math.Abs((long)first - second) + 1;
            ICyVerilogExpr[] expr = new ICyVerilogExpr[width];

            bool reverseDir = first < second;
            int dir = reverseDir ? +1 : -1;
            for (int i = 0; i < width; ++i)
            {
                int ndx = (int)first + (dir * i);
                expr[i] = Expression[ndx];
            }

            return new CyVerilogExprConcat(expr);
        }

        public uint Width
        {
            get { return m_width.Value; }
        }

        private uint GetWidth()
        {
            uint width = 0;
            for (int i = 0; i < Expression.Length; ++i)
            {
                width += Expression[i].Width;
            }
            return width;
        }

        public override string ToString()
        {
            // Prints as {e0, e1}; the cast makes string.Join use its object[] overload, which
            // calls each element's ToString.
            return "{" + string.Join(", ", (object[])Expression) + "}";
        }


        /// <summary>
        /// Strips concatenations one bit wide, recursively, so {{1'b1}} and 1'b1 both reach
        /// CyVerilogPrimitiveGateInst's constant tests as the constant. Any other expression is
        /// returned as it is.
        /// </summary>
        public static ICyVerilogExpr TryUnpackSingleConcat(ICyVerilogExpr expr)
        {
            var concatExpr = expr as CyVerilogExprConcat;
            if (concatExpr != null && concatExpr.Width == 1)
            {
                return TryUnpackSingleConcat(concatExpr.Expression[0]);
            }
            return expr;
        }
    }

    /// <summary>
    /// The constructor is private, so every one-bit instance is Zero or One, and equality compares
    /// Value.
    /// </summary>
    public class CyVerilogExprConst : ICyVerilogExpr
    {
        public static readonly CyVerilogExprConst Zero =
            new CyVerilogExprConst(new CyVerilogInt(1, 0));
        public static readonly CyVerilogExprConst One =
            new CyVerilogExprConst(new CyVerilogInt(1, 1));

        public CyVerilogInt Value { get; private set; }

        public uint IntValue
        {
            get { return Value.Value; }
        }

        public uint Width
        {
            get { return Value.Width; }
        }

        private CyVerilogExprConst(CyVerilogInt value)
        {
            Value = value;
        }

        /// <summary>
        /// A one-bit value maps to Zero when it is 0 and to One for any other value, while wider
        /// values get a new instance.
        /// </summary>
        public static CyVerilogExprConst Create(CyVerilogInt value)
        {
            if (value.Width == 1)
            {
                if (value.Value == 0)
                {
                    return Zero;
                }
                return One;
            }
            return new CyVerilogExprConst(value);
        }

        public static CyVerilogExprConst Create(bool value)
        {
            if (!value)
            {
                return Zero;
            }
            return One;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public ICyVerilogExpr Substitute(IDictionary<string, ICyVerilogExpr> exprValues)
        {
            // Always just return the expression anyways
            return this;
        }

        /// <summary>
        /// Bit indices count from 0 within Width, and the bit at first lands in bit 0 of the
        /// result. Example: IntValue 0b1101 with TakeSlice(3, 1) reads bits 3, 2, 1 as 1, 1, 0 into
        /// result bits 0, 1, 2, giving the 3-bit value 3.
        /// </summary>
        public ICyVerilogExpr TakeSlice(uint first, uint second)
        {
            if (first >= Width)
            {
                throw new ArgumentOutOfRangeException("first");
            }
            if (second >= Width)
            {
                throw new ArgumentOutOfRangeException("second");
            }

            uint width = (uint)Math.Abs((long)first - second) + 1;
            uint value = 0;

            bool reverseDir = first < second;
            int dir = reverseDir ? +1 : -1;
            for (int i = 0; i < width; ++i)
            {
                int ndx = (int)first + (dir * i);
                uint bitMask = ((uint)1) << ndx;
                uint thisBit = IntValue & bitMask;
                if (thisBit != 0)
                {
                    value = value | ((uint)1 << i);
                }
            }

            // Going through Create keeps one-bit slices as the shared Zero or One.
            return Create(new CyVerilogInt(width, value));
        }

        public override bool Equals(object obj)
        {
            var that = obj as CyVerilogExprConst;
            return that != null && Value.Equals(that.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }

    /// <summary>
    /// A named signal reference; a null Range means the bare name and counts as one bit wide.
    /// </summary>
    public class CyVerilogExprSlice : ICyVerilogExpr
    {
        public string Identifier { get; private set; }
        public Tuple<uint, uint> Range { get; private set; }

        public CyVerilogExprSlice(string identifier, Tuple<uint, uint> range)
        {
            Identifier = identifier;
            Range = range;
        }

        public override string ToString()
        {
            return CyVerilogSignal.GenerateNameRange(Identifier, Range);
        }

        /// <summary>
        /// Replaces a known identifier with its value, sliced to this Range when there is one, and
        /// returns this instance for unknown identifiers. Example: with x mapped to 4'b1100, x[3:2]
        /// becomes TakeSlice(3, 2) of that constant, the 2-bit value 3.
        /// </summary>
        public ICyVerilogExpr Substitute(IDictionary<string, ICyVerilogExpr> exprValues)
        {
            ICyVerilogExpr expr;
            if (exprValues.TryGetValue(Identifier, out expr))
            {
                if (Range != null)
                {
                    expr = expr.TakeSlice(Range.Item1, Range.Item2);
                }
            }
            else
            {
                expr = this;
            }
            return expr;
        }

        /// <summary>
        /// The bounds are offsets from Range.Item1 that step in this range's direction. Example: on
        /// x[7:0], TakeSlice(2, 0) gives x[5:7], and on x[0:7] it gives x[2:0]. A result above the
        /// larger bound throws; a negative one wraps to a large unsigned value and throws for the
        /// same reason.
        /// </summary>
        public ICyVerilogExpr TakeSlice(uint first, uint second)
        {
            if (Range == null)
            {
                return new CyVerilogExprSlice(Identifier, Tuple.Create(first, second));
            }

            bool thisForwards = Range.Item1 <= Range.Item2;
            int dir = thisForwards ? +1 : -1;

            uint newFirst = (uint)(Range.Item1 + (dir * first));
            uint newSecond = (uint)(Range.Item1 + (dir * second));
            uint thisMax = Math.Max(Range.Item1, Range.Item2);

            if (newFirst > thisMax ||
                newSecond > thisMax ||
                newFirst < 0 ||
                newSecond < 0)
            {
                throw new ArgumentException(string.Format("Slice [{0}:{1}] out of range for [{2}:{3}]",
                    first, second, Range.Item1, Range.Item2));
            }
            return new CyVerilogExprSlice(Identifier, Tuple.Create(newFirst, newSecond));
        }

        public uint Width
        {
            get
            {
                if (Range != null)
                {
                    return (uint)Math.Abs((long)Range.Item1 - Range.Item2) + 1;
                }
                return 1;
            }
        }

        /// <summary>
        /// Tuple equality compares both bounds by value, and object.Equals treats two null ranges
        /// as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var that = obj as CyVerilogExprSlice;
            return that != null &&
                Identifier == that.Identifier &&
                object.Equals(Range, that.Range);
        }

        public override int GetHashCode()
        {
            return Identifier.GetHashCode() ^
                (Range != null ? Range.GetHashCode() : 0);
        }
    }

    /// <summary>
    /// Slicing and substitution are pushed into the operand and the operator is kept; Width is the
    /// operand's width.
    /// </summary>
    public class CyVerilogUnaryExpr : ICyVerilogExpr
    {
        public readonly CyVerilogUnaryOperator Operator;
        public readonly ICyVerilogExpr Expr;

        public CyVerilogUnaryExpr(CyVerilogUnaryOperator op, ICyVerilogExpr expr)
        {
            Operator = op;
            Expr = expr;
        }

        public ICyVerilogExpr Substitute(IDictionary<string, ICyVerilogExpr> exprValues)
        {
            return new CyVerilogUnaryExpr(Operator, Expr.Substitute(exprValues));
        }

        public ICyVerilogExpr TakeSlice(uint first, uint second)
        {
            return new CyVerilogUnaryExpr(Operator, Expr.TakeSlice(first, second));
        }

        public uint Width
        {
            get { return Expr.Width; }
        }

        public override bool Equals(object obj)
        {
            var that = obj as CyVerilogUnaryExpr;
            return that != null && 
                Operator == that.Operator && 
                Expr.Equals(that.Expr);
        }

        public override int GetHashCode()
        {
            return Operator.GetHashCode() ^ Expr.GetHashCode();
        }
    }

    public class CyVerilogBinaryExpr : ICyVerilogExpr
    {
        public readonly CyVerilogBinaryOperator Operator;
        public readonly ICyVerilogExpr Expr1;
        public readonly ICyVerilogExpr Expr2;

        public CyVerilogBinaryExpr(ICyVerilogExpr expr1, CyVerilogBinaryOperator op, ICyVerilogExpr expr2)
        {
            Expr1 = expr1;
            Operator = op;
            Expr2 = expr2;
        }

        /// <summary>
        /// Simplifies with constants: AND with 0 gives 0, and AND with all ones gives the other
        /// side. OR with all ones gives the constant, and OR with 0 gives the other side. Other
        /// constants and operators are rebuilt without folding.
        /// </summary>
        public ICyVerilogExpr Substitute(IDictionary<string, ICyVerilogExpr> exprValues)
        {
            // Folding tests the substituted operands, so a signal that substitution turned into a
            // constant can fold away.
            ICyVerilogExpr substExpr1 = Expr1.Substitute(exprValues);
            ICyVerilogExpr substExpr2 = Expr2.Substitute(exprValues);

            CyVerilogExprConst constExpr1 = substExpr1 as CyVerilogExprConst;
            CyVerilogExprConst constExpr2 = substExpr2 as CyVerilogExprConst;
            switch (Operator)
            {
                case CyVerilogBinaryOperator.BITWISE_AND:
                    if (constExpr1 != null)
                    {
                        if (IsAllOnes(constExpr1))
                        {
                            return substExpr2;
                        }
                        else if (constExpr1.IntValue == 0)
                        {
                            return constExpr1;
                        }
                    }
                    else if (constExpr2 != null)
                    {
                        if (IsAllOnes(constExpr2))
                        {
                            return substExpr1;
                        }
                        else if (constExpr2.IntValue == 0)
                        {
                            return constExpr2;
                        }
                    }
                    break;

                case CyVerilogBinaryOperator.BITWISE_OR:
                    if (constExpr1 != null)
                    {
                        // Only 0 and all ones fold; a multi-bit constant such as 2'b10 is kept
                        // in a rebuilt expression.
                        if (constExpr1.IntValue == 0)
                        {
                            return substExpr2;
                        }
                        else if (IsAllOnes(constExpr1))
                        {
                            return constExpr1;
                        }
                    }
                    else if (constExpr2 != null)
                    {
                        if (constExpr2.IntValue == 0)
                        {
                            return substExpr1;
                        }
                        else if (IsAllOnes(constExpr2))
                        {
                            return constExpr2;
                        }
                    }
                    break;
            }

            return new CyVerilogBinaryExpr(substExpr1, Operator, substExpr2);
        }

        private static bool IsAllOnes(CyVerilogExprConst constExpr)
        {
            // Masks to Width bits. A width of 32 or more uses uint.MaxValue, because C# masks
            // shift counts to 5 bits and 1 << 32 would give 1. Example: width 3 gives mask 7, so
            // 3'b111 counts as all ones and 3'b101 does not.
            uint mask = constExpr.Width >= 32 ? uint.MaxValue : (((uint)1 << (int)constExpr.Width) - 1);
            return (constExpr.IntValue & mask) == mask;
        }

        /// <summary>
        /// Both operands are sliced with the same bounds.
        /// </summary>
        public ICyVerilogExpr TakeSlice(uint first, uint second)
        {
            ICyVerilogExpr sliceExpr1 = Expr1.TakeSlice(first, second);
            ICyVerilogExpr sliceExpr2 = Expr2.TakeSlice(first, second);
            return new CyVerilogBinaryExpr(sliceExpr1, Operator, sliceExpr2);
        }

        public uint Width
        {
            // Follows the wider operand.
            get { return Math.Max(Expr1.Width, Expr2.Width); }
        }

        public override bool Equals(object obj)
        {
            var that = obj as CyVerilogBinaryExpr;
            return that != null &&
                Operator == that.Operator &&
                Expr1.Equals(that.Expr1) &&
                Expr2.Equals(that.Expr2);
        }

        public override int GetHashCode()
        {
            return Operator.GetHashCode() ^
                Expr1.GetHashCode() ^ Expr2.GetHashCode();
        }
    }

    /// <summary>
    /// Path delay entry from Input to Output; RiseFall.Item1 holds the rise value and Item2 the
    /// fall value.
    /// </summary>
    public class CyVerilogSpecify
    {
        public readonly bool IsPlus;
        public readonly string Input;
        public readonly string Output;

        public readonly Tuple<CyVerilogInt, CyVerilogInt> RiseFall;

        public CyVerilogSpecify(string input, string output, bool isPlus,
            CyVerilogInt rise, CyVerilogInt fall)
        {
            Input = input;
            Output = output;
            IsPlus = isPlus;
            RiseFall = Tuple.Create(rise, fall);
        }
    }

    /// <summary>
    /// A specify entry that also carries a condition expression. The second constructor copies
    /// every field of an existing entry and adds the condition.
    /// </summary>
    public class CyVerilogConditionalSpecify : CyVerilogSpecify
    {
        public readonly ICyVerilogExpr Expression;

        public CyVerilogConditionalSpecify(
            string input, string output, bool isPlus,
            CyVerilogInt rise, CyVerilogInt fall, ICyVerilogExpr expr)
            : base(input, output, isPlus, rise, fall)
        {
            Expression = expr;
        }

        public CyVerilogConditionalSpecify(CyVerilogSpecify specify, ICyVerilogExpr expr)
            : this(specify.Input, specify.Output, specify.IsPlus,
                specify.RiseFall.Item1, specify.RiseFall.Item2, expr)
        {
        }
    }
}

/*
 * Holds one term of an expression: its source text, the type it was declared with, and, once
 * evaluated, a value paired with the type that value currently has. Most writes go through Morph,
 * which passes the value through the target type's ConvertValue. Values leave through the
 * GetValueAs methods, which return the stored value directly when its kind already matches and
 * otherwise convert it with the type manager reached from the declared type. Each operator method
 * changes the left-hand item in place so that it becomes the result, and leaves the other operand
 * unchanged; numeric operators choose a float, unsigned or signed path in DispatchOp. Errors are
 * ordinary values of the error type: an item that already holds one ignores later operations, and
 * an operand that holds one is copied into the left item.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The debugger shows the same text that ToString builds, so the value part appears there only
    /// once IsEvaluated is set.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class CyExprItem
    {
        /// <summary>
        /// The type the term was declared with. SetValue converts non-error values to this type,
        /// and TypeMgr is reached through it.
        /// </summary>
        private CyExprType m_exprType;
        private string m_expr;
        /// <summary>
        /// The type of the value held now, which can differ from m_exprType. Comparisons turn it
        /// into the bool type, failures turn it into the error type, and Cast or Morph turn it into
        /// whatever type they are given.
        /// </summary>
        private CyExprType m_valueType;
        /// <summary>
        /// The held value. Whenever it is written through Morph, m_valueType's ConvertValue has
        /// already converted it.
        /// </summary>
        private object m_value;
        /// <summary>
        /// Only SetValue sets this flag, and only the Expression setter and ForceReevaluate clear
        /// it. Clearing it leaves m_value and m_valueType as they were.
        /// </summary>
        private bool m_isEvaluated;
        private bool m_useInterpolation;

        /// <summary>
        /// The two-argument constructor runs first, then this sets the flag, which otherwise keeps
        /// its default of false.
        /// </summary>
        public CyExprItem(CyExprType type, string expression, bool useInterpolation)
            : this(type, expression)
        {
            m_useInterpolation = useInterpolation;
        }

        public CyExprItem(CyExprType type, string expression)
        {
            m_exprType = type;
            m_expr = expression;
            // ValueType stays null until SetValue or Morph runs. The getters, operators and
            // IsFloatLikeString all read ValueType, so one of those two must be called first.
            m_valueType = null;
            m_value = null;
            m_isEvaluated = false;
        }

        public string Expression
        {
            get
            {
                return m_expr;
            }
            set
            {
                // Changing the text marks the item unevaluated so that a caller evaluates it
                // again. The old value and value type stay in place until the next SetValue.
                m_isEvaluated = false;
                m_expr = value;
            }
        }

        public bool IsEvaluated
        {
            get
            {
                return m_isEvaluated;
            }
        }

        public bool UseInterpolation
        {
            get { return m_useInterpolation; }
        }

        /// <summary>
        /// Has the same effect on state as assigning Expression, but keeps the current text.
        /// </summary>
        public void ForceReevaluate()
        {
            m_isEvaluated = false;
        }
        public CyExprType ExprType
        {
            get
            {
                return m_exprType;
            }
        }

        public CyExprType ValueType
        {
            get
            {
                return m_valueType;
            }
        }

        /// <summary>
        /// The type manager comes from the declared type, not from the value type, so it stays the
        /// same however often the item is morphed.
        /// </summary>
        public CyExprTypeMgr TypeMgr
        {
            get
            {
                return ExprType.TypeMgr;
            }
        }

        /// <summary>
        /// True only when the held value is a string that CyExprType.GetStringType classifies as
        /// FLOAT. DispatchOp uses this to send such strings through FloatOp even when their type is
        /// the string type.
        /// </summary>
        private bool IsFloatLikeString
        {
            get
            {
                if (ValueType.IsStringType)
                {
                    // if there's no symbol table, we still need
                    // to compare floating point literals.
                    // e.g. (3.0 == 3) both sides get evaluated, so no symbol
                    // table is required.
                    CyExprStringType strType = CyExprType.GetStringType((string)m_value);
                    if (strType == CyExprStringType.FLOAT)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Every GetValueAs method has the same shape. When the held value's kind already matches,
        /// the value is unboxed directly; otherwise the matching type from the type manager
        /// converts it. For example, a bool value true comes back as is, while an int value goes
        /// through BoolType.ConvertValue.
        /// </summary>
        public bool GetValueAsBool()
        {
            if (ValueType.Kind == CyExprKind.BOOL)
            {
                return (bool)m_value;
            }
            else
            {
                return (bool)TypeMgr.BoolType.ConvertValue(m_value);
            }
        }

        /// <summary>
        /// Returns null unless the item is evaluated, does not hold an error, and enumType is
        /// either null or an enum type. With a null enumType, only a value already of ENUM kind is
        /// returned, and anything else gives null. When an enum type is given, the value is always
        /// passed through that type's ConvertValue.
        /// </summary>
        public CyExprEnumValue GetValueAsEnum(CyExprType enumType)
        {
            if (IsEvaluated && ValueType.IsErrorType == false && (enumType == null || enumType.IsEnumType))
            {
                if (ValueType.Kind == CyExprKind.ENUM && enumType == null)
                {
                    return (CyExprEnumValue)m_value;
                }
                else if (enumType != null)
                {
                    return (CyExprEnumValue)enumType.ConvertValue(m_value);
                }
            }
            return null;
        }

        /// <summary>
        /// A non-error value is converted through ErrorType.ConvertValue, so the caller gets
        /// whatever that conversion yields rather than null.
        /// </summary>
        public CyErr GetValueAsError()
        {
            if (ValueType.IsErrorType)
            {
                return (CyErr)m_value;
            }
            else
            {
                return (CyErr)TypeMgr.ErrorType.ConvertValue(m_value);
            }
        }

        public double GetValueAsFloat()
        {
            if (ValueType.Kind == CyExprKind.FLOAT)
            {
                return (double)m_value;
            }
            else
            {
                return (double)TypeMgr.FloatType.ConvertValue(m_value);
            }
        }

        /// <summary>
        /// INT and INT32 are separate kinds here. They are converted through IntType and Int32Type
        /// respectively, although both getters return int.
        /// </summary>
        public int GetValueAsInt()
        {
            if (ValueType.Kind == CyExprKind.INT)
            {
                return (int)m_value;
            }
            else
            {
                return (int)TypeMgr.IntType.ConvertValue(m_value);
            }
        }

        public int GetValueAsInt32()
        {
            if (ValueType.Kind == CyExprKind.INT32)
            {
                return (int)m_value;
            }
            else
            {
                return (int)TypeMgr.Int32Type.ConvertValue(m_value);
            }
        }

        public uint GetValueAsUInt32()
        {
            if (ValueType.Kind == CyExprKind.UINT32)
            {
                return (uint)m_value;
            }
            else
            {
                return (uint)TypeMgr.UInt32Type.ConvertValue(m_value);
            }
        }

        public sbyte GetValueAsInt8()
        {
            if (ValueType.Kind == CyExprKind.INT8)
            {
                return (sbyte)m_value;
            }
            else
            {
                return (sbyte)TypeMgr.Int8Type.ConvertValue(m_value);
            }
        }

        public byte GetValueAsUInt8()
        {
            if (ValueType.Kind == CyExprKind.UINT8)
            {
                return (byte)m_value;
            }
            else
            {
                return (byte)TypeMgr.UInt8Type.ConvertValue(m_value);
            }
        }

        public short GetValueAsInt16()
        {
            if (ValueType.Kind == CyExprKind.INT16)
            {
                return (short)m_value;
            }
            else
            {
                return (short)TypeMgr.Int16Type.ConvertValue(m_value);
            }
        }

        public ushort GetValueAsUInt16()
        {
            if (ValueType.Kind == CyExprKind.UINT16)
            {
                return (ushort)m_value;
            }
            else
            {
                return (ushort)TypeMgr.UInt16Type.ConvertValue(m_value);
            }
        }

        /// <summary>
        /// Returns the stored object without conversion. It is null until a value has been set.
        /// </summary>
        public object GetValueAsObject()
        {
            return m_value;
        }

        /// <summary>
        /// A null value skips the fast path even when the kind is STRING, and
        /// StringType.ConvertValue decides what null becomes.
        /// </summary>
        public string GetValueAsString()
        {
            if (m_value != null && ValueType.Kind == CyExprKind.STRING)
            {
                return (string)m_value;
            }
            return (string)TypeMgr.StringType.ConvertValue(m_value);
        }

        // The given value should always be an object or a string.
        public void SetValue(object o)
        {
            // The flag is set before the value is stored, so an item holding an error still counts
            // as evaluated. A CyErr keeps the error type; any other value is converted to the
            // declared type, not to the current value type.
            m_isEvaluated = true;
            if (o is CyErr)
            {
                // The type of the value is the error type
                Morph(TypeMgr.ErrorType, o);
            }
            else
            {
                Morph(m_exprType, o);
            }
        }

        public void Morph(CyExprType type, object o)
        {
            // The value type is replaced first, and the value is then converted by that new type,
            // so the pair always matches after this call. SetValue, Cast, QMarkColon and the three
            // numeric paths all write through here.
            m_valueType = type;
            m_value = m_valueType.ConvertValue(o);
        }

        public void Cast(CyExprType type)
        {
            // An error value is left untouched instead of being converted, so an error survives
            // any cast.
            if (ValueType.IsErrorType == false)
            {
                Morph(type, m_value);
            }
        }

        /// <summary>
        /// Operation codes shared by IntOp, UIntOp and FloatOp. NEG and COMP are unary and are
        /// dispatched with a null other, which leaves the second operand at zero.
        /// </summary>
        private enum CyIntFloatOps
        {
            ADD, SUB, MULT, DIV, MOD, NEG,
            EQ, NE, GT, LT, GE, LE,
            LSH, RSH, XOR, OR, AND, COMP
        }

        /// <summary>
        /// The signed path. Both operands are converted to 32-bit ints through Int32Type whatever
        /// their kind, so arithmetic and bitwise results come back typed as Int32Type, even for two
        /// INT items, while comparisons give BoolType.
        /// </summary>
        private void IntOp(CyIntFloatOps op, CyExprItem other)
        {
            CyExprType type = null;
            // An error already held here wins over any error in other and over the operation
            // itself.
            if (ValueType.IsErrorType)
            {
                return;
            }

            // An error in the right operand becomes the result; for example, 3 plus an error
            // leaves this item holding that error.
            if (other != null && other.ValueType.IsErrorType)
            {
                Morph(other.ValueType, other.GetValueAsObject());
                return;
            }

            int val1 = (int)TypeMgr.Int32Type.ConvertValue(m_value);
            int val2 = 0;
            object result = null;

            if (other != null)
            {
                val2 = (int)TypeMgr.Int32Type.ConvertValue(other.m_value);
            }

            // Under C#'s default unchecked arithmetic, ADD, SUB and MULT wrap around: int.MaxValue
            // + 1 gives int.MinValue, and 65536 * 65536 gives 0.
            switch (op)
            {
                case CyIntFloatOps.ADD:
                    type = TypeMgr.Int32Type;
                    result = val1 + val2;
                    break;
                case CyIntFloatOps.SUB:
                    type = TypeMgr.Int32Type;
                    result = val1 - val2;
                    break;
                case CyIntFloatOps.MULT:
                    type = TypeMgr.Int32Type;
                    result = val1 * val2;
                    break;
                case CyIntFloatOps.DIV:
                    // Returns straight after storing the error, so the final Morph is skipped on
                    // this path.
                    if (val2 == 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Divide by zero"));
                        return;
                    }
                    else
                    {
                        type = TypeMgr.Int32Type;
                        // Truncates toward zero: 7 / 2 gives 3 and -7 / 2 gives -3.
                        // A divisor of -1 is negated instead, so int.MinValue / -1 wraps like ADD.
                        result = (val2 == -1) ? unchecked(-val1) : val1 / val2;
                    }
                    break;
                case CyIntFloatOps.MOD:
                    if (val2 == 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Divide by zero"));
                        return;
                    }
                    else
                    {
                        type = TypeMgr.Int32Type;
                        // Any value modulo -1 is 0. Answering it directly keeps int.MinValue % -1
                        // away from the .NET remainder operation, which throws OverflowException
                        // for that pair. In other cases the sign follows the dividend: -7 % 3
                        // gives -1.
                        result = (val2 == -1) ? 0 : val1 % val2;
                    }
                    break;

                case CyIntFloatOps.NEG:
                    type = TypeMgr.Int32Type;
                    result = -val1;
                    break;

                // Comparisons work on the converted ints and store a bool typed BoolType, so the
                // item stops being numeric: 3 < 5 leaves it holding true.
                case CyIntFloatOps.EQ:
                    type = TypeMgr.BoolType;
                    result = val1 == val2;
                    break;
                case CyIntFloatOps.NE:
                    type = TypeMgr.BoolType;
                    result = val1 != val2;
                    break;
                case CyIntFloatOps.GT:
                    type = TypeMgr.BoolType;
                    result = val1 > val2;
                    break;
                case CyIntFloatOps.LT:
                    type = TypeMgr.BoolType;
                    result = val1 < val2;
                    break;
                case CyIntFloatOps.GE:
                    type = TypeMgr.BoolType;
                    result = val1 >= val2;
                    break;
                case CyIntFloatOps.LE:
                    type = TypeMgr.BoolType;
                    result = val1 <= val2;
                    break;

                case CyIntFloatOps.LSH:
                    // A negative count becomes an error value and is not thrown. A non-negative
                    // count goes to the C# operator, which uses only the low five bits of the
                    // count, so 1 << 33 yields 2.
                    if (val2 < 0)
                    {
                        type = TypeMgr.ErrorType;
                        result = new CyErr("Shift by a negative number is not supported");
                    }
                    else
                    {
                        type = TypeMgr.Int32Type;
                        result = val1 << val2;
                    }
                    break;
                case CyIntFloatOps.RSH:
                    if (val2 < 0)
                    {
                        type = TypeMgr.ErrorType;
                        result = new CyErr("Shift by a negative number is not supported");
                    }
                    else
                    {
                        type = TypeMgr.Int32Type;
                        // A signed right shift copies the sign bit: -8 >> 1 gives -4.
                        result = val1 >> val2;
                    }
                    break;
                case CyIntFloatOps.XOR:
                    type = TypeMgr.Int32Type;
                    result = val1 ^ val2;
                    break;
                case CyIntFloatOps.OR:
                    type = TypeMgr.Int32Type;
                    result = val1 | val2;
                    break;
                case CyIntFloatOps.AND:
                    type = TypeMgr.Int32Type;
                    result = val1 & val2;
                    break;
                case CyIntFloatOps.COMP:
                    type = TypeMgr.Int32Type;
                    // In two's complement, ~5 gives -6.
                    result = ~val1;
                    break;
                // Every CyIntFloatOps member has a case above, so this branch is reached only by a
                // value outside the enum.
                default:
                    result = new CyErr("Unsupported op: " + op);
                    type = TypeMgr.ErrorType;
                    break;
            }

            Morph(type, result);
        }

        /// <summary>
        /// The unsigned path, taken when either operand is unsigned and neither is float-like. Both
        /// sides convert through UInt32Type, and results are typed UInt32Type or BoolType. Unlike
        /// IntOp, the divide-by-zero errors here fall through to the shared Morph at the end
        /// instead of returning early.
        /// </summary>
        private void UIntOp(CyIntFloatOps op, CyExprItem other)
        {
            CyExprType type = null;
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (other != null && other.ValueType.IsErrorType)
            {
                Morph(other.ValueType, other.GetValueAsObject());
                return;
            }

            UInt32 val1 = (UInt32)TypeMgr.UInt32Type.ConvertValue(m_value);
            UInt32 val2 = 0;
            object result = null;

            if (other != null)
            {
                val2 = (UInt32)TypeMgr.UInt32Type.ConvertValue(other.m_value);
            }

            switch (op)
            {
                case CyIntFloatOps.ADD:
                    type = TypeMgr.UInt32Type;
                    result = val1 + val2;
                    break;
                case CyIntFloatOps.SUB:
                    type = TypeMgr.UInt32Type;
                    // Unsigned subtraction wraps around, so 2 - 5 gives 4294967293.
                    result = val1 - val2;
                    break;
                case CyIntFloatOps.MULT:
                    type = TypeMgr.UInt32Type;
                    result = val1 * val2;
                    break;
                case CyIntFloatOps.DIV:
                    if (val2 == 0)
                    {
                        result = new CyErr("Divide by zero");
                        type = TypeMgr.ErrorType;
                    }
                    else
                    {
                        type = TypeMgr.UInt32Type;
                        result = val1 / val2;
                    }
                    break;
                case CyIntFloatOps.MOD:
                    if (val2 == 0)
                    {
                        result = new CyErr("Divide by zero");
                        type = TypeMgr.ErrorType;
                    }
                    else
                    {
                        type = TypeMgr.UInt32Type;
                        result = val1 % val2;
                    }
                    break;

                case CyIntFloatOps.NEG:
                    // Unary minus always gives an error on this path, even for zero.
                    result = new CyErr("Unary minus can't be used with unsigned types");
                    type = TypeMgr.ErrorType;
                    break;

                case CyIntFloatOps.EQ:
                    type = TypeMgr.BoolType;
                    result = val1 == val2;
                    break;
                case CyIntFloatOps.NE:
                    type = TypeMgr.BoolType;
                    result = val1 != val2;
                    break;
                case CyIntFloatOps.GT:
                    type = TypeMgr.BoolType;
                    result = val1 > val2;
                    break;
                case CyIntFloatOps.LT:
                    type = TypeMgr.BoolType;
                    result = val1 < val2;
                    break;
                case CyIntFloatOps.GE:
                    type = TypeMgr.BoolType;
                    result = val1 >= val2;
                    break;
                case CyIntFloatOps.LE:
                    type = TypeMgr.BoolType;
                    result = val1 <= val2;
                    break;

                case CyIntFloatOps.LSH:
                    // The count is reinterpreted as signed, so counts of 2147483648 and above
                    // count as negative and become errors. Smaller counts reach the operator,
                    // which uses only their low five bits, as in IntOp.
                    if ((int)val2 < 0)
                    {
                        result = new CyErr("Shift by a negative number is not supported");
                        type = TypeMgr.ErrorType;
                    }
                    else
                    {
                        type = TypeMgr.UInt32Type;
                        result = val1 << (int)val2;
                    }
                    break;
                case CyIntFloatOps.RSH:
                    if ((int)val2 < 0)
                    {
                        result = new CyErr("Shift by a negative number is not supported");
                        type = TypeMgr.ErrorType;
                    }
                    else
                    {
                        type = TypeMgr.UInt32Type;
                        // An unsigned right shift fills with zeros: 0x80000000 >> 31 gives 1.
                        result = val1 >> (int)val2;
                    }
                    break;
                case CyIntFloatOps.XOR:
                    type = TypeMgr.UInt32Type;
                    result = val1 ^ val2;
                    break;
                case CyIntFloatOps.OR:
                    type = TypeMgr.UInt32Type;
                    result = val1 | val2;
                    break;
                case CyIntFloatOps.AND:
                    type = TypeMgr.UInt32Type;
                    result = val1 & val2;
                    break;
                case CyIntFloatOps.COMP:
                    type = TypeMgr.UInt32Type;
                    // ~0u gives 4294967295.
                    result = ~val1;
                    break;
                default:
                    result = new CyErr("Unsupported op: " + op);
                    type = TypeMgr.ErrorType;
                    break;
            }
            Morph(type, result);
        }

        /// <summary>
        /// The floating path, taken whenever either operand is a float or a float-like string. Both
        /// sides convert through FloatType, so 7 / 2 gives 3.5 once either side is a float, instead
        /// of the 3 that IntOp would give.
        /// </summary>
        private void FloatOp(CyIntFloatOps op, CyExprItem other)
        {
            CyExprType type = null;
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (other != null && other.ValueType.IsErrorType)
            {
                Morph(other.ValueType, other.GetValueAsObject());
                return;
            }

            double val1 = (double)TypeMgr.FloatType.ConvertValue(m_value);
            double val2 = 0;
            object result = null;

            if (other != null)
            {
                val2 = (double)TypeMgr.FloatType.ConvertValue(other.m_value);
            }

            switch (op)
            {
                case CyIntFloatOps.ADD:
                    type = TypeMgr.FloatType;
                    result = val1 + val2;
                    break;
                case CyIntFloatOps.SUB:
                    type = TypeMgr.FloatType;
                    result = val1 - val2;
                    break;
                case CyIntFloatOps.MULT:
                    type = TypeMgr.FloatType;
                    result = val1 * val2;
                    break;
                case CyIntFloatOps.DIV:
                    // The zero test matches both 0.0 and -0.0, so a zero divisor gives an error
                    // value rather than an infinity or NaN. MOD below applies the same rule.
                    if (val2 == 0)
                    {
                        result = new CyErr("Divide by zero");
                        type = TypeMgr.ErrorType;
                    }
                    else
                    {
                        type = TypeMgr.FloatType;
                        result = val1 / val2;
                    }
                    break;
                case CyIntFloatOps.MOD:
                    if (val2 == 0)
                    {
                        result = new CyErr("Divide by zero");
                        type = TypeMgr.ErrorType;
                    }
                    else
                    {
                        type = TypeMgr.FloatType;
                        result = val1 % val2;
                    }
                    break;

                case CyIntFloatOps.NEG:
                    type = TypeMgr.FloatType;
                    result = -val1;
                    break;

                // IEEE comparison rules apply: any comparison involving NaN is false, except NE,
                // which is true.
                case CyIntFloatOps.EQ:
                    type = TypeMgr.BoolType;
                    result = val1 == val2;
                    break;
                case CyIntFloatOps.NE:
                    type = TypeMgr.BoolType;
                    result = val1 != val2;
                    break;
                case CyIntFloatOps.GT:
                    type = TypeMgr.BoolType;
                    result = val1 > val2;
                    break;
                case CyIntFloatOps.LT:
                    type = TypeMgr.BoolType;
                    result = val1 < val2;
                    break;
                case CyIntFloatOps.GE:
                    type = TypeMgr.BoolType;
                    result = val1 >= val2;
                    break;
                case CyIntFloatOps.LE:
                    type = TypeMgr.BoolType;
                    result = val1 <= val2;
                    break;

                // LSH and RSH have no case here, so they fall into the default branch and give an
                // "Unsupported op" error rather than the bitwise message.
                case CyIntFloatOps.XOR:
                case CyIntFloatOps.OR:
                case CyIntFloatOps.AND:
                case CyIntFloatOps.COMP:
                    result = new CyErr("Bitwise operations are not supported on floats");
                    type = TypeMgr.ErrorType;
                    break;
                default:
                    result = new CyErr("Unsupported op: " + op);
                    type = TypeMgr.ErrorType;
                    break;
            }
            Morph(type, result);
        }

        private void DispatchOp(CyIntFloatOps op, CyExprItem other)
        {
            // The op switch statements look at the value
            // operator. If one of the items passed in is a float-like string,
            // we dispatch that to the FloatOp.

            // FloatOp doesn't just consider double-valued items. 
            // It considers all values
            // that can be coaxed
            // into floats without losing precision. For example, 
            // ints, float-like strings, UInt32 values, and doubles are 
            // FloatOp-compatible.
            if (ValueType.IsFloatType || IsFloatLikeString ||
                (other != null && other.ValueType.IsFloatType) || (other != null && other.IsFloatLikeString))
            {
                // The float check comes first, then unsigned, then signed, and each check looks at
                // both sides. An INT 3 with a UINT32 5 goes to UIntOp, a float-typed item with an
                // INT8 goes to FloatOp, and two INT items go to IntOp. For a unary op other is
                // null, so only this item decides.
                FloatOp(op, other);
            }
            else if (ValueType.IsUnsignedIntegerType ||
                (other != null && other.ValueType.IsUnsignedIntegerType))
            {
                UIntOp(op, other);
            }
            else
            {
                IntOp(op, other);
            }
        }


        public void ArithAdd(CyExprItem other)
        {
            // Each arithmetic, bitwise and numeric comparison wrapper only picks an op code. The
            // result replaces this item's value and type, and other is left unchanged.
            DispatchOp(CyIntFloatOps.ADD, other);
        }

        public void ArithSub(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.SUB, other);
        }

        public void ArithMult(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.MULT, other);
        }

        public void ArithDiv(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.DIV, other);
        }

        public void ArithMod(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.MOD, other);
        }

        public void ArithNeg()
        {
            DispatchOp(CyIntFloatOps.NEG, null);
        }

        public void LeftShift(CyExprItem other)
        {
            // Apparently, the C# spec says:
            // For shift operations,
            // if left operand is an Int32 then:
            //   the low-order 5 bits of the count operand determine the shift count,
            //   this gives a range of 0 to 31
            // if the left operand is an Int64, then:
            //   the low-order 6 bits of the count operand determine the shift count
            // We will not be masking the right operand as per the C# spec.

            DispatchOp(CyIntFloatOps.LSH, other);
        }

        public void RightShift(CyExprItem other)
        {
            // See note for lshift operator
            DispatchOp(CyIntFloatOps.RSH, other);
        }


        public void LogicalOr(CyExprItem other)
        {
            // No more lazy evaluation because the expression
            // parser will evaluate *all* the terminals in a
            // statement when the entire statement is syntax checked.
            // C# will do the lazy evaluation
            if (ValueType.IsErrorType)
            {
                return;
            }

            // Both sides are already evaluated and nothing is skipped, so true || error still
            // gives the error. The error is copied straight into the fields, bypassing Morph, and
            // other must be non-null because it is read without a check.
            if (other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }
            else
            {
                CyExprType boolType = TypeMgr.BoolType;
                // Both operands are converted through BoolType before they are combined, so the
                // result always has the bool type.
                bool val1 = (bool)boolType.ConvertValue(m_value);
                bool val2 = (bool)boolType.ConvertValue(other.m_value);

                Morph(boolType, val1 || val2);
            }
        }

        /* <summary>
         * This method does not yet do non-strict, lazy evaluation
         * </summary>
         */

        public void LogicalAnd(CyExprItem other)
        {
            // No more lazy evaluation because the expression
            // parser will evaluate *all* the terminals in a
            // statement when the entire statement is syntax checked.
            // C# will do the lazy evaluation
            if (ValueType.IsErrorType)
            {
                return;
            }

            // As in LogicalOr, an error in other propagates even when this value is false, because
            // nothing is skipped.
            if (other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }
            else
            {
                CyExprType boolType = TypeMgr.BoolType;
                bool val1 = (bool)boolType.ConvertValue(m_value);
                bool val2 = (bool)boolType.ConvertValue(other.m_value);

                Morph(boolType, val1 && val2);
            }
        }

        public void LogicalNot()
        {
            // An error is kept. Any other value is converted through BoolType and inverted.
            if (ValueType.IsErrorType)
            {
                return;
            }

            CyExprType boolType = TypeMgr.BoolType;
            bool val1 = (bool)boolType.ConvertValue(m_value);

            Morph(boolType, !val1);
        }

        public void BitwiseOr(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.OR, other);
        }

        public void BitwiseAnd(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.AND, other);
        }

        public void BitwiseXor(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.XOR, other);
        }

        public void BitwiseComplement()
        {
            // Passes a null other like ArithNeg. On a float this gives the bitwise error, and on
            // an unsigned value it complements all 32 bits.
            DispatchOp(CyIntFloatOps.COMP, null);
        }



        public void NumericEq(CyExprItem other)
        {
            // Unlike the string comparisons below, these compare converted numbers, so the result
            // depends on the path that DispatchOp picks.
            DispatchOp(CyIntFloatOps.EQ, other);
        }

        public void NumericNe(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.NE, other);
        }

        public void NumericGt(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.GT, other);
        }

        public void NumericLt(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.LT, other);
        }

        public void NumericGe(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.GE, other);
        }

        public void NumericLe(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.LE, other);
        }

        public void StringEq(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                return;
            }

            // other is checked for null only here. The comparison that follows still reads it, so
            // it must be non-null.
            if (other != null && other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }

            string val1 = GetValueAsString();
            string val2 = other.GetValueAsString();

            // Both sides are converted with GetValueAsString and compared ordinally, by UTF-16
            // code unit, with no regard to culture. So "B" sorts before "a", and "10" sorts before
            // "9".
            Morph(TypeMgr.BoolType, string.Compare(val1, val2, StringComparison.Ordinal) == 0);
        }

        public void StringNe(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (other != null && other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }

            string val1 = GetValueAsString();
            string val2 = other.GetValueAsString();

            Morph(TypeMgr.BoolType, string.Compare(val1, val2, StringComparison.Ordinal) != 0);
        }

        public void StringGt(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (other != null && other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }

            string val1 = GetValueAsString();
            string val2 = other.GetValueAsString();

            // The same ordinal rule applies, so "abc" > "ab" is true because a longer string with
            // an equal prefix compares greater.
            Morph(TypeMgr.BoolType, string.Compare(val1, val2, StringComparison.Ordinal) > 0);
        }

        public void StringLt(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (other != null && other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }

            string val1 = GetValueAsString();
            string val2 = other.GetValueAsString();

            Morph(TypeMgr.BoolType, string.Compare(val1, val2, StringComparison.Ordinal) < 0);
        }

        public void StringGe(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (other != null && other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }

            string val1 = GetValueAsString();
            string val2 = other.GetValueAsString();

            Morph(TypeMgr.BoolType, string.Compare(val1, val2, StringComparison.Ordinal) >= 0);
        }

        public void StringLe(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (other != null && other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }

            string val1 = GetValueAsString();
            string val2 = other.GetValueAsString();

            Morph(TypeMgr.BoolType, string.Compare(val1, val2, StringComparison.Ordinal) <= 0);
        }

        public void StringConcat(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (other != null && other.ValueType.IsErrorType)
            {
                m_valueType = other.ValueType;
                m_value = other.m_value;
                return;
            }

            string val1 = GetValueAsString();
            string val2 = other.GetValueAsString();

            // Both sides are converted to strings first, so a number and a string are joined as
            // text, and the result is typed StringType whatever the operands were.
            Morph(TypeMgr.StringType, val1 + val2);
        }

        /// <summary>
        /// This item is the condition, read with GetValueAsBool, and it then becomes the result. It
        /// takes on the chosen branch's type and value; an error held only in the branch not taken
        /// is ignored. For example, with the condition true, an INT 4 on the true side and an error
        /// on the false side, the result is INT 4.
        /// </summary>
        public void QMarkColon(CyExprItem trueItem, CyExprItem falseItem)
        {
            if (ValueType.IsErrorType)
            {
                return;
            }

            if (GetValueAsBool() == true)
            {
                if (trueItem.ValueType.IsErrorType)
                {
                    // An error branch passes its CyErr through Morph with the error type, so the
                    // result holds that same error.
                    Morph(trueItem.ValueType, trueItem.GetValueAsError());
                }
                else
                {
                    Morph(trueItem.ValueType, trueItem.GetValueAsObject());
                }
            }
            else
            {
                if (falseItem.ValueType.IsErrorType)
                {
                    Morph(falseItem.ValueType, falseItem.GetValueAsError());
                }
                else
                {
                    Morph(falseItem.ValueType, falseItem.GetValueAsObject());
                }
            }
        }

        public override string ToString()
        {
            string result = "";
            if (IsEvaluated)
            {
                // The value part appears only after SetValue, with a leading asterisk marking the
                // item as evaluated; for example "*Value=5 ExprType=… Expression=…".
                result += string.Format("*Value={0} ", m_value.ToString());
            }
            result = string.Format("{0}ExprType={1} Expression={2}", result, ExprType.Name, Expression);
            return result;
        }
    }

    /// <summary>
    /// The value an ENUM-kind item holds: an enum type, an integer and a key name, as built and
    /// read by GetValueAsEnum and the enum type's conversions.
    /// </summary>
    public class CyExprEnumValue : IEquatable<CyExprEnumValue>
    {
        private string m_name;
        private CyExprTypeEnum m_type;
        private int m_value;

        public CyExprEnumValue(CyExprTypeEnum type, int value)
            : this(null, type, value)
        {
        }

        public CyExprEnumValue(string name, CyExprTypeEnum type, int value)
        {
            if (name == null)
            {
                // When no name is given, it is taken from the type's key for that value, so the
                // two-argument constructor still yields a named value.
                name = type.GetKeyForValue(value);
            }
            m_name = name;
            m_type = type;
            m_value = value;
        }

        public string Name
        {
            get { return m_name; }
        }

        public CyExprTypeEnum Type
        {
            get { return m_type; }
        }

        public int Value
        {
            get { return m_value; }
        }

        public override string ToString()
        {
            // Prints the key name, not the integer.
            return Name;
        }

        /// <summary>
        /// Compares the enum type and the integer value. A null other is not equal. GetHashCode is
        /// not overridden to match.
        /// </summary>
        public bool Equals(CyExprEnumValue other)
        {
            // Names are not compared, so two values with the same type and integer are equal even
            // under different names. The types are compared with object.Equals.
            return other != null && Equals(m_type, other.m_type) && m_value == other.m_value;
        }
    }
}

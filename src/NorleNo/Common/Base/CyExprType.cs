/*
 * Defines the base for expression value types, each holding a kind, a name and the type manager it
 * belongs to, with subclasses supplying one conversion per source type. ConvertValue(object) picks
 * the typed overload by the runtime type of its argument and turns any failure into an
 * InvalidCastException naming the target type. GetStringType classifies literal text, and
 * GetExprTypeFromStringValue maps that class to a shared type instance from the manager. Equality
 * and hashing compare non-enum types by kind alone and enum types by name and key/value pairs.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SC = System.StringComparer;

namespace NorleNo.Common.Base
{
    [DebuggerDisplay("Name={Name}")]
    [CySerializable(Version=1)]
    [Guid("95CFD8A0-59EA-460d-AD7D-7E986C3C2A56")]
    [CyTypeMapperAttribute]
    public abstract class CyExprType
    {
        /// <summary>
        /// Drives the Is*Type predicates, equality and GetHashCode; after construction only
        /// pvt_FixupExprKindDueToCopyPasteBug changes it.
        /// </summary>
        private CyExprKind m_kind;
        private string m_name;
        /// <summary>
        /// Supplies the shared type instances returned by GetExprTypeFromStringValue; it is null
        /// for instances built by the archiver constructor.
        /// </summary>
        private CyExprTypeMgr m_typeMgr;

        /// <summary>
        /// These overloads are reached through ConvertValue(object) once the runtime type is
        /// matched, and any exception they throw is rethrown there as InvalidCastException.
        /// </summary>
        public abstract object ConvertValue(bool src);
        public abstract object ConvertValue(CyExprEnumValue src);
        public abstract object ConvertValue(CyErr src);
        public abstract object ConvertValue(double src);
        public abstract object ConvertValue(int src);
        public abstract object ConvertValue(uint src);
        public abstract object ConvertValue(short src);
        public abstract object ConvertValue(ushort src);
        public abstract object ConvertValue(byte src);
        public abstract object ConvertValue(sbyte src);
        public abstract object ConvertValue(string src);
        public abstract bool IsOfType(object obj);

        public abstract string GetDefaultValue();

        protected CyExprType(CyExprKind kind, string name, CyExprTypeMgr typeMgr)
        {
            m_kind = kind;
            m_name = name;
            m_typeMgr = typeMgr;
        }

        /// <summary>
        /// Starts with kind BOOL, a null name and a null manager, and does not read the archiver; a
        /// subclass can later set the kind through pvt_FixupExprKindDueToCopyPasteBug and the name
        /// through the internal setter.
        /// </summary>
        protected CyExprType(CyArchiver ar)
            : this(CyExprKind.BOOL, null, null)
        {
            ZalroVio.SuppressUnused(ar);
        }

        internal CyExprKind Kind => m_kind;

        /// <summary>
        /// Equality and GetHashCode read the kind, so changing it on an instance already stored as
        /// a dictionary or set key would leave that entry under the wrong hash.
        /// </summary>
        protected void pvt_FixupExprKindDueToCopyPasteBug(CyExprKind correctKind)
        {
            m_kind = correctKind;
        }

        public string Name
        {
            get => m_name;
            internal set => m_name = value;
        }

        public CyExprTypeMgr TypeMgr => m_typeMgr;

        /// <summary>
        /// Each test matches one exact runtime type, so a boxed long or float matches no branch.
        /// For a null argument every test fails and the error message shows NULL.
        /// </summary>
        public object ConvertValue(object src)
        {
            try
            {
                if (src is bool) return ConvertValue((bool)src);
                CyExprEnumValue evSrc = src as CyExprEnumValue;
                if (evSrc != null) return ConvertValue(evSrc);
                string sSrc = src as string;
                if (sSrc != null) return ConvertValue(sSrc);
                if (src is double) return ConvertValue((double)src);
                if (src is int) return ConvertValue((int)src);
                if (src is uint) return ConvertValue((uint)src);
                if (src is short) return ConvertValue((short)src);
                if (src is ushort) return ConvertValue((ushort)src);
                if (src is byte) return ConvertValue((byte)src);
                if (src is sbyte) return ConvertValue((sbyte)src);
                CyErr err = src as CyErr;
                if (err != null)	return ConvertValue(err);
                // Reached when nothing matched. The exception thrown here is caught below and
                // thrown again with the same message.
                ConversionError(src);
            }
            catch (Exception)
            {
                // Replaces any exception from a typed overload with an InvalidCastException, so
                // the original exception is not passed to the caller.
                ConversionError(src);
            }

            return null;
        }

        public bool IsBoolType => Kind == CyExprKind.BOOL;

        public bool IsErrorType => Kind == CyExprKind.ERROR;

        public bool IsEnumType => Kind == CyExprKind.ENUM;

        public bool IsFloatType => Kind == CyExprKind.FLOAT;

        public bool IsIntType => Kind == CyExprKind.INT;

        public bool IsInt32Type => Kind == CyExprKind.INT32;

        public bool IsUInt32Type => Kind == CyExprKind.UINT32;

        public bool IsInt8Type => Kind == CyExprKind.INT8;

        public bool IsUInt8Type => Kind == CyExprKind.UINT8;

        public bool IsInt16Type => Kind == CyExprKind.INT16;

        public bool IsUInt16Type => Kind == CyExprKind.UINT16;

        /// <summary>
        /// IsIntType counts as signed, and IsUnsignedIntegerType has no counterpart for it.
        /// </summary>
        public bool IsSignedIntegerType => IsInt8Type || IsInt16Type || IsInt32Type || IsIntType;

        public bool IsUnsignedIntegerType => IsUInt8Type || IsUInt16Type || IsUInt32Type;

        public bool IsStringType => Kind == CyExprKind.STRING;

        public virtual bool IsBuiltInType => true;
        
        /// <summary>
        /// Examples: "true" gives BoolType, "42" gives IntType if CyBasic accepts it as an integer,
        /// and "abc" gives null.
        /// </summary>
        public CyExprType GetExprTypeFromStringValue(string src)
        {
            switch (GetStringType(src))
            {
                case CyExprStringType.BOOL: return TypeMgr.BoolType;
                case CyExprStringType.FLOAT: return TypeMgr.FloatType;
                case CyExprStringType.INT: return TypeMgr.IntType;
                case CyExprStringType.INT32: return TypeMgr.Int32Type;
                case CyExprStringType.UINT32: return TypeMgr.UInt32Type;
                case CyExprStringType.INT8: return TypeMgr.Int8Type;
                case CyExprStringType.UINT8: return TypeMgr.UInt8Type;
                case CyExprStringType.INT16: return TypeMgr.Int16Type;
                case CyExprStringType.UINT16: return TypeMgr.UInt16Type;
                default: return null;
            }
        }

        /// <summary>
        /// The checks run in a fixed order, so text accepted by more than one test gets the first
        /// class that accepts it: bool, then float, then int.
        /// </summary>
        public static CyExprStringType GetStringType(string value)
        {
            if (IsBoolLikeString(value)) return CyExprStringType.BOOL;
            if (IsFloatLikeString(value)) return CyExprStringType.FLOAT;
            if (IsIntLikeString(value)) return CyExprStringType.INT;
            return CyExprStringType.OTHER;
        }

        private static bool IsBoolLikeString(string value)
        {
            // The comparison is ordinal, so only the exact lowercase "true" and "false" match.
            // "True" fails, and null compares unequal to both, giving false.
            SC comparer = SC.Ordinal;

            if ((comparer.Compare(value, "true") == 0)
                || (comparer.Compare(value, "false") == 0)) return true;
            return false;
        }

        private static bool IsFloatLikeString(string value)
        {
            return CyBasic.IsParsableFloatNotInt(value);
        }

        private static bool IsIntLikeString(string value)
        {
            return CyBasic.IsParsableIntegerX(value);
        }

        protected void ConversionError(object value)
        {
            // A null value is printed as NULL.
            throw new InvalidCastException(
                $"Unable to convert value '{(value == null ? "NULL" : value.ToString())}'" +
                                    $" to {Name}.");
        }

        public override string ToString()
        {
            return m_name;
        }

        /// <summary>
        /// Two distinct INT instances are equal because only their kinds are compared. Enum types
        /// named "X" are equal only if every key of lhs exists in rhs with the same value; only the
        /// keys of lhs are walked.
        /// </summary>
        public static bool operator == (CyExprType lhs, CyExprType rhs)
        {
            if (ReferenceEquals(lhs, rhs)) return true;
            if (ReferenceEquals(lhs, null)) return false;
            if (ReferenceEquals(rhs, null)) return false;

            // All enum types are considered distinct from other exprs
            // kinds
            if ((lhs.Kind != CyExprKind.ENUM) && (lhs.Kind == rhs.Kind)) return true;

            if ((lhs.Kind == CyExprKind.ENUM)
                 && (lhs.Name == rhs.Name))
            {
                // Technically, this isn't complete.  However, since
                // Kind == Enum, we can reasonably assume that the
                // types are enum types
                CyExprTypeEnum et1 = lhs as CyExprTypeEnum;
                CyExprTypeEnum et2 = rhs as CyExprTypeEnum;
                // An ENUM-kind instance that is not a CyExprTypeEnum never compares equal unless
                // it is the same reference.
                if (et1 == null || et2 == null) return false;

                foreach (string key in et1.Keys)
                {
                    int v1 = et1.GetValueForKey(key);
                    if (!et2.IsKnownKey(key)
                        || (v1 != et2.GetValueForKey(key)))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public static bool operator != (CyExprType lhs, CyExprType rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Delegates to operator ==, so a null argument or any object that is not a CyExprType
        /// gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool isEqual = false;

            CyExprType exprType = obj as CyExprType;
            if (exprType != null)
            {
                isEqual = (this == exprType);
            }

            return isEqual;
        }

        public override int GetHashCode()
        {
            // Stays consistent with ==: equal non-enum types share a kind, and equal enum types
            // share a name, so both hash alike.
            return (m_kind == CyExprKind.ENUM && m_name != null) ? m_name.GetHashCode() : m_kind.GetHashCode();
        }
    }
}

/*
 * Defines the built-in bool expression type, which turns every supported source value into a boxed
 * bool. Numbers and enum values give true when nonzero and false when zero. A string first goes
 * through GetExprTypeFromStringValue. With no type found, the string is true when non-empty. A
 * bool-typed string is false only when it is exactly "false". Any other type converts the string
 * first and hands the result to the base ConvertValue(object).
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

#endregion

namespace NorleNo.Common.Base
{
    [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [DebuggerDisplay("Name={Name}")]
    [Guid("A04660B0-9CB4-4483-9591-C4F8077F7E18")]
    public class CyExprTypeBool : CyExprType
    {
        #region Constants

        public const string NAME = "bool";
        public const string FALSE = "false";
        public const string TRUE = "true";

        #endregion

        #region Instance Members

        #region Constructors

        /// <summary>
        /// Registers under CyExprKind.BOOL with the literal name "bool", which is the key
        /// CyExprTypeMgr.BoolType looks up.
        /// </summary>
        public CyExprTypeBool(CyExprTypeMgr typeMgr) : base(CyExprKind.BOOL, "bool", typeMgr)
        {
        }

        protected CyExprTypeBool(CyArchiver ar) : base(ar)
        {
        }

        #endregion

        #region CyExprType Members

        public override object ConvertValue(bool src)
        {
            return src;
        }

        public override object ConvertValue(CyExprEnumValue src)
        {
            return (src.Value != 0);
        }

        public override object ConvertValue(CyErr src)
        {
            // An error cannot become a bool: ConversionError is handed src and null is returned in
            // place of a value.
            ConversionError(src);
            return null;
        }

        public override object ConvertValue(double src)
        {
            return (!CyBasic.DoubleEquals(src, 0.0));
        }

        public override object ConvertValue(int src)
        {
            return (src != 0);
        }

        public override object ConvertValue(uint src)
        {
                return (src != 0);
        }

        public override object ConvertValue(short src)
        {
            return (src != 0);
        }

        public override object ConvertValue(ushort src)
        {
            return (src != 0);
        }

        public override object ConvertValue(byte src)
        {
            return (src != 0);
        }

        public override object ConvertValue(sbyte src)
        {
            return (src != 0);
        }

        public override object ConvertValue(string src)
        {
            CyExprType srcType = GetExprTypeFromStringValue(src);

            if (null == srcType)
            {
                // No pseudo-type prefix (e.g. "hex:"). A non-empty value
                // represents True.

                return !string.IsNullOrEmpty(src);
            }

            // The comparison is ordinal and case-sensitive, so only the exact text "false" yields
            // false; "False" or "0" of this type yield true.
            if (srcType.IsBoolType)
            {
                // No need to do any conversion
                return (StringComparer.Ordinal.Compare(src, FALSE)!=0);
            }

            // Dependent type does the conversion and forwards the result here.

            object val = srcType.ConvertValue(src);
            return base.ConvertValue(val);
        }

        #endregion

        #region Overridden instance members

        public override bool IsOfType(object obj)
        {
            return obj is bool;
        }

        #endregion

        #endregion

        #region Static Members

        /// <summary>
        /// Returns the same TRUE and FALSE literals that CyExprTypeMgr exposes as BoolValTrue and
        /// BoolValFalse.
        /// </summary>
        public static string GetBoolStr(bool value)
        {
            if (!value)
            {
                return FALSE;
            }

            return TRUE;
        }

        /// <summary>
        /// The default is the text "false", not a boxed bool, because GetDefaultValue returns a
        /// string.
        /// </summary>
        public override string GetDefaultValue()
        {
            return FALSE;
        }

        #endregion
    }
}

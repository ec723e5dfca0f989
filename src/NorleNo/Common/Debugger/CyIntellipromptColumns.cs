namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Column indices of the value popup's tree; the same order as CyVariableView creates its
    /// columns (name, value, address, type, radix).
    /// </summary>
    internal static class CyIntellipromptColumns
    {
        public const int EXPR_STRING = 0;
        public const int VALUE_STRING = 1;
        public const int ADDRESS_STRING = 2;
        public const int TYPE_STRING = 3;
        /// <summary>The radix column, not shown in the popup.</summary>
        public const int HIDDEN_STRING = 4;
    }
}

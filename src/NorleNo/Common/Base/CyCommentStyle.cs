/*
 * Names the comment syntaxes, with the other names in use mapped onto the same four styles and
 * UNKNOWN, so two spellings compare equal.
 */
namespace NorleNo.Common.Base
{
    public enum CyCommentStyle
    {
        LEADING_SEMICOLON,
        LEADING_HASH,
        LEADING_DOUBLE_SLASH,
        C_STYLE,
        UNKNOWN,
        // Other names in use.
        CUST_TOOLCHAIN_COMMENT_STYLE_BLOCK = C_STYLE, CUST_TOOLCHAIN_COMMENT_STYLE_LINE = LEADING_DOUBLE_SLASH, Verilog = LEADING_DOUBLE_SLASH, CUST_TOOLCHAIN_COMMENT_STYLE_NONE = UNKNOWN,
    }
}

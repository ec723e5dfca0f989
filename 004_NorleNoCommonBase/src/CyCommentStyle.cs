namespace NorleNo.Common.Base
{
    public enum CyCommentStyle
    {
        LEADING_SEMICOLON,
        LEADING_HASH,
        LEADING_DOUBLE_SLASH,
        C_STYLE,
        UNKNOWN
    }
}

/*
 * Shared transport constants: a sentinel handle of -1 and two separator strings.
 */
namespace NorleNo.Common.Transport
{
    public static class BrinoVexConstants
    {
        public const long INVALID_HANDLE = -1;
        public const string NAME_SEPERATOR = ":";
        public const string HANDLE_SEPERATOR = "-";
    }
}

using System;

namespace NorleNo.Common.Debugger.Transport
{
    public static class BrinoVexConstants
    {
        /// <summary>
        /// All channels and targets are serialized as channel:target. When using the extension framework channels with
        /// multiple handles serialize them as channel-handle:target
        /// </summary>
        public const String NAME_SEPERATOR = ":";
        /// <summary>
        /// For example, channel "A", handle 2 and target "T" serialize as "A-2:T".
        /// </summary>
        public const String HANDLE_SEPERATOR = "-";

        /// <summary>
        /// A long, to match ICyUsableTarget.Handle.
        /// </summary>
        public const long INVALID_HANDLE = -1;
    }
}

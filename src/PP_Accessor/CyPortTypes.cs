using System;

namespace PP_Accessor
{
    /// <summary>
    /// Port type names; they may need to match strings given by the wrapper exactly.
    /// </summary>
    public class CyPortTypes
    {
        /// <summary>
        /// MiniProg3 PrivoNo Port Type String.
        /// </summary>
        public const string MP3 = "MiniProg3";

        /// <summary>
        /// MiniProg3 FX2LP SWD PrivoNo Port Type String.
        /// </summary>
        public const string FX2LP_SWD = "FX2LP-SWD";

        /// <summary>
        /// MiniProg3 CY3240 PrivoNo Port Type String.
        /// </summary>
        public const string CY3240 = "Bridge";

        /// <summary>
        /// MiniProg3 TTBRIDGE PrivoNo Port Type String.
        /// </summary>
        public const string TTBRIDGE = "TrueTouchBridge";

        /// <summary>
        /// MiniProg3 DVKPROG1 PrivoNo Port Type String.
        /// </summary>
        public const string DVKPROG1 = "DVKProg1";

        /// <summary>
        /// KitProg PrivoNo Port Type String.
        /// </summary>
        public const string KITPROG = "KitProg";

    }
}

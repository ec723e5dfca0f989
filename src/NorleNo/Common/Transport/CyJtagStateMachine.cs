namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The TMS sequences that move the TAP controller between Run-Test/Idle and the shift states.
    /// Every packet of a JTAG stream starts and ends in Run-Test/Idle.
    /// </summary>
    public static class CyJtagStateMachine
    {
        /// <summary>
        /// Five TMS-high clocks reach Test-Logic-Reset from any state, then one low clock enters
        /// Run-Test/Idle.
        /// </summary>
        public static readonly CyJtagPacket ResetPacket = new CyJtagPacket(CyJtagState.TEST_LOGIC_RESET, 0, 0, new bool[0]);

        private static readonly bool[] RESET = { true, true, true, true, true, false };
        private static readonly bool[] IDLE_TO_SHIFT_DR = { true, false, false };
        private static readonly bool[] IDLE_TO_SHIFT_IR = { true, true, false, false };
        // From Exit1: Update, then Run-Test/Idle.
        private static readonly bool[] EXIT_TO_IDLE = { true, false };

        /// <summary>
        /// TMS values that lead from Run-Test/Idle into the given state; null for a state a
        /// packet can't name.
        /// </summary>
        public static bool[] EnterFromIdle(CyJtagState state)
        {
            switch (state)
            {
                case CyJtagState.TEST_LOGIC_RESET:
                    return RESET;
                case CyJtagState.RUN_TEST_IDLE:
                    return new bool[0];
                case CyJtagState.SHIFT_DR:
                    return IDLE_TO_SHIFT_DR;
                case CyJtagState.SHIFT_IR:
                    return IDLE_TO_SHIFT_IR;
                default:
                    return null;
            }
        }

        /// <summary>
        /// TMS values after the last shifted bit (which itself leaves with TMS high into Exit1).
        /// </summary>
        public static bool[] ExitToIdle
        {
            get { return EXIT_TO_IDLE; }
        }

        public static bool IsShiftState(CyJtagState state)
        {
            return state == CyJtagState.SHIFT_DR || state == CyJtagState.SHIFT_IR;
        }
    }
}

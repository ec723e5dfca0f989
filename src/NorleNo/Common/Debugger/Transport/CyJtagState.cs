/*
 * The sixteen JTAG TAP controller states, plus UNKNOWN for a state not yet known.
 */
namespace NorleNo.Common.Debugger.Transport
{
    public enum CyJtagState
    {
        TEST_LOGIC_RESET, RUN_TEST_IDLE, SELECT_DR_SCAN, CAPTURE_DR, SHIFT_DR,
        EXIT_DR, PAUSE_DR, EXIT2_DR, UPDATE_DR, SELECT_IR_SCAN, CAPTURE_IR,
        SHIFT_IR, EXIT_IR, PAUSE_IR, EXIT2_IR, UPDATE_IR, UNKNOWN
    };
}

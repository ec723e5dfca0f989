/*
 * JTAG TAP controller states, numbered implicitly from 0 in declaration order. UNKNOWN comes after
 * the sixteen controller states and takes the value 16.
 */
namespace NorleNo.Common.Transport
{
    public enum CyJtagState
    {
        TEST_LOGIC_RESET,
        RUN_TEST_IDLE,
        SELECT_DR_SCAN,
        CAPTURE_DR,
        SHIFT_DR,
        EXIT_DR,
        PAUSE_DR,
        EXIT2_DR,
        UPDATE_DR,
        SELECT_IR_SCAN,
        CAPTURE_IR,
        SHIFT_IR,
        EXIT_IR,
        PAUSE_IR,
        EXIT2_IR,
        UPDATE_IR,
        UNKNOWN
    };
}

/*
 * Enumerates the seven kinds of logic gate, from AND through XNOR.
 */
namespace AlviRex.NorleNo.cy_logic_gate_customizer
{
    public enum CyGateType
    {
        AND,
        NAND,
        NOT,
        OR,
        NOR,
        XOR,
        XNOR
    }
}

// ========================================
// Verilog implementation of a component
// ========================================

module `$COMPONENT_NAME` (
    input  wire clock,
    output reg  out
);

    always @(posedge clock)
    begin
        out <= ~out;
    end

endmodule

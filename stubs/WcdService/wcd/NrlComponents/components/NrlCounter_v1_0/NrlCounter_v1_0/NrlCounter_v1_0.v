module `$COMPONENT_NAME` (input wire clock, input wire reset, input wire enable, output reg [7:0] count);
// An 8-bit counter: cleared by reset, counts up on each clock while enable is high.
always @(posedge clock)
    if (reset) count <= 8'd0;
    else if (enable) count <= count + 8'd1;
endmodule

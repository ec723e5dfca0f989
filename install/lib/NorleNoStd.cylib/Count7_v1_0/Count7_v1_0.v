module `$COMPONENT_NAME` (input wire en, input wire load, input wire clock, input wire reset, output wire [6:0] cnt, output wire tc);
// A 7-bit down counter: reset or load sets it to 127, en counts it down, tc is set at 0.
reg [6:0] count = 7'd127;
always @(posedge clock)
    if (reset || load) count <= 7'd127;
    else if (en) count <= count - 7'd1;
assign cnt = count;
assign tc = (count == 7'd0);
endmodule

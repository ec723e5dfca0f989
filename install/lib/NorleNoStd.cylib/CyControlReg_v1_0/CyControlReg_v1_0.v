module `$COMPONENT_NAME` (input wire clock, output wire control_0, output wire control_1, output wire control_2,
    output wire control_3, output wire control_4, output wire control_5, output wire control_6, output wire control_7);
// The CPU writes the register; here it keeps its reset value.
reg [7:0] control = 8'd0;
assign {control_7, control_6, control_5, control_4, control_3, control_2, control_1, control_0} = control;
endmodule

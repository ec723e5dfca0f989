module `$COMPONENT_NAME` (input wire clock, input wire status_0, input wire status_1, input wire status_2, input wire status_3,
    input wire status_4, input wire status_5, input wire status_6, input wire status_7, output wire intr);
// The inputs are taken on each clock, for the CPU to read; intr is set while any bit is.
reg [7:0] status = 8'd0;
always @(posedge clock) status <= {status_7, status_6, status_5, status_4, status_3, status_2, status_1, status_0};
assign intr = |status;
endmodule

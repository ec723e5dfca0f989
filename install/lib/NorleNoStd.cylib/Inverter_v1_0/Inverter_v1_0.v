module `$COMPONENT_NAME` (input wire a, output wire y);
assign y = ~a;
endmodule

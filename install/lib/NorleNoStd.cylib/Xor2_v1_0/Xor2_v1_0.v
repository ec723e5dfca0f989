module `$COMPONENT_NAME` (input wire a, input wire b, output wire y);
assign y = a ^ b;
endmodule
module `$COMPONENT_NAME`;
// An interrupt component: its priority is set in the Design Wide Resources (Interrupts).
endmodule

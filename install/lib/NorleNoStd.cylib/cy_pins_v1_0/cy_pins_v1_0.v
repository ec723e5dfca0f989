module `$COMPONENT_NAME`;
// A pins component: its pins take their ports in the Design Wide Resources.
endmodule

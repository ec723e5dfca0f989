module `$COMPONENT_NAME`;
// A DMA component: its channel and priority come from the fitter (Design Wide Resources, DMA).
endmodule

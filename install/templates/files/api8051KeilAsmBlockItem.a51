; 8051 assembly
$NOMOD51

    END
; [] END OF FILE

; Component `$COMPONENT_NAME`: 8051 assembly API
$NOMOD51

    END
; [] END OF FILE

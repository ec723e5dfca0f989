; Component `$COMPONENT_NAME`: MDK ARM assembly API
    AREA    |.text|, CODE, READONLY
    THUMB

    END
; [] END OF FILE

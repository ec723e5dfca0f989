; MDK ARM assembly
    AREA    |.text|, CODE, READONLY
    THUMB

    END
; [] END OF FILE

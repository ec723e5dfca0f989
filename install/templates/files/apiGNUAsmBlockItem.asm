/* GNU ARM assembly */
    .syntax unified
    .text
    .thumb

/* [] END OF FILE */

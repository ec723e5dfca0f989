/* Component `$COMPONENT_NAME`: GNU ARM assembly API */
    .syntax unified
    .text
    .thumb

/* [] END OF FILE */

/* ========================================
 * Copyright YOUR COMPANY, THE YEAR
 * ========================================
*/
#include <stdint.h>

/* [] END OF FILE */

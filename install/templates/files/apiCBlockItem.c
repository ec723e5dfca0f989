/* ========================================
 * `$COMPONENT_NAME`: API source
 * ========================================
*/
#include <stdint.h>

/* [] END OF FILE */

/* ========================================
 * `$COMPONENT_NAME`: API header
 * ========================================
*/
#include <stdint.h>

/* [] END OF FILE */

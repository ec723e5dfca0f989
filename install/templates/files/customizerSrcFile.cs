using System;
using System.Collections.Generic;
using System.Text;

namespace `$COMPONENT_NAME`
{
    /// <summary>
    /// The customizer of the component.
    /// </summary>
    public class CyCustomizer
    {
    }
}

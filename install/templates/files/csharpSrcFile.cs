/*
 * Declares one public class with no fields, methods or behaviour.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Customizer
{
    public class Class1
    {
    }
}

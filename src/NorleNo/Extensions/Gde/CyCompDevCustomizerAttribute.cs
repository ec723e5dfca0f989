/*
 * Marker attribute, allowed at most once per class, with no data or behaviour of its own.
 */
using System;

namespace NorleNo.Extensions.Gde
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CyCompDevCustomizerAttribute : Attribute
    {
        public CyCompDevCustomizerAttribute() { }
    }
}

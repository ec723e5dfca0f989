using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Documents that a parameter or value is never null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}

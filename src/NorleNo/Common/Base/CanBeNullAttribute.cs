using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Documents that a parameter or value may be null (the counterpart of NotNull).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}

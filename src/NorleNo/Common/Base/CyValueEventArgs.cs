using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Some more helper classes for event handlers.
    /// </summary>
    public class CyValueEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Get the value.
        /// </summary>
        public T Value { get; private set; }

        public CyValueEventArgs(T value)
        {
            Value = value;
        }
    }
}

using System;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// A property of a CyPropertyTable changed: its key, its new value and, for a property with a
    /// check box, whether it is checked.
    /// </summary>
    public class CyPropertyArgs : EventArgs
    {
        public CyPropertyArgs(string key, object value, bool isChecked)
        {
            Key = key;
            Value = value;
            IsChecked = isChecked;
        }

        public string Key { get; private set; }
        public object Value { get; private set; }
        public bool IsChecked { get; private set; }
    }
}

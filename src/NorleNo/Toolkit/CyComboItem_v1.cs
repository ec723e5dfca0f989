using NorleNo.Common.Base;

namespace NorleNo.Toolkit
{
    /// <summary>
    /// An entry of a combo box for customizers: the item and the text shown for it. Entries
    /// holding equal items are equal, so a new entry can select an existing one.
    /// </summary>
    public class CyComboItem_v1<T> : CyComboItem<T>
    {
        public CyComboItem_v1(T item, string displayString)
            : base(item, displayString)
        {
        }
    }
}

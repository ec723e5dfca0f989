using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// An entry of a combo box: the item and the text shown for it. Entries holding equal items
    /// are equal.
    /// </summary>
    public class CyComboItem<T>
    {
        public CyComboItem(T item, string displayString)
        {
            Item = item;
            DisplayString = displayString;
        }

        public T Item { get; private set; }
        public string DisplayString { get; private set; }

        public override string ToString()
        {
            return DisplayString;
        }

        public override bool Equals(object obj)
        {
            CyComboItem<T> other = obj as CyComboItem<T>;
            return other != null && EqualityComparer<T>.Default.Equals(Item, other.Item);
        }

        public override int GetHashCode()
        {
            return Item == null ? 0 : Item.GetHashCode();
        }
    }
}

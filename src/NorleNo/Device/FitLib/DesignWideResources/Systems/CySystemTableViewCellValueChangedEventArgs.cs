/*
 * Event data that carries a cell's new text together with the key name identifying which entry
 * changed. Both values are fixed at construction.
 */
namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    internal class CySystemTableViewCellValueChangedEventArgs : System.EventArgs
    {
        public readonly string NewValue;
        public readonly string KeyName;

        public CySystemTableViewCellValueChangedEventArgs(string newText, string keyName)
        {
            NewValue = newText;
            KeyName = keyName;
        }
    }
}

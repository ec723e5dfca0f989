/*
 * Event data that carries the description of a newly selected row. The value is fixed at
 * construction and exposed as a read-only field.
 */
namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    internal class CySystemTableViewSelectedRowChangedEventArgs : System.EventArgs
    {
        public readonly string RowDescription;

        public CySystemTableViewSelectedRowChangedEventArgs(string description)
        {
            RowDescription = description;
        }
    }
}

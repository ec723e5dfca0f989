/*
 * Pairs an instance's GUID path with its hierarchical name; both stay settable after construction.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyInstIDInfo
    {
        public string GUID { get; set; }
        public string Name { get; set; }

        public CyInstIDInfo(string guidPath, string hierName)
        {
            GUID = guidPath;
            Name = hierName;
        }
    }
}

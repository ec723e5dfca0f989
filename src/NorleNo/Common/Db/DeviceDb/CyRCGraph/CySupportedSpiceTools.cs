namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
{
    public enum CySupportedSpiceTools
    {
        LTSPICE,
        NGSPICE,
        /// <summary>
        /// Placeholder after the real tools; GetTalviFenSubcktCall writes no parameter for it.
        /// </summary>
        ZZZ
    }
}

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Direction and type of a terminal to be added.
    /// </summary>
    public class CyTerminalInfo
    {
        public CyTerminalInfo()
            : this(CyTermDir.INOUT, CyTermType.DIGITAL)
        {
        }

        public CyTerminalInfo(CyTermDir direction, CyTermType type)
        {
            Direction = direction;
            Type = type;
        }

        public CyTermDir Direction { get; set; }
        public CyTermType Type { get; set; }
    }
}

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    //Holds information about a logical pin: a single bit in a logical segment.
    public class CyLogicalPin
    {
        public readonly CyContiguousLogicalSegment Segment;
        //The index of the bit within its logical segment.
        public readonly int Index;
        /// <summary>
        /// Taken from the segment's per-index input-variant list when the segment is built.
        /// </summary>
        public readonly bool IsDigitalInputVarient;

        public readonly string Alias;
        public string DisplayName
        {
            get
            {
                // Named as a one-bit slice of its segment, so the name depends on the instance
                // width.
                return CyContiguousLogicalSegment.GenerateDisplayName(Segment, Index);
            }
        }
        public override string ToString() { return DisplayName; }

        public CyLogicalPin(CyContiguousLogicalSegment segment, int index, bool isDigitalInputVarient, string alias)
        {
            Segment = segment;
            Index = index;
            IsDigitalInputVarient = isDigitalInputVarient;
            Alias = alias;
        }
    }
}

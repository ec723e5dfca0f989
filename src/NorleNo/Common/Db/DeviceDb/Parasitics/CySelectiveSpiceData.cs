/*
 * Holds one netlist entry's four fields, usually name, two nodes, and value or model, in column
 * order; GetAllData returns them as a new array on each read.
 */
namespace NorleNo.Common.Db.DeviceDb.Parasitics
{
    public class CySelectiveSpiceData
    {
        public string FirstCol { get; private set; }
        public string SecondCol { get; private set; }
        public string ThirdCol { get; private set; }
        public string FourthCol { get; private set; }

        public CySelectiveSpiceData(string first, string second, string third, string fourth)
        {
            FirstCol = first;
            SecondCol = second;
            ThirdCol = third;
            FourthCol = fourth;
        }

        public string[] GetAllData
        {
            get { return new string[] { FirstCol, SecondCol, ThirdCol, FourthCol }; }
        }
    }
}

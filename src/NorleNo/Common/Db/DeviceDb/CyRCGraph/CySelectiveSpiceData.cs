/*
 * Holds four strings for one netlist entry, set once in the constructor and read only afterward
 * through private setters.
 */
namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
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

        /// <summary>
        /// A new array is built on each read, in column order, so changing it does not alter this
        /// object.
        /// </summary>
        public string[] GetAllData
        {
            get
            {
                return new string[4] { FirstCol, SecondCol, ThirdCol, FourthCol };
            }
        }
    }
}

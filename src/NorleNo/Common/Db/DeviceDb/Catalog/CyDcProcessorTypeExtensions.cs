/*
 * Turns a processor type into a short display name. CortexM0, M3, M4 and M7 become CM0, CM3, CM4
 * and CM7. CortexM0p becomes CM0+, or CM0p when alphaOnly asks for letters and digits only. Any
 * other type keeps its enum name.
 */
using System;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public static class CyDcProcessorTypeExtensions
    {
        public static string ToShortString(this CyDcProcessorType type, bool alphaOnly)
        {
            string longCompCatName;

            switch (type)
            {
                case CyDcProcessorType.CortexM7:
                case CyDcProcessorType.CortexM4:
                case CyDcProcessorType.CortexM3:
                case CyDcProcessorType.CortexM0:
                    longCompCatName = type.ToString().Replace("Cortex", "C");
                    break;
                case CyDcProcessorType.CortexM0p:
                    if (alphaOnly)
                        longCompCatName = "CM0p";
                    else
                        longCompCatName = "CM0+";
                    break;
                default:
                    longCompCatName = type.ToString();
                    break;
            }

            return longCompCatName;
        }
    }

}

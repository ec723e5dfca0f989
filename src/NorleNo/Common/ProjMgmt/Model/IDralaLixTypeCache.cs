/*
 * Looks up enum types by name; GetEnumValue reports success as a bool and returns the integer
 * through its out parameter, and one GetTypeList overload omits the excluded names.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public interface IDralaLixTypeCache
    {
        List<string> GetTypeList();
        List<string> GetTypeList(List<string> excludeNames);
        IEnumerable<CySimpleEnumSet> GetTypes();
        bool IsKnownEnum(string name);
        CySimpleEnumSet GetEnum(string name);
        bool GetEnumValue(string name, out int intVal);
    }
}

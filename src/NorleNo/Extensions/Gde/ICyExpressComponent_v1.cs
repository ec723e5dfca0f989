/*
 * Extends the parameter edit hook with variable-name handling: names proposed for a new instance,
 * reactions to instance and dependent renames, registration with a manager, and lists of owned and
 * dependent names.
 */
using System.Collections.Generic;

using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Gde
{
    public interface ICyExpressComponent_v1 : ICyParamEditHook_v1
    {
        IEnumerable<KeyValuePair<string, string>> GetNewVarNames(ICyInstQuery_v1 query, string newInstName);

        void InstanceNameChanged(ICyInstEdit_v1 edit);

        void DependentVarNameChanged(string oldName, string newName, ICyInstEdit_v1 edit);

        void RegisterAll(ICyInstQuery_v1 query, ICyExpressMgr_v1 mgr);

        IEnumerable<string> GetOwnedVarNames(ICyInstQuery_v1 query);

        IEnumerable<string> GetDependentVarNames(ICyInstQuery_v1 query);
    }
}

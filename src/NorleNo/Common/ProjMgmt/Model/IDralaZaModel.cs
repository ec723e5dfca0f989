/*
 * Exposes, as a disposable resource model, the selected versions of design-wide components and of
 * the boot component. Callers can ask for the selected supported or valid components, their
 * datasheets sorted by CyCompDoc, and the available versions for a base name. CheckIsValid returns
 * a CyErr keyed by component name. The Update methods change the selection.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model
{
    public interface IDralaZaModel : ICyResourceModel, IDisposable
    {
        void UpdateBootToLatest();

        CyCompName GetSelectedBootVersion();

        IDictionary<string, CyCompName> GetSelectedSupportedComponents();

        IList<CyCompName> GetSelectedValidComponents(IEnumerable<CyCompName> instCompNames);

        SortedList<CyCompDoc, string> GetSortedSelectedSupportedComponentDataSheets();

        SortedList<CyCompDoc, string> GetSortedSelectedValidComponentDataSheets(IEnumerable<CyCompName> instCompNames);

        IDictionary<CyCompName, CyErr> CheckIsValid(ISet<CyCompName> instCompNames, IEnumerable<CyCompName> allSupportedDwComps);

        void UpdateComponentVersions(IEnumerable<CyCompName> updatedVersions);

        List<CyCompName> GetAvailableVersions(string compBaseName);

        string GetDwCompInstName(CyCompName compName);
    }
}

/*
 * Wraps one design document (a schematic, a UDB model or a project's design-wide resources) as a
 * list of component instances plus the bind context that resolves them, and answers version
 * questions about their components. Each public constructor pulls instances, a name and a bind
 * context from its source and passes them to the private constructor. The lookups combine two
 * sources: the local library reached through the bind context, and the web-content parcel
 * collection from the application plugin. A version can therefore be known locally, downloadable,
 * or neither.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Library.ComponentState;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.ComponentUpdateTool
{
    public class CyCutDocument
    {
        /// <summary>
        /// A copy of the source's instance sequence taken at construction, so instances the source
        /// adds later are not included.
        /// </summary>
        public readonly List<ICyCutInst> Insts;
        public readonly string CanonicalName;
        /// <summary>
        /// Supplies the component selector, library and component manager that every lookup below
        /// resolves against.
        /// </summary>
        private readonly CyInstBindContext BindContext;
        /// <summary>The document the versions are changed in (the schematic, UDB or design-wide resources).</summary>
        internal readonly ICyComponentUpdateDocument UpdateDocument;

        public CyCutDocument(CySchematic schematic)
            :this(Convert(schematic.Insts), schematic.FileName, new CyEditorInstBindContext(schematic), schematic)
        {
        }

        public CyCutDocument(CyUdbModel udb)
            :this(udb.Insts, udb.FileName, new CyUdbModelProxyHost(udb).EvalContext, udb)
        {
        }

        public CyCutDocument(CyPrjMgmtProjectPrivoNoExe owningPrj)
            :this(owningPrj.DWRMgr.DwInsts, owningPrj.DWRMgr.CanonicalName, new CyElabInstBindContext(owningPrj), owningPrj.DWRMgr)
        {
        }

        private CyCutDocument(IEnumerable<ICyCutInst> insts, string canonicalName, CyInstBindContext bindContext,
            ICyComponentUpdateDocument updateDocument)
        {
            UpdateDocument = updateDocument;
            Insts = new List<ICyCutInst>(insts);
            CanonicalName = canonicalName;
            BindContext = bindContext;
        }

        /// <summary>
        /// Re-yields schematic instances as ICyCutInst so the schematic constructor can share the
        /// private constructor's signature. The sequence is lazy and is walked once, when the
        /// private constructor copies it into Insts.
        /// </summary>
        private static IEnumerable<ICyCutInst> Convert(IEnumerable<CyInst> insts)
        {
            foreach (CyInst inst in insts)
            {
                yield return inst;
            }
        }

        /// <summary>
        /// Gathers versions of the component's base name from the web-content parcels and from the
        /// local library. A set removes duplicates, and the result is returned newest first.
        /// </summary>
        public List<CyCompName> GetSortedAvailableVersion(CyCompName name)
        {
            HashSet<CyCompName> availableVersions = new HashSet<CyCompName>();

            CyWcdMgr mgr = CyAddinManager.GetAppPlugin().WebContentMgr;
            var wcdComponents = mgr.ParcelCollection.Components(true);

            foreach (CyWcdComponent component in wcdComponents)
            {
                DralaZaelector compSel = BindContext.ComponentSelector;
                // Web-content components are considered only when the bind context has a selector.
                // With a null selector this loop adds nothing, and only library symbols remain.
                if (name.BaseName == component.Name.BaseName && compSel != null)
                {
                    if (!component.IsValid(compSel.GetDevices()))
                    {
                        continue;
                    }
                    availableVersions.Add(component.Name);
                }
            }

            var components = BindContext.Library.GetMatchingSymbols(name.BaseName, BindContext.ComponentSelector);

            foreach (CyComponentMaster component in components)
            {
                var compName = new CyCompName(component.StorageName);
                availableVersions.Add(compName);
            }

            List<CyCompName> sorted = new List<CyCompName>(availableVersions);

            // The comparison is reversed (y against x), so the order is descending: versions 1.2,
            // 2.0 and 1.5 come out as 2.0, 1.5, 1.2.
            sorted.Sort((x, y) => y.Version.CompareTo(x.Version));

            return sorted;
        }

        public string GetDatasheetFor(CyCompName compName)
        {
            return GetDatasheetFor(compName, BindContext);
        }

        static string GetDatasheetFor(CyCompName compName, CyInstBindContext bindContext)
        {
            var res = CyInst.GetDataSheetPath(bindContext, compName.ComponentName);
            // A failed lookup yields an empty string rather than an error, so callers must treat
            // an empty result as having no datasheet.
            if (!res.IsOk)
            {
                return String.Empty;
            }
            return res.Value;
        }

        public string GetStateText(CyCompName name)
        {
            return GetStateText(BindContext.ComponentManager, BindContext.ComponentSelector, name);
        }

        /// <summary>
        /// A locally known version gets empty text unless its state rule is Prototype, Obsolete or
        /// Incompatible. A version missing locally is "Downloadable" when some parcel provides it,
        /// otherwise "Unknown".
        /// </summary>
        static string GetStateText(ICyComponentManager mgr, DralaZaelector compSel, CyCompName compName)
        {
            string stateText;
            if (mgr.Library.IsKnownVersion(compSel, compName))
            {
                stateText = String.Empty;
                DralaZatateRule rule;
                var error = mgr.ComponentStateMap.GetComponentState(compName.ComponentName, new DralaZatateSelector(compSel), mgr.Library, out rule, false);
                // A failed lookup, a null rule or any other rule type leaves the text empty.
                if (error.IsOk && rule != null)
                {
                    switch (rule.Type)
                    {
                        case DralaZatateNameType.Prototype:
                            stateText = "Prototype";
                            break;
                        case DralaZatateNameType.Obsolete:
                            stateText = "Obsolete";
                            break;
                        case DralaZatateNameType.Incompatible:
                            stateText = "Incompatible";
                            break;
                    }
                }
            }
            else if (CyAddinManager.GetAppPlugin().WebContentMgr.ParcelCollection.GetParcelByComponent(compName) != null)
            {
                stateText = "Downloadable";
            }
            else
            {
                stateText = "Unknown";
            }

            return stateText;
        }

        /// <summary>
        /// Returns null for versions the local library already knows, so a non-null result means
        /// the version has to come from a parcel. For unknown versions, the parcel lookup's result,
        /// possibly null, is returned as is.
        /// </summary>
        internal CyWcdParcel GetParcel(CyCompName compName)
        {
            CyLibrary library = BindContext.ComponentManager.Library;
            var parcel = library.IsKnownVersion(BindContext.ComponentSelector, compName) ? null : CyAddinManager.GetAppPlugin().WebContentMgr.ParcelCollection.GetParcelByComponent(compName);
            return parcel;
        }
    }
}

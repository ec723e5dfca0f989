/*
 * Checks the PDL driver parameters of each elaborated instance against the project's PDL and turns
 * any mismatch into design-rule notices. ReloadDesignInfo must run before UpdateErrors: it clears
 * and refills the map from instance to error level, and UpdateErrors posts one notice for each
 * entry. GetComponentDataFromInst builds component data from the four driver parameters of an
 * instance, and ReloadDesignInfo then matches that data against the PDL path.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;

namespace NorleNo.Device.FitLib.DesignWideResources.DRC
{
    /// <summary>
    ///   Encapsulates the DRC rules for the DCM-specific DRC implementation
    ///   for the whole of build in respect to DRIVER_NAME parameter of resource instances
    /// </summary>
    internal class CyInstPdlChecker : ICyDRCGenerator
    {
        public void ReloadDesignInfo(CyFullDesign design)
        {
            // Clearing before any early return means a design that fails a check below leaves the
            // map empty, so UpdateErrors reports nothing rather than stale results.
            m_errInsts.Clear();

            if (design == null || design.ElabRoot == null)
            {
                return;
            }

            CyPrjMgmtProjectPrivoNoExe project = design.ElabRoot.Project as CyPrjMgmtProjectPrivoNoExe;

            if (project == null)
            {
                return;
            }

            // Devices that do not use driver-style APIs are never checked.
            if (!project.SelectedDevice.UsesDriverStyleApis())
            {
                return;
            }

            if (string.IsNullOrEmpty(project.PdlPath))
            {
                return;
            }

            foreach (CyInst inst in design.FindAllElabInsts())
            {
                CyRsltOrErr<CySchematicComponentData> rslt = GetComponentDataFromInst(inst);
                // A parameter read error and an instance with no driver name or version (ok
                // result, null data) are both skipped without recording anything.
                if (!rslt.IsOk || rslt.Value == null)
                {
                    continue;
                }

                CyRsltOrErr<CyPdlDRCErroLevel> drc =
                    CyPdlMgr.MatchPdlComponentVersion(rslt.Value, project.PdlPath);
                // A failed match is ignored rather than reported, and a NONE level is not stored;
                // the indexer overwrites any earlier entry for the same instance.
                if (drc.IsOk && (drc.Value != CyPdlDRCErroLevel.NONE))
                {
                    m_errInsts[inst] = drc.Value;
                }
            }
        }

        /// <summary>
        /// Returns ok with null data when the name or version is empty, and an error when a
        /// parameter read fails, the name is not a valid identifier, or the version cannot be
        /// parsed.
        /// </summary>
        public static CyRsltOrErr<CySchematicComponentData> GetComponentDataFromInst(CyInst inst)
        {
            CySchematicComponentData data = null;
            CyRsltOrErr<string> driverName = inst.GetParamValue<string>("CY_PDL_DRIVER_NAME");
            CyRsltOrErr<string> driverVersion = inst.GetParamValue<string>("CY_PDL_DRIVER_REQ_VERSION");
            CyRsltOrErr<string> driverVariant = inst.GetParamValue<string>("CY_PDL_DRIVER_VARIANT");
            CyRsltOrErr<string> driverSubgroup = inst.GetParamValue<string>("CY_PDL_DRIVER_SUBGROUP");

            // Each check runs only while err is ok, so the error from the first failing parameter
            // read is kept.
            CyErr err = driverName.Error;
            if (err.IsOk)
            {
                err = driverVersion.Error;
            }

            if (err.IsOk)
            {
                err = driverVariant.Error;
            }

            if (err.IsOk)
            {
                err = driverSubgroup.Error;
            }

            if (err.IsOk && !string.IsNullOrEmpty(driverName.Value) && !string.IsNullOrEmpty(driverVersion.Value))
            {
                string driverNameStr = driverName.Value;
                // For example, "bundle:foo" becomes the name "foo" and creates bundle data, which
                // does not use the variant or subgroup.
                bool isBundle = driverNameStr.StartsWith("bundle:");
                if (isBundle)
                {
                    driverNameStr = driverNameStr.Substring("bundle:".Length);
                }
                string driverVariantStr = driverVariant.Value;
                string driverSubgroupStr = driverSubgroup.Value;

                err = CyBasic.IsValidIdentifierName(driverNameStr);
                if (err.IsOk)
                {
                    CyVersion version = CyVersion.Create(driverVersion.Value);
                    // A null result from CyVersion.Create means the version text could not be
                    // parsed.
                    if (version == null)
                    {
                        err = new CyErr("Invalid version number '{0}' for '{1}' in component '{2}'",
                                         driverVersion.Value, "CY_PDL_DRIVER_REQ_VERSION",
                                         inst.HierName);
                    }
                    else
                    {
                        // Variant and subgroup are passed as read, so they may be null or empty.
                        data = isBundle
                            ? CySchematicComponentData.CreateBundle(driverNameStr, version)
                            : CySchematicComponentData.CreateComponent(driverNameStr, driverSubgroupStr,
                                                                                  driverVariantStr, version);
                    }
                }
            }

            return err.IsOk
                ? new CyRsltOrErr<CySchematicComponentData>(data)
                : new CyRsltOrErr<CySchematicComponentData>(err);
        }

        #region ICyDRCGenerator Members

        /// <summary>
        /// Uses the map filled by the last ReloadDesignInfo call; each instance gets a notice that
        /// points to its own document location.
        /// </summary>
        public void UpdateErrors(ICyResourceModel model)
        {
            foreach (CyInst inst in m_errInsts.Keys)
            {
                CyDocLoc[] objectsWithError = new CyDocLoc[] { inst.CreateDocLoc() };

                // Any level not listed in this switch produces no notice.
                switch (m_errInsts[inst])
                {
                    case CyPdlDRCErroLevel.NOTFOUND:
                        prj.ErrorDriverNotFoundInPdl(model.NoticeSet, CyResourceModel.GetProjectId(model), 
                            model, objectsWithError, inst.ComponentName);
                        break;
                    case CyPdlDRCErroLevel.MAYBEINCOMPATIBLE:
                        prj.WarningPdlIncompatible(model.NoticeSet, CyResourceModel.GetProjectId(model), 
                            model, objectsWithError, inst.ComponentName);
                        break;
                    case CyPdlDRCErroLevel.INCOMPATIBLE:
                        prj.ErrorPdlIncompatible(model.NoticeSet, CyResourceModel.GetProjectId(model),
                            model, objectsWithError, inst.ComponentName);
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Holds only the instances whose PDL match returned a level other than NONE.
        /// </summary>
        private readonly Dictionary<CyInst, CyPdlDRCErroLevel> m_errInsts = new Dictionary<CyInst, CyPdlDRCErroLevel>();
    }
}

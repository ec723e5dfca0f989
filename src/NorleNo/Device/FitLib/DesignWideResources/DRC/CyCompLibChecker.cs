/*
 * Design-rule check that flags a component library used at more than one version in the same
 * design. UpdateErrors takes the elaborated instances whose component master has a LIBRARY
 * representation and groups them by the component's base name. Each group gathers every instance's
 * location and a label of name with version. One notice is raised for each base name whose group
 * mixes versions. ReloadDesignInfo supplies the design, and without one no check runs.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.DRC
{
    public class CyCompLibChecker : ICyDRCGenerator
    {
        /// <summary>
        /// Accumulates the instances of one library base name and tracks whether their versions
        /// differ.
        /// </summary>
        private class CyStaticLibData
        {
            private bool m_containsMultipleVersions;
            private List<CyDocLoc> m_docLocs;
            private List<string> m_instStrings;
            private CyCompName m_firstCompName;

            public CyStaticLibData()
            {
                m_containsMultipleVersions = false;
                m_docLocs = new List<CyDocLoc>();
                m_instStrings = new List<string>();
                m_firstCompName = null;
            }

            public void Add(CyCompName compName, CyInst inst)
            {
                if (m_firstCompName == null)
                {
                    m_firstCompName = compName;
                }
                else
                {
                    // Each version is compared only with the first one seen, and the flag never
                    // clears. For versions 1.0, 1.0, 2.0, it is set on the third add.
                    m_containsMultipleVersions |= (m_firstCompName.Version.CompareTo(compName.Version) != 0);
                }
                m_docLocs.Add(inst.CreateDocLoc());
                // The label is the user-given name followed by the dotted version in parentheses;
                // Instances joins these labels with commas for the notice.
                m_instStrings.Add(string.Format("{0} ({1})", inst.GetUserGivenName(), compName.DottedVersion));
            }

            public IEnumerable<CyDocLoc> DocLocs
            {
                get { return m_docLocs; }
            }

            public string Instances
            {
                get { return string.Join(", ", m_instStrings.ToArray()); }
            }
            public bool ContainsMultipleVersions
            {
                get { return m_containsMultipleVersions; }
            }
        }
        CyFullDesign m_design = null;

        #region ICyDRCGenerator Members

        public void ReloadDesignInfo(CyFullDesign design)
        {
            m_design = design;

        }

        public void UpdateErrors(ICyResourceModel model)
        {
            // only check the insts from the top schematic (currently contained in the elab root).  Since we don't compile down all the client layers, 
            // I can't check this on the embeds or ops.
            Dictionary<string, CyStaticLibData> rslt = new Dictionary<string, CyStaticLibData>();
            if (m_design == null)
            {
                return;
            }
            foreach (CyInst inst in m_design.FindAllElabInsts())
            {
                CyComponentMaster master = m_design.ElabRoot.Project.Library.GetComponentMaster(inst.ComponentName, m_design.CreateInstBindContext().ComponentSelector);
                // Instances with no master, or with a master lacking a LIBRARY representation, are
                // skipped.
                if (master != null && master.HasRepresentation(CyComponentRepTypeEnums.LIBRARY))
                {
                    CyCompName compName = new CyCompName(inst.ComponentName);
                    CyStaticLibData cur;
                    // Keyed by base name, so different versions of the same component land in one
                    // entry.
                    if (!rslt.TryGetValue(compName.BaseName, out cur))
                    {
                        cur = new CyStaticLibData();
                        rslt.Add(compName.BaseName, cur);
                    }
                    cur.Add(compName, inst);
                }
            }

            foreach (string libBaseName in rslt.Keys)
            {
                CyStaticLibData data = rslt[libBaseName];
                if (data.ContainsMultipleVersions)
                {
                    // One notice per mixed base name, carrying every instance's location and the
                    // joined labels.
                    fit.MultipleCmpVersionsWithLibs(model.NoticeSet, CyResourceModel.GetProjectId(model), model, data.DocLocs, libBaseName, data.Instances);
                }
            }
        }
        #endregion
    }
}

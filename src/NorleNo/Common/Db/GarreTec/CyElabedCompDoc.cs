using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The datasheet of a component used in an elaborated design: the documentation path the
    /// instance was bound to, rather than the library's default datasheet.
    /// </summary>
    public class CyElabedCompDoc : CyCompDoc
    {
        private readonly string m_path;

        public CyElabedCompDoc(string path, CyCompName componentName, DralaZaelector compSel, ICyComponentManager project)
            : base(componentName, compSel, project)
        {
            m_path = path;
        }

        public override string Path
        {
            get { return m_path; }
        }

        public override List<string> AllPaths()
        {
            return new List<string> { m_path };
        }
    }
}

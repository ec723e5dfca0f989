/*
 * Describes the documents that can be opened for a project: each kind gives a display name, a path
 * or URL, a PDF command-line argument and the list of local files it resolves to. The project
 * datasheet and PDL documentation point at fixed files, component documents look up their
 * datasheets through the component library, and device documents carry only a URL. CyDeviceDocSet
 * groups the device-level documents with the system reference guides and hands them out in two
 * groups, while the comparer sorts component documents by name with cy_boot first.
 */
using System;
using System.Collections.Generic;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.ProjMgmt.Model
{
    public abstract class CyDatasheetDoc
    {
        /// <summary>
        /// Every local file the document resolves to; this can be empty for documents reached only
        /// by URL.
        /// </summary>
        public abstract List<string> AllPaths();

        public string Name { get; protected set; }
        public string PdfCommandLineArg { get; protected set; }
        public virtual string Path { get; protected set; }

        /// <summary>
        /// Tells callers whether Path is a URL rather than a file; the base answer is false.
        /// </summary>
        public virtual bool IsURL { get { return false; } }

        protected CyDatasheetDoc() { }
    }

    public class CyProjectDatasheetDoc : CyDatasheetDoc
    {
        private bool m_IsURL;

        public CyProjectDatasheetDoc(string projName, string projPath)
        {
            this.Name = CyPrjMgmtResource.ProjectDatasheetExplorerTreeViewNodeName;
            this.PdfCommandLineArg = string.Empty;
            // The generated datasheet's file name comes from the project name and sits directly in
            // the project folder.
            this.Path = System.IO.Path.Combine(projPath, NordaVexGenGenerator.GetOutputDatasheetName(projName, true));
            // Only a path ending in exactly .rtf is flagged as a URL; any other ending is treated
            // as a file.
            this.m_IsURL = this.Path.EndsWith(".rtf");
        }

        public override bool IsURL
        {
            get { return this.m_IsURL; }
        }

        public override List<string> AllPaths()
        {
            return new List<string>(new string[] { this.Path });
        }
    }

    public class CyPdlDoc : CyDatasheetDoc
    {
        /// <summary>
        /// Returns null when the project has no PDL documentation path, so callers must check the
        /// result.
        /// </summary>
        public static CyPdlDoc CreateIfUsesDriverStyleApis(CyPrjMgmtProjectPrivoNoExe proj)
        {
            CyAbsPath path = CyPrjMgr.GetPdlDocumentationPath(proj);
            return (path != null) ? new CyPdlDoc(path.ToString()) : null;
        }

        public CyPdlDoc(string path)
        {
            this.Name = CyPrjMgmtResource.PdlDocumentationName;
            this.PdfCommandLineArg = string.Empty;
            this.Path = path;
        }

        public override bool IsURL { get { return false; } }

        public override List<string> AllPaths()
        {
            return new List<string>(new string[] { this.Path });
        }
    }

    public class CyCompDoc : CyDatasheetDoc
    {
        private DralaZaelector m_compSel;
        private ICyComponentManager m_project;
        private List<string> m_paths;

        /// <summary>
        /// Orders by Name with string.Compare; if either argument is null the two count as equal.
        /// </summary>
        public static int Compare(CyCompDoc docA, CyCompDoc docB)
        {
            if (docA != null && docB != null)
            {
                return string.Compare(docA.Name, docB.Name);
            }
            
            return 0;
        }

        /// <summary>
        /// Resolved through the library and the component selector on every read, not cached; null
        /// when the library has no master for this name.
        /// </summary>
        public override string Path
        {
            get
            {
                CyLibrary lib = this.m_project.Library;
                CyComponentMaster master = lib.GetComponentMaster(Name, m_compSel);
                if (master != null)
                {
                    return CyDatasheetProvider.GetDatasheet(master, m_compSel, lib, false);
                }
                return null;
            }
        }

        public CyCompDoc(CyCompName componentName, string schematicPath, ICyComponentManager project)
            : this(componentName, project.GetSelector(schematicPath), project) { }

        public CyCompDoc(CyCompName componentName, DralaZaelector compSel, ICyComponentManager project)
        {
            this.Name = componentName.ComponentName;
            this.PdfCommandLineArg = componentName.GetPdfNamedDest();
            this.m_compSel = compSel;
            this.m_project = project;
        }

        public override List<string> AllPaths()
        {
            // The path list is looked up once and cached, and later calls return the same list
            // object, so a caller that changes it changes the cache. With no matching master the
            // cache becomes an empty list and the lookup is not retried.
            if (m_paths == null)
            {
                CyLibrary lib = this.m_project.Library;
                CyComponentMaster master = lib.GetComponentMaster(Name, m_compSel);
                if (master != null)
                {
                    m_paths = CyDatasheetProvider.GetDatasheetPaths(master, m_compSel, lib, false);
                }
                else
                {
                    m_paths = new List<string>(0);
                }
            }
            return m_paths;
        }
    }

    public class CyBootComesFirstCompDocComparer : IComparer<CyCompDoc>
    {
        public int Compare(CyCompDoc x, CyCompDoc y)
        {
            // Null documents sort before any document; two nulls are equal.
            if (x == null && y == null) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            int retVal = CyCompDoc.Compare(x, y);
            // The cy_boot rule applies only when the names differ, and x is tested first, so when
            // both base names are cy_boot the result is -1.
            if (retVal != 0)
            {
                CyCompName name1 = new CyCompName(x.Name);
                CyCompName name2 = new CyCompName(y.Name);
                if (name1.BaseName.Equals("cy_boot"))
                {
                    return -1;
                }
                if (name2.BaseName.Equals("cy_boot"))
                {
                    return 1;
                }
            }
            return retVal;
        }
    }

    // Note: a CyDeviceDoc isn't necessarily for a device, but that's the name this code was orginally developed with.

    public class CyDeviceDoc : CyDatasheetDoc
    {
        /// <summary>
        /// Device documents are always reached by URL, which is held in Path.
        /// </summary>
        public override bool IsURL { get { return true; } }

        public CyDeviceDoc(string name, string url)
        {
            this.Name = name;
            this.PdfCommandLineArg = string.Empty;
            this.Path = url;
        }

        public override List<string> AllPaths()
        {
            // No local files, so device documents add nothing to path lists.
            return new List<string>(0);
        }
    }

    public class CyDeviceDocSet
    {
        public List<string> SystemReferenceGuidePaths
        {
            get
            {
                // Built fresh on each read from every guide's AllPaths, in guide order, which can
                // trigger each guide's library lookup.
                List<string> paths = new List<string>();
                foreach (CyDatasheetDoc doc in m_systemReferenceGuides)
                {
                    paths.AddRange(doc.AllPaths());
                }
                return paths;
            }
        }

        public string DatasheetUrl
        {
            get { return m_DeviceFamilyDataSheet.Path ; }
        }

        public string TechnicalReferenceManualUrl
        {
            get { return m_archTRM.Path; }
        }

        public string PdlPath
        {
            get { return (m_pdlDoc != null) ? m_pdlDoc.Path : null; }
        }

        public CyDeviceDocSet(CyDeviceDoc archTRM, CyDeviceDoc devFamDS, IEnumerable<CyCompDoc> srg, CyPdlDoc pdlDoc)
        {
            m_archTRM = archTRM;
            m_DeviceFamilyDataSheet = devFamDS;
            // Copies the guides into a new list, so later changes to the caller's sequence are not
            // seen; a null sequence makes the List constructor throw.
            m_systemReferenceGuides = new List<CyCompDoc>(srg);
            m_pdlDoc = pdlDoc;
        }

        /// <summary>
        /// Yields the TRM, the family datasheet and the PDL document in that order, skipping any
        /// that are null.
        /// </summary>
        public IEnumerable<CyDatasheetDoc> GetNonDwCompDatasheets()
        {
            if (m_archTRM != null)
            {
                yield return m_archTRM;
            }
            if (m_DeviceFamilyDataSheet != null)
            {
                yield return m_DeviceFamilyDataSheet;
            }
            if (m_pdlDoc != null)
            {
                yield return m_pdlDoc;
            }
        }

        public IEnumerable<CyDatasheetDoc> GetDwCompDatasheets()
        {
            foreach (CyDatasheetDoc doc in m_systemReferenceGuides)
            {
                yield return doc;
            }
        }


        private CyDeviceDoc m_archTRM;
        private CyDeviceDoc m_DeviceFamilyDataSheet;
        private List<CyCompDoc> m_systemReferenceGuides;
        private CyPdlDoc m_pdlDoc;
    }
}

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using CyB = NorleNo.Common.Base.CyBasic;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The project & library factory.  This class is the factory
    /// for accessing the disk-based persistance and runtime interface
    /// for all projects and libraries.  A project or library will not
    /// be in memory unless some system has requested some information
    /// about the project.  As such, this factory must be used to obtain
    /// the project instance.
    /// 
    /// The project factory implements the CyIEditorFactory which allows it to
    /// defer any ICyDocument instancing of itself to the factory.  This really
    /// is just used for the project/library file, not the project or library
    /// itself.
    /// </summary>
    public class CyPrjMgmtPrjFactory : ICyPlugin, ICyEditorFactory, IDisposable
    {
        // The following static Guid MUST NOT be changed. It has been assigned and set in stone!
        private static readonly Guid PLUGIN_GUID = new Guid("31F1D418-4E69-4E70-B12D-1ED7DA3E2273");
        private readonly object m_lock = new object();

        private Dictionary<string, WeakReference> m_projectCache;
        private HashSet<string> m_errProjects;
        private CyPluginInfo m_info;
        private WellaTo m_framework;
        private Dictionary<string, Guid> m_prjToIdMap;

        public const string PROJECT_IDS_FILENAME = "project_ids.txt";
        public CyPrjMgmtPrjFactory()
        {
            // Keys are canonical project file paths, compared case-insensitively.
            m_projectCache = new Dictionary<string, WeakReference>(StringComparer.OrdinalIgnoreCase);
            m_errProjects = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            m_info = new CyPluginInfo(
                            GetType(),
                            PLUGIN_GUID,
                            CyPluginInfo.GetAssemblyVersion(System.Reflection.Assembly.GetAssembly(GetType())),
                            "Project Factory",
                            "Galdenia Semiconductor",
                            string.Format("The Project Factory is used to retrieve instances of {0} projects.", System.Windows.Forms.Application.ProductName)
                            );
            
            // Referencing the event keeps it from being reported as unused. This class never
            // raises it, because Extensions is fixed.
            ZalroVio.SuppressUnused(this.ExtensionsHandledChanged);
        }

        public static string GetComponentPath(string canonicalItemName, out CyErr err)
        {
            string parentP = CyPrjMgmtPrjFactory.GetProjectDirectory(canonicalItemName, out err);
            if (err.IsNotOk)
            {
                return string.Empty;
            }
            else if (string.IsNullOrEmpty(parentP))
            {
                return string.Empty;
            }

            string tail_pj = CyPrjMgmtPrjFactory.GetProjectTail(canonicalItemName, out err);
            if (err.IsNotOk)
            {
                return string.Empty;
            }
            else if (string.IsNullOrEmpty(tail_pj))
            {
                return string.Empty;
            }
            string[] parts = tail_pj.Split(new char[] { Path.DirectorySeparatorChar },
                                            StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return string.Empty;
            }


            string ans;
            // The component folder is the first segment under the project folder. For example,
            // "C:\w\blink.cydsn\Comp1\Comp1.cysym" gives "C:\w\blink.cydsn\Comp1".
            err = CyBasicPath.Combine(parentP, parts[0], out ans);
            return ans;
        }

        /// <summary>
        /// Gets the component containing specified file.  If the component 
        /// cannot be determined, an error is set, and the method returns null.
        /// </summary>
        /// <param name="project">The project within which to search.</param>
        /// <param name="canonicalName">The path whose containing component we are seeking.</param>
        /// <param name="err">Any error encountered.</param>
        /// <returns>The component.  If it cannot be found, null is returned and an error is set.</returns>
        public static string GetComponentName(CyPrjMgmtProject project, string canonicalName, out CyErr err)
        {
            err = CyErr.Ok;

            ICyPrjMgmtItem item = null;

            // Walks up from the path until some project item matches, so a file that is not itself
            // in the project still resolves through its nearest listed folder.
            for(string path = canonicalName; item == null && !string.IsNullOrEmpty(path); path = Path.GetDirectoryName(path))
            {
                item = project.FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert(path).Value, true);
            }
            // Climbs item parents until a component is reached. Reaching the root without one
            // leaves item null, which produces the error below.
            for (; item != null && !(item is CyPrjMgmtComponent); item = item.Parent)
            {
                ;
            }

            CyPrjMgmtComponent component = item as CyPrjMgmtComponent;
            if (component != null)
            {
                return component.DisplayName;
            }

            err = new CyErr("Unable to find component for file '{0}'.", canonicalName);
            return null;
        }

        /// <summary>
        /// Makes the canonical project name.
        /// </summary>
        /// <param name="projectParent">The project parent.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="errors">The errors.</param>
        /// <param name="prjType">PTYPE_DB_DESIGN or PTYPE_DB_LIBRARY</param>
        /// <returns>Canonical path of the project, including the .cyprj file name.</returns>
        public static string MakeProjectName(string projectParent, string projectName, CyPrjType prjType, out CyErr errors)
        {
            string projFilePath = string.Empty;

            // First, make sure the project name is a valid file pth
            errors = CyFile.IsValidName(projectName);
            if (errors.IsOk)
            {
                // Make the project parent "canonical"
                string projParentPath = CyPathUtil.MakeSlashesUniform(projectParent);
                string projRootPath = CyPathUtil.GetPathRoot(projParentPath, out errors);
                if (errors.IsOk)
                {
                    // If the project parent == the project parent root, add
                    // a path separator to the end (i.e. C: becomes C:\).
                    if (CyB.StringEqual(projParentPath, projRootPath)
                       && !projParentPath.EndsWith(CyPathUtil.PathDirSeperator))
                    {
                        projParentPath += CyPathUtil.PathDirSeperator;
                    }

                    if (!CyPathUtil.IsCanonical(projParentPath))
                    {
                        errors = new CyErr(CyPrjMgmtResource.PrjPathNotCanonical);
                    }
                    else
                    {
                        switch (prjType)
                        {
                            case CyPrjType.DESIGN:
                                // The layout is <parent>\<name>.cydsn\<name>.cyprj, so "C:\w" and
                                // "blink" give "C:\w\blink.cydsn\blink.cyprj". Libraries use
                                // ".cylib" the same way. Any other type leaves the result empty.
                                projFilePath = Path.Combine(projParentPath, projectName + ".cydsn");
                                projFilePath = Path.Combine(projFilePath, projectName + ".cyprj");
                                break;
                            case CyPrjType.LIBRARY:
                                projFilePath = Path.Combine(projParentPath, projectName + ".cylib");
                                projFilePath = Path.Combine(projFilePath, projectName + ".cyprj");
                                break;
                        }
                    }
                }
            }

            return projFilePath;
        }

        // Get the default project for the given project path
        static private int GetProjectDirDefIdx(string projectPath, out CyPrjType prjType)
        {
            // Returns the start of the later of ".cydsn" and ".cylib", and the type of that one,
            // so the innermost project folder wins. For example, "C:\w\a.cydsn\b.cylib\x.c" gives
            // the index of ".cylib" and LIBRARY. If neither is present, both stay -1, the result
            // is -1 and the type stays ZZZ.
            int typeDsn = -1;
            int typeLib = -1;
            prjType = CyPrjType.ZZZ;
            if (projectPath.IndexOf(".cydsn", StringComparison.OrdinalIgnoreCase) >= 0
                || projectPath.IndexOf(".cylib", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                typeDsn = projectPath.LastIndexOf(".cydsn", StringComparison.OrdinalIgnoreCase);
                prjType = CyPrjType.DESIGN;
                typeLib = projectPath.LastIndexOf(".cylib", StringComparison.OrdinalIgnoreCase);
                if (typeLib > typeDsn)
                {
                    prjType = CyPrjType.LIBRARY;
                }
            }
            return (typeDsn > typeLib) ? typeDsn : typeLib;
        }

        // Is the project path valid
        // This checks whether the path is valid in the sense of the file system (i.e., have invalid
        // characters, etc).  It also checks the project name to ensure that it is within the
        // project directory
        private static CyErr IsValidWithinProjectPath(string projectPath, out int idx, out CyPrjType prjType, out string canonicalProjectPath)
        {
            // Slashes are made uniform before the canonical check. The normalised path is handed
            // back so callers index into the same string that idx refers to. The public overload
            // below checks the path as given.
            canonicalProjectPath = CyPathUtil.MakeSlashesUniform(projectPath);
            if (!CyPathUtil.IsCanonical(canonicalProjectPath))
            {
                idx = -1;
                prjType = CyPrjType.ZZZ;
                return new CyErr(CyPrjMgmtResource.PrjPathNotCanonical);
            }
      
            idx = GetProjectDirDefIdx(canonicalProjectPath, out prjType);
            // Check out whether the project path exists in the path
            if (idx < 0)
            {
                return new CyErr(string.Format(CyPrjMgmtResource.NoProjectInPath, projectPath));
            }

            // Since the project path exists, return Ok
            return CyErr.Ok;
        }

        // Is the project path valid
        // This checks whether the path is valid in the sense of the file system (i.e., have invalid
        // characters, etc).  It also checks the project name to ensure that it is within the
        // project directory
        public static bool IsValidWithinProjectPath(string projectPath, out CyErr errors)
        {
            if (!CyPathUtil.IsCanonical(projectPath))
            {
                errors = new CyErr(CyPrjMgmtResource.PrjPathNotCanonical);
                return false;
            }

            CyPrjType pt;
            int idx = GetProjectDirDefIdx(projectPath, out pt);
            // Check out whether the project path exists in the path
            if (idx < 0)
            {
                errors = new CyErr(string.Format(CyPrjMgmtResource.NoProjectInPath, projectPath));
                return false;
            }

            // Since it is Ok just return true
            errors = CyErr.Ok;
            return true;
        }

        public static CyErr IsValidProjectPath(string projectPath)
        {
            try
            {
                if (!CyPathUtil.IsCanonical(projectPath))
                {
                    return new CyErr(CyPrjMgmtResource.PrjPathNotCanonical);
                }

                string ext = Path.GetExtension(projectPath);
                if (!ext.Equals(".cyprj", StringComparison.OrdinalIgnoreCase))
                {
                    return new CyErr(string.Format(CyPrjMgmtResource.InvalidProjectPathExt, projectPath, ".cyprj"));
                }

                CyPrjType pt;
                int idx = GetProjectDirDefIdx(projectPath, out pt);
                if (idx < 0)
                {
                    return new CyErr(string.Format(CyPrjMgmtResource.InvalidProjectPath, projectPath));
                }
                // idx points at the ".cydsn"/".cylib" text. So for "C:\w\blink.cydsn\blink.cyprj"
                // the prefix is "C:\w\blink", its directory is "C:\w" and the file stem is
                // "blink".
                string projDirTest = projectPath.Substring(0, idx);
                string projectParent = Path.GetDirectoryName(projDirTest);
                string projectName = Path.GetFileNameWithoutExtension(projectPath);

                CyErr err;
                string projectPathTest = CyPrjMgmtPrjFactory.MakeProjectName(projectParent, projectName, pt, out err);
                if(err.IsNotOk)
                {
                    return err;
                }

                // Rebuilding the path from its own parent and file name and comparing
                // case-insensitively is the real test. "C:\w\blink.cydsn\blink.cyprj" rebuilds to
                // itself. "C:\w\blink.cydsn\other.cyprj" and "C:\w\blink.cydsn\sub\blink.cyprj"
                // rebuild to something else and are rejected.
                if (0 != string.Compare(projectPathTest, projectPath, StringComparison.OrdinalIgnoreCase))
                {
                    return new CyErr(string.Format(CyPrjMgmtResource.InvalidProjectPath, projectPath));
                }

            }
            catch(Exception ex)
            {
                return new CyErr(ex);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Gets the project parent from the given project path (e.g., C:\foo\bar\project1\project1.cydsn\project1.cyprj will
        /// return C:\foo\bar).
        /// </summary>
        /// <param name="projectPath"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static string GetProjectParent(string projectPath, out CyErr errors)
        {
            string projectPathToChecl;
            int idx;
            CyPrjType pt;

            errors = IsValidWithinProjectPath(projectPath, out idx, out pt, out projectPathToChecl);
            if(errors.IsNotOk)
            {
                return string.Empty;
            }

            // Remove(idx) keeps "C:\w\blink". Its last separator is also a valid position in the
            // full path, since both share that prefix, so the second Remove yields "C:\w".
            string parent = projectPathToChecl.Remove(idx);
            idx = parent.LastIndexOf(CyPathUtil.PathDirSeperator);

            errors = CyErr.Ok;
            return projectPathToChecl.Remove(idx); 
        }

        /// <summary>
        /// Given a project name or short name, calculates the project directory.
        /// </summary>
        /// <param name="projectPath">The project name or the short name.</param>
        /// <param name="errors">Any errors.  If the project path is NOT canonical, this will be set to a non-ok value.</param>
        /// <returns>The project directory.  If errors is not ok, this returns string.Empty.</returns>
        public static string GetProjectDirectory(string projectPath, out CyErr errors)
        {
            string projectPathToChecl;
            int idx;
            CyPrjType pt;

            errors = IsValidWithinProjectPath(projectPath, out idx, out pt, out projectPathToChecl);
            if (errors.IsNotOk)
            {
                return string.Empty;
            }

            // For example, "C:\w\blink.cydsn\src\main.c" gives "C:\w\blink.cydsn". The type cannot
            // be ZZZ here, because idx is non-negative only when one of the extensions was found.
            string parent = projectPathToChecl.Remove(idx);

            string addPath = string.Empty;

            switch (pt)
            {
                case CyPrjType.DESIGN:
                    addPath = ".cydsn";
                    break;
                case CyPrjType.LIBRARY:
                    addPath = ".cylib";
                    break;
            }
            parent += addPath;

            return parent;
        }

        /// <summary>
        /// Given any path calculates the associated project path (i.e.,
        /// get the file name without extension, then simply call
        /// MakeProejctName and return the project path.
        /// </summary>
        /// <param name="projectPath">The path to find a containing project
        /// path for.  This path's filename does not have to exist.</param>
        /// <param name="errors">Any errors.  If the project path is NOT 
        /// canonical, this will be set to a non-ok value.  If the path is
        /// not a valid path, this will be set to a non-ok value.  In the
        /// latter case, an empty string is returned.</param>
        /// <returns>The project directory.  If errors is not ok, this 
        /// returns string.Empty.</returns>
        public static string GetProjectPathFromPath(string projectPath, out CyErr errors)
        {
            // For example, "C:\w\blink.cydsn\src\main.c" gives the directory "C:\w\blink.cydsn"
            // and then "C:\w\blink.cydsn\blink.cyprj". An empty directory is passed straight back
            // along with the error from GetProjectDirectory.
            string pp = GetProjectDirectory(projectPath, out errors);
            if (string.IsNullOrEmpty(pp))
            {
                return pp;
            }

            CyPrjType pt = CyPrjType.ZZZ;
            GetProjectDirDefIdx(pp, out pt);
            string projName = Path.GetFileNameWithoutExtension(pp);
            string projDir = Path.GetDirectoryName(pp);
            string ans = MakeProjectName(projDir, projName, pt, out errors);
            return ans;
        }

        public static string GetProjectShortName(string projectPath, out CyErr errors)
        {
            string projectPathToChecl;
            int idx;
            CyPrjType pt;

            errors = IsValidWithinProjectPath(projectPath, out idx, out pt, out projectPathToChecl);
            if (errors.IsNotOk)
            {
                return string.Empty;
            }

            // For example, "C:\w\blink.cydsn\main.c" gives "blink".
            string parent = projectPathToChecl.Remove(idx);
            idx = parent.LastIndexOf(CyPathUtil.PathDirSeperator);
            parent = parent.Substring(idx + 1);

            errors = CyErr.Ok;
            return parent;
        }

        public static string GetProjectNameFromPersistent(string persistentPath, out CyErr errors)
        {
            errors = CyErr.Ok;
            string persistentPathToChecl = CyPathUtil.MakeSlashesUniform(persistentPath);
            // Unlike GetProjectDirDefIdx, ".cydsn" is preferred over ".cylib" regardless of
            // position, and the path is not checked for being canonical. When neither is found, an
            // empty string is returned with errors still Ok.
            int idx = persistentPathToChecl.LastIndexOf(".cydsn", StringComparison.OrdinalIgnoreCase);
            if(0 > idx)
            {
                idx = persistentPathToChecl.LastIndexOf(".cylib", StringComparison.OrdinalIgnoreCase);
            }
            if(idx < 0)
            {
                return string.Empty;
            }

            string parent = persistentPathToChecl.Remove(idx);

            // For example, "C:\w\blink.cydsn\blink.cyprj" leaves the prefix "C:\w\blink", which
            // gives "blink".
            string projectName = Path.GetFileNameWithoutExtension(parent);
            
            return projectName;
        }

        public static string GetProjectTail(string projectPath, out CyErr errors)
        {
            string projectPathToChecl;
            int idx;
            CyPrjType pt;

            errors = IsValidWithinProjectPath(projectPath, out idx, out pt, out projectPathToChecl);
            if (errors.IsNotOk)
            {
                return string.Empty;
            }

            int mult = -1;
            switch(pt)
            {
                case CyPrjType.DESIGN:
                    mult = ".cydsn".Length;
                    break;
                case CyPrjType.LIBRARY:
                    mult = ".cylib".Length;
                    break;
                case CyPrjType.ZZZ:
                    return string.Empty;
            }

            // Skips past the extension and any leading separators, so
            // "C:\w\blink.cydsn\src\main.c" gives "src\main.c". A path ending at the project
            // folder itself gives an empty string.
            string downpath = projectPathToChecl.Substring(idx +  mult);
            downpath = downpath.TrimStart(CyPathUtil.PathDirSeperatorAsChar);

            errors = CyErr.Ok;
            return downpath;
        }
        
        /// <summary>
        /// When appropriate, finish up the loading of a project that has
        /// MULTIPLE references lingering, that it has not finished up having 
        /// been loaded.  This includes: registering with the instance cache,
        /// either immediately or after the constructor has returned (in
        /// case this is being done from within a constructor).
        /// </summary>
        /// <param name="loaded"></param>
        /// <param name="performGlobalUpdates"></param>
        private void FinishLoad(CyPrjMgmtProject loaded, bool performGlobalUpdates = true)
        {
            // The ID is assigned before the project enters the cache, so anything reading cached
            // projects (SaveProjectIdsFile, GetPrjFromId) sees its final ID.
            loaded.ProjectID = GetUniqueId(loaded);

            lock (m_lock)
            {
                // Weak references keep the cache from holding projects alive. An earlier entry for
                // the same path is replaced. Keys compare case-insensitively.
                m_projectCache[loaded.CanonicalName.ToString()] = new WeakReference(loaded);
            }

            // LoadProject passes false because it still holds m_lock and ticket distribution is
            // suspended. It runs the global updates itself after both are released.
            if(performGlobalUpdates)
            {
                loaded.PerformGlobalUpdates();
            }
        }

        private CyRsltOrErr<CyPrjMgmtProject> LoadProject(CyPrjMgmtProjectSerialize serializedData)
        {
            CyRsltOrErr<CyPrjMgmtProject> checkOut;

            string prjPath = serializedData.CanonicalFile;

            // Ticket distribution is suspended for the load, keyed by this type name and the
            // project path, and resumes when the using block ends.
            using (IDisposable suspend = CyApp.Current.RfrMgr.SuspendDistributeTkts(this.GetType().FullName + ":" + prjPath))
            {
                lock (m_lock)
                {
                    try
                    {
                        checkOut = CyPrjMgmtProject.Load(serializedData, false);
                        if (checkOut.IsOk)
                        {
                            FinishLoad(checkOut.Value, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        var err = new CyErr(ex,
                            "Failed to load project \"{0}\": {1}", prjPath, ex.ToString()
                            );
                        checkOut = new CyRsltOrErr<CyPrjMgmtProject>(err);
                    }

                    // Failed paths are remembered so later non-UI requests for the same path fail
                    // at once instead of loading again. Exceptions from Load have already been
                    // turned into an error result above.
                    if (checkOut.IsNotOk)
                    {
                        m_errProjects.Add(serializedData.CanonicalFile);
                    }
                }
            }

            if (checkOut.IsOk)
            {
                checkOut.Value.PerformGlobalUpdates();
            }
            return checkOut;
        }

        private CyRsltOrErr<CyPrjMgmtProject> NewThruDocMgr(string canonicalName)
        {
            CyDocumentManager docMgr = m_framework.DocumentManager;

            ICyDocument stale;
            // A document already open under the name must be closed before the new file is
            // created. Declining returns a "Canceled" error.
            if (docMgr.TryGetDocument(canonicalName, out stale))
            {
                if (docMgr.PromptShouldClose(stale))
                {
                    docMgr.Close(stale);
                }
                else
                {
                    return new CyRsltOrErr<CyPrjMgmtProject>(new CyErr("Canceled"));
                }
            }

            CyErr err;
            stale = docMgr.NewFile(Path.GetFileName(canonicalName), canonicalName, out err);
            if (err.IsOk)
            {
                return new CyRsltOrErr<CyPrjMgmtProject>((CyPrjMgmtProject)stale);
            }
            return new CyRsltOrErr<CyPrjMgmtProject>(err);
        }

        private CyRsltOrErr<CyPrjMgmtProject> OpenThruDocMgr(CyPrjMgmtProjectSerialize serializedData)
        {
            CyDocumentManager docMgr = m_framework.DocumentManager;
            
            ICyDocument stale = null;
            CyRsltOrErr<CyPrjMgmtProject> checkOut = null;
            // A document already open under this name is reused only if it is a project. In that
            // case it is returned without ProjectOpened or AddOpenedFile being called again. Any
            // other document must be closed first, and declining leaves an error result.
            if (docMgr.TryGetDocument(serializedData.CanonicalFile, out stale))
            {
                if (stale is CyPrjMgmtProject)
                {
                    checkOut = new CyRsltOrErr<CyPrjMgmtProject>((CyPrjMgmtProject)stale);
                }
                else if (docMgr.PromptShouldClose(stale))
                {
                    docMgr.Close(stale);
                }
                else
                {
                    checkOut = new CyRsltOrErr<CyPrjMgmtProject>(new CyErr("Cannot open project while it is already open"));
                }
            }

            // Null means there is no usable open document. The project then comes from the cache
            // or is loaded, is marked opened, and is registered with the document manager.
            if (checkOut == null)
            {
                checkOut = GetFromCache(serializedData.CanonicalFile);
                if (checkOut.IsNotOk)
                {
                   checkOut = LoadProject(serializedData);
                }

                if (checkOut.IsOk)
                {
                    checkOut.Value.ProjectOpened();
                    docMgr.AddOpenedFile(checkOut.Value, CyErr.Ok);
                }
            }
            return checkOut;
        }

        public bool IsKnownErrorProject(string canonicalName)
        {
            bool ans;
            lock (m_lock)
            {
                ans = m_errProjects.Contains(canonicalName);
            }
            return ans;
        }

        private CyRsltOrErr<CyPrjMgmtProject> GetFromCache(string canonicalFile)
        {
            WeakReference wkProj;
            CyRsltOrErr<CyPrjMgmtProject> checkOut; 
            lock (m_lock)
            {
                object target = m_projectCache.TryGetValue(canonicalFile, out wkProj) ? wkProj.Target : null;
                checkOut = target != null
                           ? new CyRsltOrErr<CyPrjMgmtProject>((CyPrjMgmtProject)target)
                           : new CyRsltOrErr<CyPrjMgmtProject>(new CyErr("Not in cache"));
            }
            return checkOut;    
        }


        /// <summary>
        /// Gets or creates (as appropriate) a project instance, given serial data and information on whether
        /// to use the document manager to open it, or to return a project NOT connected to the UI.
        /// </summary>
        /// <param name="serializedData"></param>
        /// <param name="openInUi"></param>
        /// <returns></returns>
        public CyRsltOrErr<CyPrjMgmtProject> GetProjectInstance(CyPrjMgmtProjectSerialize serializedData,
                                                                bool openInUi)
        {
            // Without a framework there is no document manager, so even UI requests fall back to a
            // plain load.
            if (!openInUi || m_framework == null)
            {
                return LoadProject(serializedData);
            }

            return OpenThruDocMgr(serializedData);
        }

        /// <summary>
        /// Gets a project instances, given a name.
        /// </summary>
        /// <param name="canonicalName">
        /// The project name or the short name.  This should be the result
        /// from CyPath.Convert.
        /// </param>
        /// <returns></returns>
        public CyRsltOrErr<CyPrjMgmtProject> GetProjectInstance(string canonicalName, bool openInUi = false)
        {
            var asAbsPath = CyAbsPath.Convert(canonicalName);
            if (asAbsPath.Error.IsNotOk)
            {
                return new CyRsltOrErr<CyPrjMgmtProject>(asAbsPath.Error);
            }

            string prjPath = asAbsPath.Value.ToString();

            // Anything that is not "<parent>\<name>.cydsn\<name>.cyprj" or the ".cylib" equivalent
            // is rejected before any cache or disk access.
            CyErr errors = IsValidProjectPath(prjPath);
            if (errors.IsNotOk)
            {
                return new CyRsltOrErr<CyPrjMgmtProject>(errors);
            }

            CyRsltOrErr<CyPrjMgmtProject> checkOut;
            // In the UI path an existing file is loaded afresh, bypassing the cache. A missing one
            // is created as a new project through the document manager.
            if (openInUi && m_framework != null)
            {
                var exists = System.IO.File.Exists(prjPath);
                if (exists)
                {
                    checkOut = CyPrjMgmtProject.Load(prjPath, true, true);
                }
                else
                {
                    checkOut = NewThruDocMgr(prjPath);
                }
            }
            else
            {
                // In the non-UI path the cached instance is tried first. A known failure is then
                // reported without retrying; otherwise the project is loaded.
                checkOut = GetFromCache(prjPath);
                if (checkOut.IsNotOk)
                {
                    checkOut = IsKnownErrorProject(prjPath)
                               ? new CyRsltOrErr<CyPrjMgmtProject>(new CyErr("Project '{0}' could not be opened",
                                                                             prjPath))
                               : CyPrjMgmtProject.Load(prjPath, true, openInUi);
                }
            }

            // Failures from either path are recorded in m_errProjects.
            if (checkOut.IsNotOk)
            {
                lock (m_lock)
                {
                    m_errProjects.Add(prjPath);
                }
            }
            return checkOut;
        }

        public CyRsltOrErr<CyPrjMgmtProject> GetProjectInstanceFromPath(string canonicalName)
        {
            CyErr errors;
            
            string prjPath = CyPrjMgmtPrjFactory.GetProjectPathFromPath(canonicalName, out errors);
            if (string.IsNullOrEmpty(prjPath) || errors.IsNotOk)
            {
                return new CyRsltOrErr<CyPrjMgmtProject>(errors);
            }

            return GetProjectInstance(prjPath);
        }

        /// <summary>
        /// Releases the project instance.
        /// </summary>
        /// <param name="canonicalName">Canonical path to project file.</param>
        public void ReleaseProjectInstance(string canonicalName)
        {
            lock (m_lock)
            {
                m_projectCache.Remove(canonicalName);
            }
        }

        /// <summary>
        /// Determines whether the project is in the project cache.
        /// </summary>
        /// <param name="canonicalName">
        /// The project name or the short name.  This should be the result
        /// from CyPath.Convert.
        /// </param>
        /// <returns></returns>
        public bool IsKnownProject(string canonicalName)
        {
            bool ans;
            lock(m_lock)
            {
                ans = m_projectCache.ContainsKey(canonicalName);
            }
            return ans;
        }
        
        /// <summary>
        /// Removes all projects from the project cache.
        /// </summary>
        public void ClearAllProjects()
        {
            lock (m_lock)
            {
                m_projectCache.Clear();
            }
        }

        public void pvt_TestOnlyCacheProject(CyPrjMgmtProject prj)
        {
            lock (m_lock)
            {
                m_projectCache[prj.CanonicalName.ToString()] = new WeakReference(prj);
            }
        }

        public void pvt_TestOnlyRemoveProject(CyPrjMgmtProject prj)
        {
            ReleaseProjectInstance(prj.CanonicalName.ToString());
        }


        public static CyPrjType GetPrjType(string canonicalPath, out CyErr err)
        {
            // Called only for its validation. The result is discarded, and the type is taken from
            // the project folder's extension.
            GetProjectPathFromPath(canonicalPath, out err);
            if (err.IsNotOk)
            {
                return CyPrjType.ZZZ;
            }

            var path = GetProjectDirectory(canonicalPath, out err);
            if (err.IsNotOk)
            {
                return CyPrjType.ZZZ;
            }

            string ext = Path.GetExtension(path);
            if (CyB.StringEqual(ext, ".cydsn"))
            {
                return CyPrjType.DESIGN;
            }
            else if (CyB.StringEqual(ext, ".cylib"))
            {
                return CyPrjType.LIBRARY;
            }
            err = new CyErr(string.Format("Unknown extension '{0}'.", ext));
            return CyPrjType.ZZZ;
        }

        public static Bitmap GetPrjImage(CyPrjType type)
        {
            switch(type)
            {
                case CyPrjType.DESIGN:
                    return CyPrjMgmtResource.design_project;
                case CyPrjType.LIBRARY:
                    return CyPrjMgmtResource.library_project;
                case CyPrjType.ZZZ:
                    break;
            }
            return null;
        }

        #region ICyPlugin Members

        /// <summary>
        /// The information about this plugin.
        /// </summary>
        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        public void Init(WellaTo framework)
        {
            this.m_framework = framework;
            if (null != m_framework)
            {
                // Registers this factory with the framework for the ".cyprj" extension listed in
                // Extensions. With a null framework nothing is registered, and GetProjectInstance
                // loads projects without the UI.
                m_framework.RegisterEditorFactory(this);
            }
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
        }

        /// <summary>
        /// Allows the plugin to cancel application closing.  This plugin
        /// only cares about application cores, and defers to the other
        /// plugins the responsibility for prompting for saves, etc.
        /// </summary>
        /// <returns></returns>
        public CyClosingResult Closing()
        {
            return CyClosingResult.NOT_HANDLED;
        }

        /// <summary>
        /// Makes sure all opened projects are cleared (this would 
        /// have been done by those plugins that care anyway).
        /// </summary>
        public void Closed()
        {
            ClearAllProjects();
        }

        public static CyPrjMgmtPrjFactory GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (null != app)
            {
                object outRef;
                // The plugin is looked up in the app's data repository by PLUGIN_GUID, which is
                // why that GUID must stay fixed. Returns null when there is no app or no
                // registered plugin.
                if (app.DataRepository.TryGetValue(PLUGIN_GUID.ToString(), out outRef))
                {
                    return outRef as CyPrjMgmtPrjFactory;
                }
            }
            return null;
        }

        #region ICyEditorFactory Members

        public bool SupportsFindReplace { get { return false; } }
        public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return null;
        }

        public string Filter
        {
            get { return string.Format(CyPrjMgmtResource.ProjectFilesFilter, ".cyprj"); }
        }

        public bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err)
        {
            if (null != m_framework.DefaultEditor)
            {
                return m_framework.DefaultEditor.OpenFile(canonicalName, out document, out err);
            }
            document = null;
            err = new CyErr("Default editor not found");
            return false;
        }

        public ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            // The cached instance is dropped first, so the following call does not hand back an
            // earlier project under this name.
            this.ReleaseProjectInstance(canonicalName);

            var proj = GetProjectInstance(canonicalName, true);
            err = proj.Error;
            if (!proj.IsOk)
            {
                return null;
            }
            return proj.Value;
        }

        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            err = new CyErr("Should never be called. This class does not support creating new files from templates.");
            document = null;
            return false;
        }

        public string FileTypeHandled
        {
            get { return "Project"; }
        }

        public IEnumerable<string> Extensions
        {
            get { return new[] { ".cyprj" }; }
        }

        /// <summary>
        /// Since this is always fixed, I decided to not implement this event.
        /// </summary>
        public event EventHandler ExtensionsHandledChanged;


        #endregion


        // When a file with this extension is provided, determines whether it is a design project
        // or a library project
        public static bool IsLibraryProject(string filename)
        {
            bool isLibraryProject = false;

            // Any error makes GetPrjType return ZZZ, so invalid paths count as not being
            // libraries.
            CyErr err;
            CyPrjType pType = GetPrjType(filename, out err);

            if (pType == CyPrjType.LIBRARY)
            {
                isLibraryProject = true;
            }

            return isLibraryProject;
        }


        public Boolean ProvidesDefaultFilter { get { return false; } }

        #endregion

        internal static List<CyPrjMgmtProject> GetProjInstList(IEnumerable<string> list)
        {
            var prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();

            List<CyPrjMgmtProject> ans = new List<CyPrjMgmtProject>();

            foreach (var prj in list)
            {
                // Projects that fail to load are left out, so the list may be shorter than the
                // input.
                var prjInst = prjFactory.GetProjectInstance(prj);
                if (prjInst.IsOk)
                {
                    ans.Add(prjInst.Value);
                }
            }
            return ans;
        }


        internal void BeginRenameProject(string oldProjName, string newProjName)
        {
            lock (m_lock)
            {
                // Both names point to the same reference until EndRenameProject. The indexer
                // throws KeyNotFoundException if the old name is not cached.
                WeakReference prjRef = m_projectCache[oldProjName];
                m_projectCache[newProjName] = prjRef;
            }
        }

        internal void EndRenameProject(string oldProjName, string newProjName)
        {
            // The cache compares keys case-insensitively. When the names differ only by case, old
            // and new are the same entry, and removing the old one would drop the project.
            if (!oldProjName.Equals(newProjName, StringComparison.OrdinalIgnoreCase))
            {
                lock (m_lock)
                {
                    m_projectCache.Remove(oldProjName);
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            
        }

        #endregion

        private IEnumerable<CyPrjMgmtProject> Projects
        {
            get
            {
                List<CyPrjMgmtProject> projects = new List<CyPrjMgmtProject>();
                lock (m_lock)
                {
                    foreach (WeakReference wr in m_projectCache.Values)
                    {
                        CyPrjMgmtProject prj = wr.Target as CyPrjMgmtProject;
                        if (prj != null)
                        {
                            projects.Add(prj);
                        }
                    }
                }
                return projects;
            }
        }

        public CyErr LoadProjectIdsFile(String path)
        {
            try
            {
                if (File.Exists(path))
                {
                    string contents = File.ReadAllText(path);
                    // The file holds one "<canonical project path>|<guid>" per line. Lines without
                    // exactly two parts are skipped. A malformed GUID or a path listed twice
                    // throws, and that is returned as an error with the map partly filled. A
                    // missing file leaves the map as it was. Lookups in this map are
                    // case-sensitive, unlike the project cache.
                    string[] lines = contents.Split(new string[1] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    m_prjToIdMap = new Dictionary<string, Guid>();

                    foreach (string aLine in lines)
                    {
                        string[] guidPrj = aLine.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (guidPrj.Length == 2)
                        {
                            var prj = guidPrj[0];
                            var aGuid = guidPrj[1];

                            var nextGuid = new Guid(aGuid);
                            m_prjToIdMap.Add(prj, nextGuid);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                return new CyErr(ex);
            }
            return CyErr.Ok;
        }

        public CyErr SaveProjectIdsFile(string path)
        {
            StringBuilder doc = new StringBuilder();
            // Only projects currently in the cache are written, and the file is overwritten. '|'
            // separates the fields because it cannot appear in a Windows file name.
            foreach (var aPrj in this.Projects)
            {
                doc.Append(aPrj.CanonicalName).Append('|').AppendLine(aPrj.ProjectID.ToString());
            }

            try
            {
                File.WriteAllText(path, doc.ToString());
            }
            catch(Exception ex)
            {
                return new CyErr(ex);
            }

            return CyErr.Ok;
        }

        const char INVALID_FILENAME_CHAR = '|';

        private Guid GetUniqueId(CyPrjMgmtProject project)
        {
            Guid u;
            // Reusing the stored ID keeps a project's ID stable across sessions. Without a loaded
            // ID file, or for a path not listed in it, a fresh GUID is issued.
            if (this.m_prjToIdMap == null || !this.m_prjToIdMap.TryGetValue(project.CanonicalName.ToString(), out u))
            {
                u = Guid.NewGuid();
            }
            return u;
        }

        internal CyPrjMgmtProject GetPrjFromId(Guid? prjId)
        {
            if (prjId != null)
            {
                // Linear search over the cached projects. A null ID or no match returns null.
                foreach (CyPrjMgmtProject aPrj in this.Projects)
                {
                    if (aPrj.ProjectID == prjId.Value)
                    {
                        return aPrj;
                    }
                }
            }

            return null;
        }
        
        public CyRsltOrErr<CyPrjMgmtProject> CreateEmptyProject(string canonicalProjectName, ICyDcDevice device, string sheetTemplateName, IEnumerable<CyDcProcessor> processors)
        {
            // The type comes from the folder holding the .cyprj file, so
            // "C:\w\blink.cydsn\blink.cyprj" gives ".cydsn". The switch is case-sensitive, so
            // other spellings fall through to the error below.
            var prjParentP = Path.GetDirectoryName(canonicalProjectName);
            var ext = Path.GetExtension(prjParentP);
            switch(ext)
            {
                case ".cydsn":
                    return CreatePrivoNoExeProject(canonicalProjectName, device, sheetTemplateName);
                case ".cylib":
                    return CreatePrivoNoLibProject(canonicalProjectName, processors);
            }

            return new CyRsltOrErr<CyPrjMgmtProject>(new CyErr(string.Format("Unsupported file extension for a project '{0}'", ext)));
        }

        private CyRsltOrErr<CyPrjMgmtProject> CreatePrivoNoLibProject(string canonicalProjectName, IEnumerable<CyDcProcessor> processors)
        {
            var absName = CyAbsPath.Convert(canonicalProjectName).Value;
            
            // The project gets its ID, is cached and is registered as open before anything is
            // written. A later failure therefore goes through CleanupFailedPrjCreation to close it
            // and remove its folder.
            var prjInst = new CyPrjMgmtProjectPrivoNoLib(absName, processors);
            FinishLoad(prjInst);
            if (m_framework != null)
            {
                m_framework.DocumentManager.AddOpenedFile(prjInst, CyErr.Ok);
            }
            
            // Each step runs only if all earlier ones succeeded, so the first error stops creation
            // and is the one returned.
            CyErr err = CyDirectory.CreateDirectory(prjInst.VirtualDirectoryName);
            
                if (err.IsOk)
                {
                    err = CyPrjTemplates.AddSourceFilesFolder(prjInst);
                }
                if(err.IsOk)
                {
                    err = CyPrjTemplates.AddHeaderFilesFolder(prjInst);
                }
            
            if (err.IsOk)
            {
                prjInst.Save();
                prjInst.ProjectOpened();
                return new CyRsltOrErr<CyPrjMgmtProject>(prjInst);
            }

            return CleanupFailedPrjCreation(err, prjInst);
        }

        private CyRsltOrErr<CyPrjMgmtProject> CreatePrivoNoExeProject(string canonicalProjectName, ICyDcDevice device, string sheetTemplateName)
        {
            var absName = CyAbsPath.Convert(canonicalProjectName).Value;
            
            var prjInst = new CyPrjMgmtProjectPrivoNoExe(absName, device);
            FinishLoad(prjInst);

            if (m_framework != null)
            {
                m_framework.DocumentManager.AddOpenedFile(prjInst, CyErr.Ok);
            }

            // One processor gets plain source and header folders. Several get per-processor
            // folders plus a shared one. With zero processors neither branch runs, and only the
            // common files below are added.
            int numProcs = prjInst.SelectedProcessors.Count();
            
            CyErr err = CyDirectory.CreateDirectory(prjInst.VirtualDirectoryName);
        
            if (numProcs == 1)
            {
            	if(err.IsOk)
                {
            		err = CyPrjTemplates.AddSourceFilesFolder(prjInst);
            	}
                if(err.IsOk)
                {
                    err = CyPrjTemplates.AddHeaderFilesFolder(prjInst);
                }
                
                // The API callbacks file is left out for devices that CyDcUtils.IsFM reports true
                // for.
                if (err.IsOk && !CyDcUtils.IsFM(device))
                {
                    err = CyPrjTemplates.AddAPICallbacksFile(prjInst, prjInst.SupportedProcessors);
                }
            }
            else if (numProcs > 1)
            {
            	if(err.IsOk)
                {
                    err = CyPrjTemplates.AddHeaderFilesSourceFilesFolders(prjInst, prjInst.SupportedProcessors);
            	}
                if(err.IsOk)
                {
                    err = CyPrjTemplates.AddSharedFilesFolder(prjInst);
                }

                if (err.IsOk && !CyDcUtils.IsFM(device))
                {
                    err = CyPrjTemplates.AddAPICallbacksFile(prjInst, prjInst.SupportedProcessors);
                }
            }

            if(err.IsOk)
            {
                err = CyPrjTemplates.AddMainFile(prjInst);
            }
            
            if (err.IsOk)
            {
                err = CyPrjTemplates.AddTopDesignComponent(prjInst);
            }
            if (err.IsOk)
            {
                err = CyPrjTemplates.AddDwrFile(prjInst);
            }
            if (err.IsOk)
            {
                err = CyPrjTemplates.AddTopDesignSchematicFile(prjInst, sheetTemplateName, CreateEmptySchematicOnDisk);
            }

            if(err.IsOk)
            {
                // The project is saved and marked opened only once every folder and file is in
                // place.
                prjInst.Save();
                prjInst.ProjectOpened();
                return new CyRsltOrErr<CyPrjMgmtProject>(prjInst);
            }

            return CleanupFailedPrjCreation(err, prjInst);
        }

        private CyRsltOrErr<CyPrjMgmtProject> CleanupFailedPrjCreation(CyErr err, CyPrjMgmtProject project)
        {
            // The folder name is read before the project is closed, and then the whole folder is
            // deleted recursively.
            var virtDir = project.VirtualDirectoryName;
            if (m_framework != null)
            {
                m_framework.DocumentManager.Close(project);
            }
            CyDirectory.Delete(virtDir, true);
            return new CyRsltOrErr<CyPrjMgmtProject>(err);
        }

        public Func<string, string, string, CyErr> CreateEmptySchematicOnDisk { get; set; }
    }
}

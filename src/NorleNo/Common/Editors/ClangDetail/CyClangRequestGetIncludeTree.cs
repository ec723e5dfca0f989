/*
 * Lists, for one file, each header its translation unit pulls in, paired with the include
 * locations that led to it. The flow is to reject an empty path, refresh the cache with unsaved
 * buffers when PrepareCacheForUse is set, get the unit through the file's design context, and fill
 * a dictionary from an inclusion-visiting callback. The result is returned as a success even when
 * the visit was cut short.
 */
using Galdenia.CE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.ClangWrapper;
using NorleNo.Framework;
#pragma warning disable 1573

namespace NorleNo.Common.Editors.ClangDetail
{
    /// <summary>
    /// Maps each header in the file's translation unit to the stack of include locations that
    /// brought it in.
    /// </summary>
    class CyClangRequestGetIncludeTree :
        CyClangRequest<IDictionary<string, IList<CyFileLocation1>>>
    {
        readonly string File;

        public CyClangRequestGetIncludeTree(CyDocumentManager mgr, string file,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context,
            System.Action<CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>>> callback)
            : base(CyClangRequestType.INCLUDE_TREE, mgr, fakeUnsavedFilesForTesting, context, callback)
        {
            File = file;
        }

        protected override CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>>
            _execute(CyClangWrapper wrapper)
        {
            // No parse can run without a path, so this fails before the cache or any translation
            // unit is touched.
            if (string.IsNullOrEmpty(File))
            {
                return new CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>>
                    (new CyErr("The file must exist on disk to be semantically parsed."));
            }

            // Unsaved buffers go into the cache first, so an #include typed but not yet saved
            // shows up in the tree.
            if (PrepareCacheForUse)
            {
                wrapper.Cache.PrepareCacheForUse(UnsavedFilesData);
            }

            IDralaLixContext designContext = wrapper.ContextProvider.GetDesignContext(File);
            // The unit is disposed when this block ends, including after the return below.
            using (CyCxTranslationUnit translationUnitForType =
                wrapper.Cache.GetTranslationUnit(designContext))
            {
                IDictionary<string, IList<CyFileLocation1>> dict =
                    new Dictionary<string, IList<CyFileLocation1>>
                        (CyPathMgr.GetAppPlugin());
                translationUnitForType.VisitInclusions(delegate(CyCxFile incFile, CyCxSourceLocation[] stack)
                {
                    // After an exit request the visit goes on but adds nothing, so the map comes
                    // back partial.
                    if (!wrapper.IsExitRequested)
                    {
                        string name = incFile.Name;
                        // Only the first include chain seen for a file is kept; later inclusions
                        // of the same header are ignored.
                        if (!dict.ContainsKey(name))
                        {
                            // Each clang stack location is converted to a CyFileLocation1, so the
                            // list holds no clang objects.
                            List<CyFileLocation1> value = new List<CyFileLocation1>();
                            foreach(CyCxSourceLocation stackLocation in stack)
                            {
                                value.Add(CyClangWrapper.CreateCyLocFromCxLoc(stackLocation));
                            }

                            dict.Add(name, value);
                        }
                    }
                });
                
                // The map stays usable after the unit is disposed, because it holds only converted
                // names and locations.
                return new CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>>(dict);
            }
        }
    }
}

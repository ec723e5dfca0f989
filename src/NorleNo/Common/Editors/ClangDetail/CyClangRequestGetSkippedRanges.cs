using System;
using System.Collections.Generic;
using System.Threading;
using Galdenia.CE;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.ClangWrapper;
using NorleNo.Framework;

namespace NorleNo.Common.Editors.ClangDetail
{
    /// <summary>
    /// The ranges of a file that the preprocessor leaves out (the #if branches not taken), which
    /// the editor greys.
    /// </summary>
    class CyClangRequestGetSkippedRanges : CyClangFileRequest<IList<CyFileRange>>
    {
        public CyClangRequestGetSkippedRanges(CyDocumentManager mgr, string file,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context,
            Action<CyRsltOrErr<IList<CyFileRange>>> callback)
            : base(CyClangRequestType.SKIPPED_RANGES, mgr, file, fakeUnsavedFilesForTesting, context, callback)
        {
        }

        protected override CyRsltOrErr<IList<CyFileRange>> _execute(CyClangWrapper wrapper, IDralaLixContext designContext, CyCxTranslationUnit tu)
        {
            List<CyFileRange> ranges = new List<CyFileRange>();
            CyCxFile file = tu.GetFile(File);
            if (file != null)
            {
                foreach (CyCxSourceRange range in tu.GetSkippedRanges(file))
                {
                    ranges.Add(new CyFileRange(CyClangWrapper.CreateCyLocFromCxLoc(range.Start),
                                               CyClangWrapper.CreateCyLocFromCxLoc(range.End)));
                }
            }
            return new CyRsltOrErr<IList<CyFileRange>>(ranges);
        }
    }
}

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
    /// The errors, warnings and notes of the parse of a file, with the fixes clang proposes.
    /// </summary>
    class CyClangRequestGetDiagnostics : CyClangFileRequest<IList<CyDiagnostic>>
    {
        public CyClangRequestGetDiagnostics(CyDocumentManager mgr, string file,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context,
            Action<CyRsltOrErr<IList<CyDiagnostic>>> callback)
            : base(CyClangRequestType.DIAGNOSTICS, mgr, file, fakeUnsavedFilesForTesting, context, callback)
        {
        }

        protected override CyRsltOrErr<IList<CyDiagnostic>> _execute(CyClangWrapper wrapper, IDralaLixContext designContext, CyCxTranslationUnit tu)
        {
            List<CyDiagnostic> list = new List<CyDiagnostic>();
            foreach (CyCxDiagnostic diag in tu.GetDiagnostics())
            {
                if (diag.Severity == (int)CyDiagnostic.Severity.Ignored || diag.Location.File == null)
                {
                    continue;
                }
                CyFileLocation1 start = CyClangWrapper.CreateCyLocFromCxLoc(diag.Location);
                CyFileLocation1 end = start;
                // The first range of the message in the same file marks its extent.
                foreach (CyCxSourceRange range in diag.Ranges)
                {
                    CyCxSourceLocation rangeEnd = range.End;
                    if (rangeEnd.File != null && rangeEnd.File.Name == start.File)
                    {
                        end = CyClangWrapper.CreateCyLocFromCxLoc(rangeEnd);
                        break;
                    }
                }
                List<CyDiagnostic.Fix> fixes = new List<CyDiagnostic.Fix>();
                foreach (KeyValuePair<CyCxSourceRange, string> fixIt in diag.FixIts)
                {
                    CyCxSourceLocation fixStart = fixIt.Key.Start;
                    if (fixStart.File != null)
                    {
                        fixes.Add(new CyDiagnostic.Fix(CyClangWrapper.CreateCyLocFromCxLoc(fixStart),
                            CyClangWrapper.CreateCyLocFromCxLoc(fixIt.Key.End),
                            string.Format("{0} (fix: '{1}')", diag.Spelling, fixIt.Value)));
                    }
                }
                list.Add(new CyDiagnostic((CyDiagnostic.Severity)diag.Severity, diag.Spelling, start, end, fixes));
            }
            return new CyRsltOrErr<IList<CyDiagnostic>>(list);
        }
    }
}

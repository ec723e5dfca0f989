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
    /// The names of a file that the parse tells apart: user-defined types, macros, and the
    /// project's keyword-like defines.
    /// </summary>
    class CyClangRequestGetSemanticHighlightRanges : CyClangFileRequest<IDictionary<CyFileRange, CySemanticHighlightType>>
    {
        public CyClangRequestGetSemanticHighlightRanges(CyDocumentManager mgr, string file,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context,
            Action<CyRsltOrErr<IDictionary<CyFileRange, CySemanticHighlightType>>> callback)
            : base(CyClangRequestType.SEMANTIC_HIGHLIGHT, mgr, file, fakeUnsavedFilesForTesting, context, callback)
        {
        }

        protected override CyRsltOrErr<IDictionary<CyFileRange, CySemanticHighlightType>> _execute(CyClangWrapper wrapper, IDralaLixContext designContext, CyCxTranslationUnit tu)
        {
            var result = new Dictionary<CyFileRange, CySemanticHighlightType>();
            tu.Cursor.VisitChildren(delegate(CyCxCursor cursor, CyCxCursor parent)
            {
                // Only the file itself is walked; declarations of the headers are skipped whole.
                CyCxSourceLocation location = cursor.Location;
                if (wrapper.IsExitRequested)
                {
                    return CyCxChildVisitResult.Break;
                }
                if (!location.IsFromMainFile)
                {
                    return CyCxChildVisitResult.Continue;
                }
                switch (cursor.Kind)
                {
                    case CyCxCursorKind.TypeRef:
                    case CyCxCursorKind.TypedefDecl:
                    case CyCxCursorKind.StructDecl:
                    case CyCxCursorKind.UnionDecl:
                    case CyCxCursorKind.EnumDecl:
                        AddName(result, cursor, location, CySemanticHighlightType.USER_DEFINED_TYPE);
                        break;
                    case CyCxCursorKind.MacroDefinition:
                    case CyCxCursorKind.MacroExpansion:
                        AddName(result, cursor, location, CySemanticHighlightType.MACRO);
                        break;
                }
                return CyCxChildVisitResult.Recurse;
            });

            // Defines of the project that stand for keywords are identifiers to clang.
            var keywords = new HashSet<string>(designContext.GetCustomKeywordsForCodeComplete());
            foreach (string define in designContext.GetCustomDefines().Keys)
            {
                if (!designContext.CutstomDefineIsAMacro(define))
                {
                    keywords.Add(define);
                }
            }
            if (keywords.Count > 0)
            {
                using (CyCxTokens tokens = tu.Tokenize(tu.Cursor.Extent))
                {
                    foreach (CyCxToken token in tokens.Tokens)
                    {
                        if (token.IsIdentifier && keywords.Contains(token.Spelling))
                        {
                            result[new CyFileRange(CyClangWrapper.CreateCyLocFromCxLoc(token.Extent.Start),
                                                   CyClangWrapper.CreateCyLocFromCxLoc(token.Extent.End))] = CySemanticHighlightType.KEYWORD;
                        }
                    }
                }
            }
            return new CyRsltOrErr<IDictionary<CyFileRange, CySemanticHighlightType>>(result);
        }

        /// <summary>The name of the element, from its location to the end of its spelling.</summary>
        static void AddName(Dictionary<CyFileRange, CySemanticHighlightType> result, CyCxCursor cursor,
            CyCxSourceLocation location, CySemanticHighlightType type)
        {
            string name = cursor.Spelling;
            if (cursor.Kind == CyCxCursorKind.TypeRef)
            {
                // A type reference is spelled "struct point"; its extent is the name alone.
                CyCxSourceRange extent = cursor.Extent;
                result[new CyFileRange(CyClangWrapper.CreateCyLocFromCxLoc(extent.Start),
                                       CyClangWrapper.CreateCyLocFromCxLoc(extent.End))] = type;
            }
            else if (!string.IsNullOrEmpty(name))
            {
                CyFileLocation1 start = CyClangWrapper.CreateCyLocFromCxLoc(location);
                result[new CyFileRange(start, new CyFileLocation1(start.File, start.Line, start.Column + (uint)name.Length))] = type;
            }
        }
    }
}

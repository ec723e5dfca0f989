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
    /// The outline of a file: its includes, macros, types with their members, variables and
    /// functions with their parameters.
    /// </summary>
    class CyClangRequestGetCodeOutline : CyClangFileRequest<CyDocumentOutline>
    {
        public CyClangRequestGetCodeOutline(CyDocumentManager mgr, string file,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context,
            Action<CyRsltOrErr<CyDocumentOutline>> callback)
            : base(CyClangRequestType.CODE_OUTLINE, mgr, file, fakeUnsavedFilesForTesting, context, callback)
        {
        }

        protected override CyRsltOrErr<CyDocumentOutline> _execute(CyClangWrapper wrapper, IDralaLixContext designContext, CyCxTranslationUnit tu)
        {
            CyDocumentOutline outline = new CyDocumentOutline();
            tu.Cursor.VisitChildren(delegate(CyCxCursor cursor, CyCxCursor parent)
            {
                if (wrapper.IsExitRequested)
                {
                    return CyCxChildVisitResult.Break;
                }
                CyCxSourceLocation location = cursor.Location;
                if (location.IsFromMainFile)
                {
                    CyDocumentOutline.MyTreeNode node = CreateNode(cursor, location);
                    if (node != null)
                    {
                        outline.Nodes.Add(node);
                    }
                }
                return CyCxChildVisitResult.Continue;
            });
            return new CyRsltOrErr<CyDocumentOutline>(outline);
        }

        /// <summary>The node of a top-level element, or null for what the outline leaves out.</summary>
        static CyDocumentOutline.MyTreeNode CreateNode(CyCxCursor cursor, CyCxSourceLocation location)
        {
            string name = cursor.Spelling;
            CyFileLocation1 loc = CyClangWrapper.CreateCyLocFromCxLoc(location);
            CyDocumentOutline.MyTreeNode node;
            switch (cursor.Kind)
            {
                case CyCxCursorKind.InclusionDirective:
                    return new CyDocumentOutline.MyTreeNode(CyDocumentOutline.NodeType.INCLUDE, name, null, loc);
                case CyCxCursorKind.MacroDefinition:
                    return new CyDocumentOutline.MyTreeNode(CyDocumentOutline.NodeType.MACRO, name, null, loc);
                case CyCxCursorKind.VarDecl:
                    return new CyDocumentOutline.MyTreeNode(CyDocumentOutline.NodeType.VARIABLE, name, cursor.Type.Spelling, loc);
                case CyCxCursorKind.TypedefDecl:
                    return new CyDocumentOutline.MyTreeNode(CyDocumentOutline.NodeType.TYPE_DEF, name, cursor.TypedefUnderlyingType.Spelling, loc);
                case CyCxCursorKind.FunctionDecl:
                    node = new CyDocumentOutline.MyTreeNode(
                        cursor.IsDefinition ? CyDocumentOutline.NodeType.FUNCTION_DEF : CyDocumentOutline.NodeType.FUNCTION_DECL,
                        name, cursor.ResultType.Spelling, loc);
                    for (uint i = 0; i < cursor.GetNumArgs(); i++)
                    {
                        CyCxCursor arg = cursor.GetArg(i);
                        node.Children.Add(new CyDocumentOutline.MyTreeNode(CyDocumentOutline.NodeType.PARAMETER,
                            arg.Spelling, arg.Type.Spelling, CyClangWrapper.CreateCyLocFromCxLoc(arg.Location)));
                    }
                    return node;
                case CyCxCursorKind.StructDecl:
                case CyCxCursorKind.UnionDecl:
                case CyCxCursorKind.EnumDecl:
                    if (string.IsNullOrEmpty(name))
                    {
                        return null;
                    }
                    node = new CyDocumentOutline.MyTreeNode(
                        cursor.Kind == CyCxCursorKind.StructDecl ? CyDocumentOutline.NodeType.STRUCT :
                        cursor.Kind == CyCxCursorKind.UnionDecl ? CyDocumentOutline.NodeType.UNION : CyDocumentOutline.NodeType.ENUM,
                        name, null, loc);
                    cursor.VisitChildren(delegate(CyCxCursor member, CyCxCursor parent)
                    {
                        if (member.Kind == CyCxCursorKind.FieldDecl || member.Kind == CyCxCursorKind.EnumConstantDecl)
                        {
                            node.Children.Add(new CyDocumentOutline.MyTreeNode(
                                member.Kind == CyCxCursorKind.FieldDecl ? CyDocumentOutline.NodeType.FIELD : CyDocumentOutline.NodeType.CONSTANT,
                                member.Spelling, member.Kind == CyCxCursorKind.FieldDecl ? member.Type.Spelling : null,
                                CyClangWrapper.CreateCyLocFromCxLoc(member.Location)));
                        }
                        return CyCxChildVisitResult.Continue;
                    });
                    return node;
                default:
                    return null;
            }
        }
    }
}

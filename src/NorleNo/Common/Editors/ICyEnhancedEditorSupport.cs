using System;
using System.Collections.Generic;
using System.Threading;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// What a code intelligence service (clang for C, the .NET resolver for C#) offers to the
    /// editor.
    /// </summary>
    [Flags]
    public enum CyEnhancedEditorFeatures
    {
        NONE = 0,
        DIAGNOSTICS = 1 << 0,
        COMPLETIONS = 1 << 1,
        OUTLINING = 1 << 2,
        GET_SIGNATURE = 1 << 3,
        GET_REFERENCES = 1 << 4,
        GOTO_DEFINITION = 1 << 5,
        GOTO_DECLARATION = 1 << 6,
        IDENTIFY_ACTIVE_CODE = 1 << 7,
        GET_INCLUDE_TREE = 1 << 8,
        GET_SEMANTIC_HIGHLIGHT = 1 << 9,

        /// <summary>Code left out by the preprocessor is greyed.</summary>
        EditorCodeGear = IDENTIFY_ACTIVE_CODE,
        /// <summary>Types, macros and keywords are coloured from the parse.</summary>
        EditorCodeColoring = GET_SEMANTIC_HIGHLIGHT,
        /// <summary>A header that cannot be found is marked at the include that brings it in.</summary>
        EditorInclusionHelper = GET_INCLUDE_TREE,
    }

    /// <summary>
    /// How a range of a file is coloured from the parse.
    /// </summary>
    public enum CySemanticHighlightType
    {
        NONE,
        USER_DEFINED_TYPE,
        MACRO,
        KEYWORD,
    }

    /// <summary>
    /// Which part of the autocomplete list is shown.
    /// </summary>
    public enum CyAutocompleteWindowFilter
    {
        NO_FILTER,
        MACROS_ONLY,
        NON_MACROS_ONLY,
    }

    /// <summary>
    /// The kind of the code element a completion names (the values of the parser's cursor kinds).
    /// </summary>
    public enum CyCursorKind
    {
        StructDecl = 2,
        UnionDecl = 3,
        EnumDecl = 5,
        FieldDecl = 6,
        EnumConstantDecl = 7,
        FunctionDecl = 8,
        VarDecl = 9,
        ParmDecl = 10,
        TypedefDecl = 20,
        NotImplemented = 72,
        MacroDefinition = 501,
        MacroExpansion = 502,
    }

    /// <summary>
    /// Where in the code a completion was asked for (the parser's completion context bits).
    /// </summary>
    [Flags]
    public enum CyCompletionContexts : long
    {
        Unexposed = 0,
        AnyType = 1 << 0,
        AnyValue = 1 << 1,
        DotMemberAccess = 1 << 5,
        ArrowMemberAccess = 1 << 6,
        EnumTag = 1 << 8,
        UnionTag = 1 << 9,
        StructTag = 1 << 10,
        MacroName = 1 << 20,
        NaturalLanguage = 1 << 21,
        IncludedFile = 1 << 22,
        Unknown = (1 << 23) - 1,
    }

    /// <summary>
    /// A message of the parser about a place in a file, with the fixes it proposes.
    /// </summary>
    public class CyDiagnostic
    {
        public enum Severity
        {
            Ignored,
            Note,
            Warning,
            Error,
            Fatal,
        }

        /// <summary>A proposed replacement of a range.</summary>
        public class Fix
        {
            public readonly CyFileLocation1 Start;
            public readonly CyFileLocation1 End;
            public readonly string Message;

            public Fix(CyFileLocation1 start, CyFileLocation1 end, string message)
            {
                Start = start;
                End = end;
                Message = message;
            }
        }

        public readonly Severity Level;
        public readonly string Message;
        public readonly CyFileLocation1 Start;
        public readonly CyFileLocation1 End;
        public readonly IList<Fix> Fixes;

        public CyDiagnostic(Severity level, string message, CyFileLocation1 start, CyFileLocation1 end, IList<Fix> fixes)
        {
            Level = level;
            Message = message;
            Start = start;
            End = end;
            Fixes = fixes;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}: {2}", Start, Level, Message);
        }
    }

    /// <summary>
    /// A code intelligence service for some kinds of source files. Every request is answered
    /// asynchronously: the callback is posted to the given synchronization context.
    /// </summary>
    public interface ICyEnhancedEditorSupport : IDisposable
    {
        event EventHandler ContextChanged;

        bool IsSupportedFileExt(string ext);
        CyEnhancedEditorFeatures SupportedFeatures { get; }

        void GetDeclaration(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> callback);
        void GetDefinitionSignature(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<string>> callback);
        void GetDefinition(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> callback);
        void GetReferences(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> startingCallback, Action<CyRsltOrErr<CyReferecncesResult>> finishedCallback);
        void GetCompletions(CyDocumentManager mgr, CyFileLocation1 location, bool sortAlphabetical, bool includeMacros, bool excludedSystemDefines, SynchronizationContext context, Action<CyRsltOrErr<CyCompletionResults>> callback);
        void GetSkippedRanges(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IList<CyFileRange>>> callback);
        void GetSemanticHighlightRanges(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IDictionary<CyFileRange, CySemanticHighlightType>>> callback);
        void GetDiagnostics(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IList<CyDiagnostic>>> callback);
        void GetIncludeTree(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>>> callback);
        void GetCodeOutline(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<CyDocumentOutline>> callback);

        DotNetProjectResolver CreateProjectResolver(string filename, string cachePath);
        void UpdateProjectResolver(string fileName, DotNetProjectResolver resolver);
        string GetIndexKeyFor(string filename);
    }
}

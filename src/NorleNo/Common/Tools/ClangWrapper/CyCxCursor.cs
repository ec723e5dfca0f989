/*
 * Wraps libclang cursors, files, locations, ranges and types as managed classes. Each one holds a
 * native value or pointer and asks libclang for details when a property is read. A cursor keeps
 * its translation unit so that the cursors it leads to (referenced, definition, arguments,
 * children) belong to the same unit. Visiting and reference search pass a managed delegate as a
 * native callback, and the delegate is kept alive until the call returns. All of these values are
 * valid only while the CyCxTranslationUnit they came from is not disposed.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Tools.ClangWrapper.Base;

namespace NorleNo.Common.Tools.ClangWrapper
{
    /// <summary>The kinds of code elements clang reports (its cursor kind numbers).</summary>
    public enum CyCxCursorKind
    {
        /// <summary>
        /// The values are libclang's cursor kind numbers, because Kind is a direct cast. Kinds
        /// without a name here appear as bare numbers.
        /// </summary>
        UnexposedDecl = 1,
        StructDecl = 2,
        UnionDecl = 3,
        EnumDecl = 5,
        FieldDecl = 6,
        EnumConstantDecl = 7,
        FunctionDecl = 8,
        VarDecl = 9,
        ParmDecl = 10,
        TypedefDecl = 20,
        TypeRef = 43,
        InvalidFile = 70,
        NoDeclFound = 71,
        NotImplemented = 72,
        InvalidCode = 73,
        DeclRefExpr = 101,
        MemberRefExpr = 102,
        CallExpr = 103,
        TranslationUnit = 350,
        MacroDefinition = 501,
        MacroExpansion = 502,
        MacroInstantiation = MacroExpansion,
        InclusionDirective = 503,
    }

    /// <summary>What a visitor of child cursors asks next.</summary>
    public enum CyCxChildVisitResult
    {
        /// <summary>
        /// Translated to libclang's codes in VisitChildren by a switch rather than by numeric
        /// value.
        /// </summary>
        Break,
        Continue,
        Recurse,
    }

    /// <summary>
    /// A code element of a translation unit (a declaration, a reference, an expression, a macro,
    /// an #include ...).
    /// </summary>
    public class CyCxCursor
    {
        /// <summary>
        /// Passed on to every cursor derived from this one; it is not used for disposal.
        /// </summary>
        readonly CyCxTranslationUnit m_tu;
        internal readonly CyLibClang.CXCursor Native;

        internal CyCxCursor(CyCxTranslationUnit tu, CyLibClang.CXCursor cursor)
        {
            m_tu = tu;
            Native = cursor;
        }

        public CyCxCursorKind Kind
        {
            get { return (CyCxCursorKind)CyLibClang.clang_getCursorKind(Native); }
        }

        public bool IsInvalid
        {
            // True both for the null cursor and for the invalid kinds, such as InvalidFile through
            // InvalidCode, 70 to 73.
            get { return CyLibClang.clang_Cursor_isNull(Native) != 0 || CyLibClang.clang_isInvalid(Native.kind) != 0; }
        }

        public bool IsDeclaration
        {
            get { return CyLibClang.clang_isDeclaration(Native.kind) != 0; }
        }

        public bool IsDefinition
        {
            get { return CyLibClang.clang_isCursorDefinition(Native) != 0; }
        }

        public bool IsReference
        {
            get { return CyLibClang.clang_isReference(Native.kind) != 0; }
        }

        public string Spelling
        {
            // Fetched from libclang again on every read.
            get { return CyLibClang.ToStringAndDispose(CyLibClang.clang_getCursorSpelling(Native)); }
        }

        public CyCxSourceLocation Location
        {
            get { return new CyCxSourceLocation(CyLibClang.clang_getCursorLocation(Native)); }
        }

        public CyCxSourceRange Extent
        {
            get { return new CyCxSourceRange(CyLibClang.clang_getCursorExtent(Native)); }
        }

        /// <summary>The element a reference or a use refers to.</summary>
        public CyCxCursor Referenced
        {
            // When there is nothing to refer to, the result wraps libclang's null cursor; test it
            // with IsInvalid.
            get { return new CyCxCursor(m_tu, CyLibClang.clang_getCursorReferenced(Native)); }
        }

        /// <summary>The definition of the element, when this unit holds it.</summary>
        public CyCxCursor Definition
        {
            // Same as Referenced: a null cursor when the unit has no definition.
            get { return new CyCxCursor(m_tu, CyLibClang.clang_getCursorDefinition(Native)); }
        }

        /// <summary>The first declaration of the element.</summary>
        public CyCxCursor Canonical
        {
            get { return new CyCxCursor(m_tu, CyLibClang.clang_getCanonicalCursor(Native)); }
        }

        public CyCxType Type
        {
            get { return new CyCxType(CyLibClang.clang_getCursorType(Native)); }
        }

        public CyCxType ResultType
        {
            get { return new CyCxType(CyLibClang.clang_getCursorResultType(Native)); }
        }

        /// <summary>The type a typedef names.</summary>
        public CyCxType TypedefUnderlyingType
        {
            get { return new CyCxType(CyLibClang.clang_getTypedefDeclUnderlyingType(Native)); }
        }

        public bool IsVariadic
        {
            get { return CyLibClang.clang_Cursor_isVariadic(Native) != 0; }
        }

        public int GetNumArgs()
        {
            // clang_Cursor_getNumArguments gives -1 for cursors that are not functions or calls,
            // and this turns that into 0.
            return Math.Max(0, CyLibClang.clang_Cursor_getNumArguments(Native));
        }

        public CyCxCursor GetArg(uint i)
        {
            // Valid for i from 0 to GetNumArgs() - 1.
            return new CyCxCursor(m_tu, CyLibClang.clang_Cursor_getArgument(Native, i));
        }

        /// <summary>The file an #include brings in, or null.</summary>
        public CyCxFile GetIncludedFile()
        {
            IntPtr file = CyLibClang.clang_getIncludedFile(Native);
            return file == IntPtr.Zero ? null : new CyCxFile(file);
        }

        /// <summary>The places of a file that refer to this element.</summary>
        public IList<CyCxCursor> FindReferencesInFile(CyCxFile file)
        {
            List<CyCxCursor> list = new List<CyCxCursor>();
            // A null file gives an empty list without calling libclang.
            if (file == null)
            {
                return list;
            }
            CyLibClang.CXCursorAndRangeVisitor visitor = new CyLibClang.CXCursorAndRangeVisitor();
            // The closure appends each reference cursor to the list and ignores the range.
            // Returning Continue lets the search run to the end.
            visitor.visit = delegate(IntPtr context, CyLibClang.CXCursor cursor, CyLibClang.CXSourceRange range)
            {
                list.Add(new CyCxCursor(m_tu, cursor));
                return CyLibClang.CXVisit_Continue;
            };
            CyLibClang.clang_findReferencesInFile(Native, file.Handle, visitor);
            // The delegate is reachable only through the struct passed by value, so this keeps it
            // alive until the search has returned.
            GC.KeepAlive(visitor.visit);
            return list;
        }

        /// <summary>Calls the visitor with each child (and its parent) for as long as it asks.</summary>
        public void VisitChildren(Func<CyCxCursor, CyCxCursor, CyCxChildVisitResult> visitor)
        {
            CyLibClang.CXCursorVisitor native = delegate(CyLibClang.CXCursor cursor, CyLibClang.CXCursor parent, IntPtr data)
            {
                // New wrappers are created for each call; the visitor may keep them as long as the
                // unit lives.
                switch (visitor(new CyCxCursor(m_tu, cursor), new CyCxCursor(m_tu, parent)))
                {
                    case CyCxChildVisitResult.Break: return CyLibClang.CXChildVisit_Break;
                    case CyCxChildVisitResult.Recurse: return CyLibClang.CXChildVisit_Recurse;
                    // Continue also covers any value that is neither Break nor Recurse.
                    default: return CyLibClang.CXChildVisit_Continue;
                }
            };
            // Synchronous: every visitor call has happened by the time this returns.
            CyLibClang.clang_visitChildren(Native, native, IntPtr.Zero);
            GC.KeepAlive(native);
        }

        public override bool Equals(object obj)
        {
            CyCxCursor other = obj as CyCxCursor;
            // Identity is decided by libclang, not by comparing the struct fields.
            return other != null && CyLibClang.clang_equalCursors(Native, other.Native) != 0;
        }

        public override int GetHashCode()
        {
            // Mixes the kind and the first two data pointers; xdata and data2 are not used.
            return Native.kind ^ Native.data0.GetHashCode() ^ Native.data1.GetHashCode();
        }

        public override string ToString()
        {
            // For example, "FunctionDecl main".
            return Kind + " " + Spelling;
        }
    }

    /// <summary>A file of a translation unit.</summary>
    public class CyCxFile
    {
        /// <summary>
        /// A libclang file pointer owned by the translation unit; nothing here frees it.
        /// </summary>
        internal readonly IntPtr Handle;

        internal CyCxFile(IntPtr handle)
        {
            Handle = handle;
        }

        public string Name
        {
            get { return CyLibClang.ToStringAndDispose(CyLibClang.clang_getFileName(Handle)); }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A place in a file of a translation unit; lines and columns are one-based.</summary>
    public class CyCxSourceLocation
    {
        /// <summary>
        /// Kept so it can be passed back to libclang, as in GetCursor and IsFromMainFile.
        /// </summary>
        internal readonly CyLibClang.CXSourceLocation Native;

        /// <summary>The file, or null for the null location.</summary>
        public readonly CyCxFile File;
        public readonly uint Line;
        public readonly uint Column;
        public readonly uint Offset;

        internal CyCxSourceLocation(CyLibClang.CXSourceLocation location)
        {
            Native = location;
            IntPtr file;
            // File, line, column and offset are resolved once, here, through the out parameters.
            CyLibClang.clang_getSpellingLocation(location, out file, out Line, out Column, out Offset);
            // A zero file pointer, as for the null location, becomes a null File.
            File = file == IntPtr.Zero ? null : new CyCxFile(file);
        }

        public static CyCxSourceLocation Null
        {
            // Its File is null, which GetLocation also uses to detect a missing place.
            get { return new CyCxSourceLocation(CyLibClang.clang_getNullLocation()); }
        }

        public bool IsFromMainFile
        {
            get { return CyLibClang.clang_Location_isFromMainFile(Native) != 0; }
        }

        public override bool Equals(object obj)
        {
            CyCxSourceLocation other = obj as CyCxSourceLocation;
            // Two locations are equal when line, column and file handle match; the offset is not
            // compared.
            return other != null && Line == other.Line && Column == other.Column &&
                   (File == null ? other.File == null : other.File != null && File.Handle == other.File.Handle);
        }

        public override int GetHashCode()
        {
            return (int)(Line * 397 ^ Column);
        }

        public override string ToString()
        {
            // For example, "a.c(3,5)". A null File prints as an empty name, giving "(0,0)" for the
            // null location.
            return string.Format("{0}({1},{2})", File, Line, Column);
        }
    }

    /// <summary>A range of a file of a translation unit.</summary>
    public class CyCxSourceRange
    {
        /// <summary>
        /// Start and End are each converted again on every read.
        /// </summary>
        internal readonly CyLibClang.CXSourceRange Native;

        internal CyCxSourceRange(CyLibClang.CXSourceRange range)
        {
            Native = range;
        }

        public CyCxSourceLocation Start
        {
            get { return new CyCxSourceLocation(CyLibClang.clang_getRangeStart(Native)); }
        }

        public CyCxSourceLocation End
        {
            get { return new CyCxSourceLocation(CyLibClang.clang_getRangeEnd(Native)); }
        }
    }

    /// <summary>The type of a code element.</summary>
    public class CyCxType
    {
        /// <summary>
        /// Only handed back to libclang; the type itself is not inspected here.
        /// </summary>
        readonly CyLibClang.CXType m_type;

        internal CyCxType(CyLibClang.CXType type)
        {
            m_type = type;
        }

        public string Spelling
        {
            get { return CyLibClang.ToStringAndDispose(CyLibClang.clang_getTypeSpelling(m_type)); }
        }

        public override string ToString()
        {
            return Spelling;
        }
    }
}

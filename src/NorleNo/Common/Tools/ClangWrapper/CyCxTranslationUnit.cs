/*
 * Manages the lifetime of libclang objects and converts their results into managed lists.
 * CyCxIndex parses a file into a CyCxTranslationUnit, which owns the native unit until it is
 * disposed. Queries on the unit (files, locations, cursors, inclusions, tokens, completions,
 * diagnostics, skipped ranges) marshal strings with ToUtf8 and free them in finally blocks. Native
 * result arrays are read by byte offset and released once copied. Unsaved editor buffers are lent
 * to clang for a single call through CyCxUnsavedFile.Native.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Tools.ClangWrapper.Base;

namespace NorleNo.Common.Tools.ClangWrapper
{
    /// <summary>
    /// A clang index: the parsing session that translation units are created in.
    /// </summary>
    public class CyCxIndex : IDisposable
    {
        /// <summary>
        /// Zero after Dispose, which makes a second Dispose do nothing.
        /// </summary>
        IntPtr m_handle;

        public CyCxIndex()
        {
            // Both flags are 0, so diagnostics are not printed to the console; they are read with
            // GetDiagnostics instead.
            m_handle = CyLibClang.clang_createIndex(0, 0);
        }

        /// <summary>
        /// Parses a source file with the given compiler arguments; unsaved editor buffers replace
        /// the files of the same name on disk. Throws when clang cannot parse at all.
        /// </summary>
        public CyCxTranslationUnit CreateTranslationUnit(string filename, string[] args, CyCxUnsavedFile[] unsavedFiles)
        {
            IntPtr file = CyLibClang.ToUtf8(filename);
            // Created before the try so the finally can walk it. Slots never filled stay zero and
            // are skipped when freeing.
            IntPtr[] argv = new IntPtr[args.Length];
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    argv[i] = CyLibClang.ToUtf8(args[i]);
                }
                // The unsaved buffers live only until the parse returns, then their unmanaged
                // copies are freed.
                using (CyCxUnsavedFile.Native unsaved = new CyCxUnsavedFile.Native(unsavedFiles))
                {
                    IntPtr tu;
                    // Detailed preprocessing keeps macro and #include cursors, which
                    // FindIncludesInFile and macro kinds depend on. KeepGoing makes clang continue
                    // after fatal errors.
                    int error = CyLibClang.clang_parseTranslationUnit2(m_handle, file, argv, argv.Length,
                        unsaved.Files, (uint)unsaved.Files.Length,
                        CyLibClang.CXTranslationUnit_DetailedPreprocessingRecord | CyLibClang.CXTranslationUnit_KeepGoing, out tu);
                    // Fails both on a nonzero error code and on a missing unit handle.
                    if (error != 0 || tu == IntPtr.Zero)
                    {
                        throw new InvalidOperationException(string.Format("clang could not parse '{0}' (error {1})", filename, error));
                    }
                    // The caller now owns the unit and must dispose it.
                    return new CyCxTranslationUnit(tu);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(file);
                foreach (IntPtr p in argv)
                {
                    // Skips slots left at zero when ToUtf8 threw part way through.
                    if (p != IntPtr.Zero) Marshal.FreeHGlobal(p);
                }
            }
        }

        public void Dispose()
        {
            if (m_handle != IntPtr.Zero)
            {
                CyLibClang.clang_disposeIndex(m_handle);
                m_handle = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// The contents of a file being edited, handed to clang in place of the file on disk.
    /// </summary>
    public class CyCxUnsavedFile
    {
        /// <summary>
        /// Encoded as UTF-8; its byte length, not its character count, becomes
        /// CXUnsavedFile.Length.
        /// </summary>
        public readonly string Contents;
        public readonly string Filename;

        public CyCxUnsavedFile(string contents, string filename)
        {
            Contents = contents;
            Filename = filename;
        }

        /// <summary>The unsaved files in unmanaged memory for the length of one call.</summary>
        internal sealed class Native : IDisposable
        {
            public readonly CyLibClang.CXUnsavedFile[] Files;

            public Native(CyCxUnsavedFile[] files)
            {
                // A null array gives zero entries, so clang receives a count of 0.
                Files = new CyLibClang.CXUnsavedFile[files == null ? 0 : files.Length];
                for (int i = 0; i < Files.Length; i++)
                {
                    int length;
                    Files[i].Filename = CyLibClang.ToUtf8(files[i].Filename);
                    // For example, contents "ab" give length 2, since the NUL is not counted.
                    Files[i].Contents = CyLibClang.ToUtf8(files[i].Contents, out length);
                    Files[i].Length = new UIntPtr((uint)length);
                }
            }

            public void Dispose()
            {
                // Frees both pointers of every entry.
                foreach (CyLibClang.CXUnsavedFile f in Files)
                {
                    Marshal.FreeHGlobal(f.Filename);
                    Marshal.FreeHGlobal(f.Contents);
                }
            }
        }
    }

    /// <summary>
    /// A parsed source file with everything it includes. Cursors, files and locations taken from
    /// it are valid until it is disposed.
    /// </summary>
    public class CyCxTranslationUnit : IDisposable
    {
        /// <summary>
        /// Zero after Dispose; cursors and tokens read it on use.
        /// </summary>
        internal IntPtr Handle { get; private set; }

        internal CyCxTranslationUnit(IntPtr handle)
        {
            Handle = handle;
        }

        /// <summary>The name of the main file.</summary>
        public string Spelling
        {
            // The main file's name, which CodeCompleteAt uses as the file to complete in.
            get { return CyLibClang.ToStringAndDispose(CyLibClang.clang_getTranslationUnitSpelling(Handle)); }
        }

        public CyCxCursor Cursor
        {
            // The root cursor, whose children are the top-level elements.
            get { return new CyCxCursor(this, CyLibClang.clang_getTranslationUnitCursor(Handle)); }
        }

        /// <summary>The file of that name in this unit, or null when the unit does not use it.</summary>
        public CyCxFile GetFile(string name)
        {
            IntPtr p = CyLibClang.ToUtf8(name);
            try
            {
                IntPtr file = CyLibClang.clang_getFile(Handle, p);
                // Null when the unit does not use a file of that name.
                return file == IntPtr.Zero ? null : new CyCxFile(file);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        /// <summary>The place at a line and column (one-based) of a file, or null when there is none.</summary>
        public CyCxSourceLocation GetLocation(CyCxFile file, uint line, uint column)
        {
            // The file must not be null, because its handle is read directly.
            CyCxSourceLocation loc = new CyCxSourceLocation(CyLibClang.clang_getLocation(Handle, file.Handle, line, column));
            // Null when clang returns a location with no file.
            return loc.File == null ? null : loc;
        }

        public CyCxCursor GetCursor(CyCxSourceLocation location)
        {
            // libclang maps the place to the cursor covering it.
            return new CyCxCursor(this, CyLibClang.clang_getCursor(Handle, location.Native));
        }

        /// <summary>The files that #include directives of the given file bring in.</summary>
        public IList<CyCxFile> FindIncludesInFile(CyCxFile file)
        {
            List<CyCxFile> files = new List<CyCxFile>();
            CyLibClang.CXCursorAndRangeVisitor visitor = new CyLibClang.CXCursorAndRangeVisitor();
            // Called for each #include directive cursor. Directives for which clang gives no file
            // are left out.
            visitor.visit = delegate(IntPtr context, CyLibClang.CXCursor cursor, CyLibClang.CXSourceRange range)
            {
                IntPtr included = CyLibClang.clang_getIncludedFile(cursor);
                if (included != IntPtr.Zero)
                {
                    files.Add(new CyCxFile(included));
                }
                return CyLibClang.CXVisit_Continue;
            };
            CyLibClang.clang_findIncludesInFile(Handle, file.Handle, visitor);
            // Keeps the callback alive while clang holds only the struct copy.
            GC.KeepAlive(visitor.visit);
            return files;
        }

        /// <summary>
        /// Calls the visitor for every file the unit includes, with the stack of #include places
        /// that brought it in (the nearest first).
        /// </summary>
        public void VisitInclusions(Action<CyCxFile, CyCxSourceLocation[]> visitor)
        {
            CyLibClang.CXInclusionVisitor native = delegate(IntPtr includedFile, IntPtr stack, uint length, IntPtr clientData)
            {
                // A length of 0 gives an empty array.
                CyCxSourceLocation[] locations = new CyCxSourceLocation[length];
                // Each stack entry is read at stack + i * size. For example, with a 24-byte
                // struct, entry 2 starts 48 bytes in.
                int size = Marshal.SizeOf(typeof(CyLibClang.CXSourceLocation));
                for (int i = 0; i < length; i++)
                {
                    locations[i] = new CyCxSourceLocation((CyLibClang.CXSourceLocation)Marshal.PtrToStructure(
                        new IntPtr(stack.ToInt64() + i * size), typeof(CyLibClang.CXSourceLocation)));
                }
                visitor(new CyCxFile(includedFile), locations);
            };
            // Synchronous: every file has been visited by the time this returns.
            CyLibClang.clang_getInclusions(Handle, native, IntPtr.Zero);
            GC.KeepAlive(native);
        }

        public CyCxTokens Tokenize(CyCxSourceRange range)
        {
            // The returned tokens hold native memory; the caller disposes them.
            return new CyCxTokens(this, range);
        }

        /// <summary>
        /// The completions clang offers at a line and column of the main file, and the kind of
        /// place that is.
        /// </summary>
        public IList<CyCxCodeCompletion> CodeCompleteAt(uint line, uint column, CyCxUnsavedFile[] unsavedFiles,
            CyCxCodeCompletion.Options options, bool sortAlphabetical, out CyCxCompletionContexts kind)
        {
            List<CyCxCodeCompletion> completions = new List<CyCxCodeCompletion>();
            // Stays Unknown when clang returns no results.
            kind = CyCxCompletionContexts.Unknown;
            // Completion always runs in the unit's main file; only line and column are chosen by
            // the caller.
            IntPtr file = CyLibClang.ToUtf8(Spelling);
            try
            {
                using (CyCxUnsavedFile.Native unsaved = new CyCxUnsavedFile.Native(unsavedFiles))
                {
                    IntPtr results = CyLibClang.clang_codeCompleteAt(Handle, file, line, column,
                        unsaved.Files, (uint)unsaved.Files.Length, (uint)options);
                    // No results gives an empty list.
                    if (results == IntPtr.Zero)
                    {
                        return completions;
                    }
                    try
                    {
                        CyLibClang.CXCodeCompleteResults r = (CyLibClang.CXCodeCompleteResults)Marshal.PtrToStructure(
                            results, typeof(CyLibClang.CXCodeCompleteResults));
                        // Sorted in place, before the loop reads the array.
                        if (sortAlphabetical)
                        {
                            CyLibClang.clang_sortCodeCompletionResults(r.Results, r.NumResults);
                        }
                        kind = (CyCxCompletionContexts)CyLibClang.clang_codeCompleteGetContexts(results);
                        int size = Marshal.SizeOf(typeof(CyLibClang.CXCompletionResult));
                        // Each result is read at Results + i * size.
                        for (int i = 0; i < r.NumResults; i++)
                        {
                            CyLibClang.CXCompletionResult result = (CyLibClang.CXCompletionResult)Marshal.PtrToStructure(
                                new IntPtr(r.Results.ToInt64() + i * size), typeof(CyLibClang.CXCompletionResult));
                            // Each completion copies its chunks now, while the results are still
                            // alive.
                            completions.Add(new CyCxCodeCompletion(result));
                        }
                    }
                    finally
                    {
                        // Runs after every completion has been copied, and also when copying
                        // throws.
                        CyLibClang.clang_disposeCodeCompleteResults(results);
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(file);
            }
            return completions;
        }

        /// <summary>The errors, warnings and notes of the parse.</summary>
        public IList<CyCxDiagnostic> GetDiagnostics()
        {
            List<CyCxDiagnostic> list = new List<CyCxDiagnostic>();
            // Each diagnostic is fetched, copied and disposed one at a time.
            uint count = CyLibClang.clang_getNumDiagnostics(Handle);
            for (uint i = 0; i < count; i++)
            {
                IntPtr diag = CyLibClang.clang_getDiagnostic(Handle, i);
                try
                {
                    // The constructor copies everything it needs, so disposing right after is
                    // fine.
                    list.Add(new CyCxDiagnostic(diag));
                }
                finally
                {
                    CyLibClang.clang_disposeDiagnostic(diag);
                }
            }
            return list;
        }

        /// <summary>The ranges of a file that the preprocessor left out (#if branches not taken).</summary>
        public IList<CyCxSourceRange> GetSkippedRanges(CyCxFile file)
        {
            List<CyCxSourceRange> list = new List<CyCxSourceRange>();
            // The file must not be null. A zero list pointer gives an empty list.
            IntPtr ranges = CyLibClang.clang_getSkippedRanges(Handle, file.Handle);
            if (ranges == IntPtr.Zero)
            {
                return list;
            }
            try
            {
                CyLibClang.CXSourceRangeList l = (CyLibClang.CXSourceRangeList)Marshal.PtrToStructure(ranges, typeof(CyLibClang.CXSourceRangeList));
                int size = Marshal.SizeOf(typeof(CyLibClang.CXSourceRange));
                // Each range is read at ranges + i * size.
                for (int i = 0; i < l.count; i++)
                {
                    list.Add(new CyCxSourceRange((CyLibClang.CXSourceRange)Marshal.PtrToStructure(
                        new IntPtr(l.ranges.ToInt64() + i * size), typeof(CyLibClang.CXSourceRange))));
                }
            }
            finally
            {
                // Released after copying, including when reading throws.
                CyLibClang.clang_disposeSourceRangeList(ranges);
            }
            return list;
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (Handle != IntPtr.Zero)
            {
                CyLibClang.clang_disposeTranslationUnit(Handle);
                Handle = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// The tokens of a range of a translation unit.
    /// </summary>
    public class CyCxTokens : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can pass the unit's handle back with the tokens.
        /// </summary>
        readonly CyCxTranslationUnit m_tu;
        IntPtr m_tokens;
        /// <summary>
        /// clang_disposeTokens needs the same count.
        /// </summary>
        readonly uint m_count;
        readonly List<CyCxToken> m_list = new List<CyCxToken>();

        internal CyCxTokens(CyCxTranslationUnit tu, CyCxSourceRange range)
        {
            m_tu = tu;
            // Fills the native array and the count through the out parameters.
            CyLibClang.clang_tokenize(tu.Handle, range.Native, out m_tokens, out m_count);
            int size = Marshal.SizeOf(typeof(CyLibClang.CXToken));
            for (int i = 0; i < m_count; i++)
            {
                CyLibClang.CXToken token = (CyLibClang.CXToken)Marshal.PtrToStructure(
                    new IntPtr(m_tokens.ToInt64() + i * size), typeof(CyLibClang.CXToken));
                // The spelling is copied eagerly. The identifier test compares against
                // CXToken_Identifier, and the extent comes from clang.
                m_list.Add(new CyCxToken(
                    CyLibClang.ToStringAndDispose(CyLibClang.clang_getTokenSpelling(tu.Handle, token)),
                    CyLibClang.clang_getTokenKind(token) == CyLibClang.CXToken_Identifier,
                    new CyCxSourceRange(CyLibClang.clang_getTokenExtent(tu.Handle, token))));
            }
        }

        public IList<CyCxToken> Tokens
        {
            // Filled once in the constructor; spellings stay readable after Dispose.
            get { return m_list; }
        }

        public void Dispose()
        {
            if (m_tokens != IntPtr.Zero)
            {
                // Releases the array returned by clang_tokenize; a second call does nothing.
                CyLibClang.clang_disposeTokens(m_tu.Handle, m_tokens, m_count);
                m_tokens = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// One token: its text, whether it is an identifier, and its range.
    /// </summary>
    public class CyCxToken
    {
        public readonly string Spelling;
        public readonly bool IsIdentifier;
        public readonly CyCxSourceRange Extent;

        internal CyCxToken(string spelling, bool isIdentifier, CyCxSourceRange extent)
        {
            Spelling = spelling;
            IsIdentifier = isIdentifier;
            Extent = extent;
        }
    }

    /// <summary>
    /// A message of the parse, with the ranges it concerns and the replacements it proposes.
    /// </summary>
    public class CyCxDiagnostic
    {
        /// <summary>0 ignored, 1 note, 2 warning, 3 error, 4 fatal.</summary>
        public readonly int Severity;
        public readonly string Spelling;
        /// <summary>
        /// The place of the message; its File is null when clang gives none.
        /// </summary>
        public readonly CyCxSourceLocation Location;
        /// <summary>
        /// Both lists are filled once, in the constructor.
        /// </summary>
        public readonly IList<CyCxSourceRange> Ranges = new List<CyCxSourceRange>();
        public readonly IList<KeyValuePair<CyCxSourceRange, string>> FixIts = new List<KeyValuePair<CyCxSourceRange, string>>();

        internal CyCxDiagnostic(IntPtr diag)
        {
            // clang's severity number, stored as it is.
            Severity = CyLibClang.clang_getDiagnosticSeverity(diag);
            Spelling = CyLibClang.ToStringAndDispose(CyLibClang.clang_getDiagnosticSpelling(diag));
            Location = new CyCxSourceLocation(CyLibClang.clang_getDiagnosticLocation(diag));
            uint ranges = CyLibClang.clang_getDiagnosticNumRanges(diag);
            for (uint i = 0; i < ranges; i++)
            {
                Ranges.Add(new CyCxSourceRange(CyLibClang.clang_getDiagnosticRange(diag, i)));
            }
            uint fixIts = CyLibClang.clang_getDiagnosticNumFixIts(diag);
            // Each fix-it pairs the range to replace with its replacement text.
            for (uint i = 0; i < fixIts; i++)
            {
                CyLibClang.CXSourceRange range;
                // The range comes through the out parameter and the text through the returned
                // CXString.
                string text = CyLibClang.ToStringAndDispose(CyLibClang.clang_getDiagnosticFixIt(diag, i, out range));
                FixIts.Add(new KeyValuePair<CyCxSourceRange, string>(new CyCxSourceRange(range), text));
            }
        }
    }
}

/*
 * Declares the libclang functions, the C structs they take and return by value, and the flag and
 * result constants used by the ClangWrapper classes. Each struct mirrors its C layout field by
 * field, so it can be passed by value or read from a native pointer with Marshal.PtrToStructure.
 * Strings cross the boundary as NUL-terminated UTF-8. ToUtf8 makes an unmanaged copy that the
 * caller frees, FromUtf8 reads one back, and ToStringAndDispose turns a CXString into a managed
 * string and releases it. Each native object that libclang allocates here (index, translation
 * unit, tokens, diagnostic, completion results, skipped-range list) has a matching dispose import
 * that callers must pair with it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NorleNo.Common.Tools.ClangWrapper.Base
{
    /// <summary>
    /// The C interface of libclang that the wrapper uses. Under Mono "libclang.dll" is mapped to
    /// the system's libclang (see the dllmap in NorleNo.exe.config).
    /// </summary>
    internal static class CyLibClang
    {
        /// <summary>
        /// Every import below names this library, so the one mapping mentioned above redirects all
        /// of them at once.
        /// </summary>
        const string LIB = "libclang.dll";

        // libclang's crash recovery takes over the signals that Mono turns into null-reference
        // exceptions; without it, an exception anywhere in the program after the first index ends it.
        static CyLibClang()
        {
            // An explicit static constructor runs before any member of the class is first used, so
            // the variable is set before the first libclang call.
            Environment.SetEnvironmentVariable("LIBCLANG_DISABLE_CRASH_RECOVERY", "1");
        }

        /// <summary>
        /// Returned by value from the spelling functions. It is only read through clang_getCString
        /// and must be released with clang_disposeString, which ToStringAndDispose does.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXString
        {
            /// <summary>
            /// Opaque to managed code; never dereferenced here.
            /// </summary>
            public IntPtr data;
            public uint private_flags;
        }

        /// <summary>
        /// Passed back to libclang unchanged; the wrapper only learns file, line and column through
        /// clang_getSpellingLocation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXSourceLocation
        {
            public IntPtr ptr_data0;
            public IntPtr ptr_data1;
            public uint int_data;
        }

        /// <summary>
        /// Field order and sizes must match the C struct exactly, because the struct is passed by
        /// value and also read from arrays in GetSkippedRanges and the diagnostic ranges.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXSourceRange
        {
            public IntPtr ptr_data0;
            public IntPtr ptr_data1;
            public uint begin_int_data;
            public uint end_int_data;
        }

        /// <summary>
        /// Kind is read directly from the kind field by the clang_is* tests in CyCxCursor. The
        /// remaining fields only matter to libclang and to equality and hashing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXCursor
        {
            /// <summary>
            /// Numbers match CyCxCursorKind, which is a straight cast of this value.
            /// </summary>
            public int kind;
            public int xdata;
            public IntPtr data0;
            public IntPtr data1;
            public IntPtr data2;
        }

        /// <summary>
        /// Only ever handed back to libclang; the wrapper reads nothing but its spelling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXType
        {
            public int kind;
            public IntPtr data0;
            public IntPtr data1;
        }

        /// <summary>
        /// Read one by one from the array clang_tokenize returns, with the element size taken from
        /// Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXToken
        {
            public uint int_data0;
            public uint int_data1;
            public uint int_data2;
            public uint int_data3;
            public IntPtr ptr_data;
        }

        /// <summary>
        /// Built by CyCxUnsavedFile.Native from managed strings. Both pointers come from ToUtf8 and
        /// are freed after the call that used them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXUnsavedFile
        {
            public IntPtr Filename;
            public IntPtr Contents;
            /// <summary>
            /// Byte count of Contents without its terminating NUL.
            /// </summary>
            public UIntPtr Length;
        }

        /// <summary>
        /// CompletionString stays valid only until clang_disposeCodeCompleteResults, so its chunks
        /// must be copied before then.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXCompletionResult
        {
            public int CursorKind;
            public IntPtr CompletionString;
        }

        /// <summary>
        /// Results points to NumResults consecutive CXCompletionResult values, which CodeCompleteAt
        /// walks by byte offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXCodeCompleteResults
        {
            public IntPtr Results;
            public uint NumResults;
        }

        /// <summary>
        /// Ranges points to count consecutive CXSourceRange values; the whole list is released with
        /// clang_disposeSourceRangeList.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXSourceRangeList
        {
            public uint count;
            public IntPtr ranges;
        }

        /// <summary>
        /// The wrappers pass no context pointer and keep their state in the delegate's closure
        /// instead. The visit delegate is marshalled as a native function pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CXCursorAndRangeVisitor
        {
            public IntPtr context;
            public CXCursorAndRangeVisit visit;
        }

        /// <summary>
        /// Used together in parseTranslationUnit2. Detailed preprocessing keeps macro and inclusion
        /// cursors; KeepGoing continues past fatal errors.
        /// </summary>
        internal const uint CXTranslationUnit_DetailedPreprocessingRecord = 0x01;
        internal const uint CXTranslationUnit_KeepGoing = 0x200;

        /// <summary>
        /// The only token kind the wrapper tells apart, turned into CyCxToken.IsIdentifier.
        /// </summary>
        internal const int CXToken_Identifier = 2;

        /// <summary>
        /// Return values for CXCursorVisitor. CyCxCursor.VisitChildren maps CyCxChildVisitResult
        /// onto these by name.
        /// </summary>
        internal const int CXChildVisit_Break = 0;
        internal const int CXChildVisit_Continue = 1;
        internal const int CXChildVisit_Recurse = 2;

        /// <summary>
        /// Return values for the find-references and find-includes visitors; the wrappers always
        /// continue.
        /// </summary>
        internal const int CXVisit_Break = 0;
        internal const int CXVisit_Continue = 1;

        /// <summary>
        /// Invoked synchronously during clang_visitChildren. The managed delegate must stay
        /// reachable until that call returns, hence the GC.KeepAlive calls after it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int CXCursorVisitor(CXCursor cursor, CXCursor parent, IntPtr clientData);

        /// <summary>
        /// Gets the reference or #include cursor together with its range.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int CXCursorAndRangeVisit(IntPtr context, CXCursor cursor, CXSourceRange range);

        /// <summary>
        /// InclusionStack points to includeLen consecutive CXSourceLocation values.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void CXInclusionVisitor(IntPtr includedFile, IntPtr inclusionStack, uint includeLen, IntPtr clientData);

        // Index and translation units
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_createIndex(int excludeDeclarationsFromPCH, int displayDiagnostics);
        /// <summary>
        /// Pairs with clang_createIndex; translation units are created inside an index.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeIndex(IntPtr index);
        /// <summary>
        /// Returns 0 on success and writes the unit through the out parameter. Arguments and file
        /// name are UTF-8 pointers made by ToUtf8.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_parseTranslationUnit2(IntPtr index, IntPtr sourceFilename, IntPtr[] commandLineArgs, int numCommandLineArgs,
            [In] CXUnsavedFile[] unsavedFiles, uint numUnsavedFiles, uint options, out IntPtr translationUnit);
        /// <summary>
        /// Invalidates every cursor, file and location taken from the unit.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeTranslationUnit(IntPtr tu);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getTranslationUnitSpelling(IntPtr tu);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursor clang_getTranslationUnitCursor(IntPtr tu);

        // Strings
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_getCString(CXString str);
        /// <summary>
        /// Must be called once for every CXString received, and only after its text has been read.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeString(CXString str);

        // Files and locations
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_getFile(IntPtr tu, IntPtr fileName);
        /// <summary>
        /// Returns a CXString that the caller must release.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getFileName(IntPtr file);
        /// <summary>
        /// Line and column are one-based, as in CyCxSourceLocation.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceLocation clang_getLocation(IntPtr tu, IntPtr file, uint line, uint column);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceLocation clang_getNullLocation();
        /// <summary>
        /// Writes a zero file pointer when the location has no file, which CyCxSourceLocation turns
        /// into a null File.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_getSpellingLocation(CXSourceLocation location, out IntPtr file, out uint line, out uint column, out uint offset);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_Location_isFromMainFile(CXSourceLocation location);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceLocation clang_getRangeStart(CXSourceRange range);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceLocation clang_getRangeEnd(CXSourceRange range);
        /// <summary>
        /// The list it returns must be released with clang_disposeSourceRangeList.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_getSkippedRanges(IntPtr tu, IntPtr file);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeSourceRangeList(IntPtr ranges);

        // Cursors
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursor clang_getCursor(IntPtr tu, CXSourceLocation location);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_getCursorKind(CXCursor cursor);
        /// <summary>
        /// Takes a kind number rather than a cursor, so callers pass Native.kind.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_isInvalid(int kind);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_isDeclaration(int kind);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_isReference(int kind);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_isCursorDefinition(CXCursor cursor);
        /// <summary>
        /// Nonzero for the null cursor that the lookup functions return when there is nothing to
        /// find.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_Cursor_isNull(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_equalCursors(CXCursor a, CXCursor b);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getCursorSpelling(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceLocation clang_getCursorLocation(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceRange clang_getCursorExtent(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursor clang_getCursorReferenced(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursor clang_getCursorDefinition(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursor clang_getCanonicalCursor(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getCursorType(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getCursorResultType(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getTypedefDeclUnderlyingType(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getTypeSpelling(CXType type);
        /// <summary>
        /// Returns -1 for cursors that are not functions or calls, hence the Math.Max in
        /// CyCxCursor.GetNumArgs.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_Cursor_getNumArguments(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursor clang_Cursor_getArgument(CXCursor cursor, uint i);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_Cursor_isVariadic(CXCursor cursor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_getIncludedFile(CXCursor cursor);
        /// <summary>
        /// Walks the children and calls the visitor for each one, recursing only when the visitor
        /// returns CXChildVisit_Recurse.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_visitChildren(CXCursor parent, CXCursorVisitor visitor, IntPtr clientData);
        /// <summary>
        /// Calls the visitor once for each reference to the cursor's element found in the file.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_findReferencesInFile(CXCursor cursor, IntPtr file, CXCursorAndRangeVisitor visitor);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_findIncludesInFile(IntPtr tu, IntPtr file, CXCursorAndRangeVisitor visitor);
        /// <summary>
        /// Visits every file the unit includes, passing the stack of #include locations that led to
        /// it.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_getInclusions(IntPtr tu, CXInclusionVisitor visitor, IntPtr clientData);

        // Tokens
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_tokenize(IntPtr tu, CXSourceRange range, out IntPtr tokens, out uint numTokens);
        /// <summary>
        /// Needs the same pointer and count that clang_tokenize returned.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeTokens(IntPtr tu, IntPtr tokens, uint numTokens);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_getTokenKind(CXToken token);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getTokenSpelling(IntPtr tu, CXToken token);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceRange clang_getTokenExtent(IntPtr tu, CXToken token);

        // Code completion
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_codeCompleteAt(IntPtr tu, IntPtr completeFilename, uint completeLine, uint completeColumn,
            [In] CXUnsavedFile[] unsavedFiles, uint numUnsavedFiles, uint options);
        /// <summary>
        /// Sorts the results array in place, so it must run before the array is read.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_sortCodeCompletionResults(IntPtr results, uint numResults);
        /// <summary>
        /// A bit set matching CyCxCompletionContexts.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ulong clang_codeCompleteGetContexts(IntPtr results);
        /// <summary>
        /// Frees the results together with every completion string they hold.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeCodeCompleteResults(IntPtr results);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_getNumCompletionChunks(IntPtr completionString);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_getCompletionChunkKind(IntPtr completionString, uint chunkNumber);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getCompletionChunkText(IntPtr completionString, uint chunkNumber);

        // Diagnostics
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_getNumDiagnostics(IntPtr tu);
        /// <summary>
        /// Each diagnostic fetched by index must be released with clang_disposeDiagnostic.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_getDiagnostic(IntPtr tu, uint index);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeDiagnostic(IntPtr diagnostic);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int clang_getDiagnosticSeverity(IntPtr diagnostic);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getDiagnosticSpelling(IntPtr diagnostic);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceLocation clang_getDiagnosticLocation(IntPtr diagnostic);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_getDiagnosticNumRanges(IntPtr diagnostic);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceRange clang_getDiagnosticRange(IntPtr diagnostic, uint range);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_getDiagnosticNumFixIts(IntPtr diagnostic);
        /// <summary>
        /// Returns the replacement text and writes the range it replaces.
        /// </summary>
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getDiagnosticFixIt(IntPtr diagnostic, uint fixIt, out CXSourceRange replacementRange);

        // Helpers

        /// <summary>Copies a clang string and releases it.</summary>
        internal static string ToStringAndDispose(CXString str)
        {
            // The text is copied before the string is released; reversing these two lines would
            // read freed memory.
            string s = FromUtf8(clang_getCString(str));
            clang_disposeString(str);
            // A zero text pointer becomes an empty string, so callers never get null.
            return s ?? string.Empty;
        }

        /// <summary>
        /// Counts bytes up to the first NUL and decodes that many as UTF-8. Returns null for a zero
        /// pointer.
        /// </summary>
        internal static string FromUtf8(IntPtr p)
        {
            if (p == IntPtr.Zero)
            {
                return null;
            }
            // For example, "ab" followed by NUL stops at len 2.
            int len = 0;
            while (Marshal.ReadByte(p, len) != 0)
            {
                len++;
            }
            byte[] bytes = new byte[len];
            Marshal.Copy(p, bytes, 0, len);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>A NUL-terminated UTF-8 copy in unmanaged memory; free it with FreeHGlobal.</summary>
        internal static IntPtr ToUtf8(string s, out int length)
        {
            // Null is encoded as an empty string, which gives a one-byte buffer holding only the
            // NUL.
            byte[] bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
            // One extra byte holds the terminator. For example, "é" encodes to 2 bytes, so 3 bytes
            // are allocated.
            IntPtr p = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, p, bytes.Length);
            Marshal.WriteByte(p, bytes.Length, 0);
            // The reported length excludes the terminator, which is what CXUnsavedFile.Length
            // expects.
            length = bytes.Length;
            return p;
        }

        internal static IntPtr ToUtf8(string s)
        {
            int length;
            // For callers that need only the pointer; they still own the memory and must free it
            // with FreeHGlobal.
            return ToUtf8(s, out length);
        }
    }
}

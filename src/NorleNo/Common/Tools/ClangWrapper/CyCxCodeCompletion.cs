/*
 * Turns one libclang code-completion result into a managed object. The result's cursor kind is
 * kept, and each chunk's kind and text are copied in order. CyCxTranslationUnit.CodeCompleteAt
 * builds these while the native results are still alive and reports the completion context as
 * CyCxCompletionContexts bits. Options is passed to clang as the completion flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Tools.ClangWrapper.Base;

namespace NorleNo.Common.Tools.ClangWrapper
{
    /// <summary>The kinds of places a completion is asked at (clang's completion context bits).</summary>
    [Flags]
    public enum CyCxCompletionContexts : long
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
        /// <summary>
        /// Every bit from 0 through 22 set, (1 &lt;&lt; 23) - 1 = 8388607. CodeCompleteAt also
        /// reports this value when clang returns no results.
        /// </summary>
        Unknown = (1 << 23) - 1,
    }

    /// <summary>
    /// One completion clang offers: the kind of element and the pieces of its text (the name to
    /// type, the placeholders of arguments, the result type ...).
    /// </summary>
    public class CyCxCodeCompletion
    {
        [Flags]
        public enum Options
        {
            None = 0,
            /// <summary>
            /// Cast to uint and passed as the options argument of clang_codeCompleteAt.
            /// </summary>
            CodeCompleteIncludeMacros = 0x01,
            CodeCompleteIncludeCodePatterns = 0x02,
        }

        [DebuggerDisplay("{Kind}:{Text}")]
        public class Chunk
        {
            /// <summary>
            /// The order must match libclang's chunk kind numbers, because the kind is cast
            /// straight from the int at the constructor.
            /// </summary>
            public enum ChunkKind
            {
                Optional,
                TypedText,
                Text,
                Placeholder,
                Informative,
                CurrentParameter,
                LeftParen,
                RightParen,
                LeftBracket,
                RightBracket,
                LeftBrace,
                RightBrace,
                LeftAngle,
                RightAngle,
                Comma,
                ResultType,
                Colon,
                SemiColon,
                Equal,
                HorizontalSpace,
                VerticalSpace
            }

            public readonly ChunkKind Kind;
            public readonly string Text;

            internal Chunk(ChunkKind kind, string text)
            {
                Kind = kind;
                Text = text;
            }
        }

        public readonly CyCxCursorKind Kind;
        public readonly IList<Chunk> Chunks;

        /// <summary>
        /// Must run before the results that own result.CompletionString are disposed.
        /// </summary>
        internal CyCxCodeCompletion(CyLibClang.CXCompletionResult result)
        {
            Kind = (CyCxCursorKind)result.CursorKind;
            // For example, a function completion yields chunks such as ResultType, TypedText,
            // LeftParen, Placeholder and RightParen.
            uint count = CyLibClang.clang_getNumCompletionChunks(result.CompletionString);
            List<Chunk> chunks = new List<Chunk>((int)count);
            for (uint i = 0; i < count; i++)
            {
                // Each chunk's text is copied and its CXString released immediately, so a Chunk
                // holds only managed data.
                chunks.Add(new Chunk((Chunk.ChunkKind)CyLibClang.clang_getCompletionChunkKind(result.CompletionString, i),
                    CyLibClang.ToStringAndDispose(CyLibClang.clang_getCompletionChunkText(result.CompletionString, i))));
            }
            Chunks = chunks;
        }
    }
}

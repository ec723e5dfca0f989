/*
 * Models one code completion result as a cursor kind plus an ordered list of chunks, where each
 * chunk pairs a kind tag with a piece of text. ToString joins the chunk texts behind a kind prefix
 * to give a readable line. Both classes provide value equality and hashing, both as IEquatable and
 * as their own IEqualityComparer, so instances can be compared or used as dictionary and set keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace NorleNo.Common.Editors
{
    public class CyCodeCompletion : IEquatable<CyCodeCompletion>, IEqualityComparer<CyCodeCompletion>
    {
        /// <summary>
        /// The debugger shows each chunk as its kind and text, such as TypedText:foo.
        /// </summary>
        [DebuggerDisplay("{Kind}:{Text}")]
        public class Chunk : IEquatable<Chunk>, IEqualityComparer<Chunk>
        {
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
                Semicolon,
                Equal,
                HorizontalSpace,
                VerticalSpace
            }
            public readonly ChunkKind Kind;
            public readonly string Text;
            /// <summary>
            /// A chunk's kind and text never change after construction, which keeps its hash stable
            /// while it sits in a hash-based collection.
            /// </summary>
            internal Chunk(ChunkKind kind, string text)
            {
                Kind = kind;
                Text = text;
            }
            /// <summary>
            /// Two chunks are equal only when both kind and text match, and the text comparison is
            /// ordinal and case-sensitive.
            /// </summary>
            public bool Equals(Chunk other)
            {
                if (other == null)
                    return false;
                if (Kind != other.Kind)
                    return false;
                if (!Text.Equals(other.Text))
                    return false;
                return true;
            }
            override public bool Equals(Object obj)
            {
                return Equals(obj as Chunk);
            }
            override public int GetHashCode()
            {
                // Combines the kind and text hashes with XOR, so equal chunks always produce equal
                // hashes.
                return (Kind.GetHashCode() ^ Text.GetHashCode());
            }
            /// <summary>
            /// In comparer form, two nulls count as equal and a single null counts as unequal.
            /// </summary>
            public bool Equals(Chunk x, Chunk y)
            {
                if (x == null && y == null)
                    return true;
                if (x == null || y == null)
                    return false;
                return x.Equals(y);
            }
            public int GetHashCode(Chunk obj)
            {
                return obj.GetHashCode();
            }
        };
        /// <summary>
        /// The list is kept exactly as passed in, and its order is significant to equality.
        /// </summary>
        public readonly IList<Chunk> Chunks;
        public readonly CyCursorKind Kind;
        public CyCodeCompletion(IList<Chunk> chunks, CyCursorKind kind)
        {
            Chunks = chunks;
            Kind = kind;
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The output starts with Kind's string form followed by a colon and a space.
            sb.Append(String.Format("{0}: ", Kind.ToString()));

            foreach (Chunk c in Chunks)
            {
                // Every ChunkKind value has a case here, so no chunk is dropped from the output.
                switch (c.Kind)
                {
                    case Chunk.ChunkKind.Optional:
                    case Chunk.ChunkKind.Informative:
                    case Chunk.ChunkKind.CurrentParameter:
                    case Chunk.ChunkKind.LeftAngle:
                    case Chunk.ChunkKind.RightAngle:
                    case Chunk.ChunkKind.Semicolon:
                    case Chunk.ChunkKind.HorizontalSpace:
                    case Chunk.ChunkKind.Placeholder:
                    case Chunk.ChunkKind.Equal:
                    case Chunk.ChunkKind.VerticalSpace:
                    case Chunk.ChunkKind.Text:
                    case Chunk.ChunkKind.LeftBrace:
                    case Chunk.ChunkKind.RightBrace:
                    case Chunk.ChunkKind.LeftParen:
                    case Chunk.ChunkKind.RightParen:
                    case Chunk.ChunkKind.TypedText:
                    case Chunk.ChunkKind.Colon:
                    case Chunk.ChunkKind.LeftBracket:
                    case Chunk.ChunkKind.RightBracket:
                        sb.Append(String.Format("{0}", c.Text)); 
                        break;
                    case Chunk.ChunkKind.Comma:
                    // Only commas and result types get a trailing space. For example, ResultType
                    // "int", TypedText "foo", LeftParen "(" and RightParen ")" produce "int foo()"
                    // after the prefix.
                    case Chunk.ChunkKind.ResultType: sb.Append(String.Format("{0} ", c.Text)); break;
                }
            }

            return sb.ToString();
        }
        #region IEquatable
        /// <summary>
        /// Two completions are equal only when their kinds match and they have the same number of
        /// chunks, with each chunk equal to the one at the same position.
        /// </summary>
        public bool Equals(CyCodeCompletion other)
        {
            if (other == null)
                return false;
            if (Kind != other.Kind)
                return false;
            if (Chunks.Count != other.Chunks.Count)
                return false;
            for (int i = 0; i < Chunks.Count; i++)
            {
                if (!Chunks[i].Equals(other.Chunks[i]))
                    return false;
            }
            return true;
        }
        override public bool Equals(Object obj)
        {
            return Equals(obj as CyCodeCompletion);
        }
        override public int GetHashCode()
        {
            // XOR folding ignores chunk order, so a reordered chunk list hashes the same even
            // though Equals says it differs. Equal completions still always hash alike.
            int hash = Kind.GetHashCode();
            foreach (Chunk c in Chunks)
            {
                hash ^= c.GetHashCode();
            }
            return hash;
        }
        /// <summary>
        /// Two nulls are equal and a single null is not; otherwise this defers to the instance
        /// Equals.
        /// </summary>
        public bool Equals(CyCodeCompletion x, CyCodeCompletion y)
        {
            if (x == null && y == null)
                return true;
            if (x == null || y == null)
                return false;
            return x.Equals(y);
        }
        public int GetHashCode(CyCodeCompletion obj)
        {
            return obj.GetHashCode();
        }
        #endregion
    }
}

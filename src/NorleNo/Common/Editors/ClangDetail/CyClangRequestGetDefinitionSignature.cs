/*
 * Builds a one-line text signature for the symbol that a file position refers to. After the usual
 * file check and optional cache refresh, it takes the cursor at the position and the cursor that
 * one references, then formats by kind. Functions become result type, name and argument list, with
 * the arguments from GetArgumentList. Variables and fields become type and name. Any other kind is
 * rebuilt from the raw tokens of the referenced cursor's extent, cut off after roughly 300
 * characters. Occurrences of the file's full path are shortened to its file name, and "No
 * definition signature" is returned as an error when there is no valid referenced cursor distinct
 * from the one at the position.
 */
using Galdenia.CE;
using System;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.ClangWrapper;
using NorleNo.Framework;
using System.Threading;
using System.Collections.Generic;
using System.IO;

#pragma warning disable 1573

namespace NorleNo.Common.Editors.ClangDetail
{
    class CyClangRequestGetDefinitionSignature : CyClangRequest<string>
    {
        readonly CyFileLocation1 Location;

        public CyClangRequestGetDefinitionSignature(CyDocumentManager mgr, CyFileLocation1 location, IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context, System.Action<CyRsltOrErr<string>> callback)
            : base(CyClangRequestType.DEFINITION_SIGNATURE, mgr, fakeUnsavedFilesForTesting, context, callback)
        {
            Location = location;
        }

        protected override CyRsltOrErr<string> _execute(CyClangWrapper wrapper)
        {
            if (string.IsNullOrEmpty(Location.File))
            {
                return new CyRsltOrErr<string>(new CyErr("The file must exist on disk to be semantically parsed."));
            }
            if (PrepareCacheForUse)
            {
                wrapper.Cache.PrepareCacheForUse(UnsavedFilesData);
            }

            IDralaLixContext designContext = wrapper.ContextProvider.GetDesignContext(Location.File);
            using (CyCxTranslationUnit translationUnitForType = wrapper.Cache.GetTranslationUnit(designContext))
            {
                CyCxCursor cursorAtLocation = CyClangWrapper.GetCursorAtLocation(translationUnitForType, Location);
                CyCxCursor referencedCursor = CyClangWrapper.GetReferencedCursor(cursorAtLocation);
                // A position whose cursor equals its referenced cursor gets the error below rather
                // than a signature.
                if (referencedCursor != null && !referencedCursor.IsInvalid && !referencedCursor.Equals(cursorAtLocation))
                {
                    StringBuilder sb = new StringBuilder();
                    switch (referencedCursor.Kind)
                    {
                        case CyCxCursorKind.FunctionDecl:
                            // Generate [result type] name([argument type] [argument name], ...)
                            sb.Append(referencedCursor.ResultType.Spelling).Append(" ");
                            sb.Append(referencedCursor.Spelling).Append("(");
                            
                            // Example: a function declared as int add(int a, int b) yields "int
                            // add(int a, int b)".
                            string[] arguments = GetArgumentList(referencedCursor);
                            sb.Append(string.Join(", ", arguments));
                            
                            sb.Append(")");
                            break;
                        case CyCxCursorKind.VarDecl:
                        case CyCxCursorKind.FieldDecl:
                            // Generate [result type] name
                            sb.Append(referencedCursor.Type.Spelling).Append(" ");
                            sb.Append(referencedCursor.Spelling);
                            break;
                        default:
                            // Tokens come from the current unit over the referenced cursor's
                            // extent and are disposed when the block ends.
                            using (var tokens = translationUnitForType.Tokenize(referencedCursor.Extent))
                            {
                                var tokenList = tokens.Tokens;
                                // take as many tokens as we can until the signature is too long
                                int extentLength = 0;
                                for (int i = 0; i < tokenList.Count; i++)
                                {
                                    // The limit is checked before each token is appended, and the
                                    // separating spaces are not counted. Example: after tokens
                                    // totalling 298 characters, a 10-character token is still
                                    // appended (308), and the next pass adds "..." and stops.
                                    if (extentLength > 300)
                                    {
                                        sb.Append("...");
                                        break;
                                    }
                                    string token = tokenList[i].Spelling;
                                    sb.Append(token).Append(' ');
                                    extentLength += token.Length;
                                }
                            }
                            break;
                    }

                    string str = sb.ToString();
                    // Every occurrence of the full path becomes the bare file name, e.g.
                    // "/src/main.c" in a token becomes "main.c".
                    str = str.Replace(Location.File, Path.GetFileName(Location.File));
                    // Trimming removes the trailing space left after the last token or type name.
                    str = str.Trim();
                    return new CyRsltOrErr<string>(str);
                }

                return new CyRsltOrErr<string>(new CyErr("No definition signature"));
            }
        }

        /// <summary>
        /// Given a function declaration, extract the type and name of each of its arguments
        /// </summary>
        private static string[] GetArgumentList(CyCxCursor declCursor)
        {
            int numArgs = declCursor.GetNumArgs();
            // A variadic function gets one extra slot, filled with "..." after the named
            // arguments. Example: one named argument fmt of type const char * gives { "const char
            // * fmt", "..." }.
            string[] arguments = new string[numArgs + (declCursor.IsVariadic ? 1 : 0)];
            for (uint i = 0; i < numArgs; i++)
            {
                CyCxCursor argCursor = declCursor.GetArg(i);
                if (declCursor != null && !declCursor.IsInvalid)
                {
                    // Each entry is the argument's type spelling and its name, separated by a
                    // space.
                    arguments[i] = string.Format("{0} {1}", argCursor.Type.Spelling, argCursor.Spelling);
                }
            }
            if (declCursor.IsVariadic)
            {
                arguments[arguments.Length - 1] = "...";
            }
            return arguments;
        }
    }
}

using Galdenia.CE;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.ClangWrapper;
using NorleNo.Framework;
#pragma warning disable 1573

namespace NorleNo.Common.Editors.ClangDetail
{
    class CyClangRequestGetDeclaration : CyClangRequest<CyFileLocationResult>
    {
        /// <summary>
        /// The position to resolve; an empty or null File makes _execute return an error before any
        /// parsing.
        /// </summary>
        readonly CyFileLocation1 Location;

        public CyClangRequestGetDeclaration(CyDocumentManager mgr, CyFileLocation1 location,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context, 
            System.Action<CyRsltOrErr<CyFileLocationResult>> callback)
            : base(CyClangRequestType.DECLARATION, mgr, fakeUnsavedFilesForTesting,  context, callback)
        {
            Location = location;
        }

        protected override CyRsltOrErr<CyFileLocationResult> _execute(CyClangWrapper wrapper)
        {
            if (string.IsNullOrEmpty(Location.File))
            {
                return new CyRsltOrErr<CyFileLocationResult>(new CyErr("The file must exist on disk to be semantically parsed." ));
            }
            // PrepareCacheForUse and UnsavedFilesData come from the base request, and the cache
            // receives this data before the translation unit is requested from it.
            if (PrepareCacheForUse)
            {
                wrapper.Cache.PrepareCacheForUse(UnsavedFilesData);
            }

            IDralaLixContext designContext = wrapper.ContextProvider.GetDesignContext(Location.File);
            // The unit is disposed when this block ends, so every result is built from its cursors
            // inside the block.
            using (CyCxTranslationUnit translationUnitForType = wrapper.Cache.GetTranslationUnit(designContext))
            {
                CyCxCursor cursorAtLocation = CyClangWrapper.GetCursorAtLocation(translationUnitForType, Location);
                if (cursorAtLocation != null && !cursorAtLocation.IsInvalid)
                {
                    // An include directive resolves to the start of the included file rather than
                    // to a symbol; when no file is reported, control falls through to the
                    // not-found error.
                    if (cursorAtLocation.Kind == CyCxCursorKind.InclusionDirective)
                    {
                        var file = cursorAtLocation.GetIncludedFile();
                        if (file != null)
                        {
                            return new CyRsltOrErr<CyFileLocationResult>(
                                new CyFileLocationResult(
                                    new CyFileLocation1(file.Name, 1, 1), cursorAtLocation.Spelling));
                        }
                    }
                    else if(cursorAtLocation.Kind == CyCxCursorKind.MacroDefinition)
                    {
                           return new CyRsltOrErr<CyFileLocationResult>(
                                new CyFileLocationResult(
                                    CyClangWrapper.CreateCyLocFromCxLoc(cursorAtLocation.Location), cursorAtLocation.Spelling));
                    }
                    else
                    {
                        var referencedCursor = CyClangWrapper.GetReferencedCursor(cursorAtLocation);
                        if (referencedCursor != null)
                        {
                            // The reference is followed only when the cursor is a declaration or
                            // the referenced cursor lies at a different location; a
                            // non-declaration whose reference resolves to its own location gets
                            // the error instead.
                            if (cursorAtLocation.IsDeclaration || !cursorAtLocation.Location.Equals(referencedCursor.Location))
                            {
                                if (referencedCursor != null && !referencedCursor.IsInvalid)
                                {
                                    // Canonical picks the single cursor libclang treats as
                                    // representative among redeclarations, so every redeclaration
                                    // resolves to the same place.
                                    referencedCursor = referencedCursor.Canonical;
                                }
                                if (referencedCursor != null && !referencedCursor.IsInvalid)
                                {
                                    return new CyRsltOrErr<CyFileLocationResult>(
                                        new CyFileLocationResult(
                                            CyClangWrapper.CreateCyLocFromCxLoc(referencedCursor.Location), referencedCursor.Spelling));
                                }
                            }
                        }
                    }
                }

                // Example: for spelling "foo" the argument passed to CannotFindSymbol is " 'foo";
                // with no cursor or an empty spelling it is the empty string.
                string spelling = "";
                if (cursorAtLocation != null && !string.IsNullOrEmpty(cursorAtLocation.Spelling))
                {
                        spelling = " '" + cursorAtLocation.Spelling;
                }
                string msg = string.Format(CyEditorResources.CannotFindSymbol, spelling);
                return new CyRsltOrErr<CyFileLocationResult>(new CyErr(msg));
            }
        }
    }
}

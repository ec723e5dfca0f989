/*
 * Collects every location where the symbol at a file position is referenced, across the linked
 * translation units. Results arrive in two stages. StartingCallback receives the resolved symbol
 * location and spelling, or the error, before any search runs. The full list is the return value
 * of _execute, and finishedCallback is handed to the base request. The cursor at the position must
 * be a declaration, definition or reference, or one of several reference and macro kinds, and when
 * it references another cursor the search moves to that cursor's location. Each linked unit is
 * then probed there, and references in the unit's main file and in every file it includes
 * recursively are merged by location.
 */
using Galdenia.CE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.ClangWrapper;
using NorleNo.Framework;
#pragma warning disable 1573

namespace NorleNo.Common.Editors.ClangDetail
{
    class CyClangRequestGetReferences : CyClangRequest<CyReferecncesResult>
    {
        /// <summary>
        /// The caret position as given; the search may move to the referenced cursor's location,
        /// but error messages use this value.
        /// </summary>
        public readonly CyFileLocation1 Location;
        /// <summary>
        /// _execute calls this exactly once on every path, either with the error or with the symbol
        /// location before the reference search begins.
        /// </summary>
        private readonly Action<CyRsltOrErr<CyFileLocationResult>> StartingCallback;

        public CyClangRequestGetReferences(CyDocumentManager mgr, CyFileLocation1 location,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context,
            Action<CyRsltOrErr<CyFileLocationResult>> startingCallback,
            System.Action<CyRsltOrErr<CyReferecncesResult>> finishedCallback)
            : base(CyClangRequestType.REFERENCES, mgr, fakeUnsavedFilesForTesting, context, finishedCallback)
        {
            Location = location;
            StartingCallback = startingCallback;
        }

        protected override CyRsltOrErr<CyReferecncesResult> _execute(CyClangWrapper wrapper)
        {
            if (string.IsNullOrEmpty(Location.File))
            {
                var error = new CyErr("The file must exist on disk to be semantically parsed.");
                // The same error object goes to the starting callback and is returned as the final
                // result.
                CallbackInvoker(StartingCallback, new CyRsltOrErr<CyFileLocationResult>(error));
                return new CyRsltOrErr<CyReferecncesResult>(error);
            }

            if (PrepareCacheForUse)
            {
                wrapper.Cache.PrepareCacheForUse(UnsavedFilesData);
            }

            IDralaLixContext designContext = wrapper.ContextProvider.GetDesignContext(Location.File);
            using (CyCxTranslationUnit translationUnitForType =
                wrapper.Cache.GetTranslationUnit(designContext))
            {
                // loc starts as the caret position and is replaced by the referenced cursor's
                // location when one is valid, so every linked unit is probed at the referenced
                // symbol.
                CyFileLocation1 loc = Location;
                CyCxCursor cursorAtLocation = null;
                if (translationUnitForType != null)
                {
                    var cursorAtCaret = CyClangWrapper.GetCursorAtLocation(translationUnitForType, Location);
                    // An invalid cursor means there is nothing usable at the caret, and the search
                    // is abandoned.
                    if (cursorAtCaret.IsInvalid)
                    {
                        CyErr err =
                            new CyErr("There is nothing to search for at " + Location);
                        CallbackInvoker(StartingCallback,
                            new CyRsltOrErr<CyFileLocationResult>(err));
                        return new CyRsltOrErr<CyReferecncesResult>(err);
                    }
                    cursorAtLocation = cursorAtCaret;
                    // The cursor is accepted if any one of these conditions holds and is otherwise
                    // rejected as not referenced.
                    if (!cursorAtCaret.IsDeclaration &&
                            !cursorAtCaret.IsDefinition &&
                            !cursorAtCaret.IsReference &&
                            cursorAtCaret.Kind != CyCxCursorKind.DeclRefExpr &&
                            cursorAtCaret.Kind != CyCxCursorKind.MemberRefExpr &&
                            cursorAtCaret.Kind != CyCxCursorKind.MacroDefinition &&
                            cursorAtCaret.Kind != CyCxCursorKind.MacroInstantiation)
                    {
                        CyErr err = new CyErr("The symbol is not referenced");
                        CallbackInvoker(StartingCallback,
                            new CyRsltOrErr<CyFileLocationResult>(err));
                        return new CyRsltOrErr<CyReferecncesResult>(err);
                    }
                    
                    CyCxCursor referencedCursor = CyClangWrapper.GetReferencedCursor(cursorAtCaret);
                    if (referencedCursor != null && !referencedCursor.IsInvalid)
                    {
                        cursorAtLocation = referencedCursor;
                        loc = CyClangWrapper.CreateCyLocFromCxLoc(referencedCursor.Location);
                    }
                }
                CyFileLocationResult cyFileLocationResult = null;
                // Without a unit nothing was found, so an error is reported and the search below
                // does not run.
                if (loc != null && cursorAtLocation != null)
                {
                    cyFileLocationResult = new CyFileLocationResult(loc, cursorAtLocation.Spelling);
                    CallbackInvoker(StartingCallback,
                        new CyRsltOrErr<CyFileLocationResult>(cyFileLocationResult));
                }
                else
                {
                    CyErr err = new CyErr("There is nothing to search for at " + Location);
                    CallbackInvoker(StartingCallback,
                        new CyRsltOrErr<CyFileLocationResult>(err));
                    return new CyRsltOrErr<CyReferecncesResult>(err);
                }

                // The values are unused; the dictionary acts as a set, so a location reached
                // through several units or included files appears only once in the result.
                Dictionary<CyFileLocation1, string> dictionary = new Dictionary<CyFileLocation1, string>();
                // cursorAtLocation is set here, since a missing one returned above.
                foreach (CyCxTranslationUnit linkedUnit in wrapper.CreateLinkedTranslationUnits(Location.File, cursorAtLocation.Spelling))
                {
                    using (linkedUnit)
                    {
                        if (wrapper.IsExitRequested)
                        {
                            break;
                        }
                        // Each unit is probed at the same loc, and a unit with no valid cursor
                        // there contributes nothing.
                        var symbolCursor = CyClangWrapper.GetCursorAtLocation(linkedUnit, loc);
                        if (symbolCursor != null && !symbolCursor.IsInvalid)
                        {
                            CyFileLocation1 cyLocFromCxLoc = CyClangWrapper.CreateCyLocFromCxLoc(symbolCursor.Location);
                            // The symbol's own location is recorded too, so the list also contains
                            // the place the search started from.
                            dictionary[cyLocFromCxLoc] = null;

                            // The main file is looked up by the unit's spelling and searched
                            // first, followed by each file it includes recursively.
                            CyCxFile mainFile = linkedUnit.GetFile(linkedUnit.Spelling);
                            foreach (CyCxCursor reference in symbolCursor.FindReferencesInFile(mainFile))
                            {
                                dictionary[CyClangWrapper.CreateCyLocFromCxLoc(reference.Location)] = null;
                            }
                            foreach (CyCxFile includedFile in CyClangWrapper.GetIncludeFilesRecursively(linkedUnit, mainFile))
                            {
                                foreach (CyCxCursor reference in symbolCursor.FindReferencesInFile(includedFile))
                                {
                                    dictionary[CyClangWrapper.CreateCyLocFromCxLoc(reference.Location)] = null;
                                }
                            }
                        }
                    }
                }
                // Example: if the exit flag breaks the loop before any unit is read, the
                // dictionary stays empty and the error below is returned.
                if (dictionary.Count > 0)
                {
                    return new CyRsltOrErr<CyReferecncesResult>(
                        new CyReferecncesResult(cyFileLocationResult, new List<CyFileLocation1>(dictionary.Keys)));
                }
                // The message names the original caret position, not the resolved symbol location.
                CyErr cyErr = new CyErr(
                    "No symbols found at location '{0}'", Location);
                return new CyRsltOrErr<CyReferecncesResult>(cyErr);
            }
        }
    }
}

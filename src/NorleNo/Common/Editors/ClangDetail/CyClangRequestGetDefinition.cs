/*
 * Finds the definition of the symbol at a file position. Like the declaration request, it first
 * rejects a missing file path, can refresh the cache, and then looks up the cursor in the cached
 * translation unit. Macro definitions and macro instantiations resolve at once. For other cursors,
 * the referenced cursor's location is probed in each linked translation unit the wrapper creates
 * for the file and the spelling, so units other than the current one are consulted as well. The
 * first unit where that position yields a non-function declaration or a valid definition supplies
 * the result. Otherwise an error built from the spelling is returned.
 */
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
    class CyClangRequestGetDefinition : CyClangRequest<CyFileLocationResult>
    {
        readonly CyFileLocation1 Location;

        public CyClangRequestGetDefinition(CyDocumentManager mgr, CyFileLocation1 location,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context, 
            System.Action<CyRsltOrErr<CyFileLocationResult>> callback)
            : base(CyClangRequestType.DEFINITION, mgr, fakeUnsavedFilesForTesting, context, callback)
        {
            Location = location;
        }

        protected override CyRsltOrErr<CyFileLocationResult> _execute(CyClangWrapper wrapper)
        {
            if (string.IsNullOrEmpty(Location.File))
            {
                return new CyRsltOrErr<CyFileLocationResult>(new CyErr("The file must exist on disk to be semantically parsed." ));
            }
            if (PrepareCacheForUse)
            {
                wrapper.Cache.PrepareCacheForUse(UnsavedFilesData);
            }
            IDralaLixContext designContext = wrapper.ContextProvider.GetDesignContext(Location.File);
            using (CyCxTranslationUnit translationUnitForType = wrapper.Cache.GetTranslationUnit(designContext))
            {
                CyCxCursor cursorAtLocation = CyClangWrapper.GetCursorAtLocation(translationUnitForType, Location);
                if (cursorAtLocation != null && !cursorAtLocation.IsInvalid)
                {
                    // A macro definition is already its own definition, so its location is
                    // returned without resolving a reference.
                    if(cursorAtLocation.Kind == CyCxCursorKind.MacroDefinition)
                    {
                        return new CyRsltOrErr<CyFileLocationResult>(
                            new CyFileLocationResult(
                                CyClangWrapper.CreateCyLocFromCxLoc(cursorAtLocation.Location), cursorAtLocation.Spelling));
                    }

                    CyCxCursor referencedCursor = CyClangWrapper.GetReferencedCursor(cursorAtLocation);
                    if (referencedCursor != null)
                    {
                        // For a macro use, the referenced cursor is returned directly and the
                        // linked units are not searched.
                        if (cursorAtLocation.Kind == CyCxCursorKind.MacroInstantiation)
                        {
                            return new CyRsltOrErr<CyFileLocationResult>(
                                new CyFileLocationResult(
                                    CyClangWrapper.CreateCyLocFromCxLoc(referencedCursor.Location),
                                    referencedCursor.Spelling));
                        }

                        // Converted once before the loop, because every linked unit is probed at
                        // this same position.
                        var refFileLoc = CyClangWrapper.CreateCyLocFromCxLoc(referencedCursor.Location);
                        // The using block disposes each yielded unit after it is checked,
                        // including when the loop returns or breaks early.
                        foreach (var linkedAlso in wrapper.CreateLinkedTranslationUnits(Location.File, cursorAtLocation.Spelling))
                        {
                            using (linkedAlso)
                            {
                                // When the wrapper signals exit, the search stops and the method
                                // falls through to the not-found error.
                                if (wrapper.IsExitRequested)
                                {
                                    break;
                                }
                                var positionOfReference = CyClangWrapper.GetCursorAtLocation(linkedAlso, refFileLoc);
                                if (positionOfReference != null && !positionOfReference.IsInvalid)
                                {
                                    // A declaration found at the reference position is returned as
                                    // it is unless it is a function declaration; functions go on
                                    // to Definition so that a prototype leads to the function
                                    // body.
                                    if (positionOfReference.IsDeclaration && positionOfReference.Kind != CyCxCursorKind.FunctionDecl && !positionOfReference.IsInvalid)
                                    {
                                        return new CyRsltOrErr<CyFileLocationResult>(
                                            new CyFileLocationResult(
                                                CyClangWrapper.CreateCyLocFromCxLoc(positionOfReference.Location), positionOfReference.Spelling));
                                    }
                                    // When Definition is null or invalid in this unit, the loop
                                    // moves on to the next linked unit.
                                    CyCxCursor definition = positionOfReference.Definition;
                                    if (definition != null && !definition.IsInvalid)
                                    {
                                        return new CyRsltOrErr<CyFileLocationResult>(
                                            new CyFileLocationResult(
                                                CyClangWrapper.CreateCyLocFromCxLoc(definition.Location), definition.Spelling));
                                    }
                                }
                            }
                        }
                    }
                }

                // Example: for spelling "bar" the argument passed to the resource format is "
                // 'bar"; with no cursor or an empty spelling it is the empty string.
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

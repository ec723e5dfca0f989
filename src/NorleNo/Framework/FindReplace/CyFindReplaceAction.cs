/*
 * Carries out one find/replace request on top of the CyActionBase iterator. _processRequest
 * dispatches on the operation, and each operation pulls matches through FindNextMatch with a regex
 * built by CreateMatchRegex. The base calls OnMovedToNextDocToSearch each time its document cursor
 * moves, and that override keeps CurrentDoc and the file counters current. Replace all gathers the
 * current document's matches in m_matches, and PerformReplace hands them to the manager on each
 * document change and once more when the search ends. OnReset zeroes all counters.
 */
using NorleNo.Common.Base;
using NorleNo.Framework;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorleNo.Common;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Framework.FindReplace {
  internal class CyFindReplaceAction : CyActionBase {
    /// <summary>
    /// Cap on entries listed in a results window; once the count reaches this value,
    /// UpdateFindResultWindow returns false and the callers stop adding.
    /// </summary>
    const int MaxResults = 10000;

    public int NumMatchesFound { get; private set; }
    public int NumFilesProcessed { get; private set; }

    /// <summary>
    /// Matches gathered for CurrentDoc during replace all, sent and cleared by PerformReplace.
    /// </summary>
    List<CyFindReplaceLocation> m_matches;
    public int NumMatchesReplaced { get; private set; }
    public int NumFilesReplacedIn { get; private set; }
    /// <summary>
    /// Tracks the base iterator's current document; it is set in OnMovedToNextDocToSearch and
    /// cleared by PerformReplace and OnReset.
    /// </summary>
    public ICyFindReplaceDoc CurrentDoc { get; private set; }
    /// <summary>
    /// Set once PerformReplace lists MaxResults replaced matches; it stops further listing and ends
    /// the replace all search loop.
    /// </summary>
    bool m_resultsWIndowFilledByReplaceAll = false;

    public CyFindReplaceAction () {
      NumMatchesFound = 0;
      NumFilesProcessed = 0;
      m_matches = new List<CyFindReplaceLocation> ();
      NumMatchesReplaced = 0;
      NumFilesReplacedIn = 0;
      CurrentDoc = null;
    }

    /// <summary>
    /// Operations that are not listed here do nothing.
    /// </summary>
    protected override void _processRequest (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      switch (request.Operation) {
        case CyFindReplaceOperation.FIND_ALL:
          FindAll (mgr, request);
          break;
        case CyFindReplaceOperation.REPLACE_ALL:
          ReplaceAll (mgr, request);
          break;
        case CyFindReplaceOperation.BOOKMARK_ALL:
          BookmarkAll (mgr, request);
          break;
        case CyFindReplaceOperation.FIND_NEXT:
          FindNext (mgr, request);
          break;
        case CyFindReplaceOperation.REPLACE:
          Replace (mgr, request);
          break;
        case CyFindReplaceOperation.SKIP_FILE:
          SkipFile (mgr, request);
          break;
      }
    }

    /// <summary>
    /// Moves the base iterator past the current document's remaining blocks. It then searches on
    /// from the next document, or, if no document is left, shows the wrap-around or no-results
    /// message.
    /// </summary>
    private void SkipFile (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      if (CurrentDoc == null) {
        SkipRestOfCurrentDocument (mgr, request);
      }

      else {
        SkipRestOfCurrentDocument (mgr, request);
      }

      if (CurrentDoc != null) {
        FindNext (mgr, request);
      } else {
        CheckToDisplayWrapAroundMessage (mgr, request);
      }
    }

    /// <summary>
    /// Finds the next match according to the specified parameters.
    /// </summary>
    private void FindNext (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      Regex searchRegex;
      // When the regex cannot be built, CreateMatchRegex has already reported the error and
      // nothing is searched.
      if (CreateMatchRegex(request, out searchRegex) == CyErr.Ok) {
        // true restarts one character after the previous match's first offset, so overlapping
        // matches are found; for example, "aa" in "aaa" is found at offset 0 and then at offset 1.
        CyFindReplaceLocation nextMatch = FindNextMatch (mgr, request, searchRegex, true);
        if (nextMatch != null) {
          NumMatchesFound++;
          mgr.ShowQuickFindResults (nextMatch);
        }
        CheckToDisplayWrapAroundMessage (mgr, request);
      }
    }

    private void CheckToDisplayWrapAroundMessage (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      // True once the base iterator has no current document; the popup reports a wrap if FindNext
      // found anything since the last reset, and no results otherwise.
      if (ReachedStartingPoint) {
        if (NumMatchesFound > 0) {
          mgr.DisplayInformationMessagePopup(Resource1.FindReachedStartingPoint);
        }
        else {
          mgr.DisplayInformationMessagePopup (string.Format (Resource1.NoResultsFoundFmtString, request.SearchText));
        }
      }
    }

    private void Replace (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      CyFindReplaceLocation match = null;
      // The previous match is replaced only if its text still differs from the replacement it
      // would get; otherwise, for example right after an earlier replace, the next match is
      // searched first.
      if ((PrevMatchInCurrentBlock != null) &&
          (PrevMatchInCurrentBlock.GetMatchingText() != request.GetTagProcessedReplacementText(PrevMatchInCurrentBlock.Groups))) {
        match = PrevMatchInCurrentBlock;
      }
      else {
        // Find next match in search first.
        Regex searchRegex;
        if (CreateMatchRegex(request, out searchRegex) == CyErr.Ok) {
          // false resumes after the end of the previous match, so text just replaced is not
          // matched again.
          match = FindNextMatch (mgr, request, searchRegex, false);
        }
      }

      if (match != null) {
        CyErr err = mgr.ReplaceResult (match.Document, new CyFindReplaceLocation[] { match }, request.ReplacementText, false);
        // NumMatchesReplaced counts only replacements the manager reports as OK.
        if (err.IsOk == true) {
          NumMatchesReplaced++;
        }

        Regex searchRegex;
        // The regex is built again here because the one from the search branch is scoped to that
        // block and is absent when the previous match was reused.
        if (CreateMatchRegex(request, out searchRegex) == CyErr.Ok) {
          // Find next match
          CyFindReplaceLocation nextMatch = FindNextMatch (mgr, request, searchRegex, false);
          if (nextMatch != null) {
            mgr.ShowQuickFindResults (nextMatch);
          }
        }
      }

      CheckToDisplayWrapAroundMessage (mgr, request);
    }

    public void FindAll (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      // Starting from a clean iterator and zero counters makes find all cover the whole scope.
      Reset ();

      // Execute the find all operation without using an iterator.
      int numMatchesFound = 0;
      ICyFindResultsToolWindow window = mgr.GetResultsWindow (request.ResultOptions);
      window.Clear ();
      window.AddHeaderInfo (String.Format ("Find all \"{0}\" in {1}:", request.SearchText, request.ScopeToSearch.DisplayName));
      window.ForceDisplay (true);
      window.UserActivate (false);

      // Create the Regex string before executing the operation
      Regex searchRegex;
      if (CreateMatchRegex(request, out searchRegex) == CyErr.Ok) {
        CyFindReplaceLocation nextMatch;
        bool addResult = true;
        do {
          nextMatch = FindNextMatch (mgr, request, searchRegex, true);
          if (nextMatch != null) {
            numMatchesFound++;
            addResult = UpdateFindResultWindow (window, request, nextMatch, numMatchesFound);
          }
        } while (addResult && (nextMatch != null) && (CurrentDoc != null) && (IsAborted == false));

        if (IsAborted == true) {
          window.AddText ("Find operation canceled.");
        }

        window.AddText (string.Empty);
        if (request.DisplayFilenamesOnly == false) {
          // With file names only, FindNextMatch yields one match per document, so this count is of
          // files.
          window.AddText ("Matches found: " + numMatchesFound);
        }
        else {
          window.AddText ("Matching files found: " + numMatchesFound);
        }
        // Incremented once per document entered in OnMovedToNextDocToSearch, so only documents
        // that passed the file pattern filter are counted.
        window.AddText ("Total files searched: " + NumFilesProcessed);
        window.ForceDisplay (true);
      }
    }

    private static bool UpdateFindResultWindow (ICyFindResultsToolWindow window, CyFindReplaceRequest request, CyFindReplaceLocation location, int numMatchesFound) {
      CyRsltOrErr<IList<CyDocLoc>> rslt = location.Document.GetDocLoc (location.Block, location.MatchRange.FirstOffset, location.MatchRange.Length);
      // A failed lookup leaves the cross-references null, but the result is still added.
      System.Collections.Generic.IList<CyDocLoc> crossrefs = rslt.IsOk ? rslt.Value : null;

      // Binary files and file-name-only requests list the file with no line text and zero offset
      // and length, using copies made by ClearOutHumanReadableName.
      if (location.Block.IsInBinaryFile == true) {
        window.AddResult ("Match(es) found in binary file.", 0, 0, ClearOutHumanReadableName(crossrefs));
      }
      else if (request.DisplayFilenamesOnly == true) {
        window.AddResult (String.Empty, 0, 0, ClearOutHumanReadableName(crossrefs));
      }
      else {
        window.AddResult (location.Block.Text, location.MatchRange.FirstOffset, location.MatchRange.Length, crossrefs);
      }

      // The entry that brings the count to MaxResults is still added; returning false then tells
      // the caller to stop.
      if (numMatchesFound == MaxResults) {
        window.AddText ("Find operation aborted. Too many results found. Only displaying the first " + MaxResults + ".");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns null for null input; otherwise it returns a new list of CyDocLoc.DeepCopy results,
    /// leaving the caller's list unchanged.
    /// </summary>
    private static System.Collections.Generic.IList<CyDocLoc> ClearOutHumanReadableName (System.Collections.Generic.IList<CyDocLoc> locs) {
      if (locs == null) {
        return locs;
      }
      List<CyDocLoc> rslt = new List<CyDocLoc>(locs.Count);
      for (int i = 0; i < locs.Count; i++) {
        rslt.Add(CyDocLoc.DeepCopy (locs[i], true));
      }
      return rslt;
    }

    private void ReplaceAll (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      ICyFindResultsToolWindow window = mgr.GetResultsWindow (request.ResultOptions);
      window.Clear ();
      window.AddHeaderInfo (String.Format ("Replace all \"{0}\" in {1}:", request.SearchText, request.ScopeToSearch.DisplayName));
      window.ForceDisplay (true);
      window.UserActivate(false);

      // Execute the replace all operation without using an iterator.
      // This allows us to replace the currently active document without having to
      // worry about breaking the iterator.
      Reset ();

      // Create the Regex string before executing the operation
      Regex searchRegex;
      if (CreateMatchRegex(request, out searchRegex) == CyErr.Ok) {
        CyFindReplaceLocation nextMatch;
        do {
          // false continues after each match's end, so the matches gathered within a document do
          // not overlap.
          nextMatch = FindNextMatch (mgr, request, searchRegex, false);
          if (nextMatch != null) {
            m_matches.Add (nextMatch);
          }
        } while ((nextMatch != null) && (IsAborted == false) && (m_resultsWIndowFilledByReplaceAll == false));

        // Make sure the last document gets saved after we reach the end of the search.
        PerformReplace (mgr, request);
        if (IsAborted == true) {
          window.AddText ("Find operation canceled.");
        }

        window.AddText (string.Empty);
        // Both replace counters grow only when ReplaceResult succeeds for a document.
        window.AddText (string.Format ("Matches replaced: {0}", NumMatchesReplaced));
        window.AddText (string.Format ("Files replaced in: {0}", NumFilesReplacedIn));
        window.AddText (string.Format ("Total files searched: {0}", NumFilesProcessed));
        window.ForceDisplay (true);

        mgr.DisplayInformationMessagePopup (string.Format (Resource1.OccurrencesReplacedInFilesFmtString, NumMatchesReplaced, NumFilesReplacedIn));
      }
    }

    private void PerformReplace (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      // Nothing happens when no document is current or no match was gathered, so a document
      // without matches adds nothing to the counts.
      if ((CurrentDoc != null) && (m_matches.Count > 0)) {
        // All of one document's matches go to the manager in a single call.
        CyErr err = mgr.ReplaceResult (CurrentDoc, m_matches, request.ReplacementText, request.OpenModifiedFilesAfterReplaceAll);
        if (err.IsOk == true) {
          NumFilesReplacedIn++;
          NumMatchesReplaced += m_matches.Count;

          ICyFindResultsToolWindow window = mgr.GetResultsWindow (request.ResultOptions);
          // Numbering continues from the matches listed for earlier documents; for example, with 5
          // already replaced and 3 here, NumMatchesReplaced becomes 8 and the listing numbers
          // these 6 to 8.
          int numListed = NumMatchesReplaced - m_matches.Count;
          foreach (CyFindReplaceLocation match in m_matches) {
            if (m_resultsWIndowFilledByReplaceAll == true) {
              break;
            }
            numListed++;
            bool addResult = UpdateFindResultWindow (window, request, match, numListed);
            // Reaching MaxResults stops listing for this and later documents, and through the flag
            // it also ends the replace all search loop.
            if (addResult == false) {
              m_resultsWIndowFilledByReplaceAll = true;
            }
          }
        }

        // Reset the match list for the next document
        CurrentDoc = null;
        // The list must be empty before the next document's matches are gathered, or they would be
        // sent with the wrong document.
        m_matches.Clear ();
      }
    }

    private void BookmarkAll (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      Reset ();

      List<CyFindReplaceLocation> allBookmarks = new List<CyFindReplaceLocation> ();
      Regex searchRegex;
      if (CreateMatchRegex(request, out searchRegex) == CyErr.Ok) {
        CyFindReplaceLocation nextMatch;
        do {
          // true lets overlapping matches each get a bookmark.
          nextMatch = FindNextMatch (mgr, request, searchRegex, true);
          if (nextMatch != null) {
            allBookmarks.Add (nextMatch);
          }
        } while ((nextMatch != null) && (IsAborted == false));

        // All bookmarks are handed over in one call after the search, even when the list is empty
        // or the search was aborted part way.
        mgr.AddBookmarks (allBookmarks);
      }
    }

    protected override void OnMovedToNextDocToSearch (ICyFindReplaceMgr mgr, ICyFindReplaceDoc currentDoc, CyFindReplaceRequest request) {
      // During replace all, the matches of the document being left are sent here before CurrentDoc
      // moves on.
      if (request.Operation == CyFindReplaceOperation.REPLACE_ALL) {
        PerformReplace (mgr, request);
      }
      // currentDoc is null when the enumeration has run out, so it is not counted.
      if (currentDoc != null) {
        NumFilesProcessed++;
      }
      CurrentDoc = currentDoc;
      base.OnMovedToNextDocToSearch (mgr, currentDoc, request);
    }

    /// <summary>
    /// Runs from the base Reset, which ProcessRequest also calls after a wrap or an abort.
    /// </summary>
    protected override void OnReset () {
      NumMatchesFound = 0;
      NumFilesProcessed = 0;
      m_matches.Clear ();
      m_resultsWIndowFilledByReplaceAll = false;
      NumMatchesReplaced = 0;
      NumFilesReplacedIn = 0;
      CurrentDoc = null;

      base.OnReset ();
    }
  }
}

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace NorleNo.Framework.FindReplace {
  /// <summary>
  /// Walks the documents of a request's scope and the blocks of each document, resuming after the
  /// previous match on each call. State is read and written under m_lock so Abort can be called
  /// from another thread while a request runs.
  /// </summary>
  internal abstract class CyActionBase : IDisposable {
    private enum CyState { READY, PROCESSING, ABORTED };

    /// <summary>
    /// A wildcard character is translated unless a single backslash precedes it. For example "a*"
    /// becomes "a.*", while "a\*" stays as written.
    /// </summary>
    static Regex wildCardsRegexBackslashed = new Regex (@"(?<=^|[^\\]|(\\\\)+)\*");
    static Regex wildCardsRegexQPound      = new Regex (@"(?<=^|[^\\]|(\\\\)+)\?");
    static Regex wildCardsRegexPound       = new Regex (@"(?<=^|[^\\]|(\\\\)+)#");
    static Regex wildCardsRegexNOT         = new Regex (@"(?<=^|[^\\]|\\\\(\\\\)*)\[!([^\]]+)\]");
    static Regex wildCardsRegexSpecial     = new Regex (@"(?<=^|[^\\]|(\\\\)+)[.()+^$|{}]");

    static Regex regularExpressionRegexText      = new Regex ("\\{([^}]*)\\}");
    static Regex regularExpressionRegexIdent     = new Regex (":i");
    static Regex regularExpressionRegexQuote     = new Regex (":q");
    static Regex regularExpressionRegexSpaceOrTab= new Regex (":b");
    static Regex regularExpressionRegexDigit     = new Regex (":z");
    static Regex regularExpressionRegexTagBegin  = new Regex ("<");
    static Regex regularExpressionRegexTagEnd    = new Regex (">");

    // Lock/mutex for resources shared by different threads
    readonly object m_lock = new object();

    // Member variables for find state
    CyState m_state;
    IEnumerator<ICyFindReplaceDoc> m_docEnumerator;
    IEnumerator<CyFindReplaceBlock> m_blockEnumerator;
    CyFindReplaceLocation m_prevMatchInCurrentBlock;

    protected CyActionBase () {
      SetState (CyState.READY);
    }

    /// <summary>
    /// Returns Ok with re set, or returns an error after showing the message, with re left null.
    /// Example: literal "a.b" with whole word gives "\ba\.b\b". RightToLeft makes matching run
    /// backward from the start offset.
    /// </summary>
    protected static CyErr CreateMatchRegex(CyFindReplaceRequest request, out Regex re) {
      string searchText = null;
      re = null;

      CyErr err = CyErr.Ok;

      RegexOptions options = RegexOptions.Compiled;

      switch (request.UseType) {
        case CyFindReplaceUseType.LITERAL:
          searchText = Regex.Escape (request.SearchText);
          break;
        case CyFindReplaceUseType.REGEX:
          searchText = RegExTranslator(request.SearchText);
          break;
        case CyFindReplaceUseType.WILDCARD:
          searchText = ReplaceWildCards (request.SearchText);
          break;
      }

      if ((request.SearchOptions & CyFindReplaceSearchOptions.MATCH_WHOLE_WORD) > 0) {
        searchText = @"\b" + searchText + @"\b";
      }

      if ((request.SearchOptions & CyFindReplaceSearchOptions.MATCH_CASE) == 0) {
        options |= RegexOptions.IgnoreCase;
      }

      if ((request.SearchOptions & CyFindReplaceSearchOptions.SEARCH_REVERSE) > 0) {
        options |= RegexOptions.RightToLeft;
      }

      try {
        re = new Regex (searchText, options);
      }
      catch (Exception ex) {
        frs.InvalidExpression (CyApp.CurrentMsgMgr, ex.Message);
        err = new CyErr (ex);
      }

      return err;
    }

    /// <summary>
    /// Order matters here. Regex characters that are no wildcard are escaped first, before "*" and
    /// "?" bring in dots of their own. "\#" is unescaped only after bare "#" has become "[0-9]", so an
    /// escaped pound stays literal. For example "f(?#)" becomes "f\(.[0-9]\)".
    /// </summary>
    private static string ReplaceWildCards (string text) {
      text = wildCardsRegexSpecial.Replace (text, @"\$0");
      text = wildCardsRegexBackslashed.Replace (text, ".*");
      text = wildCardsRegexQPound.Replace (text, ".");
      text = wildCardsRegexPound.Replace (text, @"[0-9]");
      text = Regex.Replace (text, @"\\#", "#");
      // Turns "[!abc]" into the negated class "[^abc]"; group 2 holds the excluded characters.
      text = wildCardsRegexNOT.Replace (text, m => {
        return m.Groups[1].Value + "[^" + m.Groups[2].Value + "]";
      });
      return text;
    }

    /// <summary>
    /// Expands editor shorthand: "{x}" becomes a group, ":i" an identifier, ":q" a quoted string,
    /// ":b" a character class, ":z" a whole number, and "&lt;" and "&gt;" whitespace or a line
    /// edge. For example "{ab}:z" becomes "(ab)\b[0-9]+\b".
    /// </summary>
    private static string RegExTranslator(string original) {
      original = regularExpressionRegexText.Replace(original, "($1)");
      original = regularExpressionRegexIdent.Replace(original, "\\b([a-zA-Z_$][a-zA-Z0-9_$]*)\\b");
      original = regularExpressionRegexQuote.Replace(original, @"((""[^""]*"")|('[^']*'))");
      original = regularExpressionRegexSpaceOrTab.Replace(original, "[ \t]");
      original = regularExpressionRegexDigit.Replace(original, "\\b[0-9]+\\b");
      original = regularExpressionRegexTagBegin.Replace(original, "(\\s|^)");
      original = regularExpressionRegexTagEnd.Replace(original, "(\\s|$)");
      return original;
    }

    #region FindReplaceIterator

    private ICyFindReplaceDoc CurrentDoc {
      get {
        if (m_docEnumerator == null) { return null; }
        return m_docEnumerator.Current;
      }
    }

    /// <summary>
    /// The enumerator is created on first use. When it runs out it is disposed and nulled, so
    /// CurrentDoc becomes null (ReachedStartingPoint) and the next call starts again at the first
    /// document.
    /// </summary>
    private bool MoveToNextDocToSearch(ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      if (m_docEnumerator == null) {
        IEnumerable<ICyFindReplaceDoc> docs = request.ScopeToSearch.GetDocuments ();
        m_docEnumerator = docs.GetEnumerator ();
      }

      // Drops the old document's block enumerator and its remembered match before moving on.
      ResetBlockEnumerator ();

      bool result = false;
      do {
        result = m_docEnumerator.MoveNext ();
        if (result == false) {
          ResetDocEnumerator ();
        }
      } while ((result == true) && (! ShouldSearchDoc (CurrentDoc, request.FilePatternsToSearch)));

      // Runs even when iteration has ended and the doc is null. Subclasses use that call to finish
      // work for the document just left.
      OnMovedToNextDocToSearch (mgr, CurrentDoc, request);
      return result;
    }

    /// <summary>
    /// Skips any remaining blocks in the current document and continues to the next
    /// </summary>
    protected void SkipRestOfCurrentDocument (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      MoveToNextDocToSearch (mgr, request);
    }

    /// <summary>
    /// Called when the current doc being iterated on has changed
    /// </summary>
    /// <param name="currentDoc">The new current doc</param>
    protected virtual void OnMovedToNextDocToSearch (ICyFindReplaceMgr mgr, ICyFindReplaceDoc currentDoc, CyFindReplaceRequest request) {
    }

    /// <summary>
    /// Non-file documents always pass, as do a null or empty pattern list. Patterns are matched
    /// against the file name only, ignoring case. "*.*" accepts any file, and a name that cannot be
    /// extracted matches nothing.
    /// </summary>
    private static bool ShouldSearchDoc (ICyFindReplaceDoc doc, IEnumerable<string> filePatternsToSearch) {
      if ((doc.IsFile == true) && (filePatternsToSearch != null)) {
        bool result = true;
        foreach (string str in filePatternsToSearch) {
          if (str == "*.*") {
            return true;
          }

          string pattern = ConvertGlobToRegex (str);
          string filename;
          CyErr err = CyBasicPath.GetFileName (doc.Name, out filename);
          if ((err.IsOk == true) && (Regex.IsMatch (filename, pattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase) == true)) {
            return true;
          }
          result = false;
        }

        return result;
      }

      return true;
    }

    /// <summary>
    /// Escapes the glob, then restores "*" and "?" as ".*" and ".". For example "*.cs" becomes
    /// "^.*\.cs$".
    /// </summary>
    private static string ConvertGlobToRegex (string wildcard) {
      string pattern = "^" + Regex.Escape (wildcard).Replace (@"\*", ".*").Replace (@"\?", ".") + "$";
      return pattern;
    }

    private void ResetDocEnumerator () {
      if (m_docEnumerator != null) {
        m_docEnumerator.Dispose ();
        m_docEnumerator = null;
      }
    }

    // Iteration methods

    private CyFindReplaceBlock CurrentBlock {
      get {
        if (m_blockEnumerator == null) { return null; }
        return m_blockEnumerator.Current;
      }
    }

    /// <summary>
    /// Returns false when there is no current document. On exhaustion the block enumerator is
    /// reset, which also clears the remembered match.
    /// </summary>
    private bool MoveToNextBlock (CyFindReplaceRequest request) {
      if (CurrentDoc == null) {
        return false;
      }

      if (m_blockEnumerator == null) {
        IEnumerable<CyFindReplaceBlock> blocks = CurrentDoc.GetBlocksToSearch (request.SearchHiddenText, request.SearchBackwards, false);
        m_blockEnumerator = blocks.GetEnumerator ();
      }

      bool retval = m_blockEnumerator.MoveNext ();
      if (retval == false) {
        ResetBlockEnumerator ();
      }

      OnMovedToNextBlock (CurrentBlock);
      return retval;
    }

    /// <summary>
    /// Called when the current block being iterated on has changed
    /// </summary>
    /// <param name="block">The new current block</param>
    protected virtual void OnMovedToNextBlock (CyFindReplaceBlock block) {
    }

    private void ResetBlockEnumerator () {
      if (m_blockEnumerator != null) {
        m_blockEnumerator.Dispose ();
        m_blockEnumerator = null;
      }

      m_prevMatchInCurrentBlock = null;
    }

    #endregion

    // State methods

    public bool IsAborted {
      get {
        bool retval;
        lock (m_lock) { retval = (m_state == CyState.ABORTED); }
        return retval;
      }
    }

    public bool IsProcessing {
      get {
        bool retval;
        lock (m_lock) { retval = (m_state == CyState.PROCESSING); }
        return retval;
      }
    }

    public void Abort () {
      SetState (CyState.ABORTED);
    }

    private void SetState (CyState state) {
      lock (m_lock) { m_state = state; }
    }

    /// <summary>
    /// Uses the supplied regex to find the next valid match
    /// and returns the results.
    /// </summary>
    /// <returns>Match results</returns>
    protected CyFindReplaceLocation FindNextMatch (
      ICyFindReplaceMgr mgr, CyFindReplaceRequest request,
      Regex searchRegex, bool searchInPreviousMatch) {

      // An invalid scope yields null without touching the iteration.
      if (request.ScopeToSearch.IsValid(request.State) == true) {
        ICyFindReplaceDoc doc = CurrentDoc;
        // Abort is checked before each document and each block. Nulling block and doc below forces
        // the next loop pass to advance instead of rescanning.
        while ((IsAborted == false) && ((doc != null) || (MoveToNextDocToSearch (mgr, request) == true))) {
          CyFindReplaceBlock block = CurrentBlock;
          while ((IsAborted == false) && ((block != null) || (MoveToNextBlock (request) == true))) {
            CyFindReplaceLocation location = FindNextMatchInBlock (request, searchRegex, searchInPreviousMatch);
            if (location != null) {
              m_prevMatchInCurrentBlock = location;
              // Only one result per file is produced when only file names are shown or the file is
              // binary. The skip also drops the remembered match, so the next document starts fresh.
              if ((request.DisplayFilenamesOnly == true) || (location.Block.IsInBinaryFile == true)) {
                SkipRestOfCurrentDocument (mgr, request);
              }
              return location;
            }

            block = null;
            m_prevMatchInCurrentBlock = null;
          }
          doc = null;
        }
      }

      return null;
    }

    /// <summary>
    /// Finds the next match within the current block if there is one.
    /// </summary>
    /// <returns>The next Match with the current block if a match is found, null otherwise</returns>
    private CyFindReplaceLocation FindNextMatchInBlock (CyFindReplaceRequest request, Regex searchRegex, bool searchInPreviousMatch) {
      // With searchInPreviousMatch, the search restarts one character into the previous match so
      // overlapping hits are found: "aa" in "aaaa" matches at 0, 1 and 2. Otherwise it resumes
      // past the match.
      int offset;
      if (m_prevMatchInCurrentBlock != null) {
        if (searchInPreviousMatch == true) {
          offset = (request.SearchBackwards == false) ?
            m_prevMatchInCurrentBlock.MatchRange.FirstOffset + 1 :
            m_prevMatchInCurrentBlock.MatchRange.LastOffset - 1;
        }
        else {
          // Next offset is one character after the last character of the current match.
          offset = (request.SearchBackwards == false) ?
            m_prevMatchInCurrentBlock.MatchRange.LastOffset :
            m_prevMatchInCurrentBlock.MatchRange.FirstOffset;
          if (m_prevMatchInCurrentBlock.MatchRange.Length == 0) {
            // Check to make sure the offset is incremented when the previous match is a zero-width match.
            offset += (request.SearchBackwards == false) ? + 1 : - 1;
          }
        }
      } else {
        // The first search in a block starts at the beginning of its search range.
        offset = CurrentBlock.SearchRange.StartOffset;
      }

      CyFindReplaceLocation result = null;
      // An offset outside the block's search range means the block is exhausted; null makes the
      // caller move on.
      if (CurrentBlock.SearchRange.IntersectsWith(offset) == true) {
        StringComparison compare = request.MatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
        result = _findNextMatchInBlock(CurrentDoc, CurrentBlock, offset, request.UseRegex || request.UseWildcards, request.MatchWholeWord, request.SearchBackwards, request.SearchText, compare, searchRegex);
      }

      return result;
    }

    private static CyFindReplaceLocation _findNextMatchInBlock(ICyFindReplaceDoc doc, CyFindReplaceBlock block, int offset, bool useRegex, bool matchWholeWord, bool reverse, string searchText, StringComparison compare, Regex searchRegex) {
      int start;
      int end;
      Match match = Match.Empty;
      // Plain text without whole word uses culture-aware IndexOf or LastIndexOf. Whole word needs
      // the "\b" anchors, so it goes through the regex like regex and wildcard searches.
      if (!useRegex && !matchWholeWord) {
        if (reverse) {
          // A backward search looks before the offset. At offset 0 nothing is left, so the result
          // is -1.
          int location = offset - 1;
          start = (location >= 0) ? block.Text.LastIndexOf(searchText, location, compare) : -1;
        }
        else {
          start = block.Text.IndexOf(searchText, offset, compare);
        }
        end = start + searchText.Length;
      }
      else {
        Match m = searchRegex.Match(block.Text, offset);
        start = m.Success ? m.Index : -1;
        end = start + m.Length;
        match = m;
      }
      CyRange range;
      if (start >= 0) {
        range = new CyRange(start, end);
        // Check to see if the match is within the search range
        // of the block. If not, match is not valid.
        bool withinSearchRange = (reverse ? range.LastOffset <= offset : offset <= range.FirstOffset);
        if ((withinSearchRange == false) || (block.SearchRange.IntersectsWith(range) == false)) {
          // Match is not valid, invalidate the range.
          range = new CyRange(-1);
        }
      }
      else {
        range = new CyRange(-1);
      }

      if (range.FirstOffset != -1) {
        return new CyFindReplaceLocation(doc, block, range, match, reverse);
      }
      return null;
    }

    /// <summary>
    /// Reading the old state and entering PROCESSING happen under one lock. This way an abort left
    /// by the previous request is consumed here and forces a fresh pass.
    /// </summary>
    public void ProcessRequest (ICyFindReplaceMgr mgr, CyFindReplaceRequest request) {
      bool isAborted;
      lock (m_lock) {
        isAborted = (m_state == CyState.ABORTED);
        m_state = CyState.PROCESSING;
      }

      // If we are at the starting point or we had previously
      // aborted the current request, then we should reset before
      // processing the current request.
      if ((ReachedStartingPoint == true) || (isAborted == true)) {
        Reset ();
      }

      _processRequest (mgr, request);

      // An Abort that arrived during the request is kept, so IsAborted stays true for the caller.
      lock (m_lock) {
        if (m_state != CyState.ABORTED) {
          m_state = CyState.READY;
        }
      }
    }

    protected abstract void _processRequest (ICyFindReplaceMgr mgr, CyFindReplaceRequest request);

    /// <summary>
    /// True both before the first search and after the last document has been passed.
    /// </summary>
    internal protected bool ReachedStartingPoint {
      get { return (CurrentDoc == null); }
    }

    protected CyFindReplaceLocation PrevMatchInCurrentBlock {
      get { return m_prevMatchInCurrentBlock; }
    }

    public void Reset () {
      ResetDocEnumerator ();
      ResetBlockEnumerator ();

      OnReset ();
    }

    protected virtual void OnReset () {
    }

    #region IDisposable implementation

    /// <summary>
    /// The finalizer path leaves the enumerators alone, since they are managed objects that may
    /// already be finalized.
    /// </summary>
    protected virtual void Dispose (bool wasUser) {
      if (wasUser == true) {
        Reset ();
      }
    }

    /// <summary>
    /// Releases all resources used by this <see cref="NorleNo.Framework.FindReplace.CyActionBase"/>
    /// </summary>
    public void Dispose () {
      Dispose (true);
      GC.SuppressFinalize (this);
    }

    /// <summary>
    /// Releases all resources used by this <see cref="NorleNo.Framework.FindReplace.CyActionBase"/>
    /// </summary>
    ~CyActionBase () {
      Dispose (false);
    }

    #endregion
  }
}

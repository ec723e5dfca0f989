/*
 * Builds the code completion list for one cursor position, with the parameter hints and the
 * completion context kind that go with it. _execute checks the file path, hands any unsaved
 * buffers to the cache, and fetches a translation unit for the file's design context. It then asks
 * the front end for completions at the location and drops the names that CyCxCompletionExcludes
 * rejects. Next it converts each entry and merges in project defines and custom keywords where
 * keywords fit, gathers parameter hints through UpdateParameterInfo, and sorts everything by typed
 * text. All candidates are collected in one HashSet that the branches share, and the wrapper's
 * IsExitRequested flag is checked throughout. A cancel leaves the method returning null instead of
 * a result.
 */
using Galdenia.CE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.ClangWrapper;
using NorleNo.Common.Tools.ClangWrapper.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Editors.ClangDetail
{
    //************************************************************************
    internal class CyClangRequestGetCompletions : CyClangRequest<CyCompletionResults>
    {
        //************************************************************************
        public CyClangRequestGetCompletions(CyDocumentManager mgr, CyFileLocation1 location, bool sortAlphabetical, bool includeMacros, bool excludedSystemDefines,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, System.Threading.SynchronizationContext context, Action<CyRsltOrErr<CyCompletionResults>> callback)
            : base(CyClangRequestType.COMPLETIONS, mgr, fakeUnsavedFilesForTesting, context, callback)
        {
            // The request options are stored once here and only read by _execute.
            Location = location;
            // The three option flags are copied into readonly fields. Later changes to the
            // caller's variables cannot affect a request that is already built.
            SortAlphabetical = sortAlphabetical;
            // IncludeMacros has two effects. It adds the macro option to the front end call, and
            // it picks which of the two conversion loops in _execute runs.
            IncludeMacros = includeMacros;
            // ExcludedSystemDefines reaches IsExcluded as filterSystemDefines. It only widens the
            // filter and never brings back a name from the fixed table.
            ExcludedSystemDefines = excludedSystemDefines;
        }

        //************************************************************************
        protected override CyRsltOrErr<CyCompletionResults> _execute(CyClangWrapper wrapper)
        {
            // Semantic completion needs a file path on disk. A document with an empty or null path
            // gets an error result and never reaches the compiler front end.
            if (String.IsNullOrEmpty(Location.File))
                return new CyRsltOrErr<CyCompletionResults>(new CyErr("The file must exist on disk to be semantically parsed."));

            // rslt stays null unless the final exit check passes. A cancelled request therefore
            // falls through to return null, not an error result.
            CyRsltOrErr<CyCompletionResults> rslt = null;

            // Unsaved buffers must be handed to the cache before the translation unit is fetched.
            // Otherwise the parse would not see the editor's current text.
            if (PrepareCacheForUse)
            {
                // PrepareCacheForUse and UnsavedFilesData belong to the base request. The cache's
                // UnsavedFiles array is read again inside the using block and passed to
                // CodeCompleteAt, so the buffers set here also reach the completion call itself.
                wrapper.Cache.PrepareCacheForUse(UnsavedFilesData);
            }

            // The design context is used for the whole request. It supplies the translation unit
            // key, the project defines, the custom keywords and the per-project exclusions.
            var context = wrapper.ContextProvider.GetDesignContext(Location.File);

            // This is declared outside the using block so the filtered list outlives the
            // translation unit. Each entry is converted to CyCodeCompletion only after tu is
            // disposed, so the code after the block reads only the CyCx objects' kinds, chunks and
            // text.
            IList<CyCxCodeCompletion> cxCompletions;
            // This is filled only through the out parameter of GetFilteredCodeCompleteAt. It is
            // later cast straight to CyCompletionContexts for the result, so the two enums are
            // read as sharing numeric values.
            CyCxCompletionContexts completionContext;
            // The translation unit is disposed at the end of this block. Only the filtered
            // completion list and the completion context are carried out of it.
            using (var tu = wrapper.Cache.GetTranslationUnit(context))
            {
                // Code patterns are always requested. Macros are requested only when the caller
                // asked for them, and that choice also picks which conversion branch runs below.
                CyCxCodeCompletion.Options options = IncludeMacros
                    ? CyCxCodeCompletion.Options.CodeCompleteIncludeMacros | CyCxCodeCompletion.Options.CodeCompleteIncludeCodePatterns
                    : CyCxCodeCompletion.Options.CodeCompleteIncludeCodePatterns;
                // The completion context kind comes back through the out parameter and is passed
                // unchanged into the result. The front end's alphabetical option only affects its
                // own ordering, since the list is sorted again before it is returned.
                cxCompletions = GetFilteredCodeCompleteAt(Location, SortAlphabetical, options, ExcludedSystemDefines, tu, wrapper.Cache.UnsavedFiles, context, out completionContext);
            }

            // Hints are kept sorted and unique by their rendered text. See UpdateParameterInfo.
            SortedDictionary<string, string> parameterInfo = new SortedDictionary<string, string>();

            // This starts false and is raised only by the front end's keyword completions or by a
            // project define converted to a keyword.
            bool keywordsExpected = false;
            // The project defines are read once and used in both branches. Only their keys matter
            // here: the macro branch tests membership with ContainsKey, and the other branch walks
            // Keys. The values are never read.
            var customDefines = context.GetCustomDefines();
            // Despite its name, this set collects every completion to be shown, not just defines.
            // It is the single source of the final list.
            HashSet<CyCodeCompletion> existingDefinesForCodeCompletion = new HashSet<CyCodeCompletion>();
            // When macros are requested, project defines already come back from the front end as
            // macro completions and are converted in place. Without macros they are absent from
            // the front end's list and are added as keywords afterwards, but only where keywords
            // fit.
            if (IncludeMacros)
            {
                // Every entry here has passed GetFilteredCodeCompleteAt, so each has at least one
                // chunk and none was rejected by the exclusion rules. The order is the front end's
                // order, but it does not survive the final sort.
                foreach (var cxCompletion in cxCompletions)
                {
                    // The exit flag is checked once per completion, so a cancel stops the work
                    // part way through the list. The partial set is then discarded at the end.
                    if (wrapper.IsExitRequested)
                        break;

                    // Hints are taken from every completion before any conversion. A macro
                    // completion that later becomes a keyword still adds its hint if it carried a
                    // CurrentParameter chunk.
                    UpdateParameterInfo(parameterInfo, cxCompletion);
                    // Completions of kind NotImplemented are taken as the sign that the front end
                    // offers keywords at the cursor. Only then are project defines and custom
                    // keywords merged in further down. Once any completion sets the flag, it stays
                    // set.
                    keywordsExpected |= cxCompletion.Kind == CyCxCursorKind.NotImplemented;

                    // Every path through the if and else below assigns completion. The single Add
                    // after them stores exactly one entry per front end completion, before any
                    // deduplication.
                    CyCodeCompletion completion;
                    // Only macro completions are candidates for conversion to keywords. Every
                    // other kind keeps the front end's kind through ConvertToCodeCompletion.
                    if (cxCompletion.Kind == CyCxCursorKind.MacroDefinition)
                    {
                        // Reading Chunks[0] without a bounds check relies on
                        // GetFilteredCodeCompleteAt. That method drops every completion that has
                        // no chunks.
                        var chunkText = cxCompletion.Chunks[0].Text;
                        // A project define that is not a macro is shown with the keyword kind
                        // instead of the macro kind. This matches how such defines are added in
                        // the branch without macros. It also sets keywordsExpected, so custom
                        // keywords get added even if the front end offered none.
                        if (customDefines.ContainsKey(chunkText) && !context.CutstomDefineIsAMacro(chunkText))
                        {
                            //note: custom defines that are not macros are offered as keywords
                            var chunks = ConvertChucks(cxCompletion);
                            // Unlike AddKeyWordCompletion, this keeps the full converted chunk
                            // list from the front end, not a single TypedText chunk, and only the
                            // kind is replaced. Whether it collapses in the set with a keyword of
                            // the same name depends on how CyCodeCompletion compares chunks.
                            completion = new CyCodeCompletion(chunks, CyCursorKind.NotImplemented);
                            // Raising the flag here means custom keywords are merged later even
                            // when no front end completion had kind NotImplemented. For example,
                            // the front end may return only the macro FAST, while the project
                            // defines FAST as a non-macro. FAST is then offered as a keyword, and
                            // the custom keywords follow.
                            keywordsExpected = true;
                        }
                        else
                        {
                            // This path covers a macro that is not a project define, and a project
                            // define that CutstomDefineIsAMacro reports as a macro. Both keep the
                            // macro kind through the direct cast in ConvertToCodeCompletion.
                            completion = ConvertToCodeCompletion(cxCompletion);
                        }
                    }
                    else
                    {
                        // Functions, variables, types and the front end's own keywords all take
                        // this path. Their kind is cast as it stands and every chunk is copied.
                        completion = ConvertToCodeCompletion(cxCompletion);
                    }
                    // The set merges duplicates only as far as equality on CyCodeCompletion
                    // allows. A keyword added later that equals an existing entry is therefore not
                    // listed twice.
                    existingDefinesForCodeCompletion.Add(completion);
                }
            }
            else
            {
                // Macros were not requested in this branch, so the list holds no macro entries to
                // test against the project defines. Every entry is converted directly, and the
                // project defines are added afterwards instead.
                foreach (var cxCompletion in cxCompletions)
                {
                    // This is the same per-completion cancel check as in the macro branch.
                    // Breaking here leaves keywordsExpected and the set partly built, but the exit
                    // check after the loop stops both from being used.
                    if (wrapper.IsExitRequested)
                        break;

                    // Hints are collected here exactly as in the macro branch, so the hint list
                    // does not depend on IncludeMacros.
                    UpdateParameterInfo(parameterInfo, cxCompletion);
                    // The flag is decided only by the front end in this branch, because project
                    // defines are not in the list. If no completion has kind NotImplemented,
                    // neither project defines nor custom keywords are added.
                    keywordsExpected |= cxCompletion.Kind == CyCxCursorKind.NotImplemented;

                    // Without macros, the front end's kind and chunks are always kept as they are.
                    var completion = ConvertToCodeCompletion(cxCompletion);
                    // The set drops a second completion that CyCodeCompletion equality treats as
                    // equal to one already stored. The Add result is ignored.
                    existingDefinesForCodeCompletion.Add(completion);
                }

                //deal with preprocessor defines - which are not codecompletions, we want to turn them into keywords
                if (keywordsExpected && !wrapper.IsExitRequested)
                {
                    // The defines are visited in whatever order the collection yields its keys.
                    // That order has no effect, because the final sort replaces it. For example,
                    // with keys fast and MAX, where only MAX is a macro, just fast becomes a
                    // keyword.
                    foreach (var customDefine in customDefines.Keys)
                    {
                        // Unlike the custom keyword loop below, this loop checks the exit flag for
                        // each define. A long list of defines can therefore be abandoned part way
                        // through.
                        if (wrapper.IsExitRequested)
                            break;

                        // do not include custom defines that are macros, as the macros need to be processed by the parser.
                        if (!context.CutstomDefineIsAMacro(customDefine))
                            AddKeyWordCompletion(existingDefinesForCodeCompletion, customDefine);
                    }
                }
            }

            // Custom keywords are added in both branches, but only where the front end signalled
            // that keywords are valid.
            if (keywordsExpected && !wrapper.IsExitRequested)
            {
                // Custom keywords come from the design context in both branches. This loop has no
                // exit check of its own, so once entered it always runs to the end, and a cancel
                // is seen only at the final check.
                foreach (var customKeyword in context.GetCustomKeywordsForCodeComplete())
                {
                    // A custom keyword that has the same name as a front end keyword or a project
                    // define becomes a one-chunk NotImplemented entry. It is merged only if the
                    // set's equality treats it as equal to an existing entry.
                    AddKeyWordCompletion(existingDefinesForCodeCompletion, customKeyword);
                }
            }

            // If an exit was requested at any point, no result is built. The method then returns
            // null, and completions gathered up to that point are dropped.
            if (!wrapper.IsExitRequested)
            {
                // The set has no defined order, so its contents are copied into a list that can be
                // sorted. Each distinct entry appears once. An empty set gives an empty list, and
                // an empty list still produces a result.
                var completionsToBeDisplayed = new List<CyCodeCompletion>(existingDefinesForCodeCompletion);
                // The final order always comes from this sort, by the first TypedText chunk of
                // each entry. String.CompareTo uses the current culture, so the order can differ
                // from the ordinal order the front end used. List.Sort is not stable, so entries
                // with the same name may swap places. An entry with no TypedText sorts as the
                // empty string, ahead of every name.
                completionsToBeDisplayed.Sort((x, y) => GetCodeCompleteStrings(x).CompareTo(GetCodeCompleteStrings(y)));

                // The hint keys are copied into a new list in the SortedDictionary's key order,
                // which comes from its default string comparer. For example, two completions that
                // both render int foo(<b>int a</b>, int b) yield one hint. A completion with no
                // CurrentParameter chunk yields none.
                rslt = new CyRsltOrErr<CyCompletionResults>(new CyCompletionResults(completionsToBeDisplayed, (CyCompletionContexts)completionContext, new List<string>(parameterInfo.Keys)));
            }

            // This is null when the request was cancelled, and a result otherwise. An empty
            // completion list still yields a result.
            return rslt;
        }

        //************************************************************************
        private static void UpdateParameterInfo(SortedDictionary<string, string> parameterInfo, CyCxCodeCompletion completion)
        {
            // This flag decides whether the rendered text is kept as a hint. It becomes true only
            // on a CurrentParameter chunk. Chunk kinds not listed in the switch are skipped
            // silently and add nothing to the text.
            bool processedArg = false;
            // A fresh buffer is used for each completion. The whole chunk list is rendered before
            // the flag is checked, so text built for a completion with no CurrentParameter chunk
            // is simply discarded.
            StringBuilder buffer = new StringBuilder();
            // Chunks are rendered in their stored order. The hint text therefore follows the front
            // end's layout of the signature.
            foreach (var chunk in completion.Chunks)
            {
                // The switch has no default case. An unlisted chunk kind contributes nothing, but
                // the chunks before and after it are still joined directly, with no separator.
                switch (chunk.Kind)
                {
                    // The completion's own name comes through here, unchanged, as part of the
                    // rendered hint.
                    case CyCxCodeCompletion.Chunk.ChunkKind.TypedText:
                        // TypedText is appended as it is, like the punctuation kinds below. It is
                        // kept as its own case only to set it apart from the kinds that get extra
                        // spacing or markup.
                        buffer.Append(chunk.Text);
                        // Each case breaks after appending, so no chunk is written twice.
                        break;

                    // An Optional chunk contributes only its own Text value, appended as it
                    // stands. Nothing in this switch looks past that text.
                    case CyCxCodeCompletion.Chunk.ChunkKind.Optional:
                    // Plain text chunks are appended as they are, with no added spacing.
                    case CyCxCodeCompletion.Chunk.ChunkKind.Text:
                    // A placeholder for an argument that is not at the cursor is appended as plain
                    // text, which sets it apart from the bold CurrentParameter.
                    case CyCxCodeCompletion.Chunk.ChunkKind.Placeholder:
                    // Informative text is appended like any other text. It therefore appears in
                    // the hint string and also takes part in hint deduplication.
                    case CyCxCodeCompletion.Chunk.ChunkKind.Informative:
                    // The bracket and punctuation kinds from here to Equal are appended verbatim.
                    // In the worked signature, parentheses and a comma are all that separate the
                    // parts.
                    case CyCxCodeCompletion.Chunk.ChunkKind.LeftParen:
                    case CyCxCodeCompletion.Chunk.ChunkKind.RightParen:
                    case CyCxCodeCompletion.Chunk.ChunkKind.LeftBracket:
                    case CyCxCodeCompletion.Chunk.ChunkKind.RightBracket:
                    case CyCxCodeCompletion.Chunk.ChunkKind.LeftBrace:
                    case CyCxCodeCompletion.Chunk.ChunkKind.RightBrace:
                    case CyCxCodeCompletion.Chunk.ChunkKind.LeftAngle:
                    case CyCxCodeCompletion.Chunk.ChunkKind.RightAngle:
                    case CyCxCodeCompletion.Chunk.ChunkKind.Colon:
                    case CyCxCodeCompletion.Chunk.ChunkKind.SemiColon:
                    case CyCxCodeCompletion.Chunk.ChunkKind.Equal:
                    // Space chunks are appended as the front end supplies them. Any spacing is
                    // added only for Comma and ResultType.
                    case CyCxCodeCompletion.Chunk.ChunkKind.HorizontalSpace:
                    case CyCxCodeCompletion.Chunk.ChunkKind.VerticalSpace:
                        buffer.Append(chunk.Text);
                        break;

                    // A comma is followed by one space, so the next argument reads as ", int b"
                    // and does not run into the comma.
                    case CyCxCodeCompletion.Chunk.ChunkKind.Comma:
                    // The result type is followed by one space, so "int" and "foo" render as "int
                    // foo" and not "intfoo".
                    case CyCxCodeCompletion.Chunk.ChunkKind.ResultType:
                        // A comma and a result type each get one trailing space, so the hint reads
                        // like a C declaration. For example, the chunks ResultType "int",
                        // TypedText "foo", LeftParen "(", CurrentParameter "int a", Comma ",",
                        // Placeholder "int b" and RightParen ")" render as "int foo(<b>int a</b>,
                        // int b)".
                        buffer.Append(chunk.Text).Append(" ");
                        // The trailing space from Append(" ") can end the hint if a comma or
                        // result type is the last chunk, because nothing trims the buffer.
                        break;

                    // Only this chunk kind raises processedArg. A completion can list placeholders
                    // and still add no hint if none of them is marked as the current argument.
                    case CyCxCodeCompletion.Chunk.ChunkKind.CurrentParameter:
                        // A completion with more than one CurrentParameter chunk just sets the
                        // flag again. Each such chunk is still bolded on its own.
                        processedArg = true;
                        // The argument at the cursor is wrapped in bold tags, so whatever shows
                        // the hint must read these tags as markup. The chunk text itself is
                        // appended without escaping.
                        buffer.Append("<b>").Append(chunk.Text).Append("</b>");
                        // The bold tags become part of the dictionary key. Two signatures that
                        // differ only in which argument is current therefore give two separate
                        // hints.
                        break;
                }
            }

            // Parameter hints are recorded only when the completion carried a CurrentParameter
            // chunk, so ordinary name completions never reach the hint list. The SortedDictionary
            // serves as a sorted set: the key is the rendered signature and the value is always
            // null, so identical signatures from different completions collapse into one hint. The
            // hints come out in ordinal order of that rendered text, markup included.
            if (processedArg)
                parameterInfo[buffer.ToString()] = null;
        }

        //************************************************************************
        private static void AddKeyWordCompletion(ISet<CyCodeCompletion> completions, string keyword)
        {
            // A keyword completion has exactly one TypedText chunk holding the keyword, so it
            // sorts and displays by that text. It carries no parameter information.
            var keywordCodeComplete = new CyCodeCompletion.Chunk[] { new CyCodeCompletion.Chunk(CyCodeCompletion.Chunk.ChunkKind.TypedText, keyword) };
            // Keywords use the NotImplemented kind. This is the same kind the front end's keyword
            // completions carry, so both look the same in the list.
            var completion = new CyCodeCompletion(keywordCodeComplete, CyCursorKind.NotImplemented);
            // ISet.Add returns false when an equal entry already exists. That result is ignored,
            // so a repeated keyword is neither an error nor listed twice.
            completions.Add(completion);
        }

        //************************************************************************
        private static string GetCodeCompleteStrings(CyCodeCompletion completion)
        {
            // This returns the text of the first TypedText chunk. If there is none, it returns the
            // empty string, so such an entry sorts first instead of throwing.
            string rslt = String.Empty;
            // The loop walks the chunks by index from the start. The first TypedText found wins,
            // even if a later chunk also has that kind.
            for (int i = 0; i < completion.Chunks.Count; i++)
            {
                // Chunks is read by index. The Count check in the loop condition means an empty
                // chunk list returns the empty string without indexing.
                var chunk = completion.Chunks[i];
                // Other chunk kinds, such as a leading ResultType, are skipped. A completion whose
                // chunks are int then foo therefore sorts under foo, not under int.
                if (chunk.Kind == CyCodeCompletion.Chunk.ChunkKind.TypedText)
                {
                    // The chunk's Text is returned as it is. Any case or culture handling is left
                    // to the CompareTo in the sort comparison.
                    rslt = chunk.Text;
                    // Breaking at the first match makes the cost depend on where the TypedText
                    // sits, not on the total chunk count. This method runs inside the sort
                    // comparison, once for each side of every comparison.
                    break;
                }
            }
            // An entry with no TypedText chunk returns String.Empty, so such entries sort together
            // at the start of the list.
            return rslt;
        }

        //************************************************************************
        private readonly CyFileLocation1 Location;
        /// <summary>
        /// This is passed straight to the front end. The order of the returned list is decided by
        /// the final sort in _execute.
        /// </summary>
        private readonly bool SortAlphabetical;
        /// <summary>
        /// This selects the conversion branch in _execute and whether macros are requested from the
        /// front end.
        /// </summary>
        private readonly bool IncludeMacros;
        /// <summary>
        /// When true, the prefix and double-underscore filters in CyCxCompletionExcludes apply as
        /// well as the fixed name table.
        /// </summary>
        private readonly bool ExcludedSystemDefines;

        //************************************************************************
        private static IList<CyCxCodeCompletion> GetFilteredCodeCompleteAt(CyFileLocation1 location, bool sortAlphabetical, CyCxCodeCompletion.Options options, bool excludeSysDefs, CyCxTranslationUnit translationUnit, CyCxUnsavedFile[] unsavedFiles, IDralaLixContext context, out CyCxCompletionContexts kind)
        {
            // The cursor position is passed as the line and column stored in the location. The
            // unsaved files supply the current buffer contents.
            var codeCompletions = translationUnit.CodeCompleteAt(location.Line, location.Column, unsavedFiles, options, sortAlphabetical, out kind);
            // The filtered list keeps the front end's relative order. Entries are only removed,
            // never reordered or duplicated.
            var filteredCodeCompletions = new List<CyCxCodeCompletion>();
            // For example, take a completion with chunks ResultType "int" then TypedText "__foo".
            // It is tested as "int", so neither the table nor the double underscore rule drops it,
            // although its name contains "__".
            foreach (var completion in codeCompletions)
            {
                // Completions with no chunks are dropped here. Callers rely on this whenever they
                // read Chunks[0].
                if (completion.Chunks.Count > 0)
                {
                    // Exclusion is decided from the text of the first chunk alone. That chunk is
                    // not always the typed name, so the name lists must match whatever the front
                    // end puts first.
                    if (!CyCxCompletionExcludes.IsExcluded(context, completion.Chunks[0].Text, excludeSysDefs))
                        filteredCodeCompletions.Add(completion);
                }
            }
            // The list can be empty, either when the front end offers nothing at this position or
            // when every entry is filtered out. _execute then builds a result with no completions,
            // unless a cancel intervenes.
            return filteredCodeCompletions;
        }

        //************************************************************************
        internal static CyCodeCompletion ConvertToCodeCompletion(CyCxCodeCompletion completion)
        {
            // ConvertChucks copies the chunks first. Only the kind is translated at this point.
            var chunks = ConvertChucks(completion);
            // The kind is carried across as a direct enum cast. A CyCxCursorKind value means the
            // same CyCursorKind only as long as the two enums give the same names the same
            // numbers.
            return new CyCodeCompletion(chunks, (CyCursorKind)completion.Kind);
        }

        //************************************************************************
        internal static List<CyCodeCompletion.Chunk> ConvertChucks(CyCxCodeCompletion completion)
        {
            // The list is pre-sized to the chunk count. Each chunk kind and text pair is copied in
            // the same order.
            var chunks = new List<CyCodeCompletion.Chunk>(completion.Chunks.Count);
            // Both the loop and the pre-sized list use Chunks.Count. An empty chunk list gives an
            // empty list and no error.
            for (int i = 0; i < completion.Chunks.Count; i++)
            {
                // The chunk kind is also cast number for number, from
                // CyCxCodeCompletion.Chunk.ChunkKind to CyCodeCompletion.Chunk.ChunkKind. Text is
                // passed as the same string reference.
                chunks.Add(new CyCodeCompletion.Chunk((CyCodeCompletion.Chunk.ChunkKind)completion.Chunks[i].Kind, completion.Chunks[i].Text));
            }
            // The result is a new list, so callers may add to it or change it without touching the
            // front end's completion object.
            return chunks;
        }

        //************************************************************************
        private static class CyCxCompletionExcludes
        {
            //************************************************************************
            public static bool IsExcluded(IDralaLixContext context, string identifier, bool filterSystemDefines)
            {
                // The checks run from cheapest to most costly. First comes an exact lookup in the
                // fixed name table, then the project's own exclusion rule. The prefix and
                // substring checks follow only when system defines are being filtered.
                bool excluded = ClangFilteredIdentifiers.ContainsKey(identifier);
                // The project rule is asked only when the table lookup misses. For example,
                // "__clang__" is in the table, so it is excluded whatever filterSystemDefines is,
                // and ShouldExcludeIdentifierFromCodeCompletion is not called for it.
                if (!excluded)
                    excluded = context.ShouldExcludeIdentifierFromCodeCompletion(identifier);

                // With system define filtering off, only the fixed table and the project rule
                // apply. Names with the listed prefixes or with a double underscore then stay in
                // the list.
                if (!excluded && filterSystemDefines)
                {
                    // Prefixes are tried in array order. Since any single match excludes the name,
                    // the order only affects how soon the loop stops, not the outcome.
                    foreach (var prefix in GaldeniaFilteredPrefixes)
                    {
                        // StartsWith with no comparison argument is case-sensitive and uses the
                        // current culture. For example, "CYREG_X" is dropped, while "cyreg_x" is
                        // kept.
                        if (identifier.StartsWith(prefix))
                        {
                            // For example, "CYDEV_X" with filtering on is excluded here. With
                            // filtering off, the same name reaches this code only if it is absent
                            // from the table and not excluded by the project rule, and even then
                            // it stays in the list.
                            excluded = true;
                            // Once a prefix matches, no further prefixes are tested.
                            break;
                        }
                    }

                    // The substring test runs only for names that no prefix matched. A name
                    // already excluded never gets here.
                    if (!excluded)
                    {
                        // The single entry makes this loop one Contains test, but further entries
                        // would each be tried in turn until one matches.
                        foreach (var filtered in GaldeniaFilteredIdentifiers)
                        {
                            // This matches anywhere in the name, not only at the start. Both
                            // "__foo" and "my__var" are dropped when system defines are filtered.
                            if (identifier.Contains(filtered))
                            {
                                // For example, "my__var" with filtering on is excluded here, even
                                // though it is missing from the table and has none of the listed
                                // prefixes.
                                excluded = true;
                                // The first matching substring ends the search.
                                break;
                            }
                        }
                    }
                }
                // True means the caller drops the completion. False keeps it, and that includes
                // names that appear in no list and that the project rule accepts.
                return excluded;
            }

            //Note: filter symbols that contain a double underscore
            private static readonly string[] GaldeniaFilteredPrefixes = new string[] { "CYDEV_", "CYREG_", "CYIPBLOCK_", "bFM_" };
            /// <summary>
            /// A double underscore anywhere in a name excludes it, but only when system define
            /// filtering is on.
            /// </summary>
            private static readonly string[] GaldeniaFilteredIdentifiers = new string[] { "__" };
            //For performance reason's we will keep a list of filtered items - this is explicit list of ClangCompletions to exclude
            private static readonly Dictionary<string, object> ClangFilteredIdentifiers = new Dictionary<string, object>
            {
                { "__analysis_assume", null },
                { "__ATTR_SAL", null },
                { "__bcount", null },
                { "__bcount_opt", null },
                { "__blocksOn", null },
                { "__byte_readableTo", null },
                { "__byte_writableTo", null },
                { "__callback", null },
                { "__checkReturn", null },
                { "__chvalidchk", null },
                { "__clang__", null },
                { "__clang_major__", null },
                { "__clang_minor__", null },
                { "__clang_patchlevel__", null },
                { "__clang_version__", null },
                { "__CLR_OR_THIS_CALL", null },
                { "__CLRCALL_OR_CDECL", null },
                { "__CONSTANT_CFSTRINGS__", null },
                { "__control_entrypoint", null },
                { "__CRT_APPEND", null },
                { "__CRT_STRINGIZE", null },
                { "__crt_typefix", null },
                { "__CRT_WIDE", null },
                { "__CRTDECL", null },
                { "__data_entrypoint", null },
                { "__DECLARE_CPP_OVERLOAD_INLINE_FUNC_0_0_EX", null },
                { "__DECLARE_CPP_OVERLOAD_INLINE_FUNC_0_1_EX", null },
                { "__DECLARE_CPP_OVERLOAD_INLINE_FUNC_0_2_EX", null },
                { "__DECLARE_CPP_OVERLOAD_INLINE_FUNC_0_3_EX", null },
                { "__DECLARE_CPP_OVERLOAD_INLINE_NFUNC_0_0_EX", null },
                { "__DECLARE_CPP_OVERLOAD_INLINE_NFUNC_0_1_EX", null },
                { "__DECLARE_CPP_OVERLOAD_INLINE_NFUNC_0_2_EX", null },
                { "__DECLARE_CPP_OVERLOAD_INLINE_NFUNC_0_3_EX", null },
                { "__DEFINE_CPP_OVERLOAD_INLINE_FUNC_0_0_EX", null },
                { "__DEFINE_CPP_OVERLOAD_INLINE_FUNC_0_1_EX", null },
                { "__DEFINE_CPP_OVERLOAD_INLINE_FUNC_0_2_EX", null },
                { "__DEFINE_CPP_OVERLOAD_INLINE_FUNC_0_3_EX", null },
                { "__DEFINE_CPP_OVERLOAD_INLINE_NFUNC_0_0_EX", null },
                { "__DEFINE_CPP_OVERLOAD_INLINE_NFUNC_0_1_EX", null },
                { "__DEFINE_CPP_OVERLOAD_INLINE_NFUNC_0_2_EX", null },
                { "__DEFINE_CPP_OVERLOAD_INLINE_NFUNC_0_3_EX", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_0_0", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_0_1", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_0_1_ARGLIST", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_0_2", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_0_2_ARGLIST", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_0_3", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_0_4", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_1_1", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_1_2", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_1_3", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_2_0", null },
                { "__DEFINE_CPP_OVERLOAD_SECURE_FUNC_SPLITPATH", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_0", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_0_CGETS", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_0_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_1", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_1_ARGLIST", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_1_ARGLIST_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_1_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_2", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_2_ARGLIST", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_2_ARGLIST_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_2_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_2_SIZE", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_2_SIZE_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_3", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_3_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_3_SIZE", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_3_SIZE_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_4", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_0_4_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_1_1", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_1_1_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_2_0", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_FUNC_2_0_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_0", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_0_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_0_GETS", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_1", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_1_ARGLIST", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_1_ARGLIST_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_1_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_2", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_2_ARGLIST", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_2_ARGLIST_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_2_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_2_SIZE", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_2_SIZE_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_3", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_3_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_3_SIZE", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_3_SIZE_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_4", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_0_4_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_1_1", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_1_1_EX", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_2_0", null },
                { "__DEFINE_CPP_OVERLOAD_STANDARD_NFUNC_2_0_EX", null },
                { "__deref", null },
                { "__deref_bcount", null },
                { "__deref_bcount_opt", null },
                { "__deref_ecount", null },
                { "__deref_ecount_opt", null },
                { "__deref_inout", null },
                { "__deref_inout_bcount", null },
                { "__deref_inout_bcount_full", null },
                { "__deref_inout_bcount_full_opt", null },
                { "__deref_inout_bcount_nz", null },
                { "__deref_inout_bcount_nz_opt", null },
                { "__deref_inout_bcount_opt", null },
                { "__deref_inout_bcount_part", null },
                { "__deref_inout_bcount_part_opt", null },
                { "__deref_inout_bcount_z", null },
                { "__deref_inout_bcount_z_opt", null },
                { "__deref_inout_ecount", null },
                { "__deref_inout_ecount_full", null },
                { "__deref_inout_ecount_full_opt", null },
                { "__deref_inout_ecount_nz", null },
                { "__deref_inout_ecount_nz_opt", null },
                { "__deref_inout_ecount_opt", null },
                { "__deref_inout_ecount_part", null },
                { "__deref_inout_ecount_part_opt", null },
                { "__deref_inout_ecount_z", null },
                { "__deref_inout_ecount_z_opt", null },
                { "__deref_inout_nz", null },
                { "__deref_inout_nz_opt", null },
                { "__deref_inout_opt", null },
                { "__deref_inout_z", null },
                { "__deref_inout_z_opt", null },
                { "__deref_opt_bcount", null },
                { "__deref_opt_bcount_opt", null },
                { "__deref_opt_ecount", null },
                { "__deref_opt_ecount_opt", null },
                { "__deref_opt_inout", null },
                { "__deref_opt_inout_bcount", null },
                { "__deref_opt_inout_bcount_full", null },
                { "__deref_opt_inout_bcount_full_opt", null },
                { "__deref_opt_inout_bcount_nz", null },
                { "__deref_opt_inout_bcount_nz_opt", null },
                { "__deref_opt_inout_bcount_opt", null },
                { "__deref_opt_inout_bcount_part", null },
                { "__deref_opt_inout_bcount_part_opt", null },
                { "__deref_opt_inout_bcount_z", null },
                { "__deref_opt_inout_bcount_z_opt", null },
                { "__deref_opt_inout_ecount", null },
                { "__deref_opt_inout_ecount_full", null },
                { "__deref_opt_inout_ecount_full_opt", null },
                { "__deref_opt_inout_ecount_nz", null },
                { "__deref_opt_inout_ecount_nz_opt", null },
                { "__deref_opt_inout_ecount_opt", null },
                { "__deref_opt_inout_ecount_part", null },
                { "__deref_opt_inout_ecount_part_opt", null },
                { "__deref_opt_inout_ecount_z", null },
                { "__deref_opt_inout_ecount_z_opt", null },
                { "__deref_opt_inout_nz", null },
                { "__deref_opt_inout_nz_opt", null },
                { "__deref_opt_inout_opt", null },
                { "__deref_opt_inout_z", null },
                { "__deref_opt_inout_z_opt", null },
                { "__deref_opt_out", null },
                { "__deref_opt_out_bcount", null },
                { "__deref_opt_out_bcount_full", null },
                { "__deref_opt_out_bcount_full_opt", null },
                { "__deref_opt_out_bcount_nz_opt", null },
                { "__deref_opt_out_bcount_opt", null },
                { "__deref_opt_out_bcount_part", null },
                { "__deref_opt_out_bcount_part_opt", null },
                { "__deref_opt_out_bcount_z_opt", null },
                { "__deref_opt_out_ecount", null },
                { "__deref_opt_out_ecount_full", null },
                { "__deref_opt_out_ecount_full_opt", null },
                { "__deref_opt_out_ecount_nz_opt", null },
                { "__deref_opt_out_ecount_opt", null },
                { "__deref_opt_out_ecount_part", null },
                { "__deref_opt_out_ecount_part_opt", null },
                { "__deref_opt_out_ecount_z_opt", null },
                { "__deref_opt_out_nz_opt", null },
                { "__deref_opt_out_opt", null },
                { "__deref_opt_out_z", null },
                { "__deref_opt_out_z_opt", null },
                { "__deref_out", null },
                { "__deref_out_bcount", null },
                { "__deref_out_bcount_full", null },
                { "__deref_out_bcount_full_opt", null },
                { "__deref_out_bcount_nz", null },
                { "__deref_out_bcount_nz_opt", null },
                { "__deref_out_bcount_opt", null },
                { "__deref_out_bcount_part", null },
                { "__deref_out_bcount_part_opt", null },
                { "__deref_out_bcount_z", null },
                { "__deref_out_bcount_z_opt", null },
                { "__deref_out_ecount", null },
                { "__deref_out_ecount_full", null },
                { "__deref_out_ecount_full_opt", null },
                { "__deref_out_ecount_nz", null },
                { "__deref_out_ecount_nz_opt", null },
                { "__deref_out_ecount_opt", null },
                { "__deref_out_ecount_part", null },
                { "__deref_out_ecount_part_opt", null },
                { "__deref_out_ecount_z", null },
                { "__deref_out_ecount_z_opt", null },
                { "__deref_out_nz", null },
                { "__deref_out_nz_opt", null },
                { "__deref_out_opt", null },
                { "__deref_out_z", null },
                { "__deref_out_z_opt", null },
                { "__ecount", null },
                { "__ecount_opt", null },
                { "__elem_readableTo", null },
                { "__elem_writableTo", null },
                { "__EMPTY_DECLSPEC", null },
                { "__exceptthat", null },
                { "__execeptthat", null },
                { "__fallthrough", null },
                { "__format_string", null },
                { "__GOT_SECURE_LIB__", null },
                { "__GXX_RTTI", null },
                { "__has_attribute", null },
                { "__has_declspec_attribute", null },
                { "__has_cpp_attribute", null },
                { "__has_builtin", null },
                { "__has_extension", null },
                { "__has_feature", null },
                { "__has_warning", null },
                { "__i386", null },
                { "__i386__", null },
                { "__in", null },
                { "__in_bcount", null },
                { "__in_bcount_nz", null },
                { "__in_bcount_nz_opt", null },
                { "__in_bcount_opt", null },
                { "__in_bcount_z", null },
                { "__in_bcount_z_opt", null },
                { "__in_ecount", null },
                { "__in_ecount_nz", null },
                { "__in_ecount_nz_opt", null },
                { "__in_ecount_opt", null },
                { "__in_ecount_z", null },
                { "__in_ecount_z_opt", null },
                { "__in_nz", null },
                { "__in_nz_opt", null },
                { "__in_opt", null },
                { "__in_z", null },
                { "__in_z_opt", null },
                { "__inner_blocksOn", null },
                { "__inner_callback", null },
                { "__inner_checkReturn", null },
                { "__inner_control_entrypoint", null },
                { "__inner_data_entrypoint", null },
                { "__inner_fallthrough", null },
                { "__inner_fallthrough_dec", null },
                { "__inner_override", null },
                { "__inner_success", null },
                { "__inner_typefix", null },
                { "__inout", null },
                { "__inout_bcount", null },
                { "__inout_bcount_full", null },
                { "__inout_bcount_full_opt", null },
                { "__inout_bcount_nz", null },
                { "__inout_bcount_nz_opt", null },
                { "__inout_bcount_opt", null },
                { "__inout_bcount_part", null },
                { "__inout_bcount_part_opt", null },
                { "__inout_bcount_z", null },
                { "__inout_bcount_z_opt", null },
                { "__inout_ecount", null },
                { "__inout_ecount_full", null },
                { "__inout_ecount_full_opt", null },
                { "__inout_ecount_nz", null },
                { "__inout_ecount_nz_opt", null },
                { "__inout_ecount_opt", null },
                { "__inout_ecount_part", null },
                { "__inout_ecount_part_opt", null },
                { "__inout_ecount_z", null },
                { "__inout_ecount_z_opt", null },
                { "__inout_nz", null },
                { "__inout_nz_opt", null },
                { "__inout_opt", null },
                { "__inout_z", null },
                { "__inout_z_opt", null },
                { "__INT64_C_SUFFIX__", null },
                { "__INTMAX_WIDTH__", null },
                { "__INTPTR_WIDTH__", null },
                { "__isascii", null },
                { "__iscsym", null },
                { "__iscsymf", null },
                { "__iswcsym", null },
                { "__iswcsymf", null },
                { "__LITTLE_ENDIAN__", null },
                { "__llvm__", null },
                { "__maybenull", null },
                { "__maybereadonly", null },
                { "__maybevalid", null },
                { "__MMX__", null },
                { "__NO_MATH_INLINES", null },
                { "__nothrow", null },
                { "__notnull", null },
                { "__notreadonly", null },
                { "__notvalid", null },
                { "__null", null },
                { "__nullnullterminated", null },
                { "__nullterminated", null },
                { "__out", null },
                { "__out_bcount", null },
                { "__out_bcount_full", null },
                { "__out_bcount_full_opt", null },
                { "__out_bcount_full_z", null },
                { "__out_bcount_full_z_opt", null },
                { "__out_bcount_nz", null },
                { "__out_bcount_nz_opt", null },
                { "__out_bcount_opt", null },
                { "__out_bcount_part", null },
                { "__out_bcount_part_opt", null },
                { "__out_bcount_part_z", null },
                { "__out_bcount_part_z_opt", null },
                { "__out_bcount_z", null },
                { "__out_bcount_z_opt", null },
                { "__out_ecount", null },
                { "__out_ecount_full", null },
                { "__out_ecount_full_opt", null },
                { "__out_ecount_full_z", null },
                { "__out_ecount_full_z_opt", null },
                { "__out_ecount_nz", null },
                { "__out_ecount_nz_opt", null },
                { "__out_ecount_opt", null },
                { "__out_ecount_part", null },
                { "__out_ecount_part_opt", null },
                { "__out_ecount_part_z", null },
                { "__out_ecount_part_z_opt", null },
                { "__out_ecount_z", null },
                { "__out_ecount_z_opt", null },
                { "__out_nz", null },
                { "__out_nz_opt", null },
                { "__out_opt", null },
                { "__out_z", null },
                { "__out_z_opt", null },
                { "__override", null },
                { "__PCTYPE_FUNC", null },
                { "__pentium4", null },
                { "__pentium4__", null },
                { "__POINTER_WIDTH__", null },
                { "__post", null },
                { "__postcond", null },
                { "__pragma", null },
                { "__pre", null },
                { "__precond", null },
                { "__PTRDIFF_WIDTH__", null },
                { "__readableTo", null },
                { "__readonly", null },
                { "__refparam", null },
                { "__reserved", null },
                { "__RETURN_POLICY_DST", null },
                { "__RETURN_POLICY_SAME", null },
                { "__RETURN_POLICY_VOID", null },
                { "__SIG_ATOMIC_WIDTH__", null },
                { "__SIZE_WIDTH__", null },
                { "__specstrings", null },
                { "__SSE2__", null },
                { "__SSE2_MATH__", null },
                { "__SSE__", null },
                { "__SSE_MATH__", null },
                { "__STDC_SECURE_LIB__", null },
                { "__STDC_WANT_SECURE_LIB__", null },
                { "__success", null },
                { "__toascii", null },
                { "__tune_pentium4__", null },
                { "__typefix", null },
                { "__valid", null },
                { "__WCHAR_WIDTH__", null },
                { "__WINT_WIDTH__", null },
                { "__writableTo", null },
                { "_ADDRESSOF", null },
                { "_AGLOBAL", null },
                { "_ALPHA", null },
                { "_APALIGN", null },
                { "_ARGMAX", null },
                { "_BLANK", null },
                { "_Check_return_", null },
                { "_Check_return_impl_", null },
                { "_Check_return_opt_", null },
                { "_Check_return_wat_", null },
                { "_chvalidchk_l", null },
                { "_CONST_RETURN", null },
                { "_CONTROL", null },
                { "_CRT_ALIGN", null },
                { "_CRT_APPEND", null },
                { "_CRT_CTYPEDATA_DEFINED", null },
                { "_CRT_DEPRECATE_TEXT", null },
                { "_CRT_INSECURE_DEPRECATE", null },
                { "_CRT_INSECURE_DEPRECATE_GLOBALS", null },
                { "_CRT_INSECURE_DEPRECATE_MEMORY", null },
                { "_CRT_JIT_INTRINSIC", null },
                { "_CRT_MANAGED_HEAP_DEPRECATE", null },
                { "_CRT_MEMORY_DEFINED", null },
                { "_CRT_NONSTDC_DEPRECATE", null },
                { "_CRT_OBSOLETE", null },
                { "_CRT_PACKING", null },
                { "_CRT_SECURE_CPP_OVERLOAD_SECURE_NAMES", null },
                { "_CRT_SECURE_CPP_OVERLOAD_STANDARD_NAMES", null },
                { "_CRT_SECURE_CPP_OVERLOAD_STANDARD_NAMES_COUNT", null },
                { "_CRT_STRINGIZE", null },
                { "_CRT_UNUSED", null },
                { "_crt_va_arg", null },
                { "_crt_va_end", null },
                { "_crt_va_start", null },
                { "_CRT_WCTYPEDATA_DEFINED", null },
                { "_CRT_WIDE", null },
                { "_CRTIMP", null },
                { "_CRTIMP2", null },
                { "_CRTIMP_ALTERNATIVE", null },
                { "_CRTIMP_NOIA64", null },
                { "_CRTIMP_PURE", null },
                { "_CRTNOALIAS", null },
                { "_CRTRESTRICT", null },
                { "_CTYPE_DEFINED", null },
                { "_Deref2_post1_impl_", null },
                { "_Deref2_pre1_impl_", null },
                { "_Deref2_pre_readonly_", null },
                { "_Deref2_ret1_impl_", null },
                { "_Deref_in_bound_", null },
                { "_Deref_in_bound_impl_", null },
                { "_Deref_in_range_", null },
                { "_Deref_in_range_impl_", null },
                { "_Deref_inout_bound_", null },
                { "_Deref_inout_z_", null },
                { "_Deref_inout_z_bytecap_c_", null },
                { "_Deref_inout_z_cap_c_", null },
                { "_Deref_opt_out_", null },
                { "_Deref_opt_out_opt_", null },
                { "_Deref_opt_out_opt_z_", null },
                { "_Deref_opt_out_z_", null },
                { "_Deref_out_", null },
                { "_Deref_out_bound_", null },
                { "_Deref_out_bound_impl_", null },
                { "_Deref_out_opt_", null },
                { "_Deref_out_opt_z_", null },
                { "_Deref_out_range_", null },
                { "_Deref_out_range_impl_", null },
                { "_Deref_out_z_", null },
                { "_Deref_out_z_bytecap_c_", null },
                { "_Deref_out_z_cap_c_", null },
                { "_Deref_post1_impl_", null },
                { "_Deref_post2_impl_", null },
                { "_Deref_post3_impl_", null },
                { "_Deref_post_bytecap_", null },
                { "_Deref_post_bytecap_c_", null },
                { "_Deref_post_bytecap_x_", null },
                { "_Deref_post_bytecount_", null },
                { "_Deref_post_bytecount_c_", null },
                { "_Deref_post_bytecount_x_", null },
                { "_Deref_post_cap_", null },
                { "_Deref_post_cap_c_", null },
                { "_Deref_post_cap_x_", null },
                { "_Deref_post_count_", null },
                { "_Deref_post_count_c_", null },
                { "_Deref_post_count_x_", null },
                { "_Deref_post_maybenull_", null },
                { "_Deref_post_notnull_", null },
                { "_Deref_post_null_", null },
                { "_Deref_post_opt_bytecap_", null },
                { "_Deref_post_opt_bytecap_c_", null },
                { "_Deref_post_opt_bytecap_x_", null },
                { "_Deref_post_opt_bytecount_", null },
                { "_Deref_post_opt_bytecount_c_", null },
                { "_Deref_post_opt_bytecount_x_", null },
                { "_Deref_post_opt_cap_", null },
                { "_Deref_post_opt_cap_c_", null },
                { "_Deref_post_opt_cap_x_", null },
                { "_Deref_post_opt_count_", null },
                { "_Deref_post_opt_count_c_", null },
                { "_Deref_post_opt_count_x_", null },
                { "_Deref_post_opt_valid_", null },
                { "_Deref_post_opt_valid_bytecap_", null },
                { "_Deref_post_opt_valid_bytecap_c_", null },
                { "_Deref_post_opt_valid_bytecap_x_", null },
                { "_Deref_post_opt_valid_cap_", null },
                { "_Deref_post_opt_valid_cap_c_", null },
                { "_Deref_post_opt_valid_cap_x_", null },
                { "_Deref_post_opt_z_", null },
                { "_Deref_post_opt_z_bytecap_", null },
                { "_Deref_post_opt_z_bytecap_c_", null },
                { "_Deref_post_opt_z_bytecap_x_", null },
                { "_Deref_post_opt_z_cap_", null },
                { "_Deref_post_opt_z_cap_c_", null },
                { "_Deref_post_opt_z_cap_x_", null },
                { "_Deref_post_valid_", null },
                { "_Deref_post_valid_bytecap_", null },
                { "_Deref_post_valid_bytecap_c_", null },
                { "_Deref_post_valid_bytecap_x_", null },
                { "_Deref_post_valid_cap_", null },
                { "_Deref_post_valid_cap_c_", null },
                { "_Deref_post_valid_cap_x_", null },
                { "_Deref_post_z_", null },
                { "_Deref_post_z_bytecap_", null },
                { "_Deref_post_z_bytecap_c_", null },
                { "_Deref_post_z_bytecap_x_", null },
                { "_Deref_post_z_cap_", null },
                { "_Deref_post_z_cap_c_", null },
                { "_Deref_post_z_cap_x_", null },
                { "_Deref_pre1_impl_", null },
                { "_Deref_pre2_impl_", null },
                { "_Deref_pre3_impl_", null },
                { "_Deref_pre_bytecap_", null },
                { "_Deref_pre_bytecap_c_", null },
                { "_Deref_pre_bytecap_x_", null },
                { "_Deref_pre_bytecount_", null },
                { "_Deref_pre_bytecount_c_", null },
                { "_Deref_pre_bytecount_x_", null },
                { "_Deref_pre_cap_", null },
                { "_Deref_pre_cap_c_", null },
                { "_Deref_pre_cap_x_", null },
                { "_Deref_pre_count_", null },
                { "_Deref_pre_count_c_", null },
                { "_Deref_pre_count_x_", null },
                { "_Deref_pre_invalid_", null },
                { "_Deref_pre_maybenull_", null },
                { "_Deref_pre_notnull_", null },
                { "_Deref_pre_null_", null },
                { "_Deref_pre_opt_bytecap_", null },
                { "_Deref_pre_opt_bytecap_c_", null },
                { "_Deref_pre_opt_bytecap_x_", null },
                { "_Deref_pre_opt_bytecount_", null },
                { "_Deref_pre_opt_bytecount_c_", null },
                { "_Deref_pre_opt_bytecount_x_", null },
                { "_Deref_pre_opt_cap_", null },
                { "_Deref_pre_opt_cap_c_", null },
                { "_Deref_pre_opt_cap_x_", null },
                { "_Deref_pre_opt_count_", null },
                { "_Deref_pre_opt_count_c_", null },
                { "_Deref_pre_opt_count_x_", null },
                { "_Deref_pre_opt_valid_", null },
                { "_Deref_pre_opt_valid_bytecap_", null },
                { "_Deref_pre_opt_valid_bytecap_c_", null },
                { "_Deref_pre_opt_valid_bytecap_x_", null },
                { "_Deref_pre_opt_valid_cap_", null },
                { "_Deref_pre_opt_valid_cap_c_", null },
                { "_Deref_pre_opt_valid_cap_x_", null },
                { "_Deref_pre_opt_z_", null },
                { "_Deref_pre_opt_z_bytecap_", null },
                { "_Deref_pre_opt_z_bytecap_c_", null },
                { "_Deref_pre_opt_z_bytecap_x_", null },
                { "_Deref_pre_opt_z_cap_", null },
                { "_Deref_pre_opt_z_cap_c_", null },
                { "_Deref_pre_opt_z_cap_x_", null },
                { "_Deref_pre_readonly_", null },
                { "_Deref_pre_valid_", null },
                { "_Deref_pre_valid_bytecap_", null },
                { "_Deref_pre_valid_bytecap_c_", null },
                { "_Deref_pre_valid_bytecap_x_", null },
                { "_Deref_pre_valid_cap_", null },
                { "_Deref_pre_valid_cap_c_", null },
                { "_Deref_pre_valid_cap_x_", null },
                { "_Deref_pre_writeonly_", null },
                { "_Deref_pre_z_", null },
                { "_Deref_pre_z_bytecap_", null },
                { "_Deref_pre_z_bytecap_c_", null },
                { "_Deref_pre_z_bytecap_x_", null },
                { "_Deref_pre_z_cap_", null },
                { "_Deref_pre_z_cap_c_", null },
                { "_Deref_pre_z_cap_x_", null },
                { "_Deref_prepost_bytecap_", null },
                { "_Deref_prepost_bytecap_x_", null },
                { "_Deref_prepost_bytecount_", null },
                { "_Deref_prepost_bytecount_x_", null },
                { "_Deref_prepost_cap_", null },
                { "_Deref_prepost_cap_x_", null },
                { "_Deref_prepost_count_", null },
                { "_Deref_prepost_count_x_", null },
                { "_Deref_prepost_opt_bytecap_", null },
                { "_Deref_prepost_opt_bytecap_x_", null },
                { "_Deref_prepost_opt_bytecount_", null },
                { "_Deref_prepost_opt_bytecount_x_", null },
                { "_Deref_prepost_opt_cap_", null },
                { "_Deref_prepost_opt_cap_x_", null },
                { "_Deref_prepost_opt_count_", null },
                { "_Deref_prepost_opt_count_x_", null },
                { "_Deref_prepost_opt_valid_", null },
                { "_Deref_prepost_opt_valid_bytecap_", null },
                { "_Deref_prepost_opt_valid_bytecap_x_", null },
                { "_Deref_prepost_opt_valid_cap_", null },
                { "_Deref_prepost_opt_valid_cap_x_", null },
                { "_Deref_prepost_opt_z_", null },
                { "_Deref_prepost_opt_z_bytecap_", null },
                { "_Deref_prepost_opt_z_cap_", null },
                { "_Deref_prepost_valid_", null },
                { "_Deref_prepost_valid_bytecap_", null },
                { "_Deref_prepost_valid_bytecap_x_", null },
                { "_Deref_prepost_valid_cap_", null },
                { "_Deref_prepost_valid_cap_x_", null },
                { "_Deref_prepost_z_", null },
                { "_Deref_prepost_z_bytecap_", null },
                { "_Deref_prepost_z_cap_", null },
                { "_Deref_ret1_impl_", null },
                { "_Deref_ret2_impl_", null },
                { "_Deref_ret3_impl_", null },
                { "_Deref_ret_bound_", null },
                { "_Deref_ret_bound_impl_", null },
                { "_Deref_ret_opt_z_", null },
                { "_Deref_ret_range_", null },
                { "_Deref_ret_range_impl_", null },
                { "_Deref_ret_z_", null },
                { "_DIGIT", null },
                { "_ERRCODE_DEFINED", null },
                { "_HEX", null },
                { "_I16_MAX", null },
                { "_I16_MIN", null },
                { "_I32_MAX", null },
                { "_I32_MIN", null },
                { "_I64_MAX", null },
                { "_I64_MIN", null },
                { "_I8_MAX", null },
                { "_I8_MIN", null },
                { "_Imaginary", null },
                { "_In_", null },
                { "_In_bound_", null },
                { "_In_bound_impl_", null },
                { "_In_bytecount_", null },
                { "_In_bytecount_c_", null },
                { "_In_bytecount_x_", null },
                { "_In_count_", null },
                { "_In_count_c_", null },
                { "_In_count_x_", null },
                { "_In_opt_", null },
                { "_In_opt_bytecount_", null },
                { "_In_opt_bytecount_c_", null },
                { "_In_opt_bytecount_x_", null },
                { "_In_opt_count_", null },
                { "_In_opt_count_c_", null },
                { "_In_opt_count_x_", null },
                { "_In_opt_ptrdiff_count_", null },
                { "_In_opt_z_", null },
                { "_In_opt_z_bytecount_", null },
                { "_In_opt_z_bytecount_c_", null },
                { "_In_opt_z_count_", null },
                { "_In_opt_z_count_c_", null },
                { "_In_ptrdiff_count_", null },
                { "_In_range_", null },
                { "_In_range_impl_", null },
                { "_In_z_", null },
                { "_In_z_bytecount_", null },
                { "_In_z_bytecount_c_", null },
                { "_In_z_count_", null },
                { "_In_z_count_c_", null },
                { "_INC_CRTDEFS", null },
                { "_INC_CTYPE", null },
                { "_INC_LIMITS", null },
                { "_INC_STRING", null },
                { "_INC_VADEFS", null },
                { "_Inout_", null },
                { "_Inout_bytecap_", null },
                { "_Inout_bytecap_c_", null },
                { "_Inout_bytecap_x_", null },
                { "_Inout_bytecount_", null },
                { "_Inout_bytecount_c_", null },
                { "_Inout_bytecount_x_", null },
                { "_Inout_cap_", null },
                { "_Inout_cap_c_", null },
                { "_Inout_cap_x_", null },
                { "_Inout_count_", null },
                { "_Inout_count_c_", null },
                { "_Inout_count_x_", null },
                { "_Inout_opt_", null },
                { "_Inout_opt_bytecap_", null },
                { "_Inout_opt_bytecap_c_", null },
                { "_Inout_opt_bytecap_x_", null },
                { "_Inout_opt_bytecount_", null },
                { "_Inout_opt_bytecount_c_", null },
                { "_Inout_opt_bytecount_x_", null },
                { "_Inout_opt_cap_", null },
                { "_Inout_opt_cap_c_", null },
                { "_Inout_opt_cap_x_", null },
                { "_Inout_opt_count_", null },
                { "_Inout_opt_count_c_", null },
                { "_Inout_opt_count_x_", null },
                { "_Inout_opt_ptrdiff_count_", null },
                { "_Inout_opt_z_", null },
                { "_Inout_opt_z_bytecap_", null },
                { "_Inout_opt_z_bytecap_c_", null },
                { "_Inout_opt_z_bytecap_x_", null },
                { "_Inout_opt_z_bytecount_", null },
                { "_Inout_opt_z_bytecount_c_", null },
                { "_Inout_opt_z_cap_", null },
                { "_Inout_opt_z_cap_c_", null },
                { "_Inout_opt_z_cap_x_", null },
                { "_Inout_opt_z_count_", null },
                { "_Inout_opt_z_count_c_", null },
                { "_Inout_ptrdiff_count_", null },
                { "_Inout_z_", null },
                { "_Inout_z_bytecap_", null },
                { "_Inout_z_bytecap_c_", null },
                { "_Inout_z_bytecap_x_", null },
                { "_Inout_z_bytecount_", null },
                { "_Inout_z_bytecount_c_", null },
                { "_Inout_z_cap_", null },
                { "_Inout_z_cap_c_", null },
                { "_Inout_z_cap_x_", null },
                { "_Inout_z_count_", null },
                { "_Inout_z_count_c_", null },
                { "_INTEGRAL_MAX_BITS", null },
                { "_INTPTR_T_DEFINED", null },
                { "_INTSIZEOF", null },
                { "_isalnum_l", null },
                { "_isalpha_l", null },
                { "_ischartype_l", null },
                { "_iscntrl_l", null },
                { "_iscsym_l", null },
                { "_iscsymf_l", null },
                { "_isdigit_l", null },
                { "_isgraph_l", null },
                { "_islower_l", null },
                { "_isprint_l", null },
                { "_ispunct_l", null },
                { "_isspace_l", null },
                { "_isupper_l", null },
                { "_iswalnum_l", null },
                { "_iswalpha_l", null },
                { "_iswcntrl_l", null },
                { "_iswcsym_l", null },
                { "_iswcsymf_l", null },
                { "_iswdigit_l", null },
                { "_iswgraph_l", null },
                { "_iswlower_l", null },
                { "_iswprint_l", null },
                { "_iswpunct_l", null },
                { "_iswspace_l", null },
                { "_iswupper_l", null },
                { "_iswxdigit_l", null },
                { "_isxdigit_l", null },
                { "_LEADBYTE", null },
                { "_locale_t", null },
                { "_locale_tstruct", null },
                { "_LOWER", null },
                { "_M_IX86", null },
                { "_M_IX86_FP", null },
                { "_MCRTIMP", null },
                { "_MRTIMP", null },
                { "_MRTIMP2", null },
                { "_MSC_EXTENSIONS", null },
                { "_MSC_VER", null },
                { "_NLSCMP_DEFINED", null },
                { "_NLSCMPERROR", null },
                { "_Out_", null },
                { "_Out_bound_", null },
                { "_Out_bound_impl_", null },
                { "_Out_bytecap_", null },
                { "_Out_bytecap_c_", null },
                { "_Out_bytecap_post_bytecount_", null },
                { "_Out_bytecap_x_", null },
                { "_Out_bytecapcount_", null },
                { "_Out_bytecapcount_x_", null },
                { "_Out_cap_", null },
                { "_Out_cap_c_", null },
                { "_Out_cap_m_", null },
                { "_Out_cap_post_count_", null },
                { "_Out_cap_x_", null },
                { "_Out_capcount_", null },
                { "_Out_capcount_x_", null },
                { "_Out_opt_", null },
                { "_Out_opt_bytecap_", null },
                { "_Out_opt_bytecap_c_", null },
                { "_Out_opt_bytecap_post_bytecount_", null },
                { "_Out_opt_bytecap_x_", null },
                { "_Out_opt_bytecapcount_", null },
                { "_Out_opt_bytecapcount_x_", null },
                { "_Out_opt_cap_", null },
                { "_Out_opt_cap_c_", null },
                { "_Out_opt_cap_m_", null },
                { "_Out_opt_cap_post_count_", null },
                { "_Out_opt_cap_x_", null },
                { "_Out_opt_capcount_", null },
                { "_Out_opt_capcount_x_", null },
                { "_Out_opt_ptrdiff_cap_", null },
                { "_Out_opt_z_bytecap_", null },
                { "_Out_opt_z_bytecap_c_", null },
                { "_Out_opt_z_bytecap_post_bytecount_", null },
                { "_Out_opt_z_bytecap_x_", null },
                { "_Out_opt_z_bytecapcount_", null },
                { "_Out_opt_z_cap_", null },
                { "_Out_opt_z_cap_c_", null },
                { "_Out_opt_z_cap_m_", null },
                { "_Out_opt_z_cap_post_count_", null },
                { "_Out_opt_z_cap_x_", null },
                { "_Out_opt_z_capcount_", null },
                { "_Out_ptrdiff_cap_", null },
                { "_Out_range_", null },
                { "_Out_range_impl_", null },
                { "_Out_z_bytecap_", null },
                { "_Out_z_bytecap_c_", null },
                { "_Out_z_bytecap_post_bytecount_", null },
                { "_Out_z_bytecap_x_", null },
                { "_Out_z_bytecapcount_", null },
                { "_Out_z_cap_", null },
                { "_Out_z_cap_c_", null },
                { "_Out_z_cap_m_", null },
                { "_Out_z_cap_post_count_", null },
                { "_Out_z_cap_x_", null },
                { "_Out_z_capcount_", null },
                { "_PGLOBAL", null },
                { "_Post1_impl_", null },
                { "_Post2_impl_", null },
                { "_Post3_impl_", null },
                { "_Post_bytecap_", null },
                { "_Post_bytecount_", null },
                { "_Post_bytecount_c_", null },
                { "_Post_bytecount_x_", null },
                { "_Post_cap_", null },
                { "_Post_count_", null },
                { "_Post_count_c_", null },
                { "_Post_count_x_", null },
                { "_Post_invalid_", null },
                { "_Post_maybez_", null },
                { "_Post_notnull_", null },
                { "_Post_valid_", null },
                { "_Post_z_", null },
                { "_Post_z_bytecount_", null },
                { "_Post_z_bytecount_c_", null },
                { "_Post_z_bytecount_x_", null },
                { "_Post_z_count_", null },
                { "_Post_z_count_c_", null },
                { "_Post_z_count_x_", null },
                { "_Pre2_impl_", null },
                { "_Pre3_impl_", null },
                { "_Pre_bytecap_", null },
                { "_Pre_bytecap_c_", null },
                { "_Pre_bytecap_x_", null },
                { "_Pre_bytecount_", null },
                { "_Pre_bytecount_c_", null },
                { "_Pre_bytecount_x_", null },
                { "_Pre_cap_", null },
                { "_Pre_cap_c_", null },
                { "_Pre_cap_for_", null },
                { "_Pre_cap_m_", null },
                { "_Pre_cap_x_", null },
                { "_Pre_count_", null },
                { "_Pre_count_c_", null },
                { "_Pre_count_x_", null },
                { "_Pre_invalid_", null },
                { "_Pre_maybenull_", null },
                { "_Pre_notnull_", null },
                { "_Pre_null_", null },
                { "_Pre_opt_bytecap_", null },
                { "_Pre_opt_bytecap_c_", null },
                { "_Pre_opt_bytecap_x_", null },
                { "_Pre_opt_bytecount_", null },
                { "_Pre_opt_bytecount_c_", null },
                { "_Pre_opt_bytecount_x_", null },
                { "_Pre_opt_cap_", null },
                { "_Pre_opt_cap_c_", null },
                { "_Pre_opt_cap_for_", null },
                { "_Pre_opt_cap_m_", null },
                { "_Pre_opt_cap_x_", null },
                { "_Pre_opt_count_", null },
                { "_Pre_opt_count_c_", null },
                { "_Pre_opt_count_x_", null },
                { "_Pre_opt_ptrdiff_cap_", null },
                { "_Pre_opt_ptrdiff_count_", null },
                { "_Pre_opt_valid_", null },
                { "_Pre_opt_valid_bytecap_", null },
                { "_Pre_opt_valid_bytecap_c_", null },
                { "_Pre_opt_valid_bytecap_x_", null },
                { "_Pre_opt_valid_cap_", null },
                { "_Pre_opt_valid_cap_c_", null },
                { "_Pre_opt_valid_cap_x_", null },
                { "_Pre_opt_z_", null },
                { "_Pre_opt_z_bytecap_", null },
                { "_Pre_opt_z_bytecap_c_", null },
                { "_Pre_opt_z_bytecap_x_", null },
                { "_Pre_opt_z_cap_", null },
                { "_Pre_opt_z_cap_c_", null },
                { "_Pre_opt_z_cap_x_", null },
                { "_Pre_ptrdiff_cap_", null },
                { "_Pre_ptrdiff_count_", null },
                { "_Pre_readonly_", null },
                { "_Pre_valid_", null },
                { "_Pre_valid_bytecap_", null },
                { "_Pre_valid_bytecap_c_", null },
                { "_Pre_valid_bytecap_x_", null },
                { "_Pre_valid_cap_", null },
                { "_Pre_valid_cap_c_", null },
                { "_Pre_valid_cap_x_", null },
                { "_Pre_writeonly_", null },
                { "_Pre_z_", null },
                { "_Pre_z_bytecap_", null },
                { "_Pre_z_bytecap_c_", null },
                { "_Pre_z_bytecap_x_", null },
                { "_Pre_z_cap_", null },
                { "_Pre_z_cap_c_", null },
                { "_Pre_z_cap_x_", null },
                { "_Prepost_bytecount_", null },
                { "_Prepost_bytecount_c_", null },
                { "_Prepost_bytecount_x_", null },
                { "_Prepost_count_", null },
                { "_Prepost_count_c_", null },
                { "_Prepost_count_x_", null },
                { "_Prepost_opt_bytecount_", null },
                { "_Prepost_opt_bytecount_c_", null },
                { "_Prepost_opt_bytecount_x_", null },
                { "_Prepost_opt_count_", null },
                { "_Prepost_opt_count_c_", null },
                { "_Prepost_opt_count_x_", null },
                { "_Prepost_opt_valid_", null },
                { "_Prepost_opt_z_", null },
                { "_Prepost_valid_", null },
                { "_Prepost_z_", null },
                { "_Printf_format_string_", null },
                { "_Printf_format_string_impl_", null },
                { "_PTRDIFF_T_DEFINED", null },
                { "_PUNCT", null },
                { "_Ret2_impl_", null },
                { "_Ret3_impl_", null },
                { "_Ret_", null },
                { "_Ret_bound_", null },
                { "_Ret_bound_impl_", null },
                { "_Ret_bytecap_", null },
                { "_Ret_bytecap_c_", null },
                { "_Ret_bytecap_x_", null },
                { "_Ret_bytecount_", null },
                { "_Ret_bytecount_c_", null },
                { "_Ret_bytecount_x_", null },
                { "_Ret_cap_", null },
                { "_Ret_cap_c_", null },
                { "_Ret_cap_x_", null },
                { "_Ret_count_", null },
                { "_Ret_count_c_", null },
                { "_Ret_count_x_", null },
                { "_Ret_maybenull_", null },
                { "_Ret_notnull_", null },
                { "_Ret_null_", null },
                { "_Ret_opt_", null },
                { "_Ret_opt_bytecap_", null },
                { "_Ret_opt_bytecap_c_", null },
                { "_Ret_opt_bytecap_x_", null },
                { "_Ret_opt_bytecount_", null },
                { "_Ret_opt_bytecount_c_", null },
                { "_Ret_opt_bytecount_x_", null },
                { "_Ret_opt_cap_", null },
                { "_Ret_opt_cap_c_", null },
                { "_Ret_opt_cap_x_", null },
                { "_Ret_opt_count_", null },
                { "_Ret_opt_count_c_", null },
                { "_Ret_opt_count_x_", null },
                { "_Ret_opt_valid_", null },
                { "_Ret_opt_z_", null },
                { "_Ret_opt_z_bytecap_", null },
                { "_Ret_opt_z_bytecount_", null },
                { "_Ret_opt_z_cap_", null },
                { "_Ret_opt_z_count_", null },
                { "_Ret_range_", null },
                { "_Ret_range_impl_", null },
                { "_Ret_valid_", null },
                { "_Ret_z_", null },
                { "_Ret_z_bytecap_", null },
                { "_Ret_z_bytecount_", null },
                { "_Ret_z_cap_", null },
                { "_Ret_z_count_", null },
                { "_RSIZE_T_DEFINED", null },
                { "_Scanf_format_string_", null },
                { "_Scanf_format_string_impl_", null },
                { "_Scanf_s_format_string_", null },
                { "_Scanf_s_format_string_impl_", null },
                { "_SECURECRT_FILL_BUFFER_PATTERN", null },
                { "_SLOTSIZEOF", null },
                { "_SPACE", null },
                { "_Pre1_impl_", null }
            };
        }
    }
}

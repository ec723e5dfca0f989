/*
 * Adds code folding, smart indentation and enhanced C editing support to a SyntaxEditor language:
 * completion lists, parameter info, inline diagnostics, greyed-out preprocessor regions and
 * semantic coloring. InitializeAdvancedFeatures must run first, because until it binds an editor
 * and finds a supporter, every enhanced path returns early. Typed keys flow from
 * OnSyntaxEditorKeyTyped into AutoIndent and UpdateMemberList. UpdateMemberList either reuses
 * cached completion results or requests new ones asynchronously, then hands them to
 * UpdateMemberListCallback, which filters them through CalculateCodeCompleteItems. Each semantic
 * parse queues a whole-document request whose completion runs PostParseUpdate on the UI thread,
 * which calls UpdateDiagnostics. UpdateDiagnostics refreshes the indicator layer, m_disabledRanges
 * and m_semanticHighlightStartOffsets, and GetHighlightingStyle reads the last two while painting
 * tokens.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security;
using System.Threading;

using ActiproSoftware.SyntaxEditor;

using NorleNo.Common.Base;
using NorleNo.Common.Editors.Properties;
using NorleNo.Framework;

using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;


namespace NorleNo.Common.Editors
{
    /// <summary>
    /// The class is its own ISemanticParserServiceProcessor, so the parse requests it queues call
    /// back into Process. Its per-editor state (completion cache, toggle filter, disabled ranges
    /// and semantic offsets) is replaced by asynchronous callbacks and read during painting and key
    /// handling.
    /// </summary>
    internal class CyCDynamicOutliningLanguage : CyDynamicOutliningLanguage, ISemanticParserServiceProcessor
    {
        /// <summary>
        /// These strings must match the key names the lexer gives its tokens, because every switch
        /// here compares IToken.Key against them. A mismatched key makes the related folding,
        /// indentation or completion rule silently do nothing.
        /// </summary>
        const string TOKEN_KEY_MULTILINE_COMMENT_START = "MultiLineCommentStartToken";
        const string TOKEN_KEY_MULTILINE_COMMENT_END = "MultiLineCommentEndToken";
        const string TOKEN_KEY_OPEN_CURLYBRACE = "OpenCurlyBraceToken";
        const string TOKEN_KEY_CLOSE_CURLYBRACE = "CloseCurlyBraceToken";
        const string TOKEN_KEY_OPEN_PARENTHESIS = "OpenParenthesisToken";
        const string TOKEN_KEY_CLOSE_PARENTHESIS = "CloseParenthesisToken";
        const string TOKEN_KEY_OPEN_SQUAREBRACE = "OpenSquareBraceToken";
        const string TOKEN_KEY_CLOSE_SQUAREBRACE = "CloseSquareBraceToken";
        const string TOKEN_KEY_PREPROCESSOR_IF_START = "IfPreProcessorDirectiveIfStartToken";
        const string TOKEN_KEY_PREPROCESSOR_IFDEF_START = "IfPreProcessorDirectiveIfDefStartToken";
        const string TOKEN_KEY_PREPROCESSOR_IFNDEF_START = "IfPreProcessorDirectiveIfNDefStartToken";
        const string TOKEN_KEY_PREPROCESSOR_ENDIF_START = "IfPreProcessorDirectiveEndIfStartToken";
        const string TOKEN_KEY_PREPROCESSOR_ELIF_START = "IfPreProcessorDirectiveElIfStartToken";
        const string TOKEN_KEY_PREPROCESSOR_ELSE_START = "IfPreProcessorDirectiveElseStartToken";
        const string TOKEN_KEY_PREPROCESSOR_DEFINE_START = "PreProcessorDirectiveDefineStartToken";
        const string TOKEN_KEY_PREPROCESSOR_END = "PreProcessorDirectiveEndToken";
        const string TOKEN_KEY_STRING_LITERAL = "StringDefaultToken";
        const string TOKEN_KEY_STRING_START = "StringStartToken";
        const string TOKEN_KEY_STRING_WORD = "StringWordToken";
        const string TOKEN_KEY_STRING_END = "StringEndToken";
        const string TOKEN_KEY_PUNCTUATION = "PunctuationToken";
        const string TOKEN_KEY_NATIVE_TYPE = "NativeTypeToken";
        const string TOKEN_KEY_WHITESPACE = "WhitespaceToken";
        const string TOKEN_KEY_IDENTIFIER = "IdentifierToken";
        /// <summary>
        /// This is the modulus used when Ctrl+Space cycles the filter. The switches on
        /// CyAutocompleteWindowFilter handle NO_FILTER, MACROS_ONLY and NON_MACROS_ONLY, and treat
        /// any other value as showing no items.
        /// </summary>
        const int NUM_AUTOCOMPLETE_WINDOW_FILTERS = 3;

        /// <summary>
        /// This stays null unless InitializeAdvancedFeatures finds a supporter for ".c" files.
        /// While it is null, IsEnhancedEditorEnabled is false and the completion, diagnostic and
        /// highlighting paths return early or fall back to the base behavior.
        /// </summary>
        private ICyEnhancedEditorSupport m_enhancedEditorSupport;

        /// <summary>
        /// This label is passed to the member list's CyShow call to name the active toggle filter.
        /// UpdateToggleLabeltext keeps its text current, and Dispose releases it.
        /// </summary>
        private Label m_toggleLabel;
        /// <summary>
        /// This is the cache key for m_lastClangPull: the document position the last completion
        /// request was made for. UpdateMemberList compares it by Line and Character.
        /// </summary>
        private DocumentPosition m_lastClangPullStartPosition = DocumentPosition.Empty;
        /// <summary>
        /// Holds the items last loaded into the member list. IsDifferent compares new items against
        /// it, so the list is cleared and refilled only when its contents actually change.
        /// </summary>
        private List<ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem> m_lastCodeCompletion =
            new List<ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem>();
        /// <summary>
        /// This is the Ctrl+Space filter. Only the constructor and the Ctrl+Space handler assign
        /// it, so it persists across openings of the list.
        /// </summary>
        private CyAutocompleteWindowFilter m_currentIntellipromptToggleFilter;
        /// <summary>
        /// Maps the zero-based document offset where a semantically highlighted token starts to its
        /// highlight type. UpdateSemanticHighlightRanges replaces the whole map, and
        /// GetHighlightingStyle looks up each token's first offset in it.
        /// </summary>
        private Dictionary<int, CySemanticHighlightType> m_semanticHighlightStartOffsets =
            new Dictionary<int, CySemanticHighlightType>();
        /// <summary>
        /// Holds the last completion results. Null forces a new asynchronous request; it becomes
        /// null after a failed request and whenever the member list closes.
        /// </summary>
        private CyCompletionResults m_lastClangPull;
        /// <summary>
        /// These are the ranges reported as skipped by the preprocessor, converted to document
        /// offsets. Tokens inside them are drawn with the "Disabled" style.
        /// </summary>
        private List<TextRange> m_disabledRanges = new List<TextRange>();

        /// <summary>
        /// Bound in InitializeAdvancedFeatures. It is null before that, which makes
        /// EnhancedEditorNoLongerValid report true.
        /// </summary>
        ActiproSoftware.SyntaxEditor.SyntaxEditor m_editor = null;
        WellaTo m_framework;
        CyCodeImageHelper m_imageHelper;

        /// <summary>
        /// The label is created here rather than lazily, so Dispose can always release it. The
        /// filter starts out showing all items.
        /// </summary>
        public CyCDynamicOutliningLanguage()
        {
            m_toggleLabel = new Label();
            m_currentIntellipromptToggleFilter = CyAutocompleteWindowFilter.NO_FILTER;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_toggleLabel.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each access fetches the settings from the application, so every read sees the user's
        /// current values. Methods that read several values take one local copy first.
        /// </summary>
        CyFileEditorSettings FileEditorSettings
        {
            get
            {
                return CyApp.AquireSettings<CyFileEditorSettings>();
            }
        }

        bool IsEnhancedEditorEnabled
        {
            get
            {
                return (null != m_enhancedEditorSupport);
            }
        }

        /// <summary>
        /// Binds the editor and framework, appends the diagnostics layer, and builds the image
        /// helper from the member list's own image list, so the icon indices it returns refer to
        /// that list. If no supporter exists for ".c", m_enhancedEditorSupport stays null and later
        /// enhanced calls return early.
        /// </summary>
        internal void InitializeAdvancedFeatures(SyntaxEditor editor, WellaTo framework)
        {
            CyFileEditorFactoryPlugin extensions = CyFileEditorFactoryPlugin.GetAppPlugin();
            m_enhancedEditorSupport = extensions.GetEnhancedEditorSupporter(".c");

            m_editor = editor;
            m_framework = framework;
            // The diagnostics marks go on a fifth layer, after the editor's four (ERROR_INDICATOR_LAYER).
            m_editor.Document.SpanIndicatorLayers.Add(new SpanIndicatorLayer("Diagnostics", 4));
            m_imageHelper = new CyCodeImageHelper(m_editor.IntelliPrompt.MemberList.ImageList);
            // While the member list is open, it accepts every character except line terminators.
            m_editor.IntelliPrompt.MemberList.AllowedCharacters = CharClass.NonLineTerminator;
        }

        /// <summary>
        /// Styling for disabled regions takes priority over semantic styling. The semantic lookup
        /// uses the token's exact first offset, so only a token that begins exactly at a reported
        /// range start is recolored. NONE and unmapped tokens fall through to the base lexer style.
        /// </summary>
        public override HighlightingStyle GetHighlightingStyle(IToken token)
        {
            if (IsEnhancedEditorEnabled)
            {
                CyEnhancedEditorFeatures features = m_enhancedEditorSupport.SupportedFeatures;

                if ((features & CyEnhancedEditorFeatures.EditorCodeGear) > 0)
                {
                    // A child token is judged by its parent's range, so nested tokens share their
                    // enclosing token's disabled state.
                    IToken token_parent = token.ParentToken != null ? token.ParentToken : token;
                    // The count check skips the scan in the common case where there are no skipped
                    // regions.
                    bool disabled = (m_disabledRanges.Count > 0) && IsDisabledRange(token_parent.TextRange);
                    if (disabled)
                    {
                        HighlightingStyle result = HighlightingStyles["Disabled"];
                        return GetRequestedHighlightingStyle(result);
                    }
                }

                if ((features & CyEnhancedEditorFeatures.EditorCodeColoring) > 0)
                {
                    CySemanticHighlightType highlightType;
                    // Example: if a highlight range was converted to offset 57, only a token whose
                    // FirstOffset is 57 is recolored; a token covering 55–60 keeps the base style.
                    if (m_semanticHighlightStartOffsets.TryGetValue(token.TextRange.FirstOffset,
                                                                       out highlightType))
                    {
                        switch (highlightType)
                        {
                            case CySemanticHighlightType.NONE:
                                break;
                            case CySemanticHighlightType.USER_DEFINED_TYPE:
                                {
                                    HighlightingStyle result = HighlightingStyles["UserDefinedTypeStyle"];
                                    return GetRequestedHighlightingStyle(result);
                                }
                            case CySemanticHighlightType.MACRO:
                                {
                                    HighlightingStyle result = HighlightingStyles["MacroStyle"];
                                    return GetRequestedHighlightingStyle(result);
                                }
                            case CySemanticHighlightType.KEYWORD:
                                {
                                    HighlightingStyle result = HighlightingStyles["ReservedWordStyle"];
                                    return GetRequestedHighlightingStyle(result);
                                }
                        }
                    }

                }
            }

            return base.GetHighlightingStyle(token);
        }

        /// <summary>
        /// A range counts as disabled only if some disabled range contains it and the two do not
        /// share a last offset. Example: with a disabled range 10–50, a token spanning 20–25 is
        /// disabled, but one spanning 45–50 is not, so the token that ends the region keeps its
        /// normal style.
        /// </summary>
        private bool IsDisabledRange(TextRange range)
        {
            foreach (TextRange tr in m_disabledRanges)
            {
                if (tr.Contains(range) && tr.LastOffset != range.LastOffset)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the next token of the stream is examined. Keys without a case leave outliningKey
        /// and tokenAction as the caller passed them. #elif and #else have no case, so they stay
        /// inside the enclosing #if region instead of splitting it.
        /// </summary>
        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
        {
            // Check the start token
            IToken token = tokenStream.Peek();

            switch (token.Key)
            {
                case TOKEN_KEY_MULTILINE_COMMENT_START:
                    outliningKey = "MultiLineRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case TOKEN_KEY_MULTILINE_COMMENT_END:
                    outliningKey = "MultiLineRegion";
                    tokenAction = OutliningNodeAction.End;
                    break;

                case TOKEN_KEY_OPEN_CURLYBRACE:
                    outliningKey = "ScopeRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case TOKEN_KEY_CLOSE_CURLYBRACE:
                    outliningKey = "ScopeRegion";
                    tokenAction = OutliningNodeAction.End;
                    break;

                case TOKEN_KEY_PREPROCESSOR_IF_START:
                case TOKEN_KEY_PREPROCESSOR_IFDEF_START:
                case TOKEN_KEY_PREPROCESSOR_IFNDEF_START:
                    outliningKey = "PreProcRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case TOKEN_KEY_PREPROCESSOR_ENDIF_START:
                    outliningKey = "PreProcRegion";
                    tokenAction = OutliningNodeAction.End;
                    break;
            }
        }

        /// <summary>
        /// The folded label is chosen from the key of the token at the node's start. Region types
        /// without a case keep any collapsed text they already had. Example: "#ifdef DEBUG" folds
        /// to "#ifdef DEBUG ... #endif", and if no name is found it folds to "#ifdef ... #endif".
        /// </summary>
        public override void SetOutliningNodeCollapsedText(OutliningNode node)
        {
            TokenCollection tokens = node.Document.Tokens;
            int index = tokens.IndexOf(node.StartOffset);
            switch (tokens[index].Key)
            {
                case TOKEN_KEY_MULTILINE_COMMENT_START:
                    node.CollapsedText = "/* ... */";
                    break;

                case TOKEN_KEY_OPEN_CURLYBRACE:
                    node.CollapsedText = "{ ... }";
                    break;

                case TOKEN_KEY_PREPROCESSOR_IF_START:
                    {
                        string ifText = GetIfText(node, tokens, index);
                        node.CollapsedText = string.Format("#if {0}... #endif", ifText);
                    }
                    break;

                case TOKEN_KEY_PREPROCESSOR_IFNDEF_START:
                    {
                        string ifText = GetIfText(node, tokens, index);
                        node.CollapsedText = string.Format("#ifndef {0}... #endif", ifText);
                    }
                    break;

                case TOKEN_KEY_PREPROCESSOR_IFDEF_START:
                    {
                        string ifText = GetIfText(node, tokens, index);
                        node.CollapsedText = string.Format("#ifdef {0}... #endif", ifText);
                    }
                    break;
            }
        }

        /// <summary>
        /// Converts the level from GetIndentationForOffset into columns. Example: level 2 with a
        /// tab size of 4 gives an IndentAmount of 8.
        /// </summary>
        protected override void OnSyntaxEditorSmartIndent(SyntaxEditor editor, SmartIndentEventArgs e)
        {
            int offset = editor.SelectedView.Selection.FirstOffset;
            e.IndentAmount = GetIndentationForOffset(editor.Document, offset) * editor.Document.TabSize;
        }

        /// <summary>
        /// Walks back from the stream's current token while counting nesting. Each token with the
        /// same key adds one, and each paired key subtracts one; the walk stops on the token that
        /// brings the count to zero, leaving the stream on the matching partner. Example: starting
        /// from "}", passing "}", "{" and "{" counts 2, 1, 0 and stops on the outer "{". If no
        /// partner exists, the walk ends on the first token.
        /// </summary>
        static void GoBackwardToPairedToken(TextStream stream, string tokenKey)
        {
            int num = 1;
            // For #elif, #else and #endif the partners are all three #if forms.
            // GetIndentationForOffset relies on this when it passes the #endif key while starting
            // from #elif or #else.
            IEnumerable<string> pairs = GetPairedTokenKey(tokenKey);

            while (stream.TokenIndex > 0)
            {
                stream.GoToPreviousToken();
                // Null tokens are stepped over without affecting the count.
                if (null != stream.Token)
                {
                    if (stream.Token.Key == tokenKey)
                    {
                        num++;
                    }
                    else
                    {
                        foreach (string pair in pairs)
                        {
                            if (stream.Token.Key == pair)
                            {
                                num--;
                                if (num == 0)
                                {
                                    return;
                                }
                            }
                        }
                    }
                    if (num < 0)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a bracket or directive key to the keys that pair with it. An unknown key yields
        /// nothing, so GoBackwardToPairedToken then only counts repeats and walks to the document
        /// start.
        /// </summary>
        static IEnumerable<string> GetPairedTokenKey(string tokenKey)
        {
            switch (tokenKey)
            {
                case TOKEN_KEY_OPEN_CURLYBRACE:
                    yield return TOKEN_KEY_CLOSE_CURLYBRACE;
                    break;
                case TOKEN_KEY_CLOSE_CURLYBRACE:
                    yield return TOKEN_KEY_OPEN_CURLYBRACE;
                    break;
                case TOKEN_KEY_OPEN_PARENTHESIS:
                    yield return TOKEN_KEY_CLOSE_PARENTHESIS;
                    break;
                case TOKEN_KEY_CLOSE_PARENTHESIS:
                    yield return TOKEN_KEY_OPEN_PARENTHESIS;
                    break;
                case TOKEN_KEY_OPEN_SQUAREBRACE:
                    yield return TOKEN_KEY_CLOSE_SQUAREBRACE;
                    break;
                case TOKEN_KEY_CLOSE_SQUAREBRACE:
                    yield return TOKEN_KEY_OPEN_SQUAREBRACE;
                    break;
                case TOKEN_KEY_PREPROCESSOR_IF_START:
                    yield return TOKEN_KEY_PREPROCESSOR_ENDIF_START;
                    break;
                case TOKEN_KEY_PREPROCESSOR_IFDEF_START:
                    yield return TOKEN_KEY_PREPROCESSOR_ENDIF_START;
                    break;
                case TOKEN_KEY_PREPROCESSOR_IFNDEF_START:
                    yield return TOKEN_KEY_PREPROCESSOR_ENDIF_START;
                    break;
                case TOKEN_KEY_PREPROCESSOR_ELIF_START:
                case TOKEN_KEY_PREPROCESSOR_ELSE_START:
                case TOKEN_KEY_PREPROCESSOR_ENDIF_START:
                    yield return TOKEN_KEY_PREPROCESSOR_IF_START;
                    yield return TOKEN_KEY_PREPROCESSOR_IFDEF_START;
                    yield return TOKEN_KEY_PREPROCESSOR_IFNDEF_START;
                    break;
            }
        }

        /// <summary>
        /// Returns an indent level counted in tab stops, not columns. It scans backward from the
        /// offset for the nearest unclosed opener, skipping each closed pair as a unit by jumping
        /// from the closer to its partner. If the scan reaches the document start, it falls back to
        /// the level of the line above.
        /// </summary>
        static int GetIndentationForOffset(Document document, int offset)
        {
            using (TextStream stream = document.GetTextStream(offset))
            {
                int previousLineIndex = Math.Max(0, stream.DocumentLineIndex - 1);
                // Inside a string literal, away from its start, level 0 is returned so the
                // string's contents are not re-leveled.
                if (stream.Token.Key == TOKEN_KEY_STRING_LITERAL && !stream.IsAtTokenStart)
                {
                    return 0;
                }
                if (!stream.IsAtTokenStart)
                {
                    stream.GoToCurrentTokenStart();
                }
                bool shortShift = false;

                // At an opener, usually one just typed, the scan first steps over it so it is not
                // mistaken for the enclosing block. Example: typing "{" on the line after "if (x)"
                // steps back to ")", jumps to its "(" and returns the level of the "if" line.
                if (stream.Token.Key == TOKEN_KEY_OPEN_CURLYBRACE || stream.Token.Key == TOKEN_KEY_OPEN_PARENTHESIS || stream.Token.Key == TOKEN_KEY_OPEN_SQUAREBRACE ||
                    stream.Token.Key == TOKEN_KEY_PREPROCESSOR_IF_START || stream.Token.Key == TOKEN_KEY_PREPROCESSOR_IFDEF_START || stream.Token.Key == TOKEN_KEY_PREPROCESSOR_IFNDEF_START)
                {
                    stream.GoToPreviousToken();
                }
                else if (stream.Token.Key == TOKEN_KEY_PREPROCESSOR_ELIF_START || stream.Token.Key == TOKEN_KEY_PREPROCESSOR_ELSE_START)
                {
                    shortShift = true;
                }

                while (true)
                {
                    switch (stream.Token.Key)
                    {
                        case TOKEN_KEY_PREPROCESSOR_IF_START:
                        case TOKEN_KEY_PREPROCESSOR_IFDEF_START:
                        case TOKEN_KEY_PREPROCESSOR_IFNDEF_START:
                        case TOKEN_KEY_OPEN_CURLYBRACE:
                        case TOKEN_KEY_OPEN_PARENTHESIS:
                        case TOKEN_KEY_OPEN_SQUAREBRACE:
                            // The nearest unclosed opener places the offset one level deeper than
                            // the opener's line. Example: a "{" on a level-1 line gives level 2.
                            return (stream.DocumentLine.TabStopLevel + 1);

                        case TOKEN_KEY_PREPROCESSOR_ELIF_START:
                        case TOKEN_KEY_PREPROCESSOR_ELSE_START:
                            // The first iteration sees the token itself, so this path puts #elif
                            // or #else on the level of its #if line. An #elif or #else found
                            // further back is treated like an opener and adds one level.
                            if (shortShift)
                            {
                                GoBackwardToPairedToken(stream, TOKEN_KEY_PREPROCESSOR_ENDIF_START);
                                return (stream.DocumentLine.TabStopLevel);
                            }
                            return (stream.DocumentLine.TabStopLevel + 1);

                        case TOKEN_KEY_PREPROCESSOR_ENDIF_START:
                        case TOKEN_KEY_CLOSE_CURLYBRACE:
                        case TOKEN_KEY_CLOSE_PARENTHESIS:
                        case TOKEN_KEY_CLOSE_SQUAREBRACE:
                            // A closer marks a finished pair, so the scan jumps to its opener and
                            // uses the opener line's level. When the closer is the token at the
                            // offset, it lines up with its opener: a "}" whose "{" sits on a
                            // level-1 line gets level 1. When the closer is earlier text, the
                            // following code continues at that level.
                            GoBackwardToPairedToken(stream, stream.Token.Key);
                            return (stream.DocumentLine.TabStopLevel);
                    }

                    if (!stream.GoToPreviousToken())
                    {
                        break;
                    }
                }

                // This is reached only when no bracket or #if-family directive appears before the
                // offset.
                return document.Lines[Math.Max(0, previousLineIndex)].TabStopLevel;
            }
        }

        /// <summary>
        /// Re-levels the line holding the offset, but only when the trimmed text before the caret
        /// is empty, is the typed character, or is #endif, #elif or #else; in other words, when the
        /// typed item is the first thing on the line. Example: "    }" is re-leveled, but "foo();
        /// }" is left alone. Offset 0 and read-only spans are skipped.
        /// </summary>
        static void AutoIndent(Document document, int offset, string lineStartText)
        {
            if (offset > 0)
            {
                int lineIndex = document.Lines.IndexOf(offset);
                TextRange range = new TextRange(document.Lines[lineIndex].StartOffset, offset);
                if (!document.IsTextRangeReadOnly(range))
                {
                    string text = document.GetSubstring(range).Trim();
                    if (text.Length == 0 || text == lineStartText || text == "#endif" || text == "#elif" || text == "#else")
                    {
                        // The typed character is already in the document, so stepping back by its
                        // length puts the offset on that character. For a directive,
                        // GetIndentationForOffset then moves to the directive token's start.
                        int indentationForOffset = GetIndentationForOffset(document, offset - lineStartText.Length);
                        // The level is written only when it differs, so a line that is already
                        // correct is not modified.
                        if (document.Lines[lineIndex].TabStopLevel != indentationForOffset)
                        {
                            document.Lines[lineIndex].TabStopLevel = indentationForOffset;
                        }
                    }
                }
            }
        }

        public override bool IntelliPromptCodeSnippetsSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Snippets come from the folders of a DotNetProjectResolver, so any other language data
        /// returns false. A single folder is passed on its own, while several are passed as the
        /// whole collection.
        /// </summary>
        public override bool ShowIntelliPromptInsertSnippetPopup(SyntaxEditor syntaxEditor, string labelText, CodeSnippetTypes type)
        {
            var dotNetResolver = syntaxEditor.Document.LanguageData as DotNetProjectResolver;
            if (dotNetResolver == null)
            {
                return false;
            }

            if (dotNetResolver.CodeSnippetFolders.Count == 1)
            {
                return syntaxEditor.IntelliPrompt.CodeSnippets.ShowInsertSnippetPopup(
                    syntaxEditor.Caret.Offset,
                    labelText,
                    dotNetResolver.CodeSnippetFolders[0],
                    type);
            }

            return syntaxEditor.IntelliPrompt.CodeSnippets.ShowInsertSnippetPopup(
                syntaxEditor.Caret.Offset,
                labelText,
                dotNetResolver.CodeSnippetFolders,
                type);
        }

        /// <summary>
        /// Reads the token two places after the directive start, skipping the one in between, such
        /// as the space in "#if FOO", and returns "FOO " with a trailing space. If that token is
        /// missing or is not a directive word, the result is "", and the caller's format still
        /// gives a valid label.
        /// </summary>
        private static string GetIfText(OutliningNode node, TokenCollection tokens, int tokenIndex)
        {
            string ifText = "";
            if (tokens.Count > tokenIndex + 2)
            {
                IToken preToken = tokens[tokenIndex + 2];
                if (preToken.Key == "PreProcessorDirectiveWordToken")
                {
                    ifText = node.Document.GetSubstring(preToken.TextRange);
                    ifText += " ";
                }
            }
            return ifText;
        }

        /// <summary>
        /// Runs after the base handling: auto-indent comes first, then completion. Ctrl+Space on an
        /// open list cycles the filter and forces a refresh. While the list is open, any keystroke
        /// refreshes it. Otherwise only real characters or Backspace may open the list, and only
        /// when automatic display is enabled.
        /// </summary>
        protected override void OnSyntaxEditorKeyTyped(SyntaxEditor editor, KeyTypedEventArgs e)
        {
            base.OnSyntaxEditorKeyTyped(editor, e);

            if (EnhancedEditorNoLongerValid())
            {
                return;
            }

            // The token before the caret is computed once and shared by the indent check and the
            // member-list update.
            IToken prevToken = editor.SelectedView.GetPreviousToken();

            CyFileEditorSettings fileEditorSettings = FileEditorSettings;

            // Brackets, and keystrokes that complete an #endif, #elif or #else directive, may
            // change the line's correct level.
            if (e.KeyChar == '{' || e.KeyChar == '}' ||
                e.KeyChar == '(' || e.KeyChar == ')' ||
                e.KeyChar == '[' || e.KeyChar == ']' ||
                (prevToken != null && (prevToken.AutoCaseCorrectText == "#endif" ||
                                       prevToken.AutoCaseCorrectText == "#elif" ||
                                       prevToken.AutoCaseCorrectText == "#else")))
            {
                AutoIndent(editor.Document, editor.Caret.Offset, e.KeyChar.ToString());
            }

            if (fileEditorSettings.EnableSemanticParsing &&
               fileEditorSettings.EnableAutoComplete)
            {
                if (e.KeyData == (Keys.Control | Keys.Space))
                {
                    if (editor.IntelliPrompt.MemberList.Visible)
                    {
                        int selectedFilter = (int)m_currentIntellipromptToggleFilter;
                        // Example: integer value 2 becomes (2 + 1) % 3 = 0, so the third press
                        // wraps back to the first filter. If the list is closed, Ctrl+Space only
                        // opens it with the current filter.
                        m_currentIntellipromptToggleFilter = (CyAutocompleteWindowFilter)((selectedFilter + 1) % NUM_AUTOCOMPLETE_WINDOW_FILTERS);
                    }
                    UpdateMemberList(editor, prevToken, true);
                    return;
                }
                else if (editor.IntelliPrompt.MemberList.Visible)
                {
                    UpdateMemberList(editor, prevToken, false);
                    return;
                }
                else if (e.KeyChar != '\0' || e.KeyData == Keys.Back) // Call UpdateMemberList() if typing text, not\releasing other keys.
                {
                    if (fileEditorSettings.CompletionsShowAutomatically)
                    {
                        UpdateMemberList(editor, prevToken, false);
                    }
                }
            }
        }

        /// <summary>
        /// True when no editor is bound, or the editor is disposed, has no document, is hidden, or
        /// has no supporter. Asynchronous callbacks test this first because the editor can go away
        /// between a request and its reply.
        /// </summary>
        private bool EnhancedEditorNoLongerValid()
        {
            return (null == m_editor) ||
                   m_editor.IsDisposed ||
                   (null == m_editor.Document) ||
                   (!m_editor.Visible) ||
                   (m_enhancedEditorSupport == null);
        }

        /// <summary>
        /// Decides whether completions must be requested or can be reused. The cache hits when the
        /// replacement start position is unchanged, and typing further letters of an identifier
        /// keeps its start position, so only the local filtering is redone. Both paths finish in
        /// UpdateMemberListCallback.
        /// </summary>
        private void UpdateMemberList(SyntaxEditor editor, IToken prevToken, bool forceShow)
        {
            if (EnhancedEditorNoLongerValid())
            {
                return;
            }

            // Do nothing in string
            if (null != prevToken)
            {
                // When the caret follows a string's opening or word token, the list and parameter
                // info are closed and no completions are requested.
                if ((prevToken.Key == TOKEN_KEY_STRING_START) ||
                    (prevToken.Key == TOKEN_KEY_STRING_WORD))
                {
                    if (m_editor.IntelliPrompt.MemberList.Visible)
                    {
                        m_editor.IntelliPrompt.MemberList.Abort();
                    }
                    if (m_editor.IntelliPrompt.ParameterInfo.Visible)
                    {
                        m_editor.IntelliPrompt.ParameterInfo.Hide();
                    }
                    return;
                }
            }

            CyReplacementInfo replacementInfo = new CyReplacementInfo(editor, prevToken);

            // Re-showing an open list with the new offset and length keeps its replaced span in
            // step with the word as it grows or shrinks.
            if (m_editor.IntelliPrompt.MemberList.Visible)
            {
                m_editor.IntelliPrompt.MemberList.Show(replacementInfo.Offset, replacementInfo.Length);
            }
            editor.IntelliPrompt.MemberList.Sorted = false;

            CyFileEditorSettings fileEditorSettings = FileEditorSettings;

            CyFileLocation0 location =
                new CyFileLocation0(editor.Document.Filename, replacementInfo.Position);

            CyFileEditorCompletionMacroOption macroSetting =
                fileEditorSettings.CompletionsMacros;
            // The setting becomes two flags. Every option except EXCLUDE_ALL includes macros, and
            // every option except INCLUDE_ALL excludes system macros; that is why the negation is
            // passed to the request.
            var includeMacros =
                (macroSetting != CyFileEditorCompletionMacroOption.EXCLUDE_ALL);
            var includeSystemMacros =
                          (macroSetting == CyFileEditorCompletionMacroOption.INCLUDE_ALL);

            // Positions are compared by Line and Character, so a new request is made only when the
            // replacement starts somewhere else.
            if ((m_lastClangPull == null) ||
                (m_lastClangPullStartPosition.Line != replacementInfo.Position.Line) ||
                (m_lastClangPullStartPosition.Character != replacementInfo.Position.Character))
            {
                m_lastClangPullStartPosition = replacementInfo.Position;
                // The location is converted to one-based before the request. The reply replaces
                // the cache, and a failure stores null so the next keystroke asks again.
                m_enhancedEditorSupport.GetCompletions(
                    m_framework.DocumentManager,
                    location.ConvertToBase1(),
                    fileEditorSettings.CompletionsSortAlphabetically,
                    includeMacros,
                    !includeSystemMacros,
                    SynchronizationContext.Current,
                    delegate(CyRsltOrErr<CyCompletionResults> results)
                    {
                        if (EnhancedEditorNoLongerValid())
                        {
                            return;
                        }

                        m_lastClangPull = results.IsNotOk ? null : results.Value;

                        UpdateMemberListCallback(editor, forceShow, macroSetting, results);
                    }
                    );
            }
            else
            {
                // On a cache hit, the stored results are wrapped as a success value and processed
                // synchronously.
                UpdateMemberListCallback(
                    editor,
                    forceShow,
                    macroSetting,
                    new CyRsltOrErr<CyCompletionResults>(m_lastClangPull));
            }
        }

        /// <summary>
        /// Builds the member-list items for one completion result. The out flag reports whether any
        /// item matches the typed text before the toggle filter is applied, so the caller can open
        /// the window even when the filter hides every match. Snippets are merged in only when
        /// there are completions and the context accepts types, values or is unknown.
        /// </summary>
        internal static List<ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem> CalculateCodeCompleteItems(
            Document document,
            CyFileEditorCompletionMacroOption macroSetting,
            bool matchAnywhere,
            bool filter,
            bool sortAlphabetically,
            CyAutocompleteWindowFilter autocompleteWindowFilter,
            CyReplacementInfo replacementInfo,
            CyCodeImageHelper imageHelper,
            CyRsltOrErr<CyCompletionResults> results,
            out bool hasMatchingResultsWithoutToggleFilter)
        {
            var codeItems = new List<ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem>();
            hasMatchingResultsWithoutToggleFilter = false;

            if (results.Error.IsOk)
            {
                foreach (CyCodeCompletion completion in results.Value.Completions)
                {
                    // A completion without chunks has no text to show.
                    if (completion.Chunks.Count < 1)
                    {
                        continue;
                    }
                    String text;
                    String desc;
                    // text is the name the user types, and desc is the full signature built from
                    // all of the chunks.
                    GenerateCodeCompleteStrings(completion, out text, out desc);

                    if (ShouldDisplay(
                        completion,
                        results.Value.Kind,
                        macroSetting,
                        text,
                        replacementInfo.Text,
                        filter,
                        matchAnywhere))
                    {
                        // This is evaluated apart from ShouldDisplay's shortcuts, so even with
                        // filtering off it reflects only real prefix or substring matches.
                        hasMatchingResultsWithoutToggleFilter = hasMatchingResultsWithoutToggleFilter || IsMatch(text, replacementInfo.Text, matchAnywhere);
                        if (ShouldDisplayBasedOnToggle(autocompleteWindowFilter, completion.Kind))
                        {
                            int imageIndex = imageHelper.GetImageIndex(completion.Kind);
                            // The description is dropped when it adds nothing beyond the name;
                            // otherwise it is escaped for the list's markup.
                            desc = text == desc ? string.Empty : EscapeMarkupText(desc);

                            var item =
                                new IntelliPromptMemberListItem(text, imageIndex, desc);
                            codeItems.Add(item);
                        }
                    }
                }

                if (results.IsOk && results.Value.Completions.Count > 0 && CodeSnippetsAppropriateInContext(results.Value.Kind))
                {
                    DotNetProjectResolver resolver = document.LanguageData as DotNetProjectResolver;
                    CodeSnippetFolderCollection snippetFolders = null != resolver ? resolver.CodeSnippetFolders : new CodeSnippetFolderCollection();
                    IEnumerable<IntelliPromptMemberListItem> snippets = GetCodeSnippets(snippetFolders, results.Value.Kind, matchAnywhere, filter, replacementInfo.Text);
                    foreach (IntelliPromptMemberListItem item in snippets)
                    {
                        hasMatchingResultsWithoutToggleFilter = hasMatchingResultsWithoutToggleFilter || IsMatch(item.Text, replacementInfo.Text, matchAnywhere);
                        // Snippets use the NotImplemented kind, which is not a macro kind, so they
                        // appear under NO_FILTER and NON_MACROS_ONLY but never under MACROS_ONLY.
                        if (ShouldDisplayBasedOnToggle(autocompleteWindowFilter, CyCursorKind.NotImplemented))
                        {
                            if (sortAlphabetically)
                            {
                                // used algorithm to match clang sorting
                                int index = 0;
                                // The snippet goes after every item that compares less than or
                                // equal to it, so it follows completions with the same text.
                                // Example: for [alpha, beta, delta] and the snippet "can", the
                                // index stops at 2. CompareTo here is culture-sensitive.
                                for (; index < codeItems.Count && (codeItems[index].Text.CompareTo(item.Text) <= 0); index++)
                                {
                                }
                                codeItems.Insert(index, item);
                            }
                            else
                            {
                                // Unsorted lists place the snippet directly after the last item
                                // with the same text, or at the end if there is none. Example: for
                                // [for, while] and the snippet "for", the index is 1.
                                int index = codeItems.Count;
                                for (int i = (codeItems.Count - 1); i >= 0; i--)
                                {
                                    if (codeItems[i].Text.CompareTo(item.Text) == 0)
                                    {
                                        index = i + 1;
                                        break;
                                    }
                                }
                                codeItems.Insert(index, item);
                            }
                        }
                    }
                }
            }

            return codeItems;
        }

        /// <summary>
        /// Runs on a cache hit or when a reply arrives. The replacement info is rebuilt from the
        /// editor's current state because the caret may have moved since the request. The window
        /// shows when forced, when a match exists and either enough characters are typed or the
        /// list is already open, or in member-access contexts that have results; otherwise an open
        /// list is aborted.
        /// </summary>
        private void UpdateMemberListCallback(SyntaxEditor editor,
                                              bool forceShow,
                                              CyFileEditorCompletionMacroOption macroSetting,
                                              CyRsltOrErr<CyCompletionResults> result)
        {
            if (EnhancedEditorNoLongerValid())
            {
                return;
            }

            if (result.IsNotOk)
            {
                return;
            }

            var replacementInfo = new CyReplacementInfo(editor);

            // Parameter info is refreshed even when the member list ends up hidden.
            UpdateParameterInfo(result.Value, replacementInfo);

            var matchAnywhere = FileEditorSettings.CompletionsAnywhere;
            bool hasMatchingResultsWithoutToggleFilter;
            var codeCompleteResults = CalculateCodeCompleteItems(
                editor.Document,
                macroSetting,
                matchAnywhere,
                FileEditorSettings.CompletionsFilter,
                FileEditorSettings.CompletionsSortAlphabetically,
                m_currentIntellipromptToggleFilter,
                replacementInfo,
                m_imageHelper,
                result,
                out hasMatchingResultsWithoutToggleFilter);

            // Example: with a minimum of 2, typing "u" is not enough but "ua" is.
            bool showWindow = replacementInfo.Length >= FileEditorSettings.CompletionMinCharsTyped;

            if (forceShow || ((hasMatchingResultsWithoutToggleFilter && (showWindow || editor.IntelliPrompt.MemberList.Visible)) ||
                              (ShowWithoutMatch(m_lastClangPull.Kind) && result.Value.Completions.Count > 0)))
            {
                // An empty list can still be shown, for example when forced or when the filter
                // hides everything, so a single "no matches" item fills it instead.
                if (codeCompleteResults.Count == 0)
                {
                    codeCompleteResults.Add(new IntelliPromptMemberListItem(string.Format("[{0}]", CyEditorResources.NoMatchesFound), 49));
                }

                // The list contents are replaced only when they differ. A label change also sets
                // changed, which CyShow receives.
                bool changed = IsDifferent(codeCompleteResults, m_lastCodeCompletion);
                if (changed)
                {
                    editor.IntelliPrompt.MemberList.Clear();
                    editor.IntelliPrompt.MemberList.AddRange(codeCompleteResults.ToArray());
                    m_lastCodeCompletion = codeCompleteResults;
                }
                changed |= UpdateToggleLabeltext();
                editor.IntelliPrompt.MemberList.CyShow(replacementInfo.Offset, replacementInfo.Length, m_toggleLabel, changed);
                // When the list closes, this handler clears the completion cache.
                editor.IntelliPromptMemberListClosed += new CancelEventHandler(editor_IntelliPromptMemberListClosed);
            }
            else
            {
                if (editor.IntelliPrompt.MemberList.Visible)
                {
                    editor.IntelliPrompt.MemberList.Abort();
                }
            }
        }

        /// <summary>
        /// Replaces the parameter info with the returned signatures and selects the first one. With
        /// no signatures it is hidden instead.
        /// </summary>
        private void UpdateParameterInfo(CyCompletionResults result, CyReplacementInfo replacementInfo)
        {
            m_editor.IntelliPrompt.ParameterInfo.Info.Clear();
            m_editor.IntelliPrompt.ParameterInfo.SelectedIndex = 0;
            if (result.ParameterInfo.Count > 0)
            {
                foreach (string function in result.ParameterInfo)
                {
                    m_editor.IntelliPrompt.ParameterInfo.Info.Add(function);
                }
                m_editor.IntelliPrompt.ParameterInfo.Show(replacementInfo.Offset);
            }
            else
            {
                m_editor.IntelliPrompt.ParameterInfo.Hide();
            }
        }

        /// <summary>
        /// Sets the label for the current filter, and clears it for unknown values. Returns true
        /// only when the text actually changed.
        /// </summary>
        private bool UpdateToggleLabeltext()
        {
            bool changes = false;
            switch (m_currentIntellipromptToggleFilter)
            {
                case CyAutocompleteWindowFilter.NO_FILTER:
                    if (m_toggleLabel.Text != CyEditorResources.AllItemsDisplayedText)
                    {
                        m_toggleLabel.Text = CyEditorResources.AllItemsDisplayedText;
                        changes = true;
                    }
                    break;

                case CyAutocompleteWindowFilter.MACROS_ONLY:
                    if (m_toggleLabel.Text != CyEditorResources.OnlyMacroItemsDisplayedText)
                    {
                        m_toggleLabel.Text = CyEditorResources.OnlyMacroItemsDisplayedText;
                        changes = true;
                    }
                    break;

                case CyAutocompleteWindowFilter.NON_MACROS_ONLY:
                    if (m_toggleLabel.Text != CyEditorResources.NonMacroItemsDisplayedText)
                    {
                        m_toggleLabel.Text = CyEditorResources.NonMacroItemsDisplayedText;
                        changes = true;
                    }
                    break;

                default:
                    if (!string.IsNullOrEmpty(m_toggleLabel.Text))
                    {
                        m_toggleLabel.Text = string.Empty;
                        changes = true;
                    }
                    break;
            }

            return changes;
        }

        /// <summary>
        /// Clearing the cache on close makes the next opening request fresh completions. The
        /// handler then detaches itself.
        /// </summary>
        private void editor_IntelliPromptMemberListClosed(object sender, CancelEventArgs e)
        {
            m_lastClangPull = null;
            m_editor.IntelliPromptMemberListClosed -= new CancelEventHandler(editor_IntelliPromptMemberListClosed);
        }

        /// <summary>
        /// The comparison is positional and covers count, image index, text and description, so the
        /// same items in another order count as changed.
        /// </summary>
        private bool IsDifferent(List<IntelliPromptMemberListItem> codeCompleteResults,
                                 List<IntelliPromptMemberListItem> oldCodeCompleteResults)
        {
            bool changed = false;

            if (codeCompleteResults.Count != oldCodeCompleteResults.Count) changed = true;
            else
            {
                for (int i = 0; i < codeCompleteResults.Count; i++)
                {
                    if (codeCompleteResults[i].ImageIndex != oldCodeCompleteResults[i].ImageIndex ||
                        codeCompleteResults[i].Text != oldCodeCompleteResults[i].Text ||
                        codeCompleteResults[i].Description != oldCodeCompleteResults[i].Description)
                    {
                        changed = true;
                        break;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// This is a flag test: true when the context contains every bit of the AnyType, AnyValue
        /// or Unknown mask.
        /// </summary>
        private static bool CodeSnippetsAppropriateInContext(CyCompletionContexts context)
        {
            return ((context & CyCompletionContexts.AnyType) == CyCompletionContexts.AnyType) ||
                   ((context & CyCompletionContexts.AnyValue) == CyCompletionContexts.AnyValue) ||
                   ((context & CyCompletionContexts.Unknown) == CyCompletionContexts.Unknown);
        }

        /// <summary>
        /// Example: chunks ResultType "int", TypedText "foo", LeftParen "(", Placeholder "int a",
        /// Comma ",", Placeholder "int b" and RightParen ")" give text "foo" and desc "int foo(int
        /// a, int b)". If several TypedText chunks appear, the last one wins, and unlisted chunk
        /// kinds are left out.
        /// </summary>
        private static void GenerateCodeCompleteStrings(CyCodeCompletion completion, out String text, out String desc)
        {
            text = string.Empty;
            StringBuilder descBuilder = new StringBuilder();
            for (int c = 0; c < completion.Chunks.Count; c++)
            {
                CyCodeCompletion.Chunk currentChunk = completion.Chunks[c];

                switch (currentChunk.Kind)
                {
                    case CyCodeCompletion.Chunk.ChunkKind.Optional:
                    case CyCodeCompletion.Chunk.ChunkKind.Text:
                    case CyCodeCompletion.Chunk.ChunkKind.Placeholder:
                    case CyCodeCompletion.Chunk.ChunkKind.Informative:
                    case CyCodeCompletion.Chunk.ChunkKind.CurrentParameter:
                    case CyCodeCompletion.Chunk.ChunkKind.LeftParen:
                    case CyCodeCompletion.Chunk.ChunkKind.RightParen:
                    case CyCodeCompletion.Chunk.ChunkKind.LeftBracket:
                    case CyCodeCompletion.Chunk.ChunkKind.RightBracket:
                    case CyCodeCompletion.Chunk.ChunkKind.LeftBrace:
                    case CyCodeCompletion.Chunk.ChunkKind.RightBrace:
                    case CyCodeCompletion.Chunk.ChunkKind.LeftAngle:
                    case CyCodeCompletion.Chunk.ChunkKind.RightAngle:
                    case CyCodeCompletion.Chunk.ChunkKind.Colon:
                    case CyCodeCompletion.Chunk.ChunkKind.Semicolon:
                    case CyCodeCompletion.Chunk.ChunkKind.Equal:
                    case CyCodeCompletion.Chunk.ChunkKind.HorizontalSpace:
                    case CyCodeCompletion.Chunk.ChunkKind.VerticalSpace:
                        descBuilder.Append(currentChunk.Text);
                        break;

                    case CyCodeCompletion.Chunk.ChunkKind.TypedText:
                        descBuilder.Append(currentChunk.Text);
                        text = currentChunk.Text;
                        break;

                    case CyCodeCompletion.Chunk.ChunkKind.Comma:
                    case CyCodeCompletion.Chunk.ChunkKind.ResultType:
                        descBuilder.Append(currentChunk.Text).Append(' ');
                        break;
                }
            }

            // TrimEnd removes the space a trailing Comma or ResultType chunk would leave.
            desc = descBuilder.ToString().TrimEnd();
        }

        public override bool IntelliPromptParameterInfoSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IntelliPromptQuickInfoSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Starts up to three asynchronous requests: diagnostics (or clearing the layer when inline
        /// diagnostics are off), skipped ranges and semantic highlight ranges. Each callback checks
        /// that the editor is still valid before it touches state. PostParseUpdate calls this after
        /// every semantic parse.
        /// </summary>
        internal void UpdateDiagnostics(Document document)
        {
            if (!IsEnhancedEditorEnabled)
            {
                return;
            }

            CyFileEditorSettings settings = FileEditorSettings;

            if (settings.EnableInlineDiagnostics)
            {
                m_enhancedEditorSupport.GetDiagnostics(
                    m_framework.DocumentManager,
                    document.Filename,
                    SynchronizationContext.Current,
                    delegate(CyRsltOrErr<IList<CyDiagnostic>> diagnosticResult)
                    {
                        if (EnhancedEditorNoLongerValid())
                        {
                            return;
                        }

                        UpdateDiagnosticIndicators(document, diagnosticResult);
                    });
            }
            else
            {
                // This is the same index UpdateDiagnosticIndicators fills, so turning inline
                // diagnostics off removes the stale marks.
                int ERROR_INDICATOR_LAYER = 4;
                SpanIndicatorLayer layer = document.SpanIndicatorLayers[ERROR_INDICATOR_LAYER];
                layer.Clear();
            }

            m_enhancedEditorSupport.GetSkippedRanges(
                m_framework.DocumentManager,
                document.Filename,
                SynchronizationContext.Current,
                delegate(CyRsltOrErr<IList<CyFileRange>> skippedRangesResult)
                {
                    if (EnhancedEditorNoLongerValid())
                    {
                        return;
                    }
                    UpdateDisabledRanges(document, skippedRangesResult);
                });

            m_enhancedEditorSupport.GetSemanticHighlightRanges(
                m_framework.DocumentManager,
                document.Filename,
                SynchronizationContext.Current,
                delegate(CyRsltOrErr<IDictionary<CyFileRange, CySemanticHighlightType>> result)
                {
                    if (EnhancedEditorNoLongerValid())
                    {
                        return;
                    }
                    UpdateSemanticHighlightRanges(document, result);
                });
        }

        /// <summary>
        /// Builds a new map and invalidates the view only when keys or types differ, which avoids
        /// needless repaints. If a position lies outside the document, for example because the text
        /// changed since the request, the ArgumentOutOfRangeException restores the previous map. An
        /// error result produces an empty map, which repaints only if the old map had entries.
        /// </summary>
        private void UpdateSemanticHighlightRanges(Document document, CyRsltOrErr<IDictionary<CyFileRange, CySemanticHighlightType>> result)
        {
            var oldResults = m_semanticHighlightStartOffsets;
            try
            {
                m_semanticHighlightStartOffsets = new Dictionary<int, CySemanticHighlightType>();
                if (result.Error.IsOk)
                {
                    foreach (var kvp in result.Value)
                    {
                        CyFileRange range = kvp.Key;
                        CySemanticHighlightType color = kvp.Value;

                        CyFileLocation0 start = range.Start.ConvertToBase0();
                        int offset = document.PositionToOffset(start.CreateDocumentPostion());
                        // If two ranges start at the same offset, the later one overwrites the
                        // earlier.
                        m_semanticHighlightStartOffsets[offset] = color;
                    }
                }

                // Equal counts, with every new key present in the old map under the same type,
                // mean the maps are identical.
                if (m_semanticHighlightStartOffsets.Count != oldResults.Count)
                {
                    m_editor.SelectedView.Invalidate();
                }
                else
                {
                    foreach (var key in m_semanticHighlightStartOffsets.Keys)
                    {
                        CySemanticHighlightType oldType;
                        if (!oldResults.TryGetValue(key, out oldType))
                        {
                            m_editor.SelectedView.Invalidate();
                            break;
                        }
                        var newType = m_semanticHighlightStartOffsets[key];
                        if (newType != oldType)
                        {
                            m_editor.SelectedView.Invalidate();
                            break;
                        }
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                m_semanticHighlightStartOffsets = oldResults;
            }
        }

        /// <summary>
        /// Swaps in the new list and invalidates when the count changes or at the first range that
        /// differs. The comparison is positional.
        /// </summary>
        private void UpdateDisabledRanges(Document document, CyRsltOrErr<IList<CyFileRange>> result)
        {
            var oldResults = m_disabledRanges;
            m_disabledRanges = CalculateDisabledRanges(document, result);

            if (m_disabledRanges.Count != oldResults.Count)
            {
                m_editor.SelectedView.Invalidate();
            }
            else
            {
                for (int i = 0; i < m_disabledRanges.Count; i++)
                {
                    if (m_disabledRanges[i] != oldResults[i])
                    {
                        m_editor.SelectedView.Invalidate();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Conversion is all-or-nothing: one unconvertible position discards the whole list, so no
        /// region looks disabled until the next successful update. An error result also yields an
        /// empty list.
        /// </summary>
        internal static List<TextRange> CalculateDisabledRanges(Document document, CyRsltOrErr<IList<CyFileRange>> result)
        {
            var ranges = new List<TextRange>();
            if (result.Error.IsOk)
            {
                try
                {
                    foreach (var range in result.Value)
                    {
                        CyFileLocation0 start = range.Start.ConvertToBase0();
                        int startOffset = document.PositionToOffset(start.CreateDocumentPostion());

                        CyFileLocation0 end = range.End.ConvertToBase0();
                        int endOffset = document.PositionToOffset(end.CreateDocumentPostion());

                        ranges.Add(new TextRange(startOffset, endOffset));
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    ranges = new List<TextRange>();
                }
            }
            return ranges;
        }

        /// <summary>
        /// The layer is cleared and refilled only on success, so an error leaves the previous marks
        /// in place. For diagnostics in this document, each fix and the diagnostic itself get a
        /// mark. For Fatal diagnostics in other files, when the inclusion helper is supported, the
        /// include tree is fetched to mark where this document pulls that file in. A failure on one
        /// item skips only that item.
        /// </summary>
        private void UpdateDiagnosticIndicators(Document document,
                                                CyRsltOrErr<IList<CyDiagnostic>> result)
        {
            int ERROR_INDICATOR_LAYER = 4;
            if (result.Error.IsOk)
            {
                SpanIndicatorLayer layer = document.SpanIndicatorLayers[ERROR_INDICATOR_LAYER];
                layer.Clear();

                foreach (CyDiagnostic diagnostic in result.Value)
                {
                    if (diagnostic.Start.File == document.Filename)
                    {
                        foreach (CyDiagnostic.Fix fix in diagnostic.Fixes)
                        {
                            try
                            {
                                var start = fix.Start.ConvertToBase0();
                                var end = fix.End.ConvertToBase0();
                                int startOffset = document.PositionToOffset(start.CreateDocumentPostion());
                                int endOffset = document.PositionToOffset(end.CreateDocumentPostion());
                                // Fix ranges are marked with the diagnostic's severity and the
                                // fix's own message.
                                AddIndicator(layer, startOffset, endOffset, diagnostic.Level, fix.Message);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        try
                        {
                            var start = diagnostic.Start.ConvertToBase0();
                            var end = diagnostic.End.ConvertToBase0();
                            int startOffset = document.PositionToOffset(start.CreateDocumentPostion());
                            int endOffset = document.PositionToOffset(end.CreateDocumentPostion());
                            // A zero-length range is widened to one character so it is visible.
                            // Example: in a 300-character document, 120–120 becomes 120–121, and
                            // 300–300 becomes 299–300.
                            if (endOffset == startOffset)
                            {
                                if (startOffset == document.Length)
                                {
                                    startOffset--;
                                }
                                else
                                {
                                    endOffset = Math.Min(document.Length, startOffset + 1);
                                }
                            }

                            // start is zero-based, so it indexes Lines directly.
                            string sourceCode = document.Lines[start.Line].Text;
                            // Interrupt handler declarations are not reported as missing a function body
                            if (diagnostic.Level == CyDiagnostic.Severity.Error &&
                                diagnostic.Message.Equals("expected function body after function declarator"))
                            {
                                if (sourceCode.Contains("interrupt") || sourceCode.Contains("CY_ISR"))
                                {
                                    // This skips only the diagnostic's own mark; its fix marks
                                    // were already added above.
                                    continue;
                                }
                            }
                            AddIndicator(layer, startOffset, endOffset, diagnostic.Level, diagnostic.Message);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                    else if (CyDiagnostic.Severity.Fatal == diagnostic.Level &&
                        ((m_enhancedEditorSupport.SupportedFeatures & CyEnhancedEditorFeatures.EditorInclusionHelper) > 0))
                    {
                        // Each callback captures its own diagnostic and the layer that was cleared
                        // above.
                        m_enhancedEditorSupport.GetIncludeTree(
                            m_framework.DocumentManager,
                            document.Filename,
                            SynchronizationContext.Current,
                            delegate(CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>> incData)
                            {
                                if (EnhancedEditorNoLongerValid())
                                {
                                    return;
                                }

                                GetIncludeTreeCallback(document, diagnostic, layer, incData);
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Uses the map as file-to-locations, looking up the diagnostic's file. The first location
        /// that lies in this document gets a one-character mark carrying the diagnostic's message
        /// and severity; any other locations are ignored.
        /// </summary>
        private void GetIncludeTreeCallback(
            Document document,
            CyDiagnostic diagnostic,
            SpanIndicatorLayer layer,
            CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>> incData)
        {
            IList<CyFileLocation1> locations;
            if (incData.IsOk && incData.Value.TryGetValue(diagnostic.Start.File, out locations))
            {
                foreach (CyFileLocation1 loc in locations)
                {
                    if (loc.File == document.Filename)
                    {
                        CyFileLocation0 start = loc.ConvertToBase0();
                        int startOffset = document.PositionToOffset(start.CreateDocumentPostion());
                        int endOffset = startOffset + 1;
                        string message = diagnostic.Message;
                        AddIndicator(layer, startOffset, endOffset, diagnostic.Level, message);
                        break;
                    }
                }
            }
        }

        private static void AddIndicator(SpanIndicatorLayer layer,
                                         int startOffset,
                                         int endOffset,
                                         CyDiagnostic.Severity severity,
                                         string msg)
        {
            // A Fatal "file not found" message gets a hint appended before escaping.
            if ((severity == CyDiagnostic.Severity.Fatal) && msg.EndsWith(" file not found"))
            {
                msg += ". Try building the project to generate the missing file or update the project's code dependencies.";
            }
            msg = EscapeMarkupText(msg);
            CyDocumentErrorIndicator indicator = new CyDocumentErrorIndicator(severity, msg);
            TextRange range = new TextRange(startOffset, endOffset);
            layer.Add(indicator, range, false);
        }

        /// <summary>
        /// After the base parse, a request covering the whole document is queued with id 200 and
        /// this object as the processor. The document is passed as the target so Process knows
        /// which document finished. Documents without a filename are skipped because every
        /// supporter request is keyed by filename.
        /// </summary>
        public override void PerformSemanticParse(Document document, TextRange parseTextRange, SemanticParseFlags flags)
        {
            base.PerformSemanticParse(document, parseTextRange, flags);

            if (document.Filename != null && IsEnhancedEditorEnabled)
            {
                SemanticParserService.Parse(
                    new SemanticParserServiceRequest(
                        200,                            // Identifies the parse requests of this language
                        document,                       // The document to perform the semantic parse on
                        new TextRange(0, document.Length),  // The text range to perform the semantic parse on
                        SemanticParseFlags.None,        // Flags that control the behavior of the semantic parse
                        this,                           // The parser service processor object
                        document));                     // The target object to receive the semantic parse data
            }
        }

        void ISemanticParserServiceProcessor.Process(SemanticParserServiceRequest request)
        {
            // The target is the document passed as the last argument of the request.
            Document parseCompletionDocument = (Document)request.SemanticParseDataTarget;
            PostParseUpdate(parseCompletionDocument);
        }

        /// <summary>
        /// Process may run off the UI thread. BeginInvoke re-enters this method on the
        /// application's thread later and returns at once, and the enhanced check is repeated
        /// there.
        /// </summary>
        private void PostParseUpdate(Document document)
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new Action<Document>(PostParseUpdate), document);
                return;
            }
            if (IsEnhancedEditorEnabled)
            {
                UpdateDiagnostics(document);
            }
        }

        /// <summary>
        /// Only Tab is handled. With the list open, the setting decides: NO_ACTION and
        /// ACCEPT_COMPLETION return without cancelling, leaving Tab to the list, while
        /// CLOSE_COMPLETION_WINDOW aborts the list and swallows the key. With the list closed, Tab
        /// may expand a snippet shortcut.
        /// </summary>
        protected override void OnSyntaxEditorKeyTyping(SyntaxEditor editor, KeyTypingEventArgs e)
        {
            if (e.KeyData == Keys.Tab)
            {
                if (editor.IntelliPrompt.MemberList.Visible)
                {
                    CyFileEditorSettings fileEditorSettings = FileEditorSettings;

                    switch (fileEditorSettings.CompletionsTabs)
                    {
                        case CyFileEditorCompletionTabOption.NO_ACTION:
                            return;

                        case CyFileEditorCompletionTabOption.CLOSE_COMPLETION_WINDOW:
                            editor.IntelliPrompt.MemberList.Abort();
                            e.Cancel = true;
                            break;

                        case CyFileEditorCompletionTabOption.ACCEPT_COMPLETION:
                            break;

                        case CyFileEditorCompletionTabOption.TAB_COMPLETION:
                            {
                                // Completes to the longest common prefix of the listed items that
                                // start with the typed part. Example: typed "pri" with "printf"
                                // selected and "print_line" also listed, "printf" is cut to
                                // "print" at the first difference, and since 5 > 3 the token's
                                // first three characters become "print".
                                var token = editor.Document.Tokens.GetTokenAtOffset(editor.Caret.Offset - 1);
                                var tokenText = editor.Document.GetTokenText(token);
                                // The count of typed characters is clamped between 0 and the
                                // token's length.
                                var charactersToReplace = Math.Min(Math.Max(0, editor.Caret.Offset - token.StartOffset), tokenText.Length);
                                var firstPart = tokenText.Substring(0, charactersToReplace);
                                var replacement = editor.IntelliPrompt.MemberList.SelectedItem.Text;

                                for (int i = 0; i < editor.IntelliPrompt.MemberList.Count; ++i)
                                {
                                    var temp = editor.IntelliPrompt.MemberList[i];
                                    // Items are matched case-insensitively, but the prefix is
                                    // narrowed by case-sensitive character comparison.
                                    if (temp.Text.Length >= firstPart.Length &&
                                        temp.Text.StartsWith(firstPart, StringComparison.OrdinalIgnoreCase))
                                    {
                                        replacement = replacement.Substring(0, Math.Min(replacement.Length, temp.Text.Length));
                                        for (int j = 0; j < replacement.Length && j < temp.Text.Length; ++j)
                                        {
                                            if (replacement[j] != temp.Text[j])
                                            {
                                                replacement = replacement.Substring(0, j);
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (replacement.Length > charactersToReplace)
                                {
                                    editor.Document.ReplaceText(DocumentModificationType.Custom, token.StartOffset, charactersToReplace, replacement);
                                }
                                // In this mode Tab is always swallowed, even when nothing is
                                // inserted.
                                e.Cancel = true;
                            }
                            break;
                    }
                    return;
                }

                DotNetProjectResolver dotNetResolver = editor.Document.LanguageData as DotNetProjectResolver;
                if (dotNetResolver != null)
                {
                    // Tab is cancelled only when the shortcut check returns true.
                    e.Cancel = editor.IntelliPrompt.CodeSnippets.CheckForCodeSnippetShortcut(dotNetResolver.CodeSnippetFolders);
                }
            }
        }

        /// <summary>
        /// Any filter value other than the three handled here hides every item.
        /// </summary>
        private static bool ShouldDisplayBasedOnToggle(CyAutocompleteWindowFilter filter, CyCursorKind kind)
        {
            switch (filter)
            {
                case CyAutocompleteWindowFilter.NO_FILTER:
                    return true;

                case CyAutocompleteWindowFilter.MACROS_ONLY:
                    return IsMacro(kind);

                case CyAutocompleteWindowFilter.NON_MACROS_ONLY:
                    return !IsMacro(kind);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Two nulls match, and a single null does not. An empty filter never matches, so nothing
        /// counts as a match before typing. Example: "uart_init" with "INIT" matches anywhere but
        /// not as a prefix.
        /// </summary>
        private static bool IsMatch(String text, String filterText, bool matchAnywhere)
        {
            if ((null == text) || (null == filterText))
            {
                return text == filterText;
            }

            bool doesMatch = false;
            if (text.Length >= filterText.Length)
            {
                if (filterText.Length > 0)
                {
                    if (matchAnywhere)
                    {
                        doesMatch = text.ToUpper().Contains(filterText.ToUpper());
                    }
                    else
                    {
                        doesMatch = text.StartsWith(filterText, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            return doesMatch;
        }

        private static bool IsMacro(CyCursorKind kind)
        {
            return (kind == CyCursorKind.MacroDefinition) || (kind == CyCursorKind.MacroExpansion);
        }

        /// <summary>
        /// A macro counts as function-like when any of its chunks is a left parenthesis, as in
        /// "MAX(a, b)" but not in a plain constant macro.
        /// </summary>
        private static bool IsFunctionLikeMacro(CyCodeCompletion completion)
        {
            if (!IsMacro(completion.Kind))
            {
                return false;
            }

            foreach (CyCodeCompletion.Chunk chunk in completion.Chunks)
            {
                if (chunk.Kind == CyCodeCompletion.Chunk.ChunkKind.LeftParen)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The macro policy is applied first, then the text match unless filtering is off or the
        /// context is member access. INCLUDE_ALL_BUT_SYSTEM shows every macro returned, because
        /// system macros were already excluded by the request flag.
        /// </summary>
        private static bool ShouldDisplay(CyCodeCompletion completion,
                                          CyCompletionContexts context,
                                          CyFileEditorCompletionMacroOption macroSetting,
                                          String text,
                                          String filterText,
                                          bool mustMatch,
                                          bool matchAnywhere)
        {
            bool show;
            switch (macroSetting)
            {
                case CyFileEditorCompletionMacroOption.EXCLUDE_ALL:
                    show = !IsMacro(completion.Kind);
                    break;
                case CyFileEditorCompletionMacroOption.INCLUDE_FUNCTION_LIKE:
                    show = !IsMacro(completion.Kind) ||
                           IsFunctionLikeMacro(completion);
                    break;
                case CyFileEditorCompletionMacroOption.INCLUDE_ALL_BUT_SYSTEM:
                case CyFileEditorCompletionMacroOption.INCLUDE_ALL:
                    show = true;
                    break;
                default:
                    show = false;
                    break;
            }

            if (show)
            {
                show = !mustMatch || ShowWithoutMatch(context) || IsMatch(text, filterText, matchAnywhere);
            }

            return show;
        }

        /// <summary>
        /// This is an exact equality check, so a context that combines flags does not qualify.
        /// </summary>
        private static bool ShowWithoutMatch(CyCompletionContexts context)
        {
            return ((context == CyCompletionContexts.ArrowMemberAccess) ||
                    (context == CyCompletionContexts.DotMemberAccess));
        }

        /// <summary>
        /// Lazy: each snippet becomes an item whose text is the trimmed shortcut, or empty when
        /// there is none. An empty shortcut never matches a non-empty filter, and the description
        /// is blanked when it equals the shortcut.
        /// </summary>
        private static IEnumerable<IntelliPromptMemberListItem> GetCodeSnippets(
            CodeSnippetFolderCollection folders,
            CyCompletionContexts context,
            bool matchAnywhere,
            bool mustMatch,
            string filterText)
        {
            foreach (var folder in GetFoldersRecursively(folders))
            {
                foreach (CodeSnippet codeSnippet in folder.CodeSnippets)
                {
                    String text = (codeSnippet.Shortcut == null) ? String.Empty : codeSnippet.Shortcut.Trim();
                    if (!mustMatch || ShowWithoutMatch(context) || IsMatch(text, filterText, matchAnywhere))
                    {
                        var item =
                            new IntelliPromptMemberListItem(text, 52,
                                                            (codeSnippet.Description == text) ? String.Empty : codeSnippet.Description);
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Yields folders depth-first, each folder before its children.
        /// </summary>
        private static IEnumerable<CodeSnippetFolder> GetFoldersRecursively(CodeSnippetFolderCollection collection)
        {
            foreach (CodeSnippetFolder folder in collection)
            {
                yield return folder;

                foreach (CodeSnippetFolder subFolder in GetFoldersRecursively(folder.ChildFolders))
                {
                    yield return subFolder;
                }
            }
        }

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with XML entities, so a
        /// message such as "expected '&gt;'" displays literally.
        /// </summary>
        private static String EscapeMarkupText(String text)
        {
            return SecurityElement.Escape(text);
        }

        /// <summary>
        /// Describes the span a completion replaces and the position completions are requested for.
        /// </summary>
        internal class CyReplacementInfo
        {
            public readonly String Text;
            public readonly int Offset;
            public readonly DocumentPosition Position;
            public readonly int Length;

            public CyReplacementInfo(SyntaxEditor editor) : this(editor, editor.SelectedView.GetPreviousToken()) {}

            public CyReplacementInfo(SyntaxEditor editor, IToken prevToken)
            {
                String prevText = (null != prevToken) ? editor.Document.GetTokenText(prevToken) : String.Empty;
                // A token starting with "#" such as "#inc" gives a position just after the '#' and
                // the text "inc". A null token gives an empty string, so it never takes this
                // branch.
                if (prevText.StartsWith("#"))
                {
                    Position = editor.Document.OffsetToPosition(prevToken.StartOffset + 1);
                    Text = prevText.Remove(0, 1);
                }
                else if ((null != prevToken) && (prevToken.Key == TOKEN_KEY_IDENTIFIER))
                {
                    // An identifier is replaced whole, from its start.
                    Position = editor.Document.OffsetToPosition(prevToken.StartOffset);
                    Text = prevText;
                }
                else if (null != prevToken)
                {
                    // After any other token, for example "." or "->", completion starts right
                    // after it with an empty prefix.
                    Position = editor.Document.OffsetToPosition(prevToken.EndOffset);
                    Text = String.Empty;
                }
                else
                {
                    // With no previous token, the caret position is used.
                    Position = editor.Caret.DocumentPosition;
                    Text = String.Empty;
                }

                // Offset and Length describe the span in the document that an accepted item
                // replaces.
                Length = Text.Length;
                Offset = editor.Document.PositionToOffset(Position);
            }
        }
    }
}

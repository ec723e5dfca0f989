namespace NorleNo.Common
{
    using System;
    using ActiproSoftware.SyntaxEditor;
    using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
    using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;

    /// <summary>Customizes the C++ dynamic syntax language</summary>
    internal class CyCOutlineDynamicLanguage : DynamicOutliningSyntaxLanguage
    {
        /// <summary>Initializes a new instance of the CyCOutlineDynamicLanguage class.</summary>
        public CyCOutlineDynamicLanguage()
            : base()
        {
        }

        /// <summary>Initializes a new instance of the CyCOutlineDynamicLanguage class.</summary>
        /// <param name="key">The unique key for the language.</param>
        /// <param name="secure">Indicates whether the language definition should be parsed in secure mode.</param>
        public CyCOutlineDynamicLanguage(string key, bool secure)
            : base(key, secure)
        {
        }

        /// <summary>
        /// Called during outlining generation to allow derived classes to specify whether a token generates an outlining node.
        /// </summary>
        /// <param name="tokenStream">A token stream. The stream points to the token being processed.</param>
        /// <param name="outliningKey">A string that is used to populate the node's OutliningNode.OutliningKey property. Return null to forego adding a node.</param>
        /// <param name="tokenAction">A value from the OutliningNodeAction enumeration that determines whether the token starts or ends an outlining node.</param>
        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
        {
            // Peek reads the current token without advancing, so the stream position the outliner
            // relies on is left unchanged.
            IToken token = tokenStream.Peek();
            // Tokens with any other key leave outliningKey and tokenAction as passed in, so they
            // add no outlining node.
            switch(token.Key)
            {
                // Start and end tokens for one kind of region must share one outlining key so the
                // outliner pairs them; each region kind here uses its own key.
                case "MultiLineCommentStartToken":
                    outliningKey = "MultiLineRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "MultiLineCommentEndToken":
                    outliningKey = "MultiLineRegion";
                    tokenAction = OutliningNodeAction.End;
                    break;

                case "OpenCurlyBraceToken":
                    outliningKey = "ScopeRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "CloseCurlyBraceToken":
                    outliningKey = "ScopeRegion";
                    tokenAction = OutliningNodeAction.End;
                    break;

                // Only #if opens and #endif closes a preprocessor region; #else and #elif fall to
                // the default and leave the region unsplit.
                case "IfPreProcessorDirectiveIfStartToken":
                    outliningKey = "PreProcRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "IfPreProcessorDirectiveEndIfStartToken":
                    outliningKey = "PreProcRegion";
                    tokenAction = OutliningNodeAction.End;
                    break;
            }
        }

        /// <summary>
        /// Called to set the text of a collapsed outlining node, allowing derived classes to customize the text (think color!).
        /// </summary>
        /// <param name="node">The node to set the collapsed text for.</param>
        public override void SetOutliningNodeCollapsedText(OutliningNode node)
        {
            TokenCollection tokens = node.Document.Tokens;
            // The node's start offset is mapped back to the token that opened it, and that token's
            // key picks the collapsed label.
            int index = tokens.IndexOf(node.StartOffset);
            switch(tokens[index].Key)
            {
                case "MultiLineCommentStartToken":
                    node.CollapsedText = "/* ... */";
                    break;

                case "OpenCurlyBraceToken":
                    node.CollapsedText = "{ ... }";
                    break;

                case "IfPreProcessorDirectiveIfStartToken":
                    string text = "";
                    // Two tokens past #if are skipped to reach the condition word; the Count check
                    // keeps the index in range when #if is near the end of the document.
                    if(tokens.Count > index + 2)
                    {
                        IToken token = tokens[index + 2];
                        // A condition word is added to the label only when that token is a
                        // directive word; otherwise the label shows just "#if ... #endif".
                        if(token.Key == "PreProcessorDirectiveWordToken")
                        {
                            text = node.Document.GetSubstring(token.TextRange);
                            // The trailing space separates the word from the ellipsis, e.g. a word
                            // FOO gives "#if FOO ... #endif".
                            text = text + " ";
                        }
                    }
                    // With no condition word found, text stays empty and the label becomes "#if
                    // ... #endif".
                    node.CollapsedText = String.Format("#if {0}... #endif", text);
                    break;
            }
        }

        /// <summary>
        /// Gets whether IntelliPrompt code snippets are supported. Adds snippet toolbar buttons void snippet handling if supported.
        /// </summary>
        public override bool IntelliPromptCodeSnippetsSupported
        {
            get
            {
                // Returning true turns on snippet support for this C language too; the popup still
                // needs a project resolver, as shown below.
                return true;
            }
        }

        /// <summary>Shows an IntelliPrompt code snippets popup list.</summary>
        /// <param name="syntaxEditor">The owner <see cref="SyntaxEditor"/> having focus.</param>
        /// <param name="labelText">The label text for the popup list box.</param>
        /// <param name="type">A bitwise combination of <see cref="CodeSnippetTypes"/> determining which code snippets to show.</param>
        /// <returns><see langword="true"/> if the popup could be shown; otherwise, <see langword="false"/>.</returns>
        public override bool ShowIntelliPromptInsertSnippetPopup(SyntaxEditor syntaxEditor, string labelText, CodeSnippetTypes type)
        {
            // With no DotNetProjectResolver in the language data, no popup is shown and false is
            // returned.
            DotNetProjectResolver resolver = syntaxEditor.Document.LanguageData as DotNetProjectResolver;
            if(resolver == null)
                return false;
            else
            {
                // One folder is passed on its own and several as the whole collection, which calls
                // a different overload of ShowInsertSnippetPopup.
                if(resolver.CodeSnippetFolders.Count == 1)
                    return syntaxEditor.IntelliPrompt.CodeSnippets.ShowInsertSnippetPopup(syntaxEditor.Caret.Offset, labelText, resolver.CodeSnippetFolders[0], type);
                else
                    return syntaxEditor.IntelliPrompt.CodeSnippets.ShowInsertSnippetPopup(syntaxEditor.Caret.Offset, labelText, resolver.CodeSnippetFolders, type);
            }
        }
    }
}

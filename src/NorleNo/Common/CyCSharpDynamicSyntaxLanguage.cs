namespace NorleNo.Common
{
    using ActiproSoftware.SyntaxEditor;
    using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
    using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;

    /// <summary>Customizes the C# dynamic syntax language</summary>
    internal class CyCSharpDynamicSyntaxLanguage : DynamicSyntaxLanguage
    {
        /// <summary>Initializes a new instance of the CyCSharpDynamicSyntaxLanguage class.</summary>
        public CyCSharpDynamicSyntaxLanguage()
            : base()
        {
        }

        /// <summary>Initializes a new instance of the CyCSharpDynamicSyntaxLanguage class.</summary>
        /// <param name="key">The unique key for the language.</param>
        /// <param name="secure">Indicates whether the language definition should be parsed in secure mode.</param>
        public CyCSharpDynamicSyntaxLanguage(string key, bool secure)
            : base(key, secure)
        {
        }

        /// <summary>
        /// Gets whether IntelliPrompt code snippets are supported. Adds snippet toolbar buttons void snippet handling if supported.
        /// </summary>
        public override bool IntelliPromptCodeSnippetsSupported
        {
            get
            {
                // Returning true turns on snippet support for C# editors; the popup itself still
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
            // Snippet folders come from the document's language data; without a
            // DotNetProjectResolver attached, no popup is shown and false is returned.
            DotNetProjectResolver resolver = syntaxEditor.Document.LanguageData as DotNetProjectResolver;
            if(resolver == null)
                return false;
            else
            {
                // One folder is passed on its own and several are passed as the whole collection,
                // which calls a different overload of ShowInsertSnippetPopup.
                if(resolver.CodeSnippetFolders.Count == 1)
                    return syntaxEditor.IntelliPrompt.CodeSnippets.ShowInsertSnippetPopup(syntaxEditor.Caret.Offset, labelText, resolver.CodeSnippetFolders[0], type);
                else
                    return syntaxEditor.IntelliPrompt.CodeSnippets.ShowInsertSnippetPopup(syntaxEditor.Caret.Offset, labelText, resolver.CodeSnippetFolders, type);
            }
        }
    }
}

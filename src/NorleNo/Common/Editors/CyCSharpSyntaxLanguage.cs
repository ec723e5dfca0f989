using System.Drawing;

using ActiproSoftware.ComponentModel;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.CSharp;

using NorleNo.Common.Base;
using NorleNo.Common.Editors.Properties;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// The Syntax Language for the CSharp highlighting. 
    /// </summary>
    public class CyCSharpSyntaxLanguage : CSharpSyntaxLanguage
    {
        public CyCSharpSyntaxLanguage()
        {
        }

        /// <summary>
        /// The base method is not called, so its handling after automatic outlining completes never
        /// runs for this language.
        /// </summary>
        protected override void OnDocumentAutomaticOutliningComplete(Document document, DocumentModificationEventArgs e)
        {
            // Fixed the first line outlining problem,
            // When the Syntax Editor is opened, the first line is toggled(Expanded first) then
            // toggled again(Collapsed).
        }

        /// <summary>
        /// Returns a highlighting style for a specified token.
        /// </summary>
        /// <param name="token">The <see cref="IToken"></see> to get a highlighting style for.</param>
        /// <returns>An <see cref="IToken"></see> reference.</returns>
        public override HighlightingStyle GetHighlightingStyle(IToken token)
        {
            // The base style is fetched first because its Key is what the saved settings are
            // looked up by.
            ActiproSoftware.SyntaxEditor.HighlightingStyle highlightingStyle = base.GetHighlightingStyle(token);
            return GetRequestedHighlightingStyle(highlightingStyle); //Task.2.5 Override default syntax settings
        }

        /// <summary>
        /// Overrides default syntax settings from XML file
        /// </summary>
        /// <param name="defaultStyle">The highlighting style which should be changed</param>
        /// <returns>An <see cref="HighlightingStyle"></see> reference.</returns>
        protected ActiproSoftware.SyntaxEditor.HighlightingStyle GetRequestedHighlightingStyle(ActiproSoftware.SyntaxEditor.HighlightingStyle defaultStyle)
        {
            ActiproSoftware.SyntaxEditor.HighlightingStyle style = defaultStyle;
            CyFontColor fontColor; // get desired syntax settings

            // Settings are acquired on every token lookup, so saved preference changes apply to
            // later lookups.
            CyFileEditorFontColorSettings settings = CyApp.AquireSettings<CyFileEditorFontColorSettings>();
            // Settings are matched by this language's Key together with the token style's Key;
            // when no entry exists, the base style is returned unchanged.
            if (settings.TryGetSetting(this.Key, defaultStyle.Key, out fontColor))
            {
                // Override the default one with the requested syntax
                style.ForeColor = fontColor.Foreground;
                style.BackColor = fontColor.Background;
                style.FontFamilyName = fontColor.FontType.FontFamily.Name;
                style.FontSize = fontColor.FontType.Size;
                // Bold and italic are always set explicitly to True or False, never left as
                // Default, so the saved font overrides any inherited value.
                style.Bold = fontColor.FontType.Bold ? DefaultableBoolean.True : DefaultableBoolean.False;;
                style.Italic = fontColor.FontType.Italic ? DefaultableBoolean.True : DefaultableBoolean.False;;
                // Strikeout and underline map only to Solid or None; other line styles are never
                // produced.
                style.StrikeOutStyle = fontColor.FontType.Strikeout ? HighlightingStyleLineStyle.Solid : HighlightingStyleLineStyle.None;
                style.UnderlineStyle = fontColor.FontType.Underline ? HighlightingStyleLineStyle.Solid : HighlightingStyleLineStyle.None;
            }
            return style;
        }
    }
}

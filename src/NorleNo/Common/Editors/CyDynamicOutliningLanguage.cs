using ActiproSoftware.ComponentModel;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

using NorleNo.Common.Base;
using NorleNo.Common.Editors.Properties;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// A language read from a definition file (conf/cylanguagedef.*.xml) whose colours and fonts
    /// follow the user's Fonts and Colors options of the text editor.
    /// </summary>
    public class CyDynamicOutliningLanguage : DynamicOutliningSyntaxLanguage
    {
        public CyDynamicOutliningLanguage()
        {
        }

        public override HighlightingStyle GetHighlightingStyle(IToken token)
        {
            return GetRequestedHighlightingStyle(base.GetHighlightingStyle(token));
        }

        /// <summary>
        /// The zero-based place of a document location in a document of this language; plain
        /// "line.column" text locations by default.
        /// </summary>
        public virtual CyFileLocation0 FindDocLoc(CyDocLoc loc, Document document)
        {
            return CyDocLoc.ParseFileEditorDocLoc(loc);
        }

        /// <summary>
        /// The style of the definition file with the font and colours the user chose for it, when
        /// the user chose any.
        /// </summary>
        protected HighlightingStyle GetRequestedHighlightingStyle(HighlightingStyle defaultStyle)
        {
            CyFontColor fontColor;
            CyFileEditorFontColorSettings settings = CyApp.AquireSettings<CyFileEditorFontColorSettings>();
            if (defaultStyle != null && settings.TryGetSetting(this.Key, defaultStyle.Key, out fontColor))
            {
                defaultStyle.ForeColor = fontColor.Foreground;
                defaultStyle.BackColor = fontColor.Background;
                defaultStyle.FontFamilyName = fontColor.FontType.FontFamily.Name;
                defaultStyle.FontSize = fontColor.FontType.Size;
                defaultStyle.Bold = fontColor.FontType.Bold ? DefaultableBoolean.True : DefaultableBoolean.False;
                defaultStyle.Italic = fontColor.FontType.Italic ? DefaultableBoolean.True : DefaultableBoolean.False;
                defaultStyle.StrikeOutStyle = fontColor.FontType.Strikeout ? HighlightingStyleLineStyle.Solid : HighlightingStyleLineStyle.None;
                defaultStyle.UnderlineStyle = fontColor.FontType.Underline ? HighlightingStyleLineStyle.Solid : HighlightingStyleLineStyle.None;
            }
            return defaultStyle;
        }
    }
}

/*
 * Builds owner-drawn context menus that list regular-expression, wildcard and replace-expression
 * entries. The constructor creates three empty menus and caches the current app and the
 * documentation plugin. Each Build method then appends items taken from Resource1 to one of those
 * menus and returns that same instance. Every item is wired to the caller's Handler, so one
 * callback receives clicks from all entries of a menu, and each item also carries its bare tag as
 * the last constructor argument.
 */
using System;
using System.Windows.Forms;
using ActiproSoftware.WinUICore;

namespace NorleNo.Framework
{  
    /// <summary>
    /// Keeps one menu per kind for its whole life; nothing here clears a menu, so a menu's contents
    /// only grow, through the Build calls.
    /// </summary>
    internal class CyFindReplaceExprBuilder
    {
        #region Members
        /// <summary>
        /// Filled by BuildRegExMenu and handed to the caller as this same object, so later changes
        /// to either reference affect both.
        /// </summary>
        private OwnerDrawContextMenu m_findRegExMenu;
        private OwnerDrawContextMenu m_findWildcardMenu;
        private OwnerDrawContextMenu m_replaceExpressionMenu;
        private NorleNo.Common.Base.CyApp m_currentApp;
        private CyDocumentationPlugin m_documentation;
        #endregion Members

        #region Methods

        /// <summary>
        /// Has the same parameters as EventHandler, but C# delegate types are not interchangeable,
        /// so every item wraps this delegate's Invoke in a new EventHandler before passing it on.
        /// </summary>
        public delegate void Handler(object sender, EventArgs e);

        /// <summary>
        /// Creates all three menus up front so each Build method only has to append items.
        /// </summary>
        public CyFindReplaceExprBuilder()
        {
            m_findRegExMenu = new OwnerDrawContextMenu();
            m_findWildcardMenu = new OwnerDrawContextMenu();
            m_replaceExpressionMenu = new OwnerDrawContextMenu();
            // Both lookups run once here and the results are kept for the builder's lifetime.
            m_currentApp = NorleNo.Common.Base.CyApp.GetCurrentApp();
            m_documentation = CyDocumentationPlugin.GetAppPlugin();
        }
        
        #region Public Methods

        /// <summary>
        /// Appends the regular-expression entries in four groups and returns the menu. Because the
        /// menu field is never reset, a second call on the same builder appends a second full set.
        /// </summary>
        public OwnerDrawContextMenu BuildRegExMenu(Handler eventHandler)
        {
            // The label joins the tag and its description with one space; the tag alone is passed
            // again as the final argument, separate from the label.
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExSingleCharacterTag + " " + Resource1.RegExSingleCharacter, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExSingleCharacterTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExZeroOrMoreTag + " " + Resource1.RegExZeroOrMore, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExZeroOrMoreTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExOneOrMoreTag + " " + Resource1.RegExOneOrMore, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExOneOrMoreTag));
            // A plain "-" entry, the WinForms separator text, built without a handler; it closes
            // the group of single-character and repeat items before the line and word anchors.
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem("-"));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExBeginningOfLineTag + " " + Resource1.RegExBeginningOfLine, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExBeginningOfLineTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExEndOfLineTag + " " + Resource1.RegExEndOfLine, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExEndOfLineTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExBeginningOfWordTag + " " + Resource1.RegExBeginningOfWord, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExBeginningOfWordTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExEndOfWordTag + " " + Resource1.RegExEndOfWord, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExEndOfWordTag));
            // Separator before the group of set, not-in-set, alternation, escape and
            // tagged-expression items.
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem("-"));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExCharInSetTag + " " + Resource1.RegExCharInSet, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExCharInSetTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExCharNotInSetTag + " " + Resource1.RegExCharNotInSet, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExCharNotInSetTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExOrTag + " " + Resource1.RegExOr, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExOrTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExEscapeCharTag + " " + Resource1.RegExEscapeChar, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExEscapeCharTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExTagExprTag + " " + Resource1.RegExTagExpr, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExTagExprTag));
            // Separator before the last group: identifier, quoted string, space/tab and integer
            // items.
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem("-"));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExCIdentTag + " " + Resource1.RegExCIdent, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExCIdentTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExQuotedStrTag + " " + Resource1.RegExQuotedStr, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExQuotedStrTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExSpaceTabTag + " " + Resource1.RegExSpaceTab, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExSpaceTabTag));
            m_findRegExMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.RegExIntTag + " " + Resource1.RegExInt, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.RegExIntTag));
            // Returns the field's menu, so the caller and this builder share one object.
            return m_findRegExMenu;
        }

        /// <summary>
        /// Appends six wildcard entries with no separators, in the same tag-plus-description form,
        /// and returns the shared menu; repeat calls append the set again.
        /// </summary>
        public OwnerDrawContextMenu BuildWildcardMenu(Handler eventHandler)
        {
            m_findWildcardMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.WildZeroOrMoreTag + " " + Resource1.WildZeroOrMore, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.WildZeroOrMoreTag));
            m_findWildcardMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.WildSingleCharTag + " " + Resource1.WildSingleChar, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.WildSingleCharTag));
            m_findWildcardMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.WildSingleDigitTag + " " + Resource1.WildSingleDigit, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.WildSingleDigitTag));
            m_findWildcardMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.WildCharInSetTag + " " + Resource1.WildCharInSet, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.WildCharInSetTag));
            m_findWildcardMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.WildCharNotInSetTag + " " + Resource1.WildCharNotInSet, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.WildCharNotInSetTag));
            m_findWildcardMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.WildEscapeCharTag + " " + Resource1.WildEscapeChar, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.WildEscapeCharTag));
            return m_findWildcardMenu;
        }

        /// <summary>
        /// Appends ten replace-expression entries and returns the shared menu; repeat calls append
        /// them again.
        /// </summary>
        public OwnerDrawContextMenu BuildReplaceExprMenu(Handler eventHandler)
        {
            // Unlike the other menus, the label here is only the description resource; the tag
            // appears solely as the final argument, not in the visible text.
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprFindWhat, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprFindWhatTag));
            // Tagged1 through Tagged9 follow in order, each paired with its own Tag resource.
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged1, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged1Tag));
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged2, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged2Tag));
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged3, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged3Tag));
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged4, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged4Tag));
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged5, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged5Tag));
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged6, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged6Tag));
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged7, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged7Tag));
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged8, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged8Tag));
            m_replaceExpressionMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource1.ReplaceExprTagged9, -1, new EventHandler(eventHandler.Invoke), Shortcut.None,Resource1.ReplaceExprTagged9Tag));
            return m_replaceExpressionMenu;
        }
        #endregion Public Methods

        #endregion Methods
    }
}

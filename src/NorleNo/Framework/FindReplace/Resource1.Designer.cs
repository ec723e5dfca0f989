namespace NorleNo.Framework.FindReplace {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the style of the StronglyTypedResourceBuilder output; the names
    // are those the code uses, the values are in Resource1.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource1() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Framework.FindReplace.Resource1", typeof(Resource1).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Bookmark All.
        /// </summary>
        public static string BookmarkAll {
            get {
                return ResourceManager.GetString("BookmarkAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression Builder.
        /// </summary>
        public static string ExpressionBuilder {
            get {
                return ResourceManager.GetString("ExpressionBuilder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ExpressionBuilderImage {
            get {
                object obj = ResourceManager.GetObject("ExpressionBuilderImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find.
        /// </summary>
        public static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find &amp;All.
        /// </summary>
        public static string FindAll {
            get {
                return ResourceManager.GetString("FindAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Quick Find.
        /// </summary>
        public static string FindCmdText {
            get {
                return ResourceManager.GetString("FindCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap FindImage {
            get {
                object obj = ResourceManager.GetObject("FindImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find in Files.
        /// </summary>
        public static string FindInFiles {
            get {
                return ResourceManager.GetString("FindInFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find in F&amp;iles.
        /// </summary>
        public static string FindInFilesCmdText {
            get {
                return ResourceManager.GetString("FindInFilesCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap FindInFilesImage {
            get {
                object obj = ResourceManager.GetObject("FindInFilesImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Find Next.
        /// </summary>
        public static string FindNext {
            get {
                return ResourceManager.GetString("FindNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find reached the starting point of the search..
        /// </summary>
        public static string FindReachedStartingPoint {
            get {
                return ResourceManager.GetString("FindReachedStartingPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find and Replace.
        /// </summary>
        public static string FindReplace {
            get {
                return ResourceManager.GetString("FindReplace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find and &amp;Replace.
        /// </summary>
        public static string FindReplaceCmdText {
            get {
                return ResourceManager.GetString("FindReplaceCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locating match....
        /// </summary>
        public static string LocatingMatch {
            get {
                return ResourceManager.GetString("LocatingMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following text was not found: {0}.
        /// </summary>
        public static string NoResultsFoundFmtString {
            get {
                return ResourceManager.GetString("NoResultsFoundFmtString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} occurrence(s) replaced in {1} file(s)..
        /// </summary>
        public static string OccurrencesReplacedInFilesFmtString {
            get {
                return ResourceManager.GetString("OccurrencesReplacedInFilesFmtString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quick &amp;Replace.
        /// </summary>
        public static string QuickReplaceCmdText {
            get {
                return ResourceManager.GetString("QuickReplaceCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Beginning of line.
        /// </summary>
        public static string RegExBeginningOfLine {
            get {
                return ResourceManager.GetString("RegExBeginningOfLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Beginning of word.
        /// </summary>
        public static string RegExBeginningOfWord {
            get {
                return ResourceManager.GetString("RegExBeginningOfWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any one character in the set.
        /// </summary>
        public static string RegExCharInSet {
            get {
                return ResourceManager.GetString("RegExCharInSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any one character not in the set.
        /// </summary>
        public static string RegExCharNotInSet {
            get {
                return ResourceManager.GetString("RegExCharNotInSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C/C++ identifier.
        /// </summary>
        public static string RegExCIdent {
            get {
                return ResourceManager.GetString("RegExCIdent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End of line.
        /// </summary>
        public static string RegExEndOfLine {
            get {
                return ResourceManager.GetString("RegExEndOfLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End of word.
        /// </summary>
        public static string RegExEndOfWord {
            get {
                return ResourceManager.GetString("RegExEndOfWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Escape special character.
        /// </summary>
        public static string RegExEscapeChar {
            get {
                return ResourceManager.GetString("RegExEscapeChar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Integer.
        /// </summary>
        public static string RegExInt {
            get {
                return ResourceManager.GetString("RegExInt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or more.
        /// </summary>
        public static string RegExOneOrMore {
            get {
                return ResourceManager.GetString("RegExOneOrMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Or.
        /// </summary>
        public static string RegExOr {
            get {
                return ResourceManager.GetString("RegExOr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quoted string.
        /// </summary>
        public static string RegExQuotedStr {
            get {
                return ResourceManager.GetString("RegExQuotedStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any single character.
        /// </summary>
        public static string RegExSingleCharacter {
            get {
                return ResourceManager.GetString("RegExSingleCharacter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Space or tab.
        /// </summary>
        public static string RegExSpaceTab {
            get {
                return ResourceManager.GetString("RegExSpaceTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag expression.
        /// </summary>
        public static string RegExTagExpr {
            get {
                return ResourceManager.GetString("RegExTagExpr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zero or more.
        /// </summary>
        public static string RegExZeroOrMore {
            get {
                return ResourceManager.GetString("RegExZeroOrMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Regular Expressions.
        /// </summary>
        public static string RegularExpressions {
            get {
                return ResourceManager.GetString("RegularExpressions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace.
        /// </summary>
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace &amp;All.
        /// </summary>
        public static string ReplaceAll {
            get {
                return ResourceManager.GetString("ReplaceAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find what text.
        /// </summary>
        public static string ReplaceExprFindWhat {
            get {
                return ResourceManager.GetString("ReplaceExprFindWhat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 1.
        /// </summary>
        public static string ReplaceExprTagged1 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 2.
        /// </summary>
        public static string ReplaceExprTagged2 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 3.
        /// </summary>
        public static string ReplaceExprTagged3 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 4.
        /// </summary>
        public static string ReplaceExprTagged4 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 5.
        /// </summary>
        public static string ReplaceExprTagged5 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 6.
        /// </summary>
        public static string ReplaceExprTagged6 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 7.
        /// </summary>
        public static string ReplaceExprTagged7 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 8.
        /// </summary>
        public static string ReplaceExprTagged8 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tagged expression 9.
        /// </summary>
        public static string ReplaceExprTagged9 {
            get {
                return ResourceManager.GetString("ReplaceExprTagged9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ReplaceImage {
            get {
                object obj = ResourceManager.GetObject("ReplaceImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace in Files.
        /// </summary>
        public static string ReplaceInFiles {
            get {
                return ResourceManager.GetString("ReplaceInFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace in File&amp;s.
        /// </summary>
        public static string ReplaceInFilesCmdText {
            get {
                return ResourceManager.GetString("ReplaceInFilesCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ReplaceInFilesImage {
            get {
                object obj = ResourceManager.GetObject("ReplaceInFilesImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Skip File.
        /// </summary>
        public static string SkipFile {
            get {
                return ResourceManager.GetString("SkipFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wildcards.
        /// </summary>
        public static string Wildcards {
            get {
                return ResourceManager.GetString("Wildcards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any one character in the set.
        /// </summary>
        public static string WildCharInSet {
            get {
                return ResourceManager.GetString("WildCharInSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any one character not in the set.
        /// </summary>
        public static string WildCharNotInSet {
            get {
                return ResourceManager.GetString("WildCharNotInSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Escape special character.
        /// </summary>
        public static string WildEscapeChar {
            get {
                return ResourceManager.GetString("WildEscapeChar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any single character.
        /// </summary>
        public static string WildSingleChar {
            get {
                return ResourceManager.GetString("WildSingleChar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any single digit.
        /// </summary>
        public static string WildSingleDigit {
            get {
                return ResourceManager.GetString("WildSingleDigit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zero or more of any character.
        /// </summary>
        public static string WildZeroOrMore {
            get {
                return ResourceManager.GetString("WildZeroOrMore", resourceCulture);
            }
        }
    }
}

/*
 * Builds collapsible regions for a tag-based document. A start-tag token opens a region and an
 * end-tag token closes it, both under one outlining key. When a node's collapsed text is set, the
 * first name attribute on the tag's line becomes the label in braces. A tag line that still holds
 * the word "expanded" after attribute values are stripped adds the node to the default expansion
 * list and may move the default opening position to that line. The two read-only properties expose
 * that list and position, so they reflect only nodes already passed through
 * SetOutliningNodeCollapsedText; "outline" locations are resolved by a depth-first search for a
 * node with a matching name.
 */
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using ActiproSoftware.SyntaxEditor;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Editors
{
    class CyRptDynamicOutliningLanguage : CyDynamicOutliningLanguage, ICyStartDefaultPositionLanguage, ICyStartDefaultExpansionLanguage
    {
        // start default position
        private DocumentPosition m_docPos;

        // start default expansion nodes	
        private List<OutliningNode> m_expNodes;

        public CyRptDynamicOutliningLanguage() : base() 
        {
            // The opening position stays at line 0 until an expanded node is recorded; see
            // SetOutliningNodeCollapsedText.
            m_docPos = new DocumentPosition(0, 0);
            m_expNodes = new List<OutliningNode>();
        }

        public DocumentPosition DefaultOpeningPosition
        {
            get { return m_docPos; }
        }

        public IEnumerable<OutliningNode> DefaultExpansionNodes
        {
            // Returns the field itself rather than a copy, so later calls to
            // SetOutliningNodeCollapsedText add to a sequence a caller already holds.
            get { return m_expNodes; }
        }

        public override void GetTokenOutliningAction(ActiproSoftware.SyntaxEditor.TokenStream tokenStream, ref string outliningKey, ref ActiproSoftware.SyntaxEditor.OutliningNodeAction tokenAction)
        {
            IToken token = tokenStream.Peek();

            // Only these two token keys produce an action; for any other token, outliningKey and
            // tokenAction keep the values the caller passed in.
            switch (token.Key)
            {
                case "StartTagStartToken":
                    outliningKey = "ScopeRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;
                case "EndTagEndToken":
                    outliningKey = "ScopeRegion";
                    tokenAction = OutliningNodeAction.End;
                    break;
            }
        }

        public override void SetOutliningNodeCollapsedText(ActiproSoftware.SyntaxEditor.OutliningNode node)
        {
			TokenCollection tokens = node.Document.Tokens;
            // The node's start offset is mapped back to its token so the switch can tell which
            // token kind opened the region.
            int tokenIndex = tokens.IndexOf(node.StartOffset);
			
            switch (tokens[tokenIndex].Key)
            {
                case "StartTagStartToken":
                    int offset = tokens[tokenIndex].TextRange.FirstOffset;
                    int endOffset = tokens[tokenIndex].TextRange.EndOffset;
                    DocumentPosition pos = node.Document.OffsetToPosition(offset);
                    // The whole line holding the token is read, so attributes anywhere on that
                    // line count, including those of other tags sharing the line.
                    string source = node.Document.Lines[pos.Line].Text;
                    
                    // Remove attributes, so that their values are not taken
                    // for the expanded marker
                    Regex trimAttribRgx = new Regex("[a-z]+=\"[^\"]*\"");
                    // Example: <node name="expanded"> becomes <node > and is not taken as
                    // expanded, while <node name="A" expanded> keeps the bare word. Contains is a
                    // plain substring test, so any remaining text holding "expanded", such as a
                    // tag name, also counts.
                    string trimSource = trimAttribRgx.Replace(source, "");
                    
                    // Look for nodes that are marked expanded and record them as 
                    // default expansion nodes
                    if (trimSource.Contains("expanded"))
                    {
                        // Keeps the earliest expanded line. The position counts as unset until
                        // the first expanded node is recorded.
                        if (m_expNodes == null || m_expNodes.Count == 0 || m_docPos.Line > pos.Line)
                        {
                            m_docPos = pos;
                        }
                        if (m_expNodes == null)
                        {
                            m_expNodes = new List<OutliningNode>();
                        }
                        // Entries are only added here; a node passed in again is appended again.
                        m_expNodes.Add(node);
                    }
                    
		    // Parse name from node declaration
                    Regex nameRegex = new Regex("name=\"([^\"]*)\"");
                    // The name is matched against the untrimmed line, because stripping removed
                    // the name attribute along with the others.
                    Match nameMatch = nameRegex.Match(source);

                    if (nameMatch.Success)
                    {
                        source = nameMatch.Groups[1].Value;
                    }
                    else
                    {
                        source = "...";
                    }

                    // Example: name="Main" gives the collapsed text {Main}; a tag line without a
                    // name attribute gives {...}.
                    node.CollapsedText = "{" + source + "}";
                    break; 
            }
        }

        /// <summary>
        /// In the "outline" namespace, loc.FileLoc is taken as a node name, and a match yields the
        /// position of that node's start within the same file name.
        /// </summary>
        public override CyFileLocation0 FindDocLoc(CyDocLoc loc, Document document)
        {
            if (loc.NameSpace == "outline")
            {
                OutliningNode node = FindNodeWithName(document.Outlining.RootNode, loc.FileLoc);
                if (node != null)
                {
                    DocumentPosition pos = document.OffsetToPosition(node.StartOffset);
                    return new CyFileLocation0(loc.FileName, pos);
                }
            }
            // Reached when the namespace differs or no node carries the name.
            return base.FindDocLoc(loc, document);
        }

        /// <summary>
        /// Searches pre-order: a node is tested before its children, so the first match in tree
        /// order wins; null means no node at or under this one has the name.
        /// </summary>
        private static OutliningNode FindNodeWithName(OutliningNode node, string name)
        {
            if (node == null){
                return null;
            }

            TokenCollection tokens = node.Document.Tokens;
            int tokenIndex = tokens.IndexOf(node.StartOffset);

            // Nodes opened by any other token kind are not tested themselves, but their children
            // are still searched below.
            switch (tokens[tokenIndex].Key)
            {
                case "StartTagStartToken":
                    int offset = tokens[tokenIndex].TextRange.FirstOffset;
                    int endOffset = tokens[tokenIndex].TextRange.EndOffset;
                    DocumentPosition pos = node.Document.OffsetToPosition(offset);
                    string source = node.Document.Lines[pos.Line].Text;

                    // Parse name from node declaration
                    Match nameMatch = Regex.Match(source, "name=\"([^\"]*)\"");

                    // The comparison is exact and case-sensitive, and only the first name
                    // attribute on the tag's line is considered.
                    if (nameMatch.Success && nameMatch.Groups[1].Value == name)
                    {
                        return node;
                    }
                    break;
            }

            foreach (OutliningNode child in node)
            {
                OutliningNode match = FindNodeWithName(child, name);
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }

        protected override void OnDocumentTextChanged(Document document, DocumentModificationEventArgs e)
        {
            base.OnDocumentTextChanged(document, e);
        }
    }
}

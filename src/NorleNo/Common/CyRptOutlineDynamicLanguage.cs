/*
 * Outlines a tag-based document, with start tags opening a "ScopeRegion" node and end tags closing
 * it. When the editor asks for a node's collapsed text, the start tag's line is also checked for a
 * bare expanded keyword. Matching nodes are collected for DefaultExpansionNodes, and the topmost
 * one sets DefaultOpeningPosition, so both properties only fill as collapsed text is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
using System.Text.RegularExpressions;

namespace NorleNo.Common
{
    internal class CyRptOutlineDynamicLanguage : DynamicOutliningSyntaxLanguage, ICyStartDefaultPositionLanguage, ICyStartDefaultExpansionLanguage
    {
        DocumentPosition m_docPos;
        List<OutliningNode> m_expNodes;

        /// <summary>
        /// Leaves both fields unassigned; the null check at the expansion step creates the list
        /// lazily.
        /// </summary>
        public CyRptOutlineDynamicLanguage()
            : base()
        {
        }
        public CyRptOutlineDynamicLanguage(string key, bool secure)
            : base(key, secure)
        {
            m_docPos = new DocumentPosition(0, 0);
            m_expNodes = new List<OutliningNode>();
        }

        public DocumentPosition DefaultOpeningPosition
        {
            get { return m_docPos; }
        }

        public IEnumerable<OutliningNode> DefaultExpansionNodes
        {
            get { return m_expNodes; }
        }

        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
        {
            IToken curToken = tokenStream.Peek();

            // Tokens with any other key leave both ref arguments untouched.
            switch (curToken.Key)
            {
                // Ones to start a section
                case "StartTagStartToken":
                    outliningKey = "ScopeRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                // Ones to Stop a section
                case "EndTagEndToken":
                    outliningKey = "ScopeRegion";
                    tokenAction = OutliningNodeAction.Stop;
                    break;
            }
        }

        public override void SetOutliningNodeCollapsedText(OutliningNode node)
        {
            TokenCollection tokens = node.Document.Tokens;
            // The node's start offset is expected to fall on the tag's opening token, so its key
            // selects the case below.
            int idx = tokens.IndexOf(node.StartOffset);

            switch (tokens[idx].Key)
            {
                // Ones to start a section
                case "StartTagStartToken":
                    int nSpos = tokens[idx].TextRange.FirstOffset;
                    int nEpos = tokens[idx].TextRange.EndOffset;
                    
                    DocumentPosition pos = node.Document.OffsetToPosition(nSpos);

                    // The whole line is read, so a second tag on the same line shares its
                    // attributes.
                    string strLine = node.Document.Lines[pos.Line].Text;
                    Regex atrRegex = new Regex("[a-z]+=\"[^\"]*\"");
                    // Stripping lowercase name="value" pairs means expanded="true" does not count,
                    // while `<s name="A" expanded>` leaves "<s  expanded>" and does.
                    string moddedLine = atrRegex.Replace(strLine, "");
                    if (moddedLine.Contains("expanded"))
                    {
                        // The position counts as unset until the first expanded section is
                        // recorded; after that the topmost expanded section wins.
                        if (m_expNodes == null || m_expNodes.Count == 0 || m_docPos.Line > pos.Line)
                            m_docPos = pos;

                        if (m_expNodes == null)
                            m_expNodes = new List<OutliningNode>();

                        m_expNodes.Add(node);
                    }

                    // The first name attribute on the line gives the label, so `name="Intro"`
                    // yields "{Intro}", and a tag with no name yields "{...}".
                    Regex r = new Regex("name=\"([^\"]*)\"");
                    Match m = r.Match(strLine);
                    if (m.Success)
                        strLine = m.Groups[1].Value;
                    else
                        strLine = "...";
                    node.CollapsedText = "{" + strLine + "}";
                    
                    break;
            }
        }

    }
}

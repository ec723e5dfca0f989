namespace NorleNo.Common
{
    using ActiproSoftware.SyntaxEditor;
    using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

    /// <summary>Customizes the VLOG dynamic syntax language</summary>
    internal class CyVlogOutlineDynamicLanguage : DynamicOutliningSyntaxLanguage
    {
        /// <summary>Initializes a new instance of the CyVlogOutlineDynamicLanguage class.</summary>
        public CyVlogOutlineDynamicLanguage()
            : base()
        {
        }

        /// <summary>Initializes a new instance of the CyVlogOutlineDynamicLanguage class.</summary>
        /// <param name="key">The unique key for the language.</param>
        /// <param name="secure">Indicates whether the language definition should be parsed in secure mode.</param>
        public CyVlogOutlineDynamicLanguage(string key, bool secure)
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
            // Peek reads the token without moving the stream, which the outliner needs to keep its
            // position.
            IToken token = tokenStream.Peek();
            switch(token.Key)
            {
                case "ReservedWordToken":
                    // The comparison uses the case-corrected text and is exact, so only these
                    // spellings start or end a block region.
                    if(token.AutoCaseCorrectText.Equals("begin") || token.AutoCaseCorrectText.Equals("module"))
                    {
                        outliningKey = "ReservedWordRegion";
                        tokenAction = OutliningNodeAction.Start;
                    }
                    else if(token.AutoCaseCorrectText.Equals("end") || token.AutoCaseCorrectText.Equals("endmodule"))
                    {
                        outliningKey = "ReservedWordRegion";
                        tokenAction = OutliningNodeAction.End;
                    }
                    break;

                case "ReservedWordToken2":
                    // All of these share one key with `endif, so regions pair by nesting; `elsif
                    // opens no region and stays inside the one its `ifdef or `ifndef started.
                    if(token.AutoCaseCorrectText.Equals("`ifdef") || token.AutoCaseCorrectText.Equals("`ifndef") || token.AutoCaseCorrectText.Equals("`celldefine"))
                    {
                        outliningKey = "ReservedWord2Region";
                        tokenAction = OutliningNodeAction.Start;
                    }
                    else if(token.AutoCaseCorrectText.Equals("`endif") || token.AutoCaseCorrectText.Equals("`endcelldefine"))
                    {
                        outliningKey = "ReservedWord2Region";
                        tokenAction = OutliningNodeAction.End;
                    }
                    break;

                case "MultiLineCommentStartToken":
                    outliningKey = "MultiLineRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "MultiLineCommentEndToken":
                    outliningKey = "MultiLineRegion";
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
            // The opening token's key picks the label; begin/module regions match no case and keep
            // whatever collapsed text the base class gave them.
            int index = tokens.IndexOf(node.StartOffset);
            switch(tokens[index].Key)
            {
                case "ReservedWordToken2":
                    // Directive regions show only an ellipsis, so the directive name is hidden
                    // while collapsed.
                    node.CollapsedText = "...";
                    break;

                case "MultiLineCommentStartToken":
                    node.CollapsedText = "/* ... */";
                    break;
            }
        }
    }
}

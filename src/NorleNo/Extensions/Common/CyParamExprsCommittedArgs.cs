namespace NorleNo.Extensions.Common
{
    /// <summary>Holds data raised when parameter expressions are committed.</summary>
    public class CyParamExprsCommittedArgs
    {
        /// <summary>Holds common state information required for extending the param editor.</summary>
        public NorleNo.Extensions.Gde.ICyInstQuery_v1 InstQuery { get; private set; }
        
        /// <summary> Holds the param editor.  For example, this can be used to retrieve param tab contols.</summary>
        public ICyParamEditor Editor { get; private set; }
        
        /// <summary> Holds the param names that were committed.</summary>
        public System.Collections.Generic.HashSet<string> CommittedParamNames { get; private set; }

        /// <summary>
        /// The set is stored by reference rather than copied, so it reflects later changes made by
        /// whoever built it.
        /// </summary>
        internal CyParamExprsCommittedArgs(Gde.ICyInstQuery_v1 instQuery, ICyParamEditor editor, System.Collections.Generic.HashSet<string> committedParamNames) {
            InstQuery = instQuery;
            Editor = editor; 
            CommittedParamNames = committedParamNames;
        }
    }
}

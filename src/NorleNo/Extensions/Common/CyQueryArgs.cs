namespace NorleNo.Extensions.Common
{
    /// <summary>Provides common state information required to extend the parameter editor.</summary>
    public class CyQueryArgs
    {
        /// <summary>Holds common state information pertaining to the instance used in the param editor.</summary>
        public Gde.ICyInstQuery_v1 InstQuery { get; private set; }
        ///<summary>Holds common state information for terminals used in the param editor.</summary>
        public Gde.ICyTerminalQuery_v1 TermQuery { get; private set; }

        ///<summary>Use this constructor to create this object.</summary>
        public CyQueryArgs(NorleNo.Extensions.Gde.ICyInstQuery_v1 instQuery, NorleNo.Extensions.Gde.ICyTerminalQuery_v1 termQuery) {
            // Both values are stored unchecked, so either one may be null.
            InstQuery = instQuery;
            TermQuery = termQuery;
        }
    }
}

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// This is used in the return type for the ICyEngine expression 
    /// evaluator and by the local variable watch evaluation.
    /// 
    /// This class is immutable.
    /// </summary>
    public class CyReturnedVariableType
    {
        /// <summary>
        /// The variable name (either alias, argument or variable name).
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// The variable expression.
        /// </summary>
        public readonly string Expression;

        /// <summary>
        /// The type of the element.  In C language user-defined types are
        /// prefixed with struct, enum, or union as necessary.
        /// </summary>
        public readonly string Type;

        /// <summary>
        /// If expandable this represents the number of children.  If the variable
        /// is not expandable this will be 0
        /// </summary>
        public readonly int NumChildren;

        /// <summary>
        /// Size and Address are set only by the six-argument constructor; the four-argument one
        /// leaves Size at 0 and Address null.
        /// </summary>
        public readonly int Size;

        public readonly string Address;

        /// <summary>
        /// False when Address is either null or empty, which covers every object built with the
        /// four-argument constructor.
        /// </summary>
        public bool HasAddress { get { return !string.IsNullOrEmpty(this.Address); } }

        /// <summary>
        /// This constructor builds a variable type returned to client from
        /// the debug interface.
        /// </summary>
        /// <param name="name">The name of the variable.</param>        
        /// <param name="expression">The expression used to evaluate this variable.</param>
        /// <param name="type">The type of the variable.</param>
        /// <param name="numChildren">If non-zero this type has that many children.</param>
        public CyReturnedVariableType(string name, string expression, string type, int numChildren)
        {
            this.Name = name;
            this.Expression = expression;
            this.Type = type;
            this.NumChildren = numChildren;
        }

        public CyReturnedVariableType(string name, string expression, int size, string address, string type, int numChildren)
        {
            Size = size;
            Address = address;
            this.Name = name;
            this.Expression = expression;
            this.Type = type;
            this.NumChildren = numChildren;
        }
     }
}

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// How a state variable takes its values: discrete steps, or any value between a minimum and
    /// a maximum.
    /// </summary>
    public enum DataType
    {
        DISCRETE,
        CONTINUOUS,
    }

    /// <summary>
    /// Where a state variable is seen: within its component, or design-wide.
    /// </summary>
    public enum CyStateVarVisibility
    {
        Local,
        Global,
    }

    /// <summary>
    /// A state variable of a component: its storage (size in bits, sign, element or array), its
    /// scope and its value style. Variables the component defines itself are not user-editable.
    /// </summary>
    public class CyStateVariable
    {
        public CyStateVariable(string name)
        {
            Name = name;
            StorageSize = 8;
            NumElements = 1;
            UserEditable = true;
        }

        public CyStateVariable(CyStateVariable src)
        {
            Name = src.Name;
            StorageSize = src.StorageSize;
            IsSigned = src.IsSigned;
            IsArray = src.IsArray;
            NumElements = src.NumElements;
            Visibility = src.Visibility;
            DataType = src.DataType;
            ContinuousMin = src.ContinuousMin;
            ContinuousMax = src.ContinuousMax;
            UserEditable = src.UserEditable;
        }

        public string Name { get; set; }
        /// <summary>Size of one element in bits.</summary>
        public int StorageSize { get; set; }
        public bool IsSigned { get; set; }
        public bool IsArray { get; set; }
        public int NumElements { get; set; }
        public CyStateVarVisibility Visibility { get; set; }
        public DataType DataType { get; set; }
        public double ContinuousMin { get; set; }
        public double ContinuousMax { get; set; }
        public bool UserEditable { get; set; }

        /// <summary>The name with the element count of an array ("buf[4]").</summary>
        public string FullName
        {
            get { return IsArray ? string.Format("{0}[{1}]", Name, NumElements) : Name; }
        }
    }
}

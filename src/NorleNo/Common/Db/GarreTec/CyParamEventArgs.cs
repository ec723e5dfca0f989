using System;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{   
    /// <summary>
    /// Possible bit flag attributes for a component parameter.
    /// </summary>
    [Flags()]
    public enum CyParamAttr : uint
    {
        /// <summary>
        /// No attributes are present.
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// Display this property when hovering over the associated symbol.
        /// </summary>
        DisplayOnHover = 0x00000001,
        /// <summary>
        /// This property is read only.
        /// </summary>
        ReadOnly = 0x00000002,
        /// <summary>
        /// This property is associated with hardware.
        /// </summary>
        Hardware = 0x00000004,
        /// <summary>
        /// Display this property.
        /// </summary>
        Visible = 0x00000008,
        /// <summary>
        /// This property should not be deleted when a component's API is deleted.
        /// </summary>
        Formal = 0x00000010,
        /// <summary>
        /// This property was built in when the component instance was created.
        /// </summary>
        Builtin = 0x00000020,
        /// <summary>
        /// Only allow the user to change certain parameters of the definition expression.
        /// </summary>
        FrozenDefinition = 0x00000040,
        /// <summary>
        /// Display the value if it can be evaluated.
        /// </summary>
        DisplayEvaluated = 0x00000080,
        /// <summary>
        /// Evauluate this parameter when copying and pasting.
        /// </summary>
        EvalOnCopy = 0x00000100,
        /// <summary>
        /// Check the range of this parameter.
        /// </summary>
        RangeCheck = 0x00000200,
    }

    /// <summary>
    /// Provides parameter related data for an event.
    /// </summary>
    public class CyParamEventArgs : EventArgs
    {
        /// <summary>
        /// Set only in the constructor; the Param property has no setter.
        /// </summary>
        private CyCompDevParam m_param;

        /// <summary>
        /// Gets the parameter associated with the event.
        /// </summary>
        public CyCompDevParam Param
        {
            get { return m_param; }
        }

        /// <summary>
        /// The parameter is stored as given; a null value is not checked.
        /// </summary>
        public CyParamEventArgs(CyCompDevParam param)
        {
            m_param = param;
        }
    }
}

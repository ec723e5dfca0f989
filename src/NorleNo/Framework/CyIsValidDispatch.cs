using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// How a command target answers ICyCommandTarget.IsValid for one command: always, never, by
    /// its base class, or by asking a delegate. Targets keep one per command id.
    /// </summary>
    public class CyIsValidDispatch
    {
        /// <summary>
        /// The answers; the parts name them in several ways, each name standing for one of the
        /// first five values.
        /// </summary>
        public enum CyDispatchOption
        {
            Enabled = 0,
            Disabled = 1,
            /// <summary>Handled by the base implementation of IsValid.</summary>
            DefaultImplementation = 2,
            /// <summary>The delegate answers.</summary>
            CallDelegateArg = 3,
            /// <summary>A command that is no longer offered; answered as disabled.</summary>
            Deprecated = 4,

            AlwaysEnable = Enabled, AlwaysValid = Enabled, ALWAYS_VALID = Enabled, Valid = Enabled,
            AlwaysDisable = Disabled, AlwaysInvalid = Disabled, NEVER_VALID = Disabled, Invalid = Disabled,
            Base = DefaultImplementation, CALL_BASE = DefaultImplementation, Passthrough = DefaultImplementation,
            CheckDelegate = CallDelegateArg, DelegateAlways = CallDelegateArg, Delegate = CallDelegateArg, CALL_DELEGATE = CallDelegateArg,
        }

        public CyIsValidDispatch(CyDispatchOption option)
            : this(option, null)
        {
        }

        public CyIsValidDispatch(CyDispatchOption option, Func<bool> isValid)
        {
            Option = option;
            Delegate = isValid;
        }

        public CyDispatchOption Option { get; private set; }

        /// <summary>The delegate that answers for CallDelegateArg.</summary>
        public Func<bool> Delegate { get; private set; }
    }
}

/*
 * Gives each automatic response type one shared wrapper object and converts implicitly both ways
 * between wrapper and enum value. Converting an enum value picks the matching static field, and
 * converting back reads the value that field was built with.
 */
using NorleNo.JalneMex;

namespace NorleNo.Common.Base
{
    public class CyStsMsgResult
    {
        public static readonly CyStsMsgResult OK = new CyStsMsgResult(CyAutoStsMsgResponseType.OK);
        public static readonly CyStsMsgResult OK_CANCEL = new CyStsMsgResult(CyAutoStsMsgResponseType.OK_CANCEL);
        public static readonly CyStsMsgResult YES_NO = new CyStsMsgResult(CyAutoStsMsgResponseType.YES_NO);
        public static readonly CyStsMsgResult YES_NO_CANCEL = new CyStsMsgResult(CyAutoStsMsgResponseType.YES_NO_CANCEL);
        public static readonly CyStsMsgResult RETRY_CANCEL = new CyStsMsgResult(CyAutoStsMsgResponseType.RETRY_CANCEL);
        public static readonly CyStsMsgResult NO_DISPLAY = new CyStsMsgResult(CyAutoStsMsgResponseType.NO_DISPLAY);
        public static readonly CyStsMsgResult NOT_VALID = new CyStsMsgResult(CyAutoStsMsgResponseType.NOT_VALID);

        public CyAutoStsMsgResponseType StsMsgResponseType { get; private set; }

        /// <summary>
        /// Private, so callers can get instances only through the static fields or the conversion
        /// below.
        /// </summary>
        private CyStsMsgResult(CyAutoStsMsgResponseType responseType)
        {
            StsMsgResponseType = responseType;
        }

        /// <summary>
        /// A null wrapper throws here, because its property is read with no null check.
        /// </summary>
        public static implicit operator CyAutoStsMsgResponseType(CyStsMsgResult result)
        {
            return result.StsMsgResponseType;
        }

        /// <summary>
        /// Returns the shared field rather than a new object; for example, YES_NO maps to the
        /// YES_NO field, which converts back to YES_NO.
        /// </summary>
        public static implicit operator CyStsMsgResult(CyAutoStsMsgResponseType responseType)
        {
            CyAutoStsMsgResponseType type = responseType;

            switch (type)
            {
                case CyAutoStsMsgResponseType.NOT_VALID:
                    return NOT_VALID;
                case CyAutoStsMsgResponseType.OK:
                    return OK;
                case CyAutoStsMsgResponseType.OK_CANCEL:
                    return OK_CANCEL;
                case CyAutoStsMsgResponseType.YES_NO:
                    return YES_NO;
                case CyAutoStsMsgResponseType.YES_NO_CANCEL:
                    return YES_NO_CANCEL;
                case CyAutoStsMsgResponseType.RETRY_CANCEL:
                    return RETRY_CANCEL;
                case CyAutoStsMsgResponseType.NO_DISPLAY:
                    return NO_DISPLAY;
                // Any value outside the named members, such as an integer cast to the enum, falls
                // back to the NOT_VALID field.
                default:
                    return NOT_VALID;
            }
        }
    }
}

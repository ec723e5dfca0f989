/*
 * Accepts text only if it parses strictly as an unsigned long within fixed inclusive bounds.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    public class CyNumericInputValidator : ICyInputValidator
    {
        private readonly ulong m_minVal;
        private readonly ulong m_maxVal;

        public CyNumericInputValidator(ulong minVal, ulong maxVal)
        {
            m_maxVal = maxVal;
            m_minVal = minVal;
        }


        public bool IsValid(string input)
        {
            ulong val;
            var success = CyBasic.ParseUnsignedLongStrict(input, out val);

            // Both bounds are inclusive: with min 1 and max 10, "10" passes and "0" fails. A
            // failed parse fails whatever val holds.
            return success && val >= m_minVal && val <= m_maxVal;
        }
    }
}

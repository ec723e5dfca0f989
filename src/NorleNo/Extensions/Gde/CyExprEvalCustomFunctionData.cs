/*
 * Immutable record of a custom expression function's text, display text and description, each set
 * once by the constructor.
 */
namespace NorleNo.Extensions.Gde
{
    public class CyExprEvalCustomFunctionData
    {
        public readonly string Text;
        public readonly string DisplayText;
        public readonly string Description;

        public CyExprEvalCustomFunctionData(string text, string displayText, string description)
        {
            Text = text;
            DisplayText = displayText;
            Description = description;
        }
    }
}

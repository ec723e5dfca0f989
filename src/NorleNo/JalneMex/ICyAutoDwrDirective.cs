/*
 * A read-only directive made of a name, a type and a string value.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrDirective
    {
        string Name { get; }
        CyAutoDwrDirectiveType Type { get; }
        string Value { get; }
    }
}

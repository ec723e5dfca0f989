/*
 * A shape with a highlight flag that callers can both read and set.
 */
namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyModelHighlightShape
    {
        bool HasHighlight { get; set; }
    }
}

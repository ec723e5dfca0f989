namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A document that pasted or dropped items can be put into (ICyPastable.PasteIntoTarget).
    /// </summary>
    public interface ICyPasteTarget
    {
    }
}

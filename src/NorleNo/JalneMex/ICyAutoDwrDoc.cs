/*
 * A document whose categories are fetched by enum into a generically typed model, with undo and
 * redo.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrDoc : ICyAutoFwkDoc
    {
        CyAutoErr GetCategory<T>(CyAutoDwrCategory type, out T model) where T : class, ICyAutoDwrCategory;

        CyAutoErr Undo();
        CyAutoErr Redo();
    }
}

/*
 * Contract for editing a CyAnnotation; the edit result comes back as a string.
 */
namespace NorleNo.Common.Db.GarreTec
{
	public interface ICyAnnotationEditor
	{
        string Edit(CyAnnotation ann);
    }
}

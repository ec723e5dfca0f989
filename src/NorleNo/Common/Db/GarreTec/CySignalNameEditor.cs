namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Annotation editor for signal names, using the Signal Name dialog
    /// </summary>
    public class CySignalNameEditor : ICyAnnotationEditor
    {
        /// <summary>
        /// Constructor for CySignalNameEditor
        /// </summary>
        public CySignalNameEditor()
        {

        }

        /// <summary>
        /// Displays the name dialog for signal names and returns the name that was entered. 
        /// </summary>
        /// <param name="ann">The CyAnnotation whose label is being edited</param>
        public string Edit(CyAnnotation ann)
        {
            CySignalNameDialog snd = new CySignalNameDialog();

            // Whatever the dialog returns is handed straight back as the new label text; this
            // editor does no validation of its own.
            return snd.ShowNameDialog(ann);
        }
    }
}

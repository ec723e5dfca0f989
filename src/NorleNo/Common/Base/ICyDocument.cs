using System;
using NorleNo.JalneMex;

namespace NorleNo.Common.Base {
    /// <summary>
    /// Document hosted by the document manager. Mode strings must be unique among documents.
    /// </summary>
    public interface ICyDocument : ICyLoadedFile {
        void SuspendMouseDownHandling();
        void ResumeMouseDownHandling();
        void ShowDoc( bool giveFocus );
        void SetAsFocused();
        /// <summary>
        /// Renames the current doc.
        /// </summary>
        /// <param name="newName">The new declared name of the document.</param>
        void RenameDoc( string newName, bool canonical);

        /// <summary>
        /// Indicates if the SaveAs menu item should be enabled
        /// for given opened document. What is the physical representation
        /// for the opened document (file in the disk/node in zip file).
        /// Used for lo level and automation save as.
        /// </summary>
        bool IsSaveAsMenuItemCurrentlyValid { get; }
        /// <summary>
        /// Gets parameters for current Save As operation.
        /// </summary>
        /// <returns>Save As Parameters</returns>
        CyAutoFwkSaveAsInfo GetSaveAsInfo();
        /// <summary>
        /// Gets parameters for current Save As operation.
        /// </summary>
        /// <returns>Save As Parameters</returns>
        CyAutoFwkSaveAsInfo GetSaveAsInfo( string canonicalName);

        /// <summary>
        /// The document itself with this functions
        /// executes save as. Don't call IsValid prior
        /// </summary>
        CyAutoErr SaveAs( CyAutoFwkSaveAsInfo info );

        /// <summary>
        /// Explicitly closes the doc.
        /// </summary>
        void CloseDoc();

        /// <summary>
        /// The "visible name" of the doc.
        /// </summary>
        string TabText { get; set; }

        /// <summary>
        /// String representing the mode of the doc for the DocMgr.  Each mode must be unique.
        /// </summary>
        string Mode { get; }

        /// <summary>
        /// clearCache tells the document whether cached restriction data must be dropped.
        /// </summary>
        void RestrictionsUpdated( bool clearCache );

        void OpenedInDocMgr();

        /// <summary>
        /// Returns the automation-facing wrapper of this document.
        /// </summary>
        ICyAutoFwkDoc CreateAutomationProxy();
    }
}

using MigraDocCore.DocumentObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    /// <summary>
    /// Contract for turning a MigraDoc document into an output file: call SetDocument, then
    /// RenderDocument, then SaveFile, and Close once done.
    /// </summary>
    public interface IDocRenderer
    {
        /// <summary>
        /// Sets the document to render as a PDF
        /// </summary>
        void SetDocument(Document doc);
        /// <summary>
        /// Renders the document previous set by SetDocument
        /// </summary>
        /// <param name="worker">Worker used to increment the progress bar while rendering</param>
        /// <param name="renderPercentStart">Percentage of progress bar that should be used as baseline for this action</param>
        /// <param name="renderPercentFinish">Percentage of progress bar that should be used to be complete for this action</param>
        /// <returns>True if the render was successful, otherwise false</returns>
        bool RenderDocument(BackgroundWorker worker, int renderPercentStart, int renderPercentFinish);
        /// <summary>
        /// Saves the document
        /// </summary>
        bool SaveFile(string filePath);
        /// <summary>
        /// Disposes any memory allocated by the renderer
        /// </summary>
        void Close();
        /// <summary>
        /// Gets the extension of the file (including preceding "."
        /// </summary>
        /// <returns>string object if extention found, otherwise null</returns>
        string GetFileExtension();

    }
}

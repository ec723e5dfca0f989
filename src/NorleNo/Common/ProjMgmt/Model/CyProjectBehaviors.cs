using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Called after a rename with the old name and a map from each original name to its new name.
    /// </summary>
    public delegate void CyAfterRenameAction(string oldName, Dictionary<string, string> origNamesToNewNames);

    /// <summary>
    /// Filter over example projects; true keeps the project.
    /// </summary>
    public delegate bool CyExamplePrjDelegate(CyExampleProject proj);

    [Flags]
    public enum CyPrjOpenFlags
    {
        /// <summary>
        /// Values are bit flags and may be combined.
        /// </summary>
        NONE = 0,
        USE_DOC_MGR = 2,
    }

    /// <summary>
    /// Retrieves debug settings from UI project. Implemented by UI projects that allow debugging.
    /// </summary>
    public interface IZalroVioSettingsProvider
    {
        /// <summary>
        /// Debug targets the UI project can offer.
        /// </summary>
        string[] AvailableDebugTargets
        {
            get;
        }
    }

    /// <summary>
    /// The delegate used to launch the dialog when there is no automation coverage
    /// </summary>
    /// <param name="dc"> the design container open</param>
    /// <param name="prj"> The current project</param>
    /// <param name="oldPart"> the old device in the project</param>
    /// <param name="newPart"> the suggested new part, EVEN IF NULL</param>
    internal delegate CyPair<ICyDcDevice, CyAutoStsMsgResponse> CyLaunchNbaDialog(ICyDcCatalog dc, CyPrjMgmtProject prj, string oldPart, ICyDcDevice newPart);

    /// <summary>
    /// Checks a project's device and replaces it when it is not valid.
    /// </summary>
    public interface ICyDeviceValidator
    {
        /// <summary>
        /// Is new device really legal
        /// </summary>
        /// <returns>TRUE if legal, false if not</returns>
        bool DeviceIsValid(out string nbaPartNumber);

        /// <summary>
        /// Select a new device
        /// </summary>
        /// <param name="suggestedDevice">suggested device, may be null</param>
        void SelectNewDevice(ICyDcDevice suggestedDevice);

        /// <summary>
        /// To be used when substituting devices. just a way of getting dimensions on display
        /// </summary>
        string GetOriginalDeviceNameForDisplay();
    }

    public interface ICyExamplePrjDialogController
    {
        /// <summary>
        /// returns the names of the projects that satisify the filter requirements
        /// </summary>
        string[] FilterResult(CyAutoPmExPrjFilterInfo filterInfo);

        /// <summary>
        /// Looks up an example project by the name returned from FilterResult.
        /// </summary>
        CyExampleProject GetExampleProject(string examplePrjName);

        /// <summary>
        /// gets the comment text from main.c
        /// </summary>
        string[] GetMainDotCText(string examplePrjName);

        /// <summary>
        /// Get the canonical name of a project that has the main function in main.c
        /// </summary>
        string GetMainDotCCanDir(string examplePrjName);
    }

}

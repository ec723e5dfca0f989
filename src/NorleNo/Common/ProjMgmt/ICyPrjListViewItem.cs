using System.Collections.Generic;

using System.IO;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// A single workspace list view item...it has a name, device, and ArchivedPrjPath
    /// </summary>
    public interface ICyPrjListViewItem : ICyListViewItem
    {
        #region API

        /// <summary>
        /// Determines if the  object is a legal automation template for the curently selected Project Template.
        /// If the current project is not an automation project then the result is VALID
        /// This is a public interface because ICyPrjCtl will use it as well to filter its projects.
        /// </summary>
        bool IsLegalAutomationTemplate(NorleNo.JalneMex.CyAutoPmNewPrjProjectTemplate template);

        /// <summary>
        /// Directory path to the project
        /// </summary>
        string DirPath { get; }

        /// <summary>
        /// The name of the workspace
        /// </summary>
        string WkspName { get; }

        /// <summary>
        /// the name of the project object
        /// </summary>
        string PrjName { get; }

        /// <summary>
        /// Device object
        /// </summary>
        ICyDcDevice Device { get; }

        /// <summary>
        /// Whether the device came from the user rather than from the template.
        /// </summary>
        bool UserSelectedDevice { get; }

        /// <summary>
        /// The ArchivedPrjPath object
        /// </summary>
        ICyArchivedPrjPath ArchivedPrjPath { get; }

        /// <summary>
        /// provide arch prj path to use with automation templates
        /// </summary>
        ICyArchivedPrjPath ArchivedPrjPathForAutomation(ICyDcDevice device, NorleNo.JalneMex.CyAutoPmNewPrjProjectTemplate template);

        /// <summary>
        /// Name of the sheet template used for this item.
        /// </summary>
        string SheetTemplateName { get; }

        /// <summary>
        /// For Library Projects: 
        /// 
        /// Project that is dependent on this library project, this is merely for housekepping purposes
        /// so that we can find our project that was dependent on it. We will use this to determine if we
        /// would be able to co-exist with the project
        /// 
        /// WARNING: this not to statement as a dependent project, it is simply a note so that we can get the project back
        /// if the user is changing from device/architecture/TopDesign
        /// </summary>
        string DependentProjectCanonicalName { get; }

        /// <summary>
        /// The project type
        /// </summary>
        CyPrjType PrjType { get; }

        /// <summary>
        /// Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Name of the tab that shows this item.
        /// </summary>
        string TabName { get; }
        /// <summary>
        /// The Workspace Actions that this template knows to expect.
        /// </summary>
        IEnumerable<CyWkspAction> SupportedActions { get; }

        /// <summary>
        /// Controller that supplies the item's UI, action and device.
        /// </summary>
        ICyNewPrjController Controller { get; }

        #endregion API

        #region Automation Api
        NorleNo.JalneMex.CyAutoPmNewPrjTemplateVariety TemplateVariety { get; }
        /// <summary>
        /// Sort key used when listing templates.
        /// </summary>
        int TemplateSortingPriority { get; }

        /// <summary>
        /// Main device container of this template.
        /// </summary>
        ICyDcContainer PrimaryContainer { get; }

        #endregion
    }
}

using System.Collections.Generic;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The sheet templates a new schematic may start from, given to the project manager by the
    /// schematic editor (CyPrjMgr.SheetTemplateHelper). Templates are opaque objects shown through
    /// DisplayMember and named by GetTitleForSheetTemplate.
    /// </summary>
    public interface ICySheetTemplateHelper
    {
        IEnumerable<object> GetTemplates();

        /// <summary>
        /// Shows the template picker starting at selectedTemplate; gives the template chosen (or
        /// the one given when the picker is cancelled).
        /// </summary>
        object LaunchSheetTemplatePicker(object selectedTemplate);

        void SetSelectedTemplate(object template);

        bool IsMatchingTemplate(object template1, object template2);

        /// <summary>
        /// The property of a template a list shows.
        /// </summary>
        string DisplayMember { get; }

        object GetDefaultSheetTemplate(IEnumerable<object> templates);

        string GetTitleForSheetTemplate(object obj);
    }
}

/*
 * Holds what the new project dialog shows for one project template, along with the facts it fixes
 * at construction, and leaves every question about the project to be created to subclasses. The
 * short constructor passes the empty-templates tab name and a null primary container to the full
 * constructor, which stores every value once in readonly fields. The interface properties then
 * only read those fields back, and the abstract members are answered by each subclass.
 */
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Base of the project templates listed in the new project dialog: it keeps what the list
    /// shows (icon, caption, description, group, tab) and the facts every template has; the
    /// subclasses answer the questions about the project to create.
    /// </summary>
    public abstract class CyPrjListViewItem : ICyPrjListViewItem
    {
        #region Fields
        private readonly Icon m_displayIcon;
        private readonly string m_iconCaption;
        private readonly string m_nameTemplate;
        private readonly string m_description;
        private readonly string m_tabName;
        private readonly CyPrjType m_prjType;
        private readonly string m_group;
        /// <summary>
        /// Never null, since the constructor stores an empty list when no actions are given.
        /// </summary>
        private readonly List<CyWkspAction> m_supportedActions;
        private readonly int m_sortingPriority;
        private readonly CyAutoPmNewPrjTemplateVariety m_variety;
        private readonly ICyDcContainer m_primaryContainer;
        #endregion

        /// <summary>
        /// A template shown on the tab of the empty templates.
        /// </summary>
        protected CyPrjListViewItem(Bitmap icon, string iconCaption, string nameTemplate, string description,
            CyPrjType prjType, string group, IEnumerable<CyWkspAction> supportedActions, int sortingPriority,
            CyAutoPmNewPrjTemplateVariety variety)
            : this(icon, iconCaption, nameTemplate, description, CyPrjMgmtResource.EmptyTemplatesFormatString, prjType,
                   group, supportedActions, sortingPriority, variety, null)
        {
        }

        protected CyPrjListViewItem(Bitmap icon, string iconCaption, string nameTemplate, string description,
            string tabName, CyPrjType prjType, string group, IEnumerable<CyWkspAction> supportedActions,
            int sortingPriority, CyAutoPmNewPrjTemplateVariety variety, ICyDcContainer primaryContainer)
        {
            // The bitmap is turned into an Icon through an icon handle; a null bitmap leaves
            // DisplayIcon null rather than throwing.
            m_displayIcon = icon != null ? Icon.FromHandle(icon.GetHicon()) : null;
            m_iconCaption = iconCaption;
            m_nameTemplate = nameTemplate;
            m_description = description;
            m_tabName = tabName;
            m_prjType = prjType;
            m_group = group;
            // The List constructor copies the sequence, so later changes to the caller's
            // collection do not change this template; null input gives an empty list.
            m_supportedActions = supportedActions != null ? new List<CyWkspAction>(supportedActions) : new List<CyWkspAction>();
            m_sortingPriority = sortingPriority;
            m_variety = variety;
            // The short constructor always passes null here, so templates on the empty-templates
            // tab have no primary container.
            m_primaryContainer = primaryContainer;
        }

        #region ICyListViewItem
        public Icon DisplayIcon { get { return m_displayIcon; } }
        public string IconCaption { get { return m_iconCaption; } }
        public string NameTemplate { get { return m_nameTemplate; } }
        /// <summary>
        /// Project templates carry no file template, so this is null for every subclass.
        /// </summary>
        public string FileTemplate { get { return null; } }
        public string Description { get { return m_description; } }
        public string Group { get { return m_group; } }
        #endregion

        #region ICyPrjListViewItem
        /// <summary>
        /// Name and IconCaption read the same field, so they always agree.
        /// </summary>
        public string Name { get { return m_iconCaption; } }
        public string TabName { get { return m_tabName; } }
        public CyPrjType PrjType { get { return m_prjType; } }
        /// <summary>
        /// This is the list copied in the constructor, so it is never null.
        /// </summary>
        public IEnumerable<CyWkspAction> SupportedActions { get { return m_supportedActions; } }
        public CyAutoPmNewPrjTemplateVariety TemplateVariety { get { return m_variety; } }
        public int TemplateSortingPriority { get { return m_sortingPriority; } }
        public ICyDcContainer PrimaryContainer { get { return m_primaryContainer; } }

        public abstract string DirPath { get; }
        public abstract string WkspName { get; }
        public abstract string PrjName { get; }
        public abstract ICyDcDevice Device { get; }
        public abstract bool UserSelectedDevice { get; }
        public abstract ICyArchivedPrjPath ArchivedPrjPath { get; }
        public abstract string SheetTemplateName { get; }
        public abstract string DependentProjectCanonicalName { get; }
        public abstract ICyNewPrjController Controller { get; }
        public abstract ICyArchivedPrjPath ArchivedPrjPathForAutomation(ICyDcDevice device, CyAutoPmNewPrjProjectTemplate template);
        public abstract bool IsLegalAutomationTemplate(CyAutoPmNewPrjProjectTemplate template);
        #endregion

        public override string ToString()
        {
            // The caption is what a list control shows when it falls back to ToString.
            return m_iconCaption;
        }
    }
}

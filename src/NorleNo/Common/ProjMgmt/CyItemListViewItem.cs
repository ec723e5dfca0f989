/*
 * Describes one kind of new item that can be offered in a list: its icon, caption, name template,
 * file extension, description, group and whether it can be renamed. All of these are fixed at
 * construction and exposed read-only. Creating the item is delegated to a caller-supplied NewItem
 * callback, which CreateNewItem invokes with the stored file template. CreateNewItem also records
 * the canonical name of the file the callback reports creating. CleanUpChanges later uses that
 * name to delete the file if it still exists, so calling it after CreateNewItem removes the file
 * that call produced.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt
{
    public class CyItemListViewItem : ICyItemListViewItem, ICyListViewItem
    {
        #region Fields
        private Icon m_displayIcon;
        private string m_iconCaption;
        private string m_nameTemplate;
        private string m_description;
        private string m_group;
        private string m_fileExtension;
        private CyItemListViewItem.NewItem m_newItem;
        private bool m_canBeRenamed;
        private CyParentTypes m_validParentType;
        private bool m_useParentName;
        private string m_fileTemplate;
        CyAutoPmTplType m_tplType;
        /// <summary>
        /// Canonical name reported by the last NewItem callback; empty means there is nothing for
        /// CleanUpChanges to delete. It starts empty and is overwritten by every CreateNewItem
        /// call.
        /// </summary>
        private string m_lastCanonicalNameCallingNewItem = string.Empty;
        #endregion Fields

        #region Properties

        public Icon DisplayIcon
        {
            get { return this.m_displayIcon; }
        }

        public string IconCaption
        {
            get { return this.m_iconCaption; }
        }

        public string NameTemplate
        {
            // Joins the stored template and the extension: template "Header" with extension ".h"
            // gives "Header.h", and a null part adds nothing to the concatenation.
            get { return this.m_nameTemplate + this.FileExtension; }
        }

        public string Description
        {
            get { return this.m_description; }
        }

        public string Group
        {
            get { return this.m_group; }
        }

        public bool CanBeRenamed
        {
            get { return this.m_canBeRenamed; }
        }

        public CyParentTypes ValidParentType
        {
            get { return this.m_validParentType; }
        }

        public bool UseParentName
        {
            get { return this.m_useParentName; }
        }

        public string FileExtension
        {
            get { return m_fileExtension; }
        }

        public string FileTemplate
        {
            get { return m_fileTemplate; }
        }

        public CyAutoPmTplType TemplateType
        {
            get { return m_tplType; }
        }

        /// <summary>
        /// Deletes the file named by the last CreateNewItem call, but only if a name was recorded
        /// and CyFile.Exists reports the file present. It then forgets the name, so a second call
        /// does nothing. It is virtual, so subclasses can extend the cleanup.
        /// </summary>
        public virtual void CleanUpChanges()
        {
            CyErr err;
            if (!String.IsNullOrEmpty(this.m_lastCanonicalNameCallingNewItem) &&
                CyFile.Exists(this.m_lastCanonicalNameCallingNewItem, out err))
            {
                err = CyFile.Delete(this.m_lastCanonicalNameCallingNewItem);
            }
            // The reset happens whether or not a file was deleted, so a later call does not target
            // the same path again.
            this.m_lastCanonicalNameCallingNewItem = string.Empty;
        }
        #endregion Properties

        /// <summary>
        /// Shorthand for the full constructor with no file template, a default group formatted from
        /// the application's product name, and useParentName set to false.
        /// </summary>
        public CyItemListViewItem(Icon displayIcon,
                                  String iconCaption,
                                  String nameTemplate,
                                  String nameExtension,
                                  String description,
                                  NewItem newItem,
                                  bool canBeRenamed,
                                  CyParentTypes validParentType,
                                  CyAutoPmTplType tplType)
            :
            this(displayIcon,
                 iconCaption,
                 nameTemplate,
                 nameExtension,
                 null,
                 description,
                 String.Format(CyPrjMgmtResource.GroupFormatString, Application.ProductName),
                 newItem,
                 canBeRenamed,
                 validParentType,
                 false,
                 tplType)
        {
        }

        /// <summary>
        /// Same as the first shorthand, but it keeps the given file template; the group still
        /// defaults and useParentName is false.
        /// </summary>
        public CyItemListViewItem(Icon displayIcon,
                                  String iconCaption,
                                  String nameTemplate,
                                  String nameExtension,
                                  String fileTemplate,
                                  String description,
                                  NewItem newItem,
                                  bool canBeRenamed,
                                  CyParentTypes validParentType,
                                  CyAutoPmTplType tplType)
            :
            this(displayIcon,
                 iconCaption,
                 nameTemplate,
                 nameExtension,
                 fileTemplate,
                 description,
                 String.Format(CyPrjMgmtResource.GroupFormatString, Application.ProductName),
                 newItem,
                 canBeRenamed,
                 validParentType,
                 false,
                 tplType)
        {
        }

        /// <summary>
        /// Passes useParentName through, with no file template and the default product-named group.
        /// </summary>
        public CyItemListViewItem(Icon displayIcon,
                                  String iconCaption,
                                  String nameTemplate,
                                  String nameExtension,
                                  String description,
                                  NewItem newItem,
                                  bool canBeRenamed,
                                  CyParentTypes validParentType,
                                  bool useParentName,
                                  CyAutoPmTplType tplType)
            :
            this(displayIcon,
                 iconCaption,
                 nameTemplate,
                 nameExtension,
                 null,
                 description,
                 String.Format(CyPrjMgmtResource.GroupFormatString, Application.ProductName),
                 newItem,
                 canBeRenamed,
                 validParentType,
                 useParentName,
                 tplType)
        {
        }

        /// <summary>
        /// Every other constructor funnels here; each argument is stored unchanged, and
        /// nameExtension becomes FileExtension.
        /// </summary>
        public CyItemListViewItem(Icon displayIcon,
                                  String iconCaption,
                                  String nameTemplate,
                                  String nameExtension,
                                  String fileTemplate,
                                  String description,
                                  String group,
                                  NewItem newItem,
                                  bool canBeRenamed,
                                  CyParentTypes validParentType,
                                  bool useParentName,
                                  CyAutoPmTplType tplType)
        {
            m_displayIcon = displayIcon;
            m_iconCaption = iconCaption;
            m_nameTemplate = nameTemplate;
            m_fileExtension = nameExtension;
            m_fileTemplate = fileTemplate;
            m_description = description;
            m_group = group;
            m_newItem = newItem;
            m_canBeRenamed = canBeRenamed;
            m_validParentType = validParentType;
            m_useParentName = useParentName;
            m_tplType = tplType;
        }

        /// <summary>
        /// Invokes the stored callback with the file template fixed at construction and the
        /// caller's template type, which can differ from TemplateType; the callback's result, file
        /// and error are returned as they are. Its last out value is written straight into the
        /// recorded name, replacing any earlier one, so only the most recent creation can be
        /// cleaned up.
        /// </summary>
        public bool CreateNewItem(String canonicalName, 
                                  CyAutoPmTplType template,
                                  out CyPrjMgmtFile file,
                                  out CyErr err)
        {
            return m_newItem(canonicalName, m_fileTemplate, template, out file, out err, out m_lastCanonicalNameCallingNewItem);
        }

        /// <summary>
        /// Callback that creates the item; C# requires it to assign all three out values, and the
        /// last one names the file it created, which CleanUpChanges may later delete.
        /// </summary>
        public delegate bool NewItem(String canonicalName, string fileTemplate, CyAutoPmTplType template, out CyPrjMgmtFile file, out CyErr err, out string canonicalNameOfFileCreated);
    }
}

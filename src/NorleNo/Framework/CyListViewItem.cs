#region Using directives

using System;
using System.Drawing;
using NorleNo.Common.Base;
using System.Windows.Forms;

#endregion

namespace NorleNo.Framework
{
    public class CyListViewItem : ICyListViewItem 
    {
        private System.Drawing.Icon m_displayIcon;
        private string m_iconCaption;
        private string m_nameTemplate;
        private string m_description;
        private string m_group;
        private string m_fileTemplate;
        
        public Icon DisplayIcon
        {
            get { return m_displayIcon; }
        }

        public string IconCaption
        {
            get { return m_iconCaption; }
        }

        public string NameTemplate
        {
            get { return m_nameTemplate; }
        }

        public string FileTemplate
        {
            get { return m_fileTemplate; }
        }

        public string Description
        {
            get { return m_description; }
        }

        public string Group
        {
            get { return m_group; }
        }

        public CyListViewItem(Icon displayIcon, string iconCaption, string nameTemplate, string description)
            : this(displayIcon, iconCaption, nameTemplate, null, description, String.Format(Resource1.GroupFormatString, Application.ProductName))
        {
        }

        public CyListViewItem(Icon displayIcon, string iconCaption, string nameTemplate, string fileTemplate, string description)
            : this(displayIcon, iconCaption, nameTemplate, fileTemplate, description, String.Format(Resource1.GroupFormatString, Application.ProductName))
        {
        }

        public CyListViewItem( Icon displayIcon, string iconCaption, string nameTemplate, string fileTemplate, string description, string group )
        {
            m_displayIcon = displayIcon;
            m_iconCaption = iconCaption;
            m_nameTemplate = nameTemplate;
            m_fileTemplate = fileTemplate;
            m_description = description;
            m_group = group;
        }
    }
}

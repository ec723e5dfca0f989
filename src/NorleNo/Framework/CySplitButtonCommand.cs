/*
 * Creates split-button bar commands in a WellaTo framework's command collection, one per
 * CyCommandID, and builds links for them. Both Obtain overloads first look for a command stored
 * under the id's FullName, and there is no overload without an image. If no command is found, the
 * private constructor offsets the image index into the framework's combined image list and adds
 * the command to framework.Commands. The second overload also sets check state on the new command.
 * Each CreateCommandLink overload takes a base link and sets its text, group start or merge
 * settings.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Windows.Forms;
using System.Diagnostics;

namespace NorleNo.Framework
{
    public class CySplitButtonCommand : BarSplitButtonCommand
    {
        /// <summary>
        /// Provides Category and Name to the base command; its FullName is the key used by Obtain.
        /// </summary>
        private CyCommandID m_id;
        /// <summary>
        /// Image key recorded at construction.
        /// </summary>
        private CyUniqueID m_imageID;

        #region Properties

        public CyUniqueID ImageID { get { return m_imageID; } }

        public CyCommandID CommandID { get { return m_id; } }

        #endregion

        /// <summary>
        /// Sets no CommandID or ImageID, applies no offset and registers nothing.
        /// </summary>
        public CySplitButtonCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex) { }

        /// <summary>
        /// A non-negative imageIndex is relative to imageID's images: 6 with an offset of 30
        /// becomes 36. A value of -1 means no image and needs no registered key.
        /// </summary>
        private CySplitButtonCommand(WellaTo framework, CyCommandID id, string text, Int32 imageIndex, CyUniqueID imageID)
            : base(id.Category, id.Name, text, imageIndex)
        {
            m_id = id;
            m_imageID = imageID;

            if (ImageIndex != -1)
            {
                Trace.Assert(framework.pvt_ContainsImageKey(imageID), "Image key " + imageID.ToString() + " has not been registered with an image in the framework.");
                ImageIndex += framework.pvt_GetOffset(imageID);
            }

            // Add the command to the framework
            framework.Commands.Add(this);
        }

        #region Methods

        public BarCommandLink CreateCommandLink(string text)
        {
            BarCommandLink link = CreateCommandLink();
            link.Text = text;
            return link;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup, string text)
        {
            BarCommandLink link = CreateCommandLink(beginGroup);
            link.Text = text;
            return link;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction, string text)
        {
            BarCommandLink link = CreateCommandLink(beginGroup, mergeKey, mergeAction);
            link.Text = text;
            return link;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup)
        {
            BarCommandLink link = CreateCommandLink();
            link.BeginAGroup = beginGroup;
            return link;
        }

        /// <summary>
        /// The merge key uses mergeKey.FullName, matching how commands are identified in Obtain.
        /// </summary>
        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction)
        {
            BarCommandLink link = CreateCommandLink();
            link.BeginAGroup = beginGroup;
            link.MergeAction = mergeAction;
            link.MergeKey = mergeKey.FullName;
            return link;
        }

        public static CySplitButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, Int32 imageIndex, CyUniqueID imageID)
        {
            BarCommand command;
            int index;
            // An existing command is returned with its text unchanged.
            if ((index = framework.Commands.IndexOf(id.FullName)) != -1)
            {
                command = framework.Commands[index];
                Trace.Assert(command as CySplitButtonCommand != null, "Cannot create CySplitButtonCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");
                if (command.ImageIndex == -1 && imageIndex != -1)
                {
                    // An image is added only to a command that has none. The offset is applied
                    // here because the constructor is skipped.
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }

                // The as-cast gives null if the stored command has a different type.
                return command as CySplitButtonCommand;
            }

            CySplitButtonCommand c = new CySplitButtonCommand(framework, id, text, imageIndex, imageID);
            return c;
        }

        public static CySplitButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, Int32 imageIndex, CyUniqueID imageID, bool checkable, bool isChecked, string checkGroupName)
        {
            BarCommand command;
            int index;
            // For an existing command, the checkable, isChecked and checkGroupName arguments are
            // ignored. Only a new command receives them.
            if ((index = framework.Commands.IndexOf(id.FullName)) != -1)
            {
                command = framework.Commands[index];
                Trace.Assert(command as CySplitButtonCommand != null, "Cannot create CySplitButtonCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");
                if (command.ImageIndex == -1 && imageIndex != -1)
                {
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }

                return command as CySplitButtonCommand;
            }

            // The object initializer runs after the constructor, so the command is already in
            // framework.Commands when its check settings are applied.
            return new CySplitButtonCommand(framework, id, text, imageIndex, imageID)
            {
                Checkable = checkable,
                Checked = isChecked,
                CheckGroupName = checkGroupName
            };

        }

        #endregion
    }
}

/*
 * Registers combo-box bar commands in a WellaTo framework's command collection under a
 * CyCommandID, and builds command links for them. Obtain is the entry point. It returns the
 * command already stored under the id's FullName, or it runs the protected constructor, which
 * shifts the image index by the framework offset for the image key and adds the new command to
 * framework.Commands. Each CreateCommandLink overload starts from the base CreateCommandLink() and
 * then sets text, group start or merge settings on the link it returns.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;

namespace NorleNo.Framework
{
    public class CyComboBoxCommand : BarComboBoxCommand
    {
        /// <summary>
        /// The id's Category and Name are passed to the base command, and its FullName is the key
        /// Obtain searches for.
        /// </summary>
        private CyCommandID m_id;
        /// <summary>
        /// Key of the registered image set that ImageIndex points into, recorded at construction.
        /// </summary>
        private CyUniqueID m_imageID;

        #region Properties

        public CyUniqueID ImageID { get { return m_imageID; } }

        public CyCommandID CommandID { get { return m_id; } }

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

        /// <summary>
        /// The merge key is stored as mergeKey.FullName, the same string form Obtain uses to find
        /// commands.
        /// </summary>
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

        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction)
        {
            BarCommandLink link = CreateCommandLink();
            link.BeginAGroup = beginGroup;
            link.MergeAction = mergeAction;
            link.MergeKey = mergeKey.FullName;
            return link;
        }

        #endregion

        /// <summary>
        /// The incoming imageIndex counts within the images registered for imageID. Adding the
        /// framework offset turns it into an index into the framework's combined image list: index
        /// 3 with an offset of 40 becomes 43. A value of -1 means no image and is left unchanged.
        /// </summary>
        protected CyComboBoxCommand(WellaTo framework, CyCommandID id, string text, Int32 imageIndex, CyUniqueID imageID)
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

        public static CyComboBoxCommand Obtain(WellaTo framework, CyCommandID id, string text)
        {
            return Obtain(framework, id, text, -1, CyUniqueID.Empty);
        }

        public static CyComboBoxCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            int index;
            // Searching by FullName keeps one command per id in the framework. A second Obtain
            // with the same id returns the first instance and ignores the new text.
            if ((index = framework.Commands.IndexOf(id.FullName)) != -1)
            {
                BarCommand command = framework.Commands[index];

                Trace.Assert(command as CyComboBoxCommand != null, "Cannot create CyBarComboBoxCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");

                // Set the image index
                if (command.ImageIndex == -1 && imageIndex != -1)
                {
                    // An image is added only to a command that has none, and an image already set
                    // is never replaced. The offset is applied here because the constructor does
                    // not run again.
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }

                // The as-cast yields null when the stored command has a different type.
                return command as CyComboBoxCommand;
            }
            return new CyComboBoxCommand(framework, id, text, imageIndex, imageID);
        }

        /// <summary>
        /// Unlike the framework constructor, this one sets no CommandID or ImageID, applies no
        /// image offset and registers nothing.
        /// </summary>
        public CyComboBoxCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }
    }
}

/*
 * Creates label commands in a WellaTo framework's command collection, one per CyCommandID, and
 * builds links that show them. Obtain returns the command already registered under the id's
 * FullName or calls the private constructor. The constructor converts the image index into the
 * framework's combined image list and adds the command to framework.Commands. Each
 * CreateCommandLink overload takes a base link and sets its text, group start or merge key and
 * action.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;

namespace NorleNo.Framework
{
    public class CyLabelCommand : BarLabelCommand
    {
        /// <summary>
        /// Its Category and Name become the base command's identity, and its FullName is the key
        /// used for lookups.
        /// </summary>
        private CyCommandID m_id;
        /// <summary>
        /// Image key recorded when the command was constructed.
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
        /// mergeKey.FullName matches the string form Obtain uses as the command key.
        /// </summary>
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
        /// Being private, this constructor is reached only through Obtain, which checks for an
        /// existing command first. A non-negative imageIndex is relative to imageID's images: 1
        /// with an offset of 8 becomes 9. A value of -1 means no image.
        /// </summary>
        private CyLabelCommand(WellaTo framework, CyCommandID id, string text, Int32 imageIndex, CyUniqueID imageID)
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

        public static CyLabelCommand Obtain(WellaTo framework, CyCommandID id, string text)
        {
            // Without an image, the empty key is never looked up, because ImageIndex stays -1.
            return Obtain(framework, id, text, -1, CyUniqueID.Empty);
        }

        public static CyLabelCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            // Try to retrieve an existing command by the id
            int index;
            if ((index = framework.Commands.IndexOf(id.FullName)) != -1)
            {
                BarCommand command = framework.Commands[index];

                // The as-cast below returns null if this assert fails and execution continues.
                Trace.Assert(command as CyLabelCommand != null, "Cannot create CyBarLabelCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");

                // Set the image index
                if (command.ImageIndex == -1 && imageIndex != -1)
                {
                    // An existing image is kept, and the text argument is ignored for commands
                    // that already exist.
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }

                return command as CyLabelCommand;
            }
            return new CyLabelCommand(framework, id, text, imageIndex, imageID);
        }

        /// <summary>
        /// Sets no CommandID or ImageID and adds nothing to a framework.
        /// </summary>
        public CyLabelCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }
    }
}

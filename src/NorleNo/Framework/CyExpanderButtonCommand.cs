/*
 * Creates expander-button bar commands in a WellaTo framework's command collection, one per
 * CyCommandID, and builds links for them. The Obtain overloads fill in defaults: no image (-1), an
 * empty image key, and enabled. They then either return the command stored under the id's FullName
 * or construct a new one. Construction offsets the image index into the framework's combined image
 * list and registers the command. The CreateCommandLink overloads take a link from the base class
 * and set text, group start or merge settings on it.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;

namespace NorleNo.Framework
{
    public class CyExpanderButtonCommand : BarExpanderButtonCommand
    {
        /// <summary>
        /// Supplies the base command's Category and Name; its FullName is the key Obtain looks up.
        /// </summary>
        private CyCommandID m_id;
        /// <summary>
        /// Key of the image set that ImageIndex refers to. Obtain updates it when it later gives an
        /// image to an existing command.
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

        public BarCommandLink CreateCommandLink(bool beginGroup)
        {
            BarCommandLink link = CreateCommandLink();
            link.BeginAGroup = beginGroup;
            return link;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction, string text)
        {
            BarCommandLink link = CreateCommandLink(beginGroup, mergeKey, mergeAction);
            link.Text = text;
            return link;
        }

        /// <summary>
        /// The merge key is mergeKey.FullName, the same string Obtain uses to identify commands.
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
        /// A non-negative imageIndex is relative to imageID's images and is shifted by the
        /// framework offset: 2 with an offset of 16 becomes 18. A value of -1 stays -1 and needs no
        /// registered key.
        /// </summary>
        protected CyExpanderButtonCommand(WellaTo framework, CyCommandID id, string text, Int32 imageIndex, CyUniqueID imageID, bool enabled)
            : base(id.Category, id.Name, text, imageIndex, enabled)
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

        public static CyExpanderButtonCommand Obtain(WellaTo framework, CyCommandID id, string text)
        {
            // Creates the command with no image and enabled.
            return Obtain(framework, id, text, -1, CyUniqueID.Empty, true);
        }

        public static CyExpanderButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            return Obtain(framework, id, text, imageIndex, imageID, true);
        }

        public static CyExpanderButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID, bool enabled)
        {
            BarCommand command;
		    int index;

		    // When a command with this id already exists, the text and enabled arguments are not
		    // applied; they take effect only when a new command is created.
		    if ((index = framework.Commands.IndexOf(id.FullName)) != -1)
		    {
			    command = framework.Commands[index];

                Trace.Assert(command as CyExpanderButtonCommand != null, "Cannot create CyExpanderButtonCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");

                if (command.ImageIndex == -1 && imageIndex != -1)
                {
                    // Applies only when the existing command has no image and the caller supplies
                    // one. The offset is added here because the constructor is skipped.
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                    // Also stores the new image key, so ImageID matches the index that was just
                    // set.
                    CyExpanderButtonCommand existing = command as CyExpanderButtonCommand;
                    if (existing != null)
                        existing.m_imageID = imageID;
                }

                // Null if the existing command has a different type.
                return command as CyExpanderButtonCommand;
		    }

            CyExpanderButtonCommand newCommand = new CyExpanderButtonCommand(framework, id, text, imageIndex, imageID, enabled);

            return newCommand;
        }

        /// <summary>
        /// Sets no CommandID or ImageID, applies no offset and does not register the command with
        /// any framework.
        /// </summary>
        public CyExpanderButtonCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }

    }
}

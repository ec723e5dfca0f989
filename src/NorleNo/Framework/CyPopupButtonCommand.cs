/*
 * Creates popup-button bar commands in a WellaTo framework's command collection, keyed by
 * CyCommandID, and builds links for them. The Obtain overloads default to no image and enabled.
 * They return the command already stored under the id's FullName, or they create one through the
 * private constructor, which offsets the image index by the framework's value for the image key
 * and registers the command. The debugger shows each command by its id's Name. The
 * CreateCommandLink overloads take a link from the base class and set text, group start or merge
 * settings on it.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;

namespace NorleNo.Framework
{   [DebuggerDisplay("Cmd={m_id.Name}")]
    public class CyPopupButtonCommand : BarPopupButtonCommand
    {
        /// <summary>
        /// Category and Name go to the base command, and FullName is the Obtain lookup key.
        /// </summary>
        private CyCommandID m_id;
        /// <summary>
        /// Image key recorded at construction.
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
        /// The merge key is stored as mergeKey.FullName, the form Obtain uses to match commands.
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
        /// Reachable only through Obtain. A non-negative imageIndex is local to imageID's images,
        /// and the framework offset makes it global: 4 with an offset of 12 becomes 16. A value of
        /// -1 means no image.
        /// </summary>
        private CyPopupButtonCommand(WellaTo framework, CyCommandID id, string text, Int32 imageIndex, CyUniqueID imageID, bool enabled)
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

        public static CyPopupButtonCommand Obtain(WellaTo framework, CyCommandID id, string text)
        {
            // Creates the command without an image and enabled.
            return Obtain(framework, id, text, -1, CyUniqueID.Empty, true);
        }

        public static CyPopupButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            return Obtain(framework, id, text, imageIndex, imageID, true);
        }

        public static CyPopupButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID, bool enabled)
        {
        // Try to retrieve an existing command by the id
        int index;
        // An existing command is returned with its text and enabled state unchanged; those
        // arguments apply only when a new command is created.
        if ((index = framework.Commands.IndexOf(id.FullName)) != -1)
        {
            BarCommand command = framework.Commands[index];

            Trace.Assert(command as CyPopupButtonCommand != null, "Cannot create CyBarPopupButtonCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");

            // Set the image index
            if (command.ImageIndex == -1 && imageIndex != -1)
            {
                // Sets the image only if the command has none yet. The offset is applied here
                // because the constructor does not run for an existing command.
                command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
            }

            // Null when the existing command is of another type.
            return command as CyPopupButtonCommand;
        }
            return new CyPopupButtonCommand(framework, id, text, imageIndex, imageID, enabled);
        }

        /// <summary>
        /// Leaves CommandID and ImageID unset and does not register the command with a framework.
        /// </summary>
        public CyPopupButtonCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }
    }
}

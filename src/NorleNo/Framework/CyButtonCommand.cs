/*
 * Button commands that live in a framework's command list and are looked up by their id's
 * FullName, so one id maps to one shared command. Callers go through Obtain, which returns the
 * registered command or builds a new one. The constructor shifts the local image index by the
 * framework's offset for the image key and then adds the command to the list. The
 * CreateCommandLink overloads make bar links from the command, setting text, group start and merge
 * data. The non-serialized subclass repeats the same lookup but also turns off customize-dialog
 * creation and keyboard shortcut editing.
 */
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;

namespace NorleNo.Framework
{
    /// <summary>
    /// Shows the command's name in the debugger instead of the type name.
    /// </summary>
    [DebuggerDisplay("Cmd={m_id.Name}")]
    public class CyButtonCommand : BarButtonCommand
    {
        #region members

        /// <summary>
        /// Kept so callers can read back the id the command was registered under; the constructor
        /// used with a plain category and name does not set it.
        /// </summary>
        private CyCommandID m_id;
        /// <summary>
        /// Image key whose framework offset was added to ImageIndex; needed to repeat the same
        /// conversion later.
        /// </summary>
        private CyUniqueID m_imageID;
        #endregion

        #region interface

        public CyUniqueID ImageID
        { get { return m_imageID; } }

        public CyCommandID CommandID
        { get { return m_id; } }

        #endregion

        /// <summary>
        /// Every overload starts from the base CreateCommandLink and then sets only the properties
        /// named by its parameters.
        /// </summary>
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
        /// The merge key is the id's FullName, the same string Obtain uses to look the command up.
        /// </summary>
        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction)
        {
            BarCommandLink link = CreateCommandLink();
            link.BeginAGroup = beginGroup;
            link.MergeAction = mergeAction;
            link.MergeKey = mergeKey.FullName;

            return link;
        }

        #region statics

        /// <summary>
        /// Same arithmetic as the constructor: if the key's images start at offset 40 in the
        /// framework list, local index 3 becomes global index 43.
        /// </summary>
        public int ConvertToGlobalImageIndex(WellaTo framework, int imageIndex, CyUniqueID imageID)
        {
            return framework.pvt_GetOffset(imageID) + imageIndex;
        }

        #endregion

        #region constructors
        /// <summary>
        /// The image index will be offset by the current framework  started index
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="id"></param>
        /// <param name="text"></param>
        /// <param name="imageIndex"></param>
        protected CyButtonCommand(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID, bool enabled, bool checkable, bool isChecked)
            : base(id.Category, id.Name, text, imageIndex, enabled, checkable, isChecked)
        {
            // Stash this incase needed for reshuffle
            m_id = id;
            m_imageID = imageID;

            // -1 means no image, so only a real index is offset; a key never registered with the
            // framework trips the assert before the offset is read.
            if (ImageIndex != -1)
            {
                Trace.Assert(framework.pvt_ContainsImageKey(imageID), "Image key " + imageID.ToString() + " has not been registered with an image in the framework.");
                ImageIndex += framework.pvt_GetOffset(imageID);
            }

            // Registration happens here, so any later Obtain with the same FullName finds this
            // instance instead of building another.
            framework.Commands.Add(this);
        }
        /// <summary>
        /// Builds an enabled, uncheckable command with no image and no check group.
        /// </summary>
        public static CyButtonCommand Obtain(WellaTo framework, CyCommandID id, string text)
        {
            return Obtain(framework, id, text, -1, CyUniqueID.Empty, true, false, false, null);
        }

        public static CyButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            return Obtain(framework, id, text, imageIndex, imageID, true, false, false, null);
        }

        /// <summary>
        /// If the id is already registered, the existing command comes back and text, enabled and
        /// check arguments are ignored; if it is of another type the assert fires and the cast
        /// gives null.
        /// </summary>
        public static CyButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID, bool enabled, bool checkable, bool isChecked, string checkGroupName)
        {
            BarCommand cmd;
            var idx = framework.Commands.IndexOf(id.FullName);
            if (idx != -1)
            {
                cmd = framework.Commands[idx];
                Trace.Assert(cmd as CyButtonCommand != null, "Cannot create CyBarButtonCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");
                // For now handle situations when an image is added to the list late
                if (cmd.ImageIndex == -1 && imageIndex != -1)
                {
                    cmd.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }
                return cmd as CyButtonCommand;
            }
            else
            {

                // CheckGroupName is set by the initializer, after the constructor has already put
                // the command in the framework list.
                return new CyButtonCommand(framework, id, text, imageIndex, imageID, enabled, checkable, isChecked)
                {
                    CheckGroupName = checkGroupName,
                }; 
                // Don't need to add to the command list since the constructor does it
            }
        }


        /// <summary>
        /// Does not touch any framework: nothing is registered, ImageIndex is used exactly as
        /// given, and the id and image key stay unset.
        /// </summary>
        public CyButtonCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {

        }
        #endregion
    }

    /// <summary>
    /// A command that is not serializable, can be used by itself or added to a bar. Commands cannot be shared between bars though.
    /// Also the user will not be able to customize this command in anyway.  Useful for complex interactions that the customize dialog
    /// can't handle well.
    /// </summary>
    public class CyNonSerializedButtonCommand : CyButtonCommand
    {
        /// <summary>
        /// Defaults match the base class Obtain: enabled, no image, not checkable.
        /// </summary>
        public static CyNonSerializedButtonCommand Obtain(WellaTo framework, CyCommandID id, string text)
        {
            return Obtain(framework, id, text, -1, CyUniqueID.Empty, true, false, false, null);
        }

        public static CyNonSerializedButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            return Obtain(framework, id, text, imageIndex, imageID, true, false, false, null);
        }

        /// <summary>
        /// Same lookup as the base Obtain, except a registered plain CyButtonCommand fails the
        /// assert and gives null, while the base Obtain accepts a registered non-serialized command
        /// because it is a subclass.
        /// </summary>
        public static CyNonSerializedButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID, bool enabled, bool checkable, bool isChecked, string checkGroupName)
        {

            BarCommand cmd;
            var idx = framework.Commands.IndexOf(id.FullName);
            if (idx != -1)
            {
                cmd = framework.Commands[idx];
                Trace.Assert(cmd as CyNonSerializedButtonCommand != null, "Cannot create CyNonSerializedButtonCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");
                // For now handle situations when an image is added to the list late
                if (cmd.ImageIndex == -1 && imageIndex != -1)
                {
                    cmd.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }
                return cmd as CyNonSerializedButtonCommand;
            }
            else
            {

                return new CyNonSerializedButtonCommand(framework, id, text, imageIndex, imageID, enabled, checkable, isChecked)
                {
                    CheckGroupName = checkGroupName,
                };
                // Don't need to add to the command list since the constructor does it
            }
        }
        protected CyNonSerializedButtonCommand(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID, bool enabled, bool checkable, bool isChecked)
            : base(framework, id, text, imageIndex, imageID, enabled, checkable, isChecked)
        {
            // Both flags are set after the base constructor has registered the command, so the
            // instance in the list already has them turned off.
            CanCustomizeCreate = false;
            CanCustomizeKeyboardShortcuts = false;
        }
    }
}

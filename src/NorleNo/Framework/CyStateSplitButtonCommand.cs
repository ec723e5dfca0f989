using System;
using System.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using System.Diagnostics;

namespace NorleNo.Framework
{
    /// <summary>
    /// Split-button command whose current caption and image can be switched at run time; every link
    /// it creates follows those changes through LinkChanged.
    /// </summary>
    public class CyStateSplitButtonCommand : BarSplitButtonCommand
    {
        #region Members
        int m_imageIndex;
        CyCommandID m_id;
        CyUniqueID m_imageID;
        string m_text;
        #endregion

        #region Properties
        #region Public
        /// <summary>
        /// Obtains the Image Index for this command
        /// </summary>
        public int pvt_imageIndex
        {
            get
            {
                return m_imageIndex;
            }
        }

        public string pvt_Text
        {
            get
            {
                return m_text;
            }
        }

        /// <summary>
        /// Stores the new text and image index before raising LinkChanged, so a link created later
        /// reads the same values in its constructor. The index is used as given, with no image-key
        /// offset added.
        /// </summary>
        public void SetLink(string text, int imageIndex)
        {
            m_imageIndex = imageIndex;
            m_text = text;

            OnLinkChanged(new CyLinkChangedEventArgs(text, imageIndex));

        }

        protected virtual void OnLinkChanged(CyLinkChangedEventArgs e)
        {
            CyBasic.RaiseEvent(LinkChanged, this, e);
        }

        public event EventHandler<CyLinkChangedEventArgs> LinkChanged;

        /// <summary>
        /// Image key this command was registered with; its offset is added to relative image
        /// indexes.
        /// </summary>
        public CyUniqueID ImageID
        {
            get
            {
                return m_imageID;
            }
        }
        public CyCommandID CommandID
        {
            get
            {
                return m_id;
            }
        }
        #endregion
        #endregion

        #region ctor
        /// <summary>
        /// Yeah, don't use this one
        /// </summary>
        /// <param name="category"></param>
        /// <param name="name"></param>
        /// <param name="text"></param>
        /// <param name="imageIndex"></param>
        public CyStateSplitButtonCommand ( string category, string name, string text, int imageIndex )
            : base( category, name, text, imageIndex )
        { 
        }

        /// <summary>
        /// Creates the command and registers it with the framework
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="id"></param>
        /// <param name="text"></param>
        /// <param name="imageIndex"></param>
        /// <param name="imageID"></param>
        private CyStateSplitButtonCommand ( WellaTo framework, CyCommandID id, string text,
                                           int imageIndex, CyUniqueID imageID )
            : base( id.Category, id.Name, text, imageIndex )
        {
            m_id = id;
            m_imageID = imageID;
            // An index of -1 means no image, so no key lookup or offset is applied. Otherwise the
            // relative index becomes absolute, for example 3 plus an offset of 40 gives 43.
            if ( ImageIndex != -1 )
            {
                Trace.Assert( framework.pvt_ContainsImageKey( imageID ), "Image key " + imageID.ToString() + " has not been registered with an image in the framework." );
                ImageIndex += framework.pvt_GetOffset( imageID );
            }

            // Registering here is what lets Obtain find this command again by its full name
            // instead of creating a duplicate.
            framework.Commands.Add(this);
        }
        #endregion

        /// <summary>
        /// We override this method so that we can create special links that have inplace editor, and add the link defaults
        /// from the command itself
        /// </summary>
        /// <returns></returns>
        public override BarCommandLink CreateCommandLink ()
        {
            // The link copies the command's default child links at creation time, so later changes
            // to DefaultCommandLinks do not reach links already made.
            var scbl = new CyStateSplitButtonLink(this);
            scbl.CommandLinks.AddRange( DefaultCommandLinks.CloneToArray() );
            return scbl;
        }

        /// <summary>
        /// Override the default CreateCommandLink
        /// </summary>
        /// <param name="text">Text that should appear on the command</param>
        /// <returns>BarCommandLink</returns>
        public BarCommandLink CreateCommandLink(string text)
        {
            var commandLink = CreateCommandLink();
            commandLink.Text = text;

            return commandLink;
        }

        /// <summary>
        /// Override the default CreateCommandLink to allow a group to be started and Text to be seperate
        /// </summary>
        /// <param name="beginGroup">bool for beginning the group</param>
        /// <param name="text">Text to be used for button</param>
        /// <returns></returns>
        public BarCommandLink CreateCommandLink(bool beginGroup, string text)
        {
            // Text is set after the base link is built so it overrides the caption the link copied
            // from the command.
            var commandLink = CreateCommandLink(beginGroup);
            commandLink.Text = text;

            return commandLink;
        }

        /// <summary>
        /// Override CreateCommandLink to allow for setting the Text property.  This way we use the
        /// CreateCommandLink(bool, CyCommandID, BarMergeAction) signature and then set it afterwards.
        /// </summary>
        /// <param name="beginGroup">bool for beginning the group</param>
        /// <param name="mergeKey">null or key</param>
        /// <param name="mergeAction">merge action</param>
        /// <param name="text">text to set on the link</param>
        /// <returns>BarcommandLink created for command</returns>
        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction, string text)
        {
            var commandLink = CreateCommandLink(beginGroup, mergeKey, mergeAction);
            commandLink.Text = text;

            return commandLink;
        }

        /// <summary>
        /// Overload to start a new group for a commandlink
        /// </summary>
        /// <param name="beginGroup">whether to begin a new group or not</param>
        /// <returns></returns>
        public BarCommandLink CreateCommandLink(bool beginGroup)
        {
            var commandLink = CreateCommandLink();
            commandLink.BeginAGroup = beginGroup;

            return commandLink;
        }

        /// <summary>
        /// Overload to begin a new group on the command link, along with a merge type
        /// </summary>
        /// <param name="beginGroup">whether to being a new group</param>
        /// <param name="mergeKey">the key where it should be inserted</param>
        /// <param name="mergeAction">the action to perform with the key</param>
        /// <returns></returns>
        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction)
        {
            var commandLink = CreateCommandLink();
            commandLink.BeginAGroup = beginGroup;
            commandLink.MergeAction = mergeAction;
            // The merge key is stored as the id's full name, the same string Obtain uses to look
            // commands up.
            commandLink.MergeKey = mergeKey.FullName;
            return commandLink;
        }
        #region Static
        /// <summary>
        /// Gets the CyStateSplitButtonCommand for the framework, creating it if it does not exist yet
        /// 
        /// Returns null if a command with the same id but of a different type already exists
        /// </summary>
        /// <param name="framework">The framework associated with this command</param>
        /// <param name="id">The id that identifies this unique command</param>
        /// <param name="text">Text of the command</param>
        /// <param name="imageIndex">Image index relative to the image key</param>
        /// <param name="imageID">The image key</param>
        /// <returns>CyStateSplitButtonCommand</returns>
        public static CyStateSplitButtonCommand Obtain ( WellaTo framework, CyCommandID id, string text, int imageIndex,
                                                        CyUniqueID imageID )
        {
            // Commands are looked up by full name, so two ids with the same full name share one
            // command.
            int i = framework.Commands.IndexOf( id.FullName );
            if ( i != -1 )
            {
                BarCommand command = framework.Commands[i];

                // When the existing command is of another type the assertion fires, and the cast
                // below then gives null.
                Trace.Assert( command as CyStateSplitButtonCommand != null, "Cannot create CyStateSplitButtonCommand with id " + id.ToString() + ". A command with that id already exists of a different type." );

                //since we have imagekeys, when we do ObtainCommand later we no longer want to force imageindex
                //to be -1 so we'll see if the command has an image index already and set it correclty if not.
                if ( command.ImageIndex == -1 && imageIndex != -1 )
                {
                    command.ImageIndex = framework.pvt_GetOffset( imageID ) + imageIndex;
                }
                return command as CyStateSplitButtonCommand;
            }
            else
            {
                CyStateSplitButtonCommand cmd = new CyStateSplitButtonCommand( framework, id, text, imageIndex, imageID);
                return cmd;
            }
        }

        /// <summary>
        /// Static method to create a new command of this type - allows us to set Checkable and IsChecked
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="id"></param>
        /// <param name="text"></param>
        /// <param name="imageIndex"></param>
        /// <param name="imageID"></param>
        /// <param name="checkable"></param>
        /// <param name="isChecked"></param>
        /// <param name="checkGroupName"></param>
        /// <returns></returns>
        public static CyStateSplitButtonCommand Obtain(WellaTo framework, CyCommandID id, string text,
                                                       int imageIndex, CyUniqueID imageID, bool checkable, bool isChecked, string checkGroupName )
        {
            // The check settings are applied whether the command was just created or already
            // existed, so an existing command's check state is overwritten.
            CyStateSplitButtonCommand cmd = Obtain(framework, id, text, imageIndex, imageID);
            if (cmd == null)
                return null;
            cmd.Checkable = checkable;
            cmd.Checked = isChecked;
            cmd.CheckGroupName = checkGroupName;
            return cmd;
        }
        #endregion

    }
}

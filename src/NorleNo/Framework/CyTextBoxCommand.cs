/*
 * Creates text-box bar commands in a WellaTo framework's command collection, one per CyCommandID,
 * and provides a text-box link type that reports each key press through an event. Obtain returns
 * the command stored under the id's FullName or calls the private constructor, which offsets the
 * image index and registers the command. CreateCyTextBoxCommandLink wraps the command in a
 * CyTextBoxCommandLink. That link first lets the base class process a key, then raises
 * TextBoxCommandKeyDown with a CyTextBoxCommandLinkKeyDownEventArgs carrying the key. The
 * CreateCommandLink overloads instead take links from the base class's factory.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Windows.Forms;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public class CyTextBoxCommand : BarTextBoxCommand
    {
        /// <summary>
        /// Category and Name go to the base command, and FullName is the lookup key in Obtain.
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
        /// The returned link exposes TextBoxCommandKeyDown. The CreateCommandLink overloads rely on
        /// the base class's link factory, which this class does not override.
        /// </summary>
        public CyTextBoxCommandLink CreateCyTextBoxCommandLink()
        {
            return new CyTextBoxCommandLink(this);
        }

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
        /// The merge key is mergeKey.FullName, the same string Obtain uses to find commands.
        /// </summary>
        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction)
        {
            BarCommandLink link = CreateCommandLink();
            link.BeginAGroup = beginGroup;
            link.MergeAction = mergeAction;
            link.MergeKey = mergeKey.FullName;
            return link;
        }

        /// <summary>
        /// Reachable only through Obtain. A non-negative imageIndex is local to imageID's images: 0
        /// with an offset of 24 becomes 24. A value of -1 means no image.
        /// </summary>
        private CyTextBoxCommand(WellaTo framework, CyCommandID id, string text, Int32 imageIndex, CyUniqueID imageID)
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

        public static CyTextBoxCommand Obtain(WellaTo framework, CyCommandID id, string text)
        {
            return Obtain(framework, id, text, -1, CyUniqueID.Empty);
        }

        public static CyTextBoxCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
        // Try to retrieve an existing command by the id
        int index;
        // When the id is already registered, that command is returned and the text argument is
        // ignored.
        if ((index = framework.Commands.IndexOf(id.FullName)) != -1)
        {
            BarCommand command = framework.Commands[index];

            Trace.Assert(command as CyTextBoxCommand != null, "Cannot create CyBarTextBoxCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");

            // Set the image index
            if (command.ImageIndex == -1 && imageIndex != -1)
            {
                // Sets an image only when the existing command has none. The offset is applied
                // here because the constructor is not run.
                command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
            }

            // Null if the existing command is of a different type.
            return command as CyTextBoxCommand;
        }
            return new CyTextBoxCommand(framework, id, text, imageIndex, imageID);
        }

        /// <summary>
        /// Leaves CommandID and ImageID unset and does not add the command to a framework.
        /// </summary>
        public CyTextBoxCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }
    }

    public class CyTextBoxCommandLink : BarTextBoxLink
    {
        /// <summary>
        /// Guards subscription and unsubscription, so concurrent add and remove calls do not lose
        /// handlers.
        /// </summary>
        private readonly object m_lock = new object();
        private event EventHandler<CyTextBoxCommandLinkKeyDownEventArgs> m_TextBoxCommandKeyDown;
        public event EventHandler<CyTextBoxCommandLinkKeyDownEventArgs> TextBoxCommandKeyDown
        {
            add { lock (m_lock) m_TextBoxCommandKeyDown += value; }
            remove { lock (m_lock) m_TextBoxCommandKeyDown -= value; }
        }

        public CyTextBoxCommandLink(CyTextBoxCommand command)
            :base(command)
        {
        }

        protected virtual void OnTextBoxCommandKeyDown(CyTextBoxCommandLinkKeyDownEventArgs e)
        {
            // Raising is delegated to CyBasic.RaiseEvent, with this link as the sender.
            CyBasic.RaiseEvent(m_TextBoxCommandKeyDown, this, e);
        }

        protected override ActiproSoftware.ComponentModel.DefaultableBoolean ProcessKeyDown(Keys key)
        {
            // The base class handles the key first, so handlers see the key after its default
            // processing. The base result is returned unchanged.
            ActiproSoftware.ComponentModel.DefaultableBoolean result = base.ProcessKeyDown(key);

            // Raised for every key that reaches this method, whatever the base result is.
            this.OnTextBoxCommandKeyDown(new CyTextBoxCommandLinkKeyDownEventArgs(key));

            return result;
        }


    }

    public class CyTextBoxCommandLinkKeyDownEventArgs : EventArgs
    {
        private Keys m_key;

        public CyTextBoxCommandLinkKeyDownEventArgs(Keys key)
        {
            m_key = key;
        }

        public Keys Key 
        { 
            get { return m_key; }
            // Handlers may overwrite the key, but ProcessKeyDown does not read it back after
            // raising the event.
            set {m_key = value;}
        }

    }
}

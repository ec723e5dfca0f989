/*
 * Keeps a toolbar split-button command that remembers a selected terminal and the text and image
 * its links should show. SetTerminal stores these and raises TerminalChanged, and each link made
 * by CreateCommandLink listens to that event and copies the new values. Obtain reuses a command
 * the framework already holds under the same full name. Otherwise it runs the private constructor,
 * which shifts the image index by the framework's offset and registers the command.
 */
using System;

using ActiproSoftware.UIStudio.Bar;

using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;

namespace NorleNo.Gde.Symbol {
    public class CyTerminalSplitButtonCommand : BarSplitButtonCommand {
        public delegate void TerminalChangedEventHandler(string text, int imageIndex);

        /// <summary>
        /// Guards only the delegate field behind TerminalChanged, so adding, removing and raising
        /// can happen on different threads.
        /// </summary>
        readonly object m_lock = new object();
        CyTerminalInfo m_terminalInfo;

        private event TerminalChangedEventHandler m_terminalChanged;
        public event TerminalChangedEventHandler TerminalChanged
        {
            add { lock (m_lock) { m_terminalChanged += value; } }
            remove { lock (m_lock) { m_terminalChanged -= value; } }
        }

        public CyTerminalInfo TerminalInfo
        {
            get { return m_terminalInfo; }
        }

        int m_imageIndex;
        string m_text;

        /// <summary>
        /// Holds the image index and text last passed to SetTerminal, which a new link reads to
        /// start with the current look. Before any SetTerminal they are 0 and null.
        /// </summary>
        public int pvt_imageIndex
        {
            get { return m_imageIndex; }
        }

        public string pvt_Text
        {
            get { return m_text; }
        }

        public void SetTerminal(CyTerminalInfo info, string text, int imageIndex)
        {
            // The fields are written before the event fires, so a handler, or a link created
            // during it, reads the new values.
            m_terminalInfo = info;
            m_imageIndex = imageIndex;
            m_text = text;
            OnTerminalChanged(text, imageIndex);
        }

        protected virtual void OnTerminalChanged(string text, int imageIndex)
        {
            TerminalChangedEventHandler handler;
            // The delegate is copied under the lock and invoked outside it. A handler can then
            // subscribe or unsubscribe without blocking, and an unsubscribe after the null test
            // cannot affect the copy being invoked.
            lock(m_lock)
                handler = m_terminalChanged;

            if (handler != null)
                handler(text, imageIndex);
        }

        public CyTerminalSplitButtonCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }

        #region Framework methods

        private CyTerminalSplitButtonCommand(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
            : base(id.Category, id.Name, text, imageIndex)
        {
            m_id = id;
            m_imageID = imageID;
            // -1 means no image, so only a real index is shifted: with imageIndex 3 and an offset
            // of 20 for imageID, the stored index becomes 23.
            if (base.ImageIndex != -1)
            {
                System.Diagnostics.Trace.Assert(framework.pvt_ContainsImageKey(imageID),
                    "Image key " + imageID + " has not been registered with an image in the framework.");
                base.ImageIndex += framework.pvt_GetOffset(imageID);
            }
            // Registering here lets a later Obtain with the same id find this command instead of
            // building another.
            framework.Commands.Add(this);
        }

        public override BarCommandLink CreateCommandLink()
        {
            CyTerminalSplitButtonLink cyCommand = new CyTerminalSplitButtonLink(this);
            // Each new link gets its own clone of the default drop-down items.
            cyCommand.CommandLinks.AddRange(this.DefaultCommandLinks.CloneToArray());
            return cyCommand;
        }

        public BarCommandLink CreateCommandLink(string text)
        {
            // This text replaces the terminal text the link copied in its constructor, but the
            // next SetTerminal overwrites it.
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
            BarCommandLink cyCommand = CreateCommandLink();
            cyCommand.BeginAGroup = beginGroup;
            return cyCommand;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction)
        {
            BarCommandLink cyCommand = CreateCommandLink();
            cyCommand.BeginAGroup = beginGroup;
            cyCommand.MergeAction = mergeAction;
            cyCommand.MergeKey = mergeKey.FullName;
            return cyCommand;
        }

        public static CyTerminalSplitButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            int index;
            // The lookup is by id.FullName, the same key used for MergeKey. A found command keeps
            // its text and gains an image only if it had none, using the constructor's offset
            // arithmetic.
            if ((index = framework.Commands.IndexOf(id.FullName)) != -1)
            {
                BarCommand command = framework.Commands[index];
                System.Diagnostics.Trace.Assert(command as CyTerminalSplitButtonCommand != null,
                    "Cannot create CyTerminalSplitButtonCommand with id " + id + ". A command with that id already exists of a different type.");

                if (command.ImageIndex == -1 && imageIndex != -1)
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                return command as CyTerminalSplitButtonCommand;
            }
            else
            {
                CyTerminalSplitButtonCommand cyCommand = new CyTerminalSplitButtonCommand(framework, id, text, imageIndex, imageID);

                return cyCommand;
            }
        }

        public static CyTerminalSplitButtonCommand Obtain(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID, bool checkable, bool isChecked, string checkGroupName)
        {
            // The check settings are applied even to an already registered command, overwriting
            // what it had.
            CyTerminalSplitButtonCommand cyCommand = Obtain(framework, id, text, imageIndex, imageID);
            cyCommand.Checkable = checkable;
            cyCommand.Checked = isChecked;
            cyCommand.CheckGroupName = checkGroupName;

            return cyCommand;
        }

        CyUniqueID m_imageID;
        public CyUniqueID ImageID
        {
            get { return m_imageID; }
        }

        CyCommandID m_id;
        public CyCommandID CommandID
        {
            get { return m_id; }
        }
        #endregion
    }
}

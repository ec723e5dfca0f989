/*
 * Provides a split button whose face shows whichever item in its drop-down was used last, with an
 * option to re-run that item when the button face itself is clicked. CyAutoUpdatingSplitCommand
 * registers itself in the framework's command collection and hands out CyAutoUpdatingSplitLink
 * instances. Each link copies the command's default child links, shows the first one, then listens
 * to every CommandClick on the BarManager to swap its text, image and tooltip to the chosen child.
 * Obtain returns an existing command for the same id before building a new one, so repeated calls
 * share one command.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;

namespace NorleNo.Framework
{
    public class CyAutoUpdatingSplitCommand : BarSplitButtonCommand
    {
        /// <summary>
        /// Kept so callers can get back the framework id the command was created from; stays unset
        /// when a public constructor is used.
        /// </summary>
        private CyCommandID m_id;
        private CyUniqueID m_imageID;

        /// <summary>
        /// Used only through Obtain; the base receives the id's category and name, so the command's
        /// full name matches id.FullName, which Obtain looks up.
        /// </summary>
        protected CyAutoUpdatingSplitCommand(
            WellaTo framework,
            CyCommandID id,
            string text,
            int imageIndex,
            CyUniqueID imageID,
            bool enabled,
            bool checkable,
            bool isChecked,
            bool raiseLastClicked
        )
            : base(id.Category, id.Name, text, imageIndex, enabled, checkable, isChecked)
        {
            m_id = id;
            m_imageID = imageID;
            m_raiseLastClicked = raiseLastClicked;

            // The local image index is shifted into the framework's shared image list. For
            // example, index 3 with an offset of 40 for imageID becomes 43. A null imageID or an
            // index of -1 leaves the index as it is.
            if (ImageIndex != -1 && m_imageID != null)
            {
                Trace.Assert(framework.pvt_ContainsImageKey(imageID), "Image key " + imageID.ToString() +
                    " has not been registered with an image in the framework.");

                ImageIndex += framework.pvt_GetOffset(imageID);
            }

            // Registering here lets a later Obtain with the same id find and reuse this command.
            framework.Commands.Add(this);
        }

        /// <summary>
        /// Passed to every link this command creates. It stays false for the public constructors,
        /// which do not take the flag.
        /// </summary>
        private bool m_raiseLastClicked = false;

        public CyUniqueID ImageID
        {
            get { return m_imageID; }
        }

        public CyCommandID CommandID
        {
            get { return m_id; }
        }

        /// <summary>
        /// These constructors skip the image offset and do not add the command to the framework's
        /// collection.
        /// </summary>
        public CyAutoUpdatingSplitCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        { }

        public CyAutoUpdatingSplitCommand(string category, string name, string text, int imageIndex, bool enabled, bool checkable, bool isChecked)
            : base(category, name, text, imageIndex, enabled, checkable, isChecked)
        { }

        public override BarCommandLink CreateCommandLink()
        {
            // Each link gets the command's raise flag when it is built. Changing RaiseLastClicked
            // on one link later does not affect the others.
            BarCommandLink returnValue = new CyAutoUpdatingSplitLink(this, m_raiseLastClicked);

            return returnValue;
        }

        public static CyAutoUpdatingSplitCommand Obtain(
         WellaTo framework,
         CyCommandID id,
         string text,
         bool raiseLastClicked
         )
        {
            // With no image, -1 and a null id are passed, and the new command is enabled, not
            // checkable and unchecked.
            return Obtain(framework, id, text, -1, null, true, false, false, raiseLastClicked);
        }

        public static CyAutoUpdatingSplitCommand Obtain(
            WellaTo framework, 
            CyCommandID id, 
            string text, 
            int imageIndex, 
            CyUniqueID imageID,
            bool raiseLastClicked
            )
        {
            return Obtain(framework, id, text, imageIndex, imageID, true, false, false, raiseLastClicked);
        }

        public static CyAutoUpdatingSplitCommand Obtain(
            WellaTo framework, 
            CyCommandID id, 
            string text, 
            int imageIndex, 
            CyUniqueID imageID,
            bool enabled,
            bool checkable, 
            bool isChecked,
            bool raiseLastClicked
            )
        {
            // Commands are keyed by full name, so an existing command is reused instead of being
            // added twice.
            int index = framework.Commands.IndexOf(id.FullName);

            if (index != -1)
            {
                BarCommand command = framework.Commands[index];
                Trace.Assert(command as CyAutoUpdatingSplitCommand != null,
                    "Cannot create CyAutoUpdatingSplitCommand with id " + id.ToString() +
                    ". A command with that id already exists of a different type.");

                // An existing command without an image gets one from a later call. Text, enabled
                // and checked arguments are ignored when the command already exists.
                if (command.ImageIndex == -1 && imageIndex != -1)
                {
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }

                // If the assert above fails and execution continues, the as-cast yields null here.
                return command as CyAutoUpdatingSplitCommand;
            }

            CyAutoUpdatingSplitCommand myCommand = new CyAutoUpdatingSplitCommand(
                framework, id, text, imageIndex, imageID, enabled, checkable, isChecked, raiseLastClicked);


            return myCommand;
        }

        /// <summary>
        /// These overloads build a link through CreateCommandLink and then set its text, group
        /// separator and merge settings. The text set here replaces what UpdateLink put on the
        /// link.
        /// </summary>
        public BarCommandLink CreateCommandLink(string text)
        {
            BarCommandLink commandLink = CreateCommandLink();
            commandLink.Text = text;
            return commandLink;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup, string text)
        {
            BarCommandLink commandLink = CreateCommandLink(beginGroup);
            commandLink.Text = text;
            return commandLink;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction, string text)
        {
            BarCommandLink commandLink = CreateCommandLink(beginGroup, mergeKey, mergeAction);
            commandLink.Text = text;
            return commandLink;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup)
        {
            BarCommandLink commandLink = CreateCommandLink();
            commandLink.BeginAGroup = beginGroup;
            return commandLink;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction)
        {
            BarCommandLink commandLink = CreateCommandLink();
            commandLink.BeginAGroup = beginGroup;
            commandLink.MergeAction = mergeAction;
            // The merge key uses the same full-name form that the command collection is keyed by.
            commandLink.MergeKey = mergeKey.FullName;
            return commandLink;
        }
    }

    /// <summary>
    /// Acts as the on-toolbar instance of the split command and tracks which child item is
    /// currently on its face.
    /// </summary>
    public class CyAutoUpdatingSplitLink : BarSplitButtonLink
    {
        private BarManager m_mgr;
        private bool m_raiseLastClicked = false;
        /// <summary>
        /// The child link currently shown on the face; it is null until UpdateLink runs.
        /// </summary>
        private BarCommandLink m_lastLinkClicked = null;

        public bool RaiseLastClicked
        {
            get { return m_raiseLastClicked; }
            set { m_raiseLastClicked = value; }
        }

        public CyAutoUpdatingSplitLink(CyAutoUpdatingSplitCommand cmd)
            : this(cmd, false)
        { }

        public CyAutoUpdatingSplitLink(CyAutoUpdatingSplitCommand cmd, bool raiseLastClicked)
            : base(cmd)
        {
            m_mgr = cmd.BarManager;
            m_raiseLastClicked = raiseLastClicked;

            // Each link gets cloned copies of the command's default children, so every placement
            // of the command has its own drop-down items.
            CommandLinks.AddRange(cmd.DefaultCommandLinks.CloneToArray());

            if (CommandLinks.Count > 0)
            {
                // The first child supplies the initial face. With no children the face keeps the
                // command's own text and image.
                UpdateLink(CommandLinks[0]);
            }

            // The handler sees every command click on the manager, not only clicks on this link.
            m_mgr.CommandClick += new BarCommandLinkEventHandler(m_mgr_CommandClick);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same instance and method compares equal, so this removes
                // the handler added in the constructor.
                m_mgr.CommandClick -= new BarCommandLinkEventHandler(m_mgr_CommandClick);
            }

            base.Dispose (disposing);
        }

        /// <summary>
        /// The tooltip follows the item on the face, so the button describes what clicking it will
        /// run.
        /// </summary>
        public override string GetToolTipText()
        {
            if (m_lastLinkClicked == null)
            {
                return base.GetToolTipText();
            }

            return m_lastLinkClicked.GetToolTipText();
        }

        /// <summary>
        /// Setting DefaultImage along with Image keeps the chosen item's picture when the link
        /// falls back to its default image.
        /// </summary>
        private void UpdateLink(BarCommandLink link)
        {
            Text = link.GetText();
            Image = link.GetImage();

            DefaultImage = Image;
            m_lastLinkClicked = link;
        }

        /// <summary>
        /// The current text and image are saved around the base layout read and then restored. This
        /// stops a loaded XML layout from replacing the face chosen from the last-clicked item.
        /// </summary>
        protected override void ReadAttributesFromXml(BarLayoutXmlSerializer serializer)
        {
            System.Drawing.Image image = Image;
            string text = Text;
            base.ReadAttributesFromXml(serializer);
            Image = DefaultImage = image;
            Text = text;
        }

        /// <summary>
        /// A click on this split link with the raise flag set re-raises the remembered command. Any
        /// other click is matched by command against this link's children. The first child that
        /// shares the clicked command becomes the face, even if the click came from another toolbar
        /// or menu.
        /// </summary>
        private void m_mgr_CommandClick(object sender, BarCommandLinkEventArgs e)
        {
            if (Equals(e.CommandLink) && m_raiseLastClicked)
            {
                if (m_lastLinkClicked != null)
                {
                    m_mgr.RaiseCommand(m_lastLinkClicked.CommandCore);
                }
            }
            else
            {
                foreach (BarCommandLink link in CommandLinks)
                {
                    if (e.Command == link.CommandCore)
                    {
                        UpdateLink(link);
                        break;
                    }
                }
            }
        }

        public override BarCommandLink Clone()
        {
            // The base clone does not carry the private fields, so they are copied by hand. The
            // children are rebuilt from the command's defaults rather than shared.
            CyAutoUpdatingSplitLink link = (CyAutoUpdatingSplitLink)base.Clone ();

            link.m_mgr = m_mgr;
            link.m_raiseLastClicked = m_raiseLastClicked;
            // The reference to the last-clicked link is copied as is, so the clone shows the same
            // item as the original.
            link.m_lastLinkClicked = m_lastLinkClicked;
            link.CommandLinks.Clear();
            link.CommandLinks.AddRange(((CyAutoUpdatingSplitCommand)link.CommandCore).DefaultCommandLinks.CloneToArray());

            if (link.m_lastLinkClicked == null)
            {
                if (link.CommandLinks.Count > 0)
                {
                    link.UpdateLink(link.CommandLinks[0]);
                }
            }
            else
            {
                link.UpdateLink(link.m_lastLinkClicked);
            }

            return link;
        }

        /// <summary>
        /// Lets callers put a chosen item on the face without a click.
        /// </summary>
        public void SetLink(BarCommandLink link)
        {
            UpdateLink(link);
        }

        /// <summary>
        /// Needs a current item. m_lastLinkClicked is set only once a child was shown or SetLink
        /// was called.
        /// </summary>
        public CyCommandID GetCurrentCmdId()
        {
            return CyCommandID.ObtainID(m_lastLinkClicked.CommandCore.Category, m_lastLinkClicked.CommandCore.Name);
        }
    }
}

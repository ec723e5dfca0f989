/*
 * Provides a split button whose icon shows a strip in the colour picked through SelectedColor. The
 * command keeps the colour and raises ColorChanged each time it is set. Every
 * CyColorSplitButtonLink it creates subscribes to that event and invalidates, so its overridden
 * GetImage repaints the strip. As with the other framework commands, Obtain returns the command
 * already registered under the id or builds and registers a new one.
 */
using System;
using System.Drawing;
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;
using NorleNo.Common.Base;
using ActiproSoftware.ComponentModel;

namespace NorleNo.Framework
{
    public class CyColorSplitButtonCommand : BarSplitButtonCommand
    {
        /// <summary>
        /// Guards changes to the ColorChanged subscriber list, since links add and remove handlers
        /// as they are created and disposed.
        /// </summary>
        private readonly object m_lock = new object();
        private Color m_color;
        private CyCommandID m_id;
        private CyUniqueID m_imageID;

        /// <summary>
        /// The backing delegate for the public ColorChanged event; only OnColorChanged raises it.
        /// </summary>
        private event EventHandler m_colorChanged;

        public event EventHandler ColorChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_colorChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_colorChanged -= value;
                }
            }
        }

        public CyColorSplitButtonCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        { }

        /// <summary>
        /// Private, so outside code gets a framework-registered instance only through Obtain.
        /// </summary>
        private CyColorSplitButtonCommand(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
            : base(id.Category, id.Name, text, imageIndex)
        {
            m_id = id;
            m_imageID = imageID;

            // Unlike the auto-updating command, only the index is checked here, so any image index
            // other than -1 needs a registered imageID.
            if (ImageIndex != -1)
            {
                Trace.Assert(framework.pvt_ContainsImageKey(imageID), "Image key " + imageID.ToString() +
                    " has not been registered with an image in the framework.");

                // Moves the local index into the framework's shared image list, the same way the
                // other commands do.
                ImageIndex += framework.pvt_GetOffset(imageID);
            }

            framework.Commands.Add(this);
        }

        public override BarCommandLink CreateCommandLink()
        {
            // Each link subscribes to this command's ColorChanged in its constructor.
            return new CyColorSplitButtonLink(this);
        }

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
            commandLink.MergeKey = mergeKey.FullName;
            return commandLink;
        }
         
        /// <summary>
        /// Takes no enabled or checked flags; a new command uses the base constructor's defaults.
        /// </summary>
        public static CyColorSplitButtonCommand Obtain(
         WellaTo framework,
         CyCommandID id,
         string text,
         int imageIndex,
         CyUniqueID imageID
         )
        {
            int index = framework.Commands.IndexOf(id.FullName);

            if (index != -1)
            {
                BarCommand command = framework.Commands[index];
                Trace.Assert(command as CyColorSplitButtonCommand != null,
                    "Cannot create CyColorSplitButtonCommand with id " + id.ToString() + 
                    ". A command with that id already exists of a different type.");

                if (command.ImageIndex == -1 && imageIndex != -1)
                {
                    // A command found without an image takes the offset index from this call, for
                    // example 40 + 2 = 42.
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }

                return command as CyColorSplitButtonCommand;
            }

            CyColorSplitButtonCommand myCommand = new CyColorSplitButtonCommand(
                framework, id, text, imageIndex, imageID);


            return myCommand;
        }

        public Color SelectedColor
        {
            get { return m_color; }
            // The event fires on every assignment, even when the colour does not change, so all
            // links redraw each time.
            set 
            {
                m_color = value;
                OnColorChanged(EventArgs.Empty);
            }
        }

        protected virtual void OnColorChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_colorChanged, this, e);
        }

        public CyUniqueID ImageID
        {
            get { return m_imageID; }
        }

        public CyCommandID CommandID
        {
            get { return m_id; }
        }
    }

    public class CyColorSplitButtonLink : BarSplitButtonLink
    {
        public CyColorSplitButtonLink(CyColorSplitButtonCommand command)
            : base(command)
        {
            // Ties this link's redraw to the command's colour.
            command.ColorChanged += new EventHandler(command_ColorChanged);
        }

        private void command_ColorChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        public override System.Drawing.Image GetImage()
        {
            // If the base returns no image, there is nothing to paint on, so null is passed
            // through.
            Image returnImage = base.GetImage();

            if (returnImage == null)
            {
                return returnImage;
            }

            using (Graphics graphics = Graphics.FromImage(returnImage))
            {
                using (Brush brush = new SolidBrush(((CyColorSplitButtonCommand)CommandCore).SelectedColor))
                {
                    // Fills the bottom quarter of the image with the selected colour. For a 16x16
                    // image the strip starts at y = 12 and is 4 pixels tall.
                    graphics.FillRectangle(brush, 0.0f, returnImage.Height * .75f, returnImage.Width, returnImage.Height * .25f);
                }
            }

            return returnImage;
		}

        protected override void Dispose(bool disposing)
        {
            // Removes the handler added in the constructor so the command no longer refers to a
            // disposed link.
            if (disposing)
            {
                ((CyColorSplitButtonCommand)CommandCore).ColorChanged -= new EventHandler(command_ColorChanged);
            }

            base.Dispose (disposing);
        }
    }
}

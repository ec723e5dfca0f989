/*
 * Provides the base for buttons whose text is computed, not fixed. CyVariableButtonCommand
 * registers itself with the framework, applies the image offset and sends CreateCommandLink to the
 * subclass's pct_CreateCommandLinke. CyVariableButtonCommandLink sends GetText to pct_GetText, so
 * the text is worked out on each call, which lets it follow changes to the command's state.
 */
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;

namespace NorleNo.Framework
{
    public abstract class CyVariableButtonCommand : CyButtonCommand
    {
        /// <summary>
        /// The format string that subclasses pass to their text builders.
        /// </summary>
        private string m_baseFormatText;
        private CyCommandID m_id;
        private CyUniqueID m_imageID;

        protected abstract BarCommandLink pct_CreateCommandLinke();

        protected CyVariableButtonCommand(WellaTo framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
            : base (id.Category, id.Name, text, imageIndex)
        {
            m_id = id;
            m_imageID = imageID;

            // Any index other than -1 must come with a registered image key; the offset then moves
            // it into the framework's shared list.
            if (ImageIndex != -1)
            {
                Trace.Assert(framework.pvt_ContainsImageKey(imageID), "Image key " + imageID.ToString() +
                    " has not been registered with an image in the framework.");

                ImageIndex += framework.pvt_GetOffset(imageID);
            }

            framework.Commands.Add(this);
        }

        public string BaseFormatText
        {
            get { return m_baseFormatText; }
            set { m_baseFormatText = value; }
        }

        /// <summary>
        /// Sealing the link type into the abstract method makes every subclass supply its own link.
        /// </summary>
        public override BarCommandLink CreateCommandLink()
        {
            return pct_CreateCommandLinke();
        }
    }

    public abstract class CyVariableButtonCommandLink : BarButtonLink
    {
        protected abstract string pct_GetText();

        protected CyVariableButtonCommandLink(BarButtonCommand cmd)
            : base(cmd)
        { }

        /// <summary>
        /// The link's text is not stored; it comes from the subclass each time it is asked for.
        /// </summary>
        public override string GetText()
        {
            return pct_GetText();
        }
    }
}

/*
 * Defines a save button whose text is built from a format string and the name of the current save
 * target. CySaveButtonCmd keeps the format in BaseFormatText and the target in Target, and creates
 * CySaveCommandLink links. Each link formats the text when it is asked for it. Obtain reuses a
 * command registered under the same id or builds a new one through the variable-button base
 * constructor, which registers it with the framework.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public class CySaveButtonCmd : CyVariableButtonCommand
    {
        private WellaTo m_framework;
        /// <summary>
        /// Inserted into BaseFormatText as argument {0} when the command is enabled.
        /// </summary>
        private string m_target = string.Empty;

        public CySaveButtonCmd(WellaTo framework, CyCommandID id, string text, int imageIdx, CyUniqueID imageId, string saveFormatText)
            : base (framework, id, text, imageIdx, imageId)
        {
            m_framework = framework;
            BaseFormatText = saveFormatText;
        }

        public WellaTo Framework
        {
            get { return m_framework; }
        }

        public string Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        protected override BarCommandLink pct_CreateCommandLinke()
        {
            return new CySaveCommandLink(this);
        }

        public static CySaveButtonCmd Obtain(WellaTo framework,
            CyCommandID id,
            string text)
        {
            // With -1 as the index, the base constructor skips the image check and offset.
            return Obtain(framework, id, text, -1,
                CyUniqueID.Empty, string.Empty);
        }

        public static CySaveButtonCmd Obtain(WellaTo framework,
            CyCommandID id,
            string text,
            int imageIndex,
            CyUniqueID imageID,
            string saveFormatText)
        {
            int index = framework.Commands.IndexOf(id.FullName);

            if (index != -1)
            {
                BarCommand command = framework.Commands[index];
                Trace.Assert(command as CySaveButtonCmd != null,
                    "Cannot create CySaveButtonCmd with id " + id.ToString() +
                    ". A command with that id already exists of a different type.");

                // As in the other Obtain methods, an existing command keeps its text and format
                // and only picks up a missing image.
                if (command.ImageIndex == -1 && imageIndex != -1)
                {
                    command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                }

                return command as CySaveButtonCmd;
            }

            CySaveButtonCmd myCommand = new CySaveButtonCmd(
                framework, id, text, imageIndex, imageID, saveFormatText);


            return myCommand;
        }
    }

    public class CySaveCommandLink : CyVariableButtonCommandLink
    {
        public CySaveCommandLink(CySaveButtonCmd cmd)
            : base(cmd)
        { }

        protected override string pct_GetText()
        {
            CySaveButtonCmd cmd = (CySaveButtonCmd)CommandCore;

            // While disabled, the target is left out. For example, "Save {0}" with Target "Report"
            // gives "Save Report" when enabled and "Save " when disabled.
            string target = string.Empty;

            if (cmd.Enabled)
            {
                target = cmd.Target;
            }

            return string.Format(cmd.BaseFormatText, target);
        }
    }
}

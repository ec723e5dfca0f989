/*
 * Holds three settings values (update frequency in milliseconds, a web client timeout and an
 * optional top-manifest URL override) and adds two commands, "Find new components" and "Find new
 * devices", to the host's Tools menu. The static command IDs are created once from the string
 * constants. AddMenuEntries uses those IDs both to obtain the button commands and as anchors that
 * fix where each command lands. It then wraps the links in an "Online Content" menu bar and hands
 * that to the framework to merge.
 */
using System;

using NorleNo.Framework;

using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyWcdSettings
    {
        #region Command Ids
        /// <summary>
        /// Const strings are compile-time values, so these static IDs can use them even though the
        /// constants are declared further down.
        /// </summary>
        public static readonly CyCommandID FindNewComponentCmdId = CyCommandID.ObtainID("Tools", FIND_NEW_COMPONENTS);
        public static readonly CyCommandID UpdateDeviceSupportCmdId = CyCommandID.ObtainID("Tools", FIND_NEW_DEVICES);
        #endregion

        #region Constants
        public const string FIND_NEW_COMPONENTS = "Find new components";
        public const string FIND_NEW_DEVICES = "Find new devices";
        #endregion

        #region Properties

        /// <summary>
        /// Stored in ms
        /// </summary>
        public int UpdateFrequencyInMs { get; set; }

        public int WebClientTimeout { get; set; }

        /// <summary>
        /// This value will override the "top manifest" url.
        /// </summary>
        public Uri OverrideTopManifestUrl { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// All three settings start at zero or null, and nothing in this class gives them other
        /// values.
        /// </summary>
        public CyWcdSettings()
        {
            UpdateFrequencyInMs = 0;
            WebClientTimeout = 0;
            OverrideTopManifestUrl = null;
        }
        #endregion

        #region Menu Setup

        public static void AddMenuEntries(WellaTo framework)
        {
            CyButtonCommand newComponentCmd = CyButtonCommand.Obtain(framework, FindNewComponentCmdId, FIND_NEW_COMPONENTS);
            CyButtonCommand newDeviceCmd = CyButtonCommand.Obtain(framework, UpdateDeviceSupportCmdId, FIND_NEW_DEVICES);

            // The cast throws InvalidCastException if the Tools menu command is not a
            // CyPopupButtonCommand.
            var toolsCmd = (CyPopupButtonCommand)framework.GetCommand(WellaTo.MenuToolsId);

            var popupButton = new BarPopupButtonLink(toolsCmd);

            // Each link names the command it is placed before on merge: find components goes
            // before find devices, and find devices goes before Tools Options.
            popupButton.CommandLinks.AddRange(new BarCommandLink[]
                    {
                        newComponentCmd.CreateCommandLink(true, UpdateDeviceSupportCmdId, BarMergeAction.Before),
                        newDeviceCmd.CreateCommandLink(false, CyCommandIDs.ToolsOptions, BarMergeAction.Before),
                    });

            var onlineMenu = new CyMenuBar("Online Content");
            onlineMenu.CommandLinks.AddRange(new BarCommandLink[]
                    {
                        popupButton
                    });

            framework.RequestMenuMerge(onlineMenu);
        }
        #endregion
    }
}

/*
 * Controller for generated project files. It builds property bags with the Name and FileType
 * entries made read-only, both for display and for export. It refuses every rename and builds a
 * context menu for the file. One controller per app is shared through the app's data repository
 * under the CONTROLLER key.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.GUI
{
    class CyCtrlrFileGenerated : CyCtrlrFileBaseClass
    {
        public static CyCtrlrFileGenerated Instance
        {
            get
            {
                // Looks the controller up in the current app's data repository under CONTROLLER
                // and passes a lambda that builds a new one, so callers get the repository's
                // shared instance.
                return CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrFileGenerated>(CONTROLLER,
                    () => new CyCtrlrFileGenerated());
            }
        }
        /// <summary>
        /// Repository key for this controller type; each controller class in this code uses its own
        /// key string.
        /// </summary>
        private const String CONTROLLER = "1112820A-B3FF-4240-84B5-A5E8D4FC8380";

        public override CyPropBag GetPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // The base builds the full bag first, and the helper then locks two of its entries;
            // the same order is used in ExportPropBag so exported bags carry the same restriction.
            CyPropBag cpb = base.GetPropBag(item, mode);
            MakeNameFileTypeDescReadonly(cpb);
            return cpb;
        }

        public override CyPropBag ExportPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            CyPropBag cpb = base.ExportPropBag(item, mode);
            MakeNameFileTypeDescReadonly(cpb);
            return cpb;
        }

        void MakeNameFileTypeDescReadonly(CyPropBag bag)
        {
            // Matches on InsensitiveName through CyBasic.StringEqual against the Name and FileType
            // resource strings; every other descriptor keeps whatever read-only state the base
            // gave it.
            foreach (CyPropDescriptor descriptor in bag.Properties)
            {
                if (CyBasic.StringEqual(descriptor.InsensitiveName, CyPrjMgmtResource.Name) ||
                    CyBasic.StringEqual(descriptor.InsensitiveName, CyPrjMgmtResource.FileType))
                {
                    descriptor.SetReadOnly(true);
                }
            }
        }

        public override bool CanBeRenamedTo(CyPrjMgmtItem item, string newName, out string msg)
        {
            // Every rename is refused, and msg is left empty, so no reason text reaches the
            // caller.
            msg = string.Empty;
            return false;
        }

        public override NorleNo.Framework.CyPopupMenu GetCtrlContextMenu(NorleNo.Framework.WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // A fixed GUID and name form the menu's CyUniqueID, so the menu has the same identity
            // each time it is built.
            Guid guid = new Guid("{308C2012-BFE2-4368-91D1-E91683F762F6}");
            NorleNo.Framework.CyUniqueID id = new NorleNo.Framework.CyUniqueID("CyCtrlrFileGenerated",
                guid, "Generated File Context Menu");
            NorleNo.Framework.CyPopupMenu ctrlPopupMenu = new CyPopupMenu(framework, id);

            NorleNo.Framework.CyButtonCommand openCommand = framework.GetCommand(CyPrjMgr.OpenFile) as NorleNo.Framework.CyButtonCommand;
            NorleNo.Framework.CyButtonCommand compileFile = framework.GetCommand(CyPrjMgr.CompileFileCmdId) as NorleNo.Framework.CyButtonCommand;
            NorleNo.Framework.CyButtonCommand copyCommand = framework.GetCommand(NorleNo.Framework.CyCommandIDs.EditCopy) as NorleNo.Framework.CyButtonCommand;
            NorleNo.Framework.CyButtonCommand deleteCommand = framework.GetCommand(NorleNo.Framework.CyCommandIDs.EditDelete) as NorleNo.Framework.CyButtonCommand;

            NorleNo.Framework.CyButtonCommand buildSettings = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as NorleNo.Framework.CyButtonCommand;
            NorleNo.Framework.CyButtonCommand properties = framework.GetCommand(CyPrjMgr.PropertiesContextMenuId) as NorleNo.Framework.CyButtonCommand;

            // Open is always the first link; the array order below sets the order of the remaining
            // links.
            ctrlPopupMenu.CommandLinks.Add(openCommand.CreateCommandLink());
            // In the Output view the menu offers only Open; compile, copy, delete, build settings
            // and properties are added in every other view.
            if (mode != CyWrkspcViewMode.Output)
            {
                ctrlPopupMenu.CommandLinks.AddRange(new BarCommandLink[]
                    {
                        compileFile.CreateCommandLink(true), 
                        copyCommand.CreateCommandLink(), 
                        deleteCommand.CreateCommandLink(),
                        buildSettings.CreateCommandLink(true),
                        properties.CreateCommandLink()
                    });
            }

            return ctrlPopupMenu;
        }
    }
}

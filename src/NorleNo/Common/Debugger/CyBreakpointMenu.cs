/*
 * Drives a right-click menu that acts on one or more selected breakpoints through the debugger
 * backend wrapper. The constructor creates six button commands, registers this object as the
 * target for their clicks and collects their links; callers then assign Selected before any
 * command runs. Each click handler reads the first selected breakpoint to seed a dialog or to
 * decide a new state. The SetSelected helpers then apply the result to every selected breakpoint.
 * The framework asks ICyCommandTarget.IsValid whether each command is available, and that call
 * also sets the check marks, text and image from the same first breakpoint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Breakpoint context menu
    /// </summary>
    public class CyBreakpointMenu : CyPopupMenu, ICyCommandTarget
    {
        ImageList m_imgList;
        WellaTo m_fmk;

        /// <summary>
        /// Breakpoints the menu acts on. Commands apply to all of them, while element 0 is the
        /// representative whose state seeds the dialogs and the check marks; the handlers index
        /// element 0, so a selection must be assigned before any command runs.
        /// </summary>
        CyBreakpoint[] m_selected;

        CyBackendWrapper m_backendWrapper;

        /// <summary>
        /// Command identities obtained from the framework under the category "Breakpoint" and a
        /// name. IsValid compares incoming IDs against these to tell the commands apart.
        /// </summary>
        readonly CyCommandID ConditionId;
        readonly CyCommandID DeleteId;
        readonly CyCommandID DisableId;
        readonly CyCommandID HitCountId;
        readonly CyCommandID LocationId;
        readonly CyCommandID TempId;

        #region Constructor

        /// <summary>
        /// Create a new breakpoint context menu.
        /// </summary>
        /// <param name="fmk">The framework object.</param>
        /// <param name="backendWrapper">The debugger backend.</param>
        public CyBreakpointMenu(WellaTo fmk, CyBackendWrapper backendWrapper)
            : base(fmk, new CyUniqueID(typeof(CyBreakpointMenu).FullName, Guid.NewGuid(), "Breakpoint context menu"))
        {
            m_fmk = fmk;
            m_backendWrapper = backendWrapper;

            ConditionId = CyCommandID.ObtainID("Breakpoint", "Condition");
            DeleteId = CyCommandID.ObtainID("Breakpoint", "Delete");
            DisableId = CyCommandID.ObtainID("Breakpoint", "Disable");
            HitCountId = CyCommandID.ObtainID("Breakpoint", "HitCount");
            LocationId = CyCommandID.ObtainID("Breakpoint", "Location");
            TempId = CyCommandID.ObtainID("Breakpoint", "Temp");
            
            // build the menu
            CreateMenuItems(fmk);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Every assignment hands the menu's command links to the framework, so the state it
        /// derives for them follows the new selection.
        /// </summary>
        public CyBreakpoint[] Selected
        {
            get { return m_selected; }
            set
            {
                m_selected = value;
                m_fmk.UpdateCommandLinks(CommandLinks);
            }
        }

        #endregion

        #region Menu creation

        void CreateMenuItems(WellaTo fmk)
        {
            // The strip is registered under a fixed ID, so every instance of this menu refers to
            // the same entry. The ContainsKey check keeps a later menu from adding it again.
            CyUniqueID imgId = new CyUniqueID(typeof(CyBreakpointMenu).FullName, new Guid("69F0C978-FCB5-4c44-9BCC-5412EC50233C"), "Breakpoint menu images");
            if (!fmk.ImageStrips.ContainsKey(imgId))
                fmk.ImageStrips.Add(imgId, GarneZaImage.Breakpoint.ImageList);
            
            // AddStrip splits this private copy of the strip into 16x16 images. IsValid swaps
            // these images onto the Disable link.
            m_imgList = new ImageList();
            m_imgList.ImageSize = new Size(16, 16);
            m_imgList.Images.AddStrip(GarneZaImage.Breakpoint.ImageList);

            // Links are appended in the order of these calls. Delete is the only command given an
            // image and is not made checkable; the others pass a checkable flag instead.
            CreateCommand(fmk, DeleteId, zalroviomsg.breakpointmgr_menu_delete, GarneZaImage.BreakpointDelete.Index, imgId,
                Delete_Checked);

            CreateCommand(fmk, DisableId, zalroviomsg.breakpointmgr_menu_disable, false, Disable_Checked);
            CreateCommand(fmk, TempId, zalroviomsg.breakpointmgr_menu_temp, true, Temp_Checked);
            CreateCommand(fmk, LocationId, zalroviomsg.breakpointmgr_menu_location, false, Location_Checked);
            CreateCommand(fmk, ConditionId, zalroviomsg.breakpointmgr_menu_condition, true, Condition_Checked);
            CreateCommand(fmk, HitCountId, zalroviomsg.breakpointmgr_menu_hitcount, true, HitCount_Checked);
        }

        /// <summary>
        /// Obtains the button command for the ID, registers this menu as the target that receives
        /// its clicks, and appends a link for it to CommandLinks.
        /// </summary>
        void CreateCommand(WellaTo fmk, CyCommandID cmdId, string text, bool checkable, 
            EventHandler<CyCommandClickedEventArgs> handler)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(fmk, cmdId, text);
            cmd.CanCustomizeCreate = false;
            cmd.Checkable = checkable;

            fmk.RegisterCommandHandler(cmdId, this, handler, false);

            // Create a command link
            CommandLinks.Add(cmd.CreateCommandLink());
        }

        /// <summary>
        /// Works like the overload above, but the command carries an image from the registered
        /// strip, given by index and strip ID, and Checkable is not set here.
        /// </summary>
        void CreateCommand(WellaTo fmk, CyCommandID cmdId, string text, int imageIndex, CyUniqueID imageId, EventHandler<CyCommandClickedEventArgs> handler)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(fmk, cmdId, text, imageIndex, imageId);
            cmd.CanCustomizeCreate = false;

            fmk.RegisterCommandHandler(cmdId, this, handler, false);

            // Create a command link
            CommandLinks.Add(cmd.CreateCommandLink());
        }
        #endregion

        void Delete_Checked(object sender, CyCommandClickedEventArgs args)
        {
            DeleteSelectedBrkpt();
        }

        /// <summary>
        /// Toggles relative to the first breakpoint. If it is enabled, every selected breakpoint is
        /// sent a disable, including ones already disabled; if it is disabled, all are sent an
        /// enable.
        /// </summary>
        void Disable_Checked(object sender, CyCommandClickedEventArgs args)
        {
            bool state = !m_selected[0].Enabled;
            foreach (var bkpt in m_selected)
            {
                if (bkpt.Enabled != state)
                    continue;

                break;
            }

            SetSelectedBrkptState(state);
        }

        /// <summary>
        /// Flips Temporary relative to the first selected breakpoint and applies that value to all
        /// of them through SetSelectedBrkptType, which replaces each breakpoint.
        /// </summary>
        void Temp_Checked(object sender, CyCommandClickedEventArgs args)
        {
            bool state = !m_selected[0].Temporary;
            foreach (var bkpt in m_selected)
            {
                if (bkpt.Temporary != state)
                    continue;

                break;
            }

            SetSelectedBrkptType(state);
        }

        /// <summary>
        /// Opens the edit dialog that matches the runtime type of the first selected breakpoint.
        /// Only that breakpoint is passed to the dialog, and the dialog result is not inspected.
        /// </summary>
        void Location_Checked(object sender, CyCommandClickedEventArgs args)
        {
            bool isFileLine = (m_selected[0] is CyFileLineBreakpoint);
            bool isAddress = (m_selected[0] is CyAddressBreakpoint);
            bool isFunc = (m_selected[0] is CyFunctionBreakpoint);
            bool isWatchpoint = (m_selected[0] is CyWatchpoint);
            bool isMemWatchpoint = (m_selected[0] is CyMemoryWatchpoint);

            foreach (var bkpt in m_selected)
            {
                if (isFileLine)
                {
                    if ((bkpt is CyFileLineBreakpoint))
                        continue;
                }
                else if (isAddress)
                {
                    if ((bkpt is CyAddressBreakpoint))
                        continue;
                }
                else if (isFunc)
                {
                    if ((bkpt is CyFunctionBreakpoint))
                        continue;
                }
                else if (isWatchpoint)
                {
                    if ((bkpt is CyWatchpoint))
                        continue;
                }
                else if (isMemWatchpoint)
                {
                    if ((bkpt is CyMemoryWatchpoint))
                        continue;
                }

                break;      // Default to not processing if we didn't find a matching type
            }

            Form form;
            if (isFileLine)
            {
                form = new CyBreakpointFileLineForm((CyFileLineBreakpoint)m_selected[0], m_backendWrapper);
            }
            else if (isAddress)
            {
                form = new CyBreakpointAddressForm((CyAddressBreakpoint)m_selected[0], m_backendWrapper);
            }
            else if (isFunc)
            {
                form = new CyBreakpointFunctionForm((CyFunctionBreakpoint)m_selected[0], m_backendWrapper);
            }
            else if (isWatchpoint)
            {
                form = new CyBreakpointWatchForm((CyWatchpoint)m_selected[0], m_backendWrapper);
            }
            else
            {
                // Any type not matched by the checks above is cast to CyMemoryWatchpoint here.
                form = new CyBreakpointWatchMemForm((CyMemoryWatchpoint)m_selected[0], m_backendWrapper);
            }

            if (form != null)
            {
                // A form shown with ShowDialog is hidden rather than disposed when it closes, so
                // it is disposed explicitly afterwards.
                form.ShowDialog();
                form.Dispose();
            }
        }

        /// <summary>
        /// Seeds the condition dialog with the first breakpoint's condition. On OK the entered
        /// condition is written to every selected breakpoint; on Cancel nothing changes.
        /// </summary>
        void Condition_Checked(object sender, CyCommandClickedEventArgs args)
        {
            string cond = m_selected[0].Condition;
            foreach (var bkpt in m_selected)
            {
                if (cond == bkpt.Condition)
                    continue;

                break;
            }

            CyBreakpointConditionForm form = new CyBreakpointConditionForm(cond);
            
            if (form.ShowDialog() == DialogResult.OK)
            {
                SetSelectedBrkptCondition(form.Condition);
            }
            form.Dispose();
        }

        void HitCount_Checked(object sender, CyCommandClickedEventArgs args)
        {
            // The dialog receives only the first breakpoint, but an OK result applies its
            // hit-count value to every selected one.
            CyBreakpointHitCountForm form = new CyBreakpointHitCountForm(m_backendWrapper, m_selected[0]);
            if (form.ShowDialog() == DialogResult.OK)
            {
                SetSelectedBrkptHitCount(form.HitCountCondition);
            }
            form.Dispose();
        }


        /// <summary>
        /// Each selected breakpoint is removed through the backend, but the selection array still
        /// holds them afterwards.
        /// </summary>
        internal void DeleteSelectedBrkpt()
        {
            foreach (CyBreakpoint bkpt in m_selected)
                m_backendWrapper.RemoveBreakpoint(bkpt);
        }

        internal void SetSelectedBrkptState(bool enable)
        {
            foreach (CyBreakpoint bkpt in m_selected)
                m_backendWrapper.UpdateBreakpointEnabled(bkpt, enable);
        }

        /// <summary>
        /// Temporary is changed by replacement: each breakpoint is removed, cloned, given the new
        /// flag and added back. The clones replace the selection, so later commands from this menu
        /// act on the breakpoints now registered. Assigning the field directly bypasses the
        /// Selected setter, so the links are not handed to the framework again here.
        /// </summary>
        internal void SetSelectedBrkptType(bool temp)
        {
            CyBreakpoint[] newArr = new CyBreakpoint[m_selected.Length];
            for (int i = 0; i < newArr.Length; i++)
            {
                CyBreakpoint bpt = m_selected[i];
                m_backendWrapper.RemoveBreakpoint(bpt);
                CyBreakpoint newBpt = (CyBreakpoint)bpt.Clone();
                newBpt.Temporary = temp;
                m_backendWrapper.AddBreakpoint(newBpt);
                newArr[i] = newBpt;
            }

            m_selected = newArr;
        }

        internal void SetSelectedBrkptCondition(string condition)
        {
            foreach (CyBreakpoint bkpt in m_selected)
                m_backendWrapper.UpdateBreakpointCondition(bkpt, condition);
        }

        /// <summary>
        /// Breakpoints whose hit count already equals the new value are skipped, so only changed
        /// ones reach the backend.
        /// </summary>
        internal void SetSelectedBrkptHitCount(uint condition)
        {
            foreach (CyBreakpoint bkpt in m_selected)
            {
                if (bkpt.HitCount != condition)
                    m_backendWrapper.UpdateBreakpointHitCount(bkpt, condition);
            }
        }
        #region Cleanup

        /// <summary>
        /// Handlers are unregistered first, so the framework stops routing clicks to this menu
        /// before its references are dropped and the image list is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_fmk.UnregisterAllCommandHandlers(this);
                m_fmk = null;
                m_selected = null;
                m_backendWrapper = null;
                if (m_imgList != null)
                {
                    m_imgList.Dispose();
                    m_imgList = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region ICyCommandTarget Members

        /// <summary>
        /// The framework passes in the handler registered for the clicked command, and it is
        /// invoked directly.
        /// </summary>
        void ICyCommandTarget.Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        /// <summary>
        /// Returns whether a command is available and, as a side effect, updates its link or
        /// command from the first selected breakpoint. Delete, Disable and Location are always
        /// valid, and unknown IDs never are.
        /// </summary>
        bool ICyCommandTarget.IsValid(CyCommandID commandId)
        {
            if (commandId == DeleteId)
            {
                return true;
            }
            if (commandId == DisableId)
            {
                if (m_selected != null)
                {
                    // The Disable link doubles as Enable. An enabled first breakpoint gets the
                    // disable text with the disabled image; otherwise the link shows the enable
                    // text with the normal breakpoint image.
                    if (m_selected[0].Enabled)
                    {
                        CommandLinks[commandId.FullName].Text = zalroviomsg.breakpointmgr_menu_disable;
                        CommandLinks[commandId.FullName].Image = m_imgList.Images[GarneZaImage.BreakpointDisabled.Index];
                    }
                    else
                    {
                        CommandLinks[commandId.FullName].Text = zalroviomsg.breakpointmgr_menu_enable;
                        CommandLinks[commandId.FullName].Image = m_imgList.Images[GarneZaImage.Breakpoint.Index];
                    }
                }
                return true;
            }
            if (commandId == LocationId)
            {
                return true;
            }
            if (commandId == ConditionId)
            {
                if (m_selected != null)
                {
                    CyButtonCommand cmd = m_fmk.GetCommand(commandId) as CyButtonCommand;
                    cmd.Checked = !string.IsNullOrEmpty(m_selected[0].Condition);
                }
                return true;
            }
            if (commandId == HitCountId)
            {
                if (m_selected != null)
                {
                    CyButtonCommand cmd = m_fmk.GetCommand(commandId) as CyButtonCommand;
                    // Checked only for a hit count above 1. For example, a hit count of 1 leaves
                    // it unchecked and 3 checks it.
                    cmd.Checked = (m_selected[0].HitCount > 1);
                }
                return true;
            }
            // Temp is checked when the first breakpoint is temporary. It is valid only when there
            // is a selection whose first item is neither a variable watchpoint nor a memory
            // watchpoint.
            if (commandId == TempId)
            {
                if (m_selected != null)
                {
                    CyButtonCommand cmd = m_fmk.GetCommand(commandId) as CyButtonCommand;
                    cmd.Checked = m_selected[0].Temporary;
                }

                if (m_selected != null)
                {
                    if ((m_selected[0] is CyWatchpoint) || (m_selected[0] is CyMemoryWatchpoint))
                        return false;       // Watchpoints are never temporary
                }

                return (m_selected != null);
            }
            return false;
        }
        #endregion
    }
}

/*
 * Builds a tree of debuggable component instances from the project's register-map file when a
 * debug session loads, keeps one dock tool window per instance, and forwards register and memory
 * reads and writes to the backend wrapper. The constructor subscribes to the backend's debug-state
 * event, and the handler drives everything else. On Loaded it parses the .cycdx file beside the
 * project, registers every non-empty block recursively with no window yet, then opens the windows
 * queued earlier by OpenWindow. Windows are created only when first shown, and each new one is
 * placed relative to the previous one. On Disposed every window is disposed and all three
 * collections are cleared; Running, Stopped and Paused are passed on to each open view.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Cache;
using NorleNo.Common.Debugger.Extensions.Components;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// This class manages the creation, destruction, visibility and interaction of all
    /// of the component debug windows for the debugger plugin.
    /// </summary>
    public class CyComponentDebugMgr : ICyComponentDebugAPI, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="backendWrapper"></param>
        /// <param name="framework"></param>
        /// <param name="msgMgr"></param>
        public CyComponentDebugMgr(CyBackendWrapper backendWrapper, WellaTo framework, CyStsMsgMgr msgMgr)
        {
            m_backendWrapper = backendWrapper;
            m_framework = framework;
            m_msgMgr = msgMgr;
            // Holds every registered instance, nested children included, as a key; the value stays
            // null until that instance's window is first shown.
            m_components = new CyDictionary<CyComponentInst, ZalroVioToolWindow<CyComponentView>>();
            m_topLevelComponents = new CyLinkedList<CyComponentInst>();
            m_windowsToOpen = new CyLinkedList<string>();

            // All loading and teardown happen in this handler; Dispose removes the subscription.
            m_backendWrapper.OnDebugStateChanged += new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);
        }
        #endregion

        #region CyComponentDebugMgr Class Members

        /// <summary>
        /// Includes nested children, because CreateComponentInst registers each level of the tree,
        /// while the next property holds only the roots.
        /// </summary>
        public IEnumerable<CyComponentInst> ComponentInstances { get { return m_components.Keys; } }
        public IEnumerable<CyComponentInst> TopLevelComponentInstances { get { return m_topLevelComponents; } }

        public bool IsWindowActive(CyComponentInst instance)
        {
            // False both for an unknown instance and for a registered one whose window has not
            // been created yet.
            bool result = false;
            if (m_components.ContainsKey(instance))
            {
                result = (m_components[instance] != null && m_components[instance].Active);
            }
            return result;
        }

        public bool IsWindowVisible(CyComponentInst instance)
        {
            bool result = false;
            if (m_components.ContainsKey(instance))
            {
                result = (m_components[instance] != null && m_components[instance].Visible);
            }
            return result;
        }

        /// <summary>
        /// Instances only become known after a Loaded state has been handled, so calls made earlier
        /// return the error below.
        /// </summary>
        public CyErr ComponentWindowVisible(CyComponentInst instance, bool visible)
        {
            CyErr err = CyErr.Ok;
            if (m_components.ContainsKey(instance))
            {
                // Creating the window here also updates m_lastWindow, so the next new window
                // floats beside this one.
                if (m_components[instance] == null)
                {
                    m_components[instance] = CreateToolWindow(instance);
                }
                // This compares Active, not Visible: a hide request closes only an active window,
                // and a show request activates the window whether or not it is already active,
                // bringing it forward.
                if (m_components[instance].Active != visible)
                {
                    if (visible)
                    {
                        m_components[instance].UserActivate();
                    }
                    else
                    {
                        m_components[instance].Close();
                    }
                }
                else if (visible)
                {
                    m_components[instance].UserActivate();
                }
            }
            else
            {
                err = new CyErr("Unable to find component window for this instance");
            }
            return err;
        }

        /// <summary>
        /// Stops at the first failing pair, leaving later pairs unapplied and skipping the memory
        /// refresh.
        /// </summary>
        public CyErr SetupComponentWindows(IEnumerable<CyPair<CyComponentInst, bool>> componentVisibilityPairs)
        {
            foreach (var pair in componentVisibilityPairs)
            {
                var err = ComponentWindowVisible(pair.First, pair.Second);
                if (err.IsNotOk)
                {
                    return err;
                }
            }
            // Refreshes once after all windows are set, so newly opened views can fill from the
            // backend.
            m_backendWrapper.RefreshMemory();
            return CyErr.Ok;
        }

        public bool IsComponentWindow(string name)
        {
            // CLASS_NAME is also the first argument of the CyUniqueID given to each window in
            // CreateToolWindow. A null name throws here.
            return name.StartsWith(CLASS_NAME);
        }

        /// <summary>
        /// Open's the window for the component with the given full name.  If one of these windows has not been activated
        /// before, you need to request to open it and the windows will all be opened when the debug session is loaded.
        /// </summary>
        /// <param name="name"></param>
        public void OpenWindow(string name)
        {
            // Keeps only the text after the last colon, e.g. "x:y:Comp_1" becomes "Comp_1"; with
            // no colon LastIndexOf gives -1, so the whole string is kept.
            name = name.Substring(name.LastIndexOf(":") + 1);
            // Only the Loaded handler reads this queue, matching entries against FullName, and the
            // Disposed handler clears it.
            m_windowsToOpen.AddLast(name);
        }
        #endregion

        #region ICyComponentDebugAPI Members

        /// <summary>
        /// Subscribers attach directly to the backend wrapper's event rather than to a copy held
        /// here.
        /// </summary>
        public event EventHandler<CyCacheChangedEventArgs<CyMemoryLocation>> OnCacheChanged
        {
            add { m_backendWrapper.OnCacheChanged += value; }
            remove { m_backendWrapper.OnCacheChanged -= value; }
        }

        CyErr ICyComponentDebugAPI.ReadRegister<T>(CyComponentRegister register, CyCommandComplete<CyCachedMemory, T> cb, T tag)
        {
            // Registers carry their own space, address and size, so no offset is added.
            return m_backendWrapper.ReadMemory(register.Space, register.Address, register.Size, cb, tag);
        }

        CyErr ICyComponentDebugAPI.WriteRegister<T>(CyComponentRegister register, byte[] data, CyCommandComplete<CyCachedMemory, T> cb, T tag)
        {
            return m_backendWrapper.WriteMemory(register.Space, register.Address, data, cb, tag);
        }

        CyErr ICyComponentDebugAPI.ReadMemory<T>(CyComponentMemory mem, ulong address, ulong size, CyCommandComplete<CyCachedMemory, T> cb, T tag)
        {
            // The address is relative to the memory's base, e.g. base 0x4000 with address 0x10
            // reads from 0x4010 in mem.Space.
            return m_backendWrapper.ReadMemory(mem.Space, mem.Address + address, size, cb, tag);
        }

        CyErr ICyComponentDebugAPI.ReadCachedMemory(CyComponentMemory mem, ulong address, ulong size, out CyCachedMemory memory)
        {
            return m_backendWrapper.ReadCachedMemory(mem.Space, mem.Address + address, size, out memory);
        }

        CyErr ICyComponentDebugAPI.CachedMemoryStatus(CyComponentMemory mem, ulong address, ulong size, out CyCacheRegionStatus status)
        {
            return m_backendWrapper.CachedMemoryStatus(mem.Space, mem.Address + address, size, out status);
        }

        CyErr ICyComponentDebugAPI.WriteMemory<T>(CyComponentMemory mem, ulong address, byte[] data, CyCommandComplete<CyCachedMemory, T> cb, T tag)
        {
            return m_backendWrapper.WriteMemory(mem.Space, mem.Address + address, data, cb, tag);
        }

        CyErr ICyComponentDebugAPI.OpenComponentWindow(CyComponentInst inst)
        {
            return ComponentWindowVisible(inst, true);
        }

        CyErr ICyComponentDebugAPI.SelectComponentWindows(CyComponentInst inst)
        {
            // The selector form is created once and reused for later calls; Dispose releases it.
            if (m_selectComponentForm == null)
            {
                m_selectComponentForm = new CyComponentDebugSelector(this);
            }

            m_selectComponentForm.ShowDialog(inst);
            return CyErr.Ok;
        }

        #endregion

        #region Private Members

        private void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs e)
        {
            // When called off the thread manager's thread, the same handler is queued to run
            // there, and this call returns without acting.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged), sender, e);
            }
            else
            {
                switch (e.State)
                {
                    case ZalroVioState.Loaded:
                        {
                            var cycdxFile = GarneZaPlugin.GetAppPlugin().ProjectData.ProjectPath;
                            // The map file sits next to the project with only the extension
                            // changed, e.g. "Proj.cyprj" becomes "Proj.cycdx"; if it is missing,
                            // loading adds no components and no message.
                            cycdxFile = Path.ChangeExtension(cycdxFile, ".cycdx");
                            if (File.Exists(cycdxFile))
                            {
                                try
                                {
                                    CyErr err;
                                    CyBlockRegMap blockRegMap;
                                    using (var streamReader = new StreamReader(cycdxFile))
                                    {
                                        // The reader is closed before the blocks are processed;
                                        // parse failures come back in err instead of being thrown.
                                        blockRegMap = CyBlockRegMap.Parse(streamReader, out err);
                                    }
                                    if (err.IsOk)
                                    {
                                        foreach (var blockInst in blockRegMap.Blocks)
                                        {
                                            // Only roots go into m_topLevelComponents; the
                                            // recursion inside CreateComponentInst has already
                                            // added every level to m_components.
                                            var compInst = CreateComponentInst(blockInst);
                                            if (compInst != null)
                                            {
                                                m_topLevelComponents.AddLast(compInst);
                                            }
                                        }

                                        // Get the list of components and then open any windows that were requested to be opened. 
                                        var componentsSnapshot = new List<CyComponentInst>(m_components.Keys);
                                        foreach (var winToOpen in m_windowsToOpen)
                                        {
                                            // The copy means ComponentWindowVisible, which writes
                                            // into m_components, never runs while the dictionary's
                                            // own keys are being enumerated.
                                            foreach (var compInst in componentsSnapshot)
                                            {
                                                if (compInst.FullName == winToOpen)
                                                {
                                                    // Every instance whose full name matches is opened,
                                                    // and the error this call returns is not checked.
                                                    ComponentWindowVisible(compInst, true);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        dbg.ErrorGettingComponentData(m_msgMgr, cycdxFile, err.Message);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception while reading, parsing or building components
                                    // is reported and its full text written to the log file.
                                    dbg.ErrorGettingComponentData(m_msgMgr, cycdxFile, ex.Message);
                                    CyApp.CurrentLogFileMsgMgr.WriteLine(ex.ToString());
                                }

                            }

                        }
                        break;
                    case ZalroVioState.Disposed:
                        {
                            // Reset so the first window of the next session docks right again
                            // instead of floating beside a disposed window.
                            m_lastWindow = null;
                            foreach (var comp in m_components.Values)
                            {
                                if (comp != null)
                                {
                                    comp.Dispose();
                                }
                            }

                            // Windows are disposed before the collections are cleared, because
                            // after clearing nothing refers to them any more.
                            m_windowsToOpen.Clear();
                            m_topLevelComponents.Clear();
                            m_components.Clear();
                        }
                        break;
                    case ZalroVioState.Paused:
                    case ZalroVioState.Stopped:
                    case ZalroVioState.Running:
                        {
                            foreach (var comp in m_components.Values)
                            {
                                if (comp != null)
                                {
                                    // Passes true for Stopped and Running and false only for
                                    // Paused, so views see one paused/not-paused flag.
                                    comp.CoreControl.RunStateChanged(e.State != ZalroVioState.Paused);
                                }
                            }
                        }
                        break;
                }
            }
        }

        private CyComponentInst CreateComponentInst(CyBlockInst block)
        {
            // A hidden or invisible block returns before its children are examined, so its whole
            // subtree is dropped.
            if (block.Hidden || !block.Visible)
            {
                return null;
            }

            CyVector<CyComponentMemory> memories = new CyVector<CyComponentMemory>();
            CyVector<CyComponentRegister> regs = new CyVector<CyComponentRegister>();
            CyVector<CyComponentInst> children = new CyVector<CyComponentInst>();
            foreach (var reg in block.Registers)
            {
                if (!reg.Hidden)
                {
                    var fields = new CyDictionary<string, CyRegField>();
                    foreach (var field in reg.Fields)
                    {
                        // Only fields marked GenerateInclude are kept, keyed by field name.
                        if (field.GenerateInclude)
                        {
                            fields.Add(field.Name, field);
                        }
                    }
                    ZalroVioAddress adr;
                    // Converts the hardware address into an address space plus offset, and both
                    // are stored on the register.
                    m_backendWrapper.DeviceHardware.CreateAddressFromHardware(reg.Address, out adr);
                    // The first argument is FullName with the trailing Name removed, e.g. FullName
                    // "UART_1_CTRL" with Name "CTRL" gives "UART_1_".
                    regs.Add(new CyComponentRegister(reg.FullName.Substring(0, reg.FullName.Length - reg.Name.Length),
                        reg.Name, adr.Offset, reg.BitWidth, fields, reg.Desc, adr.AddressSpace));
                }
            }

            foreach (var mem in block.Memories)
            {
                if (!mem.Hidden)
                {
                    ZalroVioAddress adr;
                    m_backendWrapper.DeviceHardware.CreateAddressFromHardware(mem.Address, out adr);
                    memories.Add(new CyComponentMemory(mem.FullName.Substring(0, mem.FullName.Length - mem.Name.Length),
                                                            mem.Name, adr.Offset, mem.Size, mem.BitWidth, mem.Desc, adr.AddressSpace));
                }
            }

            // Depth-first recursion registers children in m_components before their parent, and
            // null results from dropped or empty children are skipped.
            foreach (var child in block.Blocks)
            {
                var comp = CreateComponentInst(child);
                if (comp != null)
                {
                    children.Add(comp);
                }
            }

            CyComponentInst compInst = null;
            // A block with no visible registers, memories or non-empty children yields null and is
            // never registered.
            if (regs.Count > 0 || memories.Count > 0 || children.Count > 0)
            {
                compInst = new CyComponentInst(block.FullName, block.Name, regs.ToArray(), memories.ToArray(), children.ToArray());
                // Registered with a null window, which ComponentWindowVisible creates on first
                // use.
                m_components.Add(compInst, null);
            }
            
            return compInst;
        }

        private ZalroVioToolWindow<CyComponentView> CreateToolWindow(CyComponentInst comp)
        {
            // The strip is split into equal images, and the component-window index picks this
            // window's icon.
            var imageListKeys = new ImageList();
            imageListKeys.Images.AddStrip(GarneZaImage.ComponentWindow.ImageList);

            // Create the view
            var plugin = GarneZaPlugin.GetAppPlugin();
            var id = new CyUniqueID(CLASS_NAME, plugin.PluginInfo.Guid, comp.FullName);
            var view = new CyComponentView(m_backendWrapper, this, comp, m_msgMgr);
            CyDefaultDockInfo dockInfo;
            // The first window docks right through the framework's dock manager; each later one
            // floats in the layout relative to the last window created.
            if (m_lastWindow == null)
            {
                dockInfo = new CyDefaultDockInfo(m_framework.DockManager, DockOperationType.DockRight);

            }
            else
            {
                dockInfo = new CyDefaultDockInfo(m_lastWindow, DockOperationType.FloatInLayout);
            }

            var windowTitle = String.Format(zalroviomsg.component_window_title, comp.Name);
            // m_lastWindow is replaced on every creation, whether or not the window stays open.
            m_lastWindow = new ZalroVioToolWindow<CyComponentView>(view, m_framework, id, windowTitle, comp.Name, dockInfo,
                "Debugger/Debugger_Overview.htm");
            m_lastWindow.Image = imageListKeys.Images[GarneZaImage.ComponentWindow.Index];
            return m_lastWindow;
        }


        #endregion

        #region Destructors

        /// <summary>
        /// Implementation of IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="wasUser">Flag when user called this method.</param>
        protected virtual void Dispose(bool wasUser)
        {
            // Managed cleanup runs only on the Dispose() path; the finalizer's call with false
            // does nothing here. Tool windows themselves are disposed when the Disposed debug
            // state is handled.
            if (wasUser)
            {
                if (m_selectComponentForm != null)
                {
                    m_selectComponentForm.Dispose();
                }

                // Unsubscribing means the backend no longer holds a reference to this manager
                // through its event.
                m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;
                m_components = null;
                m_topLevelComponents = null;
                m_backendWrapper = null;
                m_framework = null;
                m_msgMgr = null;
            }
        }

        ~CyComponentDebugMgr()
        {
            // Finalizer path: passes false so no other managed objects are touched.
            this.Dispose(false);
        }

        #endregion

        #region Private Constants

        /// <summary>
        /// The Class Name.
        /// </summary>
        private const string CLASS_NAME = "CyComponentDebugMgr";

        /// <summary>
        /// Keys are every registered instance; values are their windows or null.
        /// </summary>
        private CyDictionary<CyComponentInst, ZalroVioToolWindow<CyComponentView>> m_components;
        private CyLinkedList<CyComponentInst> m_topLevelComponents;

        private CyBackendWrapper m_backendWrapper;
        private WellaTo m_framework;
        private CyStsMsgMgr m_msgMgr;
        /// <summary>
        /// The most recently created window, used as the anchor for placing the next one; null
        /// means the next window docks right.
        /// </summary>
        private ZalroVioToolWindow<CyComponentView> m_lastWindow;
        /// <summary>
        /// Names queued by OpenWindow, holding only the part after the last colon and waiting for
        /// the next Loaded state.
        /// </summary>
        private CyLinkedList<string> m_windowsToOpen;

        /// <summary>
        /// Created lazily by SelectComponentWindows and disposed in Dispose.
        /// </summary>
        private CyComponentDebugSelector m_selectComponentForm;
        #endregion
    }
}

/*
 * Wraps a single project-management item as an automation object. The item is held only through a
 * WeakReference and fetched again by GetPrjMgmtItem at the start of each member that touches the
 * model, so the proxy does not keep the model item alive between calls. Members run their bodies
 * inside the base class's SafeCall or SafeCallCustom, and methods report their outcome as a
 * CyAutoErr, converting model CyErr values through CyAutoHost.CreateAutoErr. Clipboard, rename and
 * property calls are forwarded to the explorer window, tree view and project manager with the
 * ViewMode that the constructor derives from where the item sits. Build settings combine the
 * item's project, a device catalog processor and a toolchain into a CyAutoPmBuildSettings returned
 * through an out parameter.
 */
using System;
using System.Diagnostics;

using NorleNo.Common.ProjMgmt; 
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
namespace NorleNo.Common.ProjMgmt.Model
{
    // --------------------------------------------------------------------------------------------
    // Exposes project management item to automation
    public class CyAutoPmItem : NorleNo.Framework.CyAutoFwkBase, ICyAutoPmItem
    {
        #region Interface "Members"

        // ----------------------------------------------------------------------------------------
        // Returns the display name, may not be fully qualified
        public String Name
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgmtItem item = GetPrjMgmtItem();
                    // DisplayName is returned as the model holds it, so it can differ from
                    // CanonicalName.
                    return item.DisplayName;
                });
            }
        } //Name

        // ----------------------------------------------------------------------------------------
        // Returns the fully qualified name, may not be the same as cnonical name, esp if Name
        //  has an invalid value.
        public String CanonicalName
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgmtItem item = GetPrjMgmtItem();
                    // The canonical name comes from the model's VirtualName, the same form that
                    // GetItemByCanonicalName on a container searches for.
                    return item.VirtualName;
                });
            }
        } //CanonicalName

        // ----------------------------------------------------------------------------------------
        // Returns the parent item is nothing is returned, then the item should be a project
        public virtual ICyAutoPmItemContainer Parent
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgmtItem item = GetPrjMgmtItem();
                    ICyBaseContainer container = item.Parent;
                    // A null model parent gives a null result. The proxy is converted with "as",
                    // so a parent whose proxy is not an item container also comes back as null
                    // rather than throwing.
                    return container == null ? null : container.CreateAutomationPrjMgmtItemProxy() as ICyAutoPmItemContainer;
                });
            }
        } //Parent

        // ----------------------------------------------------------------------------------------
        // Returns the workspace for this item
        public ICyAutoPmWks Workspace
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgmtItem item = GetPrjMgmtItem();

                    // This should never be null, no need to check
                    return item.Workspace.CreateAutomationPrjMgmtItemProxy() as ICyAutoPmWks;
                });
            }
        } //Workspace

        // ----------------------------------------------------------------------------------------
        // Returns true/false to indicate if this item can be cut
        public bool CanCut
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgmtItem item = GetPrjMgmtItem();
                    return item.CanCut;
                });
            }
        } //CanCut

        // ----------------------------------------------------------------------------------------
        // Returns true/false to indicate if this item can be copied
        public bool CanCopy
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgmtItem item = GetPrjMgmtItem();
                    return item.CanCopy;
                });
            }
        } //CanCopy

        // ----------------------------------------------------------------------------------------
        // See header
        public CyAutoErr CutToClipboard()
        {
            // A cut is refused up front when the model reports CanCut false, so the explorer
            // window is never asked to cut such an item.
            return SafeCall(() =>
                            {
                                CyPrjMgmtItem item = GetPrjMgmtItem();
                                if (!item.CanCut)
                                {
                                    return new CyAutoErr("Item: " + item.DisplayName + " does not support cut.");
                                }

                                GUI.CyExplorerWindow explorerWin = CyPrjMgr.GetAppPlugin().ExplorerWindow;
                                // The explorer is switched to this item's view mode before the
                                // cut, so that the explorer's selected view and the view mode
                                // passed to DoCut agree.
                                explorerWin.SelectedWrkspcViewMode = ViewMode;

                                CyErr err = explorerWin.DoCut(item, ViewMode);
                                return CyAutoHost.CreateAutoErr(err);
                            });
        } //CutToClipboard

        // ----------------------------------------------------------------------------------------
        // See header
        public CyAutoErr CopyToClipboard()
        {
            // Follows the same steps as CutToClipboard, but checks CanCopy and calls DoCopy.
            return SafeCall(() =>
                            {
                                CyPrjMgmtItem item = GetPrjMgmtItem();
                                if (!item.CanCopy)
                                {
                                    return new CyAutoErr("Item: " + item.DisplayName + " does not support copy.");
                                }

                                GUI.CyExplorerWindow explorerWin = CyPrjMgr.GetAppPlugin().ExplorerWindow;
                                // The explorer is switched to this item's view mode before the
                                // copy, as in CutToClipboard.
                                explorerWin.SelectedWrkspcViewMode = ViewMode;

                                CyErr err = explorerWin.DoCopy(item, ViewMode);
                                return CyAutoHost.CreateAutoErr(err);
                            });
        } //CopyToClipboard

        // ----------------------------------------------------------------------------------------
        // Renames the item
        public CyAutoErr RenameItem(String newName)
        {
            return SafeCall(() =>
            {
                CyPrjMgmtItem item = GetPrjMgmtItem();
                Boolean gotError;
                // The rename goes through the tree view's static RenameItem. The outcome reported
                // to the caller is taken only from the returned CyErr.
                CyErr err = GUI.CyPrjMgmtTreeView.RenameItem(item, newName, out gotError);
                return CyAutoHost.CreateAutoErr(err);

            });
        } // RenameItem

        // ----------------------------------------------------------------------------------------
        // Gets the build settings for item in a project.  These settings will effect the 
        //  projects globals.
        //
        // Arguments:
        //      config          Build configuration (e.g. Debug)
        //
        //      processor       Processor name (e.g. CY8C29466-24PXI)
        //
        //      toolchainID     Toolchain GUID
        //
        //      settings        Outparam, will be the new settings

        public CyAutoErr GetBuildSettings(String config, String processor, String toolchainID,
            out ICyAutoPmBuildSettings settings)
        {
            ICyAutoPmBuildSettings _settings = null;
            CyAutoErr err = SafeCall(() =>
                                     {
                                         CyPrjMgmtItem item = GetPrjMgmtItem();
                                         // itemas_project is the item's owning project, and it is
                                         // handed to the settings object along with the project's
                                         // global settings.
                                         ICyPrjMgmtItemProperties itemas_project = item.Project;

                                         // The project is cast with "as", so for a project that is
                                         // not a CyPrjMgmtProjectPrivoNoExe prj is null.
                                         CyPrjMgmtProjectPrivoNoExe prj = item.Project as CyPrjMgmtProjectPrivoNoExe;

                                         CyRsltOrErr<NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessor> rslt;
                                         // The processor name is resolved through the device
                                         // catalog. An unknown name ends the call with the
                                         // catalog's error message and leaves settings null.
                                         rslt = NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessor.CreateFromName(processor);
                                         if (rslt.IsNotOk)
                                         {
                                             return new CyAutoErr(rslt.Error.Message);
                                         }
                                         NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessor proc = rslt.Value;
                                         // new Guid throws on a null or badly formatted
                                         // toolchainID, so toolchainID must be a GUID string.
                                         CyBuildContext ctxt = new CyBuildContext(new Guid(toolchainID), proc, config);

                                         // Toolchain settings are looked up per context, so the
                                         // same config with a different processor or toolchain can
                                         // yield different settings.
                                         CyToolChainSettings tcs = item.Project.GetToolChainSettings(ctxt);

                                         ICyToolChain tc = CyToolchainMgr.GetAppPlugin().GetToolchain(ctxt.ToolchainID);

                                         // The settings object receives the toolchain's name
                                         // alongside the caller's original toolchainID string.
                                         _settings = new CyAutoPmBuildSettings(GetFramework(), tc.Name, toolchainID, item.Project.GlobalSettings, tcs, itemas_project);

                                         return CyAutoErr.Ok;
                                     });
            settings = _settings;
            return err;
        } // GetBuildSettings

        // ----------------------------------------------------------------------------------------
        // Gets the primary build settings for this item in a project.  These settings will effect the 
        //  projects globals.
        //
        // Arguments:
        //      config          Build configuration (e.g. Debug)
        //
        //      settings        Outparam, will be the new settings

        public CyAutoErr GetBuildSettings(String config, out ICyAutoPmBuildSettings settings)
        {
            // Staged for the out parameter for the same reason as in the other overload.
            ICyAutoPmBuildSettings _settings = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgmtItem item = GetPrjMgmtItem();
                ICyPrjMgmtItemProperties itemas_project = item.Project;

                // This overload uses the project's current toolchain instead of taking a toolchain
                // ID from the caller.
                ICyToolChain tc = item.Project.GetCurrentToolchain();
                // The processors are checked in the order SelectedProcessors yields them. The
                // first one whose type the toolchain supports decides the settings.
                foreach (NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessor proc in item.Project.SelectedProcessors)
                {
                    if (tc.SupportsProcessorType(proc.Type))
                    {
                        // The build context is built from the toolchain's own Guid, and the same
                        // Guid is passed to the settings object as a string.
                        CyBuildContext ctxt = new CyBuildContext(tc.Guid, proc, config);
                        _settings = new CyAutoPmBuildSettings(GetFramework(), tc.Name, tc.Guid.ToString(), item.Project.GlobalSettings, item.Project.GetToolChainSettings(ctxt), itemas_project);
                        return CyAutoErr.Ok;
                    }
                }
                // This error is reached only when no selected processor is supported, including
                // when SelectedProcessors is empty. It reports the config and the project's
                // ToolchainID.
                return new CyAutoErr("Unable to find settings build configuration '{0}' in toolchain '{1}'.", config, item.Project.ToolchainID);
            });
            settings = _settings;
            return err;
        } // GetBuildSettings

        // ----------------------------------------------------------------------------------------
        // Returns a list of the properties from the property grid
        public CyAutoErr GetProperties(out System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> props)
        {
            // _props stays null when GetItemProperties fails, so the caller then receives a null
            // sequence together with the error.
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> _props = null;
            CyAutoErr err = SafeCall(() =>
                            {
                                CyPrjMgmtItem item = GetPrjMgmtItem();

                                CyPropBag propValues;
                                // Properties are read for this item's view mode, the same mode
                                // that the clipboard calls use.
                                CyErr       itemErr = CyPrjMgr.GetItemProperties(item, ViewMode, out propValues);
                                if (itemErr.IsNotOk)
                                {
                                    return CyAutoHost.CreateAutoErr(itemErr);
                                }

                                _props = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
                                // Properties are added in the order that PropertyNames yields
                                // them.
                                foreach (String propName in propValues.PropertyNames)
                                {
                                    // Every name is kept except "Dependencies", as decided by
                                    // IsSupportedProperty.
                                    if (IsSupportedProperty(propName))
                                    {
                                        // We want to retrieve as a strings and not the way it is internally handled
                                        String str;
                                        // Values are read through GetPropertyAsString, so every
                                        // entry has the string form of its value.
                                        bool found = propValues.GetPropertyAsString(propName, out str);
                                        if (!found)
                                        {
                                            // Processing stops at the first property without a
                                            // value. _props is already set, so the caller still
                                            // receives the pairs collected before that property.
                                            return new CyAutoErr("Failed to retrieve value for property: " + propName);
                                        }
                                        _props.Add(new System.Collections.Generic.KeyValuePair<string, string>(propName, str));
                                    }
                                }
                                return CyAutoErr.OK;
                            });
            props = _props;
            return err;
        } //GetProperties


        /// <summary>
        /// The check is case-sensitive: "Dependencies" is filtered out, but "dependencies" passes.
        /// </summary>
        private Boolean IsSupportedProperty(String propName)
        {
            Boolean supported = false;
            if (propName != "Dependencies")
            {
                supported = true;
            }
            return supported;
        }
        #region Supporting functions and fields

        /// <summary>
        /// True when the runtime type implements ICyAutoPmItemContainer, so callers can branch
        /// without casting.
        /// </summary>
        public bool IsItemContainer
        {
            get
            {
                return this is ICyAutoPmItemContainer;
            }
        }

        /// <summary>
        /// The "as" cast gives null exactly when IsItemContainer is false.
        /// </summary>
        public ICyAutoPmItemContainer AsItemContainter
        {
            get
            {
                return this as ICyAutoPmItemContainer;
            }
        }

        // ----------------------------------------------------------------------------------------
        // Constructor
        public CyAutoPmItem(NorleNo.Framework.WellaTo fwk, CyPrjMgmtItem item) : base(fwk)
        {
            // Only a WeakReference is stored, so the model item can be collected while this proxy
            // still exists. GetPrjMgmtItem deals with that case.
            m_prjMgmtItem = new WeakReference(item);
            // The view mode is fixed once here from the item's type and parent, and later reads of
            // ViewMode return this value.
            InitViewMode(item);
        }

        internal CyPrjMgmtItem GetPrjMgmtItem()
        {
            // Each access passes the weak reference and a teardown error text to the base class's
            // Strong helper. It does not cache a strong reference.
            return Strong<CyPrjMgmtItem>(m_prjMgmtItem, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        } //GetPrjMgmtItem

        internal void SetPrjMgmtItem(CyPrjMgmtItem item)
        {
            // The new item gets a fresh weak reference, and ViewMode is not recomputed for it.
            m_prjMgmtItem = new WeakReference(item);
        } //SetPrjMgmtItem

        /// <summary>
        /// Example: a file whose parent is a CyPrjMgmtComponent gets Components, while the same
        /// file under an ordinary folder stays in Source.
        /// </summary>
        private void InitViewMode(CyPrjMgmtItem item)
        {
            // Most projects are in the source view
            ViewMode = GUI.CyWrkspcViewMode.Source;

            // Containers keep the Source view here whatever their parent is. The container
            // subclass applies its own rule afterwards.
            if (item is CyPrjMgmtBaseContainer)
            {
                ; // are viewed in Source
            }
            else
            {
                // If my parent is a component or physical folder then I will be in the ComponentView
                if (item.Parent is CyPrjMgmtComponent ||
                        item.Parent is CyPrjMgmtPhyFolder
                        )
                {
                    // Only non-container items whose direct parent is a component or a physical
                    // folder reach this branch.
                    ViewMode = GUI.CyWrkspcViewMode.Components;
                }
            }
        } //InitViewMode

        /// <summary>
        /// This is the only link from the proxy to the model item. SetPrjMgmtItem replaces it.
        /// </summary>
        private WeakReference m_prjMgmtItem;
        /// <summary>
        /// Declared virtual so subclasses can supply their own view mode. The value is passed to
        /// the explorer and the property lookup.
        /// </summary>
        protected virtual GUI.CyWrkspcViewMode ViewMode { get; set; }

        /// <summary>
        /// Shorthand for the application's CyPrjMgr plugin. It is fetched again on each read.
        /// </summary>
        static protected CyPrjMgr PrjMgr
        {
            get { return CyPrjMgr.GetAppPlugin(); }

        }
        #endregion


        #endregion

    }
} //namespace NorleNo.Common.ProjMgmt.Model

/*
 * Extends the item proxy with container behaviour: listing direct children or all descendants,
 * finding items by display or canonical name, and adding, creating, excluding, deleting and
 * pasting items. Typed queries go through two per-instance maps, filled in the constructor, that
 * turn the requested automation type T into a model type to include and, optionally, one to
 * exclude. IsTypeMatch applies these to each model item, and matches are wrapped with
 * CreateAutomationPrjMgmtItemProxy and cast to T. Creation and paste go through the project
 * manager, the new-item dialog and the explorer window, and each resulting model item comes back
 * as a fresh proxy. For physical folders and components, the inherited view mode is overridden to
 * Components.
 */
using System;
using System.Collections.Generic;
using System.Text;

using NorleNo.Common.ProjMgmt.GUI;
using CyA = NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using System.IO;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    // --------------------------------------------------------------------------------------------
    //
    public class CyAutoPmItemContainer : CyAutoPmItem, CyA.ICyAutoPmItemContainer
    {

        #region CyA.ICyAutoPmItemContainer Members

        /// <summary>
        /// Always false at this level. It is virtual so subclasses can report true.
        /// </summary>
        public virtual bool IsVirtual
        {
            get
            {
                return false;
            }
        }

        // ----------------------------------------------------------------------------------------
        // Gets a list of sub items for this item container
        public IEnumerable<CyA.ICyAutoPmItem> Items
        {
            get
            {
                // The list is created outside the lambda and filled inside it. Only direct
                // children are listed, not deeper descendants.
                List<CyA.ICyAutoPmItem> prjMgmtItemList = new List<NorleNo.JalneMex.ICyAutoPmItem>();
                return SafeCallCustom<IEnumerable<CyA.ICyAutoPmItem>>(() =>
                {
                    CyPrjMgmtBaseContainer item = GetContainer();
                    CyPrjMgmtItemList childItems = item.Items;
                    // A new proxy is created for every child on every read of Items.
                    foreach (CyPrjMgmtItem prj in childItems)
                    {
                        prjMgmtItemList.Add(prj.CreateAutomationPrjMgmtItemProxy());
                    }
                    return prjMgmtItemList;
                });
            }
        } // Items

        // ----------------------------------------------------------------------------------------
        // returns true if type matches, false otherwise
        private bool IsTypeMatch(Type includeType, Type excludeType, CyPrjMgmtItem item)
        {
            // The test uses the item's runtime type, so subclasses of a mapped model type match as
            // well.
            Type itemType = item.GetType();
            bool typeMatch = includeType.IsAssignableFrom(itemType);

            bool excludeMatch = false;
            // A null excludeType means the lookup found no exclusion for T, and then only the
            // include test counts.
            if (excludeType != null) // check for only for non-nulls
            {
                excludeMatch = excludeType.IsAssignableFrom(itemType);
            }

            // Example for ICyAutoPmFilterFolder: a CyPrjMgmtPhyFolder item is rejected by the
            // exclude test even where it passes the include test against CyPrjMgmtFolder.
            return typeMatch && !excludeMatch;
        }

        // ----------------------------------------------------------------------------------------
        // Gets a list of item of specific type, currently supported classes:
        //    IPmAutoPrj, IPmAutoItemContainer, IPmAutoItem
        //
        // Some rules:
        //    1) If you need to call this if you need to make style container
        //       and you know the style of the container then get the style first
        //       and call GetItems on the style than by the type.  For example if
        //       you need a IPmAutoItemContainer and you know that it is a IPmAutoPrj
        //
        // Arguments:
        //      items       Outparam, returns list all item in container.
        //
        // Returns: 
        //		An error if the requested type is not supported.
        public CyA.CyAutoErr GetItems<T>(out IEnumerable<T> items) where T : class
        {
            // The list is created before SafeCall, so items is an empty list, not null, when T is
            // unsupported.
            List<T> _prjMgmtItemList = new List<T>();
            CyA.CyAutoErr err = SafeCall(() =>
                                         {
                                             CyPrjMgmtBaseContainer item = GetContainer();

                                             Type includeType;
                                             // TryGetValue leaves includeType null when T is not a
                                             // key. Lookup is by exact type, so T must be one of
                                             // the types registered in PopulateClassType.
                                             m_includeMap.TryGetValue(typeof(T), out includeType);

                                             Type excludeType;
                                             // Only the two filter-folder types have an exclusion,
                                             // so excludeType is null for every other T.
                                             m_excludeMap.TryGetValue(typeof(T), out excludeType);

                                             // Example: GetItems<string> has no mapping and fails
                                             // here before any child is examined.
                                             if (includeType == null)
                                             {
                                                 return new CyA.CyAutoErr("Unable to find project management items via type {0}.", typeof(T).Name);
                                             }

                                             // Only direct children of this container are checked.
                                             // GetSubItems searches all descendants instead.
                                             foreach (CyPrjMgmtItem prj in item.Items)
                                             {
                                                 // Example: for T = ICyAutoPmItem the include type is
                                                 // CyPrjMgmtItem and there is no exclusion, so every
                                                 // child matches.
                                                 if (IsTypeMatch(includeType, excludeType, prj))
                                                 {
                                                     _prjMgmtItemList.Add((T)prj.CreateAutomationPrjMgmtItemProxy());
                                                 }
                                             }
                                             return CyA.CyAutoErr.Ok;
                                         });
            items = _prjMgmtItemList;
            return err;

        }  // GetItems<>

        // ----------------------------------------------------------------------------------------
        // Gets a list of all sub items of a container
        public CyA.CyAutoErr GetSubItems<T>(out IEnumerable<T> items) where T : class
        {
            // _items is assigned inside the lambda only after the type check has passed.
            IEnumerable<CyPrjMgmtItem> _items = null;
            List<T> _prjMgmtItemList = new List<T>();
            CyA.CyAutoErr err = SafeCall(() =>
                                         {
                                            CyPrjMgmtBaseContainer item = GetContainer();
                                            
                                            Type includeType;
                                            m_includeMap.TryGetValue(typeof(T), out includeType);

                                            Type excludeType;
                                            m_excludeMap.TryGetValue(typeof(T), out excludeType);

                                            if (includeType == null)
                                            {
                                                return new CyA.CyAutoErr("Unable to find project management items via type {0}.", typeof(T).Name);
                                            }

                                            // AllItems with SearchOption.AllDirectories gathers
                                            // descendants at every depth, not just direct
                                            // children.
                                            _items = item.AllItems<CyPrjMgmtItem>(SearchOption.AllDirectories, true);
                                            
                                            // The include and exclude filtering is the same as in
                                            // GetItems, applied to the deeper set.
                                            foreach (CyPrjMgmtItem prj in _items)
                                            {
                                                if (IsTypeMatch(includeType, excludeType, prj))
                                                {
                                                    _prjMgmtItemList.Add ( (T)prj.CreateAutomationPrjMgmtItemProxy ()); 
                                                }
                                            }

                                            return CyA.CyAutoErr.Ok;
                                         });
            items = _prjMgmtItemList;
            return err;
        } //GetSubItems

        // ----------------------------------------------------------------------------------------
        // Gets an item by providing the display name
        public CyA.CyAutoErr GetItemByName(String name, out CyA.ICyAutoPmItem item)
        {
            // Staged locally because the lambda cannot capture the out parameter. item stays null
            // on failure.
            CyA.ICyAutoPmItem _autoPmPrjMgmtItem = null;
            CyA.CyAutoErr err = SafeCall(() =>
                                         {
                                             CyPrjMgmtItem prjMgmtItem;
                                             CyPrjMgmtBaseContainer container = GetContainer();

                                             // The search covers every depth below this container
                                             // and stops at the first item with the given display
                                             // name.
                                             prjMgmtItem = container.FindItemByDisplayName<CyPrjMgmtItem>(name, SearchOption.AllDirectories, true);
                                             if (prjMgmtItem == null)
                                             {
                                                 return new CyA.CyAutoErr("Unable to find item with name '{0}'", name);
                                             }

                                             _autoPmPrjMgmtItem = prjMgmtItem.CreateAutomationPrjMgmtItemProxy();
                                             return CyA.CyAutoErr.Ok;
                                         });
            item = _autoPmPrjMgmtItem;
            return err;
        } //GetItemByName

        // ----------------------------------------------------------------------------------------
        // Gets an item by providing the virtual name
        public CyA.CyAutoErr GetItemByCanonicalName(String canonicalName, out CyA.ICyAutoPmItem item)
        {
            CyA.ICyAutoPmItem _autoPrjMgmtItem = null;
            CyA.CyAutoErr err = SafeCall(() =>
                                         {

                                            CyPrjMgmtItem prjMgmtItem;
                                            CyPrjMgmtBaseContainer container = GetContainer();

                                            // The canonical name is turned into a CyAbsPath before
                                            // the search, so it must be in the same form that
                                            // CanonicalName returns.
                                            prjMgmtItem = container.FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert (canonicalName).Value, true);

                                            _autoPrjMgmtItem = prjMgmtItem.CreateAutomationPrjMgmtItemProxy();
                                            return CyA.CyAutoErr.Ok;
                                         });
            item = _autoPrjMgmtItem;
            return err;
        } //GetItemByCanonicalName

        // ----------------------------------------------------------------------------------------
        // Excludes a specified item from the container, this does not delete an item from the file system
        public CyA.CyAutoErr ExcludeItem(CyA.ICyAutoPmItem item)
        {
            return SafeCall(() =>
                            {
                                // item must be a CyAutoPmItem proxy, since its model item is
                                // fetched through that class.
                                CyPrjMgmtItem prjMgmtItem = (item as CyAutoPmItem).GetPrjMgmtItem();
                                CyPrjMgmtBaseContainer container = GetContainer();

                                // RemoveItem is called on this container, so the item is removed
                                // from this container and the model's CyErr is passed back.
                                CyErr err = container.RemoveItem(prjMgmtItem);
                                return CyAutoHost.CreateAutoErr(err);
                            });
        } //ExcludeItem

        // ----------------------------------------------------------------------------------------
        // Deletes a specified item from the container, which deletes the item from the file system
        public CyA.CyAutoErr DeleteItem(CyA.ICyAutoPmItem item) 
        {
            return SafeCall(() =>
                            {
                                CyPrjMgmtItem prjMgmtItem = (item as CyAutoPmItem).GetPrjMgmtItem();

                                CyExplorerWindow explorerWin = CyPrjMgr.GetAppPlugin().ExplorerWindow;
                                // The item is located through the explorer window's tree, not
                                // through this container's children.
                                CyPrjMgmtTreeNode node = explorerWin.FindNodeForItem(prjMgmtItem);
                                if (node == null)
                                {
                                    return new CyA.CyAutoErr("Unable to find '{0}'.", item.CanonicalName);
                                }

                                // Nodes from a tree view of a different type are reported as an
                                // internal error and nothing is deleted.
                                CyPrjMgmtTreeView treeView = node.TreeView as CyPrjMgmtTreeView;
                                if (treeView == null)
                                {
                                    return new CyA.CyAutoErr("Internal error :: incorrect CyTreeView type.");
                                }

                                // The tree view's SupportDelete and the node's editing state are
                                // passed on to DoDelete, and Ok is returned once DoDelete has been
                                // called.
                                explorerWin.DoDelete(prjMgmtItem, treeView.SupportDelete, node.IsEditing);
                                return CyA.CyAutoErr.Ok;
                            });
        } //DeleteItem

        // ----------------------------------------------------------------------------------------
        // Adds an existing item to a container, if the item already exists in a container, no changes will made
        public CyA.CyAutoErr AddExistingItem(String canonicalName, out CyA.ICyAutoPmItem item)
        {
            // Staged locally for the out parameter. item stays null on every failure path.
            CyA.ICyAutoPmItem _item = null;
            CyA.CyAutoErr err = SafeCall(() =>
                                         {
                                             CyPrjMgmtFile newItem;
                                             CyPrjMgmtBaseContainer container = GetContainer();

                                             // The project manager adds the file under this
                                             // container by canonical name, and its CyErr is
                                             // checked first.
                                             CyErr err1 = PrjMgr.AddExistingItem(container, canonicalName, false, out newItem);
                                             if (err1.IsNotOk)
                                             {
                                                 return CyAutoHost.CreateAutoErr(err1);
                                             }

                                             // Even a successful CyErr is treated as a failure
                                             // when no file item was produced.
                                             if (newItem == null)
                                             {
                                                 return new CyA.CyAutoErr("Failed to add item, \"" + canonicalName + "\"");
                                             }

                                             // A new proxy is created for the added file item.
                                             _item = newItem.CreateAutomationPrjMgmtItemProxy();
                                             return CyA.CyAutoErr.OK;
                                         });
            item = _item;
            return err;
        } // AddExistingItem

        // ----------------------------------------------------------------------------------------
        // Creates a new item in an container, this will have a GUI associated with it.
        public CyA.CyAutoErr CreateNewItem(CyA.CyAutoPmNewItemInfo info, out CyA.ICyAutoPmItem item)
        {
            // Set only when the dialog produced a file, so item can stay null even when the
            // returned error is Ok.
            CyA.ICyAutoPmItem _item = null;
            CyA.CyAutoErr err = SafeCall(() =>
                                         {
                                             CyPrjMgmtFile file;
                                             CyPrjMgmtBaseContainer container = GetContainer();

                                             List<ICyItemListViewItem> validTemplateList = new List<ICyItemListViewItem>();
                                             // Passing List.Add as the callback collects each
                                             // template that the project manager considers valid
                                             // for this container.
                                             PrjMgr.GetValidTemplates(container, validTemplateList.Add);

                                             // The new-item dialog receives the caller's info and
                                             // the valid templates, and it hands back the created
                                             // file through file.
                                             CyErr rslt = CyNewItemDialog.CreateNewItem(info, container, validTemplateList, out file);

                                             // A failed or cancelled creation leaves file null, and
                                             // then only rslt is returned.
                                             if (file != null)
                                             {
                                                 // A new proxy is made only when the dialog produced
                                                 // a file.
                                                 _item = file.CreateAutomationPrjMgmtItemProxy();
                                             }
                                             return CyAutoHost.CreateAutoErr(rslt);
                                         });
            item = _item;
            return err;
        } // CreateNewItem

        // ----------------------------------------------------------------------------------------
        // Generates a default name for a container based on the item type
        public CyA.CyAutoErr GenerateDefaultItemName(CyA.CyAutoPmTplType fileType, out String name)
        {
            // Staged for the out parameter. name stays null unless rslt is Ok.
            String _name = null;
            CyA.CyAutoErr err = SafeCall(() =>
                                         {
                                            CyPrjMgmtBaseContainer container = GetContainer();
                                            List<ICyItemListViewItem> validTemplateList = new List<ICyItemListViewItem>();
                                            PrjMgr.GetValidTemplates(container, validTemplateList.Add);
                                            
                                            // The default name is generated from the same list of
                                            // valid templates that CreateNewItem uses.
                                            CyRsltOrErr<string> rslt = CyNewItemDialog.GenerateDefaultName(fileType, container, validTemplateList);
                                            if (rslt.IsOk)
                                            {
                                                _name = rslt.Value;
                                            }
                                            // The returned error is always built from rslt.Error,
                                            // whether or not a name was produced.
                                            return CyAutoHost.CreateAutoErr(rslt.Error);
                                         });
            name = _name;
            return err;
        } // GenerateDefaultItemName

        // ----------------------------------------------------------------------------------------
        // Pastes the clipboard contents into this container
        public CyA.CyAutoErr PasteFromClipboard(out  CyA.ICyAutoPmItem item)
        {
            CyA.ICyAutoPmItem _item = null;
            CyA.CyAutoErr err = SafeCall(() =>
                                         {
                                             CyPrjMgmtBaseContainer container = GetContainer();
                                             CyExplorerWindow explorerWin = CyPrjMgr.GetAppPlugin().ExplorerWindow;

                                             // DoPaste returns the full canonical name of the
                                             // pasted item, or null when nothing was pasted.
                                             String fullCanonicalName = explorerWin.DoPaste(container);
                                             if (fullCanonicalName != null)
                                             {
                                                 // The returned name is full, so the lookup runs over
                                                 // the whole current workspace rather than just this
                                                 // container.
                                                 CyPrjMgmtItem prjMgmtItem = PrjMgr.CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert(fullCanonicalName).Value, true);
                                                 _item = prjMgmtItem.CreateAutomationPrjMgmtItemProxy();
                                                 return CyA.CyAutoErr.Ok;
                                             }
                                             // A null result from DoPaste is the only case
                                             // reported as a paste failure.
                                             return new CyA.CyAutoErr("Unable to paste from clipboard.");
                                         });
            item = _item;
            return err;
        } //PasteFromClipboard

#endregion
        #region "Supporting members"
      
        // ----------------------------------------------------------------------------------------
        // Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="NorleNo.Common.ProjMgmt.Model.CyAutoPmItemContainer"/> class.
        /// </summary>
        /// <param name="fwk">The framwork.</param>
        /// <param name="container">The container.</param>
        public CyAutoPmItemContainer(NorleNo.Framework.WellaTo fwk,
                                     CyPrjMgmtBaseContainer container)
            : base(fwk, container)
        {
            // The field initializers have already created the maps before this body runs, so
            // PopulateClassType can fill them right away.
            PopulateClassType();
            // Calls this class's private InitViewMode(CyPrjMgmtBaseContainer). The base
            // constructor has already run its own InitViewMode, which leaves every container in
            // Source, so this call is what moves physical folders and components to Components.
            InitViewMode(container);
        } 

        // ----------------------------------------------------------------------------------------
        // Convert the CyPrjMgmtItem to a CyPrjMgmtBaseContainer item
        internal CyPrjMgmtBaseContainer GetContainer()
        {
            // The constructor only accepts a CyPrjMgmtBaseContainer, so this cast normally
            // succeeds. It returns null if SetPrjMgmtItem has since stored an item that is not a
            // container.
            return GetPrjMgmtItem() as CyPrjMgmtBaseContainer;
        } //GetContainer

        /// <summary>
        /// Runs once per instance. Dictionary.Add throws on a duplicate key, so each automation
        /// type may be registered only once in each map.
        /// </summary>
        private void PopulateClassType()
        {
            // Internal Classes
            m_includeMap.Add(typeof(CyAutoPmPrj), typeof(CyPrjMgmtProject));
            // Filter folders map to CyPrjMgmtFolder, and the next line excludes physical folders
            // from them.
            m_includeMap.Add(typeof(CyAutoPmFilterFolder), typeof(CyPrjMgmtFolder));
            // This exclusion keeps physical folders out of filter-folder queries, while the
            // physical-folder type finds them through its own mapping.
            m_excludeMap.Add(typeof(CyAutoPmFilterFolder), typeof(CyPrjMgmtPhyFolder));
            m_includeMap.Add(typeof(CyAutoPmWks), typeof(CyPrjMgmtWrkspc));
            m_includeMap.Add(typeof(CyAutoPmWksFolder), typeof(CyPrjMgmtWrkspcFolder));

            // External Interfaces
            m_includeMap.Add(typeof(CyA.ICyAutoPmPrj), typeof(CyPrjMgmtProject));
            m_includeMap.Add(typeof(CyA.ICyAutoPmDsnPrj), typeof(CyPrjMgmtProjectPrivoNoExe));
            m_includeMap.Add(typeof(CyA.ICyAutoPmLibPrj), typeof(CyPrjMgmtProjectPrivoNoLib));
            m_includeMap.Add(typeof(CyA.ICyAutoPmFilterFolder), typeof(CyPrjMgmtFolder));
            m_excludeMap.Add(typeof(CyA.ICyAutoPmFilterFolder), typeof(CyPrjMgmtPhyFolder));
            m_includeMap.Add(typeof(CyA.ICyAutoPmPhysicalFolder), typeof(CyPrjMgmtPhyFolder));
            m_includeMap.Add(typeof(CyA.ICyAutoPmComponentFolder), typeof(CyPrjMgmtComponent));
            m_includeMap.Add(typeof(CyA.ICyAutoPmWks), typeof(CyPrjMgmtWrkspc));
            m_includeMap.Add(typeof(CyA.ICyAutoPmWksFolder), typeof(CyPrjMgmtWrkspcFolder));
            // The target may be an interface as well as a class, since IsTypeMatch relies on
            // IsAssignableFrom.
            m_includeMap.Add(typeof(CyA.ICyAutoPmPrjContainer), typeof(ICyProjectContainer));
            m_includeMap.Add(typeof(CyA.ICyAutoPmItemContainer), typeof(CyPrjMgmtBaseContainer));
            // The broadest mapping: every CyPrjMgmtItem matches a query for ICyAutoPmItem.
            m_includeMap.Add(typeof(CyA.ICyAutoPmItem), typeof(CyPrjMgmtItem));
            m_includeMap.Add(typeof(CyA.ICyAutoPmPrjFile), typeof(CyPrjMgmtFile));
        } // PopulateClassType

        // ----------------------------------------------------------------------------------------
        private void InitViewMode(CyPrjMgmtBaseContainer container)
        {
            // Physical folders and components are in the components view
            if (container is CyPrjMgmtPhyFolder ||
                container is CyPrjMgmtComponent
                )
            {
                // Overrides the Source mode that the base constructor left in place for
                // containers.
                ViewMode = GUI.CyWrkspcViewMode.Components;
            }
        }

        // member variables
        Dictionary<Type, Type> m_includeMap = new Dictionary<Type, Type>();
        /// <summary>
        /// The maps are per instance and keyed by the requested automation type. m_includeMap gives
        /// the model type that items must be, and m_excludeMap gives the model type that they must
        /// not be.
        /// </summary>
        Dictionary<Type, Type> m_excludeMap = new Dictionary<Type, Type>();

        #endregion 
    }
} //NorleNo.Common.ProjMgmt

//[] END OF FILE

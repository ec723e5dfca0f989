/*
 * Wraps one named tab of the component catalog for automation and answers queries about the
 * folders, components and macros directly under that tab's root node. The tab is identified only
 * by its name, and every query looks the root node up again through GetRootTabNode, which
 * refreshes the weakly held catalog first. Count and list properties scan the same direct children
 * with the same CyComponentCatalogControl predicate, and the Get methods search those children
 * with FindNode. Results are new folder or entry wrappers that carry the catalog plus a path of
 * names starting with this tab's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Gde.Schematic.Symbolcatalog;

namespace NorleNo.Gde.Schematic
{
    /// <summary>
    /// Object that allows querying of the GDE Catalog Tab
    /// </summary>
    public class CyAutoGdeCatalogTab : CyAutoFwkBase, ICyAutoGdeCatalogContainer
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fwk">The framework object.</param>
        /// <param name="catalog">The corresponding internal gde</param>
        /// <param name="tabName">The name of the catalog tab.</param>
        public CyAutoGdeCatalogTab(WellaTo fwk, CyComponentCatalog catalog, string tabName)
            : base(fwk)
        {
            // Only the weak catalog reference and the tab name are kept; no tree node is cached,
            // so a tab that disappears later is only noticed when a query looks it up.
            m_catalog = new WeakReference(catalog);
            m_tabName = tabName;
        }
        #endregion

        #region Helpers
        protected CyComponentCatalog GetComponentCatalog()
        {
            CyComponentCatalog catalog = Strong<CyComponentCatalog>(m_catalog, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
            catalog.PerformUpdate();
            return catalog;
        }

        /// <summary>
        /// Looks the root node up by name on every call; a null result from the catalog is how the
        /// Get methods detect that the tab is gone.
        /// </summary>
        protected CyTreeNode GetRootTabNode()
        {
            return SafeCallCustom(() =>
            {
                CyComponentCatalog catalog = GetComponentCatalog();
                return catalog.GetRootTabNode(m_tabName);
            });
        }
        #endregion

        #region ICyAutoGdeCatalogContainer Members

        int ICyAutoGdeCatalogContainer.FolderCount
        {
            get { 
                return SafeCallCustom(() =>
                {
                    CyTreeNode root = GetRootTabNode();
                    int count = 0;
                    // Only direct children of the root are counted, not nodes inside folders;
                    // foreach casts each child to CyCatalogTreeNode, so a child of another type
                    // would throw InvalidCastException.
                    foreach (CyCatalogTreeNode child in root.Nodes)
                    {
                        if (CyComponentCatalogControl.IsFolderNode(child))
                        {
                            ++count;
                        }
                    }
                    return count;
                });
            }
        }

        IEnumerable<ICyAutoGdeCatalogFolder> ICyAutoGdeCatalogContainer.Folders
        {
            get {
                return SafeCallCustom(() =>
                {
                    CyTreeNode root = GetRootTabNode();
                    List<ICyAutoGdeCatalogFolder> folders = new List<ICyAutoGdeCatalogFolder>();
                    foreach (CyCatalogTreeNode child in root.Nodes)
                    {
                        if (CyComponentCatalogControl.IsFolderNode(child))
                        {
                            // The folder path is the tab name followed by the folder name, so tab
                            // Analog with folder Filters gives the list [Analog, Filters].
                            var descendants = new List<string>();
                            descendants.Add(m_tabName);
                            descendants.Add(child.Name);
                            folders.Add(new CyAutoGdeCatalogFolder(GetFramework(), GetComponentCatalog(), descendants));
                        }
                    }
                    return folders;
                });
            }
        }

        /// <summary>
        /// Fails with a tab error when the root node is gone, or with a node error when no folder
        /// child matches name; the out parameter is assigned after SafeCall because a lambda cannot
        /// capture it, and it stays null on failure.
        /// </summary>
        CyAutoErr ICyAutoGdeCatalogContainer.GetFolder(string name, out ICyAutoGdeCatalogFolder folder)
        {
            ICyAutoGdeCatalogFolder _folder = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyTreeNode root = GetRootTabNode();
                if (root == null)
                {
                    return new CyAutoErr("Cannot find tab, '{0}'.", m_tabName);
                }

                CyCatalogTreeNode node = CyComponentCatalogControl.FindNode(name, root.Nodes, CyComponentCatalogControl.IsFolderNode);
                if (node == null)
                {
                    List<string> descendants = new List<string>();
                    descendants.Add(m_tabName);
                    descendants.Add(name);
                    // The missing path is joined with Path.PathSeparator, so tab Analog and name
                    // Filters are reported as Analog;Filters on Windows and Analog:Filters on
                    // Unix-like systems.
                    return new CyAutoErr("Cannot find node, '{0}'.", string.Join(System.IO.Path.PathSeparator.ToString(), descendants.ToArray()));
                }

                List<string> subtreeNodes = new List<string>();
                subtreeNodes.Add(m_tabName);
                // The wrapper gets the found node's Name rather than the caller's argument.
                subtreeNodes.Add(node.Name);
                _folder = new CyAutoGdeCatalogFolder(GetFramework(), GetComponentCatalog(), subtreeNodes);

                return CyAutoErr.Ok;
            });
            folder = _folder;
            return err;
        }

        #endregion

        #region ICyAutoGdeCatalogContainer Members

        int ICyAutoGdeCatalogContainer.ComponentCount
        {
            get {
                return SafeCallCustom(() =>
                {
                    CyTreeNode root = GetRootTabNode();
                    int count = 0;
                    foreach (CyCatalogTreeNode child in root.Nodes)
                    {
                        // Same direct-children scan as FolderCount, but it counts the nodes that
                        // IsComponentNode accepts.
                        if (CyComponentCatalogControl.IsComponentNode(child))
                        {
                            ++count;
                        }
                    }
                    return count;
                });
            }
        }

        IEnumerable<ICyAutoGdeCatalogEntry> ICyAutoGdeCatalogContainer.Components
        {
            get {
                return SafeCallCustom(() =>
                {
                    CyTreeNode root = GetRootTabNode();
                    List<ICyAutoGdeCatalogEntry> components = new List<ICyAutoGdeCatalogEntry>();
                    foreach (CyCatalogTreeNode child in root.Nodes)
                    {
                        if (CyComponentCatalogControl.IsComponentNode(child))
                        {
                            // Components directly under the tab get a one-element path holding
                            // only the tab name, with the component's own name passed separately.
                            components.Add(new CyAutoGdeComponentEntry(GetFramework(), GetComponentCatalog(), new string[] { m_tabName }, child.Name));  
                        }
                    }
                    return components;
                });
            }
        }

        /// <summary>
        /// Mirrors GetFolder with IsComponentNode as the filter, but it builds the entry from the
        /// caller's name rather than from the found node's Name.
        /// </summary>
        CyAutoErr ICyAutoGdeCatalogContainer.GetComponent(string name, out ICyAutoGdeCatalogEntry comp)
        {
            ICyAutoGdeCatalogEntry _comp = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyTreeNode root = GetRootTabNode();
                if (root == null)
                {
                    return new CyAutoErr("Cannot find tab, '{0}'.", m_tabName);
                }

                CyCatalogTreeNode node = CyComponentCatalogControl.FindNode(name, root.Nodes, CyComponentCatalogControl.IsComponentNode);
                if (node == null)
                {
                    List<string> descendants = new List<string>();
                    descendants.Add(m_tabName);
                    descendants.Add(name);
                    return new CyAutoErr("Cannot find node, '{0}'.", string.Join(System.IO.Path.PathSeparator.ToString(), descendants.ToArray()));
                }

                _comp = new CyAutoGdeComponentEntry(GetFramework(), GetComponentCatalog(), new string[] { m_tabName }, name);
                return CyAutoErr.Ok;
            });
            comp = _comp;
            return err;
        }

        #endregion

        #region ICyAutoGdeCatalogContainer Members


        int ICyAutoGdeCatalogContainer.MacroCount
        {
            get {
                return SafeCallCustom(() =>
                {
                    CyTreeNode root = GetRootTabNode();
                    int count = 0;
                    foreach (CyCatalogTreeNode child in root.Nodes)
                    {
                        // Nodes are classified entirely by the CyComponentCatalogControl
                        // predicates, so a child that none of them accepts appears in no count or
                        // list of this class.
                        if (CyComponentCatalogControl.IsMacroNode(child))
                        {
                            ++count;
                        }
                    }
                    return count;
                });
            }
        }

        IEnumerable<ICyAutoGdeCatalogEntry> ICyAutoGdeCatalogContainer.Macros
        {
            get {
                return SafeCallCustom(() =>
                {
                    CyTreeNode root = GetRootTabNode();
                    List<ICyAutoGdeCatalogEntry> macros = new List<ICyAutoGdeCatalogEntry>();
                    foreach (CyCatalogTreeNode child in root.Nodes)
                    {
                        if (CyComponentCatalogControl.IsMacroNode(child))
                        {
                            // Macro entries take the same one-element tab path as component
                            // entries.
                            macros.Add(new CyAutoGdeMacroEntry(GetFramework(), GetComponentCatalog(), new string[] { m_tabName }, child.Name));
                        }
                    }
                    return macros;
                });
            }
        }

        /// <summary>
        /// Follows the GetComponent flow with IsMacroNode as the filter; a missing tab is reported
        /// with the node message text and the tab name.
        /// </summary>
        CyAutoErr ICyAutoGdeCatalogContainer.GetMacro(string name, out ICyAutoGdeCatalogEntry macro)
        {
            ICyAutoGdeCatalogEntry _macro = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyTreeNode root = GetRootTabNode();
                if (root == null)
                {
                    return new CyAutoErr("Cannot find node, '{0}'.", m_tabName);
                }

                CyCatalogTreeNode node = CyComponentCatalogControl.FindNode(name, root.Nodes, CyComponentCatalogControl.IsMacroNode);
                if (node == null)
                {
                    List<string> descendants = new List<string>();
                    descendants.Add(m_tabName);
                    descendants.Add(name);
                    return new CyAutoErr("Cannot find node, '{0}'.", string.Join(System.IO.Path.PathSeparator.ToString(), descendants.ToArray()));
                }
                _macro = new CyAutoGdeMacroEntry(GetFramework(), GetComponentCatalog(), new string[] { m_tabName }, name);
                return CyAutoErr.Ok;
            });
            macro = _macro;
            return err;
        }
        #endregion


        /// <summary>
        /// Returns the stored name without consulting the catalog or its tree.
        /// </summary>
        string ICyAutoGdeCatalogContainer.Name
        {
            get { return SafeCallCustom(() =>
            {
                return m_tabName;
            }); }
        }

        #region Fields
        /// <summary>
        /// Weak like the tab list's own reference; GetComponentCatalog turns it strong through
        /// Strong and refreshes it with PerformUpdate before each use.
        /// </summary>
        WeakReference m_catalog;
        readonly string m_tabName;
        #endregion
    }
}

/*
 * Exposes the schematic component catalog to automation clients through lightweight wrapper
 * objects. Each wrapper stores only a folder path, plus a name for entries, rather than a tree
 * node. Every member looks up the live node again through the catalog, which is held by a weak
 * reference and refreshed with PerformUpdate before each lookup. Members run inside SafeCall or
 * SafeCallCustom and return a CyAutoErr or a plain value. Folders create new folder, component and
 * macro wrappers for their direct children by extending their own path by one name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Framework;
using NorleNo.JalneMex;
using Action = System.Action;
using NorleNo.Gde.Schematic.Symbolcatalog;
using System.Collections.ObjectModel;
using NorleNo.Common.Base;
using System.IO;

namespace NorleNo.Gde.Schematic
{
	/// <summary>
	/// Base for catalog entries. Subclasses choose which child node of the folder matches Name
	/// (component or macro) and how the web page is opened. The shared interface members then read
	/// the resolved node as a CyComponentTreeNode.
	/// </summary>
	public abstract class CyAutoGdeCatalogEntry : CyAutoFwkBase, ICyAutoGdeCatalogEntry
	{
        /// <summary>
        /// Weak, so an entry held by an automation client does not keep the catalog alive.
        /// GetComponentCatalog turns it back into a strong reference on each use.
        /// </summary>
        private WeakReference m_catalog;
        /// <summary>
        /// Copied from the caller's sequence at construction, so later changes to that sequence do
        /// not move this entry.
        /// </summary>
        private readonly List<string> m_folderPath;
        private readonly string m_name;

	    protected CyAutoGdeCatalogEntry(WellaTo fwk, CyComponentCatalog catalog, IEnumerable<string> folderPath, string name)
            : base(fwk)
		{
            m_catalog = new WeakReference(catalog);
            m_folderPath = new List<string>(folderPath);
            m_name        = name;
		}

        protected string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// AsReadOnly returns a read-only view over m_folderPath, so callers cannot add to or
        /// remove from the stored path.
        /// </summary>
        protected ReadOnlyCollection<string> FolderPath
        {
            get { return m_folderPath.AsReadOnly(); }
        }

        /// <summary>
        /// Every node lookup goes through here. Strong receives the teardown message for the case
        /// where the catalog has already been collected. PerformUpdate runs before the catalog is
        /// returned, so FindFolderNode and FindNode search the current tree, at the cost of an
        /// update on every property access.
        /// </summary>
        protected CyComponentCatalog GetComponentCatalog()
        {
            var catalog = Strong<CyComponentCatalog>(m_catalog, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
            catalog.PerformUpdate();
            return catalog;
        }

        /// <summary>
        /// Not cached: each read resolves the node again from FolderPath and Name.
        /// </summary>
        internal CyCatalogTreeNode Node
        {
            get { return GetNode(); }
        }

        /// <summary>
        /// Implementations resolve the node from the live catalog on each call.
        /// </summary>
        protected internal abstract CyCatalogTreeNode GetNode();
        protected abstract CyAutoErr OpenCompWebPage();

	    string ICyAutoGdeCatalogEntry.EntryName
	    {
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var node = GetNode();
			                                  // The node is cast to CyComponentTreeNode, so a node
			                                  // of another type makes the cast fail inside
			                                  // SafeCallCustom.
			                                  return ((CyComponentTreeNode)node).StorageName;
			                              });
			}
		}

	    string ICyAutoGdeCatalogEntry.DisplayName
	    {
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var node = GetNode();
			                                  return node.Text;
			                              });
			}
		}

	    int ICyAutoGdeCatalogEntry.MajorVersion
	    {
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  // The version comes from the component name parsed
			                                  // off the node, not from the entry's stored Name.
			                                  var node = (CyComponentTreeNode)GetNode();
			                                  var cname = node.GetComponentName();
			                                  return cname.Version.Major;
			                              });
			}
		}

	    int ICyAutoGdeCatalogEntry.MinorVersion
	    {
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var node = (CyComponentTreeNode) GetNode();
			                                  var cname = node.GetComponentName();
			                                  return cname.Version.Minor;
			                              });
			}
		}

	    string ICyAutoGdeCatalogEntry.FilePath
	    {
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var node = (CyComponentTreeNode)GetNode();
			                                  return node.CanonicalName;
			                              });
			}
		}
		
		/// <summary>
		/// Translates the catalog's own error result into a CyAutoErr that carries the same
		/// message, or CyAutoErr.Ok when the datasheet opened.
		/// </summary>
		CyAutoErr ICyAutoGdeCatalogEntry.OpenDataSheet()
		{
			var result = SafeCall(() =>
			{
				var catalog  = GetComponentCatalog();
				var compNode = (CyComponentTreeNode) GetNode();
				var err      = catalog.OpenDatasheet(compNode);
				return err.IsNotOk 
				           ? new CyAutoErr(err.Message) 
				           : CyAutoErr.Ok;
			});
			return result;
		}

		CyAutoErr ICyAutoGdeCatalogEntry.OpenCompWebPage()
        {
		    return OpenCompWebPage();
		}

		CyAutoErr ICyAutoGdeCatalogEntry.FindExamplePrjs(out string[] result)
		{
		    // An out parameter cannot be captured by a lambda, so the result is collected in this
		    // local and copied out after SafeCall returns. It stays null if the lambda fails
		    // before the filter assigns it.
		    string[] _result = null;
			var status = SafeCall(() =>
			{
				var node = (CyComponentTreeNode)GetNode();
                // The example browser filters by several spellings of the component name built
                // from the node, rather than by the single storage name.
                var nameVariations = CyComponentCatalog.CreateNameVariationsForExamplePrjDialog(node);
				var browser = GetFramework().AutomationHost.AutomationApp.ProjectManager.ExampleProjectBrowser;
				var err = browser.FilterComponentBasedExamplePrjs(nameVariations, out _result);
			    return err;
			});
            result = _result;
			return status;
		}
	}

	/// <summary>
	/// Entry for a component. Its node is the direct child of the folder at FolderPath whose name
	/// matches Name and which passes IsComponentNode.
	/// </summary>
	public class CyAutoGdeComponentEntry : CyAutoGdeCatalogEntry
	{
        public CyAutoGdeComponentEntry(WellaTo fwk, CyComponentCatalog catalog, IEnumerable<string> folderPath, string name)
            : base(fwk, catalog, folderPath, name)
		{

		}

        protected internal override CyCatalogTreeNode GetNode()
        {
            var catalog = GetComponentCatalog();
            // The folder is found again by walking the stored path, so an entry follows its folder
            // only while that path still exists.
            var folder  = catalog.FindFolderNode(FolderPath);
            return CyComponentCatalogControl.FindNode(Name, folder.Nodes, CyComponentCatalogControl.IsComponentNode);
        }

	    protected override CyAutoErr OpenCompWebPage()
	    {
		    var result = SafeCall(() =>
			{
				var catalog   = GetComponentCatalog();
				var node      = GetNode();
				// The node is passed through an 'as' cast, so a node of another type reaches
				// OpenUrl as null.
				catalog.OpenUrl(node as CyComponentTreeNode);
				return CyAutoErr.Ok;
			});
			return result;
		}
	}

	/// <summary>
	/// Entry for a macro. Its lookup matches the same way as a component entry but uses the
	/// IsMacroNode predicate, so a component with the same name in the folder is not picked up.
	/// </summary>
	public class CyAutoGdeMacroEntry : CyAutoGdeCatalogEntry
	{
		public CyAutoGdeMacroEntry(WellaTo fwk, CyComponentCatalog catalog, IEnumerable<string> folderPath, string name)
            : base(fwk, catalog, folderPath, name)
		{

		}

        protected internal override CyCatalogTreeNode GetNode()
        {
            var catalog = GetComponentCatalog();
            var folder  = catalog.FindFolderNode(FolderPath);
            return CyComponentCatalogControl.FindNode(Name, folder.Nodes, CyComponentCatalogControl.IsMacroNode);
        }

		protected override CyAutoErr OpenCompWebPage()
		{
			var result = SafeCall(() =>
			{
				var catalog = GetComponentCatalog();
				var node    = GetNode();
				catalog.OpenUrl(node as CyComponentTreeNode);
				return CyAutoErr.Ok;
			});
			return result;
		}
	}

    /// <summary>
    /// Wrapper for one catalog folder, identified only by its path of folder names from the root.
    /// It uses the same weak-reference catalog access as the entries.
    /// </summary>
    public class CyAutoGdeCatalogFolder : CyAutoFwkBase, ICyAutoGdeCatalogFolder, ICyAutoGdeCatalogContainer
    {
        private WeakReference m_catalog;
        private readonly List<string> m_folderPath;

        public CyAutoGdeCatalogFolder(WellaTo fwk, CyComponentCatalog catalog, IEnumerable<string> folderPath)
            : base(fwk)
        {
            m_catalog = new WeakReference(catalog);
            m_folderPath = new List<string>(folderPath);
        }

        protected CyComponentCatalog GetComponentCatalog()
        {
            var catalog = Strong<CyComponentCatalog>(m_catalog, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
            catalog.PerformUpdate();
            return catalog;
        }

        /// <summary>
        /// Resolves this folder's tree node from the refreshed catalog on each call. GetFolder,
        /// GetComponent and GetMacro check the result for null and return a "Cannot find node"
        /// error.
        /// </summary>
        protected internal CyFolderTreeNode GetFolderNode()
        {
            var catalog = GetComponentCatalog();
            return catalog.FindFolderNode(m_folderPath.AsReadOnly());
        }

		/*************************************************\
		* ICyAutoGdeCatalogContainer Member Implementations *
		\*************************************************/

        int ICyAutoGdeCatalogContainer.FolderCount
        {
            get {
                return SafeCallCustom(() =>
                                          {
                                              var folder = GetFolderNode();
                                              var folderCount = 0;
                                              // Only direct children are examined, so folders
                                              // nested deeper are not counted.
                                              foreach (CyCatalogTreeNode node in folder.Nodes)
                                              {
                                                  if (CyComponentCatalogControl.IsFolderNode(node))
                                                  {
                                                      folderCount++;
                                                  }
                                              }
                                              return folderCount;
                                          });
            }
        }

		IEnumerable<ICyAutoGdeCatalogFolder> ICyAutoGdeCatalogContainer.Folders
		{
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var folder = GetFolderNode();
			                                  var folders = new List<ICyAutoGdeCatalogFolder>();
			                                  foreach (CyCatalogTreeNode node in folder.Nodes)
			                                  {
			                                      if (CyComponentCatalogControl.IsFolderNode(node))
			                                      {
			                                          // The child path is a new list made of the parent
			                                          // path plus the child's name. For example,
			                                          // ["Analog"] with child "Amplifiers" becomes
			                                          // ["Analog", "Amplifiers"], and m_folderPath itself
			                                          // is left unchanged.
			                                          var path =
			                                              new List<string>(m_folderPath) {node.Name};
			                                          // GetComponentCatalog is called once per child
			                                          // folder, so each one triggers another
			                                          // PerformUpdate.
			                                          folders.Add(new CyAutoGdeCatalogFolder(GetFramework(),
			                                                                                 GetComponentCatalog(), path));
			                                      }
			                                  }
			                                  return folders;
			                              });
			}
		}

	    CyAutoErr ICyAutoGdeCatalogContainer.GetFolder(string name, out ICyAutoGdeCatalogFolder folder)
		{
            // The out parameter is filled through this local because lambdas cannot capture out
            // parameters. It stays null on every error path.
            ICyAutoGdeCatalogFolder _folder = null;
            var status = SafeCall(() =>
			{
			    var folderNode = GetFolderNode();
			    if (folderNode == null)
			    {
			        // Path elements are joined with Path.PathSeparator, which is ';' on Windows
			        // and ':' elsewhere. A path ["A", "B"] therefore reads "A;B" on Windows.
			        return new CyAutoErr("Cannot find node, '{0}'.",
                                         string.Join(System.IO.Path.PathSeparator.ToString(), m_folderPath.ToArray()));
			    }

			    // Only folder nodes directly under this folder are searched for the name.
			    var node = CyComponentCatalogControl.FindNode(name, folderNode.Nodes,
			                                                       CyComponentCatalogControl.IsFolderNode);
			    if (node == null)
			    {
			        // The error path is built from the requested name, because no matching node
			        // exists.
			        var path = new List<string>(m_folderPath) {name};
			        return new CyAutoErr("Cannot find node, '{0}'.", 
                                         string.Join(System.IO.Path.PathSeparator.ToString(), path.ToArray()));
			    }
			    // The stored path takes the found node's Name rather than the name argument, so
			    // the new folder wrapper keeps the catalog's own spelling.
			    var lPath = new List<string>(m_folderPath) {node.Name};
			    _folder = new CyAutoGdeCatalogFolder(GetFramework(), GetComponentCatalog(), lPath);
				return CyAutoErr.Ok;
			});
            folder = _folder;
            return status;
		}

		int ICyAutoGdeCatalogContainer.ComponentCount
		{
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  // Counts only the direct children that pass
			                                  // IsComponentNode. Subfolders and macros in the same
			                                  // folder are excluded.
			                                  var folder = GetFolderNode();
			                                  var cmpCount = 0;
			                                  foreach (CyCatalogTreeNode node in folder.Nodes)
			                                  {
			                                      if (CyComponentCatalogControl.IsComponentNode(node))
			                                      {
			                                          cmpCount++;
			                                      }
			                                  }
			                                  return cmpCount;
			                              });
			}
		}

		IEnumerable<ICyAutoGdeCatalogEntry> ICyAutoGdeCatalogContainer.Components
		{
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var folder = GetFolderNode();
			                                  var cmps = new List<ICyAutoGdeCatalogEntry>();
			                                  foreach (CyCatalogTreeNode node in folder.Nodes)
			                                  {
			                                      if (CyComponentCatalogControl.IsComponentNode(node))
			                                      {
			                                          // Every entry receives the same m_folderPath list.
			                                          // The entry constructor copies it, so the entries do
			                                          // not share state with this folder.
			                                          cmps.Add(new CyAutoGdeComponentEntry(GetFramework(),
			                                                                               GetComponentCatalog(),
			                                                                               m_folderPath, node.Name));
			                                      }
			                                  }
			                                  return cmps;
			                              });
			}
		}

	    CyAutoErr ICyAutoGdeCatalogContainer.GetComponent(string name, out ICyAutoGdeCatalogEntry comp)
		{
            ICyAutoGdeCatalogEntry _comp = null;
            var status = SafeCall(() =>
			{
			    var folderNode = GetFolderNode();
			    if (folderNode == null)
			    {
			        return new CyAutoErr("Cannot find node, '{0}'.",
			                             string.Join(System.IO.Path.PathSeparator.ToString(), m_folderPath.ToArray()));
			    }

			    // The lookup is limited to component nodes, so a macro or folder with the same
			    // name returns the "Cannot find node" error.
			    var node = CyComponentCatalogControl.FindNode(name, folderNode.Nodes,
			                                                       CyComponentCatalogControl.IsComponentNode);
			    if (node == null)
			    {
			        var path = new List<string>(m_folderPath) {name};
			        return new CyAutoErr("Cannot find node, '{0}'.",
                                         string.Join(System.IO.Path.PathSeparator.ToString(), path.ToArray()));
			    }
			    // Unlike GetFolder, the entry stores the caller's name argument, not node.Name.
			    // The entry's own GetNode later matches that name again.
			    _comp = new CyAutoGdeComponentEntry(GetFramework(), GetComponentCatalog(), m_folderPath, name);
				return CyAutoErr.Ok;
			});
            comp = _comp;
            return status;
		}
		
		int ICyAutoGdeCatalogContainer.MacroCount
		{
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var folder = GetFolderNode();
			                                  var macroCnt = 0;
			                                  foreach (CyCatalogTreeNode node in folder.Nodes)
			                                  {
			                                      // Uses the macro predicate, so this count and the
			                                      // Macros list cover the same children.
			                                      if (CyComponentCatalogControl.IsMacroNode(node))
			                                      {
			                                          macroCnt++;
			                                      }
			                                  }
			                                  return macroCnt;
			                              });
			}
		}

		IEnumerable<ICyAutoGdeCatalogEntry> ICyAutoGdeCatalogContainer.Macros
		{
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var folder = GetFolderNode();
			                                  var macros = new List<ICyAutoGdeCatalogEntry>();
			                                  foreach (CyCatalogTreeNode node in folder.Nodes)
			                                  {
			                                      if (CyComponentCatalogControl.IsMacroNode(node))
			                                      {
			                                          macros.Add(new CyAutoGdeMacroEntry(GetFramework(),
			                                                                             GetComponentCatalog(),
			                                                                             m_folderPath, node.Name));
			                                      }
			                                  }
			                                  return macros;
			                              });
			}
		}

	    CyAutoErr ICyAutoGdeCatalogContainer.GetMacro(string name, out ICyAutoGdeCatalogEntry macro)
		{
            ICyAutoGdeCatalogEntry _macro = null;
            var status = SafeCall(() =>
			{
			    var folderNode = GetFolderNode();
			    if (folderNode == null)
			    {
			        return new CyAutoErr("Cannot find node, '{0}'.",
			                             string.Join(System.IO.Path.PathSeparator.ToString(), m_folderPath.ToArray()));
			    }

			    // The lookup is limited to macro nodes, so a component with the same name does not
			    // match.
			    var node = CyComponentCatalogControl.FindNode(name, folderNode.Nodes,
			                                                       CyComponentCatalogControl.IsMacroNode);
			    if (node == null)
			    {
			        var path = new List<string>(m_folderPath) {name};
			        return new CyAutoErr("Cannot find node, '{0}'.",
			                             string.Join(System.IO.Path.PathSeparator.ToString(), path.ToArray()));
			    }
			    // Stores the caller's name argument, like GetComponent.
			    _macro = new CyAutoGdeMacroEntry(GetFramework(), GetComponentCatalog(), m_folderPath, name);
				return CyAutoErr.Ok;
			});
            macro = _macro;
            return status;
		}

	    /// <summary>
	    /// Returns the folder node's Text, which is its display text, while child paths are built
	    /// from the node's Name.
	    /// </summary>
	    string ICyAutoGdeCatalogContainer.Name
	    {
			get {
			    return SafeCallCustom(() =>
			                              {
			                                  var catalog = GetFolderNode();
			                                  return catalog.Text;
			                              });
			}
		}
    }
}

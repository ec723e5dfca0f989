/*
 * Exposes the component catalog's tabs to automation callers while holding the catalog only
 * through a weak reference, so this wrapper does not keep it alive. Every member first resolves
 * and refreshes the catalog through GetComponentCatalog. It then reads from the catalog, switches
 * its version display, or builds a CyAutoGdeCatalogTab wrapper that carries just the catalog and a
 * tab name. Work runs inside SafeCall or SafeCallCustom lambdas from the base class, and the
 * members that return CyAutoErr report failures as values.
 */
using System;
using System.Collections.Generic;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Gde.Schematic
{
    /// <summary>
    /// Object that provides access to the contained Symbols in the GDE Catalog Tabs
    /// </summary>
    public class CyAutoGdeCatalog : CyAutoFwkBase, ICyAutoGdeCatalog
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fwk">The framework object</param>
        public CyAutoGdeCatalog(WellaTo fwk, CyComponentCatalog catalog)
            : base(fwk) 
        {
            // Weak so this wrapper does not extend the catalog's lifetime; GetComponentCatalog has
            // to turn it back into a strong reference on each use.
            m_catalog = new WeakReference(catalog);
        }
        #endregion


        #region Helpers
        protected CyComponentCatalog GetComponentCatalog()
        {
            // Strong is handed the message for the case where the catalog is reached after tear
            // down, and PerformUpdate runs on every access so each member works on the catalog's
            // current state.
            CyComponentCatalog catalog = Strong<CyComponentCatalog>(m_catalog, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
            catalog.PerformUpdate();
            return catalog;
        }
        #endregion

        #region ICyAutoGdeCatalog Members

        int ICyAutoGdeCatalog.TabCount
        {
            get { 
                return SafeCallCustom(() =>
                {
                    CyComponentCatalog catalog = GetComponentCatalog();
                    return catalog.TabCount;
                });
            }
        }

        IEnumerable<ICyAutoGdeCatalogContainer> ICyAutoGdeCatalog.Tabs
        {
            get {
                return SafeCallCustom(() =>
                {
                    CyComponentCatalog catalog = GetComponentCatalog();
                    List<ICyAutoGdeCatalogContainer> tabs = new List<ICyAutoGdeCatalogContainer>();
                    // One wrapper is made per name in TabNames; unlike GetTab, no root-node lookup
                    // is done here before the wrapper is built.
                    foreach (string name in catalog.TabNames)
                    {
                        tabs.Add(new CyAutoGdeCatalogTab(GetFramework(), catalog, name));
                    }
                    return tabs;
                });
            }
        }
        /// <summary>
        /// The lambda fills a local and the out parameter is set afterwards, because C# does not
        /// allow an out parameter to be captured in a lambda; tab stays null when GetRootTabNode
        /// finds no tab of that name.
        /// </summary>
        CyAutoErr ICyAutoGdeCatalog.GetTab(string name, out ICyAutoGdeCatalogContainer tab)
        {
            ICyAutoGdeCatalogContainer _tab = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyComponentCatalog catalog = GetComponentCatalog();
                CyTreeNode root = catalog.GetRootTabNode(name);
                if (root == null)
                {
                    return new CyAutoErr("Cannot find tab, '{0}'.", name);
                }
                _tab = new CyAutoGdeCatalogTab(GetFramework(), GetComponentCatalog(), name);
                return CyAutoErr.Ok;
            });
            tab = _tab;
            return err;
        }

        #endregion


        #region ICyAutoGdeCatalog Members

        CyAutoErr ICyAutoGdeCatalog.ShowLatestVersions()
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyComponentCatalog catalog = GetComponentCatalog();
                catalog.ShowLatestVersions();
                return CyAutoErr.Ok;
            });
            return err;
        }

        CyAutoErr ICyAutoGdeCatalog.ShowAllVersions()
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyComponentCatalog catalog = GetComponentCatalog();
                catalog.ShowAllVersions();
                return CyAutoErr.Ok;
            });
            return err;
        }

        
        #endregion

        #region Fields
        WeakReference m_catalog;
        #endregion
    }
}

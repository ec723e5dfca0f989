/*
 * Tree nodes for a component catalog: plain folder nodes, and component nodes that fetch a preview
 * shape, a URL and datasheet details on demand and keep them per node. CyComponentTreeNode holds
 * descriptive strings fixed in its constructor. It leaves the shape, URL and source model to two
 * subclasses: one reads a schematic macro from the macro cache, the other reads a symbol from the
 * symbol cache. The public getters compute a value on first use through the abstract hooks and
 * store it in a field, so later calls mostly ignore the bind context they are given. The context
 * menu and properties text are built from these node values.
 */
#region Using directives

using System.Collections.Generic;
using System.IO;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;

#endregion

namespace NorleNo.Gde.Schematic.Symbolcatalog
{
    public class CyCatalogTreeNode : CyTreeNode
    {
        /// <summary>
        /// CyComponentTreeNode chains to this parameterless constructor because it sets Text itself
        /// from the display hierarchy.
        /// </summary>
        protected CyCatalogTreeNode()
        {
        }

        public CyCatalogTreeNode(string text)
            : base(text)
        {
        }
    }

    public class CyFolderTreeNode : CyCatalogTreeNode
    {
        public CyFolderTreeNode(string text)
            : base(text)
        {
        }
    }

    public abstract class CyComponentTreeNode : CyCatalogTreeNode
    {
        #region Private Fields

        /// <summary>
        /// Preview shape cached by GetShape; stays null until the first call.
        /// </summary>
        CyShape m_shape;

        /// <summary>
        /// Cached URL, where null means not looked up yet. An empty string counts as cached, so a
        /// failed lookup is not retried. For symbol nodes, InternalGetShape can fill this through
        /// SetUrl before GetUrl is ever called.
        /// </summary>
        string m_url;

        /// <summary>
        /// Cached datasheet path. Unlike m_url, an empty value counts as not found, so GetDatasheet
        /// retries on every call until a non-empty path is stored.
        /// </summary>
        string m_datasheet;

        // Null means not queried yet; false - no datasheet; true -- has datasheet
        bool? m_hasDatasheet = null;

        #endregion

        #region Public properties

        public string CanonicalName { get; private set; }

        internal string[] DisplayHierarchy { get; private set; }

        public string Description { get; private set; }

        public string StorageName { get; private set; }

        public string ProjectPath { get; private set; }

        public string CatalogPlacement { get; private set; }

        public abstract bool IsExternalComp { get; }

        public abstract bool IsMacro { get; }

        #endregion

        #region Ctors

        protected CyComponentTreeNode(string canonicalName, string[] displayHierarchy, string catalogPlacement, string description, string storageName, string projectPath)
        {
            CanonicalName = canonicalName;
            DisplayHierarchy = displayHierarchy;
            CatalogPlacement = catalogPlacement;
            Description = description;
            StorageName = storageName;
            ProjectPath = projectPath;
            // The node label is the last hierarchy element, e.g. {"Analog", "ADC", "Delta Sigma"}
            // shows "Delta Sigma". An empty array throws here.
            Text = displayHierarchy[displayHierarchy.Length - 1];
        }

        #endregion

        #region Public methods

        public CyCompName GetComponentName()
        {
            CyCompName curName = new CyCompName(StorageName);
            return curName;
        }

        /// <summary>
        /// Resolves the library master by StorageName with the given selector; only HasDatasheet
        /// uses it.
        /// </summary>
        CyComponentMaster GetMaster(ICyComponentManager manager, DralaZaelector selector)
        {
            CyComponentMaster master = manager.Library.GetComponentMaster(StorageName, selector);
            return master;
        }

        protected abstract string InternalGetUrl(CyInstBindContext bindContext);

        /// <summary>
        /// Lets a subclass fill the URL cache as a side effect of other work, so GetUrl can skip
        /// its own lookup.
        /// </summary>
        protected void SetUrl(string url)
        {
            m_url = url;
        }

        public string GetUrl(CyInstBindContext bindContext)
        {
            // The first call with a non-null result fixes the URL for the node's lifetime,
            // whatever bindContext later calls pass.
            return m_url ?? (m_url = InternalGetUrl(bindContext));
        }

        protected abstract CyShape InternalGetShape(CyInstBindContext bindContext);

        public CyShape GetShape(CyInstBindContext bindContext)
        {
            return m_shape ?? (m_shape = InternalGetShape(bindContext));
        }

        /// <summary>
        /// Once a path is cached, err stays Ok and the stored path is returned without building an
        /// instance.
        /// </summary>
        public CyRsltOrErr<string> GetDatasheet(CyInstBindContext bindContext)
        {
            CyErr err = CyErr.Ok;
            if (string.IsNullOrEmpty(m_datasheet))
            {
                CySsModel model = GetSSModel();

                CyErr outErr;
                // Builds a temporary instance from the source model's component name at the
                // catalog placement, because the datasheet path is resolved from an instance; the
                // category output is discarded.
                CyInst inst = CyInst.CreateInst(model.CompName, bindContext, CatalogPlacement, null, out outErr);
                string ignoredCategory;
                CyRsltOrErr<string> rslt = CyInst.GetDataSheetPath(bindContext, inst, out ignoredCategory);
                if (rslt.IsOk)
                {
                    m_datasheet = rslt.Value;
                }
                else if (outErr.IsNotOk)
                {
                    err = outErr;
                }
                else
                {
                    err = rslt.Error;
                }
            }

            if (err.IsNotOk)
            {
                return new CyRsltOrErr<string>(err);
            }

            return new CyRsltOrErr<string>(m_datasheet);
        }

        protected abstract CySsModel GetSSModel();

        /// <summary>
        /// Three-state cache: the first call asks CyDatasheetProvider through the component master,
        /// and every later call returns that answer without querying again.
        /// </summary>
        public bool HasDatasheet(CyInstBindContext bindContext)
        {
            if (!m_hasDatasheet.HasValue)
            {
                CyComponentMaster master = GetMaster(bindContext.ComponentManager, bindContext.ComponentSelector);
                m_hasDatasheet = CyDatasheetProvider.HasDatasheet(master, bindContext.ComponentSelector, bindContext.Library, true);
            }

            return m_hasDatasheet.Value;
        }

        /// <summary>
        /// The menu always holds the datasheet and example-design links. The URL link is added only
        /// when GetUrl yields a non-empty string, which may trigger a cache lookup here. The
        /// properties link always comes last.
        /// </summary>
        public CyPopupMenu CreateContextMenu(WellaTo framework, CyInstBindContext bindContext)
        {
            CyPopupMenu menu = new CyPopupMenu(framework, new CyUniqueID(typeof (CyComponentCatalog).FullName, typeof (CyComponentCatalog).GUID, "Component catalog pop-up menu"));
            var datasheetCmd = framework.GetCommand(CyComponentCatalog.OpenDatsheetCmdId);
            var exampleDesignCmd = framework.GetCommand(CyComponentCatalog.OpenExampleDesignId);
            var urlCmd = framework.GetCommand(CyComponentCatalog.OpenComponentUrlId);
            var propsCmd = (CyButtonCommand)framework.GetCommand(CyComponentCatalog.PropertiesCmdId);

            menu.CommandLinks.AddRange(new[]
                                           {
                                               datasheetCmd.CreateCommandLink(),
                                               exampleDesignCmd.CreateCommandLink()
                                           });
            string url = GetUrl(bindContext);

            if (!string.IsNullOrEmpty(url))
            {
                menu.CommandLinks.Add(urlCmd.CreateCommandLink());
            }

            menu.CommandLinks.Add(propsCmd.CreateCommandLink(true));
            return menu;
        }

        /// <summary>
        /// Collects name variations from every associated node and from this node into a HashSet,
        /// so duplicates across nodes appear once; the set does not keep insertion order.
        /// </summary>
        public IEnumerable<string> CreateNameVariationsForExamplePrjDialog(List<CyComponentTreeNode> associatedNodes)
        {
            HashSet<string> symbolVariations = new HashSet<string>();
            foreach (CyComponentTreeNode node in associatedNodes)
            {
                foreach (string variation in CyComponentCatalog.CreateNameVariationsForExamplePrjDialog(node))
                {
                    symbolVariations.Add(variation);
                }
            }

            foreach (string variation in CyComponentCatalog.CreateNameVariationsForExamplePrjDialog(this))
            {
                symbolVariations.Add(variation);
            }

            return symbolVariations;
        }

        /// <summary>
        /// Each entry is followed by a blank line except the last. Name is the file name of
        /// CanonicalName without its extension, e.g. "lib/ADC_v2_0.cysym" gives "ADC_v2_0". The
        /// major and minor numbers come from the version CyCompName yields for StorageName.
        /// </summary>
        public string GetPropertiesString()
        {
            CyCompName name = new CyCompName(StorageName);
            StringBuilder sb = new StringBuilder();
            sb.Append("Display Name: ").AppendLine(Text).AppendLine("");
            sb.Append("Name: ").AppendLine(Path.GetFileNameWithoutExtension(CanonicalName)).AppendLine("");
            sb.Append("Major Version: ").AppendLine(name.Version.Major.ToString()).AppendLine("");
            sb.Append("Minor Version: ").AppendLine(name.Version.Minor.ToString()).AppendLine("");
            sb.Append("Symbol Path: ").AppendLine(CanonicalName);
            return sb.ToString();
        }

        #endregion
    }

    public class CyMacroTreeNode : CyComponentTreeNode
    {
        #region Ctors
        public CyMacroTreeNode(string canonicalName, string[] displayHierarchy, string componentCatalogPlacement, string description, string storageName, string projectPath)
            : base(canonicalName, displayHierarchy, componentCatalogPlacement, description, storageName, projectPath)
        {
        }
        #endregion

        #region CyComponentTreeNode overrides

        /// <summary>
        /// A null result covers both a macro that failed to parse and one with nothing to draw.
        /// Either way the node gets a composite built from the generic macro error shapes; txErr is
        /// not inspected.
        /// </summary>
        protected override CyShape InternalGetShape(CyInstBindContext bindContext)
        {
            CyErr txErr;
            CyShape shape = CySchMacro.CreateMacroShape(CanonicalName, bindContext, out txErr);

            // If no shape was returned then macro did not parse successfully
            // or there were no shapes in the macro to draw
            if (shape == null)
            {
                CyCompositeShape errorShape = new CyCompositeShape();
                foreach (CyShape newShape in CySchMacro.GetMacroErrorShape())
                {
                    errorShape.Add(newShape);
                }
                return errorShape;
            }

            return shape;
        }

        /// <summary>
        /// Looks up the shared macro, then the symbol it resolves to under bindContext. Any failure
        /// returns an empty string, which GetUrl then keeps as the cached URL.
        /// </summary>
        protected override string InternalGetUrl(CyInstBindContext bindContext)
        {
            CySchematicMacroCache macroCache = GarreTecFactory.GetAppPlugin().SchMacroFactory;
            CyRsltOrErr<CySchMacro> macroRslt = macroCache.AcquireSharedModel(CanonicalName);
            if (macroRslt.IsNotOk)
            {
                return string.Empty;
            }

            CySchMacro macro = macroRslt.Value;

            CySymbol symbol = CySchematic.GetSymbol(macro, bindContext);
            return (symbol != null) ? symbol.URL : string.Empty;
        }

        /// <summary>
        /// Returns null when the macro cannot be acquired from the shared cache.
        /// </summary>
        protected override CySsModel GetSSModel()
        {
            CySsModel model = null;
            CySchematicMacroCache symCache = GarreTecFactory.GetAppPlugin().SchMacroFactory;
            CyRsltOrErr<CySchMacro> modelRslt = symCache.AcquireSharedModel(CanonicalName);
            if (modelRslt.IsOk)
            {
                model = modelRslt.Value;
            }

            return model;
        }

        /// <summary>
        /// Macro nodes always report IsMacro true and IsExternalComp false.
        /// </summary>
        public override bool IsMacro
        {
            get { return true; }
        }

        public override bool IsExternalComp
        {
            get { return false; }
        }

        #endregion
    }

    public class CySymbolTreeNode : CyComponentTreeNode
    {
        #region Ctors
        public CySymbolTreeNode(string canonicalName, string[] displayHierarchy, string catalogPlacement, string description, string storageName, string projectPath)
            : base(canonicalName, displayHierarchy, catalogPlacement, description, storageName, projectPath)
        {
        }
        #endregion

        #region CyComponentTreeNode overrides

        /// <summary>
        /// A failed cache lookup yields an error shape that carries the symbol path and cache
        /// message. On success, the symbol's URL is stored first, then an instance shape is built
        /// at the catalog placement. If that comes back null, the shape falls back to an error
        /// shape with the creation message.
        /// </summary>
        protected override CyShape InternalGetShape(CyInstBindContext bindContext)
        {
            CySymbolCache symCache = GarreTecFactory.GetAppPlugin().SymbolFactory;
            CyRsltOrErr<CySymbol> symbolRslt = symCache.AcquireSharedModel(CanonicalName);
            if (symbolRslt.IsNotOk)
            {
                return CyGfxMethods.GetErrorSymbolShape(string.Format("Unable to locate symbol file: {0}. {1}", CanonicalName, symbolRslt.Error.Message));
            }

            CySymbol symbol = symbolRslt.Value;

            SetUrl(symbol.URL);
            
            CyErr outErr;
            CyInstShape shape = CyInst.CreateInstShape(symbol.CompName, bindContext, CatalogPlacement, null, out outErr);
            return shape ?? CyGfxMethods.GetErrorSymbolShape(outErr.Message);
        }

        /// <summary>
        /// Same cache lookup as InternalGetShape; returns null when the symbol cannot be acquired.
        /// </summary>
        protected override CySsModel GetSSModel()
        {
            CySsModel model = null;
            CySymbolCache symCache = GarreTecFactory.GetAppPlugin().SymbolFactory;
            CyRsltOrErr<CySymbol> modelRslt = symCache.AcquireSharedModel(CanonicalName);
            if (modelRslt.IsOk)
            {
                model = modelRslt.Value;
            }

            return model;
        }

        /// <summary>
        /// Reached only when no URL has been cached yet, e.g. GetUrl called before GetShape; a
        /// failed lookup caches an empty string.
        /// </summary>
        protected override string InternalGetUrl(CyInstBindContext bindContext)
        {
            CySymbolCache symCache = GarreTecFactory.GetAppPlugin().SymbolFactory;
            CyRsltOrErr<CySymbol> symbolRslt = symCache.AcquireSharedModel(CanonicalName);
            if (symbolRslt.IsNotOk)
            {
                return string.Empty;
            }

            CySymbol symbol = symbolRslt.Value;

            return symbol.URL;
        }

        public override bool IsMacro
        {
            get { return false; }
        }

        /// <summary>
        /// Not cached: each read acquires the symbol from the cache again and reports its
        /// IsAnnotation flag, or false when the lookup fails.
        /// </summary>
        public override bool IsExternalComp
        {
            get
            {
                CySymbolCache symCache = GarreTecFactory.GetAppPlugin().SymbolFactory;
                CyRsltOrErr<CySymbol> symbolRslt = symCache.AcquireSharedModel(CanonicalName);
                if (symbolRslt.IsNotOk)
                {
                    return false;
                }

                CySymbol symbol = symbolRslt.Value;
                return symbol.IsAnnotation;
            }
        }

        #endregion
    }
}

/*
 * Keeps a schematic macro's catalog settings (placement, summary, visibility flag and visibility
 * expression) as doc props, and mirrors the flag and the expression into fields. A private checker
 * evaluates the visibility expression as a boolean and posts an error notice when it fails. A new
 * macro adds its doc props and then runs the check. A deserialized macro gets missing doc props
 * from the version fixup, and then PostDeserializeFixup_DoWork reloads the expression and runs the
 * check. Save checks again afterwards. CreateMacroShape loads its own macro copy, turns its
 * cartons into one composite shape and disposes the copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// DeserializationFixupV2 switches on the archived version against this version number 4,
    /// adding the doc props that archives of versions 1 to 3 lack.
    /// </summary>
    [CyTypeMapper(typeof(CySsModel))]
    [Guid("3CBDC56B-1B61-49af-A457-1FD1D172A799")]
    [CySerializable(Version=4)]
    public class CySchMacro : CySchematic
    {
        #region Private Types

        /// <summary>
        /// Runs design-rule checks on the macro's visibility expression and removes its own notices
        /// again when it is disposed.
        /// </summary>
        private class CySchMacroDRC : IDisposable
        {
            #region Private Member Variables

            private readonly CySchMacro m_macro;
            /// <summary>
            /// A fresh object used only as the key passed to every Purge call and to
            /// sdb.ErrorInDocPropExpression, tying posted notices to this checker instance.
            /// </summary>
            private readonly object m_agent;
            /// <summary>
            /// Created on the first check and reused by every later one.
            /// </summary>
            private ICyExprEval m_exprEval;

            #endregion

            public CySchMacroDRC(CySchMacro macro)
            {
                m_macro = macro;
                m_agent = new object();
            }

            public void Check()
            {
                m_macro.NoticeSet.Purge(null, m_agent, null);
                CheckCatalogVisibilityExpression();
            }

            /// <summary>
            /// Evaluates the expression against the bool type in a catalog expression context bound
            /// to the macro. An error-typed result is reported against the macro's file. A result
            /// that is valid but false posts nothing.
            /// </summary>
            private void CheckCatalogVisibilityExpression()
            {
                m_macro.NoticeSet.Purge(null, m_agent, null);

                // Validate expression     
                if (m_exprEval == null)
                {
                    m_exprEval = CyExprEval.Create(new CyExprTypeMgr(""));
                }

                CyInstBindContext info = new CyEditorInstBindContext(m_macro);
                ICyExprContext exprContext = new CyCatalogExpressionChain(info, "");
                // A null expression is evaluated as the empty string.
                CyExprItem item = m_exprEval.Evaluate(m_exprEval.TypeMgr.BoolType, m_macro.CatalogVisibilityExpression ?? "", exprContext);

                if (item.ValueType.IsErrorType)
                {
                    ICyDocProp docProp = m_macro.DocProps.Lookup(CatalogVisibilityExpressionKey);
                    // Uses the doc prop's display name in the message, or the raw key when the
                    // lookup finds no doc prop.
                    string docPropName = docProp != null ? docProp.DisplayName : CatalogVisibilityExpressionKey;
                    sdb.ErrorInDocPropExpression(m_macro.NoticeSet, CySsModel.GetProjectId(m_macro), m_agent, 
                        new CyDocLoc[] { new CyDocLoc(m_macro.FileName) }, docPropName, m_macro.FileName,
                        item.GetValueAsError().Message);
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The purge runs only on an explicit Dispose. The finalizer path skips it, because
            /// m_macro and its NoticeSet may already be finalized at that point.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    m_macro.NoticeSet.Purge(null, m_agent, null);
                }
            }

            ~CySchMacroDRC()
            {
                Dispose(false);
            }

            #endregion
        }

        #endregion

        #region DocProp Member Variables

        /// <summary>
        /// Doc prop keys. UpdateCachedValues switches on these keys, and the lookups in this class
        /// use them.
        /// </summary>
        [CyNonSerializable]
        public const string CatalogPlacementKey = "Doc.CatalogPlacement";
        [CyNonSerializable] 
        private const string SchMacroSummaryKey = "Doc.MacroSummary";
        [CyNonSerializable]
        private const string SchMacroVisibleKey = "Doc.MacroVisibleInCatalog";
        [CyNonSerializable]
        public const string CatalogVisibilityExpressionKey = "Doc.CatalogVisibilityExpression";

        #endregion

        #region Class Member Variables

        // World size (in inches) of the Sheet
        [CyNonSerializable]
        public const float SheetHeight = 8.5f;
        [CyNonSerializable]
        public const float SheetWidth = 11f;

        #endregion
        
        #region Instance Member Variables

        /// <summary>
        /// Cached copy of the SchMacroVisibleKey doc prop, kept current by UpdateCachedValues. It
        /// is set to true by the constructor and by the fixup for version 1 and version 2 archives.
        /// </summary>
        private bool m_isVisible;

        /// <summary>
        /// The archive constructor does not set this field, so PostDeserializeFixup_DoWork reloads
        /// it from its doc prop before the checker reads it.
        /// </summary>
        [CyNonSerializable]
        private string m_catalogVisibilityExpression;

        // drc checks
        [CyNonSerializable]
        private CySchMacroDRC m_drc;
        
        #endregion

        #region Public Members

        /// <summary>
        /// Lazily yields the pastable of each carton, in the order given by
        /// GetAllSortedCartons(false).
        /// </summary>
        public IEnumerable<ICyPastable> Items
        {
            get
            {
                foreach (CyCarton carton in GetAllSortedCartons(false))
                {
                    yield return carton.Pastable;
                }
            }
        }

        public override void CheckSymSchTermMatch()
        {
            // nothing to do since this doesn't need the check
        }

        /// <summary>
        /// Read from the doc prop on each call rather than cached, which is why UpdateCachedValues
        /// ignores this key. Returns the empty string when the prop is missing.
        /// </summary>
        public string Summary
        {
            get
            {
                ICyDocProp docProp = DocProps.Lookup(SchMacroSummaryKey);
                string summary = (docProp != null) ? docProp.Value.ToString() : String.Empty;
                return summary;
            }
        }

        public bool IsVisible
        {
            get { return m_isVisible; }
        }

        public string CatalogVisibilityExpression
        {
            get { return m_catalogVisibilityExpression; }
        }

        #endregion

        /// <summary>
        /// The field defaults true and "true" match the defaults of the doc props added by
        /// SetupDocProps. The check has to come last, because it reads CatalogVisibilityExpression.
        /// </summary>
        public CySchMacro(string blockName, ICyComponentManager mgr, string canonicalFileName)
            : base(blockName, mgr, canonicalFileName)
        {
            SetupDocProps();

            m_isVisible = true;

            m_catalogVisibilityExpression = "true";

            m_drc = new CySchMacroDRC(this);
            m_drc.Check();
        }

        /// <summary>
        /// Only creates the checker. Running it waits for PostDeserializeFixup_DoWork, after the
        /// expression is loaded.
        /// </summary>
        protected CySchMacro(CyArchiver ar)
            : base(ar)
        {
            m_drc = new CySchMacroDRC(this);
        }

        /// <summary>
        /// The checker is disposed only on an explicit dispose, so its notices are purged.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                if (m_drc != null)
                {
                    m_drc.Dispose();
                }
            }
            base.Dispose(wasUser);
        }

        #region DocProp Management

        private void SetupDocProps()
        {
            DocProps.Add(new CySchDocProp(CatalogPlacementKey, string.Empty, false, GarreTecResource.SchMacroDocPropsCategory, this));
            DocProps.Add(new CyDocProp<string>(SchMacroSummaryKey, string.Empty, string.Empty, false, GarreTecResource.SchMacroDocPropsCategory));
            AddDocPropSchMacroVisible();
            AddDocPropCatalogVisibilityExpression();
        }

        private void AddDocPropSchMacroVisible()
        {
            // The default of true matches the initial value of m_isVisible.
            CyDocProp<bool> isSchMacroVisible = new CyDocProp<bool>(SchMacroVisibleKey, "Defines macro visibility in Component Catalog", true, false, GarreTecResource.SchMacroDocPropsCategory);
            DocProps.Add(isSchMacroVisible);
        }

        private void AddDocPropCatalogVisibilityExpression()
        {
            CyDocProp<string> isCatalogVisibilityExpression = new CyDocProp<string>(CatalogVisibilityExpressionKey, "Defines macro visibility in Component Catalog", "true", false, GarreTecResource.SchMacroDocPropsCategory);
            DocProps.Add(isCatalogVisibilityExpression);
        }

        /// <summary>
        /// Copies doc prop changes into cached fields and passes keys it does not handle to the
        /// base class.
        /// </summary>
        protected override void UpdateCachedValues(ICyDocProp changedProperty)
        {
            switch (changedProperty.Name)
            {
                case SchMacroSummaryKey:
                    break;
                case CatalogPlacementKey:
                {
                    // Joins the hierarchies with a trailing semicolon after each one. For example,
                    // {"A", "B/C"} becomes "A;B/C;", and an empty vector gives "".
                    CyVector<string> displayHierarchies = (CyVector<string>)changedProperty.Value;
                    string docPlacementKeyValue = string.Empty;
                    foreach (string dispHierarchy in displayHierarchies)
                    {
                        docPlacementKeyValue += dispHierarchy + ";";
                    }
                    DisplayHierarchies = docPlacementKeyValue;
                    break;
                }
                case SchMacroVisibleKey:
                    m_isVisible = ((bool)changedProperty.Value);
                    break;
                case CatalogVisibilityExpressionKey:
                    m_catalogVisibilityExpression = (string)changedProperty.Value;
                    break;
                default:
                    base.UpdateCachedValues(changedProperty);
                    break;
            }
        }
        #endregion

        #region Legacy Support

        [CyOnDeserializationFixupV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            switch (oldCD.Version)
            {
                case 1:
                    DocProps.Add(new CyDocProp<string>(SchMacroSummaryKey, string.Empty, string.Empty, false, GarreTecResource.SchMacroDocPropsCategory));
                    m_isVisible = true;
                    AddDocPropSchMacroVisible();
                    break;
                case 2:
                    m_isVisible = true;
                    AddDocPropSchMacroVisible();
                    break;
                case 3:
                    break;
                case 4:
                    break;
            }

            if (oldCD.Version < 4)
            {
                AddDocPropCatalogVisibilityExpression();
            }
        }
        #endregion

        public override CyErr PostDeserializeFixup_DoWork(string path, CyInstBindContext bindContext, CyParamSet schDocParams)
        {
            CySchDocProp catalogPlacementSchDocProp = (CySchDocProp)DocProps.Lookup(CatalogPlacementKey);
            // Links the placement doc prop back to this macro, as SetupDocProps does through its
            // constructor argument, before the base fixup runs.
            catalogPlacementSchDocProp.SchMacro = this;

            CyErr err = base.PostDeserializeFixup_DoWork(path, bindContext, schDocParams);
            // On a base error, returns early without loading the expression or running the check.
            if (err.IsNotOk)
            {
                return err;
            }

            // load catalog visibility expression
            m_catalogVisibilityExpression = (string)DocProps.Lookup(CatalogVisibilityExpressionKey).Value;

            // Runs after the expression is loaded, so the check sees the deserialized value.
            m_drc.Check();

            return err;
        }

        #region Load Support

        /// <summary>
        /// Returns null with err set when the cache cannot supply a macro, or when the macro yields
        /// no shapes.
        /// </summary>
        public static CyCompositeShape CreateMacroShape(string macroPath, CyInstBindContext info, out CyErr err)
        {
            err = CyErr.Ok;
            CySchematicMacroCache cache = GarreTecFactory.GetAppPlugin().SchMacroFactory;
            CySchMacro macro;
            {
                // The macro comes from AcquireUnsharedModel, and the finally block disposes it on
                // every path after this point.
                CyRsltOrErr<CySchMacro> rslt = cache.AcquireUnsharedModel(macroPath);
                if (rslt.IsNotOk)
                {
                    err = rslt.Error;
                    return null;
                }
                macro = rslt.Value;
            }

            try
            {
                // Instances are refreshed in the caller's binding context, and styles and
                // connections are brought up to date, before any shape is taken.
                foreach (CyInst inst in macro.Insts)
                {
                    inst.RefreshInContext(info);
                }
                macro.SetPreferenceDrivenStyles();
                macro.MakeConnUpToDate();
            
                // extract shapes, to avoid leaking caller's cartons into the macro
                List<CyShape> shapeList = new List<CyShape>();
                foreach (CyCarton carton in macro.GetAllSortedCartons(true))
                {
                    // The shape is captured before its undo object is removed from the macro host.
                    // The list keeps the order of GetAllSortedCartons(true).
                    CyShape shape = carton.GdeShape.Shape;
                    ICyUndoObj undoObj = carton.UndoObj;
                    undoObj.RemoveFromHost(macro);
                    shapeList.Add(shape);
                }

                CyCompositeShape retval = new CyCompositeShape(shapeList.ToArray());
                if (retval.Count == 0)
                {
                    err = new CyErr("No shapes in macro");
                    retval = null;
                }

                return retval;
            }
            finally
            {
                macro.Dispose();
            }
        }

        /// <summary>
        /// Returns a fresh 50 by 50 square at the origin with both diagonals drawn, forming an X.
        /// </summary>
        public static IEnumerable<CyShape> GetMacroErrorShape()
        {
            RectangleF r = new RectangleF(new PointF(0, 0), new SizeF(50, 50));
            ValleRixRectangleShape rect = new ValleRixRectangleShape(r);
            ValleRixPolylineShape line1 = new ValleRixPolylineShape(new PointF[] { new PointF(r.Left, r.Top), new PointF(r.Right, r.Bottom) });
            ValleRixPolylineShape line2 = new ValleRixPolylineShape(new PointF[] { new PointF(r.Right, r.Top), new PointF(r.Left, r.Bottom) });
            return new CyShape[] { rect, line1, line2 };
        }

        #endregion

        #region header

        /// <summary>
        /// The header copies the macro's catalog values at the time it is created.
        /// </summary>
        public override CySsModelHeader CreateHeader()
        {
            return new CySchMacroHeader(this);
        }

        #endregion

        #region Semantic Description Support

        protected override SortedDictionary<ICyDocProp, TypeConverter> GetSemanticDescriptionFileDocProps()
        {
            SortedDictionary<ICyDocProp, TypeConverter> docProps = base.GetSemanticDescriptionFileDocProps();
            // Replaces the converter for the catalog placement entry and leaves the base entries
            // unchanged.
            docProps[DocProps.Lookup(CatalogPlacementKey)] = new CySchCatalogPlacementConverter();
            return docProps;
        }

        #endregion

        #region Save

        public override bool Save(string path, bool overwrite, out CyErr err)
        {
            // The check runs whether or not the save succeeded. The result and err from the base
            // save are returned unchanged.
            bool success = base.Save(path, overwrite, out err);

            //after saving, we may be in a different state (e.g., catalog visibility)
            m_drc.Check();

            return success;
        }

        #endregion
    }
}

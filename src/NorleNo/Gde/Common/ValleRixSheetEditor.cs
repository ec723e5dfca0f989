/*
 * Shared static helpers for GDE sheet editors: they give a shape one registered style for every
 * display state, snap sizes and points to a grid, and generate a symbol file for a component.
 * GenerateSymbol works out the symbol path from the component's library selector, then either
 * opens the existing symbol document or creates a new one. It runs the caller's generator delegate
 * on that document's editor, focuses the document and saves it. The only mutable shared state is a
 * lazily created image id, guarded by a lock.
 */
using System;
using System.IO;
using System.Drawing;
using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.Base.RubberBandRouter;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Gde.Symbol;


namespace NorleNo.Gde.Common
{
    /// <summary>
    /// These types are common for sheet editors across GDE
    /// like DataSheet/TechnologyBrowser, SymbolEditor, PackageEditor, and Schematic
    /// </summary>
    public abstract class ValleRixSheetEditor
    {
        #region public consts
        
        /// <summary>
        /// Black pen of width 0 with no brush, used as the editing style when a shape doesn't reuse
        /// its normal style.
        /// </summary>
        public static readonly CyStyle EditingStlye = new CyStyle(new Pen(Color.Black, 0), null);

        public static readonly CyCommandID PropertiesId = CyCommandID.ObtainID(ValleRixResource.ShapeCategory, ValleRixResource.Properties);
        public static readonly CyCommandID ShapeId = CyCommandID.ObtainID(ValleRixResource.ShapeCategory, ValleRixResource.Shape);
        #endregion

        #region private fields

        private static readonly object m_lazyLock = new object();
        private static CyUniqueID m_dataSheetImageId;

        #endregion

        #region public properties

        /// <summary>
        /// Created on the first read from the plugin's name and GUID; later reads return the same
        /// instance.
        /// </summary>
        public static CyUniqueID DataSheetImageId
        {
            get
            {
                // Every read takes the lock, so concurrent first reads still create only one id.
                lock (m_lazyLock)
                {
                    if (m_dataSheetImageId == null)
                    {
                        m_dataSheetImageId = new CyUniqueID(typeof(ValleRixPlugin).Name,
                            ValleRixPlugin.GetAppPlugin().PluginInfo.Guid, "data sheet images");
                    }
                    return m_dataSheetImageId;
                }
            }
        }

        #endregion

        #region public delegates

        public delegate void RbrRouterCallback(CyRbrRoute route);

        #endregion

        #region public methods

        /// <summary>
        /// Styles are set before the shape is marked editable.
        /// </summary>
        public static void SetupShape(CyShape shape, Pen currentPen, Brush currentBrush, bool useNormalStyleForEditing, CyArtSupplies artS)
        {
            SetupShapeStyle(shape, currentPen, currentBrush, useNormalStyleForEditing, artS);
            SetupShapeOther(shape);
        }

        #endregion

        #region protected methods

        protected static void SetupShapeStyle(CyShape shape, Pen currentPen, Brush currentBrush, bool useNormalStyleForEditing, CyArtSupplies artS)
        {
            // A null pen is passed on as null; the brush is converted separately through
            // CyBrush.GetBrush.
            CyPen myPen = currentPen == null ? null : new CyPen(currentPen);
            // The single registered style instance is shared by the disabled, active, selected and
            // normal states.
            CyStyle style = artS.RegisterStyle(new CyStyle(myPen, CyBrush.GetBrush(currentBrush)));
            shape.StyleDisabled = style;
            shape.StyleActive = style;
            shape.StyleSelected = style;
            shape.StyleNormal = style;

            // When the normal style isn't reused, the fixed EditingStlye is registered with the
            // same art supplies.
            if (!useNormalStyleForEditing)
            {
                shape.StyleEditing = artS.RegisterStyle(EditingStlye);
            }
            else
            {
                shape.StyleEditing = shape.StyleNormal;
            }
        }

        protected static void SetupShapeOther(CyShape shape)
        {
            shape.Editable = true;
        }

        /// <summary>
        /// Rounds each dimension to a whole number of grid units; for example 13x7 on grid 6 gives
        /// 2 and 1 units, so 12x6. Math.Round rounds halves to even, so 15/6=2.5 becomes 2 (12)
        /// while 9/6=1.5 becomes 2 (12). A gridUnit of 0 yields NaN components.
        /// </summary>
        public static SizeF GetGriddedSize(SizeF size, float gridUnit)
        {
            float gridUnitsW = (float)Math.Round(size.Width / gridUnit);
            float gridUnitsH = (float)Math.Round(size.Height / gridUnit);
            return new SizeF(gridUnitsW * gridUnit, gridUnitsH * gridUnit);
        }

        /// <summary>
        /// Unlike GetGriddedSize, the grid argument here is the fixed value 6, not one the caller
        /// supplies.
        /// </summary>
        public static PointF ForceAdjustForGrid(PointF pt)
        {
            return CyGfxMethods.GetNearestGridPoint(6, pt);
        }

        #endregion

        #region GenerateSymbol stuff

        /// <summary>
        /// Fills in the symbol through the given editor and returns its success or failure.
        /// </summary>
        public delegate CyErr CyGenSymbolDel(CySymbolEditor editor);

        public static void GenerateSymbol(WellaTo fmk, string canonicalName, ICyComponentManager proj,
            CyGenSymbolDel symbolGen)
        {
            // Keeps only the base name of the canonical name, so "Foo.bar" becomes "Foo" plus the
            // symbol representation's extension.
            string symFileName = Path.GetFileNameWithoutExtension(canonicalName) +
                                 CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SYMBOL);
            DralaZaelector dummy;
            string schName;
            // The returned error is also reused as the out parameter of OpenFile below; a failed
            // lookup is reported and ends the generation.
            CyErr err = proj.Library.GetComponentSelector(canonicalName, out dummy, out schName);
            if (err.IsNotOk)
            {
                CyApp.CurrentMsgMgr.Write("Error creating symbol -- {0}\n", err.Message);
                return;
            }
            string dirNameRep =
                CyLibrary.GetFileDir(schName, CyComponentRepTypeEnums.SYMBOL, dummy, proj);
            string symbolName = Path.Combine(dirNameRep, symFileName);

            CyDocumentManager docMgr = fmk.DocumentManager;
            bool symbolExists = false;

            // The parent is found by the canonical form of the symbol directory; the symbol counts
            // as existing only if an item with that display name is found beneath it.
            CyPrjMgmtComponent parent = proj.FindItemByCanonicalName<CyPrjMgmtComponent>(CyAbsPath.Convert(dirNameRep).Value, false);
            var foundItem = parent.FindItemByDisplayName<CyPrjMgmtItem>(symbolName, SearchOption.AllDirectories, true);
            symbolExists = foundItem != null;
            
            ValleRixDocument<CySymbol> symbolDoc;
            CySymbolEditor symbolEditor;

            // An existing symbol reuses its already open document, or is opened first.
            if (symbolExists)
            {
                ICyDocument temp;
                if (docMgr.TryGetDocument(symbolName, out temp))
                {
                    symbolDoc = (ValleRixDocument<CySymbol>) temp;
                    symbolEditor = symbolDoc.ActiveEditor as CySymbolEditor;
                }
                else
                {
                    docMgr.OpenFile(symbolName, out err);
                    if (err.IsNotOk)
                    {
                        // An opening error is reported here; whether generation goes on depends on
                        // the lookup that follows.
                        NorleNo.Framework.fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, symbolName, err.Message);
                    }
                    // The document is looked up again after opening; if opening failed, the
                    // generation stops here.
                    if (!docMgr.TryGetDocument(symbolName, out temp) || temp == null)
                    {
                        return;
                    }
                    symbolDoc = (ValleRixDocument<CySymbol>) temp;
                    symbolEditor = symbolDoc.ActiveEditor as CySymbolEditor;
                }
            }
            else
            {
                // A new symbol is created on disk and then fetched from the document manager. The
                // project explorer is refreshed if the project manager plugin is present.
                var plugin = ValleRixPlugin.GetAppPlugin();
                plugin.CreateNewSymbolOnDisk(symbolName, null, proj, parent, null);
                ICyDocument temp;
                docMgr.TryGetDocument(symbolName, out temp);
                symbolDoc = (ValleRixDocument<CySymbol>) temp;
                symbolEditor = symbolDoc.ActiveEditor as CySymbolEditor;

                var prjMgr = CyPrjMgr.GetAppPlugin();
                if (prjMgr != null)
                {
                    prjMgr.ExplorerWindow.UpdateView();
                }
            }

            // A generator failure is only reported: the document is still focused and saved
            // afterwards.
            var err2 = symbolGen(symbolEditor);

            if (err2.IsNotOk)
            {
                CyApp.CurrentMsgMgr.Write("Error creating symbol -- {0}\n", err2.Message);
            }

            symbolDoc.SetAsFocused();
            
            // An existing symbol is saved only if the user answers YES in the dialog, while a
            // newly created one is always saved.
            if (symbolExists)
            {
                if (gde.GenerateSymbolSaveDialog(CyApp.CurrentMsgMgr) == CyStsMsgDisp.CyDialogResult.YES)
                {
                    docMgr.SaveDoc(symbolDoc);
                }
            }
            else
            {
                docMgr.SaveDoc(symbolDoc);
            }
        }
        #endregion
    }
}

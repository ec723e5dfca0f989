using System;
using System.Collections.Generic;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Gde.Common;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Gde.Tuner;
using NorleNo.Extensions.Gde;
using NorleNo.Extensions.Tuner;
using System.Drawing;
using NorleNo.Gde.Symbol;
using NorleNo.Extensions.Common;
using NorleNo.Common;
using System.Collections;
using System.IO;
using static NorleNo.Common.Base.CyStsMsgDisp;
#if !BUILD_IN_FRAMEWORK
#endif

namespace NorleNo.Gde.Schematic
{
    #region CySchematicEditor class
    public class CySchematicEditor : CySchematicEditor<CySchematicDocument, CySchematic>
    {
        public CySchematicEditor(CyPrjMgmtProject project, WellaTo framework, CySheet sheet, CySchematicDocument parent)
            : base(project, framework, sheet, parent, false)
        {
        }

        public override bool SupportsEnableDisableSheet
        {
            get
            {
                return true;
            }
        }

        public override void EnableSheet()
        {
            Parent.EnableSheet(UndoHelper, Sheet);
        }

        public override void DisableSheet()
        {
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                AttemptCommitTextEdit();
            }

            InteractionMode = CyInteractionMode.Ready;
            Parent.DisableSheet(UndoHelper, Sheet);
        }

        private static void SetupInstShape(CyInstShape shape)
        {
            CyInstShape.SetupStyles(shape);
            shape.Editable = true;
        }

        public static void LaunchInstParamEditor(CyInst inst, bool handleUndoSession, ICyParamEditHook_v1 customizer, IDrateZaupporter supporter, CyEditorInstBindContext bindContext, WellaTo framework)
        {
            IDisposable pvt_scope = null;

            MethodInvoker preCallback = () =>
            {
                if (handleUndoSession)
                    pvt_scope = supporter.CreateUndoSessionScope();

                supporter.StartingUndoableModify(inst);
            };

            // A cancelled dialog gives back what it changed: its session is rolled back.
            Action<DialogResult> postCallback = result =>
            {
                supporter.FinishedUndoableModify();
                if (pvt_scope is ICyUndoSession)
                    ((ICyUndoSession)pvt_scope).Cancel = result == DialogResult.Cancel;
                if (pvt_scope != null)
                    pvt_scope.Dispose();
                supporter.PublishNotices();
            };

            //Bind that component using the Parameter Customizer
            CyInst.LaunchInstParamEditor(inst, bindContext, framework, customizer, preCallback, postCallback);
        }

        public static CyErr CanDropComponent(CySchematic model, CySymbol symbol, bool canDropSelf)
        {
            //Check if can drop into itself
            if (!canDropSelf && symbol != null && symbol.CompName == model.CompName)
                return new CyErr("Cannot instantiate a component inside its own implementation.");

            return CyErr.Ok;
        }

        /// <param name="inst">
        /// This must be pre-created.
        /// </param>
        /// <param name="model">
        /// This is the model that will receive the instance.
        /// </param>
        /// <param name="symbol">
        /// The instance's source symbol.  NULL = Unknown.
        /// </param>
        /// <param name="worldPt">
        /// The point the instance should be added at.
        /// </param>
        public static CyErr AddInst(CyInst inst, CySchematic model, CySymbol symbol, PointF worldPt, CyInstPlacementType placementType, bool canDropSelf,
            IDrateZaupporter supporter, CyCanvas canvas, CyEditorInstBindContext bindContext, WellaTo framework)
        {
            CyErr status;

            //Check if can drop into itself
            status = CanDropComponent(model, symbol, canDropSelf);
            if (status.IsNotOk)
                return status;

            using (supporter.CreateUndoSessionScope())
            {
                CyComponentMaster master = (symbol == null) ? null : model.Project.Library.GetComponentMaster(symbol.CompName, model.Project.GetSelector(model.FileName));

                //Will the component being added allow the user to "drill down" at edit time? If so, we need to check if the user has set the top design
                //  and notify the user if they haven't.
                if (symbol != null && !symbol.IsAnnotation && !master.HasImplementationRep())
                {
                    CyStsMsgDisp.CyDialogResult result = gde.ConfirmComponentDrop(CyApp.CurrentMsgMgr, symbol.CompName);

                    // Cancel the adding of component if the user has decided not to create a top design.
                    if (result == CyStsMsgDisp.CyDialogResult.CANCEL)
                    {
                        return status;
                    }
                }

                canvas.SuspendRendering();

                //We must suspend scroll updates to avoid visual "jumps"

                canvas.SuspendScrollUpdate = true;

                canvas.ClearSelectedItems();

                //This makes sure the insert is completely ready to go before changes events are fired
                status = model.InsertInst(inst);
                if (status.IsNotOk)
                {
                    canvas.SuspendScrollUpdate = false;
                    canvas.ResumeRendering();
                    return status;
                }

                PointF pt = CyGfxMethods.GetNearestGridPoint(6f, worldPt);

                switch (placementType)
                {
                    case CyInstPlacementType.SetLocationTo:
                        inst.Shape.MoveTo(pt);
                        break;
                    case CyInstPlacementType.SetTopLeftCornerTo:
                        PointF origTopLeft = CyGfxMethods.GetNearestGridPoint(6f, inst.Shape.EditBounds.Location);
                        PointF newTopLeft = CyShape.PointSubtract(pt, origTopLeft);
                        inst.Shape.MoveBy(newTopLeft.X, newTopLeft.Y);
                        break;
                    default:
                        inst.Shape.MoveTo(pt);
                        break;
                }

                SetupInstShape(inst.Shape);

                supporter.PushInsert(inst);

                canvas.SuspendScrollUpdate = false;

                canvas.ResumeRendering();
                canvas.Focus();

                try
                {
                    if (status.IsOk)
                    {
                        CyInstCustomizerProvider custProvider;

                        status = inst.GetCustomizerProvider(bindContext, out custProvider);

                        ICyParamEditHook_v1 customizer = (status.IsOk && custProvider != null) ? custProvider.GetParamEditHook_v1() : null;
                        if (status.IsOk && customizer != null && customizer.EditParamsOnDrop)
                        {
                            LaunchInstParamEditor(inst, false, customizer, supporter, bindContext, framework);
                        }
                    }
                }
                catch (Exception)
                {
                }
                return status;
            }
        }

        private static void CommitTunerParams(string instId, string editorPath, CyTunerParams_v1 newParameters)
        {
            {
                CyApp app = CyApp.GetCurrentApp();
                if (app == null || app.AppForm == null)
                {
                    MessageBox.Show(ValleRixResource.TunerCannotSave);
                    return;
                }
                if (app.InvokeRequired)
                {
                    app.BeginInvoke(new CyTunerStartup.ParamCommit(CommitTunerParams), instId, editorPath, newParameters);
                    return;
                }
            }

            CyErr err;

            CyDocumentManager mngr = WellaTo.MainFramework.DocumentManager;

            ICyDocument doc;
            mngr.TryGetDocument(editorPath, out doc);
            if (doc == null)
            {
                mngr.OpenFile(editorPath, out err);
                if (err.IsNotOk)
                {
                    fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, editorPath, err.Message);
                }
                mngr.TryGetDocument(editorPath, out doc);
            }

            CySchematicDocument schDoc = doc as CySchematicDocument;
            if (schDoc != null)
            {
                CySchematic model = schDoc.Model;
                CyInst inst = model.GetInstByGuid(instId);

                if (inst != null)
                {
                    using (ValleRixSessionScope scope = ValleRixSessionScope.Create(schDoc.UndoStack, schDoc.ActiveEditor.UndoHelper))
                    {
                        schDoc.UndoStack.PushModify(inst, schDoc.ActiveEditor.UndoHelper);
                        CyParamSet pars = new CyParamSet();
                        pars.Import(newParameters, inst.SharedMaster.ParamDefSet, inst.GetUserGivenName());
                        CyEditorInstBindContext bindContext = new CyEditorInstBindContext(inst.Host);
                        inst.pvt_SetParams(pars, bindContext, true);

                        model.MakeAllUpToDate(schDoc);
                        model.MakeConnUpToDate();
                    }
                }
            }
        }

        public static void OpenExamplePrjClicked(CyInst inst)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            CyApp app = CyApp.GetCurrentApp();

            if (!app.IsGraphical)
                return;

            if (inst != null)
            {
                CyCompName compName = new CyCompName(inst.ComponentName);
                prjMgr.LaunchExampleProjectDialog(GetNameVariationsForExPrjDialog(inst));
            }
        }

        internal static IEnumerable<string> GetNameVariationsForExPrjDialog(CyInst selectedInst)
        {
            CyCompName compName = new CyCompName(selectedInst.ComponentName);
            IEnumerable<string> metaKeywords = compName.CreateKeywordList();

            return metaKeywords;
        }

        public static void ViewDataSheetAnotherApp(WellaTo framework, CyInst inst, CyEditorInstBindContext bindContext)
        {
            string docFilePath;
            var result = CyInst.GetDataSheetPath(bindContext, inst, out docFilePath);
            framework.DocumentManager.OpenDataSheet(result, docFilePath);
        }

        public static void OpenWebpage(string url)
        {
            CyErr err = CyWinShell.OpenUrlInDefaultBrowser(url, 0);
            if (err.IsNotOk)
            {
                bse.UnableToOpenUrl(CyApp.GetCurrentApp().MessageManager, url, err.Message);
            }
        }

        public enum CyInstPlacementType
        {
            SetLocationTo,
            SetTopLeftCornerTo
        }
    }
    #endregion
}

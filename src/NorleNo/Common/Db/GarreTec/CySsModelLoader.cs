/*
 * Loaders that finish a model after it has been deserialized from the file at ModelPath. Callers
 * reach them through ICySsModelLoader.PerformFixup, which hands the model to the subclass's Fixup.
 * Most subclasses build an instance-bind context and optional schematic parameters, then delegate
 * to the shared FixupImpl. The cut loader instead calls the model's own cut fixup directly. For
 * schematic models, FixupImpl registers the file path with the application plugin's translator
 * trial around PostDeserializeFixup and removes it afterwards.
 */
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.GarreTec
{
    public abstract class CySsModelLoader : ICySsModelLoader
    {
        // This can be the path to a .sym or .sch file but not a .cysch file
        protected readonly string ModelPath;

        protected CySsModelLoader(string path)
        {
            this.ModelPath = path;
        }

        /// <summary>
        /// An explicit interface implementation, so the fixup is reachable only through an
        /// ICySsModelLoader reference.
        /// </summary>
        CyErr ICySsModelLoader.PerformFixup(CySsModel model)
        {
            return this.Fixup(model);
        }

        protected CyErr FixupImpl(CySsModel model, CyInstBindContext context, CyParamSet schDocParams)
        {
            // A null model yields an error result rather than an exception; otherwise the result
            // is whatever PostDeserializeFixup returns.
            CyErr err;
            if (model != null)
            {
                GarreTecFactory translatorTrialHelper = GarreTecFactory.GetAppPlugin();
                // Only CySchematic models use the translator trial; for other models, or when no
                // plugin is returned, both the update and the removal are skipped.
                if (!(model is CySchematic))
                {
                    translatorTrialHelper = null;
                }
                if (translatorTrialHelper != null)
                {
                    translatorTrialHelper.UpdateTranslatorTrial(this.ModelPath, model);
                }
                // This runs between UpdateTranslatorTrial and RemoveTranslatorTrial, so the trial
                // is in place only while the fixup runs.
                err = model.PostDeserializeFixup(this.ModelPath, context, schDocParams);
                if (translatorTrialHelper != null)
                {
                    translatorTrialHelper.RemoveTranslatorTrial();
                }
                if (err.IsNotOk)
                {
                    return err;
                }
            }
            else
            {
                err = new CyErr("Object in file is not a CySsModel");
            }
            return err;
        }

        protected abstract CyErr Fixup(CySsModel model);
    }

    public class CyNormalSsModelLoader : CySsModelLoader
    {
        public CyNormalSsModelLoader(string path)
            : base(path)
        {
        }

        protected override CyErr Fixup(CySsModel model)
        {
            // Models that are not instance hosts get a null bind context.
            ICyInstHost instHost = model as ICyInstHost;
            CyInstBindContext context;
            if(instHost != null)
            {
                context = new CyEditorInstBindContext(instHost);
            }
            else
            {
                context = null;
            }
            return this.FixupImpl(model, context, null);
        }
    }

    public class CyCutSchematicLoader : CySsModelLoader
    {
        public CyCutSchematicLoader(string path)
            : base(path)
        {
        }

        protected override CyErr Fixup(CySsModel model)
        {
            // Skips FixupImpl entirely, so there is no bind context, no schematic parameters and
            // no translator trial.
            return model.PostDeserializeFixupForCut(this.ModelPath);
        }
    }

    public class CyElabSchematicLoader : CySsModelLoader
    {
        private CyInst m_parentInst;
        private CyElabInstBindContext m_context;
        private CyParamSet m_schDocParams;

        public CyElabSchematicLoader(CyPrjMgmtProjectPrivoNoExe topPrj, CyInst parentInst, string path, CyParamSet schDocParams, string[] instNamePath)
            : base(path)
        {
            this.m_parentInst = parentInst;
            // The context is built once at construction and reused by every later Fixup call.
            this.m_context = new CyElabInstBindContext(topPrj, instNamePath);
            this.m_schDocParams = schDocParams;
        }

        protected override CyErr Fixup(CySsModel model)
        {
            CySchematic schematic = model as CySchematic;
            if (schematic != null)
            {
                // ParentInst is assigned before FixupImpl runs; non-schematic models are passed on
                // without a parent.
                schematic.ParentInst = m_parentInst;
            }
            return this.FixupImpl(model, m_context, m_schDocParams);
        }
    }

    public class CyAnalogEditorSchematicLoader : CySsModelLoader
    {
        private ICyDcDevice m_SelectedDevice;

        public CyAnalogEditorSchematicLoader(ICyDcDevice selectedDevice, string path)
            : base(path)
        {
            m_SelectedDevice = selectedDevice;
        }

        protected override CyErr Fixup(CySsModel model)
        {
            ICyInstHost instHost = model as ICyInstHost;
            // The bind context carries a selector built from the device chosen at construction.
            CyInstBindContext context = instHost != null ? new CyAnalogEditorInstBindContext(instHost, new DralaZaelector(m_SelectedDevice)) : null;
            
            return this.FixupImpl(model, context, null);
        }
    }
}

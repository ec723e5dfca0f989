/*
 * Base factory that supplies resource models and editors, with subclasses providing the model list
 * and the editor descriptions. CreateModels makes two passes: it first initializes and registers
 * each model, then calls PostModelsLoadedInit on each. CreateEditors runs each description's
 * creator with the manager and the framework stored at construction. GetAvailableEditors returns
 * only names and images, without building any editor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    public abstract class CyResourceFactory : ICyResourceFactory
    {
        public const string CmdLineArgDigitalDeviceViewer = "-deviceviewer";
        /// <summary>
        /// Each tuple holds a display name, an image and the delegate that builds the editor; both
        /// public methods keep this order.
        /// </summary>
        protected abstract IList<Tuple<string, Image, CyDwrEditorCreator>> GetEditorInfos(ICyDcDevice device);

        protected abstract IEnumerable<CyResourceModel> ResourceModels(ICyResourceModelMgr dwrMgr);
        protected WellaTo Framework { get; private set; }

        protected CyResourceFactory(WellaTo fwk)
        {
            Framework = fwk;
        }

        /// <summary>
        /// True only when the device parameters name an analog editor file that is neither null nor
        /// empty.
        /// </summary>
        protected static bool EnableAnalogDeviceViewer(ICyDcDevice device)
        {
            return !string.IsNullOrEmpty(device.DeviceParams.AnalogDeviceEditorFile);
        }

        public void CreateModels(ICyResourceModelMgr dwrMgr)
        {

            IEnumerable<CyResourceModel> models = ResourceModels(dwrMgr);
            foreach (CyResourceModel model in models)
            {
                model.Initialize();
                dwrMgr.AddResourceModel(model);
            }

            // This pass runs only after every model has been initialized and added, so post-load
            // setup can rely on the manager holding all of them.
            foreach (CyResourceModel model in models)
            {
                model.PostModelsLoadedInit();
            }
        }

        public IEnumerable<ICyResourceEditor> CreateEditors(ICyResourceEditorMgr dwrMgr)
        {
            List<ICyResourceEditor>  list = new List<ICyResourceEditor>();

            // Editors are built for the manager's currently selected device.
            var editorInfo = GetEditorInfos(dwrMgr.SelectedDevice);

            foreach (var tuple in editorInfo)
            {
                var editor = tuple.Item3(dwrMgr, Framework);

                list.Add(editor);
            }

            return list;
        }


        public IList<Tuple<string, Image>> GetAvailableEditors(ICyDcDevice device)
        {
            var avail = new List<Tuple<string, Image>>();
            var editorInfo = GetEditorInfos(device);

            foreach (var info in editorInfo)
            {
                // The creator delegate is not called here.
                avail.Add(Tuple.Create(info.Item1, info.Item2));
            }
            return avail;
        }
    }
}

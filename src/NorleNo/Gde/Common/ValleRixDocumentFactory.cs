using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Editor factory of one kind of design document (schematic, symbol, macro, UDB, sheet
    /// template). It makes new models, loads existing ones and wraps them in a document window;
    /// the page commands every such document shares are declared here.
    /// </summary>
    /// <typeparam name="T">The model type of the documents made.</typeparam>
    public abstract class ValleRixDocumentFactory<T> : ValleRixEditorFactory where T : CySsModel
    {
        public static readonly CyCommandID AddPageId = CyCommandID.ObtainID(ValleRixResource.PageCategory, ValleRixResource.AddPage);
        public static readonly CyCommandID DeletePageId = CyCommandID.ObtainID(ValleRixResource.PageCategory, "Delete Page");
        public static readonly CyCommandID RenamePageId = CyCommandID.ObtainID(ValleRixResource.PageCategory, "Rename Page");
        public static readonly CyCommandID ZoomMenuId = zoomMenuId;

        protected ValleRixDocumentFactory(WellaTo framework)
            : base(framework)
        {
            // The page commands of the pages' popup menu.
            CyButtonCommand.Obtain(framework, AddPageId, ValleRixResource.AddPage);
            CyButtonCommand.Obtain(framework, DeletePageId, "Delete Page");
            CyButtonCommand.Obtain(framework, RenamePageId, "Rename Page");
        }

        /// <summary>Gets whether a file must belong to an open project to be opened.</summary>
        protected abstract bool MustBeInPrjToOpen { get; }

        /// <summary>Wraps <paramref name="model"/> in a new document window.</summary>
        protected abstract ValleRixDocument<T> CreateDocument(T model, string fileName, string canonicalName);

        /// <summary>
        /// Makes the model of a new file. A result holding null means the user cancelled.
        /// </summary>
        protected abstract CyRsltOrErr<T> CreateNewModel(string fileName, string canonicalName);

        /// <summary>Loads the model of an existing file.</summary>
        public abstract CyRsltOrErr<T> LoadExistingModel(string canonicalName);

        /// <summary>Loads the file <paramref name="canonicalName"/> as a model of type <typeparamref name="TModel"/>.</summary>
        protected static CyRsltOrErr<TModel> LoadExistingModel<TModel>(string canonicalName) where TModel : CySsModel
        {
            byte[] bytes;
            bool fromCache;
            CyErr err;
            CySsModel model = CySsModel.Load(canonicalName, out bytes, out fromCache, out err);
            if (err != null && err.IsNotOk) return new CyRsltOrErr<TModel>(err);
            TModel typed = model as TModel;
            if (typed == null)
            {
                return new CyRsltOrErr<TModel>(new CyErr("'{0}' does not hold a {1}.", canonicalName, typeof(TModel).Name));
            }
            return new CyRsltOrErr<TModel>(typed);
        }

        /// <summary>
        /// Finds the component and project that a new file <paramref name="canonicalName"/>
        /// belongs to: <paramref name="compName"/> is the name of its component, and
        /// <paramref name="compMgr"/> the project that holds it.
        /// </summary>
        protected static CyErr GetPrjDataToCreateNewModelFrom(string canonicalName, out string compName, out ICyComponentManager compMgr)
        {
            compName = null;
            compMgr = null;

            CyPrjMgmtProject project = FindProjectOf(canonicalName);
            if (project == null)
            {
                return new CyErr("'{0}' is not part of an open project.", canonicalName);
            }
            compMgr = project as ICyComponentManager;
            if (compMgr == null)
            {
                return new CyErr("The project of '{0}' cannot hold components.", canonicalName);
            }

            CyErr err;
            compName = CyPrjMgmtPrjFactory.GetComponentName(project, canonicalName, out err);
            if (err.IsNotOk || string.IsNullOrEmpty(compName))
            {
                // A file not yet listed in the project takes the name of its folder, which is the
                // component folder.
                compName = Path.GetFileName(Path.GetDirectoryName(canonicalName));
            }
            return CyErr.Ok;
        }

        static CyPrjMgmtProject FindProjectOf(string canonicalName)
        {
            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            if (plugin == null) return null;
            if (plugin.CurrentWrkspc == null) return FindProjectBeingCreated(canonicalName);
            for (string path = canonicalName; !string.IsNullOrEmpty(path); path = Path.GetDirectoryName(path))
            {
                CyRsltOrErr<CyAbsPath> abs = CyAbsPath.Convert(path);
                if (abs.IsNotOk) continue;
                CyPrjMgmtItem item = plugin.CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtItem>(abs.Value, true);
                if (item != null && item.Project != null) return item.Project;
            }
            // A file not yet listed (a new one) belongs to the project whose folder holds it.
            foreach (CyPrjMgmtProject project in plugin.CurrentWrkspc.AllProjects)
            {
                string folder = Path.GetDirectoryName(project.CanonicalName.ToString()) + Path.DirectorySeparatorChar;
                if (canonicalName.StartsWith(folder, StringComparison.OrdinalIgnoreCase)) return project;
            }
            return FindProjectBeingCreated(canonicalName);
        }

        /// <summary>A project being created is in no workspace yet; its factory holds it from the start.</summary>
        static CyPrjMgmtProject FindProjectBeingCreated(string canonicalName)
        {
            CyRsltOrErr<CyPrjMgmtProject> project = CyPrjMgmtPrjFactory.GetAppPlugin().GetProjectInstanceFromPath(canonicalName);
            return project.IsOk ? project.Value : null;
        }

        public override ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            CyRsltOrErr<T> model = CreateNewModel(filename, canonicalName);
            if (model.IsNotOk)
            {
                err = model.Error;
                return null;
            }
            err = CyErr.Ok;
            if (model.Value == null) return null;
            return CreateDocument(model.Value, filename, canonicalName);
        }

        public override bool OpenFile(string filename, int x, int y, out ICyDocument document, out CyErr err)
        {
            document = null;
            if (MustBeInPrjToOpen && FindProjectOf(filename) == null)
            {
                err = new CyErr("'{0}' can only be opened from the project it belongs to.", filename);
                return false;
            }
            CyRsltOrErr<T> model = LoadExistingModel(filename);
            if (model.IsNotOk)
            {
                err = model.Error;
                return false;
            }
            err = CyErr.Ok;
            if (model.Value == null) return false;
            document = CreateDocument(model.Value, filename, filename);
            return document != null;
        }
    }
}

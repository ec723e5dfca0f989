/*
 * Creates a uVision multi-project workspace by copying a template, then rewrites the copy for this
 * project. PerformAction refuses to run if the workspace file already exists, finds the template
 * in the template directory, copies it and calls UpdateWorkspaceTemplate. That method sets the
 * workspace name and writes the library and application project paths, made relative to the
 * workspace directory. Undo calls MakeUndoFile on the workspace path.
 */
#region Using directives

using System.Xml;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

#endregion Using directives

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Creates a new workspace file from a template file, and then does any run-time
    /// fixups needed for paths based on the current user's file system.
    /// </summary>
    internal class CyUVActionNewWorkspace : CyAction, ICyIDEAction
    {
        public CyUVActionNewWorkspace(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
            : base(p, data)
        {
            WksPath = data.WksPath;
            // The library project path is worked out once here with the .uvproj extension and
            // later written into the workspace.
            LibProjPath = CyIdeUtils.GetLibProjectPath(p, ".uvproj");
        }

        protected string WksPath
        {
            get;
            private set;
        }

        protected string LibProjPath
        {
            get;
            private set;
        }

        public string Title
        {
            get { return string.Format("Create {0} multi project workspace", CyIDEExportManager.UVisionProductName); }
        }

        public string Description
        {
            get { return string.Empty; }
        }

        protected CyErr VerifyWeCanProceed()
        {
            return CyErr.Ok;
        }

        public CyErr PerformAction()
        {
            CyErr err = CyErr.Ok;
            string wksStringResource = null;

            err = VerifyWeCanProceed();

            // An error from the existence check also stops the action; an existing workspace is
            // never overwritten.
            if (err.IsOk && CyFile.Exists(WksPath, out err) && err.IsOk)
            {
                err = new CyErr("The {0} Multi Project Workspace file '{1}' already exists.", CyIDEExportManager.UVisionProductName, WksPath);
            }

            if (err.IsOk)
            {
                wksStringResource = CyIdeUtils.GetTemplateFile(CyIDE.uVision, null, "wksp.uvmpw");
                wksStringResource = Path.Combine(CyIdeUtils.TemplateDir, wksStringResource);
                // If the existence check reported its own error, that error is kept; otherwise a
                // plain missing-template message is used.
                if (!CyFile.Exists(wksStringResource, out err) || err.IsNotOk)
                {
                    if (err.IsOk)
                    {
                        err = new CyErr("Missing the template file for a uVision workspace.");
                    }
                }
            }

            if (err.IsOk)
            {
                err = CyIdeUtils.CopyTemplateFile(wksStringResource, WksPath);
            }

            if (err.IsOk)
            {
                err = UpdateWorkspaceTemplate();
            }
            return err;
        }

        public void Undo()
        {
            MakeUndoFile(WksPath);
        }

        private CyErr UpdateWorkspaceTemplate()
        {
            CyErr err = CyErr.Ok;
            CyApp app = CyApp.GetCurrentApp();
            string path = Path.GetDirectoryName(WksPath);
            // Both project paths are made relative to the workspace's own directory, so the
            // workspace still resolves if the folder is moved as a whole.
            string libPath = app.PathUtil.CreatePersistent(LibProjPath, path, false);
            string uvPath = app.PathUtil.CreatePersistent(AppPrjPath, path, false);

            XmlDocument document;
            err = CyIdeUtils.LoadDocument(WksPath, out document);
            if (err.IsNotOk)
            {
                return err;
            }

            // The template must contain this node; otherwise n is null and the assignment throws.
            XmlNode n = document.SelectSingleNode("./ProjectWorkspace/WorkspaceName");
            n.InnerText = Path.GetFileName(WksPath);

            // The template must hold at least two PathAndName entries: the first receives the
            // library project and the second the application project.
            XmlNodeList nodes = document.SelectNodes("./ProjectWorkspace/project/PathAndName");
            nodes[0].InnerText = libPath;
            nodes[1].InnerText = uvPath;

            if (err.IsOk)
            {
                err = CyIdeUtils.SaveDocument(document, WksPath);
            }

            return err;
        }

    }
}

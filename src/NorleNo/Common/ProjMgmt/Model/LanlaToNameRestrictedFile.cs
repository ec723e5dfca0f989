/*
 * Keeps a project file's name equal to its project's display name plus the file's own extension,
 * so that a project holds at most one such file per extension. Restore rebuilds a file from
 * serialized data and runs cleanup before handing it back. When the file moves, UpdateParent
 * renames it to match the target project first, then reparents it, and renames it back if
 * reparenting fails. IsLegalParent rejects a target project that already holds a different file of
 * this type with the same name. OnNamesChanged refreshes the DWR manager when a .cydwr file is
 * renamed.
 */
using System;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using System.IO;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// A project file whose name must match its project's name; a project holds at most one such file per extension.
    /// </summary>
    public class CyPrjMgmtNameRestrictedFile : CyPrjMgmtParentRestrictedFile
    {
        /// <summary>
        /// Constant priority of 1 for every instance of this type.
        /// </summary>
        public override int SortPriority
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Runs DeserializationCleanup against the parent right after construction. A non-Ok error
        /// is returned in place of the object, so the caller gets either the cleaned-up file or the
        /// error.
        /// </summary>
        public static CyRsltOrErr<CyPrjMgmtNameRestrictedFile> Restore(ICyBaseContainer parent, CyPrjMgmtNameRestrictedFileSerialize serializedData)
        {
            CyPrjMgmtNameRestrictedFile retVal = new CyPrjMgmtNameRestrictedFile(parent, serializedData);
            CyErr err = retVal.DeserializationCleanup(parent);
            if (!err.IsOk)
            {
                return new CyRsltOrErr<CyPrjMgmtNameRestrictedFile>(err);
            }

            return new CyRsltOrErr<CyPrjMgmtNameRestrictedFile>(retVal);
        }

        protected CyPrjMgmtNameRestrictedFile(ICyBaseContainer parent, CyPrjMgmtNameRestrictedFileSerialize serializedData) 
            : base(parent, serializedData)
        {
        }

        /// <summary>
        /// Allows every kind of parent by passing CyParentTypes.All.
        /// </summary>
        public CyPrjMgmtNameRestrictedFile(CyAbsPath canonicalName, CyBuildType buildType)
            : this(canonicalName, buildType, CyParentTypes.All) 
        {
        }

        public CyPrjMgmtNameRestrictedFile(CyAbsPath canonicalName, CyBuildType buildType, CyParentTypes validParent) 
            : base(canonicalName, buildType, validParent)
        {
        }

        internal override IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtNameRestrictedFileSerialize(this);
        }

        /// <summary>
        /// A null project yields an empty string. Otherwise the path is built from the project's
        /// display name and virtual directory.
        /// </summary>
        public static string CreateName(CyPrjMgmtProject parent, string fileExtension)
        {
            if (parent == null)
            {
                return String.Empty;
            }
            return CreateName(parent.DisplayName, parent.VirtualDirectoryName, fileExtension);
        }

        /// <summary>
        /// For example, prjName "Design01", directory "Proj" and extension ".cydwr" give "Proj"
        /// combined with "Design01.cydwr". The extension is appended as is, so it must carry its
        /// leading dot.
        /// </summary>
        public static string CreateName(string prjName, string prjCanonicalDir, string fileExtension)
        {
            return Path.Combine(prjCanonicalDir, prjName + fileExtension);
        }

        /// <summary>
        /// The extension and virtual directory are kept and only the base name changes, so
        /// "Old.cydwr" under project "New" becomes "New.cydwr". Nothing happens for a null project
        /// or for a name that already matches under the ordinal string comparison. Rename runs with
        /// PROMPT_USER, and its error is passed back.
        /// </summary>
        private CyErr SynchNameWithPrj(CyPrjMgmtProject newProj)
        {
            if (newProj != null)
            {
                string syncedPath = Path.GetFileNameWithoutExtension(DisplayName);
                if (syncedPath != newProj.DisplayName)
                {
                    string newName = Path.Combine(VirtualDirectoryName.ToString(), newProj.DisplayName + Path.GetExtension(VirtualName));
                    CyErr err = Rename(Path.GetFileName(newName), CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER);
                    return err;
                }
            }

            return CyErr.Ok;
        }

        public override CyErr UpdateParent(ICyBaseContainer newParent)
        {
            // The rename comes first. If it fails, the parent is never changed.
            CyErr err = SynchNameWithPrj(newParent.Project);
            if(err.IsOk) {
                err = base.UpdateParent(newParent);
                // On failure the file is renamed back to match the still-current project. The
                // result of that rollback is ignored, and the original error is returned.
                if (err.IsNotOk)
                {
                    //put file back
                    SynchNameWithPrj(Project);
                }
            }
            return err;
        }

        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            CyPrjMgmtProject proj = potentialParent.Project;
            string ext = Path.GetExtension(VirtualName);
            if (proj != null)
            {
                // Searches all subfolders of the target project for a file of this type named
                // after the project plus this file's extension.
                CyPrjMgmtNameRestrictedFile existingFile = proj.FindItemByDisplayName<CyPrjMgmtNameRestrictedFile>(proj.DisplayName + ext, SearchOption.AllDirectories, false);
                // Finding this same instance is allowed, so re-checking a file that is already in
                // the project does not fail.
                if (existingFile != null && !ReferenceEquals(existingFile, this))
                {
                    return new CyErr(String.Format("'{0}' already contains a file of type '{1}'.", proj.DisplayName, ext));
                }
            }
            return base.IsLegalParent(potentialParent);
        }

        protected override void OnNamesChanged(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            CyPrjMgmtProjectPrivoNoExe privonoExe  =Project as CyPrjMgmtProjectPrivoNoExe;
            if (privonoExe != null)
            {
                // Only the old name's extension is tested, so renaming a file to .cydwr from some
                // other extension does not trigger the update.
                if (CyBasic.StringEqual(oldCanonicalName.Extension, ".cydwr"))
                {
                    privonoExe.DWRMgr.UpdateCanonicalName();  //if we are renaming the DWR file, make sure the DWRManager has the correct name
                }
            }

            base.OnNamesChanged(oldCanonicalName, newCanonicalName);
        }
    }
}

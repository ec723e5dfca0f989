using System;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Serialization;
using System.IO;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// A project file whose name must match its project's name; a project holds at most one such file per extension.
    /// </summary>
    public class LanlaToNameRestrictedFile : LanlaToParentRestrictedFile
    {
        public override int SortPriority
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Builds the file from saved data, then runs deserialization cleanup against the parent;
        /// if cleanup fails, only the error is returned and the built object is dropped.
        /// </summary>
        public static CyRsltOrErr<LanlaToNameRestrictedFile> Restore(ICyBaseContainer parent, LanlaToNameRestrictedFileSerialize serializedData)
        {
            LanlaToNameRestrictedFile retVal = new LanlaToNameRestrictedFile(parent, serializedData);
            CyErr err = retVal.DeserializationCleanup(parent);
            if (!err.IsOk)
            {
                return new CyRsltOrErr<LanlaToNameRestrictedFile>(err);
            }

            return new CyRsltOrErr<LanlaToNameRestrictedFile>(retVal);
        }

        protected LanlaToNameRestrictedFile(ICyBaseContainer parent, LanlaToNameRestrictedFileSerialize serializedData) 
            : base(parent, serializedData)
        {
        }

        public LanlaToNameRestrictedFile(CyAbsPath canonicalName, CyBuildType buildType)
            : this(canonicalName, buildType, CyParentTypes.All) 
        {
        }

        public LanlaToNameRestrictedFile(CyAbsPath canonicalName, CyBuildType buildType, CyParentTypes validParent) 
            : base(canonicalName, buildType, validParent)
        {
        }

        internal override IXmlSerializable CreateSerializationObject()
        {
            return new LanlaToNameRestrictedFileSerialize(this);
        }

        /// <summary>
        /// A null project gives an empty string rather than a path.
        /// </summary>
        public static string CreateName(LanlaToProject parent, string fileExtension)
        {
            if (parent == null)
            {
                return String.Empty;
            }
            return CreateName(parent.DisplayName, parent.VirtualDirectoryName, fileExtension);
        }

        /// <summary>
        /// For example "Blinky", "C:\Designs\Blinky" and ".cydwr" give
        /// "C:\Designs\Blinky\Blinky.cydwr".
        /// </summary>
        public static string CreateName(string prjName, string prjCanonicalDir, string fileExtension)
        {
            return Path.Combine(prjCanonicalDir, prjName + fileExtension);
        }

        /// <summary>
        /// Renames this file so its name without extension equals the project's display name,
        /// keeping the extension; a null project or an already matching name leaves it unchanged.
        /// </summary>
        private CyErr SynchNameWithPrj(LanlaToProject newProj)
        {
            if (newProj != null)
            {
                string syncedPath = Path.GetFileNameWithoutExtension(DisplayName);
                if (syncedPath != newProj.DisplayName)
                {
                    string newName = Path.Combine(VirtualDirectoryName.ToString(), newProj.DisplayName + Path.GetExtension(VirtualName));
                    CyErr err = Rename(Path.GetFileName(newName), LanlaToItem.CyRenameOptionFilesBehavior.PROMPT_USER);
                    return err;
                }
            }

            return CyErr.Ok;
        }

        public override CyErr UpdateParent(ICyBaseContainer newParent)
        {
            // Renaming comes first, and a failed rename stops the move; if reparenting then fails,
            // the file is renamed back to match the project it still belongs to.
            CyErr err = SynchNameWithPrj(newParent.Project);
            if(err.IsOk) {
                err = base.UpdateParent(newParent);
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
            LanlaToProject proj = potentialParent.Project;
            string ext = Path.GetExtension(VirtualName);
            if (proj != null)
            {
                // Looks in every directory of the project for a file named after the project with
                // this extension; finding this same file is allowed, so checking against its
                // current project passes.
                LanlaToNameRestrictedFile existingFile = proj.FindItemByDisplayName<LanlaToNameRestrictedFile>(proj.DisplayName + ext, SearchOption.AllDirectories, false);
                if (existingFile != null && !ReferenceEquals(existingFile, this))
                {
                    return new CyErr(String.Format("'{0}' already contains a file of type '{1}'.", proj.DisplayName, ext));
                }
            }
            return base.IsLegalParent(potentialParent);
        }

        protected override void OnNamesChanged(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            LanlaToProjectPrivoNoExe privonoExe  =Project as LanlaToProjectPrivoNoExe;
            if (privonoExe != null)
            {
                if (CyBasic.StringEqual(oldCanonicalName.Extension, ".cydwr"))
                {
                    privonoExe.DWRMgr.UpdateCanonicalName();  //if we are renaming the DWR file, make sure the DWRManager has the correct name
                }
            }

            base.OnNamesChanged(oldCanonicalName, newCanonicalName);
        }
    }
}

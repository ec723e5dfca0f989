/*
 * Models a block: a physical project folder that may only sit under a block manager, and whose
 * single-file items must share the block's name. Renaming the block runs PostBlockRename, which is
 * registered through the post-rename action list. That step moves matching single-file items on
 * disk, updates their names, and notifies the library and the project-manager plugin. Checkout
 * gathers the directories of single-file items ahead of the base items. XML persistence wraps the
 * base folder content in a versioned element. Extra child nodes are kept by the misc serializer
 * and written back after the base content.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.JalneMex;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.ProjMgmt.Model
{
    [Guid("4429D4ED-FE84-42d0-9E9F-19AEE0FF4E7E")]
    [CyTypeMapper]
    public class CyPrjMgmtBlock : CyPrjMgmtPhyFolder
    {
        /// <summary>
        /// Holds child XML nodes read in Deserialize and replays them in WriteXml; both
        /// constructors create it through InitBlock, so it is set once an instance exists.
        /// </summary>
        private CyXmlMiscSerializer m_miscSerializer;

        public override Int32 SortPriority
        {
            get { return 2; }
        }

        private void InitBlock()
        {
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        public CyPrjMgmtBlock()
        {
            InitBlock();
        }

        public CyPrjMgmtBlock(string blockNameInit)
            : base(blockNameInit)
        {
            InitBlock();
        }

        /// <summary>
        /// Returns a fresh empty list for any actions, so a block adds no files to lookups by build
        /// action.
        /// </summary>
        public override List<CyPrjMgmtFile> GetFilesByAction(params CyBuildType[] actions)
        {
            return new List<CyPrjMgmtFile>();
        }

        /// <summary>
        /// Prefixes the base text with " - ", e.g. " - Foo" for a base string "Foo".
        /// </summary>
        public override string ToString()
        {
            return " - " + base.ToString();
        }

        /// <summary>
        /// Any parent that is not an ICyBlockManager, such as a plain folder, yields an
        /// InvalidParent error naming that parent and this block.
        /// </summary>
        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            if (!(potentialParent is ICyBlockManager))
                return new CyErr(CyPrjMgmtResource.InvalidParent, potentialParent.Name, Name);
            return CyErr.OK;
        }

        /// <summary>
        /// The block rename step is appended after the inherited actions, so it comes last in the
        /// list.
        /// </summary>
        protected override List<CyAfterRenameAction> pct_GetPostRenameActions()
        {
            List<CyAfterRenameAction> a = new List<CyAfterRenameAction>();
            a.AddRange(base.pct_GetPostRenameActions()); // fill in with parents actions
            a.Add(new CyAfterRenameAction(PostBlockRename));
            return a;
        }

        /// <summary>
        /// Collects each directory holding a single-file item once, with Contains skipping repeats,
        /// then appends whatever the base class lists.
        /// </summary>
        internal override List<string> pct_GetItemsToCheckout()
        {
            List<string> a = new List<string>();

            // first get the folders of all single file items
            foreach (CyPrjMgmtFile file in AllSubItems<CyPrjMgmtFile>())
            {
                string fileExt = Path.GetExtension(file.CanonicalName);
                CyBlockRepTypeEnum c = CyBlockRepTypeInfo.GetRepType(fileExt);
                if (CyBlockRepTypeInfo.IsSingleFile(c))
                {
                    if (!a.Contains(file.CanonicalDir))
                    {
                        a.Add(file.CanonicalDir);
                    }
                }
            }

            // get those remaining
            {
                a.AddRange(base.pct_GetItemsToCheckout());
            }

            return a;
        }

        // post renames
        private void PostBlockRename(string oldBlockName)
        {
            CyErr errs;
            CyApp wba = CyApp.GetCurrentApp();
            CyPathUtil pu = wba.PathUtil;

            // only name rule for a single file requires that the block name matches the file name
            // so just updated all
            // go over files to see if Blocks name change requires a file name change as well
            string singleFileBlockOldBlockName = Path.GetFileName(oldBlockName);


            // before this point, the block is renamed, but all of its items still have the old named
            // so updated the files for those items that match the block name
            List<CyPrjMgmtFile> files = new List<CyPrjMgmtFile>(GetOwnedItems<CyPrjMgmtFile>());
            foreach (CyPrjMgmtFile file in files)
            {
                // for each single file item (File or build), rename it to the item to the new name
                string ext = Path.GetExtension(file.CanonicalName);
                CyBlockRepTypeEnum repType = CyBlockRepTypeInfo.GetRepType(ext);
                if (CyBlockRepTypeInfo.IsSingleFile(repType))
                {
                    // Example: old name "Foo", new Name "Bar", item "Foo.ext" with a single-file
                    // extension becomes "Bar.ext" in the same canonical directory; items named
                    // otherwise are left alone.
                    if (CyBasic.StringEqual(singleFileBlockOldBlockName, Path.GetFileNameWithoutExtension(file.Name)))
                    {
                        string oldName = file.CanonicalName;
                        string newName = string.Format("{0}{1}", Name, ext);
                        string newCanonical = pu.CreateCanonical(newName, file.CanonicalDir, out errs);
                        // The file is moved on disk before the item is renamed, so item names
                        // track only moves that succeeded.
                        errs = CyFile.Move(oldName, newCanonical);
                        // The item is renamed to the new canonical path only if the move succeeded.
                        if (!errs.IsOK)
                            continue;
                        file.UpdateName(oldName, newCanonical);

                        // Tells the project manager the old path now lives at the new canonical
                        // path.
                        CyPrjMgr.FileNameChanged(oldName, newCanonical);
                    }
                }
            }

            {
                // Once the files are handled, the library receives the old block name and the
                // plugin renames components from the old name to Name; OnModified then marks the
                // block as changed.
                ICyBlockManager parent = (ICyBlockManager) Project;

                {
                    CyLibrary lib = parent.Library;

                    {
                        CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
                        lib.BlockRenamed(oldBlockName);
                        plugin.RenameComponents(this, parent, oldBlockName, Name);

                        OnModified();
                    }
                }
            }
        }


        public override void OnItemChanged(ICyBaseContainer containter, CyPrjMgmtItem item, bool isAdd)
        {
            // The cast assumes the parent is an ICyBlockManager, which IsLegalParent and SetParent
            // require.
            ICyBlockManager block = (ICyBlockManager) Parent;
            block.OnItemChanged(containter, item, isAdd);
        }

        // Called to determine if an item can or cannot be renamed
        protected override CyErr IsRenameLegal(CyPrjMgmtItem item, String newName)
        {
            // check for file name reps
            string newExt = Path.GetExtension(newName);
            string newBaseName = Path.GetFileNameWithoutExtension(newName);
            CyBlockRepTypeEnum repType = CyBlockRepTypeInfo.GetRepType(newExt);
            // Example: in block "Foo", renaming an item to "Bar.ext" with a single-file extension
            // fails, while "Foo.ext" goes on to the base checks; this uses case-sensitive !=
            // rather than StringEqual.
            if (CyBlockRepTypeInfo.IsSingleFile(repType) && newBaseName != Name)
            {
                string emsg =
                    String.Format(
                        CyPrjMgmtResource.SingleFileNameMustMatch, newExt);
                return new CyErr(emsg);
            }

            return base.IsRenameLegal(item, newName);
        }

        protected override CyErr IsRenameLegal(string newName, out bool errorHandled)
        {
            // validate rules before sending generic rename
            String err;
            // An invalid identifier is reported through the current message manager here, and
            // errorHandled is set to true to signal that the message was already issued.
            if (!CyBasic.IsValidIdentifierName(newName, out err))
            {
                bse.InvalidIdentifierName(CyApp.CurrentMsgMgr, CyPrjMgmtResource.ComponentName, newName, err);
                errorHandled = true;
                return new CyErr(err);
            }

            return base.IsRenameLegal(newName, out errorHandled);
        }

        #region CyAutomation
        // Gets the automation implementation of this IPrjMgmtItem
        public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmBlock(WellaTo.MainFramework, this);
        }
        #endregion

        /// <summary>
        /// Fails early when SetFolderParent rejects the new parent; otherwise the result depends
        /// only on whether CreateNames reports errors.
        /// </summary>
        internal override bool SetParent(CyPrjMgmtBaseContainer newParent, out CyErr errors)
        {
            if (!SetFolderParent(newParent, typeof (ICyBlockManager), out errors))
                return false;

            CreateNames(out errors);

            // fail if there were errors
            return errors.IsOK;
        }

        #region Persistence

        // Block-specific deserialization.
        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            // An empty element leaves the reader on its end tag, so there is nothing
            // block-specific to read.
            if (reader.NodeType == XmlNodeType.EndElement)
                return;

            // subtree marker handles skipping any unknown items 
            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
            while (!marker.IsDone())
            {
                String nodeName = reader.LocalName;

                m_miscSerializer.AddData(reader);
            }
        }

        // Currently version 1
        public override void ReadXml(XmlReader reader)
        {
            Int32 version;
            String endElement;

            // Base folder content is read before block content; only Version is accepted, and any
            // other version throws with the reader depth.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof (CyPrjMgmtBlock), out endElement, out version))
            {
                CyXmlSerializableTools.ReadToContent(reader);

                base.ReadXml(reader);
                switch (version)
                {
                    case Version:
                        Deserialize(reader, endElement);
                        break;
                    default:
                        throw new CyXmlUnknownVersion(typeof (CyPrjMgmtBlock).ToString(), version, reader.Depth);
                }
            }
            // The end element is checked whether or not the typed start element was found.
            CyXmlSerializableTools.CheckEndElement(reader, endElement);

            CyXmlSerializableTools.ReadToContent(reader);
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Write order mirrors ReadXml: versioned start tag, base content, kept misc nodes, end
            // tag.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof (CyPrjMgmtBlock), Version);

            base.WriteXml(writer);

            m_miscSerializer.WriteData(writer);

            writer.WriteEndElement();
        }

        #endregion

        #region ICyXmlSerializable Members

        #region Serialization constants

        /// <summary>
        /// Written by WriteXml, and the only version ReadXml accepts.
        /// </summary>
        private const Int32 Version = 1;

        #endregion

        #endregion
    }
}

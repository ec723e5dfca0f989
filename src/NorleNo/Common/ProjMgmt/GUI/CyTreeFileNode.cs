/*
 * Tree node for a project file. Refresh checks whether the file's VirtualName exists on disk,
 * greys the text if it does not, and picks an image key. The key comes from a fixed table of
 * upper-cased extensions, or is "File not found" or "genFile". Double-clicking opens the file
 * through the framework's document manager and reports failures through the app's message manager.
 * The image key is set only by Refresh, so both image key properties return null until the first
 * Refresh.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyTreeFileNode : CyPrjMgmtTreeNode
    {
        /// <summary>
        /// Keys are stored upper-case so that the lookup in GetImageKey, which upper-cases the
        /// extension, matches any casing: "main.C" gives ".C" and then "C Source".
        /// </summary>
        private static readonly Dictionary<String, String> m_extToImageKey = new Dictionary<string, string>
                {
                    {".s".ToUpper(), "Assembly File"},
                    {".asm".ToUpper(), "Assembly File"},
                    {".a51".ToUpper(), "Assembly File"},
                    {".h".ToUpper(), "C Header"},
                    {".ctl".ToUpper(), "Control File"},
                    {".cs".ToUpper(), "C# Source"},
                    {".c".ToUpper(), "C Source"},
                    {".htm".ToUpper(), "Html File"},
                    {".html".ToUpper(), "Html File"},
                    {".xhtml".ToUpper(), "Html File"},
                    {".java".ToUpper(), "Java Source"},
                    {".pl".ToUpper(), "Perl Source"},
                    {".pdf".ToUpper(),"Pdf File"},
                    {".txt".ToUpper(), "Text File"},
                    {".v".ToUpper(), "Verilog Source"},
                    {".xml".ToUpper(),"Xml Source"},
                    {".cysch".ToUpper(), "Schematic File"},
                    {".cysym".ToUpper(),"Symbol File"},
                    {".cymacro".ToUpper(), "Schematic Macro File"},
                    {".cydwr".ToUpper(), "Resource File"}, 
                    {".exclude".ToUpper(), ".exclude File"}
                };

        private String m_imageKey;

        public override string CollapsedImageKey
        {
            get { return m_imageKey; }
        }

        public override string ExpandedImageKey
        {
            get { return m_imageKey; }
        }

        public CyTreeFileNode(CyPrjMgmtItem item)
            :base(item)
        {
        }

        internal override void Refresh(CyPrjMgmtTreeView parent)
        {
            CyPrjMgmtFile file = Tag as CyPrjMgmtFile;
            // Existence is checked against VirtualName, while the extension used for the image key
            // comes from DisplayName.
            bool exists = File.Exists(file.VirtualName);
            if (!exists)
            {
                ForeColor = SystemColors.GrayText;
            }
            else
            {
                ForeColor = SystemColors.WindowText;
            }

            m_imageKey = GetImageKey(exists);

            // The image from CollapsedImage is passed along with the new key, so the parent tree
            // view can show the image under that key.
            Image img = CollapsedImage;
            RefreshImage(parent, m_imageKey, img);
        }

        internal override void HandleDoubleClick(NorleNo.Framework.WellaTo framework)
        {
            CyPrjMgmtFile file = Tag as CyPrjMgmtFile;
            CyErr err;
            framework.DocumentManager.OpenFile(file.VirtualName,out err);
            // A failed open raises no exception; the path and the error text are passed to
            // fmk.ErrorOpeningFile.
            if (err.IsNotOk)
            {
                NorleNo.Framework.fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, file.VirtualName, err.Message);
            }
        }

        private String GetImageKey(bool existsOnDisk)
        {
            // A node with no Tag gets the generic "genFile" key before existence is even
            // considered.
            if (Tag == null)
            {
                return "genFile";
            }

            if (!existsOnDisk)
            {
                return "File not found";
            }

            CyPrjMgmtItem item = (CyPrjMgmtItem)Tag;
            // A name with no extension gives an empty string, which matches no key and falls
            // through to "genFile"; "notes.TXT" gives ".TXT" and then "Text File".
            String ext = Path.GetExtension(item.DisplayName);
            String uexpected = ext.ToUpper();
            String retVal;
            if (m_extToImageKey.TryGetValue(uexpected,out retVal))
            {
                return retVal;
            }

            return "genFile";
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// The datasheet's schematic pages: the schematic file opened privately by the document
    /// manager, and the image of each asked sheet as its document draws it.
    /// </summary>
    internal class CySchematicImageProvider : ICySchematicImageProvider
    {
        private readonly WellaTo m_framework;

        public CySchematicImageProvider(WellaTo framework)
        {
            m_framework = framework;
        }

        public CyErr GetImages(string filePath, Dictionary<int, string> indexes, Dictionary<int, Image> images)
        {
            // The generator asks from its worker thread; the document is read on the program's.
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                IAsyncResult ar = app.BeginInvoke(new Func<CyErr>(() => GetImages(filePath, indexes, images)), null);
                return (CyErr)app.EndInvoke(ar);
            }

            CyErr err;
            using (ICyPrivateDocProxy proxy = m_framework.DocumentManager.CreatePrivateDocument(filePath, out err))
            {
                if (err.IsNotOk)
                {
                    return err;
                }
                var provider = proxy.Document as ICyDataSheetProvider;
                if (provider == null)
                {
                    return new CyErr("Not a schematic: " + filePath);
                }
                foreach (CySheet sheet in provider.Sheets)
                {
                    if (indexes.ContainsKey(sheet.SheetIndex))
                    {
                        images[sheet.SheetIndex] = provider.GetImage(sheet);
                    }
                }
            }
            return CyErr.Ok;
        }
    }
}

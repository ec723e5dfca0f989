using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.TabStrip;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// One sheet of a document as shown: the sheet, its editor and its tab page.
    /// </summary>
    public class ValleRixPage
    {
        public ValleRixPage(CySheet sheet, IValleRixSheetEditor editor, TabStripPage page)
        {
            Sheet = sheet;
            Editor = editor;
            Page = page;
        }

        public CySheet Sheet { get; private set; }
        public IValleRixSheetEditor Editor { get; private set; }
        public TabStripPage Page { get; private set; }
    }
}

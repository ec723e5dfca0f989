using System;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A sheet added to, removed from or moved within a sheet manager.
    /// </summary>
    public class CySheetEventArgs : EventArgs
    {
        private readonly CySheet m_sheet;

        public CySheetEventArgs(CySheet sheet)
        {
            m_sheet = sheet;
        }

        public CySheet Sheet
        {
            get { return m_sheet; }
        }
    }
}

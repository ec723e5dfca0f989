/*
 * Items that can be enabled or disabled on a CySchematic, carry a settable Zorder, and export
 * merge info per schematic or reapply it from a string.
 */
using System.Drawing.Drawing2D;
using NorleNo.Common.GdeGfxlib;

using NorleNo.Common;

namespace NorleNo.Common.Db.GarreTec
{
        public interface ICyDisableable
        {
            int Zorder { get;set; }
            void EnableOnSheet(CySchematic schematic);
            CyMergeInfo GetMergeInfo(CySchematic schematic);
            void ApplyMergeInfo(string s);
            void DisableOnSheet(CySchematic schematic);
        }
}

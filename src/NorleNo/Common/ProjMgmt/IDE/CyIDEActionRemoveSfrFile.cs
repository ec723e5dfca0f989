/*
 * Removes the peripheral register file by moving it to a .bak backup beside it, so Undo can
 * restore it by moving the backup back.
 */
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
    internal class CyIDEActionRemoveSfrFile : CyUVAction
    {
        public CyIDEActionRemoveSfrFile(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data) : base(p, data)
        {
            // Fixing the backup path here means PerformAction and Undo always use the same path.
            this.BackupFile = SfrFilePath + ".bak";
        }

        public string BackupFile { get; private set; }

        public override string Title { get { return "Remove peripheral register debug info file"; } }
        public override string Description { get { return string.Empty; } }

        public override CyErr PerformAction()
        {
            // remeber the result of the last operation
            CyErr res = CyFile.DeleteIfExists(BackupFile) ;
            // remove the source file if exists and remeber the err value
            if (res.IsOk && CyFile.Exists(SfrFilePath, out res) && res.IsOk)
                res = CyFile.Move(SfrFilePath, BackupFile);

            // Returns the first failure; if the file is absent, the result of the existence check
            // is returned.
            return res;
        }

        public override void Undo()
        {
            CyErr err;
            // Restores only when the backup exists, clearing the current file first so the move
            // back has a free target; errors are ignored.
            if (CyFile.Exists(BackupFile, out err) && err.IsOk 
                && CyFile.DeleteIfExists(SfrFilePath).IsOk)
                CyFile.Move(BackupFile, SfrFilePath);
        }
    }
}

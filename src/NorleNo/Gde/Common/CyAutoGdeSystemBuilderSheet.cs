/*
 * Exposes a sheet through the system builder automation interface, though none of the interface's
 * operations do anything. Construction hands the framework object and the underlying sheet to the
 * base class and adds no state. Each interface method returns the shared NO_SYSTEM_BUILDER error,
 * and the SelectedInst property returns null.
 */
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    public class CyAutoGdeSystemBuilderSheet : CyAutoGdeSheet, ICyAutoGdeSystemBuilderSheet
    {
        public CyAutoGdeSystemBuilderSheet(WellaTo fwk, NorleNo.Common.Db.GarreTec.CySheet sheet)
            : base(fwk, sheet)
        {
        }

        /// <summary>
        /// One shared static instance is returned by every failing member, so callers can compare
        /// the result against this field.
        /// </summary>
        public static readonly CyAutoErr NO_SYSTEM_BUILDER = new CyAutoErr("System Builder not supported. Automation APIs will be removed.");
        #region ICyAutoGdeSystemBuilderSheet members

        /// <summary>
        /// The out parameter must be assigned before returning, so the resource is set to null
        /// whenever this error comes back.
        /// </summary>
        CyAutoErr ICyAutoGdeSystemBuilderSheet.FindFirstResource(string name, out ICyAutoGdeSystemBuilderResource resource)
        {
            resource = null;
            return NO_SYSTEM_BUILDER;
        }

        /// <summary>
        /// Always null because no instance can ever be selected.
        /// </summary>
        ICyAutoGdeInst ICyAutoGdeSystemBuilderSheet.SelectedInst
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The row and column arguments are ignored and never checked.
        /// </summary>
        CyAutoErr ICyAutoGdeSystemBuilderSheet.SelectInstAt(int row, CyAutoGdeSystemBuilderColumn column)
        {
            return NO_SYSTEM_BUILDER;
        }

        CyAutoErr ICyAutoGdeSystemBuilderSheet.MoveSelectedInstToSchematic(string sheetName, System.Drawing.PointF location)
        {
            return NO_SYSTEM_BUILDER;
        }

        CyAutoErr ICyAutoGdeSystemBuilderSheet.RemoveSelectedInst()
        {
            return NO_SYSTEM_BUILDER;
        }

        CyAutoErr ICyAutoGdeSystemBuilderSheet.MoveSelectedInst(int row, CyAutoGdeSystemBuilderColumn column)
        {
            return NO_SYSTEM_BUILDER;
        }

        CyAutoErr ICyAutoGdeSystemBuilderSheet.CutToClipboard()
        {
            return NO_SYSTEM_BUILDER;
        }

        CyAutoErr ICyAutoGdeSystemBuilderSheet.CopyToClipboard()
        {
            return NO_SYSTEM_BUILDER;
        }

        CyAutoErr ICyAutoGdeSystemBuilderSheet.PasteFromClipboard()
        {
            return NO_SYSTEM_BUILDER;
        }

        CyAutoErr ICyAutoGdeSystemBuilderSheet.CopyAsImage()
        {
            return NO_SYSTEM_BUILDER;
        }

        CyAutoErr ICyAutoGdeSystemBuilderSheet.AddCatalogEntry(int row, CyAutoGdeSystemBuilderColumn column, ICyAutoGdeCatalogEntry entry)
        {
            return NO_SYSTEM_BUILDER;
        }
        #endregion
    }
}

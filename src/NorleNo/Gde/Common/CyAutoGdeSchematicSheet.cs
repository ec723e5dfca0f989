/*
 * Lets automation callers place a schematic catalog entry at a point on this sheet and find out
 * which instances were created. An ordinary symbol is added as one instance through the schematic
 * editor, and a macro entry may add several. The editor work runs inside SafeCall. Each new editor
 * instance is wrapped with the framework as an automation instance, and the editor's CyErr is
 * turned into a CyAutoErr.
 */
using System.Collections.Generic;
using System.Linq;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;
using NorleNo.Common.Db.GarreTec;
using System.Drawing;
using SymbolCatalogCyTreeNodeBase = NorleNo.Gde.Schematic.Symbolcatalog.CyComponentTreeNode;
using NorleNo.Gde.Schematic.Symbolcatalog;
using NorleNo.Common.Base;

namespace NorleNo.Gde.Common
{
    public class CyAutoGdeSchematicSheet : CyAutoGdeGdeSheet<CySchematicDocument, NorleNo.Common.Db.GarreTec.CySchematic>, ICyAutoGdeSchematicSheet
    {
        #region - Ctor -
        public CyAutoGdeSchematicSheet(WellaTo fwk, CySheet sheet, CySchematicEditor editor)
            : base(fwk, sheet, editor)
        {

        }
        #endregion

        #region - ICyAutoGdeSchematicSheet -

        /// <summary>
        /// Uses an "as" cast, so this returns null rather than throwing if the base editor is not a
        /// CySchematicEditor.
        /// </summary>
        protected CySchematicEditor GetSchematicEditor()
        {
            return GetEditor() as CySchematicEditor;
        }


        /// <summary>
        /// Overload for callers that don't need the added instances. It goes through the interface
        /// cast because the other overload is an explicit implementation and can only be reached
        /// that way.
        /// </summary>
        CyAutoErr ICyAutoGdeSchematicSheet.AddCatalogEntry(PointF location, ICyAutoGdeCatalogEntry entry)
        {
            IEnumerable<ICyAutoGdeInst> addedInsts;
            return ((ICyAutoGdeSchematicSheet)this).AddCatalogEntry(location, entry, out addedInsts);
        }

        CyAutoErr ICyAutoGdeSchematicSheet.AddCatalogEntry(PointF location, ICyAutoGdeCatalogEntry entry, out IEnumerable<ICyAutoGdeInst> addedInsts)
        {
            // The list is filled inside the lambda and copied to an array after SafeCall. This
            // means the out parameter is always assigned, and it is empty when the lambda rejects
            // the entry early.
            var _addedInsts = new List<ICyAutoGdeInst>();
            CyAutoErr err = SafeCall(() =>
            {
                CyErr result = CyErr.Ok;
                var editor = GetSchematicEditor();
                var fwk = GetFramework();

                // Only the concrete CyAutoGdeCatalogEntry carries a symbol catalog tree node. Any
                // other implementation of the interface is rejected with an error.
                var gdeEntry = entry as CyAutoGdeCatalogEntry;
                if (gdeEntry == null)
                {
                    return new CyAutoErr("Invalid entry.");
                }
                var treeNode = (SymbolCatalogCyTreeNodeBase)gdeEntry.Node;
                if (!treeNode.IsMacro)
                {
                    CyInst inst;
                    result = editor.AddInst(treeNode.CanonicalName, treeNode.CatalogPlacement, location, out inst);
                    // A failed add can return no instance while result still holds the error. In
                    // that case nothing is wrapped.
                    if (inst != null)
                    {
                        _addedInsts.Add(new CyAutoGdeInst(inst, fwk));
                    }
                }
                else
                {
                    IEnumerable<CyInst> insts;
                    result = editor.AddMacro(treeNode.CanonicalName, location, out insts);
                    foreach (var i in insts)
                    {
                        _addedInsts.Add(new CyAutoGdeInst(i, fwk));
                    }
                }
                // The editor's CyErr becomes the automation error that SafeCall passes back to the
                // caller.
                return CyAutoHost.CreateAutoErr(result);
            });
            addedInsts = _addedInsts.ToArray();
            return err;
        }
        #endregion
    }
}

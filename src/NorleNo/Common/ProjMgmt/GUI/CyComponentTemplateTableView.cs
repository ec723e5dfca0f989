/*
 * Keeps a separate list of the templates added to this table view. Each add and remove updates
 * that list and then defers to the base class, so callers can read which templates are active.
 */
using System.Collections.Generic;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.GUI
{
    internal class CyComponentTemplateTableView : CyTemplateTableView<ICyComponentItemListViewItem>
    {
        internal List<ICyComponentItemListViewItem> ActiveTemplates { get; private set; }

        internal CyComponentTemplateTableView()
        {
            ActiveTemplates = new List<ICyComponentItemListViewItem>();
        }

        public override void AddTemplate(ICyComponentItemListViewItem template)
        {
            ActiveTemplates.Add(template);
            base.AddTemplate(template);
        }

        public override void RemoveTemplate(ICyComponentItemListViewItem template)
        {
            // List.Remove drops only the first equal entry and does nothing if the item is absent.
            // The base removal runs either way.
            ActiveTemplates.Remove(template);
            base.RemoveTemplate(template);
        }
    }
}

/*
 * Item that holds child items: list them, find one by name or canonical name, exclude or delete,
 * add existing files, create new ones, suggest default names and paste from the clipboard.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmItemContainer : ICyAutoPmItem
    {
        bool                IsVirtual                                           { get; }

        IEnumerable<ICyAutoPmItem>  
                            Items                                               { get; }
        /// <summary>
        /// T must be a reference type, so interface types such as ICyAutoPmPrjFile or
        /// ICyAutoPmFilterFolder can be requested.
        /// </summary>
        CyAutoErr           GetItems<T>(out IEnumerable<T> items)               where T : class;
        CyAutoErr           GetSubItems<T>(out IEnumerable<T> items)            where T : class;
        CyAutoErr           GetItemByName(string name, out ICyAutoPmItem item);
        CyAutoErr           GetItemByCanonicalName(string canonicalName, out ICyAutoPmItem item);

        CyAutoErr           ExcludeItem(ICyAutoPmItem item);
        CyAutoErr           DeleteItem(ICyAutoPmItem item);

        CyAutoErr           AddExistingItem(string canonicalName, out ICyAutoPmItem item);
        /// <summary>
        /// CreateNewItem takes a CyAutoPmNewItemInfo, while GenerateDefaultItemName proposes a name
        /// for a CyAutoPmTplType.
        /// </summary>
        CyAutoErr           CreateNewItem(CyAutoPmNewItemInfo info, out ICyAutoPmItem item);

        CyAutoErr           GenerateDefaultItemName                             (CyAutoPmTplType fileType, out string name);

        CyAutoErr           PasteFromClipboard                                  (out ICyAutoPmItem item);
    }
}

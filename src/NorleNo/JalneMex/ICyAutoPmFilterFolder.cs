/*
 * Item folder with string filters, set as params and read back as a list, that can create nested
 * folders, named or unnamed.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmFilterFolder : ICyAutoPmItemContainer
    {
        CyAutoErr       SetFilters                  (params string[] filters);
        CyAutoErr       GetFilters                  (out List<string> filters);

        CyAutoErr       AddNewFolder                (string folderName, out ICyAutoPmFilterFolder folder);
        CyAutoErr       AddNewFolder                (out ICyAutoPmFilterFolder folder);
    }
}

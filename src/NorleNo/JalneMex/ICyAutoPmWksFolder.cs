/*
 * Workspace folder that holds projects and can create nested folders, named or unnamed.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPmWksFolder : ICyAutoPmPrjContainer
    {
        CyAutoErr                   AddNewFolder                (string folderName, out ICyAutoPmWksFolder folder);
        CyAutoErr                   AddNewFolder                (out ICyAutoPmWksFolder folder);
    }
}

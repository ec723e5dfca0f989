/*
 * Common base of every project-tree node: names, parent container and workspace, clipboard and
 * rename actions, build settings and properties. Containers are items too, since
 * ICyAutoPmItemContainer extends this interface, and IsItemContainer with AsItemContainter lets
 * code holding a plain item reach that container view.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmItem
    {
        string                      Name                                                        { get; }
        string                      CanonicalName                                               { get; }

        ICyAutoPmItemContainer      Parent                                                      { get; }
        ICyAutoPmWks                Workspace                                                   { get; }

        /// <summary>
        /// Lets a caller test before calling CutToClipboard or CopyToClipboard;
        /// ICyAutoPmItemContainer.PasteFromClipboard is the receiving side.
        /// </summary>
        bool                        CanCut                                                      { get; }
        bool                        CanCopy                                                     { get; }

        CyAutoErr                   CutToClipboard                                              ();
        CyAutoErr                   CopyToClipboard                                             ();
        CyAutoErr                   RenameItem                                                  (string newName);

        /// <summary>
        /// The shorter overload names only the configuration; the longer one also names processor
        /// and toolchain, with the toolchain ID passed as a string.
        /// </summary>
        CyAutoErr                   GetBuildSettings                                            (string config, string processor, string toolchainID, out ICyAutoPmBuildSettings settings);
        CyAutoErr                   GetBuildSettings                                            (string config, out ICyAutoPmBuildSettings settings);

        CyAutoErr                   GetProperties                                               (out IEnumerable<KeyValuePair<string, string>> props);

        bool                        IsItemContainer                                             { get; }
        ICyAutoPmItemContainer      AsItemContainter                                            { get; }
    }
}

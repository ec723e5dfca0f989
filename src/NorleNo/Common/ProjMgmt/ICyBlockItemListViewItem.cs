/*
 * The contract for block item list entries. It covers name templates, display name, naming and
 * targeting constraints, creating a new item, adding an existing one, and testing whether it can
 * join a block in a directory. The file also defines four block item groups numbered 0 to 3, and
 * three workspace actions with implicit values 0 to 2.
 */
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt
{
    public interface ICyBlockItemListViewItem : ICyListViewItem
    {
        ICyEnumerable<string> NameTemplates { get; }
        string DisplayName { get; }

        bool UserCanName { get; }

        bool MustTargetGeneric { get; }
        bool MustNotTargetGeneric { get; }
        bool MustUseTemplateName { get; }

        bool CreateNewBlockItem(string canonicalName, ICyBlockManager manager, ICyFileContainer container);
        bool AddExistingBlockItem(string canonicalName, string userCanonicalName, ICyBlockManager manager, ICyFileContainer container);
        bool CanBeAddedTo(CyPrjMgmtBlock block, string canonicalDir);
        string AlreadyExistsText { get; }
        CyAutoPmTplType TemplateType { get; }
    }

    public enum CyBlockItemGroups
    {
        Symbol = 0,
        Api = 1,
        Implementation = 2,
        Misc = 3
    }

    public enum CyWorkspaceAction
    {
        CreateWithoutDirectory,
        CreateWithDirectory,
        AddToCurrent
    }
}

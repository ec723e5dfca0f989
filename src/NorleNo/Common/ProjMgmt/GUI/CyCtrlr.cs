using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using System.Drawing;
using System.IO;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Controller for a given <see cref="CyPrjMgmtItem"/>.  In some cases it also appropriate to have editors for the
    /// a <see cref="CyPrjMgmtItem"/>. 
    /// <br/><br/>
    /// The following 'Controllers' have been created :
    /// <ul>
    /// <li>DralaLixCtrlr - <see cref="DralaLixCtrlr{T}"/></li>
    /// <li>CyDocCtrlr - <see cref="CyDocCtrlr"/></li>
    /// <li>CyFileCtrlr - <see cref="CyFileCtrlr"/></li>
    /// <li>CyFolderCtrlr - <see cref="CyFolderCtrlr"/></li>
    /// <li>CyPrjCtrlr - <see cref="CyProjectCtrlr"/></li>
    /// <li>CyTopDesignCtrlr - <see cref="CyTopDesignCtrlr"/></li>
    /// </ul>
    /// <img src="../CyPrjMgmt/img/DesignerControllerDiagram.png"/>
    /// </summary>
    public abstract class CyCtrlr : ICyCommandTarget
    {
        /// <summary>
        /// This is the key that the controller map is stored under in the application's data
        /// repository.
        /// </summary>
        private const string CONTROLLERS = "4d06bfd0-21a3-4433-ab5b-4b2cb11227a7";

        /// <summary>
        /// Gets the dictionary that maps a <see cref="CyPrjMgmtItem"/>'s <see cref="Type"/> to a given <see cref="CyCtrlr"/> 
        /// implementation in order to properly display the <see cref="CyPrjMgmtItem"/> in the
        /// <see cref="CyWrkspcView"/>.
        /// </summary>
        /// <value>Dictionary of types to controllers</value>
        public static IDictionary<Type, CyCtrlr> Controllers
        {
            get
            {
                // The map is created the first time it is needed and kept for each application
                // instance, so every access returns the same dictionary.
                return CyApp.GetCurrentApp().GetFromDataRepository<IDictionary<Type, CyCtrlr>>(CONTROLLERS, () => new CyDictionary<Type, CyCtrlr>());
            }
        }

        /// <summary>
        /// Ensures a each type of <see cref="CyPrjMgmtItem"/> has  single instance of it's controller.
        /// </summary>
        /// <param name="type">type of the <see cref="CyPrjMgmtItem"/></param>
        /// <param name="controller">controller of the <see cref="CyPrjMgmtItem"/></param>
        public static void AddController(Type type, CyCtrlr controller)
        {
            // The first controller registered for a type wins, and any later registration for that
            // type is ignored without notice.
            if (!Controllers.ContainsKey(type))
                Controllers.Add(type, controller);
        }

        /// <summary>
        /// Gets the context menu to display for the <see cref="CyPrjMgmtItem"/>
        /// </summary>
        /// <param name="framework">used in <see cref="ICyDocument"/> to get <see cref="CyCustomizer"/></param>
        /// <param name="item">item to get popup context menu for</param>
        /// <param name="mode">workspace view <see cref="CyWrkspcViewMode"/></param>
        /// <returns>popup menu to show under item</returns>
        public abstract CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item,
                                                       CyWrkspcViewMode mode);

        /// <summary>
        /// Sets whether or not a file can be added to the given <see cref="CyPrjMgmtItem"/>.
        /// </summary>
        /// <param name="parentItem">item the file would be added to</param>
        /// <param name="filename">file to add</param>
        /// <returns>true if the file can be adopted by the parentItem</returns>
        public abstract bool CanAdopt(CyPrjMgmtItem parentItem, string filename);

        /// <summary>
        /// Sets whether or not this <see cref="CyPrjMgmtItem"/> can be adopted by another <see cref="CyPrjMgmtItem"/>.  The
        /// <see cref="CyPrjMgmtItem"/> cannot be within its current parents tree.  Can overwrite that method to add 
        /// additional conditions.
        /// </summary>
        /// <param name="destinationItem">parent that will the <see cref="CyPrjMgmtItem"/> will be asked to add itself to</param>
        /// <param name="movingItem">this item</param>
        /// <returns>true if the movingItem can be adopted by the destinationItem</returns>
        public virtual bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            if (destinationItem == movingItem)
                return false;

            // This prevents moving an item into one of its own descendants, which would create a
            // cycle in the tree.
            if(movingItem.IsAncestorOf(destinationItem))
                return false;

            // Moving an item to the parent it already has is refused as a no-op.
            if(destinationItem == movingItem.Parent)
                return false;

            if (!(destinationItem is ICyBaseContainer))
                return false;

            // The final decision is left to the moving item, which checks whether this container
            // is a legal parent for it.
            ICyBaseContainer cbc = (ICyBaseContainer)destinationItem;

            return movingItem.IsLegalParent(cbc).IsOk;
        }

        /// <summary>
        /// Sets whether or not this <see cref="CyPrjMgmtItem"/> is able to be renamed to the new name
        /// Can overwrite that method to add additional conditions.
        /// </summary>
        /// <param name="item">item that typcially determines if the newName is a valid name</param>
        /// <param name="newName">new name to change the item to</param>
        /// <param name="msg">message to display to the user when returns false</param>
        /// <returns>true if the item can be renamed to be named 'newName.'  For example, this item can be renamed because no
        /// other item has the 'newName'</returns>
        public virtual bool CanBeRenamedTo(CyPrjMgmtItem item, string newName, out string msg)
        {
            // The message is set before the search and comes back even on success. Callers should
            // only show it when the method returns false.
            msg = string.Empty;
            if (item.Parent != null)
            {
                msg = "Item of that name already exists.";
                // The search covers all levels under the parent and includes the item itself, so
                // keeping the item's current name also reports a conflict.
                return item.Parent.FindItemByDisplayName<CyPrjMgmtItem>(newName, SearchOption.AllDirectories, true) == null;
            }
            else
                return true;
        }

        /// <summary>
        /// Sets the <see cref="CyWrkspcView"/> node based on the <see cref="CyPrjMgmtItem"/>.  It can also specify
        /// handlers to when the <see cref="CyWrkspcView"/> nodes mouse is clicked.
        /// </summary>
        /// <param name="item">item for this controller to create mapping too</param>
        /// <param name="mode">workspace view <see cref="CyWrkspcViewMode"/></param>
        /// <returns>node to add to the workspace view item</returns>
        public abstract CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont);

        /// <summary>
        /// Specifies that default call from the workspace item to delete to tell it that it was deleted successfully.
        /// </summary>
        /// <param name="item">item to delete</param>
        /// <returns>result from asking user for confirmation</returns>
        public abstract CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item);

        /// <summary>
        /// File types to display in the add existing files dialog
        /// </summary>
        public virtual string Filter { get { return FILTER_ALL_FILES; } }

        /// <summary>
        /// File types to display in the add existing files dialog
        /// </summary>
        public virtual string AddExistingFilter { get { return FILTER_ALL_FILES; } }

        /// <summary>
        /// Gets the properties for this item.  The properties are display in the properties workspace view if the
        /// item is selected in the workspace view.  By default, there 
        /// is only a single read-only 'Name' property.
        /// <br/>
        /// This method is the same as <see cref="ExportPropBag"/> when is in development mode.
        /// </summary>
        /// <param name="item">item properties are for</param>
        /// <param name="mode">workspace view <see cref="CyWrkspcViewMode"/></param>
        /// <returns>properties for item</returns>
        public virtual CyPropBag GetPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            return CreateAndPopulatePropBag(item);
        }

        /// <summary>
        /// Gets the properties for this item when exported.  This is the same as <see cref="GetPropBag"/> when this 
        /// is not in <see cref="CyWrkspcViewMode.FrameworkImported"/> mode.
        /// </summary>
        /// <param name="item">item properties are for</param>
        /// <param name="mode">workspace view <see cref="CyWrkspcViewMode"/></param>
        /// <returns>properties for item</returns>
        public virtual CyPropBag ExportPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            return CreateAndPopulatePropBag(item);
        }

        /// <summary>
        /// Import the properties into the item.
        /// </summary>
        /// <param name="item">item to find properties for :-/</param>
        /// <param name="bag">bog for item</param>
        public virtual void ImportPropBag(CyPrjMgmtItem item, CyPropBag bag)
        {
        }

        /// <summary>
        /// Execute the command
        /// </summary>
        /// <param name="handler">handler of the workspace view that is controlling when and how the commands are executed</param>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">command and sender of the command event</param>
        public virtual void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // By default the command is handed to the view's handler with no checks. Overrides can
            // intercept it or run extra logic first.
            handler.Invoke(sender, e);
        }

        /// <summary>
        /// Is this command valid
        /// </summary>
        /// <param name="commandId">command to check</param>
        /// <returns>true when command applied on object is valid</returns>
        public abstract bool IsValid(CyCommandID commandId);

        /// <summary>
        /// Creates a property bag holding the display name of the item
        /// </summary>
        /// <param name="item">item to create the property bag for</param>
        /// <returns>property bag</returns>
        private CyPropBag CreateAndPopulatePropBag(CyPrjMgmtItem item)
        {   
            CyPropBag bag = new CyPropBag();
            // The final true makes the Name property read-only in the properties view.
            CyPropDescriptor pd = new CyPropDescriptor(CyPrjMgmtResource.Name,
                item.DisplayName,
                CyPrjMgmtResource.NameDesc,
                CyPrjMgmtResource.GeneralPageName, CyPrjMgmtResource.Name, true);

            bag.AddProp(pd);

            return bag;
        }

        private const string FILTER_ALL_FILES = "All Files (*.*)|*.*";
    }
}

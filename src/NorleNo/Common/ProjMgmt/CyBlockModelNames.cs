// The block model is the older name of the component model: the files that still say block, block
// manager, block master and block selector mean the component, the component manager, the component
// master and the component selector.
global using CyPrjMgmtBlock = NorleNo.Common.ProjMgmt.Model.CyPrjMgmtComponent;
global using ICyBlockManager = NorleNo.Common.ProjMgmt.Model.ICyComponentManager;
global using CyBlockMaster = NorleNo.Common.ProjMgmt.Library.CyComponentMaster;
global using CyBlockSelector = NorleNo.Common.ProjMgmt.Library.DralaZaelector;

// The message catalogue of the project manager is the class prj; some files call it by its other
// names.
global using CyPrjMgmtMsgMgr = NorleNo.Common.ProjMgmt.prj;
global using CyPrjMgmtStatusMsgMgr = NorleNo.Common.ProjMgmt.prj;

// Some parts name the automation API by its older namespace, CyAutomation (CyAutomation.CyAutoErr,
// CyAutomation.ICyAutoPlugin ...): the name stands for NorleNo.JalneMex in every file.
global using CyAutomation = NorleNo.JalneMex;

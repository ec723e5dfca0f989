using System;

namespace NorleNo.Common.ProjMgmt.Library {
public class CyBlockName
{
/// <summary>
/// Always returns true; it is kept so that plugins calling it still load.
/// </summary>
static public bool isValidName(String blockName)
{
// Support REV 38692 - Kept void function just for protecting 3.0 and 3.1 plugins from breaking
return true;
}
}
}

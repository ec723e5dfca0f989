/*
 * Defines a serializable exception whose only constructor takes no arguments, so it carries no
 * custom message.
 */
namespace NorleNo.Common.Db.DeviceDb.Parse
{
    using System;

    [Serializable]
    public class YYABORT_Exception : Exception
    {
        public YYABORT_Exception() {
        }
    }
}

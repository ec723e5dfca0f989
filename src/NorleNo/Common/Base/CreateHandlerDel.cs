/*
 * Delegate type taking a CyXmlParser, an XmlReader and parent object, returning an object.
 */
using System.Xml;

namespace NorleNo.Common.Base
{
    #region CyXmlParser

    internal delegate object CreateHandlerDel(CyXmlParser p, XmlReader r, object parent);


    #endregion
}

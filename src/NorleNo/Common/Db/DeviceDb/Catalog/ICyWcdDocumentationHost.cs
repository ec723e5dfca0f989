/*
 * Receives documentation as an XmlReader, tagged with a documentation type and a relative path.
 */
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyWcdDocumentationHost {
		void AddDocumentation(XmlReader xml, CyWcdDocumentationType type, CyRelPath path);
	}
}

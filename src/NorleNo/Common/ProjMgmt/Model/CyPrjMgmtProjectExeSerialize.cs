using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Project CyXmlSerializable class for serialization/deserialization of
    /// CyPrjMgmtProjectExe type
    /// </summary>
    [Guid("60697CE6-DCE2-4816-8680-4DE0635742EB")]
    [NorleNo.Common.Base.CyTypeMapper]
    public class CyPrjMgmtProjectExeSerialize : CyPrjMgmtProjectSerialize, IXmlSerializable
    {
        #region Constants

        /// <summary>
        /// Version of serialization object
        /// </summary>
        private const int VERSION = 3;    
        #endregion
        #region ctor

        /// <summary>
        /// Smaller version of the power constructor
        /// </summary>
        /// <param name="project"></param>
        public CyPrjMgmtProjectExeSerialize(CyPrjMgmtProjectExe project) : base(project)
        {
        }

        /// <summary>
        /// Default constructor... used for legacy conversions
        /// </summary>
        protected CyPrjMgmtProjectExeSerialize()
        {
        }
        #endregion
        #region Serialization Helper Functions

        /// <summary>
        /// De-Serializes the class object
        /// </summary>
        /// <param name="canonicalFile">Canonical file name</param>
        /// <param name="reader">XmlReader</param>
        /// <returns>CyPrjMgmtProjectExeSerialize object</returns>
        internal static CyPrjMgmtProjectExeSerialize Deserialize(string canonicalFile, XmlReader reader)
        {
            CyPrjMgmtProjectExeSerialize serial = new CyPrjMgmtProjectExeSerialize();
            serial.CanonicalFile = canonicalFile;
            serial.ReadXml(reader);
            return serial;
        }
        #endregion
        #region IXmlSerializable Members

        /// <summary>
        /// Reads and builds from XML
        /// </summary>
        /// <param name="reader">Xml reader</param>
        public override void ReadXml(XmlReader reader)
        {
            // Wraps the base project XML in an extra element of this type at VERSION 3; the data
            // is all read by the base class.
            CyPrjMgmtXmlSerializationTools.ReadPointlessXml(
                reader,
                typeof (CyPrjMgmtProjectExeSerialize),
                VERSION,
                base.ReadXml);
        }

        /// <summary>
        /// Writes the serialized XML content
        /// </summary>
        /// <param name="writer">Serialized writer</param>
        public override void WriteXml(XmlWriter writer)
        {
            // Must mirror ReadXml: the wrapper element goes around base.WriteXml, or saved files
            // will not load.
            CyPrjMgmtXmlSerializationTools.WritePointlessXml(writer, typeof(CyPrjMgmtProjectExeSerialize), VERSION, base.WriteXml);
        }

        #endregion
    }
}

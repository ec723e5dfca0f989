/*
 * Serializes a nested string dictionary into an indented XML string for display or storage, and
 * passes any other target type to the base TypeConverter. Each outer key becomes a Placement
 * element with a value attribute, and each inner pair becomes a FormalParameter child with a name
 * attribute and a DefaultValue element. For example, {"p1": {"a": "1"}} yields CatalogPlacements >
 * Placement value="p1" > FormalParameter name="a" > DefaultValue holding "1".
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec {
    public class CyCatalogPlacementConverter: TypeConverter {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            if(destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if(destinationType == typeof(string)) {
                // A value of another type throws InvalidCastException here, and a null value
                // throws NullReferenceException when the loop enumerates it.
                CyDictionary<string, CyDictionary<string, string>> nestedDict = (CyDictionary<string, CyDictionary<string, string>>) value;

                StringBuilder sb = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                // The writer is disposed before sb is read, which flushes everything it buffered
                // into the builder.
                using(XmlWriter xmlWriter = XmlWriter.Create(sb, settings)) {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("CatalogPlacements");
                    foreach(KeyValuePair<string, CyDictionary<string, string>> placement in nestedDict) {
                        xmlWriter.WriteStartElement("Placement");
                        xmlWriter.WriteAttributeString("value", placement.Key);
                        foreach(KeyValuePair<string, string> param in placement.Value) {
                            xmlWriter.WriteStartElement("FormalParameter");
                            xmlWriter.WriteAttributeString("name", param.Key);
                            // The shared helper decides how the DefaultValue text is encoded.
                            CyDescriptionFileWriter.WriteElementStringOrCData(xmlWriter, "DefaultValue", param.Value);
                            xmlWriter.WriteEndElement();
                        }
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();
                }
                return sb.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

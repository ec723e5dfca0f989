/*
 * Lets a property grid edit a list of catalog placement strings for a schematic document property.
 * The type editor opens a modal dialog built from the owning property's SchMacro and the current
 * list, and it returns the dialog's data only when the user confirms. The converter turns the same
 * list into indented XML text, with one Placement element per entry under a CatalogPlacements
 * root, and that text is what the grid shows as the value.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Drawing.Design;

using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec {

    #region Schematic Catalog Placement
    /// <summary>
    /// Keeps the document property passed at construction, because the dialog needs its SchMacro
    /// and the edited value alone does not carry it.
    /// </summary>
    public class CySchCatalogPlacementTypeEditor : UITypeEditor {

        // Instance Data
        private CySchDocProp m_prop;

        public CySchCatalogPlacementTypeEditor (CySchDocProp prop) {
            m_prop = prop;
        }

        public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
        {
            return (UITypeEditorEditStyle.Modal);
        }

        public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A value of any other type becomes null here instead of throwing, and the editor is
            // then created with that null list.
            CyVector < string > catalogPlacements = value as CyVector < string >;

            CySchMacroCatalogPlacementEditor editor = new CySchMacroCatalogPlacementEditor (m_prop.SchMacro, catalogPlacements);
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService) provider.GetService (typeof (IWindowsFormsEditorService));

            // Cancel, or any result other than OK, returns the incoming value unchanged, so the
            // property keeps its old list.
            if (editorService.ShowDialog (editor) == DialogResult.OK) {
                return (editor.Data);
            }
            return (value);
        }
    }

    public class CySchCatalogPlacementConverter : TypeConverter {
        public override bool CanConvertTo (ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof (string)) {
                return (true);
            }
            return (base.CanConvertTo (context, destinationType));
        }

        public override object ConvertTo (ITypeDescriptorContext context, 
                                          System.Globalization.CultureInfo culture, 
                                          object value, 
                                          Type destinationType)
        {
            if (destinationType == typeof (string)) {
                // This is a direct cast, so a value of another type throws InvalidCastException;
                // the loop below also casts the list to List<string> to enumerate it, and two
                // entries produce two Placement children.
                CyVector < string > catalogPlacements = (CyVector < string >) value;
                StringBuilder sb = new StringBuilder ();
                XmlWriterSettings settings = new XmlWriterSettings ();
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create (sb, settings)) {
                    writer.WriteStartDocument ();
                    writer.WriteStartElement ("CatalogPlacements");
                    foreach (string cp in (List < string >) catalogPlacements) {
                        CyDescriptionFileWriter.WriteElementWithValueAttribute (writer, "Placement", cp);
                    }
                    writer.WriteEndElement ();
                    writer.WriteEndDocument ();
                }
                return (sb.ToString ());
            }
            return (base.ConvertTo (context, culture, value, destinationType));
        }
    }
    #endregion
}

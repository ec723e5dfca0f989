/*
 * Holds catalog metadata taken from a symbol, supplies an expression bind context backed by a
 * symbol, and stores, edits and persists a symbol's custom context menu items. Each
 * CySymContextMenuItem carries menu text, a target to open, arguments, an image path and two
 * boolean expressions, and reads and writes itself as one XML Item element. CySymContextMenuItems
 * holds the ordered list and is archived through XML text: just before serialization the list is
 * rendered into m_serData, just after it that text is cleared, and on deserialization fixup the
 * list is rebuilt from it. CySymContextMenuDocProp exposes the collection as a document property,
 * edited through a modal dialog by CySymContextMenuTypeEditor, and CySymContextMenuTypeConverter
 * turns it into XML for string display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.JalneMex;

namespace NorleNo.Common.Db.GarreTec {
    [CyTypeMapper]
    [Guid("E8CC5591-CED6-4503-8D1E-7BA383C27766")]
    [CySerializable(Version = GenVersion)]
    public class CySymbolHeader : CySsModelHeader, ICyCompCatalogHeader {
        #region For serialization

        /// <summary>
        /// Archive version of this header; DeserializationFixup compares an older archive's version
        /// against thresholds up to 7 to fill in fields that version did not store.
        /// </summary>
        private const uint GenVersion = 8;
        #endregion

        private string m_summary;
        private string m_URL;
        private int m_terminalCount;
        private bool m_isVisible;
        private string m_catalogVisibilityExpression;
        private bool m_isAnnotation;
        /// <summary>
        /// Assigned from the symbol's UndoTypes in the constructor, and wrapped or created fresh by
        /// the fixup for archives older than version 4.
        /// </summary>
        private CyUndoVector<CySimpleEnumSet> m_types;

        /// <summary>
        /// Takes its values from the symbol when it is built, so later changes to the symbol's
        /// scalar properties are not seen through this header.
        /// </summary>
        public CySymbolHeader(CySymbol symbol)
            : base(symbol) {
            m_summary = symbol.Summary;
            m_URL = symbol.URL;
            m_terminalCount = symbol.TerminalCount;
            m_isVisible = symbol.IsVisible;
            m_catalogVisibilityExpression = symbol.CatalogVisibilityExpression;
            m_isAnnotation = symbol.IsAnnotation;
            m_types = symbol.UndoTypes;
        }

        /// <summary>
        /// Archive constructor; fields are filled by the serializer and then adjusted by
        /// DeserializationFixup.
        /// </summary>
        protected CySymbolHeader(CyArchiver ar) : base(ar) {
        }

        #region ICyCompCatalogHeader Members

        public string Summary {
            get {
                return m_summary;
            }
        }

        public string URL {
            get {
                return m_URL;
            }
        }

        public int TerminalCount {
            get {
                return m_terminalCount;
            }
        }

        public bool IsVisible {
            get {
                return m_isVisible;
            }
        }

        public string CatalogVisibilityExpression {
            get {
                return m_catalogVisibilityExpression;
            }
        }

        public bool IsAnnotation {
            get {
                return m_isAnnotation;
            }
        }

        public ICyEnumerable<CySimpleEnumSet> Types {
            get {
                return m_types.Vector;
            }
        }

        #endregion

        #region Custom deserialization fixup
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Called implicitly from within deserialization")]
        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD) {
            // Thresholds are checked independently, so an old archive gets every default that
            // applies. A version 4 archive, for example, gets m_isAnnotation = false and a
            // visibility expression of "true", and keeps m_types as read.
            if (oldCD.Version < 2) {
                m_isVisible = true;
            }
            if (oldCD.Version < 3) {
                m_types = new CyUndoVector<CySimpleEnumSet>();
            }
            // Version 3 stored the types as a plain CyVector under the name m_types, so it is read
            // back by name and wrapped in an undo vector.
            if (oldCD.Version == 3) {
                CyVector<CySimpleEnumSet> temp =
                    (CyVector<CySimpleEnumSet>)inst.GetFieldValue("m_types", oldCD);
                m_types = new CyUndoVector<CySimpleEnumSet>(temp);
            }
            if (oldCD.Version < 5) {
                m_isAnnotation = false;
            }
            if (oldCD.Version < 7) {
                m_catalogVisibilityExpression = "true";
            }
        }
        #endregion
    }

    /// <summary>
    /// Bind context for evaluating expressions against a symbol rather than a placed instance:
    /// library, selector and component manager all come from the wrapped symbol.
    /// </summary>
    public class CySymExprEvalBindContext : CyInstBindContext {
        CySymbol m_symbol;

        public CySymExprEvalBindContext(CySymbol symbol) {
            m_symbol = symbol;
        }

        public override NorleNo.Common.ProjMgmt.Library.CyLibrary Library {
            get {
                return m_symbol.Library;
            }
        }

        public override NorleNo.Common.ProjMgmt.Library.DralaZaelector ComponentSelector {
            get {
                return m_symbol.ComponentSelector;
            }
        }

        /// <summary>
        /// Reached through ComponentManager, which is the symbol's Project.
        /// </summary>
        public override CyExprTypeMgr AggTypeMgr {
            get {
                return ComponentManager.AggTypeMgr;
            }
        }

        public override ICyComponentManager ComponentManager {
            get {
                return m_symbol.Project;
            }
        }

        /// <summary>
        /// Null here, since this context has no elaborated instance name path.
        /// </summary>
        public override string[] ElabInstNamePath {
            get {
                return null;
            }
        }
    }

    [CyTypeMapper]
    [Guid("5038612A-0178-4D15-B487-EF97E39358F1")]
    [CySerializable(Version = GEN_VERSION)]
    public class CySymContextMenuItems : IEquatable<CySymContextMenuItems> {
        /// <summary>
        /// Copies the sequence into a new list, so later changes to the caller's collection do not
        /// affect this object.
        /// </summary>
        public CySymContextMenuItems(IEnumerable<CySymContextMenuItem> items) {
            m_items = new List<CySymContextMenuItem>(items);
        }

        /// <summary>
        /// Archive constructor; m_items stays null until DeserializationFixupV2 rebuilds it from
        /// m_serData.
        /// </summary>
        protected CySymContextMenuItems(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
        }

        public static CySymContextMenuItems Create(String data) {
            List<CySymContextMenuItem> items = CreateItems(data);
            return new CySymContextMenuItems(items);
        }

        public static CySymContextMenuItems Create(List<CyAutoGdeCustomContextMenuInfo> items) {
            var symItems = new List<CySymContextMenuItem>();
            foreach (CyAutoGdeCustomContextMenuInfo item in items) {
                symItems.Add(new CySymContextMenuItem(item));
            }
            return new CySymContextMenuItems(symItems);
        }

        /// <summary>
        /// Null or empty text yields an empty list. Otherwise items are read one after another
        /// until ReadXml returns null, either because no further Item element exists or because
        /// reading one failed, so items read before a failure are kept.
        /// </summary>
        private static List<CySymContextMenuItem> CreateItems(String data) {
            var items = new List<CySymContextMenuItem>();
            if (!String.IsNullOrEmpty(data)) {
                using (var sr = new StringReader(data)) {
                    using (XmlReader reader = XmlReader.Create(sr)) {
                        CySymContextMenuItem customItem = CySymContextMenuItem.ReadXml(reader);
                        while (customItem != null) {
                            items.Add(customItem);
                            customItem = CySymContextMenuItem.ReadXml(reader);
                        }
                    }
                }
            }
            return items;
        }

        public IEnumerable<CySymContextMenuItem> Items {
            get {
                return m_items;
            }
        }

        public void SetItems(IEnumerable<CySymContextMenuItem> items) {
            m_items = new List<CySymContextMenuItem>(items);
        }

        /// <summary>
        /// Also used as the property's expression value, e.g. "Count = 3" for three items.
        /// </summary>
        public override string ToString() {
            return "Count = " + m_items.Count;
        }

        /// <summary>
        /// Produces an indented document with a MenuItems root holding one Item per entry in list
        /// order; an empty list gives a root with no children, which CreateItems reads back as an
        /// empty list.
        /// </summary>
        public string ConvertToXml() {
            var stringBuilder = new StringBuilder();
            var xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stringBuilder, xmlWriterSettings)) {
                writer.WriteStartDocument();
                writer.WriteStartElement("MenuItems");

                foreach (CySymContextMenuItem customItem in Items) {
                    customItem.WriteXml(writer);
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Order-sensitive comparison: equal only when both lists have the same length and each
        /// pair at the same index is equal.
        /// </summary>
        public bool Equals(CySymContextMenuItems other) {
            if (other == null || m_items.Count != other.m_items.Count) {
                return false;
            }
            for (int i = 0; i < m_items.Count; i++) {
                if (!m_items[i].Equals(other.m_items[i])) {
                    return false;
                }
            }
            return true;
        }

        #region For serialization

        const uint GEN_VERSION = 1;
        #endregion

        [CyOnBeforeSerializationV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Called implicitly from within serialization")]
        void OnBeforeSerializationV2(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
            m_serData = ConvertToXml();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Called implicitly from within serialization")]
        [CyOnAfterSerializationV2]
        void OnAfterSerializationV2(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
            m_serData = null;
        }

        [CyOnDeserializationFixupV2]
        public void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD) {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);

            List<CySymContextMenuItem> items = CreateItems(m_serData);
            SetItems(items);
        }

        /// <summary>
        /// Transient persisted form of the items; populated only around serialization and as read
        /// back from an archive.
        /// </summary>
        private String m_serData;
        [CyNonSerializable]
        private List<CySymContextMenuItem> m_items;

        /// <summary>
        /// Lazily yields one item per info entry as the result is enumerated, unlike Create, which
        /// builds the whole list up front.
        /// </summary>
        public static IEnumerable<CySymContextMenuItem> Convert(List<CyAutoGdeCustomContextMenuInfo> infoList) {
            foreach (CyAutoGdeCustomContextMenuInfo info in infoList) {
                yield return new CySymContextMenuItem(info);
            }
        }

        public List<CyAutoGdeCustomContextMenuInfo> Convert() {
            var items = new List<CyAutoGdeCustomContextMenuInfo>();
            foreach (CySymContextMenuItem menuItem in m_items) {
                items.Add(menuItem.Convert());
            }
            return items;
        }
    }

    /// <summary>
    /// One custom menu entry with immutable fields. Its XML form is a fixed sequence of child
    /// elements that ReadXml expects in the same order WriteXml emits them.
    /// </summary>
    public class CySymContextMenuItem : IEquatable<CySymContextMenuItem> {
        private const String ELEM_ITEM = "Item";
        private const String ELEM_MENUTEXT = "MenuText";
        private const String ELEM_OPEN = "Open";
        private const String ELEM_IMAGEPATH = "ImagePath";
        private const String ELEM_VISIBLEEXPR = "VisibleExpr";
        private const String ELEM_ENABLEEXPR = "EnabledExpr";
        private const String ELEM_ARGS = "Arguments";

        public readonly String MenuText;
        public readonly String Open;
        public readonly String Arguments;
        public readonly String ImagePath;
        public readonly String VisibleExpr;
        public readonly String EnabledExpr;

        public CySymContextMenuItem(String menuText, String open, String arguments, String imagePath,
            String visibleExpr, String enabledExpr) {
            MenuText = menuText;
            Open = open;
            Arguments = arguments;
            ImagePath = imagePath;
            VisibleExpr = visibleExpr;
            EnabledExpr = enabledExpr;
        }

        /// <summary>
        /// Maps the info's FileOrURL onto Open and its VisibiltyExpr onto VisibleExpr.
        /// </summary>
        public CySymContextMenuItem(CyAutoGdeCustomContextMenuInfo info) :
            this(info.Text, info.FileOrURL, info.Arguments, info.ImagePath, info.VisibiltyExpr, info.EnabledExpr) {
        }

        /// <summary>
        /// The info constructor takes Arguments last, unlike this class's constructor, so the
        /// argument order differs between the two on purpose.
        /// </summary>
        public CyAutoGdeCustomContextMenuInfo Convert() {
            return new CyAutoGdeCustomContextMenuInfo(MenuText, Open, ImagePath, VisibleExpr, EnabledExpr, Arguments);
        }

        /// <summary>
        /// Builds a local expression context for the instance and evaluates VisibleExpr in it;
        /// EvaluateIsEnabled does the same with EnabledExpr.
        /// </summary>
        public bool EvaluateIsVisible(CyInst inst, CyInstBindContext context) {
            ICyExprContext ctx = inst.CreateLocalContext(context, null);
            return EvaluateBooleanExpression(VisibleExpr, ctx, context);
        }

        public bool EvaluateIsEnabled(CyInst inst, CyInstBindContext context) {
            ICyExprContext ctx = inst.CreateLocalContext(context, null);
            return EvaluateBooleanExpression(EnabledExpr, ctx, context);
        }

        /// <summary>
        /// Evaluates the text as a boolean. An expression that yields an error type counts as false
        /// instead of raising an error.
        /// </summary>
        private static bool EvaluateBooleanExpression(String expr, ICyExprContext ctx, CyInstBindContext context) {
            ICyExprEval eval = CyExprEval.Create(context.AggTypeMgr);
            CyExprItem exprItem = eval.Evaluate(context.AggTypeMgr.BoolType, expr, ctx);
            return !exprItem.ValueType.IsErrorType && exprItem.GetValueAsBool();
        }

        /// <summary>
        /// Same evaluation as EvaluateBooleanExpression, but returns the error value for the caller
        /// to report, or CyErr.Ok when the result is not an error.
        /// </summary>
        public static CyErr ValidateBooleanExpression(String expr, ICyExprContext ctx, CyInstBindContext context) {
            ICyExprEval eval = CyExprEval.Create(context.AggTypeMgr);
            CyExprItem exprItem = eval.Evaluate(context.AggTypeMgr.BoolType, expr, ctx);
            return exprItem.ValueType.IsErrorType ? exprItem.GetValueAsError() : CyErr.Ok;
        }

        public static CySymContextMenuItem ReadXml(XmlReader reader) {
            try {
                // Moves forward to the next Item element. When none remains the method returns
                // null, which ends the loop in CreateItems.
                if (reader.ReadToFollowing(ELEM_ITEM)) {
                    reader.ReadToFollowing(ELEM_MENUTEXT);
                    // ReadElementContentAsString leaves the reader after the end tag, so each
                    // following search starts past the field just read.
                    String menuText = reader.ReadElementContentAsString();
                    reader.ReadToFollowing(ELEM_OPEN);
                    String open = reader.ReadElementContentAsString();
                    reader.ReadToFollowing(ELEM_IMAGEPATH);
                    String imagePath = reader.ReadElementContentAsString();
                    reader.ReadToFollowing(ELEM_VISIBLEEXPR);
                    String visibleExpr = reader.ReadElementContentAsString();
                    reader.ReadToFollowing(ELEM_ENABLEEXPR);
                    String enabledExpr = reader.ReadElementContentAsString();
                    
                    // After EnabledExpr, MoveToContent skips whitespace to the next node; only if
                    // that node is an Arguments element is it read, otherwise Arguments is null.
                    String arguments = (reader.MoveToContent() == XmlNodeType.Element && reader.Name == ELEM_ARGS) ? 
                        reader.ReadElementContentAsString() : null; // keeps compatibility with older .cysym files
                    
                    return new CySymContextMenuItem(menuText, open, arguments, imagePath, visibleExpr, enabledExpr);
                }
            } catch (Exception ex) {
                System.Diagnostics.Debug.WriteLine("Error reading CySymConxtMenuItem: {0}", ex.ToString());
            }
            return null;
        }

        public void WriteXml(XmlWriter writer) {
            writer.WriteStartElement(ELEM_ITEM);
            writer.WriteElementString(ELEM_MENUTEXT, MenuText);
            writer.WriteElementString(ELEM_OPEN, Open);
            writer.WriteElementString(ELEM_IMAGEPATH, ImagePath);
            writer.WriteElementString(ELEM_VISIBLEEXPR, VisibleExpr);
            writer.WriteElementString(ELEM_ENABLEEXPR, EnabledExpr);
            // Arguments is written last because ReadXml treats it as an optional trailing element.
            writer.WriteElementString(ELEM_ARGS, Arguments);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Compares all six fields by string value, treating null and empty as different.
        /// </summary>
        public bool Equals(CySymContextMenuItem other) {
            if (other == null) {
                return false;
            }
            return MenuText == other.MenuText &&
                   Open == other.Open &&
                   Arguments == other.Arguments &&
                   ImagePath == other.ImagePath &&
                   VisibleExpr == other.VisibleExpr &&
                   EnabledExpr == other.EnabledExpr;
        }

    }

    /// <summary>
    /// Document property whose value is the symbol's context menu collection, shown as a
    /// string-typed expression value and edited through a modal dialog.
    /// </summary>
    [CyTypeMapper]
    [CySerializable(Version = GEN_VERSION)]
    [Guid("4139CFD5-7306-4E04-8BFA-4CACFE48C98A")]
    public class CySymContextMenuDocProp : CyDocProp<CySymContextMenuItems> {
        const uint GEN_VERSION = 1;

        /// <summary>
        /// Not archived, so after deserialization it stays unset until assigned through Symbol; the
        /// type editor receives whatever this holds.
        /// </summary>
        [CyNonSerializable]
        private CySymbol m_symbol;
        public CySymbol Symbol {
            get {
                return m_symbol;
            }
            set {
                m_symbol = value;
            }
        }

        protected CySymContextMenuDocProp(CyArchiver ar)
            : base(ar) {
        }

        /// <summary>
        /// Clone constructors share the same symbol reference with the source property.
        /// </summary>
        public CySymContextMenuDocProp(CySymContextMenuDocProp src, ICyCloneHelper helper)
            : base(src, helper) {
            m_symbol = src.m_symbol;
        }

        public CySymContextMenuDocProp(CySymContextMenuDocProp src)
            : base(src) {
            m_symbol = src.m_symbol;
        }

        public CySymContextMenuDocProp(CySymbol symbol, String name, String description, CySymContextMenuItems value,
            bool readOnly, String category)
            : base(name, description, value, readOnly, category) {
            m_symbol = symbol;
        }
        
        [CyClonerV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Called implicitly from within serialization")]
        CySymContextMenuDocProp Cloner(ICyCloneHelper helper) {
            CySymContextMenuDocProp obj = new CySymContextMenuDocProp(this, helper);
            return obj;
        }

        public override ICyDocProp Clone() {
            return new CySymContextMenuDocProp(this);
        }

        /// <summary>
        /// Builds a new editor on each access, bound to the current symbol.
        /// </summary>
        public override UITypeEditor TypeEditor {
            get {
                return new CySymContextMenuTypeEditor(m_symbol);
            }
        }

        public override CyExprType GetExpressionType(CyExprTypeMgr mgr) {
            return mgr.StringType;
        }

        /// <summary>
        /// Exposes the collection's ToString, for example "Count = 2", not its XML.
        /// </summary>
        public override object ExpressionValue {
            get {
                return this.Value.ToString();
            }
        }
    }

    public class CySymContextMenuTypeEditor : UITypeEditor {
        private readonly CySymbol m_symbol;

        public CySymContextMenuTypeEditor(CySymbol symbol) {
            m_symbol = symbol;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Shows the editor as a modal dialog through the Windows Forms editor service. OK returns
        /// the editor's data; any other result returns the original value unchanged. The editor is
        /// disposed either way.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            using (var editor = new CySymContextMenuEditor(m_symbol)) {
                // A value that is not a CySymContextMenuItems becomes null here.
                editor.Data = value as CySymContextMenuItems;
                var edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                object ret = value;
                if (edSvc.ShowDialog(editor) == DialogResult.OK) {
                    ret = editor.Data;
                }
                return ret;
            }
        }
    }

    public class CySymContextMenuTypeConverter : TypeConverter {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            if (destinationType == typeof (String)) {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, 
                                         System.Globalization.CultureInfo culture, object value,
                                         Type destinationType) {
            // A null value or one of another type is rendered as the XML of an empty collection,
            // so string conversion always yields a MenuItems document.
            if (destinationType == typeof (String)) {
                var menuItems = value as CySymContextMenuItems;
                if (menuItems != null) {
                    return menuItems.ConvertToXml();
                }

                var emptyItems = new CySymContextMenuItems(new CySymContextMenuItem[0]);
                return emptyItems.ConvertToXml();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

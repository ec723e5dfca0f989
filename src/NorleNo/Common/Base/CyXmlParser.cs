/*
 * Maps an XML document onto a tree of C# objects, driven by custom attributes on the types
 * involved. At construction, each given type, and optionally the types named in its child-types
 * attribute, is scanned into a descriptor. A descriptor holds the element name, how to create an
 * instance, and the handler methods for attributes, unmapped child content and added children. A
 * table of type aliases is built at the same time. Load then walks the reader recursively: each
 * element is looked up by name, its object is created, its attributes are mapped, the object is
 * handed to its parent's child-added handler, and its content is parsed with it as the new parent.
 * Replicate elements are kept on a stack and expanded only after the whole document has been read,
 * and handler or mapping failures surface as CyXmlParserAbortException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ServiceProcess;
using System.Reflection;
using System.Diagnostics;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base {
    /// <summary>
    /// Reflection summary of one mapped type, built once per element name and reused for every
    /// element of that name during a parse.
    /// </summary>
    internal class CyXmlClassDescr {
        private Type m_type;
        private bool m_useDefaultAttrMapper;
        private string m_elementName;
        /// <summary>
        /// True for generic types; their handler methods are looked up again on the target object's
        /// runtime type at each call instead of using the stored MethodInfo.
        /// </summary>
        private bool m_isTemplateType;
        /// <summary>
        /// Parameterless constructor for value types; for reference types, a constructor taking
        /// (CyXmlParser, XmlReader, Object), public or not.
        /// </summary>
        private ConstructorInfo m_specialCtor;
        /// <summary>
        /// Static factory marked with CyXmlCreateHandler; when present, CreateObject uses it in
        /// place of the constructor.
        /// </summary>
        private CreateHandlerDel m_createHandler;
        private MethodInfo m_childContentHandler;
        private MethodInfo m_attrHandler;
        private MethodInfo m_childAddedHandler;
        /// <summary>
        /// Types gathered from every CyXmlChildTypes attribute on the type; ProcessType follows
        /// these to register further descriptors.
        /// </summary>
        private List<Type> m_childTypes;
        private String m_aliasName;
        /// <summary>
        /// Reads only attributes declared directly on the member (inherit is false), so attributes
        /// on a base type are not seen.
        /// </summary>
        public static TAttr[] GetAttrs<TAttr>(Type t) {
            TAttr[] ret = t.GetCustomAttributes(typeof(TAttr), false) as TAttr[];
            return ret;
        }
        public static TAttr[] GetAttrs<TAttr>(MethodInfo m) {
            TAttr[] ret = m.GetCustomAttributes(typeof(TAttr), false) as TAttr[];
            return ret;
        }
        /// <summary>
        /// Returns the first instance method carrying TAttr, or raises a trace failure and returns
        /// null when there is none.
        /// </summary>
        private MethodInfo GetMethodByAttr<TAttr>(Type t) {
            MethodInfo[] methods = t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (MethodInfo method in methods) {
                TAttr[] attrs = GetAttrs<TAttr>(method);
                if (attrs.Length > 0) {
                    return method;
                }
            }
            Trace.Fail("Couldn't find expected method!");
            return null;
        }
        /// <summary>
        /// Requires the type to carry CyXmlElementNameAttribute: the element name is read from the
        /// first such attribute, and a type without one fails here.
        /// </summary>
        public CyXmlClassDescr(Type t) {
            Type[] paramTypes = new Type[] { typeof(CyXmlParser), typeof(XmlReader), typeof(Object) };
            m_type = t;
            if (t.IsValueType) {
                m_specialCtor = t.GetConstructor(Type.EmptyTypes);
            }
            else {
                m_specialCtor = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, paramTypes, null);
            }
            if (t.IsGenericType) {
                m_isTemplateType = true;
            }
            CyXmlElementNameAttribute[] descrAttrs = GetAttrs<CyXmlElementNameAttribute>(t);
            CyXmlUseDefaultAttrMapperAttribute[] useDefAttrMapperAttrs = GetAttrs<CyXmlUseDefaultAttrMapperAttribute>(t);
            CyXmlChildTypesAttribute[] childTypesAttrs = GetAttrs<CyXmlChildTypesAttribute>(t);
            CyXmlTypeAliasAttribute[] aliasAttrs = GetAttrs<CyXmlTypeAliasAttribute>(t);
            m_elementName = descrAttrs[0].ElementName;
            if (useDefAttrMapperAttrs.Length > 0) {
                m_useDefaultAttrMapper = true;
            }
            m_childTypes = new List<Type>();
            for (int i = 0; i < childTypesAttrs.Length; i++) {
                m_childTypes.AddRange(childTypesAttrs[i].Types);
            }
            if (aliasAttrs.Length > 0) {
                m_aliasName = aliasAttrs[0].AliasName;
            }
            // If several methods carry the same handler attribute, the one enumerated last wins.
            MethodInfo[] methods = t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (MethodInfo m in methods) {
                CyXmlAttrMapperAttribute[] attrMapperAttrs = GetAttrs<CyXmlAttrMapperAttribute>(m);
                CyXmlChildContentHandlerAttribute[] childContentHandlerAttrs = GetAttrs<CyXmlChildContentHandlerAttribute>(m);
                CyXmlChildAddedHandlerAttribute[] childAddedHandlerAttrs = GetAttrs<CyXmlChildAddedHandlerAttribute>(m);
                if (attrMapperAttrs.Length > 0) {
                    m_attrHandler = m;
                }
                if (childContentHandlerAttrs.Length > 0) {
                    m_childContentHandler = m;
                    ParameterInfo[] param = m.GetParameters();
                }
                if (childAddedHandlerAttrs.Length > 0) {
                    m_childAddedHandler = m;
                    ParameterInfo[] param = m.GetParameters();
                }
            }
            // Static methods are searched separately because the create handler is bound as a
            // delegate with no target instance.
            methods = t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            foreach (MethodInfo m in methods) {
                CyXmlCreateHandlerAttribute[] createHandlerAttrs = GetAttrs<CyXmlCreateHandlerAttribute>(m);
                if (createHandlerAttrs.Length > 0) {
                    m_createHandler = (CreateHandlerDel)Delegate.CreateDelegate(typeof(CreateHandlerDel), m);
                    ParameterInfo[] param = m.GetParameters();
                }
            }
        }
        public bool HasDefaultChildHandler {
            get {
                return m_childContentHandler != null;
            }
        }
        /// <summary>
        /// Passes content that has no descriptor of its own to the parent's handler. The handler's
        /// bool result decides success, and any failure ends in AbortParser, so returning at all
        /// means success.
        /// </summary>
        public bool InvokeChildContentHandler(Object tgt, CyXmlClassDescr tgtDescr, 
          CyXmlParser p, XmlReader r) {
            bool abort = false;
            Exception ex = null;
            MethodInfo mi = m_childContentHandler;
            object[] param;
            // An element is handed over as a subtree reader so the handler sees only that element
            // and its descendants; text or CDATA is passed as the reader itself.
            if (r.NodeType == XmlNodeType.Element) {
                param = new object[] { p, r.ReadSubtree() };
            }
            else{ // e.g. raw text inside an XML element.
                param = new object[] { p, r };
            }
            if (m_isTemplateType) {
                mi = GetMethodByAttr<CyXmlChildContentHandlerAttribute>(tgt.GetType());
            }
            try {
                // Non-generic targets implementing the interface are called directly; all others
                // go through reflection, where a false result also aborts.
                if (!m_isTemplateType && tgt is ICyXmlChildContentHandler) {
                    abort = !((ICyXmlChildContentHandler) tgt).ChildContentHandler(p, param[1] as XmlReader);
                }
                else{
                    if (!(bool) (mi.Invoke(tgt, param))) abort = true;
                }
            }
            catch (TargetInvocationException tie) {
                abort = true;
                // Reflection wraps the handler's exception, so the inner one is kept to give a
                // meaningful message.
                ex = tie.InnerException;
            }
            catch (Exception ex2) {
                abort = true;
                ex = ex2;
            }
            if (abort) {
                String msg = String.Format("Parse error in '{0}' child content handler.",
                                           tgtDescr.DescribedType.ToString());
                if (ex != null) {
                    msg = msg + " " + ex.Message;
                }
                CyXmlParser.AbortParser(r, msg, ex);
            }
            return true;
        }
        public bool HasChildAddedHandler {
            get {
                return m_childAddedHandler != null;
            }
        }
        /// <summary>
        /// Same dispatch and failure rules as the content handler, but the error message names the
        /// child element instead of the parent type.
        /// </summary>
        public bool InvokeChildAddedHandler(Object parent, CyXmlParser p, Object child,
          String childElement, CyXmlClassDescr childDescr, XmlReader r) {
            bool abort = false;
            Exception ex = null;
            MethodInfo mi = m_childAddedHandler;
            object[] param = new object[] { p, child, childElement };
            if (m_isTemplateType) {
                mi = GetMethodByAttr<CyXmlChildAddedHandlerAttribute>(parent.GetType());
            }
            try {
                if (!m_isTemplateType && parent is ICyXmlChildAddedHandler) {
                    abort = !((ICyXmlChildAddedHandler)parent).ChildAddedHandler(p, child, childElement);
                }
                else{
                    if (!(bool)(mi.Invoke(parent, param))) abort = true;
                }
            }
            catch (TargetInvocationException tie) {
                abort = true;
                ex = tie.InnerException;
            }
            catch (Exception ex2) {
                abort = true;
                ex = ex2;
            }
            if (abort) {
                var strBuilder = new System.Text.StringBuilder();
                strBuilder.Append("Error processing element '");
                strBuilder.Append(childDescr.ElementName);
                strBuilder.Append("'.");
                if(ex != null) {
                    strBuilder.Append(" ");
                    strBuilder.Append(ex.Message);
                }
                CyXmlParser.AbortParser(r, strBuilder.ToString(), ex);
            }
            return true;
        }
        public bool HasAttrMapper {
            get {
                return m_attrHandler != null;
            }
        }
        /// <summary>
        /// Called once per attribute with the reader on that attribute; a false result aborts
        /// instead of letting the caller try other mappers.
        /// </summary>
        public bool InvokeAttrMapper(Object tgt, CyXmlParser p, XmlReader r) {
            bool abort = false;
            Exception ex = null;
            MethodInfo mi = m_attrHandler;
            object[] param = new object[] { p, r };
            if(m_isTemplateType) {
                mi = GetMethodByAttr<CyXmlAttrMapperAttribute>(tgt.GetType());
            }
            try {
                if (!m_isTemplateType && tgt is ICyXmlAttrMapper) {
                    abort = !((ICyXmlAttrMapper) tgt).MapXmlAttribute(p, r);
                }
                else{
                    if (!(bool)(mi.Invoke(tgt, param))) abort = true;
                }
            }
            catch (TargetInvocationException tie) {
                abort = true;
                ex = tie.InnerException;
            }
            catch (Exception ex2) {
                abort = true;
                ex = ex2;
            }
            if (abort) {
                CyXmlParser.AbortParser(r, "AttrMapper Handler Failed", ex);
            }
            return true;
        }
        /// <summary>
        /// A create handler takes precedence; otherwise the constructor found in the descriptor
        /// constructor is invoked, with no arguments for value types and with (parser, reader,
        /// parent) for classes.
        /// </summary>
        public Object CreateObject(CyXmlParser p, XmlReader r, Object parent) {
            Object ret = null;
            object[] param = new object[] { p, r, parent };
            if (m_createHandler != null) {
                ret = m_createHandler(p, r, parent);
            }
            else {
                if (m_type.IsValueType) {
                    ret = m_specialCtor.Invoke(null);
                }
                else {
                    ret = m_specialCtor.Invoke(param);
                }
            }
            return ret;
        }
        public bool UseDefaultAttrMapper {
            get {
                return m_useDefaultAttrMapper;
            }
        }
        public System.Collections.ObjectModel.ReadOnlyCollection<Type> ChildTypes {
            get {
                return m_childTypes.AsReadOnly();
            }
        }
        public Type DescribedType {
            get {
                return m_type;
            }
        }
        public string ElementName {
            get {
                return m_elementName;
            }
        }
        public string AliasName {
            get {
                return m_aliasName;
            }
        }
    }
	/// <summary>
	/// Class that loads Xml object in a mostly type-safe manner.
	/// </summary>
	public class CyXmlParser
	{
		// User provided
		private object              m_rootNode;
		/// <summary>
		/// Descriptors keyed by element name, filled at construction and looked up with the
		/// reader's node name while loading.
		/// </summary>
		private CyDictionary<string, CyXmlClassDescr> m_classDescrs;

		// Running state: only valid during the parse
		private	CyDictionary<string, string>	    m_typeAliases;	
		/// <summary>
		/// Replicate elements seen while loading, newest first, drained by HandleReplicates after
		/// the parse.
		/// </summary>
		private CyLinkedList<CyXmlReplicateElem> m_repElemStack;
        /// <summary>
        /// Stays -1 unless a version attribute is parsed as an Int32 before the root object exists.
        /// </summary>
        private Int32                   m_version;

        /// <summary>
        /// Opaque caller object exposed through Context for handlers and constructors that receive
        /// the parser.
        /// </summary>
        private Object m_context;


        public CyXmlParser(System.Type rootType) 
            : this(rootType, null)
        { }

        /// <summary>
        /// With a single root type, child-type attributes are always followed.
        /// </summary>
        public CyXmlParser(System.Type rootType, Object context) {
            m_context = context;
            Initialize();
            ProcessType(rootType, true);
        }

        public CyXmlParser(IEnumerable<Type> srcTypes, bool honorChildAttr) 
            : this(srcTypes, honorChildAttr, null)
        { }

        /// <summary>
        /// When honorChildAttr is false, only the listed types get descriptors, though aliases on
        /// their generic arguments are still collected.
        /// </summary>
        public CyXmlParser(IEnumerable<Type> srcTypes, bool honorChildAttr, object context) {
            m_context = context;
            Initialize();
            foreach (Type t in srcTypes) {
                ProcessType(t, honorChildAttr);
            }
        }

        /// <summary>
        /// Breadth-first walk over the root type and its declared child types; only classes get
        /// descriptors, while aliases are collected for every dequeued type.
        /// </summary>
        private void ProcessType(Type tgt, bool honorChildAttr) {
            Queue<Type> typesToProcess = new Queue<Type>();
            typesToProcess.Enqueue(tgt);
            while (typesToProcess.Count > 0) {
                tgt = typesToProcess.Dequeue();
                FindTypeAliases(tgt, honorChildAttr);
                if (tgt.IsClass) {
                    CyXmlClassDescr descr = new CyXmlClassDescr(tgt);
                    // The first type registered under an element name wins. Its child types are
                    // queued only on first registration, so types that list each other as children
                    // do not loop.
                    if (!m_classDescrs.ContainsKey(descr.ElementName)) {
                        m_classDescrs.Add(descr.ElementName, descr);
                        if (honorChildAttr) {
                            foreach (Type childType in descr.ChildTypes) {
                                typesToProcess.Enqueue(childType);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the first alias name seen for each alias, mapped to the assembly-qualified name
        /// of its type, then recurses into generic arguments.
        /// </summary>
        private void FindTypeAliases(Type tgt, bool followNonClassChildTypeAttribute) {
            CyXmlTypeAliasAttribute[] aliasAttrs = CyXmlClassDescr.GetAttrs<CyXmlTypeAliasAttribute>(tgt);
            if (aliasAttrs != null && aliasAttrs.Length > 0) {
                // An alias already present returns early, which also skips its generic arguments
                // and child types.
                if (m_typeAliases.ContainsKey(aliasAttrs[0].AliasName)) {
                    return;
                }
                m_typeAliases.Add(aliasAttrs[0].AliasName, tgt.AssemblyQualifiedName);
            }
            Type[] genericTypes = tgt.GetGenericArguments();
            foreach (Type genericType in genericTypes) {
                FindTypeAliases(genericType, followNonClassChildTypeAttribute);
            }
            // Non-class types never get a descriptor in ProcessType, so their child types are
            // followed here to reach aliases declared below them.
            if (followNonClassChildTypeAttribute && !tgt.IsClass) {
                CyXmlChildTypesAttribute[] childAttrs = CyXmlClassDescr.GetAttrs<CyXmlChildTypesAttribute>(tgt);
                if (childAttrs != null) {
                    foreach (CyXmlChildTypesAttribute tarr in childAttrs) {
                        foreach (Type t in tarr.Types) {
                            FindTypeAliases(t, followNonClassChildTypeAttribute);
                        }
                    }
                }
            }
        }
        private void Initialize() {
            m_classDescrs = new CyDictionary<string, CyXmlClassDescr>();
            m_typeAliases = new CyDictionary<string, string>();
            m_repElemStack = new CyLinkedList<CyXmlReplicateElem>();
            // -1 marks that no version attribute has been read.
            m_version = -1;
        }

        public static String GetNodeNameForType(Type t) {
            CyXmlElementNameAttribute [] attrs = t.GetCustomAttributes(typeof(CyXmlElementNameAttribute), false) 
                                      as CyXmlElementNameAttribute[];
            // Requires CyXmlElementNameAttribute on the type; without it, indexing the empty
            // result throws.
            return attrs[0].ElementName;
        }

        public static void AbortParser(XmlReader r, String msg, Exception exception)
        {
            // Reader position is preferred; the schema exception's own position is used only when
            // the reader offers no line info.
            IXmlLineInfo lineInfo = r as IXmlLineInfo;
            if (lineInfo != null)
            {
                msg = string.Format("error at ({0}:{1}): {2}", lineInfo.LineNumber, lineInfo.LinePosition, msg);
            }
            else if (exception is XmlSchemaException)
            {
                XmlSchemaException schemaException = exception as XmlSchemaException;
                msg = string.Format("error at ({0}:{1}): {2}", schemaException.LineNumber, schemaException.LinePosition, msg);
            }

            throw new CyXmlParserAbortException(msg, exception);
        }

        public static CyFileLocation1 TryParseFileLocFromAbortParserMsg(string file, string msg)
        {
            // Matches the prefix anywhere in the message, so a prefix kept inside a longer wrapped
            // message is still found.
            var match = System.Text.RegularExpressions.Regex.Match(msg, @"error at \((?<line>[0-9]+):(?<offset>[0-9]+)\):");
            uint line;
            uint offset;
            if (match.Success && uint.TryParse(match.Groups["line"].Value, out line) && uint.TryParse(match.Groups["offset"].Value, out offset))
            {
                return new CyFileLocation1(file, line, offset);
            }
            return null;
        }

        public static void AbortParser(System.Xml.XmlReader r, string msg)
        {
            AbortParser(r, msg, null);
        }

        /// <summary>
        /// Builds the object tree from the reader; the result is read through RootNode and
        /// ParsedVersion afterwards.
        /// </summary>
        public void Load(XmlReader r) {
            try {
                LoadInternal(r, null, null);
                // Replicates run only after the full tree exists, so the children they copy are
                // completely loaded.
                HandleReplicates();
            }
            catch(XmlSchemaException xse) {
                // A validating reader signals schema errors with this exception; it is rethrown
                // through AbortParser to add the position.
                AbortParser(r, xse.Message, xse);
            }
        }

        /// <summary>
        /// Reads sibling nodes until the EndElement that closes the current parent, then returns to
        /// the caller that opened it; at top level it runs to the end of input.
        /// </summary>
        private void LoadInternal(XmlReader r, CyXmlClassDescr parentDescr, Object parent) {
            while(r.Read()) {
                switch(r.NodeType) {
                    // remember that if it is an XmlElement, it may be empty!
                    case XmlNodeType.Text:
                    // Text and CDATA go through LoadElement too, so a parent's child content
                    // handler can receive them.
                    case XmlNodeType.CDATA:
                    case XmlNodeType.Element:
                        LoadElement(r, parentDescr, parent);
                        break;
                    case XmlNodeType.EndElement:
                        return;
                    case XmlNodeType.EntityReference:
                    case XmlNodeType.Entity:
                    case XmlNodeType.ProcessingInstruction:
                    case XmlNodeType.Comment:
                    case XmlNodeType.Document:
                    case XmlNodeType.DocumentFragment:
                    case XmlNodeType.DocumentType:
                    case XmlNodeType.Notation:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                    case XmlNodeType.XmlDeclaration:
                        break;
                }
            }
        }

        private void HandleReplicates() {
            // Each replicate object is added to the front of the stack as it is first 
            // seen. Once a replicate element is completed, it is removed from the front
            // of the stack. Therefore, we know that we will get the replicate elements in 
            // the reverse order of that which is inside them. By handling the replicates
            // in the order the stack is in, we should avoid trouble with nested replicates.
            while (m_repElemStack.Count > 0) {
                CyXmlReplicateElem re = m_repElemStack.First.Value;
                m_repElemStack.RemoveFirst();
                re.ReplicateChildren();
            }
        }

        /// <summary>
        /// Sets the field named "m_" plus the attribute name from the attribute's text; for
        /// example, count="3" sets m_count. Returns true when a field was found and set, false when
        /// none exists so other mappers can try.
        /// </summary>
        private bool DefaultAttrMapper(System.Xml.XmlReader r, System.Type classType, Object tgt, CyXmlClassDescr descr) {
            ZalroVio.SuppressUnused(descr);
            bool abort = false;
            FieldInfo fi = null;
            // Walks from the runtime type up through base types, stopping before Object, so
            // private fields declared in base classes are found too.
            for(Type ctype = classType; 
                fi == null && ctype != typeof(System.Object); 
                ctype = ctype.BaseType) {
                fi = ctype.GetField("m_" + r.Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            }
            if (fi != null) {
                abort = true; // We either won't abort (success), or will be thrown due
                              // to bad format
                try {
                    // NB: if SetValue throws us an exception, we won't get the proper
                    //     location info from the XmlReader, YUK!
                    fi.SetValue(tgt, CyBasic.CreateObjFromString(fi.FieldType, r.Value));
                }
                catch (FormatException fe) {
                    // AbortParser here adds the reader's position to conversion errors raised as
                    // FormatException.
                    AbortParser(r, fe.Message, fe);
                }
            }
            return abort;
        }

        /// <summary>
        /// Each attribute must be claimed by one rule or the parse aborts. The rules are tried in
        /// order: xml-prefixed names, xsi schemaLocation, the default field mapper, the type's
        /// attribute mapper, then "version".
        /// </summary>
        private void LoadAttrs(XmlReader r, Object tgt, CyXmlClassDescr descr) {
            if(r.HasAttributes) {
                bool resolvedAttribute;
                System.Type tgtType = tgt.GetType();
                r.MoveToFirstAttribute();
                
                do {
                    resolvedAttribute = false;
                    // Check for and ignore any XML standard attributes
                    if (r.Name.StartsWith("xml")) {
                        resolvedAttribute = true;
                    }
                    if (r.NamespaceURI == "http://www.w3.org/2001/XMLSchema-instance" &&
                        r.Name.EndsWith("schemaLocation")) {
                        resolvedAttribute = true;
                    }                    
                    if (!resolvedAttribute && descr.UseDefaultAttrMapper) {
                        resolvedAttribute = DefaultAttrMapper(r, tgtType, tgt, descr);
                    }
                    // Because InvokeAttrMapper returns true or throws, the version rule below is
                    // reached only for types without an attribute mapper.
                    if (!resolvedAttribute && descr.HasAttrMapper) {
                        resolvedAttribute = descr.InvokeAttrMapper(tgt, this, r);
                    }
                    if (!resolvedAttribute && r.Name == "version") {
                        // version is a special case -- handled in main file load
                        resolvedAttribute = true;
                    }

                    if (!resolvedAttribute) {
                        AbortParser(r, String.Format("Unexpected attribute '{0}' on element '{1}'.",
                            r.Name, descr.ElementName));
                    }
                } while (r.MoveToNextAttribute());

                // Moves the reader back from the attributes to the element, which IsEmptyElement
                // and the next Read in LoadInternal depend on.
                r.MoveToElement();
            }
        }
        /// <summary>
        /// Handles one element: unmapped content goes to the parent's content handler; mapped
        /// elements become objects attached to their parent and are then filled recursively.
        /// </summary>
        private void LoadElement(XmlReader r, CyXmlClassDescr parentDescr, Object parent) {
            // The version is read only until the root object exists, so in practice only from the
            // root element.
            if (m_rootNode == null) {
                string version = r.GetAttribute("version");
                if (version != null) {
                    Object verObj = CyBasic.CreateObjFromString(typeof(Int32), version);
                    if (verObj is Int32) {
                        m_version = (Int32)verObj;
                    }
                }
            }
            if(!m_classDescrs.TryGetValue(r.Name, out CyXmlClassDescr descr)) {
                bool resolved = false;
                // With no parent, or a parent without a content handler, an unmapped name aborts
                // the parse.
                if (parentDescr != null && parentDescr.HasDefaultChildHandler) {
                    resolved = parentDescr.InvokeChildContentHandler(parent, parentDescr, this, r);
                }
                if (!resolved) {
                    AbortParser(r, String.Format("Unable to map element {0} to a C# type", r.Name));
                }
                return;
            }
            // The object is created before its attributes are mapped, so constructors and create
            // handlers see the reader on the element with its attributes still unread.
            Object tgt = descr.CreateObject(this, r, parent);        
            // The first object created without a parent becomes the root.
            if (parent == null) {
                m_rootNode = tgt;
            }
            LoadAttrs(r, tgt, descr);
            if(parent != null) {
                // Replicate elements are not handed to the parent now; each keeps its parent from
                // its constructor and delivers copies later in HandleReplicates.
                if (tgt is CyXmlReplicateElem) {
                    m_repElemStack.AddFirst(tgt as CyXmlReplicateElem);
                }
                else if (!parentDescr.HasChildAddedHandler && !(parent is ICyXmlChildAddedHandler)) {
                    // A parent accepts children through a marked method or by implementing
                    // ICyXmlChildAddedHandler; with neither, the child is rejected.
                    AbortParser(r, String.Format("Element '{0}' has no handler for child element '{1}'.",
                        parentDescr.ElementName, r.Name));
                }
                else {
                    // The parent receives the child after its attributes are mapped but before the
                    // child's own content is parsed.
                    parentDescr.InvokeChildAddedHandler(parent, this, tgt, r.Name, descr, r);
                }
            }
            // An empty element such as <a/> has no EndElement; without this check the nested
            // LoadInternal would consume the parent's closing tag.
            if (!r.IsEmptyElement) {
                LoadInternal(r, descr, tgt);
            }
        }

        /// <summary>
        /// Resolution order: aliases registered from type attributes, then a type in the System
        /// namespace, then C# keyword names. For example, "Int32" resolves as System.Int32, while
        /// "int" misses the System lookup and is caught by the keyword switch. Unknown names give
        /// null.
        /// </summary>
        public string ResolveTypeAlias(string aliasName) {
            string assemblyQualifiedTypeName;
            if(!m_typeAliases.TryGetValue(aliasName, out assemblyQualifiedTypeName)) {
                Type possibleType = Type.GetType("System."+aliasName);
                if (possibleType != null) {
                    assemblyQualifiedTypeName = possibleType.AssemblyQualifiedName;
                }
                else{
                    switch(aliasName) {
                        case "object":
                            assemblyQualifiedTypeName = typeof(Object).AssemblyQualifiedName;
                            break;
                        case "char":
                            assemblyQualifiedTypeName = typeof(Char).AssemblyQualifiedName;
                            break;
                        case "bool":
                            assemblyQualifiedTypeName = typeof(Boolean).AssemblyQualifiedName;
                            break;
                        case "byte":
                            assemblyQualifiedTypeName = typeof(Byte).AssemblyQualifiedName;
                            break;
                        case "sbyte":
                            assemblyQualifiedTypeName = typeof(SByte).AssemblyQualifiedName;
                            break;
                        case "short":
                            assemblyQualifiedTypeName = typeof(Int16).AssemblyQualifiedName;
                            break;
                        case "ushort":
                            assemblyQualifiedTypeName = typeof(UInt16).AssemblyQualifiedName;
                            break;
                        case "int":
                            assemblyQualifiedTypeName = typeof(Int32).AssemblyQualifiedName;
                            break;
                        case "uint":
                            assemblyQualifiedTypeName = typeof(UInt32).AssemblyQualifiedName;
                            break;
                        case "long":
                            assemblyQualifiedTypeName = typeof(Int64).AssemblyQualifiedName;
                            break;
                        case "ulong":
                            assemblyQualifiedTypeName = typeof(UInt64).AssemblyQualifiedName;
                            break;
                        case "float":
                            assemblyQualifiedTypeName = typeof(Single).AssemblyQualifiedName;
                            break;
                        case "double":
                            assemblyQualifiedTypeName = typeof(double).AssemblyQualifiedName;
                            break;
                        case "decimal":
                            assemblyQualifiedTypeName = typeof(decimal).AssemblyQualifiedName;
                            break;
                        case "string":
                            assemblyQualifiedTypeName = typeof(String).AssemblyQualifiedName;
                            break;
                        default:
                            assemblyQualifiedTypeName = null;
                            break;
                    }
                }
            }
            return assemblyQualifiedTypeName;
        }

        /// <summary>
        /// Set by the first mapped element with no parent; null before Load.
        /// </summary>
        public Object RootNode {
            get {
                return m_rootNode;
            }
        }

        public Int32 ParsedVersion {
            get {
                return m_version;
            }
        }
        
        public Object Context{
            get {
                return m_context;
            }
        }
    }
}

/*
 * Expands a cyreplicate element into several copies of its children once the parse has finished.
 * While loading it only gathers its children and its count and parameter attributes.
 * HandleReplicates later calls ReplicateChildren, which clones each child, parameterizes every
 * copy with its index, and hands the copies to the enclosing element through ICyXmlChildAdopter.
 */
using System;
using System.Xml;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Base {
    [CyXmlElementName("cyreplicate")]
    public class CyXmlReplicateElem : ICyXmlChildAdopter {
        private CyXmlParser m_parser;
        private CyDictionary<string, Int32> m_paramOffsetMap;
        private int m_count;
        private ICyXmlChildAdopter m_parent;
        private CyVector<CyPair<ICyXmlReplicable, string>> m_childrenToReplicate;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyXmlReplicateElem(CyXmlParser p, XmlReader r, Object parent) {
            ZalroVio.SuppressUnused(r);
            m_parser = p;
            // The enclosing element must implement ICyXmlChildAdopter, or this cast throws while
            // the element is being created.
            m_parent = (ICyXmlChildAdopter) parent;
            m_childrenToReplicate = new CyVector<CyPair<ICyXmlReplicable, string>>();
            m_paramOffsetMap = new CyDictionary<string, Int32>();
        }

        /// <summary>
        /// Each child is cloned m_count - 1 times with indices 0 to m_count - 2, then the original
        /// is used as the last copy. With count 3, copies get 0 and 1 and the original gets 2. A
        /// count below 1 adopts nothing, not even the original.
        /// </summary>
        public void ReplicateChildren() {
            foreach (CyPair<ICyXmlReplicable, string> childPair in m_childrenToReplicate) {
                ICyXmlReplicable child = childPair.First;
                string childEntity = childPair.Second;
                for (int i = 0; i < m_count - 1; i++) {
                    ICyXmlReplicable newChild = child.Replicate();
                    newChild.Parameterize(m_paramOffsetMap, i);
                    m_parent.AdoptChild(m_parser, newChild, childEntity);
                }
                if (m_count < 1) {
                    continue;
                }
                child.Parameterize(m_paramOffsetMap, m_count - 1);
                m_parent.AdoptChild(m_parser, child, childEntity);
            }
        }
        [CyXmlAttrMapper]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private bool AttrHandler(CyXmlParser p, XmlReader r) {
            ZalroVio.SuppressUnused(p);
            switch (r.Name) {
                case "count":
                    m_count = XmlConvert.ToInt32(r.Value);
                    return true;
                case "parameter":
                case "parameter1":
                case "parameter2":
                case "parameter3":
                    // A value of "name,offset" maps the name to that offset, for example "i,4"
                    // gives i to 4; a value without a comma maps it to 0.
                    string[] paramParts = r.Value.Split(new char[] { ',' });
                    if (paramParts.Length > 1) {
                        Int32 len = XmlConvert.ToInt32(paramParts[1]);
                        m_paramOffsetMap.Add(paramParts[0], len);
                    }
                    else {
                        m_paramOffsetMap.Add(paramParts[0], 0);
                    }
                    return true;
            }
            return false;
        }
        [CyXmlChildAddedHandler]
        private bool ChildAdded(CyXmlParser p, Object child, string childEntity) {
            ZalroVio.SuppressUnused(p);
            m_childrenToReplicate.Add(new CyPair<ICyXmlReplicable, string>(child as ICyXmlReplicable, childEntity));
            return true;
        }
        /// <summary>
        /// Lets a nested cyreplicate deliver its expanded copies here, so they are replicated again
        /// by this element.
        /// </summary>
        public bool AdoptChild(CyXmlParser p, ICyXmlReplicable child, string childEntity) {
            return ChildAdded(p, child, childEntity);
        }
    }
}

/*
 * Base node of the catalog tree. Each element has a name, an optional parent container and its own
 * resource table. Resource lookups fall back up the parent chain, so a value set on a container
 * applies to every element beneath it that lacks its own.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    [DebuggerDisplay("{Name}")]
    internal abstract class CyDcElement
    {
        private readonly IDictionary<CyDevCatRsc, CyDcResource> m_resources;

        /// <summary>
        /// Name and Parent are set before AddChild because AddChild keys the child by Name. A name
        /// already used by a sibling makes AddChild throw.
        /// </summary>
        protected internal CyDcElement(string name, CyDcElementContainer parent,
            IDictionary<CyDevCatRsc, CyDcResource> rescources)
        {
            Name = name;
            Parent = parent;
            m_resources = rescources;
            if (parent != null)
                parent.AddChild(this);
        }

        public string Name
        {
            get;
            private set;
        }

        protected CyDcElementContainer Parent
        {
            get; 
            private set;
        }

        /// <summary>
        /// Walks up until a parent is a T; returns null when no ancestor is.
        /// </summary>
        protected T GetAncestor<T>() where T : CyDcElementContainer
        {
            var parent = Parent;
            while (parent != null && (parent is T == false))
                parent = parent.Parent;
            return (T)parent;
        }

        /// <summary>
        /// Own keys come first, then each ancestor's, so a kind set at several levels appears more
        /// than once.
        /// </summary>
        public virtual IEnumerable<CyDevCatRsc> GetResources()
        {
            var list = new List<CyDevCatRsc>(m_resources.Keys);
            if (Parent != null)
                list.AddRange(Parent.GetResources());
            return list;
        }

        public bool HasResource(CyDevCatRsc rscType)
        {
            return GetResource(rscType) != null;
        }

        /// <summary>
        /// The nearest definition wins: own table first, then the parent, recursively. Returns null
        /// when no level has the kind.
        /// </summary>
        public CyDcResource GetResource(CyDevCatRsc rscType)
        {
            CyDcResource value;
            if (m_resources.TryGetValue(rscType, out value) == false)
            {
                if (Parent != null)
                    value = Parent.GetResource(rscType);
            }
            return value;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

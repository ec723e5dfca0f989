using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Base of the code-generation wrappers: holds the UDB item being wrapped and the model it
    /// belongs to.
    /// </summary>
    /// <typeparam name="T">The UDB item type that is wrapped.</typeparam>
    public abstract class CyUdbCodeGenItem<T> : ICyUdbNamedEntity where T : class
    {
        /// <summary>The wrapped item. Never null.</summary>
        protected T m_src;

        /// <summary>The model that owns the wrapped item.</summary>
        protected CyUdbModel m_model;

        protected CyUdbCodeGenItem(T src, CyUdbModel model)
        {
            if (src == null) throw new ArgumentNullException("src");
            m_src = src;
            m_model = model;
        }

        protected CyUdbCodeGenItem(T src)
            : this(src, null)
        {
        }

        /// <summary>Gets the wrapped item.</summary>
        public T Source { get { return m_src; } }

        /// <summary>Gets the model the item belongs to.</summary>
        public CyUdbModel Model { get { return m_model; } }

        /// <summary>
        /// The wrapped item's names, made legal (when it has names).
        /// </summary>
        public void CreateLegalHdlNames(CyUdbModel model)
        {
            ICyUdbNamedEntity entity = m_src as ICyUdbNamedEntity;
            if (entity != null) entity.CreateLegalHdlNames(model);
        }

        public IEnumerable<CyUdbHdlName> GetHdlNames()
        {
            ICyUdbNamedEntity entity = m_src as ICyUdbNamedEntity;
            return entity == null ? new CyUdbHdlName[0] : entity.GetHdlNames();
        }

        public bool IsSelected
        {
            get
            {
                ICyUdbNamedEntity entity = m_src as ICyUdbNamedEntity;
                return entity != null && entity.IsSelected;
            }
        }

        /// <summary>
        /// Gets the document locations of the wrapped item, or none when it has no locations.
        /// </summary>
        public IEnumerable<CyDocLoc> CreateDocLocs()
        {
            ICyDocLocCreator creator = m_src as ICyDocLocCreator;
            if (creator == null) return new CyDocLoc[0];
            return creator.CreateDocLocs();
        }
    }
}

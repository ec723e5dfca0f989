#region Using directives

using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;

#endregion

namespace NorleNo.Framework
{
    public class CyEditorFactoryMaster : ICyEnumerable<ICyEditorFactory>
    {
        #region Enumerators

        public class FactoryEnumerator : IEnumerator<ICyEditorFactory>
        {
            private CyEditorFactoryMaster m_masterFactory;
            private int m_current;

            public FactoryEnumerator(CyEditorFactoryMaster masterFactory)
            {
                m_current = -1;
                m_masterFactory = masterFactory;
            }

            #region ICyEnumerator<ICyEditorFactory> Members

            public ICyEditorFactory Current
            {
                get { return m_masterFactory.m_factories[m_current]; }
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
            }

            ~FactoryEnumerator()
            {
                Dispose(false);
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get { return m_masterFactory.m_factories[m_current]; }
            }

            public bool MoveNext()
            {
                return ++m_current < m_masterFactory.m_factories.Count;
            }

            public void Reset()
            {
                m_current = -1;
            }

            #endregion
        }

        #endregion

        #region Events

        private event EventHandler<CyFactoryRegisteredEventArgs> m_factoryRegistered;

        public event EventHandler<CyFactoryRegisteredEventArgs> FactoryRegistered
        {
            add
            {
                lock (m_lock)
                {
                    m_factoryRegistered += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_factoryRegistered -= value;
                }
            }
        }

        #endregion

        #region Members

        private readonly object m_lock = new object();

        private List<ICyEditorFactory> m_factories;
        private CyDictionary<string, List<ICyEditorFactory>> m_factoryLookup;

        private ICyEditorFactory m_defaultFactory;

        #endregion

        #region Constructors

        public CyEditorFactoryMaster()
        {
            m_factoryLookup = new CyDictionary<string, List<ICyEditorFactory>>(CyStringComparer.OrdinalIgnoreCase);
            m_factories = new List<ICyEditorFactory>();

            m_defaultFactory = null;
        }

        #endregion
        #region Properties

        public int Count
        {
            get { return m_factories.Count; }
        }

        public ICyEditorFactory DefaultEditor
        {
            get { return m_defaultFactory; }
            set { m_defaultFactory = value; }
        }

        #endregion
        #region Methods

        public bool IsSearchable(string fileName)
        {
            string extension = System.IO.Path.GetExtension(fileName);

            List<ICyEditorFactory> factories;
            if (m_factoryLookup.TryGetValue(extension, out factories))
            {
                foreach (ICyEditorFactory factory in factories)
                {
                    if (factory.SupportsFindReplace) return true;
                }
            }

            return false;
        }

        public ICyFindReplaceDoc CreateFindReplaceProxy(string fileName)
        {
            // If the file does not exist, don't bother looking for proxies because there will not be one available.
            if (!System.IO.File.Exists(fileName))
            {
                return null;
            }

            string extension = System.IO.Path.GetExtension(fileName);

            List<ICyEditorFactory> factories;
            ICyFindReplaceDoc frDoc = null;

            if (m_factoryLookup.TryGetValue(extension, out factories))
            {
                factories = new List<ICyEditorFactory>(factories);
                factories.Reverse();

                foreach (ICyEditorFactory factory in factories)
                {
                    if (factory.SupportsFindReplace)
                    {
                        frDoc = factory.CreateFindReplaceProxyDoc(fileName);

                        if (frDoc != null)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // Try the default editor...
                if (m_defaultFactory != null && m_defaultFactory.SupportsFindReplace)
                {
                    frDoc = m_defaultFactory.CreateFindReplaceProxyDoc(fileName);
                }
            }

            return frDoc;
        }

        public ICyEditorFactory GetEditorByFileTypeName(string fileTypeName)
        {
            System.IO.Path.GetExtension(fileTypeName);

            // Some additional support for using the last registered editor factory.
            // This is slightly redundant, but it may be too late to change the
            // semantics of this method.
            for (int i = m_factories.Count - 1; i >= 0; --i)
            {
                if (m_factories[i].FileTypeHandled.Equals(fileTypeName))
                {
                    return m_factories[i];
                }
            }

            return null;
        }

        public ICyEditorFactory GetEditorByExtension(string extension)
        {
            return (!string.IsNullOrEmpty(extension) &&
                m_factoryLookup.ContainsKey(extension) ?
                m_factoryLookup[extension][m_factoryLookup[extension].Count - 1] : null);
        }

        public ICollection<ICyEditorFactory> GetEditorsByFileTypeName(string fileTypeName)
        {
            List<ICyEditorFactory> retValue = new List<ICyEditorFactory>();

            foreach (ICyEditorFactory factory in m_factories)
            {
                if (factory.FileTypeHandled.Equals(fileTypeName))
                {
                    retValue.Add(factory);
                }
            }

            return retValue;
        }

        public ICollection<ICyEditorFactory> GetEditorsByExtension(string extension)
        {
            return (!string.IsNullOrEmpty(extension) &&
                m_factoryLookup.ContainsKey(extension) ?
                m_factoryLookup[extension] : new List<ICyEditorFactory>());
        }

        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            document = null;
            err = CyErr.Ok;

            CyApp app = CyApp.GetCurrentApp();

            if (app != null)
            {
                string extension = System.IO.Path.GetExtension(filename);

                if (!string.IsNullOrEmpty(extension) && m_factoryLookup.ContainsKey(extension))
                {
                    return m_factoryLookup[extension][m_factoryLookup[extension].Count - 1].NewFileFromTemplate(filename, templateFile, out document, out err);
                }
                else if (m_defaultFactory != null)
                {
                    return m_defaultFactory.NewFileFromTemplate(filename, templateFile, out document, out err);
                }
            }

            return false;
        }

        public bool OpenFile(string filename, out ICyDocument document, out CyErr err)
        {
            document = null;
            err = CyErr.Ok;

            CyApp app = CyApp.GetCurrentApp();

            if (app != null)
            {
                string canonicalName = app.PathUtil.CreateCanonical(filename, app.InstallLocation, out err);

                if (err.IsOk)
                {
                    string extension = System.IO.Path.GetExtension(filename);

                    if (!string.IsNullOrEmpty(extension) && m_factoryLookup.ContainsKey(extension))
                    {
                        m_factoryLookup[extension][m_factoryLookup[extension].Count - 1].OpenFile(canonicalName, out document, out err);
                    }
                    else if (m_defaultFactory != null)
                    {
                        m_defaultFactory.OpenFile(canonicalName, out document, out err);
                    }
                    else
                    {
                        err = new CyErr("No Factory for opening the file: " + canonicalName);
                    }
                }
            }
            else
            {
                err = new CyErr("App == null");
            }

            return err.IsOk;
        }

        public void Add( ICyEditorFactory factory ) 
        {
            factory.ExtensionsHandledChanged += UpdateExtensions;
            m_factories.Add( factory );

            foreach ( string ext in factory.Extensions ) 
            {
                if ( !m_factoryLookup.ContainsKey( ext ) ) 
                {
                    m_factoryLookup.Add( ext, new List<ICyEditorFactory>() );
                }

                m_factoryLookup[ ext ].Add( factory );
            }

            OnFactoryRegistered( new CyFactoryRegisteredEventArgs( factory ) );
        }

        protected virtual void OnFactoryRegistered( CyFactoryRegisteredEventArgs e ) 
        {
            CyBasic.RaiseEvent<CyFactoryRegisteredEventArgs>( m_factoryRegistered, this, e );
        }

        private void UpdateExtensions( object sender, EventArgs e ) 
        {
            m_factoryLookup.Clear();
            foreach ( ICyEditorFactory factory in m_factories ) 
            {
                foreach ( string ext in factory.Extensions ) 
                {
                    if ( !m_factoryLookup.ContainsKey( ext ) ) 
                    {
                        m_factoryLookup.Add( ext, new List<ICyEditorFactory>() );
                    }

                    m_factoryLookup[ ext ].Add( factory );
                }
            }
        }

        #region ICyEnumerable<ICyEditorFactory> Members

        public IEnumerator<ICyEditorFactory> GetEnumerator()
        {
            return new FactoryEnumerator(this);
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new FactoryEnumerator(this);
        }

        #endregion

        #endregion
    }
}

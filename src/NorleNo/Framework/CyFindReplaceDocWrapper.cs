/*
 * Wraps another find/replace document so that every interface call reaches it on the application's
 * UI thread and under one lock. Each method first checks CyApp.InvokeRequired. Off the UI thread,
 * it re-queues itself with BeginInvoke and blocks in EndInvoke. On the UI thread, it calls the
 * inner document inside m_lock. Out parameters cannot travel through the queued delegate, so small
 * argument classes carry them: the UI thread fills the fields and the caller copies them out after
 * EndInvoke returns. The four properties only take the lock and run on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    public class CyFindReplaceDocWrapper : ICyFindReplaceDoc
    {
        /// <summary>
        /// Inner document that every member forwards to; it is never replaced after construction.
        /// </summary>
        private ICyFindReplaceDoc                                   m_document;
        private Control                                             m_parent;
        /// <summary>
        /// Serialises all access to m_document from this wrapper, whether the call came through
        /// marshaling or through a property read.
        /// </summary>
        private object                                              m_lock = new object();

        public CyFindReplaceDocWrapper( ICyFindReplaceDoc doc, Control parent )
        {
            m_document  = doc;
            m_parent    = parent;
        }

        /// <summary>
        /// Query to see if invoke is required and we aren't running in the main thread
        /// </summary>
        private bool InvokeRequired
        {
            // False when no parent control was supplied; otherwise reports whether the caller is
            // off that control's thread. The methods below consult
            // CyApp.GetCurrentApp().InvokeRequired rather than this property.
            get { return m_parent != null && m_parent.InvokeRequired; }
        }

        public bool IsProxy
        {
            get
            {
                bool ret;

                // Property reads are not marshaled to the UI thread; they only hold the lock while
                // reading the inner value.
                lock( m_lock )
                {
                    ret = m_document.IsProxy;
                }

                return ret;
            }
        }

        public string CanonicalName
        {
            get
            {
                string ret;

                lock( m_lock )
                {
                    ret = m_document.CanonicalName;
                }

                return ret;
            }
        }

        public CyErr SetFindReplaceCfg( CyAutoFwkFindInfo cfg )
        {
            CyApp app = CyApp.GetCurrentApp();

            // Marshaling pattern shared by every method below: when called from a worker thread,
            // this method is queued on the UI thread. The re-entered call sees InvokeRequired as
            // false and falls through to the locked call.
            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke( new SetFindReplaceCfgDelegate( SetFindReplaceCfg ),
                                                       new object[] { cfg });

                // EndInvoke blocks until the queued call finishes and hands back its return value
                // as an object, hence the cast.
                return (CyErr)app.EndInvoke( result );
            }

            CyErr ret;

            // The lock is taken only on the thread that does the work, so a worker waiting in
            // EndInvoke does not hold m_lock while the UI thread runs.
            lock( m_lock )
            {
                ret = m_document.SetFindReplaceCfg( cfg );
            }

            return ret;
        }

        /// <summary>
        /// Carries GetNext's input and its four outputs across BeginInvoke. The marshaled call
        /// writes into this same instance, so the caller sees the results once EndInvoke returns.
        /// </summary>
        public class GetNextArgs
        {
            public object prevID;
            public string text;
            public int startOffset;
            public object id;
            public CyErr err;

            public GetNextArgs( object _prevID )
            {
                prevID = _prevID;
            }
        }

        public void GetNext( object prevID, out string text, out int startOffset, out object id, out CyErr error )
        {
            // Outputs start at their defaults and are filled only by the inner document's GetNext.
            GetNextArgs args = new GetNextArgs( prevID );

            _getNext( args );

            text        = args.text;
            startOffset = args.startOffset;
            id          = args.id;
            error       = args.err;
        }

        private void _getNext( GetNextArgs args )
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke( new _getNextDelegate( _getNext ),
                                                       new object[] { args });

                // The return value is void, so EndInvoke is used only to wait; the results are
                // already in args.
                app.EndInvoke( result );
            }
            else
            {
                lock (m_lock)
                {
                    // Class fields can be passed as out arguments, which lets the inner call write
                    // straight into the shared args object.
                    m_document.GetNext(
                        args.prevID,
                        out args.text,
                        out args.startOffset,
                        out args.id,
                        out args.err);
                }
            }
        }

        public CyErr Replace( object id, string replacement )
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke( new ReplaceDelegate( Replace ),
                                                       new object[] { id, replacement } );

                return (CyErr)app.EndInvoke( result );
            }

            CyErr ret;

            lock( m_lock )
            {
                ret = m_document.Replace( id, replacement );
            }

            return ret;
        }

        /// <summary>
        /// Holds GetDocLoc's four inputs and its error output; the location list itself comes back
        /// as the delegate's return value.
        /// </summary>
        public class GetDocLocArgs
        {
            public object id;
            public int startOffset;
            public int len;
            public CyAutoFwkFindInfo cfg;
            public CyErr err;

            public GetDocLocArgs( object _id, int _startOffset, int _len, CyAutoFwkFindInfo _cfg )
            {
                id          = _id;
                startOffset = _startOffset;
                len         = _len;
                cfg         = _cfg;
            }
        }

        public IList<CyDocLoc> GetDocLoc( object id, int startOffset, int len, CyAutoFwkFindInfo cfg, out CyErr err )
        {
            GetDocLocArgs args  = new GetDocLocArgs( id, startOffset, len, cfg );
            // err is copied out only after _getDocLoc returns, which is after any marshaled call
            // has finished writing args.err.
            IList<CyDocLoc> ret = _getDocLoc( args );
            err                 = args.err;

            return ret;
        }

        public IList<CyDocLoc> _getDocLoc( GetDocLocArgs args )
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke( new _getDocLocDelgate( _getDocLoc ), 
                                                       new object[] { args } );

                return (IList<CyDocLoc>)app.EndInvoke( result );
            }

            IList<CyDocLoc> list;

            lock( m_lock )
            {
                list = m_document.GetDocLoc(
                                        args.id,
                                        args.startOffset,
                                        args.len,
                                        args.cfg,
                                        out args.err) ;
            }

            return list;
        }


        /// <summary>
        /// list is the input passed through to the inner document; rect receives the
        /// selection-margin rectangle produced on the UI thread.
        /// </summary>
        public class DisplayArgs
        {
            public IList<CyDocLoc>  list;
            public Rectangle        rect;

            public DisplayArgs( IList<CyDocLoc> oldList )
            {
                list = oldList;
            }
        }

        /// <summary>
        /// Display the results to the user
        /// </summary>
        /// <param name="selectionMargin">the rectangle to have the selection margin expanded to</param>
        public CyErr DisplayFindResult( IList<CyDocLoc> list, out Rectangle selectionMargin )
        {
            DisplayArgs args    = new DisplayArgs( list );
            CyErr ret           = _displayFindResult( args );

            selectionMargin     = args.rect;

            return ret;
        }

        private CyErr _displayFindResult( DisplayArgs args )
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke( new _displayFindResultDelegate( _displayFindResult ),
                                                       new object[] { args } );

                return (CyErr)app.EndInvoke( result );
            }

            CyErr ret;

            lock( m_lock )
            {
                // The inner document writes the selection margin directly into args.rect for
                // DisplayFindResult to return.
                ret = m_document.DisplayFindResult( args.list, out args.rect );
            }

            return ret;
        }

        public CySelectionInfo<IComparable> SelectionInfo()
        {
            return _selectionInfo();
        }

        private CySelectionInfo<IComparable> _selectionInfo()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                // No arguments are needed, so an empty object array is passed to BeginInvoke.
                IAsyncResult result = app.BeginInvoke( new __selectionInfoDelegate( _selectionInfo ),
                                                       new object[] { } );

                return (CySelectionInfo<IComparable>)app.EndInvoke( result );
            }

            CySelectionInfo<IComparable> ret;

            lock( m_lock )
            {
                ret = m_document.SelectionInfo();
            }

            return ret;
        }

        /// <summary>
        /// Every field is an output of HasValidSelection; the parameterless constructor leaves them
        /// at their defaults until the inner call fills them.
        /// </summary>
        public class ValidSelectionArgs
        {
		    public int      selStart;
            public int      selLength;
            public string   line;
            public object   selID;

            public ValidSelectionArgs()
            {
            }
        }

        public bool HasValidSelection( out int selStart, out int selLength, out string line, out object selID )
        {
            ValidSelectionArgs args = new ValidSelectionArgs();

            bool ret = _hasValidSelection( args );

            selStart    = args.selStart;
            selLength   = args.selLength;
            line        = args.line;
            selID       = args.selID;

            return ret;

        }

        private bool _hasValidSelection( ValidSelectionArgs args )
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke( new _hasValidSelectionDelegate( _hasValidSelection ),
                                                       new object[] { args } );

                // The boolean comes back boxed from EndInvoke, while the four selection values
                // arrive through args.
                return (bool)app.EndInvoke( result );
            }

            bool ret;

            lock( m_lock )
            {
                ret = m_document.HasValidSelection(
                                        out args.selStart,
                                        out args.selLength,
                                        out args.line,
                                        out args.selID );
            }

            return ret;
        }

        public string MakeSelection()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                // Same marshal-then-lock pattern with no arguments; the selected string returns
                // through EndInvoke.
                IAsyncResult result = app.BeginInvoke( new MakeSelectionDelegate( MakeSelection ), new object[] { } );

                return (string)app.EndInvoke( result );
            }

            string ret;

            lock( m_lock )
            {
                ret = m_document.MakeSelection();
            }

            return ret;
        }

        public void CleanUp( bool ignoreChangesMade )
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke( new CleanUpDelegate( CleanUp ),
                                                       new object[] { ignoreChangesMade } );

                // CleanUp returns nothing, so the worker only waits here for the UI-thread cleanup
                // to finish.
                app.EndInvoke( result );
            }
            else
            {
                lock (m_lock)
                {
                    m_document.CleanUp(ignoreChangesMade);
                }
            }
        }

        /// <summary>
        /// Each delegate matches the signature of the method it re-queues, so BeginInvoke can pass
        /// the argument array straight through.
        /// </summary>
        private delegate CyErr SetFindReplaceCfgDelegate( CyAutoFwkFindInfo cfg );
        private delegate void _getNextDelegate( GetNextArgs args );
        private delegate CyErr ReplaceDelegate( object id, string replacement );
        private delegate IList<CyDocLoc> _getDocLocDelgate( GetDocLocArgs args );
        private delegate CyErr _displayFindResultDelegate( DisplayArgs args );
        private delegate CySelectionInfo<IComparable> __selectionInfoDelegate();
        private delegate bool _hasValidSelectionDelegate( ValidSelectionArgs args );
        private delegate string MakeSelectionDelegate();
        private delegate void CleanUpDelegate( bool ignoreChangesMade );

        /// <summary>
        /// Read under the lock on the caller's thread, like the other properties.
        /// </summary>
        public bool EndOfFile
        {
            get
            {
                bool ret;

                lock( m_lock )
                {
                    ret = m_document.EndOfFile;
                }

                return ret;
            }
        }

        public bool ProxyInvalid
        {
            get
            {
                bool ret;

                lock( m_lock )
                {
                    ret = m_document.ProxyInvalid;
                }

                return ret;
            }
        }
    }
}

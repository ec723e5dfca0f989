using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// This class is used to find and replace text in the current workspace.
    /// </summary>
    public class CyAutoFwkFindReplaceEngine : CyAutoBase, ICyAutoFwkFindEngine
    {
        /// <summary>
        /// The wrapped engine; every public method reaches it through GetEngine inside SafeCall, so
        /// a call on an invalid automation object returns an error instead of touching the engine.
        /// </summary>
        private CyFindReplaceEng m_engine;

        /// <summary>
        /// The engine is stored as given; nothing here checks it for null.
        /// </summary>
        public CyAutoFwkFindReplaceEngine(WellaTo fwk, CyFindReplaceEng engine)
            : base(fwk)
        {
            m_engine = engine;
        }

        internal CyFindReplaceEng GetEngine()
        {
            return m_engine;
        }

        /// <summary>
        /// This function is used to stop the searching during a find.  This should only be
        /// called from another thread during a search.
        /// </summary>
        /// <returns>Returns an error in the case this automation object is no longer valid.</returns>
        public CyAutoErr Cancel()
        {
            // Cancel is meant to be called from a thread other than the one running the search, so
            // it only signals the engine and does not wait for the search to stop.
            CyAutoErr E = SafeCall(delegate()
                {
                    CyFindReplaceEng engine = GetEngine();
                    engine.Cancel();
                    return CyAutoErr.OK;
                });

            return E;
        }

        /// <summary>
        /// This function is used to find the next instance in the find and replace 
        /// context.
        /// </summary>
        /// <param name="result">A value indicating whether the find was success, not performed, wrapped around or not found.</param>
        /// <returns>Returns an error in the case this automation object is no longer valid.</returns>
        public CyAutoErr FindNext(out CyAutoFwkFindResult result)
        {
            // Starts as NOT_PERFORMED so that, when SafeCall fails before the delegate runs, the
            // caller still gets a defined result next to the error.
            CyAutoFwkFindResult _result = CyAutoFwkFindResult.NOT_PERFORMED;

            CyAutoErr E = SafeCall(delegate()
                {
                    CyFindReplaceEng engine = GetEngine();
                    // The selection rectangle the engine returns is only needed by the UI and is
                    // dropped here.
                    Rectangle rc;
                    _result = engine.FindNext(out rc);
                    return CyAutoErr.OK;
                });

            // The out value is copied after SafeCall because an anonymous delegate cannot assign
            // an out parameter directly.
            result = _result;

            return E;
        }

        /// <summary>
        /// This function performs a replace of the current context.  This function 
        /// is only valid during a find & replace and should not be used when the 
        /// preformed by the user.
        /// </summary>
        /// <returns>Returns an error in the case this automation object is no longer valid.</returns>
        public CyAutoErr Replace(out CyAutoFwkFindResult result)
        {
            // NOT_PERFORMED is what the caller sees if SafeCall fails before the replace runs.
            CyAutoFwkFindResult _result = CyAutoFwkFindResult.NOT_PERFORMED;
            
            CyAutoErr E = SafeCall(delegate()
                {
                    CyFindReplaceEng engine = GetEngine();
                    Rectangle rc;                    
                    _result = engine.Replace(out rc);
                    return CyAutoErr.OK;
                });

            result = _result;
            return E;
        }

        /// <summary>
        /// This function tells the find and replace data to find all files of the 
        /// currently selected mode.
        /// </summary>
        /// <param name="extentions">This is a list of extensions that will be searched. Empty for all.</param>
        /// <returns>Returns an error in the case this automation object is no longer valid.</returns>
        public CyAutoErr FindAll(out List<String> results, params String[] extensions)
        {
            // Stays null when SafeCall fails, so callers must check the error before using the
            // list.
            List<String> _results = null;

            CyAutoErr E = SafeCall(delegate()
                {
                    CyFindReplaceEng engine = GetEngine();
                    // A fresh collector for each call, so results from earlier searches never leak
                    // into this list.
                    CyAutoFwkFindResultDump dump = new CyAutoFwkFindResultDump();
                    engine.FindAll(dump, extensions);
                    // Copied so the caller's list is independent of the collector, which Init can
                    // clear.
                    _results = new List<string>(dump.Results);
                    return CyAutoErr.OK;
                });

            results = _results;
            return E;
        }

        /// <summary>
        /// This function tells the find and replace data to book mark all references to 
        /// files and the current find and look in mode.
        /// </summary>
        /// <param name="extentions">This is a list of extensions that will be searched. Empty for all.</param>
        /// <returns>Returns an error in the case this automation object is no longer valid.</returns>
        public CyAutoErr BookmarkAll(params String[] extensions)
        {
            CyAutoErr E = SafeCall(delegate()
                {
                    CyFindReplaceEng engine = GetEngine();
                    engine.BookmarkAll(extensions);
                    return CyAutoErr.OK;
                });

            return E;
        }

        /// <summary>
        /// This function tells the find and replace data to replace all references
        /// <param name="extentions">This is a list of extensions that will be searched. Empty for all.</param>
        /// to files and the current find and look in mode.
        /// </summary>
        /// <returns>Returns an error in the case this automation object is no longer valid.</returns>
        public CyAutoErr ReplaceAll(out List<String> results, params String[] extensions)
        {
            // Stays null on error, as in FindAll.
            List<String> _results = null;

            CyAutoErr E = SafeCall(delegate()
                {
                    CyFindReplaceEng engine = GetEngine();
                    CyAutoFwkFindResultDump dump = new CyAutoFwkFindResultDump();
                    // The change count from the engine is not passed back; callers only get the
                    // result lines.
                    Int32 numberChanges;
                    engine.ReplaceAll(dump, extensions, out numberChanges);
                    _results = new List<string>(dump.Results);
                    return CyAutoErr.OK;
                });

            results = _results;
            return E;
        }


    }//class CyAutoFwkFindReplaceEngine


}//namespace NorleNo.Framework

/*
 * Locations are sent to handlers by the handler GUID on each location, and each handler then deals
 * with its locations file by file. The constructor registers three handlers: one opens files
 * through the document manager, one reveals files in the shell, and one opens web pages. Every
 * public entry point goes through HandleDocLocsByGuid, which groups the locations by GUID and
 * calls each registered handler once. Within a handler, locations are grouped again by file name,
 * and the caller's callback runs once per file with a document or proxy and that file's locations.
 * GoTo supplies a callback that calls GoToLocs.
 */
using System;
using System.Collections.Generic;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Framework
{
  public class CyDocLocMgr
  {
    #region Nested Types
    /// <summary>
    /// The callback gets either a real document or a stateless proxy. From the external and webpage
    /// handlers, the list always holds exactly one location.
    /// </summary>
    public delegate void HandleDocLocsByFileDelegate(ICyLocDocument doc, List<CyDocLoc> fileLocs);
    #endregion Nested Types

    #region CyDocMgrDocLocHandler

    private class CyDocMgrDocLocHandler : ICyDocLocHandler
    {

      #region ICyDocLocHandler Members

      public Guid Guid
      {
        get { return CyDocLoc.DOCMGR_DOCLOC_HANDLER_GUID; }
      }

      /// <summary>
      /// Documents that are already open are used as they are. A closed document is opened only
      /// when openIfClosed is true. Otherwise its file is skipped, and its locations never reach
      /// the callback.
      /// </summary>
      public void HandleDocLocs(WellaTo fwk, 
        List<CyDocLoc> locs, 
        bool openIfClosed, 
        bool focusFirstDoc, 
        bool selectLocRange,
        HandleDocLocsByFileDelegate h)
      {
        // Locations are grouped by file name so each document is opened and called back once, with
        // all of its locations together.
        CyDictionary<string, List<CyDocLoc>> filesLocs = new CyDictionary<string, List<CyDocLoc>>();

        // Example: locations A.cs:3, B.cs:7 and A.cs:9 give {A.cs: [3, 9], B.cs: [7]}. The
        // callback then runs twice, and each file's locations keep their input order.
        foreach (CyDocLoc loc in locs)
        {
          if (!filesLocs.ContainsKey(loc.FileName))
          {
            filesLocs[loc.FileName] = new List<CyDocLoc>();
          }

          filesLocs[loc.FileName].Add(loc);
        }

        // Cleared only after a document is actually handled, so a skipped file never uses up the
        // single focus.
        bool firstPass = true;

        foreach (string fileName in filesLocs.Keys)
        {
          // Locations with no file name, or whose file no longer exists on disk, are skipped
          // without any message.
          if ((string.IsNullOrEmpty(fileName)) || (!File.Exists(fileName))) continue;

          ICyDocument doc;

          // The boolean result, not doc, decides whether the file is handled. Only the shown later
          // steps use doc, and only when the result is true.
          bool opened = fwk.DocumentManager.TryGetDocument(fileName, out doc);

          if (!opened)
          {
            if (openIfClosed)
            {
              if (!selectLocRange)
              {
                CyErr err;

                // OpenFile does not hand back the document, so it is fetched again afterwards. An
                // open error is reported to the status messages instead of being thrown.
                fwk.DocumentManager.OpenFile(fileName, out err);
                if (err.IsNotOk)
                {
                  CyStsMsgMgr msgMgr = CyApp.CurrentMsgMgr;

                  fmk.ErrorOpeningFile(msgMgr, fileName, err.Message);
                }

                // If opening failed, this lookup returns false and the file falls through without
                // the callback or focus.
                opened = fwk.DocumentManager.TryGetDocument(fileName, out doc);
              }
              else
              {
                CyErr err;

                fwk.DocumentManager.OpenFile(fileName, out err);
                if (err.IsNotOk)
                {
                  CyStsMsgMgr msgMgr = CyApp.CurrentMsgMgr;

                  fmk.ErrorOpeningFile(msgMgr, fileName, err.Message);
                }

                opened = fwk.DocumentManager.TryGetDocument(fileName, out doc);

                // In the select-range path, the first document that opens gets the full location
                // list through DisplayResults, and the loop stops. The callback and focus steps
                // are skipped for it.
                if (opened)
                {
                  ((ICyFindReplaceDoc)doc).DisplayResults(locs);
                  break;
                }
              }
            }
          }

          // A document that does not implement ICyLocDocument is skipped entirely, and firstPass
          // stays true, so the next suitable file can still take focus.
          if ((opened) && (doc is ICyLocDocument))
          {
            // Only the first handled document is focused, so a later file does not take focus from
            // it.
            if ((focusFirstDoc) && (firstPass))
            {
              doc.SetAsFocused();
            }

            if (h != null) h(doc as ICyLocDocument, filesLocs[fileName]);

            firstPass = false;
          }
        }
      }

      #endregion ICyDocLocHandler Members

    }

    #endregion CyDocMgrDocLocHandler

    #region CyExternalDocLocHandler

    private class CyExternalDocLocHandler : ICyDocLocHandler
    {
      #region CyExternalDocLocProxy

      private class CyExternalDocLocProxy : CyLocDocumentProxy
      {
        #region CyLocDocument Members

        /// <summary>
        /// The proxy holds no per-document state and only uses each location's FileName, so one
        /// instance can serve every file.
        /// </summary>
        public override void GoToLocs(IList<CyDocLoc> locations)
        {
          foreach (CyDocLoc loc in locations)
          {
            //files
            CyWinShell.RevealInWindowsExplorer(loc.FileName);
          }
        }

        #endregion CyLocDocument Members
      }

      #endregion CyExternalDocLocProxy

      #region ICyDocLocHandler Members

      public Guid Guid
      {
        get { return CyDocLoc.EXTERNAL_DOCLOC_HANDLER_GUID; }
      }

      public void HandleDocLocs(WellaTo fwk, 
        List<CyDocLoc> locs, 
        bool openIfClosed, 
        bool focusFirstDoc, 
        bool selectLocRange,
        HandleDocLocsByFileDelegate h)
      {
        // Without a callback, these proxies would never be used, so nothing is done.
        if (h == null) return;

        CyDictionary<string, List<CyDocLoc>> filesLocs = new CyDictionary<string, List<CyDocLoc>>();

        foreach (CyDocLoc loc in locs)
        {
          // Each file keeps only its last location, since the list is replaced rather than
          // appended to. The proxy then reveals or opens each distinct target once.
          filesLocs[loc.FileName] = new List<CyDocLoc>() { loc };
        }

        CyErr err;

        // One proxy instance is passed to the callback for all files.
        ICyLocDocument locDoc = new CyExternalDocLocProxy();

        foreach (string fileName in filesLocs.Keys)
        {
          // Only the boolean result is used. Targets that fail the check are skipped, and err is
          // not reported.
          if (CyFile.Exists(fileName, out err))
          {
            h(locDoc, filesLocs[fileName]);
          }
        }
      }

      #endregion
    }

    #endregion CyExternalDocLocHandler

    #region CyWebpageDocLocHandler

    private class CyWebpageDocLocHandler : ICyDocLocHandler
    {
      #region CyWebpageDocLocProxy

      private class CyWebpageDocLocProxy : CyLocDocumentProxy
      {
        #region CyLocDocument Members

        public override void GoToLocs(IList<CyDocLoc> locations)
        {
          foreach (CyDocLoc loc in locations)
          {
            // For this handler, FileName holds the page address, not a path on disk.
            CyWinShell.OpenWebPage(loc.FileName);
          }
        }

        #endregion CyLocDocument Members
      }

      #endregion CyWebpageDocLocProxy

      #region ICyDocLocHandler Members

      public Guid Guid
      {
        get { return CyDocLoc.WEBPAGE_DOCLOC_HANDLER_GUID; }
      }

      public void HandleDocLocs(WellaTo fwk,
        List<CyDocLoc> locs,
        bool openIfClosed,
        bool focusFirstDoc,
        bool selectLocRange,
        HandleDocLocsByFileDelegate h)
      {
        if (h == null) return;

        CyDictionary<string, List<CyDocLoc>> filesLocs = new CyDictionary<string, List<CyDocLoc>>();

        foreach (CyDocLoc loc in locs)
        {
          // Same last-location-wins grouping as the external handler, so each distinct address is
          // opened once.
          filesLocs[loc.FileName] = new List<CyDocLoc>() { loc };
        }

        ICyLocDocument locDoc = new CyWebpageDocLocProxy();

        // Unlike the external handler, there is no existence check, so every distinct address
        // reaches the callback.
        foreach (string fileName in filesLocs.Keys)
        {
          h(locDoc, filesLocs[fileName]);
        }
      }

      #endregion
    }

    #endregion CyWebpageDocLocHandler

    #region Members

    /// <summary>
    /// Passed unchanged to every handler call, so handlers reach the document manager through it.
    /// </summary>
    private WellaTo m_framework;

    private Dictionary<Guid, ICyDocLocHandler> m_handlers;

    [CyNonSerializable]
    private DateTime m_reloadQueryTime = DateTime.MinValue;

    #endregion Members

    #region Constructor
    /// <summary>
    /// The three built-in handlers are registered first. A later RegisterHandler call with one of
    /// their GUIDs replaces it.
    /// </summary>
    public CyDocLocMgr(WellaTo fmk)
    {
      m_framework = fmk;

      m_handlers = new Dictionary<Guid, ICyDocLocHandler>();
      this.RegisterHandler(new CyDocMgrDocLocHandler());
      this.RegisterHandler(new CyExternalDocLocHandler());
      this.RegisterHandler(new CyWebpageDocLocHandler());
    }
    #endregion Constructor

    public void RegisterHandler(ICyDocLocHandler handler)
    {
      // Registering a handler under an existing GUID replaces the earlier one.
      m_handlers[handler.Guid] = handler;
    }

    public void GoTo(CyDocLoc loc)
    {
      // A single location is wrapped in an array so it follows exactly the same path as the list
      // overload.
      CyDocLoc[] locs = new CyDocLoc[] { loc };

      // GoTo opens closed files and focuses the first document, and never takes the select-range
      // path.
      this.HandleDocLocsByGuid(locs, true, true, false,
        delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
        {
          doc.GoToLocs(fileLocs);
        });
    }

    public void GoTo(IEnumerable<CyDocLoc> locs)
    {
      this.HandleDocLocsByGuid(locs, true, true, false,
        delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
        {
          doc.GoToLocs(fileLocs);
        });
    }

    /// <summary>
    /// Public callers cannot request the select-range path, because false is always passed for it.
    /// </summary>
    public void HandleDocLocs(IEnumerable<CyDocLoc> locs, 
      bool openIfClosed, 
      bool focusFirstDoc, 
      HandleDocLocsByFileDelegate h)
    {
      this.HandleDocLocsByGuid(locs, openIfClosed, focusFirstDoc, false, h);
    }

    private void HandleDocLocsByGuid(IEnumerable<CyDocLoc> locs, 
      bool openIfClosed, 
      bool focusFirstDoc, 
      bool selectLocRange,
      HandleDocLocsByFileDelegate h)
    {
      // Locations are routed by their handler GUID. Locations with an unregistered GUID are
      // dropped without a message.
      Dictionary<Guid, List<CyDocLoc>> handlerLocs = new Dictionary<Guid, List<CyDocLoc>>();

      // The input sequence is enumerated only once, here, before any handler runs.
      foreach (CyDocLoc loc in locs)
      {
        if (!handlerLocs.ContainsKey(loc.HandlerGuid))
        {
          handlerLocs[loc.HandlerGuid] = new List<CyDocLoc>();
        }

        handlerLocs[loc.HandlerGuid].Add(loc);
      }

      foreach (Guid guid in handlerLocs.Keys)
      {
        ICyDocLocHandler handler;

        // A GUID with no registered handler is passed over without error.
        if (!this.m_handlers.TryGetValue(guid, out handler)) continue;

        // Each handler is called once with all of its locations. The same open and focus flags
        // apply to every handler.
        handler.HandleDocLocs(this.m_framework, handlerLocs[guid], 
          openIfClosed, focusFirstDoc, selectLocRange, h);
      }
    }
  }
}

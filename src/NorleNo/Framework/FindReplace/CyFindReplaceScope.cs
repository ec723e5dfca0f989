/*
 * Abstract base for a find/replace scope. Derived classes supply the key, display name, validity
 * check, multi-file support and the documents to search through protected members, and the
 * explicit ICyFindReplaceScope implementation forwards each interface member to them. It also
 * offers a Changed event whose handler list is updated without locks, and a disposal pattern that
 * derived classes extend through Dispose(bool).
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Framework.FindReplace {
  public abstract class CyFindReplaceScope : ICyFindReplaceScope, IDisposable {
    protected abstract string Key { get; }
    protected abstract string DisplayName { get; }
    protected abstract bool IsValid (CyFindReplaceState state);
    protected abstract bool SupportsMultiFileSearching { get; }
    protected abstract IEnumerable<ICyFindReplaceDoc> GetDocuments ();

    /// <summary>
    /// Stays false unless a derived scope overrides it.
    /// </summary>
    protected virtual bool SupportsFindInSubFolders {
      get { return false; }
    }

    event EventHandler _Changed;
    public event EventHandler Changed {
      // Compare-and-swap retry loop: if another thread changes _Changed between the read and the
      // swap, eh receives the new list and the combine is redone against it, so no concurrent add
      // or remove is lost.
      add {
        EventHandler eh = _Changed;
        EventHandler nh;
        do {
          nh = eh;
          EventHandler c = (EventHandler) Delegate.Combine (nh, value);
          eh = System.Threading.Interlocked.CompareExchange<EventHandler> (ref _Changed, c, nh);
        } while (eh != nh);
      }
      remove {
        EventHandler eh = _Changed;
        EventHandler nh;
        do {
          nh = eh;
          EventHandler c = (EventHandler) Delegate.Remove (nh, value);
          eh = System.Threading.Interlocked.CompareExchange<EventHandler> (ref _Changed, c, nh);
        } while (eh != nh);
      }
    }

    /// <summary>
    /// Raises Changed through CyBasic.RaiseEvent with this scope as the sender.
    /// </summary>
    protected virtual void OnChanged (EventArgs e) {
      NorleNo.Common.Base.CyBasic.RaiseEvent (_Changed, this, e);
    }

    #region ICyFindReplaceScope implementation

    string ICyFindReplaceScope.Key {
      get { return Key; }
    }

    string ICyFindReplaceScope.DisplayName {
      get { return DisplayName; }
    }

    bool ICyFindReplaceScope.IsValid(CyFindReplaceState state) {
      return IsValid (state);
    }

    bool ICyFindReplaceScope.SupportsFindInSubFolders {
      get { return SupportsFindInSubFolders; }
    }

    bool ICyFindReplaceScope.SupportsMultiFileSearching {
      get { return SupportsMultiFileSearching; }
    }

    IEnumerable<ICyFindReplaceDoc> ICyFindReplaceScope.GetDocuments () {
      return GetDocuments ();
    }

    #endregion

    #region IDisposable implementation

    /// <summary>
    /// wasUser is true when called from Dispose() and false when called from the finalizer.
    /// </summary>
    protected virtual void Dispose (bool wasUser) {
      // To be overridden in derived classes
    }

    /// <summary>
    /// Releases all resources used by this <see cref="NorleNo.Framework.FindReplace.CyFindReplaceScope"/>
    /// </summary>
    public void Dispose() {
      Dispose (true);
      GC.SuppressFinalize (this);
    }

    /// <summary>
    /// Releases all resources used by this <see cref="NorleNo.Framework.FindReplace.CyFindReplaceScope"/>
    /// </summary>
    ~CyFindReplaceScope() {
      Dispose (false);
    }

    #endregion
  }
}

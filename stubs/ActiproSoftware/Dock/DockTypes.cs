// A stand-in for the Actipro library's UIStudio.Dock enums, interfaces, event arguments and
// renderers, written from this program's callers.
using System;
using System.Drawing;

namespace ActiproSoftware.UIStudio.Dock
{
    /// <summary>Where and how a tool window is shown.</summary>
    public enum ToolWindowState
    {
        Default, Hide, Tabbed, Attached, AutoHide, Float, Floating,
        TabbedDocument,
        /// <summary>Docked in the host: the same state as Tabbed.</summary>
        Docked = Tabbed, ActiveDocked = Tabbed,
        /// <summary>Shown in the document area: the same state as TabbedDocument.</summary>
        Document = TabbedDocument, DockedAsDocument = TabbedDocument,
    }

    /// <summary>How a window is docked against a target (the manager's host or another window).</summary>
    public enum DockOperationType
    {
        None,
        /// <summary>The "no docking" value of a default dock setting.</summary>
        DockTop = None,
        LeftOuter, TopOuter, RightOuter, BottomOuter,
        LeftInner, TopInner, RightInner, BottomInner,
        Left, Top, Right, Bottom,
        DockToBottom, DockRight, SplitLeft, DockedFillLeft,
        Tabbed, DockAsTab, Around, Dock, InitialDockReference,
        Floating, FloatLeft, FloatInLayout,
    }

    public enum DockObjectType { DockManager, ToolWindow, Document }

    public enum TabbedMdiWindowCloseReason { None, User, UserAction, ApplicationAction }

    public enum TabbedMdiWindowContextMenuItemType
    {
        Floating, Dockable, TabbedDocument, AutoHide, Hide, Close,
        NewHorizontalTabGroup, NewVerticalTabGroup, MoveToNextTabGroup, MoveToPrevTabGroup,
    }

    public enum DocumentMdiStyle { TabbedDocuments, StandardMdi }

    public enum TabbedMdiContainerButtonStyle { Cascading, Close, None }

    /// <summary>Something a window can be docked against.</summary>
    public interface IDockObject
    {
        DockManager DockManager { get; }
        DockObjectType DockObjectType { get; }
    }

    public class TabbedMdiWindowEventArgs : EventArgs
    {
        public TabbedMdiWindowEventArgs(TabbedMdiWindow window) { TabbedMdiWindow = window; }
        public TabbedMdiWindow TabbedMdiWindow { get; }
    }

    public class TabbedMdiWindowClosingEventArgs : TabbedMdiWindowEventArgs
    {
        public TabbedMdiWindowClosingEventArgs(TabbedMdiWindow window, TabbedMdiWindowCloseReason reason) : base(window) { Reason = reason; }
        public TabbedMdiWindowCloseReason Reason { get; }
        public bool Cancel { get; set; }
    }

    public class TabbedMdiWindowContextMenuEventArgs : TabbedMdiWindowEventArgs
    {
        public TabbedMdiWindowContextMenuEventArgs(TabbedMdiWindow window, Point location) : base(window) { Location = location; }
        /// <summary>Screen location of the click.</summary>
        public Point Location { get; }
        public bool Cancel { get; set; }
    }

    public delegate void TabbedMdiWindowEventHandler(object sender, TabbedMdiWindowEventArgs e);
    public delegate void TabbedMdiWindowClosingEventHandler(object sender, TabbedMdiWindowClosingEventArgs e);
    public delegate void TabbedMdiWindowContextMenuEventHandler(object sender, TabbedMdiWindowContextMenuEventArgs e);

    /// <summary>Paints the docking frames; the plain Windows Forms look is used here.</summary>
    public class DockRenderer : IDisposable
    {
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class VisualStudio2005DockRenderer : DockRenderer { }
}

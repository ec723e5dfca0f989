using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /*
        Work-around for Microsoft bug where Panel will throw a StackOverflowException

        Here's the story from the bug database:

        Caused by bug in the panel control. If the parent of the panel is resized
        before the panel is fully loaded (e.g. This.Handle has not been called first)
        and the results are too large for the screen then this.BeginInvoke will
        create an infinite loop since the |this.Handle.get = null|.
    */
    public class CyBugFixPanel : Panel
    {
        protected override void OnSizeChanged(EventArgs e)
        {
            // Reading Handle forces the window handle to exist, which BeginInvoke needs.
            IntPtr handle = Handle;

            // Defers the base handler to the message loop, so SizeChanged subscribers run after
            // the current resize has returned.
            BeginInvoke(new MethodInvoker(()=>BaseOnSizeChanged(e)));
        }

        private void BaseOnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
    }
}

/*
 * Toggle button that shows "-" when expanded and "+" when collapsed. A click flags the change as
 * user-made, flips Collapsed, and only then runs the normal Click handlers, so they already see
 * the new state. The Collapsed setter updates the text and raises CollapsedStateChanged only when
 * the value differs.
 */
#region Using directives
using System;
using NorleNo.Common.Base;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
#endregion

namespace NorleNo.Common.Base.Controls
{
  [ToolboxBitmap(typeof(Button)), ToolboxItem(true)]
  public class CyCollapseButton : Button
  {
    public static readonly Size DeafultSize = new Size(18, 18);

    public CyCollapseButton()
    {
      this.Size = CyCollapseButton.DeafultSize;
      this.Padding = new Padding(0);
      this.Margin = new Padding(0);
      this.FlatStyle = FlatStyle.System;

      // Writing the field directly skips the setter, so no change event fires during construction.
      m_collapsed = false;
      this.Text = "-";
    }

    protected override void OnClick(EventArgs e)
    {
      UserChangedCollapsedState = true;

      Collapsed = !Collapsed;

      base.OnClick(e);
    }

    /// <summary>
    /// Takes the same path as a real click, so it also sets UserChangedCollapsedState.
    /// </summary>
    public void pvt_RaiseClickEvent()
    {
      this.OnClick(EventArgs.Empty);
    }

    private readonly object m_lock = new object();

    private bool m_collapsed;
    private EventHandler m_collapsedStateChanged;
    public event EventHandler CollapsedStateChanged
    {
      add
      {
        // Handlers are combined under a private lock.
        lock (m_lock)
        {
          m_collapsedStateChanged = m_collapsedStateChanged + value;
        }
      }

      remove
      {
        lock (m_lock)
        {
          m_collapsedStateChanged = m_collapsedStateChanged - value;
        }
      }
    }

    public bool Collapsed
    {
      get
      {
        return m_collapsed;
      }
      set
      {
        if (m_collapsed != value)
        {
          m_collapsed = value;
          Text = m_collapsed ? "+" : "-";

          CyBasic.RaiseEvent(m_collapsedStateChanged, this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Becomes true only in OnClick; assigning Collapsed from code leaves it unchanged.
    /// </summary>
    private bool m_userChangedCollapsedState;
    public bool UserChangedCollapsedState
    {
      get { return m_userChangedCollapsedState; }
      private set { m_userChangedCollapsedState = value; }
    }
  }
}

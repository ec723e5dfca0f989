/*
 * Options page contract: a WinForms control, a Dirty event, plus apply and reset-to-defaults
 * hooks.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Extensions.Common
{
    public interface ICyExtOptionControl_v1
    {
        event EventHandler Dirty;
        Control Control { get; }
        void OnApplyOk();
        void ResetToDefaults();
    }
}

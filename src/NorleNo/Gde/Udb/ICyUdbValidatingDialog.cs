using System.Windows.Forms;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// A UDB dialog whose fields are checked as they are edited (CyUdbVldDlg): errors and warnings
    /// are shown next to the fields, and the dialog does not close with OK while an error remains.
    /// The dialog also filters its own names out of the in-use check.
    /// </summary>
    public interface ICyUdbValidatingDialog : ICyHdlNameExtraProvider
    {
        event FormClosingEventHandler FormClosing;
        ErrorProvider ErrorProvider { get; }
        ErrorProvider WarningProvider { get; }
        DialogResult DialogResult { get; }
        Control.ControlCollection Controls { get; }
        CyUdbModel UdbModel { get; }
        /// <summary>How many times the data was pushed into the dialog (CyUdbVldDlg.PushComplete).</summary>
        int PushCompleteCount { get; set; }
    }
}

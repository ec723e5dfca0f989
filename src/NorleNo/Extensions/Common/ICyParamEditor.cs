using System;
using System.Windows.Forms;

using NorleNo.Extensions.Gde;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// Called with the editor and the parameter whose expression was just committed, so a
    /// customizer can refresh dependent controls.
    /// </summary>
    public delegate void CyParamExprDelegate(ICyParamEditor custEditor, CyCompDevParam param);

    /// <summary>
    /// Returns true for a parameter that should appear on a default page.
    /// </summary>
    public delegate bool CyParamFilterDelegate(CyCompDevParam param);

    /// <summary>
    /// Filter that also receives the expression text, so the decision can depend on the value as
    /// well as the parameter.
    /// </summary>
    public delegate bool CyParamExprFilterDelegate(CyCompDevParam param, string expr);

    public interface ICyParamEditor
    {
        #region Properties
        /// <summary>
        /// Single-parameter commit callback; ParamExprsCommittedDelegate below receives a batch of
        /// commits in one argument.
        /// </summary>
        CyParamExprDelegate ParamExprCommittedDelegate { get; set;}
        
        Action<CyParamExprsCommittedArgs> ParamExprsCommittedDelegate { get; set; }

        /// <summary>
        /// When set display form will intercept help requests and redirect to this delegate
        /// becuase the actual handler will not have access to the params. If null the redirect will
        /// not occur and help requests will be handled as usual.
        /// </summary>
        CyHelpDelegate InterceptHelpRequest { get;set;}

        /// <summary>
        /// Default value of false. When true will set the dragging dragging size to match the big editor size
        /// </summary>
        bool UseBigEditor { get;set;}
        #endregion

        #region Methods
        /// <summary>
        /// Displays form as a modal dialog
        /// </summary>
        /// <returns>Result of this dialog</returns>
        DialogResult ShowDialog();

        /// <summary>
        /// Initialize the display form and add the control passed to be embedded in the contents area.
        /// </summary>
        void AddControl(Control control);
        #endregion
    }

    /// <summary>
    /// Returns a bool so the interceptor can report whether it handled the help request.
    /// </summary>
    public delegate bool CyHelpDelegate();
}

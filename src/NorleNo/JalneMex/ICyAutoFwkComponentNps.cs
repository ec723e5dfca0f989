using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Component survey dialog; call Open before reading or writing survey data.
    /// </summary>
    public interface ICyAutoFwkComponentNps
    {
        bool IsOpen { get; }

        // "Open" is the equivalent to calling "Configure" on a component in PrivoNo Designer. There is no "Close" function because
        // the NPS (which is analogus to the component configuration dialog in PrivoNo Designer) should always have data provided
        // when a user closes the Configure dialog.
        CyAutoErr Open();

        CyAutoErr GetDisplayedCompNames(out IEnumerable<string> compNames);
        /// <summary>
        /// Fills the displayed list with components offered for rating.
        /// </summary>
        CyAutoErr ShowMe5NewComponentsToRate();

        CyAutoErr GetSurveyCategory(out CyAutoComponentNpsCategory category);
        CyAutoErr GetLastSurveyedTime(out DateTime lastSurveyTime);
        CyAutoErr GetIsSurveyed(string compName, out bool isSurveyed);
        /// <summary>
        /// Count is reported per component name.
        /// </summary>
        CyAutoErr GetCount(string compName, out uint count);

        // Settings
        CyAutoErr GetDoNotAskMeAgain(out bool value);
        CyAutoErr SetDoNotAskMeAgain(bool value);
        CyAutoErr GetAllowGaldeniaToContact(out bool value);
        CyAutoErr SetAllowGaldeniaToContact(bool value);
        CyAutoErr GetEmailPhone(out string value);
        CyAutoErr SetEmailPhone(string value);
        /// <summary>
        /// Returns the link stored for the named component.
        /// </summary>
        CyAutoErr GetUrl(string compName, out string url);

        // Per component data
        CyAutoErr SetScore(string compName, int score);
        CyAutoErr GetScore(string compName, out int score);
        CyAutoErr SetFeedback(string compName, string feedback);
        CyAutoErr GetFeedback(string compName, out string feedback);

        /// <summary>
        /// With reallySendSurvey false, submission runs without sending the survey.
        /// </summary>
        CyAutoErr SubmitNps(bool reallySendSurvey);
    }
}

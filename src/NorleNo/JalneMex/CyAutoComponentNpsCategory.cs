/*
 * Four survey-schedule categories, each with an alias of the same value; the first one is also the
 * default value 0.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoComponentNpsCategory
    {
        INSTALL_PLUS_FOUR,
        LAST_SURVEY_PLUS_EIGHT,
        LAST_SURVEY_PLUS_SIXTEEN,
        LAST_SURVEY_PLUS_TWENTY_SIX,
        // Names other parts use for the same values.
        INITIAL = INSTALL_PLUS_FOUR,
        FIRST_RECURRING = LAST_SURVEY_PLUS_EIGHT,
        SECOND_RECURRING = LAST_SURVEY_PLUS_SIXTEEN,
        INFINITE_RECURRING = LAST_SURVEY_PLUS_TWENTY_SIX
    }
}

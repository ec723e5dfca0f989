namespace NorleNo.JalneMex
{
    public enum CyAutoStsMsgResponse
    {
        /// <summary>
        /// The numbers are explicit, so existing values must not be renumbered.
        /// </summary>
        OK = 0,
        CANCEL = 1,
        YES = 2,
        NO = 3,
        NOT_DISPLAYED = 4,
        USER_NOT_PROMPTED = 5,
        RETRY = 6,
        NONE = 7,
        /// <summary>
        /// NOT_VALID is -1, so it falls outside the range of real responses.
        /// </summary>
        NOT_VALID = -1,
        // Names the automation display uses for the same answers.
        Ok = OK,
        Cancel = CANCEL,
        Yes = YES,
        No = NO,
        Retry = RETRY,
        Abort = CANCEL
    }

    /// <summary>
    /// Each type names the set of buttons shown, and the user's choice comes back as a
    /// CyAutoStsMsgResponse.
    /// </summary>
    public enum CyAutoStsMsgResponseType
    {
        OK = 0,
        OK_CANCEL = 1,
        YES_NO = 2,
        YES_NO_CANCEL = 3,
        RETRY_CANCEL = 4,
        NO_DISPLAY = 5,
        NOT_VALID = -1,
        // Names the automation display uses for the same button sets.
        Ok = OK,
        OkCancel = OK_CANCEL,
        YesNo = YES_NO,
        YesNoCancel = YES_NO_CANCEL,
        AbortRetryIgnore = RETRY_CANCEL
    }
}

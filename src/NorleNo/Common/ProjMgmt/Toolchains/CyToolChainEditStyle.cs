namespace NorleNo.Common.ProjMgmt.Toolchains
{
    // NOTE: used by the UI to tell how to show a setting
    public enum CyToolChainEditStyle
    {
        COMBO_SELECTION,            //! Display the setting as a selection out of list
                                    //! The values included in the list are up to
                                    //! the user.
        TEXT,                       //! Display an editable text box, the value is any
                                    //! arbitrary text the user types.

        LIST,                       //! Display a QSetting object, where the user can 
                                    //! only add, edit and/or remove individual
                                    //! settings from the list
        PATH_LIST,                 //! Used to display a list of paths only

        /// <summary>
        /// FILE_LIST, FILE and DIRECTORY pick a file or folder picker; NO_EDIT shows the value
        /// read-only.
        /// </summary>
        FILE_LIST,

        FILE,

        DIRECTORY,

        NO_EDIT
    }
}

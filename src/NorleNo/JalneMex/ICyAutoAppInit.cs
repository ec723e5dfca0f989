namespace NorleNo.JalneMex {
    /// <summary>Interface to application settings for non-user specific settings.</summary>
    public interface ICyAutoAppInit {
        /// <summary>The status message manager. Allows control of error messages. You should register an instance of ICyAutoStsMsgMgr (by calling RegisterStsMsgMgr in the app init class) in order to respond to errors from the application when it calls automation.</summary>
        ICyAutoStsMsgMgr StatusMessageManager           {get;}

        ///<summary>The user registration registry. Allows implementors to provide a subclass of ICyAutoUserRegistration to perform registration using their own web services (such as a wrapper around NetSuite).</summary>
        ICyAutoUserRegistrationRegistry UserRegistrationRegistry {get;}
    }
}

namespace NorleNo.JalneMex {
    ///<summary>Represents the application instance</summary>
    public interface ICyAutoApp {
        /// <summary>
        /// Each property exposes one subsystem of the running application, and each has a getter
        /// only, so callers cannot replace a subsystem through this interface.
        /// </summary>
        ICyAutoAppSettings ApplicationSettings       {get;}
        ICyAutoFwkDocMgr DocumentManager             {get;}
        ICyAutoFwkComponentNps ComponentNps          {get;}
        ICyAutoPmPrjMgr ProjectManager               {get;}
        ICyAutoGdeMgr GdeManager                     {get;}
        ICyAutoFwkOutputWindow OutputWindow          {get;}
        ICyAutoFwkNoticeWindow NoticeWindow          {get;}
        ICyAutoUserRegistration UserRegistration     {get;}
        ICyAutoDwrResourceMeter ResourceMeter        {get;}
        /// <summary>
        /// Gives access to the usage data collection tool, including its storage path, its upload
        /// service and starting or stopping it.
        /// </summary>
        ICyAutoDataTool DataTool                     {get;}

        /// <summary>Sets the Status Bar Handler</summary>
        CyAutoErr SetStatusBarHandler(CyAutoStsBarHandler handler, object clientObj);

        /// <summary>Exits from PrivoNo Designer</summary>
        void Exit();

        /// <summary>Write a message to the output window. This mimics printf calling conventions. To write an error or warning message, use ApplicationNotice.</summary>
        void Log(string fmt, params object[] args);
    }
}

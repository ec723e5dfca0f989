using System;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// The start of the program: the graphical application, the splash screen while the
    /// framework and its plugins load (conf/&lt;exe&gt;.plugins), then the main form.
    /// </summary>
    public static class NorleNoProgram
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            CyApp app = new CyApp(args, true);
            CySplashScreen.ShowSplashScreen();
            CySplashScreenForm.Shown.WaitOne(10000);

            WellaTo framework = new WellaTo();
            WellaTo.MainFramework = framework;
            app.AppForm = framework.Form;
            framework.LoadPlugins();
            // The default perspective builds the main menu from the framework's and the plugins'
            // merge requests, sets the toolbars and opens the requested tool windows.
            framework.StartNewPerspective(WellaTo.DefaultPerspectiveName);

            CySplashScreen.CloseSplashScreen();
            Application.Run(framework.Form);
            app.OnAppExit();
            return 0;
        }
    }
}

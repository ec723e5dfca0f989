using System;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub;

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
            if (args.Length > 0 && args[0] == CyGdbStubProgram.ARG_STUB) return CyGdbStubProgram.StubMain(args);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            CyApp app = new CyApp(args, true);
            CySplashScreen.ShowSplashScreen();
            CySplashScreenForm.Shown.WaitOne(10000);

            WellaTo framework = StartFramework(app);
            // Leaving the default perspective when the main form closes stores its layout, which
            // FormClosed then writes to the settings for the next start.
            framework.Form.FormClosing += (sender, e) => { if (!e.Cancel) framework.EndCurrentPerspective(); };

            // The usage-data queue is sent from a background monitor while the program runs.
            framework.StartDataToolQueueMonitor();

            CySplashScreen.CloseSplashScreen();
            Application.Run(framework.Form);
            framework.StopDataToolQueueMonitor();
            app.OnAppExit();
            return 0;
        }

        /// <summary>
        /// Creates the framework and its main form, loads the plugins and starts the default
        /// perspective, which builds the main menu from the framework's and the plugins' merge
        /// requests, sets the toolbars and opens the requested tool windows.
        /// </summary>
        public static WellaTo StartFramework(CyApp app)
        {
            WellaTo framework = new WellaTo();
            WellaTo.MainFramework = framework;
            app.AppForm = framework.Form;
            framework.LoadPlugins();
            framework.StartNewPerspective(WellaTo.DefaultPerspectiveName);
            return framework;
        }
    }
}

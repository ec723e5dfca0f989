using System;
using System.Windows.Forms;
using System.Threading;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Use this class to display a splash screen.
    /// 
    /// Call ShowSplashScreen to start the screen showing up
    /// 
    /// Call CloseSplashScreen to... you know... close it
    /// 
    /// Call SetMessage to change the message (for a processing type message)
    /// </summary>
    public static class CySplashScreen
    {
        #region Members
        /// <summary>
        /// Reset to null only when the form closes, which is what lets ShowSplashScreen start a new
        /// thread after a close.
        /// </summary>
        static Thread m_splashThread = null;
        static CySplashScreenForm m_form;
        static readonly object m_lock = new object();
        static bool m_closeRequested;
        static bool m_shown;
        #endregion
          
        #region Methods
        #region Public
        /// <summary>
        /// Method for showing a splash screen.
        /// 
        /// This should ONLY be called from the UI Thread.
        /// 
        /// This method creates a new thread and shows the splash screen
        /// </summary>
        public static void ShowSplashScreen()
        {
            // A second call while the splash is showing does nothing.
            if ( m_splashThread == null )
            {
                //as much as we'd like to display a splash screen - nothing runs when this is doing its thing.
                //it tends to cause problems.

                //So instead we're going to create a thread to handle it.
                lock ( m_lock )
                {
                    m_closeRequested = false;
                }
                m_splashThread = CyBasic.CreateThreadWithInvariantCulture( _showSplashScreen );
                
                // The splash thread runs as a background thread so it never keeps the process
                // alive, and it uses STA because it hosts a Windows Forms dialog.
                m_splashThread.IsBackground = true;
                m_splashThread.SetApartmentState( ApartmentState.STA );
                m_splashThread.Name = "Splash Screen";
                m_splashThread.Start();
            }
        }

        /// <summary>
        /// Set the message to display on the splash screen
        /// </summary>
        /// <param name="text">text to display</param>
        public static void SetMessage( string text )
        {
            // Reads the field once, because the splash thread can clear it between the null check
            // and the call.
            var form = m_form;
            if ( form != null )
            {
                // The form is asked to update its own text; crossing to the splash thread is left
                // to SetText.
                form.SetText( text );
            }
        }
        #region CloseSplashScreen
        /// <summary>
        /// Method for closing the splash screen.
        /// 
        /// Can be called from any thread.
        /// </summary>
        public static void CloseSplashScreen()
        {
            //We are going to allow this method to take the thread we are going to block on while we wait
            //for the message closing.  
            //
            //Should be okay, we always know if we've closed/started a splash screen.
            CySplashScreenForm form;
            lock ( m_lock )
            {
                if ( !m_shown )
                {
                    m_closeRequested = true;
                    return;
                }
                form = m_form;
            }
            if ( form != null )
            {
                // Before the form is shown on the splash thread, the close is recorded and
                // carried out by the splash thread once the form is shown.
                if ( form.InvokeRequired )
                {
                    // Posts the close to the splash thread and blocks until it has run, so the
                    // form is gone when this method returns.
                    IAsyncResult tempResult = form.BeginInvoke( new MethodInvoker( _closeSplashScreen ) );

                    using ( System.Threading.WaitHandle waiter = tempResult.AsyncWaitHandle )
                    {
                        waiter.WaitOne();
                    }
                }
                else
                {
                    _closeSplashScreen();
                }
            }
        }
        #endregion
        #endregion

        #region Private
        /// <summary>
        /// Method that is called from the thread so that we can show the splash screen
        /// </summary>
        private static void _showSplashScreen()
        {
            m_form = new CySplashScreenForm();
            ((Form)m_form).Shown += _onFormShown;
            // Runs the form's message loop on this thread until the form is disposed.
            m_form.ShowDialog();
        }

        private static void _onFormShown( object sender, EventArgs e )
        {
            lock ( m_lock )
            {
                if ( !m_closeRequested )
                {
                    m_shown = true;
                    return;
                }
            }
            // Posted like a close from another thread, so the form is disposed from its message
            // loop, not while ShowDialog is still starting it.
            m_form.BeginInvoke( new MethodInvoker( _closeSplashScreen ) );
        }

        #region CloseSplashScreen
        /// <summary>
        /// Method that is called from Control.Invoke method on the UI form.  Closes the form.
        /// </summary>
        private static void _closeSplashScreen()
        {
            if ( m_form != null )
            {
                lock ( m_lock )
                {
                    m_shown = false;
                }
                m_form.Dispose();
                m_form = null;
                m_splashThread = null;
            }
        }
        #endregion // CloseSplashScreen
        #endregion
        #endregion
    }
}

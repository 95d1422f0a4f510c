using System;
using System.Windows;

 
namespace App.Catalog
{
    /// <summary>
    /// Exception handler.
    /// </summary>
    internal class ErrorReporter
    {
        #region Attributes
        /// <summary>
        /// This class is a singleton.
        /// </summary>
        private static ErrorReporter mSingleton;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorReporter"/> class.
        /// </summary>
        private ErrorReporter()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the singleton.
        /// </summary>
        /// <value>The singleton.</value>
        public static ErrorReporter Instance {
            get
            {
                // Created on first use. The instance holds no state, so every caller gets the same
                // behaviour.
                if ( mSingleton == null )
                {
                    mSingleton = new ErrorReporter();
                }
                return mSingleton;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the message and log.
        /// </summary>
        /// <param name="Ex">The ex.</param>
        public void Report(Exception Ex)
        {
            // UnlicensedException and ReportException are shown to the user only and never logged;
            // every other exception is shown as an error and then logged.
            if ( Ex is UnlicensedException )
            {
                MessageBox.Show( Ex.Message, NativeWindowHelper.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation );
                return;
            }
            
            if ( Ex is ReportException ) {
                MessageBox.Show(Ex.Message, NativeWindowHelper.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            MessageBox.Show( "ShowMessageAndLog " + Ex.Message, "Sync Server Assertion",
                MessageBoxButton.OK, MessageBoxImage.Error);
          
            // Record the error to the log whenever an exception is thrown.
            this.LogException( Ex );
        }
        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="Ex">The ex.</param>
        public void LogException(Exception Ex)
        {
            // log exception to attached log...
            SessionLogger.Current.LogException( Ex );
        }
        #endregion
    }
}

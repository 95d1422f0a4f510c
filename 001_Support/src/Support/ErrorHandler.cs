/*
 * A single shared handler that turns exceptions into message boxes according to their type, and
 * writes them to the log through LogWriter.Current. Only ReportStateException also ends the
 * process.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace Support
{
	internal class ErrorHandler
	{
		private static ErrorHandler instance;

		public static ErrorHandler Instance
		{
			get
			{
				// Created on first use.
				if (instance == null)
				{
					instance = new ErrorHandler();
				}
				return instance;
			}
		}

		private ErrorHandler()
		{
		}


		public void HandleException(System.Exception ex)
		{
			// The first matching type test decides the result. ReportDisabledException and
			// ReportException show only their message and are not logged.
			if (ex is ReportDisabledException)
			{
				MessageBox.Show(ex.Message, WindowHelper.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
            else if (ex is ReportException)
            {
                MessageBox.Show(ex.Message, WindowHelper.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (ex is ReportStateException) {
				// The message is shown and the exception logged before Environment.Exit(1) ends
				// the process, so the log entry is written first.
				MessageBox.Show(ex.Message + "\n\nUnable to continue. The application will now shut-down.", WindowHelper.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				LogException(ex);
				Environment.Exit(1);
			}
			else
			{
				// Any other exception type gets a generic title and prefix and is logged.
				MessageBox.Show("Sorry, an Unexpected Error Occurred.\n" + ex.Message, "Unexpected Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				LogException(ex);
			}

		}
		public void LogException(System.Exception ex)
		{
			LogWriter.Current.LogException(ex);
		}
		public void OpenSupportPage()
		{
			// Opens a fixed web address through the shell, passing the log file path as the start
			// arguments.
			Process.Start(new ProcessStartInfo("https://git.io/vS7sg", LogWriter.Current.LogFilePath) { UseShellExecute = true });
		}
	}

}

/*
 * Starts the application: it removes one recognised switch from the command-line arguments,
 * optionally shows a modal mailing-list prompt, then gives the remaining arguments to the main
 * window and shows it. Any exception raised during startup goes to the shared error handler.
 */
namespace IxbeFen
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using Support;


	public partial class App : Application
	{
		private void App_Startup(object sender, StartupEventArgs e)
		{
			try
			{
				List<string> args = new List<string>(e.Args);

				// The switch is removed from the list before the list is handed to the main
				// window, so the main window does not see it. When the switch is present, the temp
				// folder is ensured.
				if (this.RemoveArgument(args, StringTable.GetString( 11764)))
				{
					TempFolderState.EnsureTempFolder();
				}

				LogWriter errorLogger = LogWriter.Current;

				if(!MailingListForm.IsMailingListPromptSuppressed)
				{
					// While the modal prompt is the only window, explicit shutdown mode stops its
					// closing from ending the application before the main window exists. The
					// normal mode is restored afterwards.
					System.Windows.Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
					MailingListForm f = new MailingListForm(true);
					f.ShowDialog();
					System.Windows.Application.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
				}

				IxbeFen.MainWindow.Instance.CommandLineArguments = args;
				IxbeFen.MainWindow.Instance.Show();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private bool RemoveArgument(List<string> arguments, string argument)
		{
			for (int i = 0; i < arguments.Count; i ++)
			{
				// Each entry is upper-cased before the exact comparison. Only the first matching
				// entry is removed, and an empty list returns false.
				string thisArg = arguments[i].ToUpper();
				if (thisArg == argument)
				{
					arguments.RemoveAt(i);
					return true;
				}
			}
			return false;
		}
	}
}

using System;
using System.Windows;
using App.Catalog;
using Support;



namespace BriteVan
{
    /// <summary>
    /// Syncronization SyncServer.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // CommandLineArgs throws ReportDisabledException for /HELP and for bad or missing
            // switches. Report shows its text in a message box, and the application then shuts
            // down.
            try
            {
                // process the command line
                var cmd = new CommandLineArgs(e.Args);

                // create and show the main application window
                var server = new MainWindow(cmd.DatabasePath, cmd.PortNumber,
                    cmd.BroadcastPort, cmd.ConfigureFirewall);

                // Blocks until the main window closes, so Shutdown below runs only after that.
                server.ShowDialog();
            }
            catch (Exception X)
            {
                ErrorHandler.Instance.HandleException(X);
            }

            // shutdown application
            this.Shutdown();
        }
    }
}

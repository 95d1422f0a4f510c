/*
 * Handles application startup by processing command-line arguments and then always opening the
 * main window. The single recognised argument, -SetupFileAssociations, registers file
 * associations, and the main window still opens afterwards.
 */
using App.Contracts;
using KitBaseMigrationToolWindows.Properties;
using System.Windows;

namespace KitBaseMigrationToolWindows
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ProcessCommandLine(e);
            MainWindow m = new MainWindow();
            m.Show();
        }
        private void ProcessCommandLine(StartupEventArgs e)
        {
            // Nothing happens with zero arguments, and two or more arguments are ignored silently.
            // A single unknown argument shows a message box before the window opens.
            if (e.Args.Length > 0)
            {
                if (e.Args.Length == 1)
                {
                    if (e.Args[0] == "-SetupFileAssociations")
                    {
                        AppStarter.SetAssociation();
                        return;
                    }
                    MessageBox.Show("Unrecognized arguement");
                }
            }
        }
    }

}

/*
 * Edits a database's description, guide text and image orientation flag in a modal dialog. The
 * constructor copies these values from the database's Settings into the controls. Save writes the
 * controls back to that Settings object and closes with DialogResult true. Cancel closes without
 * writing anything.
 */
using System;
using System.Windows;
using CymeNex.Database;
using CymeNex.DatabasePersistence;
using IxbeFen.UserControls;
using Support;

namespace IxbeFen
{
    public partial class DatabaseProperties : Window
    {
        private DatabaseContext mDatabase = null;

        //------ Constructor -----------------------------------------

        public DatabaseProperties(DatabaseContext database)
        {
            this.InitializeComponent();
            mDatabase = database;

            DatabaseSettings databaseSettings = mDatabase.Settings;
            this.txtDescription.Text = databaseSettings.Description;
            this.txtDatabaseGuide.Text = databaseSettings.DatabaseGuide;
            this.chkHandleImageOrientation.IsChecked = databaseSettings.HandleImageOrientation;
        }

        //------ Event Handlers -------------------------------------------------------------

        private void CmdHelp_Click(object e, RoutedEventArgs f)
        {
            MainWindow.Instance.ShowHelpFormUserGuide("database_settings");
        }

        private void CmdCancel_Click(object e, RoutedEventArgs f)
        {
            try
            {
                // Closing without setting DialogResult makes ShowDialog return false, and the
                // edited control values are discarded.
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void CmdSave_Click(object e, RoutedEventArgs f)
        {
            try
            {
                DatabaseSettings databaseSettings = mDatabase.Settings;
                databaseSettings.Description = this.txtDescription.Text;
                databaseSettings.DatabaseGuide = this.txtDatabaseGuide.Text;
                // IsChecked is a nullable bool and Value is read directly, so the check box must
                // hold true or false at this point.
                databaseSettings.HandleImageOrientation = this.chkHandleImageOrientation.IsChecked.Value;

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}

/*
 * Dialog that creates a new copy of a database for synchronisation from a parent folder and a
 * name. Each edit of either text box runs UpdateDirectoryPaths, which asks DatabaseCreation for
 * the derived folder and file paths and shows them in two labels. Create New builds
 * DatabaseCreation again from the current text, opens a document from the source database's id,
 * and closes with a true result. The caller reads the new file path back through
 * NewCopyLocationFullPath.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxbeFen.UserControls;
using CymeNex;
using CymeNex.Sync;
using Microsoft.Win32;
using System.Windows.Forms;
using Support;

namespace IxbeFen
{
    public partial class SyncLocationNewCopyForm : Window
    {
        private DatabaseContext _databaseToCopy;

        public SyncLocationNewCopyForm(DatabaseContext databaseToCopy)
        {
            InitializeComponent();

            this._databaseToCopy = databaseToCopy;
            this.Title = "New Copy of " + databaseToCopy.Name + " for Synchronisation";
            txtName.Text = databaseToCopy.Name;
        }

        public string NewCopyLocationFullPath
        {
            get
            {
                // Reads the label, so it holds the path from the last UpdateDirectoryPaths call
                // that did not throw.
                return lblDatabaseFileFullPath.Text;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateDirectoryPaths();
        }

        private void txtLocationOfDatabaseFolder_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateDirectoryPaths();
        }

        private void UpdateDirectoryPaths()
        {
            try
            {
                // If the inputs make DatabaseCreation throw, the labels keep their earlier values.
                var kdPaths = new DatabaseCreation(txtLocationOfDatabaseFolder.Text, txtName.Text);
                lblDatabaseFolderFullPath.Text = kdPaths.DatabaseFolder;
                lblDatabaseFileFullPath.Text = kdPaths.DatabaseFilePath;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void btnCreateNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var kdPaths = new DatabaseCreation(txtLocationOfDatabaseFolder.Text, txtName.Text);
                // The opened document is disposed at once; this form does not keep it.
                kdPaths.OpenDocument(_databaseToCopy.DatabaseId, null).Dispose();
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller to keep its current location.
            this.DialogResult = false;
            this.Close();
        }

        private void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide("Tables/Synchronise Tables/Create a new Sync Link/Connect to Existing/Create New Copy");
        }

        private void btnChooseLocation_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Select the location of the KitBase Database Folder.";
                dialog.SelectedPath = txtLocationOfDatabaseFolder.Text;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Setting the text raises txtLocationOfDatabaseFolder_TextChanged, which
                    // refreshes the path labels.
                    txtLocationOfDatabaseFolder.Text = dialog.SelectedPath;
                }
            }
        }
    }
}

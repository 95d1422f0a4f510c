/*
 * Dialog that creates or edits one sync location for the database behind a DatabaseTabs control. A
 * null SyncLocation means new mode, with all four sync options ticked; otherwise the fields start
 * from the given location. The location path is typed, picked from an existing file, or filled
 * from SyncLocationNewCopyForm, which creates a new copy. Save checks that the path names an
 * existing file, builds a fresh SyncLocation, and then either adds it to the database options or
 * swaps it in for the original instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxbeFen.UserControls;
using CymeNex.Sync;
using CymeNex;
using Microsoft.Win32;
using System.IO;
using Support;


namespace IxbeFen
{
    public partial class SyncLocationForm : Window
    {
        private DatabaseTabs _tabsControl;
        /// <summary>
        /// Location being edited, or null in new mode; Save uses it to choose between AddLocation
        /// and ReplaceLocation.
        /// </summary>
        private SyncLocation _syncLocation;

        public SyncLocationForm(DatabaseTabs tabsControl) : this(tabsControl, null)
        {           
        }

        public SyncLocationForm(DatabaseTabs tabsControl, SyncLocation syncLocation)
        {
            InitializeComponent();
            this._tabsControl = tabsControl;
            this._syncLocation = syncLocation;

            if (syncLocation != null)
            {
                txtName.Text = syncLocation.Name;
                txtLocation.Text = syncLocation.LocationFullPath;
                chkSyncDatabaseSettings.IsChecked = syncLocation.SynchroniseDatabaseSettings;
                chkSyncTableSettings.IsChecked = syncLocation.SynchroniseTableSettings;
                chkSyncForms.IsChecked = syncLocation.SynchroniseForms;
                chkSyncViews.IsChecked = syncLocation.SynchroniseViews;
            }
            else
            {
                chkSyncDatabaseSettings.IsChecked = true;
                chkSyncTableSettings.IsChecked = true;
                chkSyncForms.IsChecked = true;
                chkSyncViews.IsChecked = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
            // Selecting the whole name lets typing replace the prefilled text at once.
            txtName.SelectAll();
        }

        private void cmdNewLocation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var frm = new SyncLocationNewCopyForm(_tabsControl.Database) { Owner = this };
                var result = frm.ShowDialog();
                if (result == true)
                {
                    // Only a true dialog result copies the path, so closing the copy form leaves
                    // the current location unchanged.
                    txtLocation.Text = frm.NewCopyLocationFullPath;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdExistingLocation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new OpenFileDialog();
                dialog.Title = "Select an Existing KitBase Database.";
                dialog.InitialDirectory = CommandFileReader.DefaultFolder;
                // The filter takes the usual description|pattern form, with the first
                // CommandFileReader value as the text and the second as the extension after '*.'.
                dialog.Filter = CommandFileReader.DefaultNameOne + "|*." + CommandFileReader.DefaultNameTwo;

                var result = dialog.ShowDialog(this);
                if (result == true)
                {
                    txtLocation.Text = dialog.FileName;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //  Validation
                if (File.Exists(txtLocation.Text) == false)
                {
                    // Throwing here skips the save and the Close call; the catch below passes the
                    // exception to ErrorHandler and the window stays open for correction.
                    throw new ReportDisabledException("Please specify an existing KitBase Database file.");
                }

                var sl = new SyncLocation(txtName.Text, txtLocation.Text,
                    chkSyncDatabaseSettings.IsChecked.Value, chkSyncTableSettings.IsChecked.Value,
                    chkSyncForms.IsChecked.Value, chkSyncViews.IsChecked.Value);

                if (_syncLocation == null)
                {
                    _tabsControl.Database.Options.AddLocation(sl);
                }
                else
                {
                    // The original object is replaced by the new one rather than changed in place.
                    _tabsControl.Database.Options.ReplaceLocation(_syncLocation, sl);
                }

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult is not set, so ShowDialog returns false to the caller.
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide("Tables/Synchronise Tables/Create a new Sync Link/Connect to Existing/Create New Copy");
        }
    }
}

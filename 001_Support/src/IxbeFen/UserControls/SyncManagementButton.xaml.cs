/*
 * A button standing for one synchronisation location inside a DatabaseTabs control. Clicking it
 * opens a popup of options: synchronise with or without a confirmation, edit the location in a
 * SyncLocationForm, or remove it from the database options. The owning window, the tabs control
 * and the location are captured in the constructor and shared by every handler; edits and removals
 * finish by asking the tabs control to refresh its sync locations. The settings button is disabled
 * for as long as the popup is open.
 */
using System;
using System.Windows;
using CymeNex.Sync;
using Support;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for SyncManagementButton.xaml
    /// </summary>
    public partial class SyncManagementButton
    {
        /// <summary>
        /// Owning window for dialogs, the tabs control that performs synchronisation and holds the
        /// database, and the location this button represents.
        /// </summary>
        private Window owner;
        private DatabaseTabs parent;
        private SyncLocation synchronisation;

        public SyncManagementButton(Window owningWindow, DatabaseTabs tabsControl, SyncLocation syncLocation)
        {
            InitializeComponent();

            owner = owningWindow;
            parent = tabsControl;
            synchronisation = syncLocation;

            txtSyncLocationNameName.Text = syncLocation.Name;
            buttonSync.ToolTip = "Synchronise With " + syncLocation.LocationFullPath + "!\r\nRight Click For More Options!";            
        }

        void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popup.IsOpen = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        void syncSyncClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The confirmation is parented to the owning window; only a Yes answer goes on to
                // synchronise.
                var dlgResult = MessageBox.Show(owner, "Are you sure you want to overwrite and\r\nsynchronise '" + synchronisation.Name + "'?", "Are You Sure?", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (dlgResult == MessageBoxResult.Yes)
                {
                    parent.Synchronise(synchronisation);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        void syncClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike syncSyncClick, this path synchronises straight away with no confirmation.
                parent.Synchronise(synchronisation);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
        
        void mnuEditClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var form = new SyncLocationForm(parent, synchronisation) {Owner = owner};
                form.ShowDialog();

                // DialogResult is a nullable bool, so only an explicit true (the form was
                // accepted) triggers the refresh.
                if (form.DialogResult == true)
                {
                    parent.RefreshSyncLocations();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        void mnuDeleteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlgResult = MessageBox.Show("Are you sure you want to remove\r\nthe synchronisation: '" + synchronisation.Name + "'?", "Remove Synchronisation?", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (dlgResult == MessageBoxResult.Yes)
                {
                    // The location is removed first so the refresh that follows works from the
                    // updated options.
                    parent.Database.Options.RemoveLocation(synchronisation);

                    parent.RefreshSyncLocations();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            // Paired with popup_Closed, which turns the settings button back on when the popup
            // closes.
            buttonSettings.IsEnabled = false;
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            buttonSettings.IsEnabled = true;
        }
    }
}

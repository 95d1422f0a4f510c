/*
 * Shows the name of the database's default tab and lets the user pick another one from a popup
 * menu built from the settings' tab list. Choosing an entry writes its id to Settings.DefaultTabId
 * and refreshes the label. DatabaseTabs.OpenTabs reads that id to choose which tab is selected.
 * While the popup is open, the drop-down button is disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxbeFen.UserInterface;
using Support;

namespace IxbeFen.UserControls
{
    public partial class DefaultTab : UserControl
    {
        private DatabaseContext database;

        public DefaultTab(DatabaseContext database)
        {
            this.database = database;

            this.InitializeComponent();
        }

        /// <summary>
        /// The label is filled on Loaded, and again after each menu choice.
        /// </summary>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            RefreshDefaultTabText();
        }

        private void RefreshDefaultTabText()
        {
            lblDefaultTab.Text = Strings.DefaultTab + this.database.Settings.DefaultTabName;
        }

        private void buttonDropDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu is rebuilt from the current tab list each time the popup opens, so
                // later changes to the settings show up.
                this.popupPanel.Children.Clear();

                foreach (TabItem2 tab in this.database.Settings.TabList)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Header = tab.Name;
                    menuItem.Tag = tab.Id;
                    // The check mark follows each entry's IsDefault flag.
                    if (tab.IsDefault == true)
                    {
                        menuItem.IsChecked = true;
                    }
                    menuItem.FontSize = lblDefaultTab.FontSize;
                    menuItem.Margin = new Thickness(2, 1, 2, 1);
                    menuItem.Padding = new Thickness(0, 3, 0, 3);
                    menuItem.Click += new System.Windows.RoutedEventHandler(this.MenuItemClick);

                    this.popupPanel.Children.Add(menuItem);

                    // Special case - a separator follows the entry with the empty id
                    if (tab.Id == Guid.Empty)
                    {
                        this.popupPanel.Children.Add(new Separator());
                    }
                }

                popup.IsOpen = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void MenuItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tag holds the Guid stored when the menu was built, and it is unboxed here.
                Guid selectedId = (Guid)((MenuItem)sender).Tag;
                this.database.Settings.DefaultTabId = selectedId;
                this.RefreshDefaultTabText();

                popup.IsOpen = false;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            // Disabling the button while the popup is open means it cannot be clicked to rebuild
            // the menu until the popup closes.
            buttonDropDown.IsEnabled = false;
        }

        private void PopupClosed(object sender, EventArgs e)
        {
            buttonDropDown.IsEnabled = true;
        }

    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using CymeNex.Database;
using IxbeFen.UserControls.TabContent.Interfaces;
using CymeNex.Design.View;
using Support;

namespace IxbeFen.UserControls.TabContent
{
    public partial class ViewSelectorPopupContent : UserControl
    {
        /// <summary>
        /// The table we are viewing
        /// </summary>
        Table table;

        /// <summary>
        /// The selected view Id. This has a default but it can be overridden by the user.
        /// </summary>
        Guid viewId = Guid.Empty;

        /// <summary>
        /// The thing that created us
        /// </summary>
        IViewSelectorPopupParent viewSelectorPopupParent;

        public ViewSelectorPopupContent(Table table, IViewSelectorPopupParent viewSelectorPopupParent)
        {
            InitializeComponent();
            this.table = table;
            this.viewSelectorPopupParent = viewSelectorPopupParent;
        }

        /// <summary>
        /// Prepare for first display
        /// </summary>
        public void Open()
        {
            // Disable both buttons before the refresh. Selecting the current view's group can
            // select a view, which enables them again only when exactly one view is selected.
            this.buttonApply.IsEnabled = false;
            this.buttonSetDefault.IsEnabled = false;
            this.RefreshViewGroupList();
            this.lstViews.Focus();
        }

        public void RefreshViewGroupList()
        {
            var viewGroups = this.table.AssociatedStorage.ViewGroups;
            this.lstViewGroups.DisplayMemberPath = "Name";
            this.lstViewGroups.SelectedValuePath = "Identifier";
            // Clearing ItemsSource first forces the list to rebind even when ViewGroupList returns
            // the same collection as before.
            this.lstViewGroups.ItemsSource = null;
            this.lstViewGroups.ItemsSource = viewGroups;

            //Select the view group of the currently selected view, if possible
            if (this.viewId != Guid.Empty && this.table.AssociatedStorage.ViewExists(this.viewId))
            {
                var currentView = this.table.AssociatedStorage.LoadView(this.viewId);
                foreach (var viewGroup in viewGroups)
                {
                    if (currentView.ViewGroup.Identifier == viewGroup.Identifier)
                    {
                        this.lstViewGroups.SelectedItem = viewGroup;
                        break;
                    }
                }
            }
        }

        #region Public Properties

        public Guid SelectedViewId
        {
            get
            {
                // Resolves the view once and caches it: first the parent's default, then the
                // default view of the table's default view group. An id that is not valid for
                // display falls back to Guid.Empty, so the next read tries again.
                if (this.viewId == Guid.Empty)
                {
                    this.viewId = this.viewSelectorPopupParent.DefaultViewId;
                    if (viewId == Guid.Empty)
                    {
                        string viewGroupIdentifierDefaultForThisTable = this.table.AssociatedStorage.Group;
                        this.viewId = this.table.AssociatedStorage.GetIdByName(viewGroupIdentifierDefaultForThisTable);
                    }
                    if (!this.table.AssociatedStorage.ViewExists(this.viewId))
                    {
                        this.viewId = Guid.Empty;
                    }
                }

                return this.viewId;
            }
        }


        #endregion


        /// <summary>
        /// Refresh the views of the selected view group and reselect the chosen view
        /// </summary>
        private void lstViewGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.UpdateViewListAndDefaultButtonStatus();
                // Rebuilding the views clears nothing chosen so far. The remembered view is
                // reselected, and a group that does not contain it ends up with no view selected.
                if (this.viewId != Guid.Empty)
                {
                    this.lstViews.SelectedValue = this.viewId;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Enable or disable the apply button depending on whether we have selected anything, and update the 
        /// "SetDefault" button accordingly.
        /// </summary>
        private void lstViews_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.buttonApply.IsEnabled = this.lstViews.SelectedItems.Count == 1;
                // Set Default follows Apply, so both need exactly one selected view. This is what
                // makes the Guid casts on SelectedValue possible.
                this.buttonSetDefault.IsEnabled = this.buttonApply.IsEnabled;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }

        }

        /// <summary>
        /// Close the popup.
        /// </summary>
        private void buttonChooseViewCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.viewSelectorPopupParent.ClosePopup(dialogResultOk: false);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Choose the selected view and set it as the calling table's primary view.
        /// Close the popup.
        /// </summary>
        private void buttonChooseViewApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // viewId is stored before closing, so SelectedViewId returns the applied view from
                // then on.
                this.viewId = ((ViewListItem)this.lstViews.SelectedItem).ViewId;
                this.viewSelectorPopupParent.ClosePopup(dialogResultOk: true);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Set the selected view as the default view.
        /// </summary>
        private void buttonSetDefaultView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.viewSelectorPopupParent.DefaultViewId = (Guid)this.lstViews.SelectedValue;
                // Rebuilds the list so the "**Default" marker moves to the new default view.
                this.UpdateViewListAndDefaultButtonStatus();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Clear the default view designation. We will not have a default view until a user sets one again.
        /// </summary>
        private void buttonClearDefaultView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.viewSelectorPopupParent.DefaultViewId = Guid.Empty;
                this.UpdateViewListAndDefaultButtonStatus();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void UpdateViewListAndDefaultButtonStatus()
        {
            var viewGroupIdentifier = this.lstViewGroups.SelectedValue as string;
            if (viewGroupIdentifier == null)
            {
                this.lstViews.ItemsSource = null;
                return;
            }
            // The selection is saved because replacing ItemsSource clears it.
            var selectedValue = this.lstViews.SelectedValue; //Save the selection to restore it after fetching the views
            var viewsInGroup = this.table.AssociatedStorage.GetViewsInGroup(viewGroupIdentifier);

            //Add "**Default" to the default view
            var idOfDefaultView = this.viewSelectorPopupParent.DefaultViewId;
            foreach (var viewInGroup in viewsInGroup)
            {
                // The marker is added to the names of the fetched items, so it shows in the list
                // through DisplayMemberPath.
                if (viewInGroup.ViewId == idOfDefaultView)
                {
                    viewInGroup.Name += "  **Default";
                }
            }

            this.lstViews.DisplayMemberPath = "Name";
            this.lstViews.SelectedValuePath = "ViewId";
            this.lstViews.ItemsSource = viewsInGroup;
            this.lstViews.SelectedValue = selectedValue;
            this.lstViews.Focus();
        }
    }
}

/*
 * Hosts a grid of rows from a references table, filtered to the row currently selected in a parent
 * table, with toolbar actions for adding, editing, deleting, undeleting, refreshing and switching
 * views. The owning view-group host drives it through IViewGroupController. Load sets up the view
 * controls, and ParentSelectionChanged records the parent row id that builds the
 * SimilarityRowFilter in every load specification. A view selector popup picks which stored view
 * the grid shows and reports back through IViewSelectorPopupParent. updateViewControls is the
 * central step: it resolves the selected view, loads or refreshes the grid with the current load
 * specification, then syncs the toolbar buttons.
 */
using CymeNex;
using CymeNex.Database;
using CymeNex.Design.View;
using IxbeFen.Utility;
using Support;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using IxbeFen.UserControls.TabContent.Interfaces;

namespace IxbeFen.UserControls.TabContent
{
    /// <summary>
    /// Interaction logic for ReferencesTab.xaml
    /// </summary>
    public partial class ReferencesTab : UserControl, IViewGroupController, IViewSelectorPopupParent
    {
        #region Local Vars

        private Window _owningWindow;

        private Table _parentItemTable;

        private Table _referencesTable;

        /// <summary>
        /// Guid.Empty means no parent row is selected. In that state updateViewControls clears and
        /// hides the grid and disables the record toolbar.
        /// </summary>
        private Guid _selectedParentId = Guid.Empty;

        /// <summary>
        /// Stays null until EnableSave is called. The save panel stays collapsed until then, so the
        /// save button is only visible once a callback is stored.
        /// </summary>
        private Action _saveFunction;

        #endregion Local Vars

        #region Properties

        /// <summary>
        /// Casts the popup's child, which the constructor sets to a ViewSelectorPopupContent. Every
        /// use of this property relies on that assignment having happened.
        /// </summary>
        private ViewSelectorPopupContent _viewSelectorContent
        {
            get { return (ViewSelectorPopupContent)popupChooseViewDown.Child; }
        }

        #endregion Properties

        #region Constructor

        public ReferencesTab(Window owningWindow, Table parentItemTable, Table referencesTable, IRowEditor parentChangeNotification)
        {
            // This call is required by the designer.
            InitializeComponent();

            _owningWindow = owningWindow;
            _parentItemTable = parentItemTable;
            _referencesTable = referencesTable;

            popupChooseViewDown.Child = new ViewSelectorPopupContent(_referencesTable, this);

            savePanel.Visibility = Visibility.Collapsed;

            // Filters start off, and the checkbox is set to mirror the grid's setting rather than
            // keeping its own default.
            this.dgRecords.FiltersEnabled = false;
            this.chkToggleFilters.IsChecked = this.dgRecords.FiltersEnabled;

            this.dgRecords.ParentChangeNotification = parentChangeNotification;
            this.dgRecords.RowDoubleClicked += this.dgRecords_RowDoubleClicked;
        }

        #endregion Constructor

        #region IViewSelectorPopupParent Implementation

        /// <summary>
        /// Closing the popup reloads the view controls only when the selection actually changed, so
        /// a cancelled choice leaves the grid untouched.
        /// </summary>
        void IViewSelectorPopupParent.ClosePopup(bool viewSelectionChanged)
        {
            popupChooseViewDown.IsOpen = false;

            if (viewSelectionChanged)
            {
                this.updateViewControls();
            }
        }

        /// <summary>
        /// Reads and writes the default view id directly on the references table's storage; nothing
        /// is cached in this control.
        /// </summary>
        Guid IViewSelectorPopupParent.DefaultViewId
        {
            get
            {
                return _referencesTable.AssociatedStorage.DefaultViewId;
            }
            set
            {
                _referencesTable.AssociatedStorage.DefaultViewId = value;
            }
        }

        #endregion IViewSelectorPopupParent Implementation

        #region Interface Implementation - IViewGroupController

        public void EnableSave(Action saveFunction)
        {
            savePanel.Visibility = Visibility.Visible;
            _saveFunction = saveFunction;
        }

        /// <summary>
        /// The create-view hint shows only when the storage holds no views. After that, the view
        /// controls and grid are brought up to date.
        /// </summary>
        public void Load()
        {
            createViewMessagePanel.Visibility = _referencesTable.AssociatedStorage.HasViews ? Visibility.Collapsed : Visibility.Visible;

            updateViewControls();
        }

        /// <summary>
        /// The id is always stored, but the grid is only reloaded while the hosting tab is
        /// selected. The field id and selected value arguments are not used here.
        /// </summary>
        public void ParentSelectionChanged(Guid viewGroupFieldId, string viewGroupSelectedValue, Guid selectedParentRowId)
        {
            _selectedParentId = selectedParentRowId;
            if (this.tabItemIsSelected)
                updateViewControls();
        }

        public void GridFormatChanged()
        {
            this.dgRecords.ApplyFormatting(ApplicationOptions.Instance);
        }

        #endregion Interface Implementation - IViewGroupController

        #region Event Handling

        private void button_Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _saveFunction.Invoke();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Acts as a toggle. Before opening, it closes the toolbar overflow and tells the selector
        /// content to open. Marking the event handled stops it from bubbling further.
        /// </summary>
        private void popupChooseViewDropDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (popupChooseViewDown.IsOpen)
                {
                    popupChooseViewDown.IsOpen = false;
                }
                else
                {
                    toolbarView.IsOverflowOpen = false;
                    popupChooseViewDown.IsOpen = true;
                    _viewSelectorContent.Open();
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the selected view in a modal designer owned by the host window. On OK the view is
        /// saved and the grid is force-reloaded. The view id is unchanged, so without the force
        /// updateViewControls would only refresh the rows.
        /// </summary>
        private void cmdEditView_Click(object sender, RoutedEventArgs e)
        {
            ViewDesigner viewDesigner = new ViewDesigner(_referencesTable.AssociatedStorage.LoadView(_viewSelectorContent.SelectedViewId));
            viewDesigner.Owner = _owningWindow;

            if (viewDesigner.ShowDialog() == true)
            {
                _referencesTable.AssociatedStorage.SaveView(viewDesigner.View);
                updateViewControls(true);
            }

        }

        private void ToolbarButton_Add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Guid.Empty as the row id asks for a new record. The TableFieldSource carries the
                // parent table and selected parent id as the value for the new item.
                openRecordForm(Guid.Empty, new TableFieldSource(_parentItemTable, _selectedParentId));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ToolbarButton_Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no row selected, only an information box is shown.
                Row selectedRow = dgRecords.SelectedRow;
                if (selectedRow != null)
                {
                    openRecordForm(selectedRow.Id);
                }
                else
                {
                    MessageBox.Show(Global.NoRecordSelectedMessage, Global.InformationMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ToolbarButton_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.DeleteSelectedRows();
                popupDeleteDropDown.IsOpen = false;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonDeleteDropDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.popupDeleteDropDown.IsOpen = true;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// The drop-down button is disabled while its popup is open. It is re-enabled on both
        /// Closed and Unloaded, so it is not left disabled if the popup goes away without closing.
        /// </summary>
        private void popupDeleteDropDown_Opened(object sender, EventArgs e)
        {
            try
            {
                this.buttonDeleteDropDown.IsEnabled = false;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void popupDeleteDropDown_Closed(object sender, EventArgs e)
        {
            try
            {
                this.buttonDeleteDropDown.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void popupDeleteDropDown_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.buttonDeleteDropDown.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// This menu item's checked state feeds currentLoadSpecification. The handler therefore
        /// clears filters and reloads the grid with the new specification, then re-evaluates which
        /// buttons are enabled.
        /// </summary>
        private void mnuDeleteDropDown_ViewDeleted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.popupDeleteDropDown.IsOpen = false;
                dgRecords.ClearFiltersAndReload(currentLoadSpecification);
                this.updateButtonsEnabled();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void mnuDeleteDropDown_Undelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.UndeleteSelectedRows();
                popupDeleteDropDown.IsOpen = false;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.Refresh(currentLoadSpecification, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Passes forceReloadView, so dgRecords.Load runs even when the same view is already shown
        /// instead of only refreshing rows.
        /// </summary>
        private void chkToggleFilters_CheckedOrUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.dgRecords.FiltersEnabled = (this.chkToggleFilters.IsChecked == true);
                this.updateViewControls(true);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ToolbarButton_ViewManager_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.ReloadView(currentLoadSpecification);
                updateButtonsEnabled();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ToolbarButton_FormDesigner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormDesignerForm.ShowFormDesigner(_owningWindow, _referencesTable);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ToolbarButton_Help_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide(Global.DataGridTopicId);
        }

        /// <summary>
        /// Errors here go to the status label instead of the shared error handler.
        /// </summary>
        private void dgRecords_RowsChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                this.lblStatus.Content = dgRecords.StatusText;
            }
            catch (Exception ex)
            {
                this.lblStatus.Content = ex.Message;
            }
        }

        private void dgRecords_RowDoubleClicked(View view, Guid rowId)
        {
            try
            {
                openRecordForm(rowId);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        #endregion Event Handling

        #region GUI

        /// <summary>
        /// Built fresh on each read from the deleted-items menu state and the parent selection.
        /// With a parent selected, the parent row is fetched from the table again each time; with
        /// none, the similarity filter gets null.
        /// </summary>
        private SortOptions currentLoadSpecification
        {
            get
            {
                return new SortOptions(this.mnuDeleteDropDown_ViewDeleted.IsChecked, new SimilarityRowFilter(this._selectedParentId == Guid.Empty ? null : _parentItemTable.GetTableRow(this._selectedParentId)));
            }
        }

        /// <summary>
        /// Example: with a parent selected and view A already in the grid, selecting A again only
        /// refreshes rows, while selecting B calls Load. With no valid view, or no parent selected,
        /// the grid is cleared, collapsed and its toolbar dimmed.
        /// </summary>
        private void updateViewControls(bool forceReloadView = false)
        {
            View view = null;
            // A selected id that no longer exists in storage is treated the same as no selection.
            if (_viewSelectorContent.SelectedViewId == Guid.Empty || !_referencesTable.AssociatedStorage.ViewExists(_viewSelectorContent.SelectedViewId))
            {
                txtViewGroup.Content = Global.DataGridView_NoViewSelectedMessage;
                txtViewName.Content = "";
                txtViewName.BorderThickness = new Thickness(0);
                cmdEditView.IsEnabled = false;
                cmdEditView.Opacity = 0.5;
            }
            else
            {
                view = _referencesTable.AssociatedStorage.LoadView(_viewSelectorContent.SelectedViewId);
                txtViewGroup.Content = view.ViewGroup.Name;
                txtViewName.Content = view.Name;
                txtViewName.BorderThickness = new Thickness(1, 0, 0, 0);
                cmdEditView.IsEnabled = true;
                cmdEditView.Opacity = 1;
            }

            if (this._selectedParentId != Guid.Empty && view != null)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // A full Load happens when forced, when the grid has no view yet, or when the
                // chosen view's id differs from the loaded one; otherwise only a refresh runs.
                if (forceReloadView || dgRecords.View == null || dgRecords.View.Id != view.Id)
                {
                    dgRecords.Load(view, currentLoadSpecification);
                }
                else
                {
                    dgRecords.Refresh(currentLoadSpecification, true);
                }

                this.toolbarRecords.IsEnabled = true;
                this.toolbarRecords.Opacity = 1;

                this.dgRecords.Visibility = Visibility.Visible;
            }
            else
            {
                dgRecords.Clear();

                this.toolbarRecords.IsEnabled = false;
                this.toolbarRecords.Opacity = 0.5;

                this.dgRecords.Visibility = Visibility.Collapsed;
            }

            updateButtonsEnabled();
        }

        /// <summary>
        /// Reads IsSelected on the TabItem that directly hosts this control; a parent of any other
        /// type makes the cast throw.
        /// </summary>
        private bool tabItemIsSelected
        {
            get
            {
                return ((TabItem)(this.Parent)).IsSelected;
            }
        }

        /// <summary>
        /// Add, Delete and the Delete menu item are enabled only while the load specification's
        /// IsActive is false, and Undelete only while it is true. The status bar shows only while
        /// grid filters are on.
        /// </summary>
        private void updateButtonsEnabled()
        {
            bool showActiveOnly = !currentLoadSpecification.IsActive;
            this.toolbarButton_Add.IsEnabled = showActiveOnly;
            this.toolbarButton_Delete.IsEnabled = showActiveOnly;
            this.mnuDeleteDropDown_Delete.IsEnabled = showActiveOnly;
            this.mnuDeleteDropDown_Undelete.IsEnabled = !showActiveOnly;

            this.statusBar.Visibility = (this.dgRecords.FiltersEnabled ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// Needs the grid to hold a view, because the view's group field id and stored value are
        /// passed to the form. When ShowRecordForm returns false, the grid is refreshed with false
        /// as the second argument. Afterwards the selected row is selected again and the selector's
        /// view group list is refreshed.
        /// </summary>
        private void openRecordForm(Guid rowId, FormFieldReader valueForNewItem = null)
        {
            if (!DataEntryForm.ShowRecordForm(_owningWindow, _referencesTable, rowId, this.dgRecords.View.ViewGroupFieldId, this.dgRecords.View.ViewGroupStoredValue, Guid.Empty, Guid.Empty, valueForNewItem, dgRecords))
                dgRecords.Refresh(currentLoadSpecification, false);

            if (dgRecords.SelectedRow != null)
                dgRecords.SelectRow(dgRecords.SelectedRow);

            this._viewSelectorContent.RefreshViewGroupList();
        }



        #endregion GUI
    }
}

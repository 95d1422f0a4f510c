/*
 * Shows the records of one table that point at a selected parent record through a reference field,
 * in a filterable grid with add, edit, delete, undelete, details and view-selection controls. The
 * host calls Load once, then ParentSelectionChanged whenever the parent row changes; both reach
 * RefreshScreen, which loads or clears the grid. Every grid query is filtered by a SortOptions
 * built from the reference field id, the current parent record id and the View Deleted menu check.
 * The view popup reports back through the popup-parent interface. Record forms opened here receive
 * the parent context captured by ParentSelectionChanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using CymeNex.Database;
using IxbeFen.UserControls.TabContent.Interfaces;
using Support;

namespace IxbeFen.UserControls.TabContent
{
    /// <summary>
    /// Interaction logic for DatabaseRelatedTableView.xaml
    /// </summary>
    public partial class DatabaseRelatedTableView : UserControl, IViewGroupController, IViewSelectorPopupParent
    {
        public delegate bool IsTabDisplayedFunction();

        private Window mOwningWindow;
        private CymeNex.Database.Table mTable;
        private CymeNex.Database.Field mReferenceField;
        private Action mSaveFunction = null;
        private bool? mCanAddNewRecords;
        /// <summary>
        /// Reads the nullable's Value, so it throws InvalidOperationException until Load has
        /// assigned mCanAddNewRecords; the add handler relies on Load having run first.
        /// </summary>
        private bool mAddNewRecordsCanSelectReferenced { get { return mCanAddNewRecords.Value; } }

        /// <summary>
        /// These three hold the parent context last passed to ParentSelectionChanged. They keep
        /// their Empty/"" defaults until that first call, and a Guid.Empty parent record id makes
        /// RefreshScreen clear and hide the grid.
        /// </summary>
        private Guid mcurrentParentFieldsViewGroupSelectedFieldId = Guid.Empty;
        private string mcurrentParentFieldsViewGroupSelectedValue = "";
        private Guid mParentRecordId = Guid.Empty;

        public DatabaseRelatedTableView(Window owningWindow, CymeNex.Database.Table table, CymeNex.Database.Field referenceField, IRowEditor parentChangeNotification)
        {
            mOwningWindow = owningWindow;
            mTable = table;
            mReferenceField = referenceField;
            InitializeComponent();

            // The popup's Child must be a ViewSelectorPopupContent, because
            // theViewSelectorPopupContent casts it back and RefreshScreen reads the selected view
            // id from it.
            this.popupChooseViewDown.Child = new ViewSelectorPopupContent(mTable, this);

            // The save panel stays hidden until EnableSave supplies a save action, so buttonOK
            // cannot run with a null mSaveFunction through the visible UI.
            savePanel.Visibility = Visibility.Collapsed;
            dgRecords.FiltersEnabled = false;
            // Filters start disabled and the checkbox is synced to match, so the checkbox never
            // shows a state the grid isn't in.
            chkToggleFilters.IsChecked = dgRecords.FiltersEnabled;

            dgRecords.ParentChangeNotification = parentChangeNotification;
            dgRecords.RowDoubleClicked += new FilteredDataGrid.RowEventHandler(dgRecords_RowDoubleClicked);
        }

        // IViewSelectorPopupParent interface
        void IViewSelectorPopupParent.ClosePopup(bool viewSelectionChanged)
        {
            // The popup closes in every case, but the grid is rebuilt only when the user actually
            // picked a different view.
            popupChooseViewDown.IsOpen = false;
            if (viewSelectionChanged)
            {
                RefreshScreen();
            }
        }

        private ViewSelectorPopupContent theViewSelectorPopupContent
        {
            get { return (ViewSelectorPopupContent)popupChooseViewDown.Child; }
        }

        // IViewSelectorPopupParent interface
        Guid IViewSelectorPopupParent.DefaultViewId
        {
            // The default view is stored per reference field id, so each related-table tab keeps
            // its own default even when several tabs show the same table.
            get { return mTable.AssociatedStorage.GetMappedId(mReferenceField.Id); }
            set { mTable.AssociatedStorage.SetMappedId(mReferenceField.Id, value); }
        }

        public void EnableSave(Action saveFunction)
        {
            savePanel.Visibility = Visibility.Visible;
            mSaveFunction = saveFunction;
        }

        public void Load()
        {
            // HasViews is compared with true, so a null result is treated like "no views" and the
            // create-view hint is shown.
            createViewMessagePanel.Visibility = mTable.AssociatedStorage.HasViews == true ? Visibility.Collapsed : Visibility.Visible;
            // RefreshScreen runs before mCanAddNewRecords is assigned; it does not read that flag,
            // so this order is harmless.
            RefreshScreen();

            ViewSettings linkageInfo = mTable.AssociatedStorage.Storage.GetSyncContext();

            mCanAddNewRecords = linkageInfo.IsEnabled;

            // The cast throws InvalidCastException if the reference field's definition is not a
            // reference definition; this control assumes it always is.
            CymeNex.Database.FieldDefinitions.FieldDefinition_Reference fdReference = (CymeNex.Database.FieldDefinitions.FieldDefinition_Reference)mReferenceField.FieldDefinition;


            // Adding with a referenced source stays allowed only when the sync context is enabled
            // and the reference field points back at this same table. For example, enabled storage
            // with a field referencing another table still ends up false.
            if (this.mTable != fdReference.ReferencedTable)
                mCanAddNewRecords = false;

            if (mAddNewRecordsCanSelectReferenced)
            {
                ((TextBlock)toolbarButton_Add_textBlock).Text = Support.Language.Current.GetString(Support.Language.StringId.AddNewRecord) + " " + linkageInfo.Caption;
                mnuAddDropDown_Add.Header = (Support.Language.Current.GetString(Support.Language.StringId.AddNewRecord) + " " + linkageInfo.Caption);
                mnuAddDropDown_AddItem.Header = (Support.Language.Current.GetString(Support.Language.StringId.AddNewRecord) + " " + linkageInfo.Name);
            }
            else
            {
                // Without the referenced-add option, the whole add drop-down is hidden, and only
                // the plain add button remains.
                toolbarButtonAddDropDown.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void ParentSelectionChanged(Guid parentViewGroupFieldId, string parentViewGroupSelectedValue, Guid selectedParentRowId)
        {
            // A new parent selection hides the save panel again; the host has to call EnableSave
            // again to show it.
            savePanel.Visibility = Visibility.Collapsed;
            mcurrentParentFieldsViewGroupSelectedFieldId = parentViewGroupFieldId;
            mcurrentParentFieldsViewGroupSelectedValue = parentViewGroupSelectedValue;
            mParentRecordId = selectedParentRowId;
            // The grid reloads only while this tab is selected, and the stored parent values are
            // used by the next RefreshScreen call.
            if (isTabDisplayed)
            {
                RefreshScreen();
            }
        }

        public void GridFormatChanged()
        {
            dgRecords.ApplyFormatting(ApplicationOptions.Instance);
        }

        /// <summary>
        /// The control's Parent is cast to TabItem, so it must be hosted directly as a tab's
        /// content or this throws.
        /// </summary>
        private bool isTabDisplayed { get { return ((TabItem)this.Parent).IsSelected; } }

        private void RefreshScreen(bool forceRefresh = false)
        {
            CymeNex.Design.View.View view = null;
            // A view id that no longer exists in storage is handled like no selection. The labels
            // reset, the edit-view button is dimmed, and view stays null, so the grid gets cleared
            // below.
            if ((theViewSelectorPopupContent.SelectedViewId == Guid.Empty) || (!mTable.AssociatedStorage.ViewExists(theViewSelectorPopupContent.SelectedViewId)))
            {
                txtViewGroup.Content = Support.Language.Current.GetString(Support.Language.StringId.SelectedView);
                txtViewName.Content = "";
                txtViewName.BorderThickness = new System.Windows.Thickness(0.0);
                cmdEditView.IsEnabled = false;
                cmdEditView.Opacity = 0.5;
            }
            else
            {
                view = mTable.AssociatedStorage.LoadView(theViewSelectorPopupContent.SelectedViewId);
                txtViewGroup.Content = view.ViewGroup.Name;
                txtViewName.Content = view.Name;
                txtViewName.BorderThickness = new System.Windows.Thickness(1.0, 0.0, 0.0, 0.0);
                cmdEditView.IsEnabled = true;
                cmdEditView.Opacity = 1.0;
            }
            if ((mParentRecordId != Guid.Empty) && (view != null))
            {
                // A full Load is needed when forced, when the grid has no view yet, or when the
                // view id changed. Otherwise the same view is only re-queried with the current
                // filter.
                if (forceRefresh || (dgRecords.View == null) || (dgRecords.View.Id != view.Id))
                {
                    dgRecords.Load(view, BuildUIViewFilter(), null);
                }
                else
                {
                    dgRecords.Refresh(BuildUIViewFilter(), true);
                }

                toolbarRecords.IsEnabled = true;
                toolbarRecords.Opacity = 1.0;

                dgRecords.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Without both a parent record and a view there is nothing meaningful to show. The
                // grid is emptied, hidden and its toolbar disabled, so toolbar actions that read
                // dgRecords.View can't be clicked.
                dgRecords.Clear();

                toolbarRecords.IsEnabled = false;
                toolbarRecords.Opacity = 0.5;

                dgRecords.Visibility = System.Windows.Visibility.Collapsed;
                
            }
                        
            ConfigureButtonsBasedOnISelection();

        }



        void dgRecords_RowDoubleClicked(CymeNex.Design.View.View view, Guid rowId)
        {
            try
            {
                OpenForm(rowId, null);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private SortOptions BuildUIViewFilter()
        {
            // The filter combines three things: whether deleted rows are shown, the reference
            // field, and the parent record. The grid therefore lists only children of
            // mParentRecordId.
            return new SortOptions(mnuDeleteDropDown_ViewDeleted.IsChecked, mReferenceField.Id, mParentRecordId);
        }

        /// <summary>
        /// rowId Guid.Empty opens a new-record form, and recordAddedFromUIData optionally seeds it.
        /// The form gets the grid's view-group field and value plus the stored parent context, so a
        /// new record can be pre-linked to the parent.
        /// </summary>
        private void OpenForm(Guid rowId, FormFieldReader recordAddedFromUIData)
        {
            // The grid is refreshed here only when ShowRecordForm returns false. Either way, the
            // current selection is reapplied and the popup's view-group list is refreshed
            // afterwards.
            if ((DataEntryForm.ShowRecordForm(mOwningWindow, mTable, rowId, dgRecords.View.ViewGroupFieldId, dgRecords.View.ViewGroupStoredValue, mcurrentParentFieldsViewGroupSelectedFieldId, mcurrentParentFieldsViewGroupSelectedValue, mReferenceField.Id, mParentRecordId, recordAddedFromUIData, dgRecords)) == false)
            {
                dgRecords.Refresh(BuildUIViewFilter(), false);
            }
            if (dgRecords.SelectedRow != null)
            {
                dgRecords.SelectRow(dgRecords.SelectedRow);
            }

            theViewSelectorPopupContent.RefreshViewGroupList();                
        }


        private void buttonChooseViewDropDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts as a toggle. Before opening, the toolbar overflow is closed so the two
                // panels don't overlap, and Handled stops the click from bubbling further.
                if (popupChooseViewDown.IsOpen == true)
                {
                    popupChooseViewDown.IsOpen = false;
                }
                else
                {
                    toolbarView.IsOverflowOpen = false;
                    popupChooseViewDown.IsOpen = true;
                    theViewSelectorPopupContent.Open();
                }
                e.Handled = true;

            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
        private void cmdEditView_Click(object sender, RoutedEventArgs e)
        {
            // This button is enabled only when RefreshScreen found an existing selected view, so
            // LoadView gets a valid id here.
            ViewDesigner viewDesigner = new ViewDesigner(mTable.AssociatedStorage.LoadView(theViewSelectorPopupContent.SelectedViewId));
            viewDesigner.Owner = mOwningWindow;
            bool? result = viewDesigner.ShowDialog();
            if ((result == true))
            {
                mTable.AssociatedStorage.SaveView(viewDesigner.View);
                // The refresh is forced because the view id is unchanged. A plain Refresh would
                // keep the old layout instead of reloading the edited view.
                RefreshScreen(true);
            }
        }

        private void ToolbarButton_Add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormFieldReader recordAddedFromUIData = null;

                // Only when Load enabled referenced adds is the new form seeded with a copy source
                // built from the parent record id; otherwise it opens empty, like
                // add_button_plain.
                if (mAddNewRecordsCanSelectReferenced)
                {
                    recordAddedFromUIData = new AccessoryCopySource(this.mParentRecordId);
                }

                OpenForm(Guid.Empty, recordAddedFromUIData);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void add_button_plain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenForm(Guid.Empty, null);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void toolbarButtonAddDropDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popupAddDropDown.IsOpen = true;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void popupAddDropDown_Opened(object sender, EventArgs e)
        {
            try
            {
                // The Unloaded handler below re-enables the button as well as Closed, so it isn't
                // left disabled when the popup is unloaded while open.
                toolbarButtonAddDropDown.IsEnabled = false; // This will prevent it from toggling the popup, since it's considered a "popup child" of the button.
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void popupAddDropDown_Closed(object sender, EventArgs e)
        {
            try
            {
                toolbarButtonAddDropDown.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void popupAddDropDown_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                toolbarButtonAddDropDown.IsEnabled = true;

            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void toolbarButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CymeNex.Database.Row selectedRow;
                selectedRow = dgRecords.SelectedRow;
                if ((selectedRow != null))
                {
                    OpenForm(selectedRow.Id, null);
                }
                else
                {
                    // Editing needs a selected row; with none, the user is told to select one and
                    // no form opens.
                    MessageBox.Show(Support.Language.Current.GetString(Support.Language.StringId.SelectRecordToEditTheQuestion),Support.Language.Current.GetString(Support.Language.StringId.Edit), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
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
                // Rows are deleted through the grid, and the drop-down closes afterwards.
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
                popupDeleteDropDown.IsOpen = true;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }


        private void popupDeleteDropDown_Opened(object sender, EventArgs e)
        {
            try
            {
                buttonDeleteDropDown.IsEnabled = false;  // This will prevent it from toggling the popup, since it's considered a "popup child" of the button.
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
                buttonDeleteDropDown.IsEnabled = true;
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
                buttonDeleteDropDown.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void mnuDeleteDropDown_ViewDeleted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popupDeleteDropDown.IsOpen = false;

                // this updates the user interface toggles
                dgRecords.ClearFiltersAndReload(BuildUIViewFilter());
                ConfigureButtonsBasedOnISelection();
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

        private void buttonDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Row tempRow;
                tempRow = dgRecords.SelectedRow;
                if ((tempRow != null))
                {
                    // An unlinked database stops here with a message. Otherwise a new-record form
                    // opens, seeded from the selected row through DuplicateCopySource, rather than
                    // editing that row.
                    if (mTable.ParentDatabase.IsLinked == false)
                    {
                        MessageBox.Show(Support.Language.Current.GetString(Support.Language.StringId.YouMustBeASystemAdministratorToViewRecordChangeHistory),Support.Language.Current.GetString(Support.Language.StringId.Details), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    OpenForm(Guid.Empty, new DuplicateCopySource(tempRow.Id));
                }
                else
                {
                    MessageBox.Show(Support.Language.Current.GetString(Support.Language.StringId.SelectRecordToEditTheQuestion), Support.Language.Current.GetString(Support.Language.StringId.ViewRecordDetails), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void toolbarButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.Refresh(BuildUIViewFilter(), true);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void filtersToggleCheckbox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.FiltersEnabled = chkToggleFilters.IsChecked == true;
                // Changing FiltersEnabled forces a full reload so the grid is rebuilt with or
                // without its filter row.
                RefreshScreen(true);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void clearFiltersAndRefreshButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.ClearFiltersAndReload(BuildUIViewFilter());
                ConfigureButtonsBasedOnISelection();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void toolbarButton_FormDesigner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormDesignerForm.ShowFormDesigner(mOwningWindow, mTable);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void toolbarButton_Help_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide(Support.Language.Current.GetString(Support.Language.StringId.ChangingTheLayoutOfYourForm));
        }

        private void ConfigureButtonsBasedOnISelection()
        {
            // SortOptions decides IsActive from the values BuildUIViewFilter passes, including the
            // View Deleted check. While it is active, add and delete are disabled and undelete is
            // enabled, so the two sets of buttons are always opposite.
            bool allowEdit = !BuildUIViewFilter().IsActive;
            toolbarButton_Add.IsEnabled = allowEdit;
            toolbarButtonAddDropDown.IsEnabled = allowEdit;
            toolbarButton_Delete.IsEnabled = allowEdit;
            mnuDeleteDropDown_Delete.IsEnabled = allowEdit;
            mnuDeleteDropDown_Undelete.IsEnabled = !allowEdit;
            // The status bar is shown only while grid filters are enabled.
            statusBar.Visibility = dgRecords.FiltersEnabled ? Visibility.Visible : Visibility.Collapsed;
        }

        private void dgRecords_RowsChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Failures here show up in the status label as the exception message instead of
                // going to the shared error handler.
                lblStatus.Content = dgRecords.StatusText;
            }
            catch (Exception ex)
            {
                lblStatus.Content = ex.Message;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // mSaveFunction is set only by EnableSave, which is also what makes this button's
                // panel visible.
                mSaveFunction();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}

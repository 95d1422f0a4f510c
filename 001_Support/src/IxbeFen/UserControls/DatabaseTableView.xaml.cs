/*
 * Shows one table's records in a grid, with panels of view-group buttons and view radio buttons, a
 * slicer, a toolbar, and tabs of related content beneath. LoadData builds the slicer, group
 * buttons and child tabs on its first call and only refreshes them on later calls. The checked
 * group button and the checked view radio button hold the current selection: LoadViewButtons and
 * RefreshViewButtonsSelections rebuild them, and checking a view radio button loads that view into
 * the grid. Each grid load or refresh takes a new SortOptions from CreateViewQueryParameters,
 * built from the deleted-records menu item and the slicer selection. SetButtonStates works out
 * which commands are available after each change. toolbarButton_EditClick is shared by add, edit,
 * copy and go-to, and after the record form closes it refreshes the grid, slicer, group buttons
 * and tabs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.View;
using IxbeFen.UserControls.TabContent;
using IxbeFen.Utility;
using Microsoft.Win32;
using Support;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for DatabaseTableView.xaml
    /// </summary>
    public partial class DatabaseTableView : UserControl
    {
        /// <summary>
        /// Message texts shared by PerformSearch and ToolbarButton_FindNextClick, so both searches
        /// show the same blank-box and not-found prompts, with the caption constant as the title.
        /// </summary>
        private const string MessageTextIfSearchIsBlank = "Enter text into the search box.";
        private const string MessageTextIfSearchFails = "Unable to find the text you are looking for.";
        private const string MessageTextIfCaptionIsSearchButton = "Find";

        // The sync server's switches for its broadcast port, its listening port and the firewall
        // set-up, passed when the server is started on this database.
        internal const string LegacySettingsSql1 = global::App.Catalog.CommandLineArgs.c_constBROADCAST_PORT + " {0}";
        internal const string LegacySettingsSql2 = global::App.Catalog.CommandLineArgs.c_constPORT + " {0}";
        internal const string LegacySettingsSql3 = global::App.Catalog.CommandLineArgs.c_constFIREWALL;

        /// <summary>
        /// Owner passed to the record form, designer, report, import and save dialogs this control
        /// opens.
        /// </summary>
        private readonly Window _owningWindow;
        /// <summary>
        /// The table whose records, views, relationships and storage this control works on; it is
        /// set once in the constructor and never changes.
        /// </summary>
        private readonly Table _selectedTable;
        /// <summary>
        /// Becomes true on the first LoadData call. Later calls take the refresh branch, so the
        /// SlicerChanged handler is subscribed only once and the child tabs are not added again.
        /// </summary>
        private bool _dataLoaded;

        /// <summary>
        /// InitializeComponent must run first because it creates the named elements used below. The
        /// constructor only wires events and collapsers; no data is read until LoadData is called.
        /// </summary>
        public DatabaseTableView(Window owningWindow, Table table)
        {
            //  Required when using WPF
            InitializeComponent();

            _owningWindow = owningWindow;
            _selectedTable = table;

            // Double-clicking a row opens that record in the edit form through
            // dgRecords_rowDoubleClicked.
            dgRecords.RowDoubleClicked += dgRecords_rowDoubleClicked;
            // Each collapser button is tied to its splitter and to the column or row that it
            // collapses and restores.
            buttonCollapserExpanderHorizontalViews.Attach(gridSplitterHorizontalViews,
                columnDefinitionHorizontalViews, true);
            buttonCollapserExpanderHorizontalSlicer.Attach(gridSplitterHorizontalSlicer,
                columnDefinitionHorizontalSlicer, true);
            buttonCollapserExpanderVertical.Attach(gridSpliiterVertical, rowDefinitionVertical);

            lblVersion.Content = "Version " + VersionHelper.VersionString;
        }

        /// <summary>
        /// Used in LoadViewButtons to build the string passed to every view-group button of this
        /// table.
        /// </summary>
        public Guid TableId
        {
            get { return _selectedTable.Id; }
        }

        /// <summary>
        /// Call this each time the control is shown. The first call builds the control's content
        /// and later calls refresh what is already there.
        /// </summary>
        public void LoadData()
        {
            // Refresh path: group buttons, slicer, grid and every child tab are brought up to date
            // without being rebuilt.
            if (_dataLoaded)
            {
                RefreshViewButtons();
                slicer.Refresh();
                dgRecords.Refresh(CreateViewQueryParameters(), true);
                ReloadTabContent();
            }
            else
            {
                // The flag is set before loading because this branch subscribes slicer_changed and
                // creates the tabs. Running it a second time would add a second handler and a
                // duplicate set of tabs.
                _dataLoaded = true;

                slicer.Load(_selectedTable);
                slicer.SlicerChanged += slicer_changed;

                // If there is no slicer to show then collapse the panel.
                if (slicer.SelectedFieldId == Guid.Empty)
                    buttonCollapserExpanderHorizontalSlicer.Collapse();

                // Passing null makes LoadViewButtons choose the table's stored default group, or
                // the first group when none of them matches.
                LoadViewButtons(null);
                CreateRelationshipTabs();
                SetButtonStates();
            }

            // Runs on both paths, so the hint reflects the current row count after a first load or
            // a refresh.
            HideOrShowDatabasePlaceholder();
        }

        private void HideOrShowDatabasePlaceholder()
        {
            // The add-records hint shows only for an empty table. For example, a TableRowCount of
            // 0 makes it visible and a count of 5 collapses it.
            addHintPanel.Visibility = _selectedTable.TableRowCount == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Applies the application's grid formatting to the main grid, then passes the change on to
        /// each child tab that implements IViewGroupController. Tabs without that interface, such
        /// as the gallery or attachments, are skipped unless their content implements it.
        /// </summary>
        public void GridFormatChanged()
        {
            dgRecords.ApplyFormatting(ApplicationOptions.Instance);

            foreach (TabItem tabItemNextOuter in tabControl.Items)
            {
                if (tabItemNextOuter.Content is IViewGroupController)
                    ((IViewGroupController) tabItemNextOuter.Content).GridFormatChanged();
            }
        }

        /// <summary>
        /// Ctrl+F moves focus to the find box with its text selected, ready to be overtyped.
        /// Shift+F4 repeats the last search. Other keys are ignored.
        /// </summary>
        private void userControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    ToolbarTextBox_Find.Focus();
                    ToolbarTextBox_Find.SelectAll();
                    return;
                }

                if (e.Key == Key.F4 && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    // Passing null for the event arguments is acceptable because
                    // ToolbarButton_FindNextClick never reads them.
                    ToolbarButton_FindNextClick(sender, null);
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// The view argument is unused. Only the row id is passed on to the shared edit routine.
        /// </summary>
        private void dgRecords_rowDoubleClicked(View view, Guid id)
        {
            try
            {
                toolbarButton_EditClick(id, null);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Tells every IViewGroupController tab about the parent's current view group field and
        /// value and the selected record, so related content can follow the grid.
        /// </summary>
        private void dgRecords_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (TabItem tabItemNextOuter in tabControl.Items)
                {
                    if (tabItemNextOuter.Content is IViewGroupController)
                    {
                        // A record id is sent only when exactly one row is selected. With zero or
                        // with two or more rows selected, the tabs receive Guid.Empty.
                        Guid selectedRecordId = Guid.Empty;
                        if (dgRecords.SelectedRows.Count == 1)
                            selectedRecordId = dgRecords.SelectedRow.Id;

                        ((IViewGroupController) tabItemNextOuter.Content).ParentSelectionChanged(dgRecords.View.ViewGroupFieldId,
                            dgRecords.View.ViewGroupStoredValue, selectedRecordId);
                    }
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Loads only the tab that has just become selected, so hidden tabs do not query their
        /// data.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles up from list or grid selectors inside the tab contents.
                // Checking that the source is a TabControl stops those inner selections from
                // reloading a tab.
                if (e.Source is TabControl)
                {
                    if (tabControl.Items.Count > 0)
                    {
                        foreach (TabItem tabItemNextOuter in tabControl.Items)
                        {
                            if (tabItemNextOuter.IsSelected && tabItemNextOuter.Content is IViewGroupController)
                            {
                                // This has been added so only one child tab is loaded - the one active.
                                ((IViewGroupController) tabItemNextOuter.Content).Load();
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Copies the grid's status text into the status label whenever the rows change.
        /// </summary>
        private void dgRecords_RowsChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                lblStatus.Content = dgRecords.StatusText;
            }
            catch (Exception error)
            {
                // A failure is shown in the status label itself rather than being passed to the
                // error handler.
                lblStatus.Content = error.Message;
            }
        }

        /// <summary>
        /// Guid.Empty as the id opens the record form for a new record rather than an existing one.
        /// </summary>
        private void toolbarButton_AddClick(object sender, RoutedEventArgs e)
        {
            try
            {
                toolbarButton_EditClick(Guid.Empty, null);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Edits the grid's selected row. When no row is selected, the user is told to select one
        /// and no form opens.
        /// </summary>
        private void ToolbarButton_EditClick_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Row selectedRow = dgRecords.SelectedRow;
                if (selectedRow != null)
                    toolbarButton_EditClick(selectedRow.Id, null);
                else
                {
                    MessageBox.Show("Please select a record to edit.", "View (Edit Button)", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Deletes the selected rows, then closes the delete drop-down popup in case the command
        /// came from it.
        /// </summary>
        private void ToolbarButton_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.DeleteSelectedRows();
                popupDeleteDropDown.IsOpen = false;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Opens the delete drop-down. Marking the click handled stops it from bubbling further up
        /// the element tree.
        /// </summary>
        private void ToolbarButton_DeleteDropDownClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popupDeleteDropDown.IsOpen = true;
                e.Handled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// While the delete popup is open its drop-down button is disabled. The Closed and Unloaded
        /// handlers below both re-enable it, so it does not stay disabled if the popup is unloaded
        /// without closing.
        /// </summary>
        private void PopupDeleteDropDown_Opened(object sender, EventArgs e)
        {
            try
            {
                buttonDeleteDropDown.IsEnabled = false;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void PopupDeleteDropDown_Closed(object sender, EventArgs e)
        {
            try
            {
                buttonDeleteDropDown.IsEnabled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void PopupDeleteDropDown_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                buttonDeleteDropDown.IsEnabled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Runs when the show-deleted menu item is toggled. Reloading with a new SortOptions picks
        /// up the menu item's checked state, and SetButtonStates then switches the add, delete and
        /// undelete commands to match the mode.
        /// </summary>
        private void ToolbarButton_Delete_ViewDeleted(object sender, RoutedEventArgs e)
        {
            try
            {
                popupDeleteDropDown.IsOpen = false;
                dgRecords.ClearFiltersAndReload(CreateViewQueryParameters());
                SetButtonStates();
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Restores the selected rows and closes the drop-down.
        /// </summary>
        private void ToolbarButton_Delete_Undelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.UndeleteSelectedRows();
                popupDeleteDropDown.IsOpen = false;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Opens a new-record form pre-filled from the selected row, using a DuplicateCopySource
        /// built from that row's id.
        /// </summary>
        private void toolbarButton_CopyRecordClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Row selectedRow = dgRecords.SelectedRow;
                if (selectedRow != null)
                {
                    // The copy is refused while the parent database is not linked, and the message
                    // asks the user to save it first.
                    if (!_selectedTable.ParentDatabase.IsLinked)
                    {
                        MessageBox.Show("Database must be saved first.", "Copy Selected Record To New",
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    toolbarButton_EditClick(Guid.Empty, new DuplicateCopySource(selectedRow.Id));
                }
                else
                {
                    MessageBox.Show("Please select a record to edit.", "View:Copy Selected Record To New",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Reloads the grid with the current deleted-records mode and slicer selection.
        /// </summary>
        private void toolbarButton_RefreshClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.Refresh(CreateViewQueryParameters(), true);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Clears the grid's filters and reloads, then updates the buttons because the available
        /// rows may have changed.
        /// </summary>
        private void ToolbarButton_FillClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.ClearFiltersAndReload(CreateViewQueryParameters());
                SetButtonStates();
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Reloads the current view definition into the grid with the current query parameters.
        /// </summary>
        private void ToolbarButton_ReLoadClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.ReloadView(CreateViewQueryParameters());
                SetButtonStates();
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Saves the grid's current view, then updates the buttons.
        /// </summary>
        private void ToolbarButton_SaveViewClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.SaveView();
                SetButtonStates();
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Pressing Return in the find box starts a new search. Any other key is ignored.
        /// </summary>
        private void ToolbarButton_FindKeyClick(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return || e.Key == Key.Return)
                {
                    PerformSearch();
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void ToolbarButton_FindClick(object sender, RoutedEventArgs e)
        {
            try
            {
                PerformSearch();
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// A box with no text shows a prompt and does not search. Whitespace counts as text and is
        /// searched. When the grid's Find reports no match, the user is told.
        /// </summary>
        private void PerformSearch()
        {
            if (ToolbarTextBox_Find.Text == "")
            {
                MessageBox.Show(MessageTextIfSearchIsBlank, MessageTextIfCaptionIsSearchButton, MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return;
            }

            bool found = dgRecords.Find(ToolbarTextBox_Find.Text);
            if (!found)
            {
                MessageBox.Show(MessageTextIfSearchFails, MessageTextIfCaptionIsSearchButton, MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Same checks as PerformSearch, but continues from the current match through FindNext
        /// instead of starting a new search.
        /// </summary>
        private void ToolbarButton_FindNextClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ToolbarTextBox_Find.Text == "")
                {
                    MessageBox.Show(MessageTextIfSearchIsBlank, MessageTextIfCaptionIsSearchButton, MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    return;
                }

                bool found = dgRecords.FindNext(ToolbarTextBox_Find.Text);
                if (!found)
                {
                    MessageBox.Show(MessageTextIfSearchFails, MessageTextIfCaptionIsSearchButton, MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Copies text from the clipboard into the go-to box. Non-text clipboard content leaves the
        /// box unchanged.
        /// </summary>
        private void ToolbarButton_GoToRecord_DropDownPasteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Clipboard.ContainsText())
                    txtGotoRecordId.Text = Clipboard.GetText(TextDataFormat.Text);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Toggles the go-to popup. When opening it, the popup's horizontal offset is set to the
        /// drop-down button's X position within the toolbar, so it lines up under the button.
        /// </summary>
        private void ToolbarButton_GoToRecord_DropDownClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (popupRecordGoto.IsOpen)
                    popupRecordGoto.IsOpen = false;
                else
                {
                    Point point = buttonGoToRecordDropDown.TranslatePoint(new Point(), toolbar);
                    popupRecordGoto.HorizontalOffset = point.X;

                    // The toolbar overflow is closed before the popup opens, and the id box gets
                    // focus with its text selected so a pasted or typed id replaces it.
                    toolbar.IsOverflowOpen = false;
                    popupRecordGoto.IsOpen = true;
                    txtGotoRecordId.Focus();
                    txtGotoRecordId.SelectAll();
                }
                e.Handled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// The popup is closed first. The id is then read through GetSelectedRowFromTextBox, which
        /// throws for an invalid id; that exception lands in the catch below, so SelectRow is never
        /// reached.
        /// </summary>
        private void ToolbarButton_GoRecordButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popupRecordGoto.IsOpen = false;
                bool found = dgRecords.SelectRow(GetSelectedRowFromTextBox);
                if (!found)
                    MessageBox.Show("Unable to find the Row you are looking for.", "Go to Row", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popupRecordGoto.IsOpen = false;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Closes the popup and opens the record whose id is in the go-to box in the edit form. An
        /// invalid id throws before the form opens.
        /// </summary>
        private void ToolbarButton_EditGoToButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popupRecordGoto.IsOpen = false;
                toolbarButton_EditClick(GetSelectedRowFromTextBox.Id, null);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Parses the go-to box and returns the row it names, querying the table on each read. It
        /// throws ReportDisabledException in three cases: the text does not parse as a GUID (for
        /// example an empty box), the GUID is all zeros, or the table has no row with that id.
        /// </summary>
        private Row GetSelectedRowFromTextBox
        {
            get
            {
                Guid selectedRecordId;

                if (!Guid.TryParse(txtGotoRecordId.Text, out selectedRecordId))
                    throw new ReportDisabledException("Expected a GUID but could not parse \"" + txtGotoRecordId.Text + "\".");

                if (selectedRecordId == Guid.Empty)
                    throw new ReportDisabledException("You cannot select an empty GUID.");

                if (!dgRecords.View.ParentTable.DoesTableRowExist(selectedRecordId))
                    throw new ReportDisabledException("e");

                return dgRecords.View.ParentTable.GetTableRow(selectedRecordId);
            }
        }

        /// <summary>
        /// Opens the export drop-down. It follows the same open, disable and re-enable pattern as
        /// the delete popup.
        /// </summary>
        private void ToolbarButton_ExportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popupExport.IsOpen = true;
                e.Handled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void PopupExport_Opened(object sender, EventArgs e)
        {
            try
            {
                buttonExportDropDown.IsEnabled = false;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void PopupExport_Closed(object sender, EventArgs e)
        {
            try
            {
                buttonExportDropDown.IsEnabled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void PopupExport_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                buttonExportDropDown.IsEnabled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Opens a modal report preview of the current view with the current query parameters. With
        /// no view it throws ReportDisabledException, which the catch passes to the error handler.
        /// </summary>
        private void ToolbarButton_ReportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgRecords.View == null)
                    throw new ReportDisabledException("Please create a view first");

                var reportPreviewForm = new ReportPreviewForm(dgRecords.View, CreateViewQueryParameters()) {Owner = _owningWindow};
                reportPreviewForm.ShowDialog();
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Exports the current view to HTML with the same query parameters. A view must exist
        /// first.
        /// </summary>
        private void toolbarButton_ReportList_Html_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgRecords.View == null)
                    throw new ReportDisabledException("Please create a view first");

                ReportPreviewForm.ExportViewToHtml(_owningWindow, dgRecords.View, CreateViewQueryParameters());
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Writes the current view to a CSV file that the user chooses, starting in the user's
        /// Documents folder and asking before overwriting. Cancelling the dialog writes nothing.
        /// </summary>
        private void ToolbarButton_Export_ShowInExcel(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (dgRecords.View == null)
                    throw new ReportDisabledException("Please create a view first");

                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = "Save As";
                saveFileDialog.InitialDirectory =
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDialog.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
                saveFileDialog.OverwritePrompt = true;
                bool? result = saveFileDialog.ShowDialog(_owningWindow);
                if (result == true)
                {
                    int i;
                    // The writer is disposed before the message box appears, so the file is
                    // complete and closed by the time the user sees the count.
                    using (var writer = new StreamWriter(saveFileDialog.FileName))
                    {
                        var exporter = new ViewCsvExporter(dgRecords.View);
                        i = exporter.WriteCsv(writer, CreateViewQueryParameters());
                    }
                   
                    // The row count shown is the value returned by WriteCsv.
                    MessageBox.Show(i + " rows were exported to CSV." , "Row exported to CSV", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Opens the import form for this table. The grid is refreshed only when the form returns
        /// true.
        /// </summary>
        private void ToolbarButton_Import(object sender, RoutedEventArgs e)
        {
            try
            {
                var form = new ImportForm(_selectedTable) {Owner = _owningWindow};

                bool? result = form.ShowDialog();
                if (result == true)
                    dgRecords.Refresh(CreateViewQueryParameters(), true);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Shared by add (Guid.Empty), edit, copy (Guid.Empty with a copy source) and go-to. It
        /// reads dgRecords.View, so a view must be loaded; SetButtonStates disables the whole
        /// toolbar when there is none. It throws to its callers, which catch the exception.
        /// </summary>
        private void toolbarButton_EditClick(Guid id, FormFieldReader copyRecord)
        {
            // The record form receives the grid's current view group field and value, the slicer's
            // field and record selection, an optional copy source and the grid itself.
            if (!DataEntryForm.ShowRecordForm(_owningWindow, _selectedTable, id, dgRecords.View.ViewGroupFieldId,
                dgRecords.View.ViewGroupStoredValue, slicer.SelectedFieldId, slicer.SelectedRecordId, copyRecord,
                dgRecords))
            {
                // The grid is refreshed here only when ShowRecordForm returns false, passing false
                // as Refresh's second argument where the toolbar's refresh passes true.
                dgRecords.Refresh(CreateViewQueryParameters(), false);
            }

            // Scroll to the record just saved.
            if (dgRecords.SelectedRow != null)
                dgRecords.SelectRow(dgRecords.SelectedRow);

            // Refresh the ViewGroups and the Slicer, for if the record is saved it could change the views and number of records in the current views
            RefreshViewButtons();
            // The slicer, the placeholder and the child tabs are refreshed in every case, whatever
            // the form returned.
            slicer.Refresh();

            HideOrShowDatabasePlaceholder();
            ReloadTabContent();
        }

        /// <summary>
        /// Opens the form designer for this table, owned by the host window.
        /// </summary>
        private void ToolbarButton_InformationFormHTML_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormDesignerForm.ShowFormDesigner(_owningWindow, _selectedTable);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Opens the help drop-down, using the same disable and re-enable pattern for its button as
        /// the other popups.
        /// </summary>
        private void ToolbarButton_HelpDropDownClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popupHelp.IsOpen = true;
                e.Handled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void PopupHelp_Opened(object sender, EventArgs e)
        {
            try
            {
                buttonHelpDropDown.IsEnabled = false;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void PopupHelp_Closed(object sender, EventArgs e)
        {
            try
            {
                buttonHelpDropDown.IsEnabled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        private void PopupHelp_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                buttonHelpDropDown.IsEnabled = true;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Each help command closes the popup before opening the help form from the main window.
        /// </summary>
        private void ToolbarButton_UserGuideClick(object sender, RoutedEventArgs e)
        {
            popupHelp.IsOpen = false;
            MainWindow.Instance.ShowHelpFormUserGuide("Start Here");
        }

        private void ToolbarButton_HelpByDatabase_Click(object sender, RoutedEventArgs e)
        {
            popupHelp.IsOpen = false;
            // Passes the parent database, where the next handler passes only this table.
            MainWindow.Instance.ShowHelpFormWithDatabaseDocumentation(_selectedTable.ParentDatabase);
        }

        private void ToolbarButton_HelpByTable_Click(object sender, RoutedEventArgs e)
        {
            popupHelp.IsOpen = false;
            MainWindow.Instance.ShowHelpFormWithDatabaseDocumentation(_selectedTable);
        }

        /// <summary>
        /// Stores the checked group as the table's default group. It then rebuilds the group
        /// buttons with the same group checked, so the default marker moves to that group.
        /// </summary>
        private void cmdSetDefaultViewGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _selectedTable.AssociatedStorage.Group = CurrentViewGroupIdentifier;
                LoadViewButtons(CurrentViewGroupIdentifier);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// When a view is selected, the user chooses how to start the new view. Yes copies the
        /// whole view, No keeps only its view group field and value, and Cancel returns without
        /// opening the designer. With no view selected, the designer starts from the bare table.
        /// </summary>
        private void cmdAddNewView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Guid currentViewIdentifier = CurrentViewIdentifier;
                if (currentViewIdentifier != Guid.Empty)
                {
                    MessageBoxResult result = MessageBox.Show(_owningWindow, "You are about to design a VIEW of the data.\n" +
                        "\n" +
                        "A VIEW contains only the selected columns but also has the option to group data with an optional VIEW GROUP.\n" +
                        "\n" +
                        "Please note, if you have previously defined a VIEW GROUP it will query distinct values in the database so it may take up to 30 seconds.\n" +
                        "\n" +
                        "Would you like to copy an existing VIEW and then modify it?\n" +
                        "\n" +
                        "Select [Yes] to copy existing view.\n" +
                        "Select [No] to copy the existing view's VIEW GROUP but reset the columns selected.\n" +
                        "Select [Cancel] to reset both the columns and the VIEW GROUP.", "Design a New View", MessageBoxButton.YesNoCancel,
                        MessageBoxImage.Question);
                    if (result == MessageBoxResult.Cancel)
                        return;
                    if (result == MessageBoxResult.Yes)
                    {
                        View view = _selectedTable.AssociatedStorage.LoadView(currentViewIdentifier);
                        // The designer receives a new View constructed from the loaded one, not
                        // the loaded instance.
                        ViewGroupNavigationButton_Add(new ViewDesigner(new View(view)));
                        return;
                    }
                    if (result == MessageBoxResult.No)
                    {
                        View view = _selectedTable.AssociatedStorage.LoadView(currentViewIdentifier);
                        // Only the grouping is carried over; the columns come from a fresh View of
                        // the table.
                        var newView = new View(_selectedTable);
                        newView.ViewGroupFieldId = view.ViewGroupFieldId;
                        newView.ViewGroupStoredValue = view.ViewGroupStoredValue;
                        ViewGroupNavigationButton_Add(new ViewDesigner(newView));
                        return;
                    }
                }
                ViewGroupNavigationButton_Add(new ViewDesigner(_selectedTable));
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Opens the designer on the stored definition of the selected view. The button is only
        /// enabled while a view is selected.
        /// </summary>
        private void cmdCustomiseCurrentView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Guid currentViewIdentifier = CurrentViewIdentifier;
                View view = _selectedTable.AssociatedStorage.LoadView(currentViewIdentifier);
                ViewGroupNavigationButton_Add(new ViewDesigner(view));
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Records the selected view as the default for the current group, then rebuilds the view
        /// list with that view still checked, so the "*" marker moves to it.
        /// </summary>
        private void cmdSetDefaultView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _selectedTable.AssociatedStorage.SetIdByName(CurrentViewGroupIdentifier, CurrentViewIdentifier);
                RefreshViewButtonsSelections(CurrentViewIdentifier);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Runs the designer modally. When it returns true, the view is saved, the group buttons
        /// are rebuilt with the saved view's group checked, and the view list is rebuilt with the
        /// saved view checked.
        /// </summary>
        private void ViewGroupNavigationButton_Add(ViewDesigner viewDesigner)
        {
            viewDesigner.Owner = _owningWindow;
            bool? result = viewDesigner.ShowDialog();
            if (result == true)
            {
                _selectedTable.AssociatedStorage.SaveView(viewDesigner.View);
                LoadViewButtons(viewDesigner.View.ViewGroup.Identifier);
                RefreshViewButtonsSelections(viewDesigner.View.Id);
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the selected view from storage before the radio
        /// buttons are rebuilt.
        /// </summary>
        private void cmdRemoveCurrentView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Guid currentViewIdentifier = CurrentViewIdentifier;

                var result = MessageBox.Show(_owningWindow, "Are you sure you wish to remove the current view?",
                    "Remove Current View", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    _selectedTable.AssociatedStorage.DeleteView(currentViewIdentifier);
                    // The radio buttons still include the deleted view at this point, so
                    // GetPreviousLiveRecord can find its neighbour from the checked button's
                    // position.
                    var previousItem = GetPreviousLiveRecord(currentViewIdentifier);
                    if (previousItem == Guid.Empty)
                    {
                        // There aren't any views left in this group, so reload the viewGroup buttons
                        LoadViewButtons(null);
                    }
                    else
                    {
                        // Reload the views inside the currently selected viewgroup by selecting the previous view.
                        RefreshViewButtonsSelections(previousItem);
                    }
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Runs when a group button is checked. Guid.Empty makes RefreshViewButtonsSelections check
        /// the default view of the newly checked group.
        /// </summary>
        private void ViewGroupNavigationButton_Click(object s, RoutedEventArgs e)
        {
            try
            {
                var viewGroupNavigationButton = (ViewGroupNavigationButton) s;
                RefreshViewButtonsSelections(Guid.Empty);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// The radio button's Tag holds the view id set in RefreshViewButtonsSelections. The stored
        /// view is loaded into the grid with the current query parameters, and the buttons are
        /// updated.
        /// </summary>
        private void RadioButton_Checked(object s, RoutedEventArgs e)
        {
            try
            {
                var radioButton = (RadioButton) s;
                var view = _selectedTable.AssociatedStorage.LoadView((Guid) radioButton.Tag);
                dgRecords.Load(view, CreateViewQueryParameters(), null);

                SetButtonStates();
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// A change in the slicer selection flows into the grid through CreateViewQueryParameters,
        /// which reads the slicer's field and record.
        /// </summary>
        private void slicer_changed(object sender, RoutedEventArgs e)
        {
            try
            {
                dgRecords.Refresh(CreateViewQueryParameters(), true);
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Swaps the views panel between its full form and the narrow form. In the narrow form
        /// every group button is collapsed and shows its name as a tooltip, and the vertical label
        /// replaces the views label.
        /// </summary>
        private void buttonCollapserExpanderHorizontalViews_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Avoids the button colapse run multiple times during the load process.
                if (viewPanel.Visibility == Visibility.Collapsed == buttonCollapserExpanderHorizontalViews.IsCollapsed)
                    return;

                Visibility newVisibility;
                if (buttonCollapserExpanderHorizontalViews.IsCollapsed)
                {
                    foreach (UIElement childElement in panelViewGroups.Children)
                    {
                        var childViewGroupNavigationButton = childElement as ViewGroupNavigationButton;
                        if (childViewGroupNavigationButton != null)
                        {
                            childViewGroupNavigationButton.ToolTip = childViewGroupNavigationButton.ViewGroupName;
                            childViewGroupNavigationButton.IsCollapsed = true;
                        }
                    }
                    newVisibility = Visibility.Collapsed;
                    lblViewsVertical.Visibility = Visibility.Visible;
                }
                else
                {
                    foreach (UIElement childElement in panelViewGroups.Children)
                    {
                        var childViewGroupNavigationButton = childElement as ViewGroupNavigationButton;
                        if (childViewGroupNavigationButton != null)
                        {
                            childViewGroupNavigationButton.ToolTip = null;
                            childViewGroupNavigationButton.IsCollapsed = false;
                        }
                    }
                    newVisibility = Visibility.Visible;
                    lblViewsVertical.Visibility = Visibility.Collapsed;
                }
                lblViews.Visibility = newVisibility;
                viewPanel.Visibility = newVisibility;
                cmdSetDefaultViewGroup.Visibility = newVisibility;
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// When collapsed, the slicer is hidden and its description is shown in the vertical label
        /// instead. Expanding reverses this.
        /// </summary>
        private void buttonCollapserExpanderHorizontalSlicer_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Avoids the button colapse run multiple times during the load process.
                if (slicer.Visibility == Visibility.Collapsed == buttonCollapserExpanderHorizontalSlicer.IsCollapsed)
                    return;

                if (buttonCollapserExpanderHorizontalSlicer.IsCollapsed)
                {
                    slicer.Visibility = Visibility.Collapsed;
                    lblSlicersVertical.Content = slicer.Description;
                    lblSlicersVertical.Visibility = Visibility.Visible;
                }
                else
                {
                    slicer.Visibility = Visibility.Visible;
                    lblSlicersVertical.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception error)
            {
                ErrorHandler.Instance.HandleException(error);
            }
        }

        /// <summary>
        /// Built anew on each call from the show-deleted menu item's checked state and the slicer's
        /// selected field and record. SetButtonStates reads IsActive on the result as the
        /// deleted-records mode.
        /// </summary>
        private SortOptions CreateViewQueryParameters()
        {
            return new SortOptions(mnuDeleteDropDown_ViewDeleted.IsChecked, slicer.SelectedFieldId,
                slicer.SelectedRecordId);
        }

        /// <summary>
        /// Rebuilds the group buttons and checks the requested group. If null is passed, it uses
        /// the table's default group, or "" when the table has none. If no button ends up checked,
        /// the first group is checked. The view list is rebuilt only when the checked group differs
        /// from the one before.
        /// </summary>
        private void LoadViewButtons(string newViewGroupIdentifier)
        {
            // Captured before the panel is cleared, because the panel's checked button is the only
            // record of the previous group.
            string previousViewGroupIdentifier = CurrentViewGroupIdentifier;
            string defaultViewGroupIdentifier = _selectedTable.AssociatedStorage.Group;

            if (newViewGroupIdentifier == null)
            {
                newViewGroupIdentifier = defaultViewGroupIdentifier;
                if (newViewGroupIdentifier == null)
                    newViewGroupIdentifier = "";
            }

            panelViewGroups.Children.Clear();

            ViewGroupNavigationButton firstButton = null;
            IReadOnlyList<ViewGroupListItem> viewGroupList = _selectedTable.AssociatedStorage.ViewGroups;
            foreach (ViewGroupListItem viewGroupListItem in viewGroupList)
            {
                SeparatorAdd();
                // Every group button of this table gets the same string, "t" followed by the table
                // id as 32 hex digits. The third argument marks the table's default group.
                var viewGroupNavigationButton = new ViewGroupNavigationButton("t" + TableId.ToString("N"), viewGroupListItem,
                    viewGroupListItem.Identifier == defaultViewGroupIdentifier);
                // IsChecked is set before the Checked handler is attached, so this selection is
                // not handled by ViewGroupNavigationButton_Click. The comparison at the end
                // decides whether the views are rebuilt.
                if (viewGroupListItem.Identifier == newViewGroupIdentifier)
                    viewGroupNavigationButton.IsChecked = true;
                viewGroupNavigationButton.Checked += ViewGroupNavigationButton_Click;
                panelViewGroups.Children.Add(viewGroupNavigationButton);
                if (firstButton == null)
                    firstButton = viewGroupNavigationButton;
            }

            // create a separator before the add new viewgroup button if any view groups are displayed
            if (panelViewGroups.Children.Count > 0)
                SeparatorAdd();

            // Falls back to the first group when the requested identifier matched no button. For
            // example, a removed default group leaves none checked.
            if (CurrentViewGroupIdentifier == null)
            {
                if (firstButton != null)
                    firstButton.IsChecked = true;
            }

            // Unchanged group: the existing view radio buttons stay as they are. Changed group:
            // the list is rebuilt and its default view is checked.
            if (previousViewGroupIdentifier != CurrentViewGroupIdentifier)
                RefreshViewButtonsSelections(Guid.Empty);
        }

        /// <summary>
        /// Updates the binding targets of each group button, skipping the separators that share the
        /// panel.
        /// </summary>
        private void RefreshViewButtons()
        {
            foreach (UIElement childElement in panelViewGroups.Children)
            {
                var childViewGroupNavigationButton = childElement as ViewGroupNavigationButton;
                if (childViewGroupNavigationButton != null)
                {
                    childViewGroupNavigationButton.UpdateBindingTarget();
                }
            }
        }

        /// <summary>
        /// Adds a thin, semi-transparent line between group buttons in the group panel.
        /// </summary>
        private void SeparatorAdd()
        {
            var separator = new Separator();
            separator.Margin = new Thickness(0);
            separator.Height = 1;
            separator.Background = SystemColors.ControlDarkBrush;
            separator.Opacity = 0.65;
            panelViewGroups.Children.Add(separator);
        }

        /// <summary>
        /// Rebuilds the view radio buttons for the checked group, marking the group's default view
        /// with "*". It checks the requested view, or the default view when Guid.Empty is passed,
        /// or else the first view. When the group has no views, the grid is cleared.
        /// </summary>
        private void RefreshViewButtonsSelections(Guid newViewIdentifier)
        {
            IReadOnlyList<ViewListItem> viewList = _selectedTable.AssociatedStorage.GetViewsInGroup(CurrentViewGroupIdentifier);
            Guid defaultViewId = _selectedTable.AssociatedStorage.GetIdByName(CurrentViewGroupIdentifier);

            if (newViewIdentifier == Guid.Empty)
                newViewIdentifier = defaultViewId;

            panelViews.Children.Clear();
            RadioButton firstButton = null;
            foreach (ViewListItem viewListItem in viewList)
            {
                var viewRadioButton = new RadioButton();
                viewRadioButton.Margin = new Thickness(0, 0, 0, 6);
                viewRadioButton.Tag = viewListItem.ViewId;
                if (viewListItem.ViewId == defaultViewId)
                    viewRadioButton.Content = viewListItem.Name + "*";
                else
                    viewRadioButton.Content = viewListItem.Name;
                // The Checked handler is attached before IsChecked is set, so checking the
                // requested view immediately loads it into the grid through RadioButton_Checked.
                viewRadioButton.Checked += RadioButton_Checked;
                if (viewListItem.ViewId == newViewIdentifier)
                    viewRadioButton.IsChecked = true;
                panelViews.Children.Add(viewRadioButton);
                if (firstButton == null)
                    firstButton = viewRadioButton;
            }

            // Covers a requested or default id that matches none of the group's views, such as a
            // default view that was deleted.
            if (CurrentViewIdentifier == Guid.Empty)
            {
                if (firstButton != null)
                    firstButton.IsChecked = true;
            }

            if (CurrentViewIdentifier == Guid.Empty)
                dgRecords.Clear();

            // RadioButton_Checked may have run before every button was added to the panel, so the
            // button states are recalculated once the list is complete.
            SetButtonStates();
        }

        /// <summary>
        /// Returns a view to select after the checked one is removed: the next view when there is
        /// one, otherwise the previous one. For example, with three views and the second checked it
        /// returns the third; with the third checked it returns the second; with a single view it
        /// returns Guid.Empty.
        /// </summary>
        private Guid GetPreviousLiveRecord(Guid currentViewIdentifier)
        {
            for (int x1 = 0; x1 < panelViews.Children.Count; x1++)
            {
                var isChecked = ((RadioButton) panelViews.Children[x1]).IsChecked;
                if (isChecked == true)
                {
                    if (x1 != panelViews.Children.Count - 1)
                        return (Guid) ((RadioButton) panelViews.Children[x1 + 1]).Tag;
                    if (x1 > 0)
                        return (Guid) ((RadioButton) panelViews.Children[x1 - 1]).Tag;
                    return Guid.Empty;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Adds the child tabs in a fixed order: Multimedia when the storage settings enable the
        /// gallery, one tab per relationship, Attachments always, one tab per memo field, and
        /// References when the settings name a parent table. LoadData calls it only on the first
        /// load.
        /// </summary>
        private void CreateRelationshipTabs()
        {
            IReadOnlyList<RelationshipInfo> relationshipList = _selectedTable.Relationships;
            ViewSettings viewListSettings = _selectedTable.AssociatedStorage.Storage.GetSyncContext();

            // Create Gallery tab
            if (viewListSettings.ShowGallery)
            {
                var tabItem = new TabItem();
                tabItem.Header = "Multimedia";
                tabItem.Content = new GalleryView(_owningWindow, _selectedTable);
                tabControl.Items.Add(tabItem);
            }

            // Create one child tab for each relationship
            for (int i = 0; i < relationshipList.Count; i++)
            {
                var tabItem = new TabItem();
                tabItem.Header = relationshipList[i].DisplayName;

                // Each related-table tab gets the relationship's second table and relation field
                // plus the main grid.
                var relatedTable = new DatabaseRelatedTableView(_owningWindow,
                    relationshipList[i].SecondTable,
                    relationshipList[i].RelationField, dgRecords);
                relatedTable.Margin = new Thickness(4);

                tabItem.Content = relatedTable;
                tabControl.Items.Add(tabItem);
            }

            // Create Attachment tab
            var tabAttachment = new TabItem();
            tabAttachment.Header = "Attachments";
            var attachments = new Attachments(_owningWindow, _selectedTable);
            attachments.Margin = new Thickness(4, 4, 4, 0);
            tabAttachment.Content = attachments;
            tabControl.Items.Add(tabAttachment);

            // Create Memo tab
            IReadOnlyList<Field> fields = _selectedTable.GetTableFields(false);
            foreach (Field fieldNext in fields)
            {
                if (fieldNext.FieldDefinition is FieldDefinition_Memo)
                {
                    var tab = new TabItem();
                    tab.Header = fieldNext.Name;
                    tab.Content = new MemoFieldTab(_selectedTable, fieldNext);
                    tabControl.Items.Add(tab);
                }
            }

            // Create References tab
            if (viewListSettings.ParentId != Guid.Empty)
            {
                var tabItem = new TabItem();
                tabItem.Header = "References (imports)";

                // The References tab is given both this table and the table whose id is held in
                // the settings' ParentId.
                Table referencesParentTable = _selectedTable.ParentDatabase.GetTable(viewListSettings.ParentId);
                tabItem.Content = new ReferencesTab(_owningWindow, _selectedTable, referencesParentTable, dgRecords);

                tabControl.Items.Add(tabItem);
            }
        }

        /// <summary>
        /// Reloads every tab that implements IViewGroupController, unlike tab selection, which
        /// loads only the active tab.
        /// </summary>
        private void ReloadTabContent()
        {
            foreach (TabItem tabItemNextOuter in tabControl.Items)
            {
                if (tabItemNextOuter.Content is IViewGroupController)
                    ((IViewGroupController) tabItemNextOuter.Content).Load();
            }
        }

        /// <summary>
        /// Recalculates the enabled state and visibility of the commands from three inputs: the
        /// deleted-records mode, whether a view is loaded, and what is checked in the two panels.
        /// </summary>
        private void SetButtonStates()
        {
            // Actives the Row operation buttons in the top toolbar and the delete menu that only require that some records be available.
            // However if no dgRecords.View set then no operation on the records are possible so overrides their active state.

            bool viewDeleted = CreateViewQueryParameters().IsActive;
            // In deleted-records mode, add and delete are disabled and undelete is enabled; live
            // mode is the reverse. These settings still apply while the whole toolbar is disabled
            // below, and take effect once it is enabled again.
            if (viewDeleted)
            {
                // Viewing deleted record
                toolbarButton_Add.IsEnabled = false;
                toolbarButton_Delete.IsEnabled = false;
                mnuDeleteDropDown_Delete.IsEnabled = false;
                mnuDeleteDropDown_Undelete.IsEnabled = true;
            }
            else
            {
                // Viewing alive records
                toolbarButton_Add.IsEnabled = true;
                toolbarButton_Delete.IsEnabled = true;
                mnuDeleteDropDown_Delete.IsEnabled = true;
                mnuDeleteDropDown_Undelete.IsEnabled = false;
            }

            // With no view loaded, the toolbar is disabled at half opacity and the grid and tabs
            // are hidden.
            if (dgRecords.View == null)
            {
                // No View, so no Rows so disable most buttons and hide the Rows.
                toolbar.IsEnabled = false;
                toolbar.Opacity = 0.5;
                dgRecords.Visibility = Visibility.Collapsed;
                tabControl.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Viewing a View, so has Rows to operate on.
                toolbar.IsEnabled = true;
                toolbar.Opacity = 1;
                dgRecords.Visibility = Visibility.Visible;
                tabControl.Visibility = Visibility.Visible;
            }

            // Display or hide the placeholder tooltip message if no view exists.
            if (panelViews.Children.Count == 0)
                createViewMessagePanel.Visibility = Visibility.Visible;
            else
                createViewMessagePanel.Visibility = Visibility.Collapsed;

            // Update any display labels on the screen.
            lblViews.Content = CurrentViewGroupName;
            lblViewsVertical.Content = CurrentViewGroupName;

            // Controls the active state of the buttons that are associated with the Current View Group
            bool isViewGroupSelected = (CurrentViewGroupIdentifier != null);
            // Commands that need a group or a view are dimmed to half opacity as well as disabled
            // when that selection is missing.
            double opacity = isViewGroupSelected ? 1.0 : 0.5;
            cmdSetDefaultViewGroup.Opacity = opacity;
            cmdSetDefaultViewGroup.IsEnabled = isViewGroupSelected;

            // Controls the active state of the buttons that are associated with the Current View
            bool isViewSelected = (CurrentViewIdentifier != Guid.Empty);
            opacity = isViewSelected ? 1.0 : 0.5;
            cmdSetDefaultView.Opacity = opacity;
            cmdSetDefaultView.IsEnabled = isViewSelected;

            cmdCustomiseCurrentView.Opacity = opacity;
            cmdCustomiseCurrentView.IsEnabled = isViewSelected;

            cmdRemoveCurrentView.Opacity = opacity;
            cmdRemoveCurrentView.IsEnabled = isViewSelected;
        }

        /// <summary>
        /// The checked group button's Tag read as a string, or null when no group is checked.
        /// </summary>
        private string CurrentViewGroupIdentifier
        {
            get
            {
                ViewGroupNavigationButton currentViewGroup = CurrentViewGroup;
                if (currentViewGroup == null)
                    return null;
                return (string) currentViewGroup.Tag;
            }
        }

        /// <summary>
        /// Empty string when no group is checked, so the labels are blanked rather than set to
        /// null.
        /// </summary>
        private string CurrentViewGroupName
        {
            get
            {
                ViewGroupNavigationButton currentViewGroup = CurrentViewGroup;
                if (currentViewGroup == null)
                    return "";
                return currentViewGroup.ViewGroupName;
            }
        }

        /// <summary>
        /// Finds the checked group button, stepping past the separators that share the panel.
        /// </summary>
        private ViewGroupNavigationButton CurrentViewGroup
        {
            get
            {
                foreach (UIElement childElement in panelViewGroups.Children)
                {
                    var buttonViewGroup = childElement as ViewGroupNavigationButton;
                    if (buttonViewGroup != null && buttonViewGroup.IsChecked == true)
                    {
                        return buttonViewGroup;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Casting every child to RadioButton relies on RefreshViewButtonsSelections adding nothing
        /// else to this panel. Returns Guid.Empty when no view is checked.
        /// </summary>
        private Guid CurrentViewIdentifier
        {
            get
            {
                foreach (UIElement childElement in panelViews.Children)
                {
                    var buttonView = (RadioButton) childElement;
                    if (buttonView.IsChecked == true)
                    {
                        return (Guid) buttonView.Tag;
                    }
                }
                return Guid.Empty;
            }
        }
    }
}

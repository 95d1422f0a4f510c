/*
 * A WPF user control that shows the rows of a View in a DataGrid, with one text column per view
 * field. Each column header holds the field name, an icon when the column is hidden on reports
 * and, when filters are enabled, a FilterDropDown. Load must run first: it stores the view, sort
 * options and application options, applies colours and fonts, rebuilds the columns and fills
 * ItemsSource. Refresh, Find, Add, Edit and Remove all rely on that stored state. Row changes go
 * through the View and are passed on to an optional parent IRowEditor, and the control raises
 * bubbling SelectionChanged, RowsChanged and DeletePressed routed events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CymeNex.ApplicationSettings;
using CymeNex.Database;
using CymeNex.Design.View;
using IxbeFen.Utility;
using Support;

namespace IxbeFen.UserControls
{    
    public partial class FilteredDataGrid : UserControl, IRowEditor
    {
        #region Private members
        /// <summary>
        /// Optional second row editor. Add, Edit and Remove pass each row change on to it after
        /// updating this grid, so that editor sees the same change.
        /// </summary>
        private IRowEditor parentFilteredDataGrid;
        /// <summary>
        /// Null until Load runs, and set back to null by Clear. StatusText and Refresh check for
        /// null; the other members that use the view assume it is set.
        /// </summary>
        private View filteredDataGridView;
        /// <summary>
        /// Refresh returns at once while this is null, which is the case until Load has run at
        /// least once.
        /// </summary>
        private ApplicationOptions filteredDataGridOptions;
        /// <summary>
        /// These brushes and cellPadding are filled by ApplyFormatting and stay null or zero until
        /// it first runs.
        /// </summary>
        private Brush deletedRowColorBrush;
        private Brush rowBackgroundBrush;
        private Brush rowBackgroundAlternateBrush;
        private Brush selectedRowBackgroundBrush;
        private Brush selectedTextBrush;
        private Brush selectedCellBorderBrush;
        /// <summary>
        /// When true, Load puts a FilterDropDown in every column header, and that requires the
        /// control to already sit inside a Window.
        /// </summary>
        private bool filtersEnabled = true;
        /// <summary>
        /// Passed to every View call (GetViewRows, AddRow, EditRow, RemoveRow, GetRowCountText);
        /// Load and Refresh replace it.
        /// </summary>
        private SortOptions filteredDataGridViewParameters = new SortOptions(false);
        /// <summary>
        /// ApplyFormatting sets left and right from options.CellPadding and top and bottom from
        /// options.BorderWidth.
        /// </summary>
        private Thickness cellPadding = new Thickness(0);
        #endregion

        /// <summary>
        /// Bubble routing lets any ancestor element catch these events with AddHandler, without
        /// holding a reference to this grid.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FilteredDataGrid));
        public static readonly RoutedEvent RowsChangedEvent = EventManager.RegisterRoutedEvent("RowsChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FilteredDataGrid));
        public static readonly RoutedEvent DeletePressedEvent = EventManager.RegisterRoutedEvent("DeletePressed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FilteredDataGrid));

        #region Events
        /// <summary>
        /// SelectionChanged event class.
        /// </summary>
        public event RoutedEventHandler SelectionChanged { add { AddHandler(SelectionChangedEvent, value); } remove { RemoveHandler(SelectionChangedEvent, value); } }

        /// <summary>
        /// RowsChanged event class.
        /// </summary>
        public event RoutedEventHandler RowsChanged { add { AddHandler(RowsChangedEvent, value); } remove { RemoveHandler(RowsChangedEvent, value); } }
        /// <summary>
        /// DeletePressed event class.
        /// </summary>
        public event RoutedEventHandler DeletePressed { add { AddHandler(DeletePressedEvent, value); } remove { RemoveHandler(DeletePressedEvent, value); } }

        /// <summary>
        /// Delegate to handle event RowDoubleClick class.
        /// </summary>
        public delegate void RowEventHandler(View view, Guid rowId);
        /// <summary>
        /// RowDoubleClicked event class.
        /// </summary>
        public event RowEventHandler RowDoubleClicked;
        #endregion

        public FilteredDataGrid()
        {
            InitializeComponent();
        }

        public bool FiltersEnabled
        {
            get { return filtersEnabled; }
            set { filtersEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the parent change notification instance.
        /// </summary>
        /// <value>
        /// The parent filteredDataGrid.
        /// </value>
        public IRowEditor ParentChangeNotification
        {
            get { return parentFilteredDataGrid; }
            set { parentFilteredDataGrid = value; }
        }

        /// <summary>
        /// Gets the storage view
        /// </summary>
        /// <value>
        /// The storage view.
        /// </value>
        public View View
        {
            get { return filteredDataGridView; }
        }

        /// <summary>
        /// Gets the view parameters.
        /// </summary>
        /// <value>
        /// The view parameters.
        /// </value>
        public SortOptions ViewParameters
        {
            get { return filteredDataGridViewParameters; }
        }

        /// <summary>
        /// Hands the chosen filter items for one field to the view, then reloads all rows from it.
        /// The selection is cleared first because the new item set may not contain the rows that
        /// were selected. Errors go to ErrorHandler, and the wait cursor is reset in finally on
        /// every path.
        /// </summary>
        public void UpdateViewFilterListItems(Guid fieldId, FilterCriterion viewPreFilter, IEnumerable<ViewFilterListItem> items)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                dgRecords.SelectedItems.Clear();
                filteredDataGridView.UpdateViewFilterListItems(fieldId, viewPreFilter, items);

                LoadData();

                RaiseEvent(new RoutedEventArgs(RowsChangedEvent));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Reinitialises this control using the specified view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="viewParameters">The view parameters.</param>
        /// <param name="options">The options.</param>
        public void Load(View view, SortOptions viewParameters, ApplicationOptions options = null)
        {
            try
            {
                // These fields are stored before anything else because ApplyFormatting, LoadData
                // and the filter headers read them. When options is null, the shared
                // ApplicationOptions.Instance is used.
                filteredDataGridView = view;
                filteredDataGridViewParameters = viewParameters;
                if (options == null)
                    filteredDataGridOptions = ApplicationOptions.Instance;
                else
                    filteredDataGridOptions = options;

                dgRecords.SelectedItems.Clear();
                // ScrollToTop runs only when old items exist. The scrollViewer getter can return
                // null before the template is applied, which is why the call uses ?.
                if (dgRecords.HasItems)
                    scrollViewer?.ScrollToTop();
                // Formatting is applied before the data is reloaded. ApplyFormatting also
                // refreshes whatever items collection is still attached from the previous load.
                ApplyFormatting(filteredDataGridOptions);

                dgRecords.AutoGenerateColumns = false;
                // Columns are rebuilt on every Load. With automatic generation off, only the field
                // columns created below appear.
                dgRecords.Columns.Clear();
                foreach (Field field in view.ViewFields)
                {
                    var column = new DataGridTextColumnWithField();
                    column.FieldId = field.Id;
                    // The path indexes the row by the field's Guid text and reads
                    // DisplayValueLatest, giving "[<guid>].DisplayValueLatest". OneWay mode keeps
                    // cell edits from writing back through the binding.
                    column.Binding = new Binding("[" + field.Id.ToString() + "].DisplayValueLatest") { Mode = BindingMode.OneWay };

                    // Create header
                    var lblFieldName = new Label();
                    lblFieldName.Content = field.Name;
                    lblFieldName.ToolTip = "Click a column's header's label to sort or reverse-sort the data by that column.";
                    var underHeaderName = new StackPanel();
                    underHeaderName.Orientation = Orientation.Horizontal;
                    underHeaderName.Children.Add(lblFieldName);

                    // Icon: Show data in column on reports
                    if (!(view.GetViewColumn(field.Id).ShowOnReport))
                    {
                        // Reached only when the view column's ShowOnReport is false. The icon is
                        // drawn at 0.6 opacity next to the field name.
                        var iconShowOnReportFalse = new ContentControl();
                        iconShowOnReportFalse.Content = FindResource("iconShowOnReportFalse");
                        iconShowOnReportFalse.Opacity = 0.6;
                        iconShowOnReportFalse.ToolTip = "Column data will not be visible on Print Reports";
                        underHeaderName.Children.Add(iconShowOnReportFalse);
                    }

                    var headerStackPanel = new StackPanel();
                    headerStackPanel.Children.Add(underHeaderName);

                    // View filters
                    if (filtersEnabled)
                    {
                        // If the control is not yet in a window, the exception is thrown on the
                        // first field, before its column is added. The outer catch then passes it
                        // to ErrorHandler, leaving the grid with no columns and no new data.
                        var window = Window.GetWindow(this);
                        if (window == null)
                            throw new ApplicationException("Window is not set");

                        // The drop-down is given this grid and the field Id.
                        var filterDropDown = new FilterDropDown(window);
                        filterDropDown.HorizontalAlignment = HorizontalAlignment.Stretch;
                        filterDropDown.Initialise(this, field.Id);

                        headerStackPanel.Children.Add(filterDropDown);
                    }                    

                    column.Header = headerStackPanel;

                    // Stretching the header content lets the header StackPanel, and the
                    // FilterDropDown inside it, fill the whole column width.
                    column.HeaderStyle = new Style();
                    column.HeaderStyle.Setters.Add(
                        new Setter(Control.HorizontalContentAlignmentProperty,
                        HorizontalAlignment.Stretch));

                    // Sorting uses the same path as the cell binding, so clicking a header sorts
                    // by the displayed text. For example, "10" sorts before "9".
                    column.SortMemberPath = "[" + field.Id.ToString() + "].DisplayValueLatest";
                    // Each column's cell style is based on the CellColorStyle resource and adds
                    // only the field's text alignment, converted by AlignmentConverter.
                    column.CellStyle = new Style(typeof(DataGridCell), (Style) FindResource("CellColorStyle"));
                    column.CellStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty,
                        AlignmentConverter.ConvertTextAlignment(field.FieldTextAlignment)));
                    dgRecords.Columns.Add(column);
                }

                // The inner finally resets the wait cursor even when LoadData throws; that
                // exception then reaches the outer catch.
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    LoadData();
                    RaiseEvent(new RoutedEventArgs(RowsChangedEvent));
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Disables the column headers.
        /// </summary>
        public void DisableColumnHeaders()
        {
            // Acts only on the columns that exist now, so it must run after Load, which creates
            // new columns. Disabling the header panel also disables the filter drop-down inside
            // it.
            foreach (DataGridColumn column in dgRecords.Columns)
            {
                column.CanUserSort = false;
                column.CanUserResize = false;
                column.CanUserReorder = false;
                if (column.Header is Panel)
                    ((Panel) column.Header).IsEnabled = false;
            }
        }

        /// <summary>
        /// The brush to show deleted rows
        /// </summary>
        public Brush DeletedRowColorBrush
        {
            get { return deletedRowColorBrush; }
        }

        /// <summary>
        /// The brush to show the main backgound
        /// </summary>
        public Brush RowBackgroundBrush
        {
            get { return rowBackgroundBrush; }
        }

        /// <summary>
        /// The brush for alternates rows background
        /// </summary>
        public Brush RowBackgroundAlternateBrush
        {
            get { return rowBackgroundAlternateBrush; }
        }

        /// <summary>
        /// The brush to show selected rows
        /// </summary>
        public Brush SelectedRowBackgroundBrush
        {
            get { return selectedRowBackgroundBrush; }
        }

        /// <summary>
        /// The brush to show selected text
        /// </summary>
        public Brush SelectedTextBrush
        {
            get { return selectedTextBrush; }
        }

        /// <summary>
        /// The brush to show selected cell borders
        /// </summary>
        public Brush SelectedCellBorderBrush
        {
            get { return selectedCellBorderBrush; }
        }

        /// <summary>
        /// The cell padding
        /// </summary>
        public Thickness CellPadding
        {
            get { return cellPadding; }
        }

        // Clears the display and removes any columns
        public void Clear()
        {
            // After this, Load must run again before ClearFiltersAndReload, ReloadView, SaveView,
            // Add, Edit or Remove, because they use the view without a null check.
            filteredDataGridView = null;
            dgRecords.ItemsSource = null;
            dgRecords.Columns.Clear();
        }

        /// <summary>
        /// Gets the selected row, if only 1 row is selected.
        /// </summary>
        /// <value>
        /// The selected row.
        /// </value>
        public Row SelectedRow
        {
            get
            {
                // Returns null both when nothing is selected and when two or more rows are
                // selected.
                if (dgRecords.SelectedItems.Count == 1)
                    return (Row)dgRecords.SelectedItems[0];
                else
                    return null;
            }
        }

        /// <summary>
        /// The selected rows
        /// </summary>
        public IReadOnlyList<Row> SelectedRows
        {
            get
            {
                // Builds a new list on every read and skips any selected item that is not a Row.
                var rows = new List<Row>();
                foreach (object item  in dgRecords.SelectedItems)
                {
                    var row = item as Row;
                    if (row != null)
                        rows.Add(row);
                }
                return rows;
            }
        }

        /// <summary>
        /// Selects the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        public bool SelectRow(Row row)
        {
            // Returns false when the selection is still empty after the add. Otherwise column 0
            // becomes the current cell and is scrolled into view, so at least one column must
            // exist.
            dgRecords.SelectedItems.Clear();
            dgRecords.SelectedItems.Add(row);
            if (dgRecords.SelectedItems.Count == 0)
                return false;

            dgRecords.CurrentCell = new DataGridCellInfo(row, dgRecords.Columns[0]);
            dgRecords.ScrollIntoView(row, dgRecords.Columns[0]);
            return true;
        }

        /// <summary>
        /// Deletes the selected rows.
        /// </summary>
        public void DeleteSelectedRows()
        {
            // SelectedRows is read again for the count and the prompt, so each read builds a fresh
            // list from the current selection.
            if (SelectedRows.Count == 0)
            {
                MessageBox.Show("You have not selected any rows to delete.", "Delete", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (MessageBox.Show("Are you sure you want to delete the " + SelectedRows.Count.ToString() + " selected record(s)?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            // The list is taken once before the loop, so Remove changing the selection does not
            // change what is iterated. Each row gets its deleted flag set to true and is then
            // removed from the view and from the parent editor.
            foreach (Row row in SelectedRows)
            {
                row.AddDeletedFlagUpdate(true);
                Remove(row);
            }
        }

        /// <summary>
        /// Undeletes the selected rows.
        /// </summary>
        public void UndeleteSelectedRows()
        {
            if (SelectedRows.Count == 0)
            {
                MessageBox.Show("You have not selected any rows to delete.", "Undelete", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (MessageBox.Show("Are you sure you want to undelete the " + SelectedRows.Count.ToString() + " selected record(s)?", "Undelete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            // Same flow as DeleteSelectedRows, but with the deleted flag set to false; the row is
            // still removed from this view.
            foreach (Row row in SelectedRows)
            {
                row.AddDeletedFlagUpdate(false);
                Remove(row);
            }
        }

        /// <summary>
        /// Clears the filters and reload
        /// </summary>
        /// <param name="viewParameters">The view parameters.</param>
        public void ClearFiltersAndReload(SortOptions viewParameters)
        {
            // Filters are cleared on the view itself. Load then rebuilds every column, so the
            // filter drop-downs are recreated too.
            filteredDataGridView.ClearFilters();
            Load(filteredDataGridView, viewParameters); 
        }

        /// <summary>
        /// Reloads the view from storage.
        /// </summary>
        public void ReloadView(SortOptions viewParameters)
        {
            // Fetches the view again by its Id from the storage of the view's parent table. The
            // returned instance replaces the in-memory view through Load.
            var view = filteredDataGridView.ParentTable.AssociatedStorage.LoadView(filteredDataGridView.Id);
            Load(view, viewParameters); 
        }

        /// <summary>
        /// Saves this view to storage (with confirmation popup).
        /// </summary>
        public void SaveView()
        {
            // Answering No leaves storage untouched.
            if (MessageBox.Show("Do you want to save this updated view to storage?", "Save View", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            filteredDataGridView.ParentTable.AssociatedStorage.SaveView(filteredDataGridView);
        }

        /// <summary>
        /// Refreshes the view with a new set of view parameters.
        /// </summary>
        /// <param name="viewParameters">The view parameters.</param>
        /// <param name="reloadData">if set to <c>true</c> [reload data].</param>
        public void Refresh(SortOptions viewParameters, bool reloadData)
        {
            // Does nothing until Load has stored options. The new sort options are kept even when
            // no reload happens.
            if (filteredDataGridOptions == null)
                return;

            filteredDataGridViewParameters = viewParameters;
            // After Clear the view is null, so only the formatting and the existing items are
            // refreshed. RowsChanged is raised in every case past the first check.
            if (filteredDataGridView == null)
                reloadData = false;
            ApplyFormatting(filteredDataGridOptions);
            if (reloadData)
            {
                dgRecords.SelectedItems.Clear();
                LoadData();
            }
            else
                RefreshItemsCollection();
            RaiseEvent(new RoutedEventArgs(RowsChangedEvent));
        }

        /// <summary>
        /// Text of the status bar to display.
        /// </summary>
        public string StatusText
        {
            get
            {
                // Empty text when no view is loaded. Otherwise the view builds the row count text
                // from the current sort options.
                if (filteredDataGridView == null)
                    return "";
                return filteredDataGridView.GetRowCountText(ViewParameters);
            }
        }
        /// <summary>
        /// Finds the specified text and selects the first row matching (simple match).
        /// </summary>
        /// <param name="text">The text.</param>
        public bool Find(string text)
        {
            // Clearing the current cell makes FindNext start at row 0, column 0. Because the
            // search moves one cell before testing, cell (0,0) is checked last, after the search
            // wraps.
            dgRecords.CurrentCell = new DataGridCellInfo();
            return FindNext(text);
        }

        /// <summary>
        /// Finds the next row to match the specified text (simple match).
        /// </summary>
        /// <param name="text">The text.</param>
        public bool FindNext(string text)
        {
            // An empty grid or a grid with no columns finds nothing.
            if (dgRecords.Items.Count == 0 || dgRecords.Columns.Count == 0)
                return false;

            int rowparamFindStart = 0;
            int colparamFindStart = 0;

            // The current cell's row and column indexes are found by scanning for the same object
            // reference. If either is not found, that index stays 0.
            if (dgRecords.CurrentCell.Item != null)
            {
                for (int ir = 0; ir < dgRecords.Items.Count; ir++)
                {
                    if (dgRecords.Items[ir] == dgRecords.CurrentCell.Item)
                    {
                        rowparamFindStart = ir;
                        break;
                    }
                }
                if (dgRecords.CurrentCell.Column != null)
                {
                    for (int ic = 0; ic < dgRecords.Columns.Count; ic++)
                    {
                        if (dgRecords.Columns[ic] == dgRecords.CurrentCell.Column)
                        {
                            colparamFindStart = ic;
                            break;
                        }
                    }
                }
            }

            // Lookup in remaining rows
            var rowStart = rowparamFindStart;
            var colStart = colparamFindStart;
            // Scans cell by cell in row order, starting just after the start cell and wrapping
            // from the last row back to row 0. For example, with 3 columns and 4 rows and a start
            // at (2,2), it checks (3,0), (3,1), (3,2), (0,0) and so on, and the start cell itself
            // last.
            do
            {
                colStart++;
                if (colStart >= dgRecords.Columns.Count)
                {
                    colStart = 0;
                    rowStart++;
                    if (rowStart >= dgRecords.Items.Count)
                        rowStart = 0;
                }
                var item = dgRecords.Items[rowStart];
                // Only columns that carry a field Id are searched. The match is case-insensitive,
                // done with ToUpper on both sides, and an empty search text matches the first cell
                // checked.
                var column = dgRecords.Columns[colStart] as DataGridTextColumnWithField;
                if ((column != null) && (((Row)item).Values[column.FieldId].DisplayValueLatest.ToUpper().Contains(text.ToUpper())))
                {
                    dgRecords.SelectedItem = item;
                    dgRecords.CurrentCell = new DataGridCellInfo(item, column);
                    dgRecords.ScrollIntoView(item, column);

                    // Even after ScrollIntoView the row container can be missing when virtualized.
                    // Focusing is then skipped, but the selection and current cell are already
                    // set.
                    var row = dgRecords.ItemContainerGenerator.ContainerFromIndex(rowStart) as DataGridRow;
                    if (row != null)
                    {
                        var cell = GetCell(dgRecords, row, colStart);
                        cell.Focus();
                    }
                    return true;
                }
            } while ((rowStart != rowparamFindStart) || (colStart != colparamFindStart));

            return false;
        }

        /// <summary>
        /// Applies the colour transform.
        /// </summary>
        /// <param name="options">The colour transform.</param>
        public void ApplyFormatting(ApplicationOptions options)
        {
            // ColourOptionsTranslator turns the option colours into brushes. Grid line visibility
            // depends only on whether each line colour is set.
            var coloursConverter = new ColourOptionsTranslator(options);

            dgRecords.GridLinesVisibility = ConvertGridLineVisibility(options);
            dgRecords.HorizontalGridLinesBrush = coloursConverter.GetColour(ApplicationOptions.ColourId.HorizontalGridline);
            dgRecords.VerticalGridLinesBrush = coloursConverter.GetColour(ApplicationOptions.ColourId.VerticalGridLine);
            dgRecords.Foreground = coloursConverter.GetColour(ApplicationOptions.ColourId.Text);
            // The font size text is parsed by FontSizeConverter, so a plain number is taken as
            // device-independent pixels.
            dgRecords.FontSize = (double)new FontSizeConverter().ConvertFromString(options.FontSize.ToString());                            
            deletedRowColorBrush = coloursConverter.GetColour(ApplicationOptions.ColourId.TextDeletedRow);
            rowBackgroundBrush = coloursConverter.GetColour(ApplicationOptions.ColourId.RowBackground);
            rowBackgroundAlternateBrush = coloursConverter.GetColour(ApplicationOptions.ColourId.RowBackgroundAlternate);
            selectedRowBackgroundBrush = coloursConverter.GetColour(ApplicationOptions.ColourId.SelectedRowBackground);
            selectedTextBrush = coloursConverter.GetColour(ApplicationOptions.ColourId.SelectedText);
            selectedCellBorderBrush = coloursConverter.GetColour(ApplicationOptions.ColourId.SelectedCellBorder);
            cellPadding = new Thickness((double)options.CellPadding, (double)options.BorderWidth, (double)options.CellPadding, (double)options.BorderWidth);

            // Re-evaluates the current items so rows already shown are redrawn after the
            // formatting change.
            RefreshItemsCollection();
        }

        /// <summary>
        /// Expects filteredDataGridView to be set. Grouping applies only when the view asks for it
        /// and has at least one field.
        /// </summary>
        void LoadData()
        {
            // If grouping is set for data view, then load data with grouping
            if (filteredDataGridView.GroupByFirstViewField && filteredDataGridView.ViewFields.Count > 0)
            {
                var cvs = new CollectionViewSource();
                cvs.Source = filteredDataGridView.GetViewRows(filteredDataGridViewParameters);
                // Groups use the same path as the first column's binding, so rows whose first
                // field shows the same text fall into one group.
                cvs.GroupDescriptions.Add(new PropertyGroupDescription("[" + filteredDataGridView.ViewFields[0].Id.ToString() + "].DisplayValueLatest"));
                dgRecords.ItemsSource = cvs.View;
            }
            // Load data without groupings
            else
                dgRecords.ItemsSource = filteredDataGridView.GetViewRows(filteredDataGridViewParameters);
        }

        /// <summary>
        /// Does nothing without a source. A ListCollectionView source, as the grouped view may be,
        /// is refreshed directly; any other source goes through Items.Refresh.
        /// </summary>
        void RefreshItemsCollection()
        {
            if (dgRecords.ItemsSource != null)
            {
                if (dgRecords.ItemsSource is ListCollectionView)
                    ((ListCollectionView)dgRecords.ItemsSource).Refresh();
                else
                    dgRecords.Items.Refresh();
            }
        }

        /// <summary>
        /// A missing colour hides that line direction. For example, a horizontal colour with no
        /// vertical colour gives Horizontal, and neither colour gives None.
        /// </summary>
        DataGridGridLinesVisibility ConvertGridLineVisibility(ApplicationOptions colours)
        {
            Colour clrHorz = colours.GetColour(ApplicationOptions.ColourId.HorizontalGridline);
            Colour clrVert = colours.GetColour(ApplicationOptions.ColourId.VerticalGridLine);
            if (clrHorz == null)
            {
                if (clrVert == null)
                    return DataGridGridLinesVisibility.None;
                else
                    return DataGridGridLinesVisibility.Vertical;
            }
            else
            {
                if (clrVert == null)
                    return DataGridGridLinesVisibility.Horizontal;
                else
                    return DataGridGridLinesVisibility.All;
            }
        }

        /// <summary>
        /// Re-raises the DataGrid selection change as this control's routed event. Exceptions from
        /// handlers are reported here instead of escaping the event.
        /// </summary>
        private void dgRecords_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RaiseEvent(new RoutedEventArgs(SelectionChangedEvent));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Fires only with exactly one selected row and only when the click landed inside a
        /// DataGridCell, so double-clicks on headers or empty space are ignored.
        /// </summary>
        private void dgRecords_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Check for rows double clicked
                if (dgRecords.SelectedItems.Count != 1)
                    return;
                if (!IsADataGridCell(e.OriginalSource))
                    return;

                // Fire event
                var row = (Row)dgRecords.SelectedItems[0];
                if (RowDoubleClicked != null)
                    RowDoubleClicked(filteredDataGridView, row.Id);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// The Delete key does not delete anything here. It raises DeletePressed for a container to
        /// act on and marks the key as handled so it goes no further.
        /// </summary>
        private void dgRecords_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (dgRecords.IsKeyboardFocusWithin && e.Key == Key.Delete)
                {
                    RaiseEvent(new RoutedEventArgs(DeletePressedEvent));
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Walks up the visual parents from the clicked element until it reaches a DataGridCell or
        /// the top of the tree.
        /// </summary>
        bool IsADataGridCell(object visual)
        {
            var obj = visual as DependencyObject;
            while (obj != null)
            {
                if (obj is DataGridCell)
                    return true;
                else
                    obj = VisualTreeHelper.GetParent(obj);
            }
            return false;
        }

        /// <summary>
        /// Takes the DataGrid's first visual child as a Decorator and returns its child when that
        /// is a ScrollViewer. Returns null when the template is not built yet or has a different
        /// shape. An exception from GetChild is logged, and null is returned.
        /// </summary>
        ScrollViewer scrollViewer
        {
            get
            {
                try
                {
                    var decorator = VisualTreeHelper.GetChild(this.dgRecords, 0) as Decorator;
                    if (decorator != null)
                        return decorator.Child as ScrollViewer;
                }
                catch (Exception ex)
                {
                    ErrorHandler.Instance.LogException(ex);
                }

                return null;
            }
        }

        /// <summary>
        /// Adds the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="sentDirectlyFromForm">if set to <c>true</c> the row is selected and scrolled into view.</param>
        public void Add(Row row, bool sentDirectlyFromForm)
        {
            // When View.AddRow reports true, the items are refreshed, the row is optionally
            // selected and scrolled to, and RowsChanged is raised. When it reports false, only the
            // items are refreshed.
            if (View.AddRow(row, filteredDataGridViewParameters))
            {
                RefreshItemsCollection();

                // Only a row sent directly from a form is selected and scrolled to. The parent is
                // always called with false, so it never changes its own selection for this row.
                if (sentDirectlyFromForm)
                {
                    dgRecords.SelectedItems.Clear();
                    dgRecords.SelectedItems.Add(row);

                    scrollViewer?.ScrollToBottom();
                }

                RaiseEvent(new RoutedEventArgs(RowsChangedEvent));
            }
            else
                RefreshItemsCollection();

            // Notify the parent filteredDataGrid, if there is one
            if (parentFilteredDataGrid != null)
                parentFilteredDataGrid.Add(row, false);
        }

        /// <summary>
        /// Edits the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        public void Edit(Row row)
        {
            // Unlike Add, RowsChanged is raised every time, after the view, the items and the
            // parent editor are updated.
            View.EditRow(row, filteredDataGridViewParameters);
            RefreshItemsCollection();

            // Notify the parent filteredDataGrid, if there is one
            if (parentFilteredDataGrid != null)
                parentFilteredDataGrid.Edit(row);

            RaiseEvent(new RoutedEventArgs(RowsChangedEvent));
        }

        /// <summary>
        /// Removes the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        public void Remove(Row row)
        {
            // Used by DeleteSelectedRows and UndeleteSelectedRows for each selected row. It raises
            // RowsChanged once per row.
            View.RemoveRow(row, filteredDataGridViewParameters);
            RefreshItemsCollection();

            // Notify the parent filteredDataGrid, if there is one
            if (parentFilteredDataGrid != null)
                parentFilteredDataGrid.Remove(row);
            RaiseEvent(new RoutedEventArgs(RowsChangedEvent));
        }

        /// <summary>
        /// Finds the cells presenter inside the row container, applying the row template first when
        /// the presenter is not yet built. Returns null when it cannot be reached.
        /// </summary>
        private static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

                // try to get the cell but it may possibly be virtualized
                if (presenter == null)
                {
                    rowContainer.ApplyTemplate();
                    presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
                }

                if (presenter != null)
                {
                    var cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    // A cell that is not generated because of column virtualization is scrolled
                    // into view, then looked up once more. It can still be null after that.
                    if (cell == null)
                    {
                        // bring the column into view
                        // because the cell was virtualized
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search over the visual tree that returns the first descendant of type T, or
        /// null when there is none.
        /// </summary>
        private static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int ix = 0; ix < numVisuals; ix++)
            {
                var child = VisualTreeHelper.GetChild(parent, ix);
                if (child != null && child is T)
                    return (T)child;
                
                var descendent = GetVisualChild<T>(child);
                if (descendent != null)
                    return descendent;
            }
            return default(T);
        }

        /// <summary>
        /// Specialised representation of a Datagrid Column
        /// Keeps track of the Field ID
        /// </summary>
        public class DataGridTextColumnWithField : DataGridTextColumn
        {
            /// <summary>
            /// The Guid of the field this column shows. FindNext uses it to read the row's value
            /// directly instead of through the binding.
            /// </summary>
            Guid fieldId;

            public Guid FieldId
            {
                get { return fieldId; }
                set { fieldId = value; }
            }
        }
    }
}

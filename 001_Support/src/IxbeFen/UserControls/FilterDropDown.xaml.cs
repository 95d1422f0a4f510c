/*
 * A drop-down button for one column of a filtered data grid that shows the column's filter state
 * and opens a popup for editing it. The button shows the filter description beside a small glyph
 * whose shape and colours reflect whether the column is filtered. Initialise stores the grid and
 * field id, draws that state and must run before the button is clicked. A click loads the
 * criterion options and current criterion for the field, builds entry controls for it, fills a
 * checkbox list from the view and opens the popup. Apply or Clear passes the criterion and list
 * items, or nulls, to the grid and redraws the button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using IxbeFen.UserControls.DataEntry;
using CymeNex.Database;
using CymeNex.Design.View;
using CymeNex.DataEntry;
using Support;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for FilterDropDown.xaml
    /// </summary>
    public partial class FilterDropDown : UserControl
    {
        /// <summary>
        /// Owning window, handed to the control generator that builds the prefilter entry controls.
        /// </summary>
        private Window window;
        /// <summary>
        /// Id of the field whose column this drop-down filters; used for every lookup against the
        /// view and its parent table.
        /// </summary>
        private Guid fieldId;
        private FilteredDataGrid parentFilteredDataGrid;
        /// <summary>
        /// Entry controls for the selected criterion, rebuilt by SetUpPrefilterControls; their
        /// values feed CreateNewPreFilters.
        /// </summary>
        private IReadOnlyList<DataEntryField_BASE> preFilterFields;
        /// <summary>
        /// Criterion the list items were last loaded with, compared in SetNewPreFilters so an
        /// unchanged criterion does not reload the list.
        /// </summary>
        private FilterCriterion preFilters;
        /// <summary>
        /// Six-point outline with a wide top narrowing to a stem, shown when the column is
        /// filtered.
        /// </summary>
        private PointCollection polygonPointsActive;
        /// <summary>
        /// Three-point triangle, shown when the column is not filtered.
        /// </summary>
        private PointCollection polygonPointsInactive;

        private Label label;
        private Polygon spinner;

        /// <summary>
        /// False while the popup contents are being filled, so selection changes raised by filling
        /// the combo box are ignored.
        /// </summary>
        private bool filtersLoaded;

        public FilterDropDown(Window owningWindow)
        {
            this.window = owningWindow;
            InitializeComponent();


            this.label = new Label();
            this.label.Content = "";
            this.label.Padding = new Thickness(0);
            this.label.Margin = new Thickness(0);
            this.label.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.label.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            this.polygonPointsActive = new PointCollection();
            this.polygonPointsActive.Add(new Point(0, 1));
            this.polygonPointsActive.Add(new Point(10, 1));
            this.polygonPointsActive.Add(new Point(10 - 3.5, 3.5));
            this.polygonPointsActive.Add(new Point(10 - 3.5, 9));
            this.polygonPointsActive.Add(new Point(3.5, 9));
            this.polygonPointsActive.Add(new Point(3.5, 4));

            this.polygonPointsInactive = new PointCollection();
            this.polygonPointsInactive.Add(new Point(2, 3));
            this.polygonPointsInactive.Add(new Point(8, 3));
            this.polygonPointsInactive.Add(new Point(5, 7));

            this.spinner = new Polygon();
            this.spinner.Width = 12;
            this.spinner.Height = 12;
            this.spinner.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.spinner.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.spinner.Stretch = Stretch.Uniform;
            // No points means nothing is drawn until Initialise calls ApplyFilterChange.
            this.spinner.Points = null;

            Label spinnerLabel = new Label();
            spinnerLabel.Content = this.spinner;

            DockPanel dockPanel = new DockPanel();
            DockPanel.SetDock(spinnerLabel, Dock.Right);
            dockPanel.Children.Add(spinnerLabel);
            DockPanel.SetDock(this.label, Dock.Left);
            // The label is added last, so with the DockPanel's default last-child fill it takes
            // the space left after the glyph on the right.
            dockPanel.Children.Add(this.label);

            // Stretching the content makes the dock panel span the whole button, which keeps the
            // glyph at the button's right edge.
            this.buttonDropDown.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.buttonDropDown.Content = dockPanel;

            this.ToolTip = LanguageStrings.Controls_FilterDropDown_ToolTip;
        }

        /// <summary>
        /// Must run before the button is clicked, because the click handler throws when no parent
        /// grid is set.
        /// </summary>
        public void Initialise(FilteredDataGrid parentFilteredDataGrid, Guid fieldId)
        {
            try
            {
                this.parentFilteredDataGrid = parentFilteredDataGrid;
                this.fieldId = fieldId;

                this.ApplyFilterChange();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnFilterDropDownClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.parentFilteredDataGrid == null)
                {
                    throw new ApplicationException(LanguageStrings.Controls_DataGridViewFiltered_ExceptionParentNotSet);
                }
                // Cleared before the combo box gets new items and a selected value, so the
                // selection-changed events that raises return at once.
                this.filtersLoaded = false;
                // Width is at least 500; for example a 300-wide button, a right margin of 10 and a
                // height of 24 give 300 + 10 + 48 = 358, so 500 is used. Setting MaxWidth to the
                // same value fixes the width.
                this.filterPopup.MinWidth = Math.Max(500, this.buttonDropDown.ActualWidth + this.popupBorder.Margin.Right + (this.ActualHeight * 2));
                this.filterPopup.MaxWidth = this.filterPopup.MinWidth;
                // The height is capped at 25 control heights, for example 600 for a 24-high
                // control.
                this.filterPopup.MaxHeight = this.ActualHeight * 25;

                try
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    CymeNex.Design.View.View thisView = this.parentFilteredDataGrid.View;

                    // The view's stored criterion for this field gives both the combo selection
                    // and the controls built below.
                    FilterCriterion thisPreFilter = thisView.GetViewPreFilter(this.fieldId);

                    Field thisField = this.parentFilteredDataGrid.View.ParentTable.GetTableField(this.fieldId);
                    this.cboPreFilters.Height = 24;
                    this.cboPreFilters.DisplayMemberPath = LanguageStrings.Prefilters_Prefiltoptions_DisplayMemberPath;
                    this.cboPreFilters.SelectedValuePath = LanguageStrings.Prefilters_Prefiltoptions_ValuePath;
                    this.cboPreFilters.ItemsSource = FilterCriterionFactory.Instance.GetAvailableOptions(thisField, thisPreFilter.CriterionId);
                    this.cboPreFilters.SelectedValue = thisPreFilter.CriterionId;

                    this.SetUpPrefilterControls(thisPreFilter);

                    this.lstFilterItems.ItemsSource = thisView.GetViewFilterListItems(this.parentFilteredDataGrid.ViewParameters, this.fieldId);
                    // Recorded after the list is loaded so the first SetNewPreFilters call reloads
                    // only if the entries differ from this criterion.
                    this.preFilters = thisPreFilter;
                }
                finally
                {
                    // Restores the cursor even when loading throws; in that case filtersLoaded
                    // stays false and the popup stays closed.
                    Mouse.OverrideCursor = null;
                }
                this.filtersLoaded = true;
                this.filterPopup.IsOpen = true;

            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnPrefilterComboSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (this.filtersLoaded == false)
                {
                    return;
                }
                // a new prefilter has been selected, setup the screen up for that prefilter
                Guid newPrefilterSelection = (Guid)cboPreFilters.SelectedValue;
                FilterCriterion newPrefilter = FilterCriterionFactory.Instance.CreateFromId(newPrefilterSelection);
                this.SetUpPrefilterControls(newPrefilter);

                this.SetNewPreFilters();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Setup prefilter fields
        /// </summary>
        private void SetUpPrefilterControls(FilterCriterion preFilter)
        {
            // Rebuilds the entry controls for a criterion: old controls are removed, the criterion
            // creates fields for this column through the generator, and each field reloads the
            // list when its value changes.
            Field field = this.parentFilteredDataGrid.View.ParentTable.GetTableField(this.fieldId);

            this.panelPreFilterControls.Children.Clear();
            this.preFilterFields = new List<DataEntryField>();

            DataEntryControlGenerator dataEntryControlGenerator = new DataEntryControlGenerator(this.window, this.panelPreFilterControls, 20, 4);
            dataEntryControlGenerator.SuppressLabels = true;

            this.preFilterFields = preFilter.CreateFields(field, dataEntryControlGenerator);

            if (this.preFilterFields.Count == 0)
            {
                // With no fields, one placeholder of size 12 keeps the panel's layout.
                dataEntryControlGenerator.AddPlaceholder(null, 12u);
            }

            // if no prefilter options are available display nothing
            foreach (var dataEntryField in this.preFilterFields)
            {
                // The width of 12 is split by integer division: one field gets 12, two get 6 each,
                // and five get 2 each, leaving 2 unused.
                dataEntryField.BoundControl.SetSize(12u / (uint)preFilterFields.Count);

                // initialise all controls in the prefilter to reload the available options when it's value is changed
                dataEntryField.AddValueChangedHandler(this.SetNewPreFilters);
            }
        }

        /// <summary>
        /// Builds the criterion from the combo selection and the entry values, and reloads the
        /// value list from the view only when it differs from the criterion last loaded, which it
        /// then records.
        /// </summary>
        private void SetNewPreFilters()
        {
            FilterCriterion newPreFilters = this.CreateNewPreFilters();
            if (newPreFilters.IsSameAs(this.preFilters))
            {
                return;
            }
            lstFilterItems.ItemsSource = this.parentFilteredDataGrid.View.GetViewFilterListItems(this.parentFilteredDataGrid.ViewParameters, this.fieldId, this.CreateNewPreFilters());
            this.preFilters = newPreFilters;
        }

        /// <summary>
        /// SelectedValue must hold a boxed Guid; unboxing null or another type throws, and the
        /// calling handlers pass that to ErrorHandler.
        /// </summary>
        private FilterCriterion CreateNewPreFilters()
        {
            var field = this.parentFilteredDataGrid.View.ParentTable.GetTableField(this.fieldId);
            Guid newPrefilterSelection = (Guid)cboPreFilters.SelectedValue;
            return FilterCriterionFactory.Instance.CreateFromEntries(field, newPrefilterSelection, this.preFilterFields);
        }

        private void OnFilterListRefreshClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SetNewPreFilters();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnPrefilterControlsResetClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Recreating the criterion from its id gives controls with fresh values, and
                // SetNewPreFilters then reloads the list for them.
                this.SetUpPrefilterControls(FilterCriterionFactory.Instance.CreateFromId((Guid)cboPreFilters.SelectedValue));
                this.SetNewPreFilters();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnFilterListCancelClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.filterPopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnFilterListClearPrefiltersClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.filterPopup.IsOpen = false;
                // Null criterion and null items are passed to the grid for this field before the
                // button is redrawn.
                this.parentFilteredDataGrid.UpdateViewFilterListItems(this.fieldId, null, null);
                this.ApplyFilterChange();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnFilterListApplyClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.filterPopup.IsOpen = false;
                // Shows the filtered glyph straight away; ApplyFilterChange below sets Points in
                // every branch and Fill whenever the column exists.
                this.spinner.Points = this.polygonPointsActive;

                this.spinner.Fill = new SolidColorBrush(SystemColors.WindowTextColor);
                // The items go over with their current selected flags; the as-cast gives null if
                // ItemsSource is some other type.
                this.parentFilteredDataGrid.UpdateViewFilterListItems(this.fieldId, CreateNewPreFilters(), this.lstFilterItems.ItemsSource as IEnumerable<ViewFilterListItem>);
                this.ApplyFilterChange();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the list's item template in code: a checkbox whose content and checked state bind
        /// to the paths named in LanguageStrings. It is not focusable, and it replaces any earlier
        /// template each time the event fires.
        /// </summary>
        private void OnFilterCheckBoxLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.DataTemplate dataTemplate = new System.Windows.DataTemplate();
                dataTemplate.DataType = typeof(ViewFilterListItem);

                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));

                factory.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, new Binding(LanguageStrings.Misc_Description_Field));
                factory.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(LanguageStrings.Misc_Selected_Field));
                factory.SetValue(FrameworkElement.FocusableProperty, false);
                dataTemplate.VisualTree = factory;

                this.lstFilterItems.ItemTemplate = dataTemplate;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnFilterPopupOpened(object sender, EventArgs e)
        {
            try
            {
                // Disabled while the popup is open so the button cannot be clicked again to reload
                // it; OnFilterPopupClosed enables it again.
                this.buttonDropDown.IsEnabled = false;
                // Focus goes to the first prefilter control when the criterion has any.
                if (this.preFilterFields.Count > 0)
                {
                    this.preFilterFields[0].BoundControl.SetFocus();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnFilterPopupClosed(object sender, EventArgs e)
        {
            try
            {
                this.buttonDropDown.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnFilterPopupMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the mouse-down handled stops it from reaching handlers further up the route
            // that do not ask for handled events.
            e.Handled = true;
        }

        private void OnFilterListSelectAllClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToggleSelectedFlags(true);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OnFilterListSelectNoneClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToggleSelectedFlags(false);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// ItemsSource must be an IEnumerable&lt;ViewFilterListItem&gt;; otherwise the as-cast
        /// gives null, the foreach throws, and the callers pass that to ErrorHandler.
        /// </summary>
        private void ToggleSelectedFlags(bool value)
        {
            foreach (var item in this.lstFilterItems.ItemsSource as IEnumerable<ViewFilterListItem>)
            {
                item.SelectedFlag = value;
            }
        }

        /// <summary>
        /// Redraws the button from the view's column for this field: no column shows placeholder
        /// text and no glyph; a filtered column shows the outline in text colour with normal text;
        /// an unfiltered column shows the triangle in control colour with grey text.
        /// </summary>
        private void ApplyFilterChange()
        {
            ViewColumn viewColumn = this.parentFilteredDataGrid.View.GetViewColumn(this.fieldId);
            if (viewColumn == null)
            {
                this.label.Content = LanguageStrings.Misc_am_nocolumn;
                this.label.Foreground = SystemColors.ControlTextBrush;
                this.spinner.Points = null;
                return;
            }

            if (viewColumn.IsFiltered)
            {
                this.spinner.Points = this.polygonPointsActive;
                this.spinner.Fill = new SolidColorBrush(System.Windows.SystemColors.ControlTextColor);
                this.spinner.StrokeThickness = 1;
                this.spinner.Stroke = new SolidColorBrush(System.Windows.SystemColors.ControlDarkDarkColor);
                this.label.Foreground = SystemColors.ControlTextBrush;
            }
            else
            {
                this.spinner.Points = this.polygonPointsInactive;
                this.spinner.Fill = new SolidColorBrush(System.Windows.SystemColors.ControlColor);
                this.spinner.StrokeThickness = 1;
                this.spinner.Stroke = new SolidColorBrush(System.Windows.SystemColors.ControlDarkColor);
                this.label.Foreground = SystemColors.GrayTextBrush;
            }

            // Both the filtered and the unfiltered column show the column's own filter description
            // as the label text.
            this.label.Content = viewColumn.FilterDescription;
        }
    }
}

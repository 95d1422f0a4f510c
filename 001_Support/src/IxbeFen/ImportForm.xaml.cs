/*
 * Lets the user load a CSV-style file and map its columns onto fields of one destination database
 * table, then validate and import it. The chosen file is parsed into a DataTable that stays in
 * dataFromFile and is shown in the grid. Each grid column after the first gets a header with a
 * field-mapping combo box. Clicking a row makes it the column-name line, and the next line becomes
 * the first data line. The mapping combos and the first-data-line text feed a TableImporter, which
 * first previews the data and then imports it. Import is enabled only after a Validate, and any
 * change of file or mapping disables it again.
 */
namespace IxbeFen
{
    using IxbeFen.Utility;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Import form.  Used for importing a data file into a database.
    /// </summary>
    public partial class ImportForm : Window
    {
        /// <summary>
        /// The destination table.
        /// </summary>
        private CymeNex.Database.Table destinationTable = null;

        /// <summary>
        /// The source file name.
        /// </summary>
        private string fileName = null;

        /// <summary>
        /// The data from the source file.
        /// </summary>
        private System.Data.DataTable dataFromFile = null;

        /// <summary>
        /// Brush for deleted rows.
        /// </summary>
        private Brush deletedRowColorBrush = null;

        /// <summary>
        /// The row background brush.
        /// </summary>
        private Brush rowBackgroundBrush = null;

        /// <summary>
        /// The row background alternate brush.
        /// </summary>
        private Brush rowBackgroundAlternateBrush = null;

        /// <summary>
        /// The selected row background brush.
        /// </summary>
        private Brush selectedRowBackgroundBrush = null;

        /// <summary>
        /// The selected text brush.
        /// </summary>
        private Brush selectedTextBrush = null;

        /// <summary>
        /// The selected cell border brush.
        /// </summary>
        private Brush selectedCellBorderBrush = null;

        /// <summary>
        /// The cell padding.
        /// </summary>
        private Thickness cellPadding = new Thickness(0);

        /// <summary>
        /// Whether the constructor has finished.
        /// </summary>
        private bool constructorFinished = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="destinationTable">Destination table.</param>
        public ImportForm(CymeNex.Database.Table destinationTable)
        {
            // InitializeComponent must run first so the named controls exist before the window
            // size is applied and the title is set.
            this.InitializeComponent();

            Support.WindowHelper.ApplyWindowSize(this, true);

            this.destinationTable = destinationTable;
            // The destination table must not be null, because its Name is read here. The title is
            // the localised prefix followed by the table name.
            this.Title = IxbeFen.UserInterface.Strings.ImportFormTitle + this.destinationTable.Name;
        }

        /// <summary>
        /// Gets the first data line to import.
        /// </summary>
        public int FirstDataLine
        {
            // Text that does not parse as an int gives 0. For example, "5" returns 5 and "abc" or
            // an empty box returns 0. Negative numbers are returned as typed.
            get
            {
                int first;

                if (int.TryParse(this.txtFirstDataLine.Text, out first))
                {
                    return first;
                }
                else
                {
                    return 0;
                }
            }
        }

        #region Colour and theme

        /// <summary>
        /// Gets the deleted row color brush.
        /// </summary>
        public Brush DeletedRowColorBrush
        {
            // The brush properties stay null until ApplyColoursAndTheme runs from the Loaded
            // handler.
            get
            {
                return this.deletedRowColorBrush;
            }
        }

        /// <summary>
        /// Gets the row background brush.
        /// </summary>
        public Brush RowBackgroundBrush
        {
            get
            {
                return this.rowBackgroundBrush;
            }
        }

        /// <summary>
        /// Gets the row background alternate brush.
        /// </summary>
        public Brush RowBackgroundAlternateBrush
        {
            get
            {
                return this.rowBackgroundAlternateBrush;
            }
        }

        /// <summary>
        /// Gets the selected row background brush.
        /// </summary>
        public Brush SelectedRowBackgroundBrush
        {
            get
            {
                return this.selectedRowBackgroundBrush;
            }
        }

        /// <summary>
        /// Gets the selected text brush.
        /// </summary>
        public Brush SelectedTextBrush
        {
            get
            {
                return this.selectedTextBrush;
            }
        }

        /// <summary>
        /// Gets the selected cell border brush.
        /// </summary>
        public Brush SelectedCellBorderBrush
        {
            get
            {
                return this.selectedCellBorderBrush;
            }
        }

        /// <summary>
        /// Gets the cell padding.
        /// </summary>
        public Thickness CellPadding
        {
            get
            {
                return this.cellPadding;
            }
        }
        #endregion

        /// <summary>
        /// Loaded event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void MyThis_Loaded(object sender, RoutedEventArgs e)
        {
            // Colours are applied on Loaded and not in the constructor, so the grid exists and the
            // application options are read when the window is shown.
            this.ApplyColoursAndTheme();
        }

        /// <summary>
        /// Selection changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row clicks are turned into line numbers. The grid is then rebuilt so that the
            // headers take their names from the chosen line.
            try
            {
                // Ignore events which aren't from the grid
                if (e.OriginalSource != this.dataGrid)
                {
                    // SelectionChanged is a bubbling routed event, so selection changes in the
                    // header mapping combo boxes also arrive here. Only the grid's own selection
                    // is handled.
                    return;
                }

                // Ignore program-initiated selections
                if (this.constructorFinished == false)
                {
                    // The flag is false until the first ReselectColumnName call completes, and it
                    // is false again while that method sets SelectedIndex. This keeps the rebuild
                    // below from re-entering this handler.
                    return;
                }

                int selectedIndex = this.dataGrid.SelectedIndex;
                if (selectedIndex < 0)
                {
                    // SelectedIndex is -1 when nothing is selected, for example after ItemsSource
                    // is cleared during a rebuild.
                    return;
                }

                // Set the first (last in this case) and second (first in this case) lines because literally all
                // user-chosen cells are below these somewhere
                this.txtColumnNameLine.Text = (selectedIndex + 1).ToString();
                // SelectedIndex is zero-based and the text boxes are one-based. Selecting index 3
                // sets the column-name line to 4 and the first data line to 5.
                this.txtFirstDataLine.Text = (selectedIndex + 2).ToString();

                // Create the columns
                this.CreateDataColumns(this.dataFromFile);
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Line number lost focus.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void txtLineNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Editing a line number rebuilds every column. The mapping combos are recreated
                // and re-matched against the new column-name line, so earlier combo choices are
                // dropped.
                this.CreateDataColumns(this.dataFromFile);
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// First data line lost focus; refreshes the grid.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void txtFirstDataLine_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refresh only regenerates the rows. The columns and their mapping combos are
                // kept, unlike the column-name line handler above.
                this.dataGrid.Items.Refresh();
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Hides the information panel.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdGotIt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.panelInfo.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Help form.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void hyforgot_Click(object sender, RoutedEventArgs e)
        {
            // Shares Help with cmdHelp_Click.
            this.Help();
        }

        /// <summary>
        /// Open source file.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdOpenSourceFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Title = IxbeFen.UserInterface.Strings.DialogImportOpenSourceFileTitle;
                // The dialog starts in the user's Documents folder.
                dialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.Filter = IxbeFen.UserInterface.Strings.DialogCommonFileTypes;
                bool? result = dialog.ShowDialog(this);

                if (result == true)
                {
                    // The file is loaded before fileName is stored. If loading throws, fileName
                    // keeps the previous file and Refresh goes on reloading that one.
                    this.PopulateSourceFile(dialog.FileName);
                    this.fileName = dialog.FileName;
                    // Messages from any earlier validation or import are cleared, because they
                    // belong to the previous file.
                    this.lstMessages.ItemsSource = null;
                }
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Tidies up some UI stuff and shows the file's contents.
        /// </summary>
        /// <param name="fileName">File name.</param>
        private void PopulateSourceFile(string fileName)
        {
            // Get the file loaded
            Support.CsvTableLoader parser = new Support.CsvTableLoader();

            System.Data.DataTable table;
            // The parsed table is held in a local until the grid is built. CreateDataColumns works
            // from its parameter, not from dataFromFile.
            table = parser.LoadFile(fileName);
            this.CreateDataColumns(table);

            // Stored after the grid is built. Later rebuilds, importer creation and combo
            // refreshes all read this field.
            this.dataFromFile = table;

            this.cmdRefresh.IsEnabled = true;
            this.icoRefresh.Opacity = 1;

            this.cmdValidate.IsEnabled = true;
            this.icoValidate.Opacity = 1;

            // A new or reloaded file always needs a fresh Validate before Import becomes available
            // again.
            this.cmdImport.IsEnabled = false;
            // Half opacity dims the icon so it matches the disabled button.
            this.icoImport.Opacity = 0.5;
        }

        /// <summary>
        /// Reloads the data from the source file.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdRefreshDataFromFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens until a file has been opened.
                if (this.fileName != null)
                {
                    this.PopulateSourceFile(this.fileName);
                }
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Validate.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdValidateData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new importer is built from the current mappings on every click, so Validate
                // always checks what the headers show now.
                Support.TableImporter schemaImporter = this.CreateSchemaImporter();

                if (this.CheckForUnmappedNonOptionalFields(schemaImporter) == false)
                {
                    return;
                }

                // Go!
                this.lstMessages.ItemsSource = null;
                // Preview reports problems without writing to the table. It returns the error
                // count and fills the message list with per-line report text.
                IReadOnlyList<string> report;
                string summary;
                uint errorCount = schemaImporter.Preview(out report, out summary);
                this.lstMessages.ItemsSource = report;

                // Import is enabled whatever the error count, and the count is only shown to the
                // user in the message box.
                this.cmdImport.IsEnabled = true;
                this.icoImport.Opacity = 1;
                MessageBox.Show(IxbeFen.UserInterface.Strings.ImporterValidateComplete + errorCount.ToString() + IxbeFen.UserInterface.Strings.ImporterValidateCompleteSummaryPreamble + summary, IxbeFen.UserInterface.Strings.ImporterValidateCompleteTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Creates the schema importer.
        /// </summary>
        /// <returns>Schema importer.</returns>
        private Support.TableImporter CreateSchemaImporter()
        {
            List<Guid> columnMappings = new List<Guid>();

            // The grid columns map one-to-one to the file's columns. Column 0 has no header panel
            // and is skipped, so list entry i describes file column i+1. For example, a
            // four-column file gives three mappings.
            for (int column = 0; column < this.dataGrid.Columns.Count; column++)
            {
                DockPanel panel = (DockPanel)this.dataGrid.Columns[column].Header;

                if (panel != null)
                {
                    // The combo box was stored in the panel's Tag when the header was built, so it
                    // can be found here without walking the visual tree.
                    ComboBox combobox = (ComboBox)panel.Tag;
                    if (combobox.SelectedValue is Guid)
                    {
                        columnMappings.Add((Guid)combobox.SelectedValue);
                    }
                    else
                    {
                        // A column with no field chosen is recorded as Guid.Empty. This keeps the
                        // list positions lined up with the file columns.
                        columnMappings.Add(Guid.Empty);
                    }
                }
            }

            // The raw first-data-line text is passed on, not the parsed FirstDataLine value, so
            // the importer interprets it itself.
            return new Support.TableImporter(this.dataFromFile, columnMappings, this.txtFirstDataLine.Text, this.destinationTable);
        }

        /// <summary>
        /// Checks if any non-optional fields are completely unmapped.
        /// </summary>
        /// <param name="schemaImporter">Schema importer.</param>
        /// <returns>True for ok and go ahead.</returns>
        private bool CheckForUnmappedNonOptionalFields(Support.TableImporter schemaImporter)
        {
            // When every required field has a mapped column, the check passes without asking the
            // user.
            if (schemaImporter.AllColumnsMapped)
            {
                return true;
            }

            // Otherwise the user decides: Yes proceeds with the unmapped fields, and No cancels
            // the caller's action.
            return (System.Windows.MessageBox.Show(UserInterface.Strings.ImporterValidateOneOrMoreNonOptionalMappings, UserInterface.Strings.ImporterValidateOneOrMoreNonOptionalMappingsTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes);
        }

        /// <summary>
        /// Import.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This repeats the Validate steps with a new importer. A change to the
                // first-data-line text after Validate is therefore used here, because only combo
                // changes disable Import.
                Support.TableImporter schemaImporter = this.CreateSchemaImporter();

                if (this.CheckForUnmappedNonOptionalFields(schemaImporter) == false)
                {
                    return;
                }

                this.lstMessages.ItemsSource = null;
                IReadOnlyList<string> report;
                // The return value is the imported count shown in the message box, and report
                // replaces the message list.
                uint count = schemaImporter.Import(out report);

                this.lstMessages.ItemsSource = report;

                MessageBox.Show(count.ToString() + IxbeFen.UserInterface.Strings.ImporterImportedDataComplete, IxbeFen.UserInterface.Strings.ImporterImportedDataCompleteTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                // Setting DialogResult closes a window shown with ShowDialog and hands true to the
                // caller.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Help form.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            this.Help();
        }

        /// <summary>
        /// Help.
        /// </summary>
        private void Help()
        {
            try
            {
                Support.TableExporter exporter = new Support.TableExporter();
                // The destination table is exported first, and the help form is then pointed at
                // the exporter's output path.
                exporter.Export(this.destinationTable);

                IxbeFen.MainWindow.Instance.ShowHelpFormWithCustomUrl(exporter.OutputPath);
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the edit table form.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void hyTableFields_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TableFieldForm tableFieldForm = new TableFieldForm(this.destinationTable);
                tableFieldForm.Owner = this;
                bool? dialogResult = tableFieldForm.ShowDialog();
                // The combos are refreshed only when the field editor reports a confirmed change,
                // because the table's fields may have been added, renamed or removed.
                if (dialogResult == true)
                {
                    this.PopulateComboBoxes();
                }
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// After editing table fields, repopulates the combo boxes.
        /// </summary>
        private void PopulateComboBoxes()
        {
            // With no file loaded there are no header combos to refresh.
            if (this.dataGrid.ItemsSource == null)
            {
                return;
            }

            for (int column = 0; column < this.dataGrid.Columns.Count; column++)
            {
                DockPanel panel = (DockPanel)this.dataGrid.Columns[column].Header;

                if (panel != null)
                {
                    ComboBox combobox = (ComboBox)panel.Tag;

                    // The current choice is passed as the preferred default, so a mapping the user
                    // picked survives the refresh if that field still exists.
                    Guid selectedGuid = Guid.Empty;
                    if (combobox.SelectedValue is Guid)
                    {
                        selectedGuid = (Guid)combobox.SelectedValue;
                    }

                    Guid existingGuid;
                    // Grid column indexes match DataTable column indexes, so column can be passed
                    // straight to the matcher.
                    combobox.ItemsSource = Support.TableImporter.FindMatchingFieldIdWithDefault(this.destinationTable, this.dataFromFile, column, this.txtColumnNameLine.Text, selectedGuid, out existingGuid);
                    // Setting SelectedValue here can fire field_SelectionChanged, which disables
                    // Import after a field edit.
                    combobox.SelectedValue = existingGuid;
                }
            }
        }

        /// <summary>
        /// Mapping selection changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void field_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Any mapping change invalidates the last Validate, so Import is disabled until
                // the user validates again.
                this.cmdImport.IsEnabled = false;
                this.icoImport.Opacity = 0.5;
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Create data columns in the grid.
        /// </summary>
        /// <param name="table">Table.</param>
        private void CreateDataColumns(System.Data.DataTable table)
        {
            // The old columns and items source are removed first, so the grid never shows a new
            // table through old column bindings.
            this.dataGrid.Columns.Clear();
            this.dataGrid.ItemsSource = null;

            for (int column = 0; column < table.Columns.Count; column++)
            {
                System.Data.DataColumn dataColumn = table.Columns[column];

                DataGridTextColumn gridColumn = new DataGridTextColumn();
                gridColumn.CanUserSort = false;
                gridColumn.CanUserReorder = false;

                // Column 0 gets no header panel and no combo box. It stays a plain column and
                // never contributes a mapping.
                if (column > 0)
                {
                    DockPanel panel = new DockPanel();
                    panel.HorizontalAlignment = HorizontalAlignment.Stretch;

                    ComboBox combobox = new ComboBox();
                    combobox.HorizontalAlignment = HorizontalAlignment.Stretch;
                    Guid existing;
                    // The matcher gets the column-name line text and returns both the selectable
                    // fields and the id of the field that matches this column, which is selected
                    // below.
                    combobox.ItemsSource = Support.TableImporter.FindMatchingFieldId(this.destinationTable, table, column, this.txtColumnNameLine.Text, out existing);
                    // Items are shown by Name and selected by Guid, which is why the mapping code
                    // reads SelectedValue as a Guid.
                    combobox.SelectedValuePath = "Guid";
                    combobox.DisplayMemberPath = "Name";
                    combobox.SelectedValue = existing;
                    // The handler is attached after SelectedValue is set, so the initial selection
                    // does not disable Import.
                    combobox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.field_SelectionChanged);
                    panel.Children.Add(combobox);
                    DockPanel.SetDock(combobox, Dock.Top);
                    panel.Tag = combobox;

                    TextBlock dataColumnTextBlock = new TextBlock();
                    dataColumnTextBlock.FontWeight = FontWeights.Bold;
                    dataColumnTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                    dataColumnTextBlock.Text = dataColumn.ColumnName;
                    panel.Children.Add(dataColumnTextBlock);
                    DockPanel.SetDock(dataColumnTextBlock, Dock.Top);
                    gridColumn.Header = panel;
                    gridColumn.HeaderStyle = new Style();
                    // Stretching the header content lets the combo box fill the column's full
                    // width.
                    gridColumn.HeaderStyle.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
                }

                // The binding indexes each DataRowView by ordinal, for example "[2]" for the third
                // column. File column names then never have to be valid binding paths.
                Binding binding = new Binding("[" + column.ToString() + "]");
                // One-way binding keeps the preview read-only with respect to the loaded data.
                binding.Mode = BindingMode.OneWay;
                gridColumn.Binding = binding;

                // Each cell style is based on the window's "myCellStyle" resource, and
                // FindResource throws if that resource is missing.
                gridColumn.CellStyle = new Style(typeof(DataGridCell), (Style)this.FindResource("myCellStyle"));
                gridColumn.CellStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));

                this.dataGrid.Columns.Add(gridColumn);
            }

            // The DefaultView is bound, and ReselectColumnName casts ItemsSource back to a
            // DataView.
            this.dataGrid.ItemsSource = table.DefaultView;

            // This restores the highlighted column-name row after the rebuild has cleared the
            // selection.
            this.ReselectColumnName();
        }

        /// <summary>
        /// Reselect the column name.
        /// </summary>
        private void ReselectColumnName()
        {
            // Ignore selections from the below
            this.constructorFinished = false;

            try
            {
                // Non-numeric text or an index outside the rows leaves nothing selected. For
                // example, "1" selects index 0 if the view has at least one row.
                int lineNumber;
                if (int.TryParse(this.txtColumnNameLine.Text, out lineNumber))
                {
                    int index = lineNumber - 1;

                    if (this.dataGrid.ItemsSource != null)
                    {
                        System.Data.DataView view = (System.Data.DataView)this.dataGrid.ItemsSource;
                        if (index >= 0 && index < view.Count)
                        {
                            this.dataGrid.SelectedIndex = index;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
            finally
            {
                // Set in finally, so the flag is true again even if selecting a row throws.
                // Otherwise later user clicks would be ignored.
                this.constructorFinished = true;
            }
        }

        /// <summary>
        /// Applies the colours and theme.
        /// </summary>
        private void ApplyColoursAndTheme()
        {
            Support.ApplicationOptions options = Support.ApplicationOptions.Instance;

            // The translator turns the stored colour options into brushes. The false argument is
            // passed the same way for every colour.
            IxbeFen.Utility.ColourOptionsTranslator translator = new IxbeFen.Utility.ColourOptionsTranslator(options);

            // Gridlines
            this.dataGrid.GridLinesVisibility = this.GetGridlineState(options);
            this.dataGrid.HorizontalGridLinesBrush = (Brush)translator.GetColour(Support.ApplicationOptions.ColourId.HorizontalGridline, false);
            this.dataGrid.VerticalGridLinesBrush = (Brush)translator.GetColour(Support.ApplicationOptions.ColourId.VerticalGridLine, false);

            // Normal text
            this.dataGrid.Foreground = (Brush)translator.GetColour(Support.ApplicationOptions.ColourId.Text, false);
            // The options font size is in points and the converter turns it into
            // device-independent units. For example, 10 becomes "10pt", which is 10 × 96 / 72 ≈
            // 13.33.
            this.dataGrid.FontSize = (double)(new FontSizeConverter().ConvertFromString(options.FontSize.ToString() + "pt"));

            this.deletedRowColorBrush = translator.GetColour(Support.ApplicationOptions.ColourId.TextDeletedRow, false);

            // Row background
            this.rowBackgroundBrush = translator.GetColour(Support.ApplicationOptions.ColourId.RowBackground, false);
            this.rowBackgroundAlternateBrush = translator.GetColour(Support.ApplicationOptions.ColourId.RowBackgroundAlternate, false);

            // Selected cell
            this.selectedRowBackgroundBrush = translator.GetColour(Support.ApplicationOptions.ColourId.SelectedRowBackground, false);
            this.selectedTextBrush = translator.GetColour(Support.ApplicationOptions.ColourId.SelectedText, false);
            this.selectedCellBorderBrush = translator.GetColour(Support.ApplicationOptions.ColourId.SelectedCellBorder, false);

            // Cell padding takes its left and right from the CellPadding option and its top and
            // bottom from the BorderWidth option.
            this.cellPadding = new System.Windows.Thickness(options.CellPadding, options.BorderWidth, options.CellPadding, options.BorderWidth);
        }

        /// <summary>
        /// Gets the gridline state.
        /// </summary>
        /// <param name="options">Options.</param>
        /// <returns>Gridline state.</returns>
        private DataGridGridLinesVisibility GetGridlineState(Support.ApplicationOptions options)
        {
            CymeNex.ApplicationSettings.Colour horizontal = options.GetColour(Support.ApplicationOptions.ColourId.HorizontalGridline);
            CymeNex.ApplicationSettings.Colour vertical = options.GetColour(Support.ApplicationOptions.ColourId.VerticalGridLine);

            // A null colour setting turns that gridline direction off. For example, a horizontal
            // colour with a null vertical colour gives Horizontal, and both null give None.
            if (horizontal == null)
            {
                if (vertical == null)
                {
                    return DataGridGridLinesVisibility.None;
                }
                else
                {
                    return DataGridGridLinesVisibility.Vertical;
                }
            }
            if (vertical == null)
            {
                return DataGridGridLinesVisibility.Horizontal;
            }
            return DataGridGridLinesVisibility.All;
        }
    }
}

/*
 * Lets the user edit grid display colours, font size and spacing, sync server and client settings
 * and an online template location, with a live sample grid that shows the display choices. The
 * constructor builds the colour buttons, fills the combo boxes and copies the shared
 * ApplicationOptions.Instance into the controls, and Window_Loaded then builds the sample table.
 * Each display change is read back by SaveSettings into a throwaway unshared options object and
 * applied to the sample only, so the shared instance changes only when Save is clicked.
 * SaveSettings validates the template URL and port fields by switching tab, focusing the field and
 * throwing, and each event handler passes the exception to ErrorHandler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxbeFen.UserControls;
using Support;

namespace IxbeFen
{
    public partial class OptionsForm : Window
    {
        #region "Declarations"

        /// <summary>
        /// Every colour button created by AddColourOption, in creation order; InitialiseSettings,
        /// SaveSettings and the Escape handling all walk this list, so a button not added here is
        /// neither loaded, saved nor closed.
        /// </summary>
        private List<ColourOptionsButton> _colourOptionsButtonList;
        /// <summary>
        /// True only while InitialiseSettings is pushing values into the combo boxes, so the
        /// SelectionChanged events those assignments raise do not rebuild the preview from a
        /// half-filled form.
        /// </summary>
        private bool _initialising;

        #endregion

        #region "Constructors"

        public OptionsForm()
        {
            InitializeComponent();
            WindowHelper.ApplyWindowSize(this, true);

            // The list must exist and be filled before InitialiseSettings runs below, since that
            // method only initialises buttons already in it.
            _colourOptionsButtonList = new List<ColourOptionsButton>();
            AddColourOptionGroup(panelColours, _colourOptionsButtonList);

            // Item sources are set before InitialiseSettings assigns SelectedValue, so the
            // assigned values have items to match.
            cboFontSize.ItemsSource = ApplicationOptions.Instance.FontSizeOptions;
            cboHorizontalPadding.ItemsSource = ApplicationOptions.Instance.CellPaddingOptions;
            cboVerticalPadding.ItemsSource = ApplicationOptions.Instance.BorderWidthOptions;

            // Each initialiser copies one tab's values from the shared instance into the controls;
            // none of them writes back to it.
            InitialiseSettings(ApplicationOptions.Instance);
            InitialiseSyncServerSettings(ApplicationOptions.Instance);
            InitialiseSyncClientSettings(ApplicationOptions.Instance);
            InitialiseOnlineTemplateSettings(ApplicationOptions.Instance);
        }

        #endregion

        #region "Event Handlers"

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sample data for dgPreview: two text fields and an integer field, then six rows
                // whose values all come from the string table.
                TestTableBuilder database = new TestTableBuilder();
                CymeNex.Database.Field fldTable = database.AddTextField(StringTable.GetString(15656));
                CymeNex.Database.Field fldColumn = database.AddTextField(StringTable.GetString(12943));
                CymeNex.Database.Field fldValue = database.AddIntegerField(StringTable.GetString(12979));

                CymeNex.Database.Row row_1 = database.AddRow();
                database.SetFieldValue(row_1, fldTable, StringTable.GetString(12988));
                database.SetFieldValue(row_1, fldColumn, StringTable.GetString(12964));
                database.SetFieldValue(row_1, fldValue, StringTable.GetString(13141));

                CymeNex.Database.Row row_2 = database.AddRow();
                database.SetFieldValue(row_2, fldTable, StringTable.GetString(13139));
                database.SetFieldValue(row_2, fldColumn, StringTable.GetString(13126));
                database.SetFieldValue(row_2, fldValue, StringTable.GetString(13174));

                CymeNex.Database.Row row_3 = database.AddRow();
                database.SetFieldValue(row_3, fldTable, StringTable.GetString(13139));
                database.SetFieldValue(row_3, fldColumn, StringTable.GetString(13171));
                database.SetFieldValue(row_3, fldValue, StringTable.GetString(13166));

                CymeNex.Database.Row row_4 = database.AddRow();
                database.SetFieldValue(row_4, fldTable, StringTable.GetString(13139));
                database.SetFieldValue(row_4, fldColumn, StringTable.GetString(13163));
                database.SetFieldValue(row_4, fldValue, StringTable.GetString(13074));

                CymeNex.Database.Row row_5 = database.AddRow();
                database.SetFieldValue(row_5, fldTable, StringTable.GetString(13072));
                database.SetFieldValue(row_5, fldColumn, StringTable.GetString(13059));
                database.SetFieldValue(row_5, fldValue, StringTable.GetString(13107));

                CymeNex.Database.Row row_6 = database.AddRow();
                database.SetFieldValue(row_6, fldTable, StringTable.GetString(13072));
                database.SetFieldValue(row_6, fldColumn, StringTable.GetString(13105));
                database.SetFieldValue(row_6, fldValue, StringTable.GetString(13099));

                // The view shows all three fields in the order they were added, each with true as
                // the second constructor argument.
                CymeNex.Design.View.View view = new CymeNex.Design.View.View(database.Table);
                view.AddColumn(new CymeNex.Design.View.ViewColumn(fldTable, true));
                view.AddColumn(new CymeNex.Design.View.ViewColumn(fldColumn, true));
                view.AddColumn(new CymeNex.Design.View.ViewColumn(fldValue, true));

                // The grid is loaded with all six rows before row_5 is deleted from the table.
                dgPreview.Load(view, new SortOptions(false), ApplicationOptions.Instance);
                database.DeleteRow(row_5);

                // Formatting comes from the shared instance, so the sample first matches the saved
                // settings before any edit.
                dgPreview.ApplyFormatting(ApplicationOptions.Instance);
                dgPreview.DisableColumnHeaders();
                dgPreview.UpdateLayout();

                // The search text is the same string-table entry given to row_3 as its column
                // value.
                dgPreview.Find(StringTable.GetString(13171));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OptionControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Skipped while InitialiseSettings sets the combo boxes, including the reset in
                // cmdDefaultsPreview_Click, which applies its own formatting afterwards.
                if (!_initialising)
                    UpdatePreview();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Wired to each colour button's Changed event in AddColourOption; unlike the combo box
        /// handler it has no _initialising check.
        /// </summary>
        private void ColourOptionGroup_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdatePreview();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Fills a fresh unshared options object from every control on every tab and formats only
        /// the sample grid with it. Because SaveSettings validates the template URL and the port
        /// fields, an invalid entry on another tab makes this throw, the calling handler passes it
        /// to ErrorHandler and the preview stays as it was.
        /// </summary>
        private void UpdatePreview()
        {
            ApplicationOptions options = ApplicationOptions.CreateUnshared();
            SaveSettings(options);
            dgPreview.ApplyFormatting(options);
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SaveSettings writes into the shared instance field by field; if a port check
                // fails, the colours and fonts already assigned stay in the instance, but Save and
                // DialogResult are not reached and the window stays open.
                SaveSettings(ApplicationOptions.Instance);
                ApplicationOptions.Instance.Save();
                // Setting DialogResult on a window shown with ShowDialog closes it and returns
                // true to the caller.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdDefaultsPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a Yes answer changes anything, and even then only the controls and the
                // preview change; the shared instance is untouched until Save.
                if (MessageBox.Show(StringTable.GetString(13096), StringTable.GetString(13190), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    ApplicationOptions options = ApplicationOptions.CreateUnshared();
                    // InitialiseSettings sets the controls with _initialising true, so no
                    // SelectionChanged preview runs; the new formatting is applied directly on the
                    // next line.
                    InitialiseSettings(options);
                    dgPreview.ApplyFormatting(options);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdDefaultsSyncServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show(StringTable.GetString(13198), StringTable.GetString(13190), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The new options object only supplies values for the server text boxes and
                    // check box and is then discarded; the preview is not touched.
                    ApplicationOptions options = ApplicationOptions.CreateUnshared();
                    InitialiseSyncServerSettings(options);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdDefaultsSyncClient_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show(StringTable.GetString(12387), StringTable.GetString(13190), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // As with the server reset, this only refills the client controls from a new
                    // unshared options object.
                    ApplicationOptions options = ApplicationOptions.CreateUnshared();
                    InitialiseSyncClientSettings(options);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing without setting DialogResult makes ShowDialog return false to the
                // caller.
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide(StringTable.GetString(12505));
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Escape works in two stages: if a colour popup is open it is closed and the key
                // is consumed so the window stays open, and only when no button closes a popup
                // does Escape close the window.
                if (e.Key == Key.Escape)
                {
                    // Stops at the first button whose ClosePopup returns true, so one key press
                    // closes at most one popup.
                    foreach (ColourOptionsButton ctrl in _colourOptionsButtonList)
                    {
                        if (ctrl.ClosePopup())
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    Close();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        #endregion

        #region "Other"

        private void AddColourOptionGroup(Panel panelParent, List<ColourOptionsButton> list)
        {
            // Creates four group panels holding nine colour buttons in total (two, two, two and
            // three), each tagged with the ColourId that SaveSettings later uses to choose which
            // colour to set.
            StackPanel panelGroup1 = AddGroupPanel(panelParent);
            AddColourOption(panelGroup1, ApplicationOptions.ColourId.HorizontalGridline, StringTable.GetString(12489), list);
            AddColourOption(panelGroup1, ApplicationOptions.ColourId.VerticalGridLine, StringTable.GetString(12516), list);

            StackPanel panelGroup2 = AddGroupPanel(panelParent);
            AddColourOption(panelGroup2, ApplicationOptions.ColourId.Text, StringTable.GetString(12818), list);
            AddColourOption(panelGroup2, ApplicationOptions.ColourId.TextDeletedRow, StringTable.GetString(12433), list);

            StackPanel panelGroup3 = AddGroupPanel(panelParent);
            AddColourOption(panelGroup3, ApplicationOptions.ColourId.RowBackground, StringTable.GetString(12430), list);
            AddColourOption(panelGroup3, ApplicationOptions.ColourId.RowBackgroundAlternate, StringTable.GetString(12479), list);

            StackPanel panelGroup4 = AddGroupPanel(panelParent);
            AddColourOption(panelGroup4, ApplicationOptions.ColourId.SelectedText, StringTable.GetString(12460), list);
            AddColourOption(panelGroup4, ApplicationOptions.ColourId.SelectedRowBackground, StringTable.GetString(12634), list);
            AddColourOption(panelGroup4, ApplicationOptions.ColourId.SelectedCellBorder, StringTable.GetString(12658), list);
        }

        private StackPanel AddGroupPanel(Panel panelParent)
        {
            StackPanel sp = new StackPanel();
            // Margin of 6 on the left and right and 5 on the top and bottom of each group.
            sp.Margin = new Thickness(6, 5, 6, 5);
            panelParent.Children.Add(sp);
            return sp;
        }

        private void AddColourOption(Panel panelGroup, ApplicationOptions.ColourId id, string labelContent, List<ColourOptionsButton> list)
        {
            ColourOptionsButton ctrl = new ColourOptionsButton();
            // SaveSettings unboxes this Tag with a cast, so it must stay an
            // ApplicationOptions.ColourId.
            ctrl.Tag = id;
            // Every colour change refreshes the preview through UpdatePreview.
            ctrl.Changed += ColourOptionGroup_Changed;

            Label label = new Label();
            label.Content = labelContent;
            label.VerticalAlignment = VerticalAlignment.Center;

            // Each option is a horizontal row with the button first and its caption label after
            // it.
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(ctrl);
            sp.Children.Add(label);

            panelGroup.Children.Add(sp);
            list.Add(ctrl);
        }

        private void InitialiseSettings(ApplicationOptions options)
        {
            try
            {
                // The flag is cleared in finally, so an exception from a colour button's
                // Initialise does not leave SelectionChanged previews switched off.
                _initialising = true;

                foreach (ColourOptionsButton ctrl in _colourOptionsButtonList)
                {
                    // Each colour button reads its own value from the given options object.
                    ctrl.Initialise(options);
                }

                cboFontSize.SelectedValue = options.FontSize;
                cboHorizontalPadding.SelectedValue = options.CellPadding;
                cboVerticalPadding.SelectedValue = options.BorderWidth;
            }
            finally
            {
                _initialising = false;
            }
        }

        private void InitialiseSyncServerSettings(ApplicationOptions options)
        {
            // Port numbers are shown as text and turned back into ints by GetPort when saving.
            txtServerBroadcastPortNumber.Text = options.ListenPort.ToString();
            txtServerSynchronisationPortNumber.Text = options.SecondaryPort.ToString();
            // The check box takes its state from ShowHiddenTables, and SaveSettings writes it back
            // to the same property.
            chkServerAutomaticallyConfigureWindowsFirewall.IsChecked = options.ShowHiddenTables;
        }

        private void InitialiseSyncClientSettings(ApplicationOptions options)
        {
            // This text box is filled from RetryCount, and SaveSettings parses it back into
            // RetryCount through GetPort.
            txtClientBroadcastReceiverPortNumber.Text = options.RetryCount.ToString();
            chkClientSynchroniseDatabaseSettings.IsChecked = options.SynchroniseDatabaseSettings;
            chkClientSynchroniseTableSettings.IsChecked = options.SynchroniseTableSettings;
            chkClientSynchroniseForms.IsChecked = options.SynchroniseForms;
            chkClientSynchroniseViews.IsChecked = options.SynchroniseViews;
        }

        private void InitialiseOnlineTemplateSettings(ApplicationOptions options)
        {
            radOnlineTemplateLocationDefaultOption.IsChecked = options.ShowTips;
            // IsChecked is a nullable bool; comparing it with false makes the custom option
            // checked exactly when the default option is unchecked.
            radOnlineTemplateLocationCustomOption.IsChecked = radOnlineTemplateLocationDefaultOption.IsChecked == false;
            // The custom URL text is kept in the Language property, and SaveSettings writes it
            // back from the same box.
            txtOnlineTemplateLocationCustomUrl.Text = options.Language;
        }

        /// <summary>
        /// Copies every control into the given options object, for both the throwaway preview
        /// object and the shared instance. The template URL is checked before anything is assigned,
        /// so a missing URL changes nothing; a URL of only spaces counts as missing, while a URL
        /// that passes is saved with its spaces. Port checks come only after the colours and fonts
        /// are assigned.
        /// </summary>
        private void SaveSettings(ApplicationOptions options)
        {
            // Custom location when custom is selected cannot be empty
            if (radOnlineTemplateLocationDefaultOption.IsChecked == false && txtOnlineTemplateLocationCustomUrl.Text.Trim() == "")
            {
                // Switches to the template tab and focuses the box so the field to correct is in
                // view.
                tabControl.SelectedItem = tabOnlineTemplate;
                txtOnlineTemplateLocationCustomUrl.Focus();
                // The exception is thrown rather than returned, so every caller stops here and its
                // catch block hands it to ErrorHandler.
                throw new ReportDisabledException(StringTable.GetString(12653));
            }

            // Colours
            foreach (ColourOptionsButton ctrl in _colourOptionsButtonList)
            {
                // Unboxes the Tag set in AddColourOption and writes each button's current colour
                // under its ColourId.
                options.SetColour((ApplicationOptions.ColourId)ctrl.Tag, ctrl.Colour);
            }

            // Fonts
            options.FontSize = (uint)cboFontSize.SelectedValue;
            // SelectedValue is unboxed to uint; a combo box with no selection gives null and the
            // cast throws, which reaches the caller's catch.
            options.CellPadding = (uint)cboHorizontalPadding.SelectedValue;
            options.BorderWidth = (uint)cboVerticalPadding.SelectedValue;

            // Sync server
            options.ListenPort = GetPort(txtServerBroadcastPortNumber, lblServerBroadcastPortNumber);
            // Both server ports go through GetPort, which throws on text that does not parse.
            options.SecondaryPort = GetPort(txtServerSynchronisationPortNumber, lblServerSynchronisationPortNumber);
            // Casting the nullable IsChecked to bool throws if a check box is in the indeterminate
            // null state.
            options.ShowHiddenTables = (bool)chkServerAutomaticallyConfigureWindowsFirewall.IsChecked;

            // Sync client
            options.RetryCount = GetPort(txtClientBroadcastReceiverPortNumber, lblClientBroadcastReceiverPortNumber);
            options.SynchroniseDatabaseSettings = (bool)chkClientSynchroniseDatabaseSettings.IsChecked;
            options.SynchroniseTableSettings = (bool)chkClientSynchroniseTableSettings.IsChecked;
            options.SynchroniseForms = (bool)chkClientSynchroniseForms.IsChecked;
            options.SynchroniseViews = (bool)chkClientSynchroniseViews.IsChecked;

            // Online template
            options.ShowTips = (bool)radOnlineTemplateLocationDefaultOption.IsChecked;
            // ShowTips holds the default-location choice and Language holds the custom URL, the
            // same properties InitialiseOnlineTemplateSettings reads.
            options.Language = txtOnlineTemplateLocationCustomUrl.Text;
        }

        /// <summary>
        /// The only check is that the text parses as an int: "8080" gives 8080, " 80 " also passes
        /// because int.TryParse allows surrounding whitespace, while "" or "80a" fails, and any
        /// parsed value is returned as it is.
        /// </summary>
        private int GetPort(TextBox txtPort, TextBlock lblPortLabel)
        {
            int value;
            if (!int.TryParse(txtPort.Text, out value))
            {
                // The error path selects the sync server tab for every field passed in, the client
                // receiver field included.
                tabControl.SelectedItem = tabSyncServer;
                txtPort.Focus();
                // The message joins two string-table entries around the field's label text.
                throw new ReportDisabledException(StringTable.GetString(12579) + lblPortLabel.Text + StringTable.GetString(12745));
            }
            return value;
        }

        #endregion

        #region "Properties"
        #endregion

    }
}

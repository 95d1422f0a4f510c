/*
 * Drives a dialog that picks a database template, checks it against the running application
 * version, derives the target folder and file paths from a location and a name, and creates the
 * database when OK is pressed. Templates come either from the single template file given to the
 * second constructor or from TemplateLoader, with DatabaseTemplateRegistry used when loading
 * fails. A selection change refreshes the description, compatibility message and OK button, and
 * may replace the name box. Edits to the name or location recompute the shown paths through
 * DatabaseCreation. On success the created context is exposed through DatabaseCreated and
 * DialogResult is set to true.
 */
using CymeNex.DatabaseTemplate.Base;
using CymeNex.DatabaseTemplate.File;
using IxbeFen.Utility;
using Support;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxbeFen
{
    public partial class NewDatabaseForm : Window {
        /// <summary>
        /// Set only by OK_Click after CreateDocument returns, so it stays null when the dialog is
        /// cancelled or creation throws.
        /// </summary>
        private DatabaseContext _databaseCreated;
        /// <summary>
        /// When non-null, the list shows only this template and no download from TemplateLoader is
        /// attempted.
        /// </summary>
        private DatabaseTemplateFile _databaseTemplateFile;

        public DatabaseContext DatabaseCreated {
            get => _databaseCreated;
            private set => _databaseCreated = value;
        }

        public NewDatabaseForm() {
            InitializeComponent();

            WindowHelper.ApplyWindowSize(this, true);

            this.txtLocationOfDatabaseFolder.Text = DatabaseCreation.DefaultRootFolder;
            this.txtTemplateCompatibilityMessageBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist first; the stored template
        /// is only read once Loaded fires.
        /// </summary>
        public NewDatabaseForm(DatabaseTemplateFile databaseTemplateFile) : this() {
            _databaseTemplateFile = databaseTemplateFile;
        }

        private void NewDatabaseForm_Loaded(object sender, RoutedEventArgs e) {
            WindowHelper.HideMinimizeBox(this);

            this.lstTemplates.DisplayMemberPath = "Name";

            if (_databaseTemplateFile != null) {
                // Wrapped in a one-item read-only list and selected at once, so SelectionChanged
                // fills the details and the name without user action.
                var databaseTemplates = new List<DatabaseTemplate>();
                this.panelDownloadError.Visibility = Visibility.Collapsed;
                databaseTemplates.Add(_databaseTemplateFile);
                this.lstTemplates.ItemsSource = databaseTemplates.AsReadOnly();
                this.lstTemplates.SelectedIndex = 0;
            } else {
                this.LoadTemplateList();
            }
        }

        private void LoadTemplateList() {
            // The wait cursor is reset in finally so a throwing loader does not leave it set.
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                var templateLoader = new TemplateLoader();
                IReadOnlyList<DatabaseTemplate> owningTemplateList;

                // On failure the download error panel with its retry link is shown and the list
                // falls back to the registry's templates.
                if (templateLoader.TryLoad(ApplicationOptions.Instance, out owningTemplateList)) {
                    this.panelDownloadError.Visibility = Visibility.Collapsed;
                    this.lstTemplates.ItemsSource = owningTemplateList;
                } else {
                    this.panelDownloadError.Visibility = Visibility.Visible;
                    var localTemplates = new DatabaseTemplateRegistry();
                    this.lstTemplates.ItemsSource = localTemplates.Templates;
                }
            } finally {
                Mouse.OverrideCursor = null;
            }
        }

        private void lstTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                // Enabled by default; with nothing selected it stays enabled and OK_Click then
                // shows a message instead of creating.
                this.cmdOK.IsEnabled = true;

                if (this.lstTemplates.SelectedItems.Count == 0) {
                    this.txtTemplateName.Text = "";
                    this.txtTemplateCompatibilityMessage.Text = "";
                    this.txtTemplateCompatibilityMessageBorder.Visibility = Visibility.Collapsed;
                    this.txtTemplateDescription.Text = "";
                } else {
                    var databaseTemplate = (DatabaseTemplate)this.lstTemplates.SelectedItem;
                    this.txtTemplateName.Text = databaseTemplate.Name;

                    try {
                        string message;
                        // The message is written to the text box even when compatible, but its
                        // border is then collapsed so it is not seen.
                        var isCompatible = databaseTemplate.IsCompatibleWithApplicationVersion(VersionHelper.MajorVersion, VersionHelper.MinorVersion, out message);
                        this.cmdOK.IsEnabled = isCompatible;
                        this.txtTemplateCompatibilityMessageBorder.Visibility = isCompatible ? Visibility.Collapsed : Visibility.Visible;
                        this.txtTemplateCompatibilityMessage.Text = message;
                        this.txtTemplateDescription.Text = databaseTemplate.Description;

                        // Update Database Name for only new template
                        if (this.txtName.Text == "" || this.IsDatabaseTemplateName(this.txtName.Text)) {
                            // Replaces the name only when it is empty or still equals some listed
                            // template's default filename, so switching from template A to B swaps
                            // A's default for B's while a name the user typed is kept.
                            this.txtName.Text = databaseTemplate.DefaultNewDatabaseFilename;
                        }

                    } catch (Exception ex) {
                        // A template whose check throws cannot be used: OK is disabled and the
                        // exception text takes the place of the compatibility message.
                        this.cmdOK.IsEnabled = false;
                        this.txtTemplateCompatibilityMessageBorder.Visibility = Visibility.Visible;
                        this.txtTemplateCompatibilityMessage.Text = ex.Message;
                        this.txtTemplateDescription.Text = "";

                        ErrorHandler.Instance.HandleException(ex);
                    }
                }
            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Checks every item in the list, not just the selected one, using exact string equality.
        /// </summary>
        private bool IsDatabaseTemplateName(string name) {
            foreach (DatabaseTemplate template in lstTemplates.Items) {
                if (template.DefaultNewDatabaseFilename == name) {
                    return true;
                }
            }


            return false;
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e) {
            this.UpadteFullPath();
        }

        private void txtLocationOfDatabaseFolder_TextChanged(object sender, TextChangedEventArgs e) {
            this.UpadteFullPath();
        }

        /// <summary>
        /// Runs on every keystroke in either box; an exception from DatabaseCreation is reported
        /// and the labels keep their previous text.
        /// </summary>
        private void UpadteFullPath() {
            try {
                var databasePathModel = new DatabaseCreation(this.txtLocationOfDatabaseFolder.Text, this.txtName.Text);
                this.lblDatabaseFolderFullPath.Text = databasePathModel.DatabaseFolder;
                this.lblDatabaseFileFullPath.Text = databasePathModel.DatabaseFilePath;
            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e) {
            try {
                // With no selection an information box is shown and the dialog stays open.
                if (this.lstTemplates.SelectedItems.Count != 1) {
                    MessageBox.Show("BlankTemplate", "PleaseNoteThat", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                var databasePathModel = new DatabaseCreation(this.txtLocationOfDatabaseFolder.Text, this.txtName.Text);
                // Uses the same folder and name inputs that UpadteFullPath shows in the labels.
                this.DatabaseCreated = databasePathModel.CreateDocument((DatabaseTemplate)this.lstTemplates.SelectedItem, LicenseManager.Instance, VersionHelper.MajorVersion, VersionHelper.MinorVersion);

                // Runs only after CreateDocument succeeded, so only created files reach the jump
                // list.
                new JumpListHost().Promote(databasePathModel.DatabaseFilePath);

                // If anything above throws, DialogResult stays unset and the window remains open.
                this.DialogResult = true;
                this.Close();
            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        private void ShowHelp_Click(object sender, RoutedEventArgs e) {
            MainWindow.Instance.ShowHelpFormUserGuide("DocNewDatabase");
        }

        private void btnSelectTemplatePath_Click(object sender, RoutedEventArgs e) {
            using (var folderBrowseDialog = new System.Windows.Forms.FolderBrowserDialog()) {
                folderBrowseDialog.Description = "SelectFolderForDatabaseLocation";
                // Opens the browser at the current location text.
                folderBrowseDialog.SelectedPath = this.txtLocationOfDatabaseFolder.Text;

                if (folderBrowseDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    this.txtLocationOfDatabaseFolder.Text = folderBrowseDialog.SelectedPath;
                }
            }
        }

        private void lblWhatIsTemplate_Click(object sender, RoutedEventArgs e) {
            MainWindow.Instance.ShowHelpFormUserGuide("DocNewDatabaseTemplate");
        }

        private void linkRetry_Click(object sender, RoutedEventArgs e) {
            try {
                // Reloads from TemplateLoader; on success the error panel is hidden and the list
                // replaced with the loaded templates.
                this.LoadTemplateList();
            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void linkShowEventLog_Click(object sender, RoutedEventArgs e) {
            try {
                ErrorHandler.Instance.OpenSupportPage();
            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}

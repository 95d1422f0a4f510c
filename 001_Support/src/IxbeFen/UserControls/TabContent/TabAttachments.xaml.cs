/*
 * Shows and manages the file attachments of the record that the surrounding view currently has
 * selected, inside a tab that can also be switched into a save mode. The host calls
 * ParentSelectionChanged to set the shared selectedParentRowId. Every button, menu and paste
 * action then works on that row, and each change finishes with CrearActualizarLista, which
 * rebuilds the list and resets the toolbar. Opening and copying do not read attachments from
 * storage directly: GetSelectedAttachmentFilePaths first exports each selected attachment to a
 * file path, and those paths go to the shell or the clipboard. Deleting only flags attachments,
 * and the View Deleted menu check decides whether flagged items are listed and whether Delete or
 * Undelete is enabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Microsoft.Win32;
using CymeNex.Database;
using Support;

namespace IxbeFen.UserControls.TabContent
{
    public partial class Attachments : UserControl, IViewGroupController
    {
        /// <summary>
        /// Set only by EnableSave and invoked by the save button; it stays assigned even after
        /// ParentSelectionChanged hides the save panel again.
        /// </summary>
        Action saveFunction = null;
        Window owningWindow = null;
        Table table = null;
        /// <summary>
        /// Guid.Empty means no record is selected, which the refresh and toolbar methods treat as
        /// "disable the toolbar and show nothing".
        /// </summary>
        Guid selectedParentRowId = Guid.Empty;

        public Attachments(Window owningWindow, Table table)
        {
            this.owningWindow = owningWindow;
            this.table = table;
            InitializeComponent();
            // The save panel starts hidden, so the tab opens in list mode until EnableSave
            // switches it.
            this.savePanel.Visibility = Visibility.Collapsed;

            // With selectedParentRowId still Guid.Empty, this greys out the toolbar, and
            // UpdatePreview shows the banner because nothing is selected yet.
            this.UpdateTabAttachmentsToolbarVisibility();
            this.UpdatePreview();
        }

        /// <summary>
        /// Enable the save panel and register a function to assign to the save button.
        /// </summary>
        public void EnableSave(Action saveFunction)
        {
            // Save mode replaces the attachment list with the save panel; ParentSelectionChanged
            // is what switches the two back.
            this.savePanel.Visibility = Visibility.Visible;
            this.lstAttachments.Visibility = Visibility.Collapsed;
            this.saveFunction = saveFunction;
        }

        public void Load()
        {
        }

        /// <summary>
        /// When the view group changes, this function is called on each of the tabs that needs to respond to the event.
        /// It redraws the entire tab.
        /// </summary>
        /// <param name="selectedParentRowId"> The row id which we are to display attachments for </param>
        public void ParentSelectionChanged(Guid viewGroupFieldId, string viewGroupSelectedValue, Guid selectedParentRowId)
        {
            // The view group field id and value are not used; only the parent row id decides what
            // is listed.
            this.savePanel.Visibility = Visibility.Collapsed;
            this.lstAttachments.Visibility = Visibility.Visible;

            this.selectedParentRowId = selectedParentRowId;
            CrearActualizarLista();
        }

        /// <summary>
        /// When the grid format changes, this function is called on each of the tabs that needs to respond to the event.
        /// </summary>
        public void GridFormatChanged()
        {
        }

        #region Event Handlers

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions from the registered save action are caught below and passed to the
                // shared error handler, so they do not escape the click event.
                this.saveFunction();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonPreviewHelp_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide("preview_attachments");
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Title = "Attach a file to the selected record";
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                openFileDialog.Filter = "Any file (*.*)|*.*";
                // Several files can be picked at once, and each one becomes its own attachment on
                // the same row.
                openFileDialog.Multiselect = true;
                if (openFileDialog.ShowDialog(this.owningWindow) == true)
                {
                    // The row is looked up once, after the dialog is confirmed, and shared by all
                    // chosen files.
                    Row row = this.table.GetTableRow(this.selectedParentRowId);
                    foreach (var attachmentPath in openFileDialog.FileNames)
                    {
                        var newAttachment = new FileAttachment(attachmentPath);
                        row.AddAttachment(newAttachment);
                    }

                    // The list is rebuilt once after all files are added, not once per file.
                    CrearActualizarLista();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ButtonOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenSelectedAttachments();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void lstAttachments_mouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                OpenSelectedAttachments();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void List_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                UpdatePreview();
                UpdateTabAttachmentsToolbarVisibility();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ButtonCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty selection gets a message here, while
                // CopySelectedAttachmentFilesToClipboard on its own would just return silently.
                if (this.lstAttachments.SelectedItems.Count == 0)
                {
                    MessageBox.Show("No attachments selected.", "Copy", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                CopySelectedAttachmentFilesToClipboard();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ButtonPaste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PasteAttachmentFilesFromClipboard();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Delete the selected attachments
        /// </summary>
        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The popup is closed before any message box appears, so it does not stay open
                // behind the dialog.
                this.popupDeleteDropDown.IsOpen = false;
                if (this.lstAttachments.SelectedItems.Count == 0)
                {
                    MessageBox.Show("No attachments selected.", "Delete", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (MessageBox.Show("Delete " + this.lstAttachments.SelectedItems.Count.ToString() + " attachments?", "Delete", MessageBoxButton.YesNo,
    MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }

                // Attachments are only marked with a deleted flag of true, not removed, so
                // mnuDeleteDropDown_Undelete_Click can later reverse this with false.
                foreach (RowAttachment selectedItem in this.lstAttachments.SelectedItems)
                {
                    selectedItem.AddDeletedFlagUpdate(true);
                }

                // Rebuilding reads the View Deleted check again, so the list reflects the new
                // flags.
                CrearActualizarLista();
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
                // Marking the click handled stops the routed event from bubbling further once the
                // popup is opened.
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
                // The drop-down button stays disabled while its popup is open; the Closed and
                // Unloaded handlers are what enable it again.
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

        private void buttonDeleteDropDown_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Re-enables the button if the control is unloaded while the popup is still open,
                // because then the Closed handler may not have restored it.
                this.buttonDeleteDropDown.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void mnuViewDeleted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The View Deleted check state is read by CrearActualizarLista and
                // UpdateTabAttachmentsToolbarVisibility, so redrawing is enough to apply it.
                this.popupDeleteDropDown.IsOpen = false;

                //Redraw the attachments per the new setting.
                this.CrearActualizarLista();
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
                this.popupDeleteDropDown.IsOpen = false;
                if (this.lstAttachments.SelectedItems.Count == 0)
                {
                    MessageBox.Show("No attachments selected.", "Undelete", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (MessageBox.Show("Un-delete " + this.lstAttachments.SelectedItems.Count.ToString() + " attachments?", "Undelete", MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }

                foreach (RowAttachment selectedItem in this.lstAttachments.SelectedItems)
                {
                    // Same path as delete, but sets the flag to false; only enabled while View
                    // Deleted is checked.
                    selectedItem.AddDeletedFlagUpdate(false);
                }

                CrearActualizarLista();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ButtonRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Zero or several selected items both land here, since rename works on exactly one
                // attachment.
                if (this.lstAttachments.SelectedItems.Count != 1)
                {
                    MessageBox.Show("Pick a single attachment in order to rename it.", "Rename", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                else
                {
                    var selectedAttachment = (RowAttachment)this.lstAttachments.SelectedItems[0];
                    //Make the user specify an attachment name
                    if (new AttachmentNameForm(selectedAttachment) { Owner = this.owningWindow }.ShowDialog() == true)
                    {
                        //Refresh the list and the preview
                        this.CrearActualizarLista();
                        this.UpdatePreview();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ButtonMove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.lstAttachments.SelectedItems.Count != 1)
                {
                    MessageBox.Show("Pick a single attachment in order to move it to another location.", "Move Attachments", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                else
                {
                    // The path is read before the warning, but nothing is moved by code: Explorer
                    // is opened with the file highlighted and the user moves it there.
                    var attachmentFileSystemPath = ((RowAttachment)this.lstAttachments.SelectedItems[0]).AttachmentFileSystemPath;
                    var result = MessageBox.Show("Moving attachments is a high-risk operation and should be done when Kitbase is not running.  Are you sure you want to continue?", "Move Attachments", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (result != MessageBoxResult.Yes)
                    {
                        return;
                    }
                    else
                    {
                        // Explorer's "/select," argument opens the containing folder with this
                        // file highlighted.
                        System.Diagnostics.Process.Start("explorer.exe", "/select," + attachmentFileSystemPath);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void itemRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CrearActualizarLista();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        #endregion

        #region Internal Functions

        /// <summary>
        /// (Re)Display the list of attachments
        /// </summary>
        private void CrearActualizarLista()
        {
            // With a record selected, the row's attachments become the list source and the toolbar
            // is enabled at full opacity; with Guid.Empty the list is cleared and the toolbar
            // disabled at 0.5 opacity.
            if (this.selectedParentRowId != Guid.Empty)
            {
                // The View Deleted check is passed to GetAttachments, so which attachments come
                // back follows that menu item.
                this.lstAttachments.ItemsSource = this.table.GetTableRow(this.selectedParentRowId).GetAttachments((bool)this.mnuDeleteDropDown_ViewDeleted.IsChecked);
                this.toolBar.IsEnabled = true;
                this.toolBar.Opacity = 1;
            }
            else
            {
                this.lstAttachments.ItemsSource = null;
                this.toolBar.IsEnabled = false;
                this.toolBar.Opacity = 0.5;
            }

            // Called last so the Delete and Undelete controls match the current View Deleted state
            // after every rebuild.
            this.UpdateTabAttachmentsToolbarVisibility();
        }

        private void UpdateTabAttachmentsToolbarVisibility()
        {
            // Repeats the enable and opacity rule from CrearActualizarLista so that the
            // constructor and selection changes get the same toolbar state.
            if (this.selectedParentRowId == Guid.Empty)
            {
                this.toolBar.IsEnabled = false;
                this.toolBar.Opacity = 0.5;
            }
            else
            {
                this.toolBar.IsEnabled = true;
                this.toolBar.Opacity = 1;
            }
              
            // When View Deleted is checked, Delete is disabled at 0.5 opacity and only Undelete is
            // enabled; when unchecked it is the reverse, so the two are never enabled together.
            this.buttonDelete.IsEnabled = (bool)!this.mnuDeleteDropDown_ViewDeleted.IsChecked;
            this.buttonDelete.Opacity = (bool)this.mnuDeleteDropDown_ViewDeleted.IsChecked ? 0.5 : 1;
            this.mnuDeleteDropDown_Delete.IsEnabled = (bool)!this.mnuDeleteDropDown_ViewDeleted.IsChecked;
            this.mnuDeleteDropDown_Undelete.IsEnabled = (bool)this.mnuDeleteDropDown_ViewDeleted.IsChecked;
        }

        private void UpdatePreview()
        {
            // The preview needs exactly one selected item; with none or several, the banner shows
            // and the preview source is cleared to null.
            if (this.lstAttachments.SelectedItems.Count == 1)
            {
                this.lblPreviewBanner.Visibility = Visibility.Collapsed;
                RowAttachment selectedAttachment = (RowAttachment)this.lstAttachments.SelectedItems[0];
                this.imgPreview.SourceAttachment= selectedAttachment;
            }
            else
            {
                this.lblPreviewBanner.Visibility = Visibility.Visible;
                this.imgPreview.SourceAttachment = null;
            }
        }

        private void OpenSelectedAttachments()
        {
            if (this.lstAttachments.SelectedItems.Count == 0)
            {
                MessageBox.Show("No attachments selected.", "Open", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // With two or more items selected the user must confirm first; a single item opens
                // without asking.
                if (this.lstAttachments.SelectedItems.Count > 1)
                {
                    if (MessageBox.Show(this.owningWindow, this.lstAttachments.SelectedItems.Count.ToString() + " attachments are selected.\r\nAre you sure you want to open them all?",
                        "Open", MessageBoxButton.YesNo,
    MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                // All selected attachments are exported to files before the first one is opened,
                // because the path list is built in full first.
                foreach (var attachmentFilePath in GetSelectedAttachmentFilePaths())
                {
                    using (Process p = new Process())
                    {
                        ProcessStartInfo info = new ProcessStartInfo(attachmentFilePath);
                        // Shell execute lets the operating system pick the program for each file
                        // type; disposing the Process object does not close that program.
                        info.UseShellExecute = true;
                        info.WindowStyle = ProcessWindowStyle.Normal;
                        p.StartInfo = info;
                        p.Start();
                    }
                }
            }
        }

        private void CopySelectedAttachmentFilesToClipboard()
        {
            if (this.lstAttachments.SelectedItems.Count == 0)
            {
                return;
            }

            // The clipboard receives the exported file paths, not references to the stored
            // attachments.
            var attachmentFilePaths = GetSelectedAttachmentFilePaths();

            DataObject data = new DataObject(DataFormats.FileDrop, attachmentFilePaths.ToArray());
            var stream = new MemoryStream(4);
            // A four-byte value is stored under the shell's "Preferred DropEffect" format next to
            // the file list, where paste targets such as Explorer can read it.
            stream.Write(new byte[] { 5, 0, 0, 0 }, 0, 4);
            data.SetData("Preferred DropEffect", stream);
            Clipboard.SetDataObject(data);
        }

        private void PasteAttachmentFilesFromClipboard()
        {
            // Pasting without a selected record, or when the clipboard holds no file list, returns
            // without a message.
            if (this.selectedParentRowId == Guid.Empty)
            {
                return;
            }

            IDataObject data = Clipboard.GetDataObject();

            if (!data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            string[] attachmentFilePaths = (string[])data.GetData(DataFormats.FileDrop);

            var row = this.table.GetTableRow(this.selectedParentRowId);
            foreach (var attachmentFilePath in attachmentFilePaths)
            {
                // Each pasted path becomes a new attachment, the same way as files picked in
                // ButtonAdd_Click.
                var newAttachent = new FileAttachment(attachmentFilePath);
                row.AddAttachment(newAttachent);
            }

            CrearActualizarLista();
        }

        private IReadOnlyList<string> GetSelectedAttachmentFilePaths()
        {
            // A new exporter is made on each call and works against the table's parent database.
            var builder = new AttachmentExporter(this.table.ParentDatabase);
            var results = new List<string>();

            foreach (RowAttachment selectedItem in this.lstAttachments.SelectedItems)
            {
                // Each attachment is exported by table id, parent row id and attachment id, so
                // three selected items give three paths in selection order.
                results.Add(builder.ExportAttachment(this.table.Id, this.selectedParentRowId, selectedItem.Id));
            }

            return results;
        }

        #endregion



    }
}

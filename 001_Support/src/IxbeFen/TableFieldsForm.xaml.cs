/*
 * Window that lists a table's fields and lets the user add, edit, soft-delete and restore them,
 * and open the form designer for the table. PopulateList binds the list to the table's fields,
 * including deleted ones only when Show Deleted is ticked, and then refreshes the buttons. Add and
 * Edit open TableFieldForm as a child dialog and rebind the list only when it returns true. Delete
 * and Undelete record a deleted-flag update on the selected field rather than removing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Windows.Input;
using CymeNex.Database;
using Support;

namespace IxbeFen
{
    public partial class TableFieldsForm : Window
    {
        private Table _table;

        public TableFieldsForm(Table table)
        {
            InitializeComponent();
            WindowHelper.ApplyWindowSize(this, true);

            this._table = table;
            // Prefixes the table name to the existing window title.
            this.Title = table.Name + " : " + this.Title;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PopulateList();
        }

        private void cmdFormDesigner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormDesignerForm.ShowFormDesigner(this, _table);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide("Tables/Edit Table/Modify Field Properties");
        }

        private void chkDeletedFields_CheckChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Toggling the box rebinds the list, since the checkbox state decides both the
                // column width and which fields are fetched.
                PopulateList();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void lstFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateButtons();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var frm = new TableFieldForm(_table) { Owner = this };
                var result = frm.ShowDialog();
                if (result == true)
                {
                    PopulateList();
                    // FieldId is the id TableFieldForm gave the new field; the item is selected
                    // only if GetTableField returns an object the list treats as one of its items.
                    lstFields.SelectedItem = _table.GetTableField(frm.FieldId);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void list_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListAfterDoubleClickTick();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            ListAfterDoubleClickTick();
        }

        /// <summary>
        /// Shared by double-click and the Edit button; a double-click with nothing selected returns
        /// without opening a form.
        /// </summary>
        private void ListAfterDoubleClickTick()
        {
            try
            {
                var selectedField = (Field)lstFields.SelectedItem;
                if (selectedField == null)
                {
                    return;
                }
                var frm = new TableFieldForm(_table, selectedField.Id) { Owner = this };
                var result = frm.ShowDialog();
                if (result == true)
                {
                    PopulateList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedField = (Field)lstFields.SelectedItem;
                // The prompt uses the field's Name, and only Yes goes on to flag the field.
                var result = System.Windows.MessageBox.Show("Are you sure you want to delete the '" + selectedField.Name + "' Table Field.", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // The field is only flagged, so it can still be shown with Show Deleted and
                    // brought back by Undelete.
                    selectedField.AddDeletedFlagUpdate(true);
                    PopulateList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdUndelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedField = (Field)lstFields.SelectedItem;
                // Restores the field without a prompt.
                selectedField.AddDeletedFlagUpdate(false);
                PopulateList();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void PopulateList()
        {
            if (chkShowDeleted.IsChecked == true)
            {
                // A width of NaN lets the column size itself to its content; 0 hides the deleted
                // column when deleted fields are not listed.
                deletedColumn.Width = Double.NaN;
            }
            else
            {
                deletedColumn.Width = 0;
            }

            lstFields.ItemsSource = _table.GetTableFields(chkShowDeleted.IsChecked == true);
            // After rebinding, the buttons follow whatever selection the list still has, which may
            // be none.
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            if (lstFields.SelectedItem == null)
            {
                cmdEdit.IsEnabled = false;
                cmdDelete.IsEnabled = false;
                cmdUndelete.IsEnabled = false;
            }
            else
            {
                var selectedField = (Field)lstFields.SelectedItem;
                cmdEdit.IsEnabled = true;
                // For a selected field only one of Delete and Undelete is enabled, chosen by its
                // IsDeleted flag.
                cmdDelete.IsEnabled = !selectedField.IsDeleted;
                cmdUndelete.IsEnabled = selectedField.IsDeleted;
            }
            // Each icon is dimmed to half opacity whenever its button is disabled, in both
            // branches above.
            icoEdit.Opacity = cmdEdit.IsEnabled ? 1.0 : 0.5;
            icoDelete.Opacity = cmdDelete.IsEnabled ? 1.0 : 0.5;
            icoUndelete.Opacity = cmdUndelete.IsEnabled ? 1.0 : 0.5;
        }
    }
}

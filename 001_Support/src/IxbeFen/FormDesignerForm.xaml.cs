/*
 * Drives a modal designer for a table's data-entry form: it loads the form from the table's
 * storage, lists its tab groups, and moves fields between an "available" list and the selected
 * group's field list. Each edit goes straight to the loaded Form object, then the affected lists
 * are refreshed and refreshDisplay re-derives the enabled state of the buttons from the current
 * selections. refreshFormView rebuilds a live preview control from the form, the selected group
 * and the selected fields, and it runs again whenever the form raises FormDesignChanged. Nothing
 * is written back to storage until Save, which validates first; Cancel closes without saving.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CymeNex.Database;
using CymeNex.Design.Form;

using IxbeFen.UserControls.DataEntry;

using Support;

namespace IxbeFen
{
    /// <summary>
    /// Interaction logic for FormDesignerForm.xaml
    /// </summary>
    public partial class FormDesignerForm : Window
    {
        /// <summary>
        /// Set once in the constructor after InitializeComponent; until then refreshDisplay returns
        /// at once, so selection events raised while the XAML is built don't reach controls that
        /// aren't ready yet.
        /// </summary>
        private bool initialising;
        /// <summary>
        /// Backing list for lstAvailableFields, rebuilt by setupAvailableFields; edits to it show
        /// only after Items.Refresh, because it is a plain List.
        /// </summary>
        private List<Field> availableFields;
        /// <summary>
        /// The form being edited, loaded in the constructor; every handler changes this one object,
        /// and only cmdSave_Click persists it.
        /// </summary>
        private Form form;

        #region Constructor

        /// <summary>
        /// Returns true only when the user saved, because cmdSave_Click is the one place that sets
        /// DialogResult to true.
        /// </summary>
        public static bool ShowFormDesigner(Window owningWindow, Table table)
        {
            FormDesignerForm win = new FormDesignerForm(table);
            win.Owner = owningWindow;
            return win.ShowDialog() == true;
        }

        public FormDesignerForm(Table table)
        {
            // The form is loaded before InitializeComponent, so it already exists if the XAML
            // raises an event.
            this.form = table.AssociatedStorage.LoadForm();

            InitializeComponent();
            WindowHelper.ApplyWindowSize(this, true);

            Title = table.Name + " - " + Title;

            // Must be set before the tab selection below, so the SelectionChanged that follows can
            // run refreshDisplay.
            initialising = true;
            setupAvailableFields();
            lstTabs.ItemsSource = form.Groups;
            // Selects the form itself, not a group, so the designer opens on the container that
            // refreshDisplay labels "Bottom Panel".
            lstTabs.SelectedItem = form;

            copiedIntoAccessoryHeader.Visibility = form.CopiedIntoAccessoryVisible ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeBox(this);
            refreshDisplay();
            refreshFormView();
            // Subscribed only after the first preview is built, so later design changes rebuild
            // the preview through form_FormDesignChanged.
            form.FormDesignChanged += new Form.FormDesignChangedEventHandler(form_FormDesignChanged);
        }

        private void cmdAdd_Click(object sender, RoutedEventArgs e)
        {
            addFields();
        }

        private void lstAvailableFields_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            addFields();
        }

        private void addFields()
        {
            try
            {
                // Null when no tab is selected; refreshDisplay keeps cmdAdd disabled in that case.
                FormFieldContainer container = container_Get();
                List<Field> addedFields = new List<Field>();
                // The selection is copied first because removing items from availableFields below
                // changes the list that SelectedItems tracks.
                foreach (Field field in lstAvailableFields.SelectedItems)
                {
                    addedFields.Add(field);
                }
                lstFormFields.SelectedItems.Clear();

                foreach (Field field in addedFields)
                {
                    // AddField may return null, in which case the field is added to no list and is
                    // not selected; it is still taken out of availableFields below.
                    FormField formField = container.AddField(field.Id);
                    // Refreshed inside the loop so each new FormField is an item of the list
                    // before it is added to the selection.
                    lstFormFields.Items.Refresh();
                    if (formField != null)
                    {
                        lstFormFields.SelectedItems.Add(formField);
                    }

                }
                foreach (Field field in addedFields)
                    availableFields.Remove(field);
                // Uses Field's default ordering to restore the list order after the removals.
                availableFields.Sort();
                lstAvailableFields.Items.Refresh();
                refreshDisplay();

            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdRemove_Click(object sender, RoutedEventArgs e)
        {
            removeFields();
        }

        private void removeFields()
        {
            try
            {
                FormFieldContainer container = container_Get();
                List<FormField> removedFields = new List<FormField>();
                // Copied first because RemoveField changes the list that SelectedItems is bound
                // to.
                foreach (FormField field in lstFormFields.SelectedItems)
                {
                    removedFields.Add(field);
                }

                foreach (FormField field in removedFields)
                {
                    container.RemoveField(field);
                }
                lstFormFields.Items.Refresh();

                lstAvailableFields.SelectedItems.Clear();
                foreach (FormField field in removedFields)
                {
                    availableFields.Add(field.Field);
                    lstAvailableFields.SelectedItems.Add(field.Field);
                }
                lstAvailableFields.SelectedItems.Clear();

                // The list is rebuilt from form.GetUnusedFields so it matches the form after the
                // removals and honours the hidden-fields checkbox; the removed fields are then
                // selected again so the user can see them or add them back.
                setupAvailableFields();

                foreach (FormField field in removedFields)
                {
                    lstAvailableFields.SelectedItems.Add(field.Field);
                }

                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Toggling the checkbox rebuilds the list with or without hidden fields, and this drops
        /// the current selection.
        /// </summary>
        private void chkShowHiddenFields_Checked_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                setupAvailableFields();
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdMoveUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormFieldContainer container = container_Get();
                // Only one field is moved; refreshDisplay enables this button only when exactly
                // one field is selected and the container allows the move.
                FormField field = (FormField)lstFormFields.SelectedItem;
                container.MoveFieldUp(field);
                lstFormFields.Items.Refresh();
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdMoveDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormFieldContainer container = container_Get();
                FormField field = (FormField)lstFormFields.SelectedItem;
                container.MoveFieldDown(field);
                lstFormFields.Items.Refresh();
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdTabAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The new group starts with an empty name; selecting it lets txtTabName_Loaded
                // focus its name box so the user can type the name straight away.
                FormGroup group = form.AddGroup("");
                lstTabs.Items.Refresh();
                lstTabs.SelectedItem = group;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void txtTabName_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox txt = (TextBox)sender;
                // Several tab rows each load a name box, so only the box whose row is the selected
                // tab takes focus.
                if (txt.DataContext == lstTabs.SelectedItem)
                {
                    txt.Focus();
                }
                e.Handled = true; // don't propagate to parent event handlers.
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void txtTabName_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                TextBox txt = (TextBox)sender;
                // Clicking into a tab's name box also selects that tab, so the field list follows
                // the tab being edited.
                lstTabs.SelectedItem = txt.DataContext;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void txtTabName_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter ends name editing by moving focus to the available-fields list; every
                // key-up is marked handled so it does not bubble to the parent list.
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    lstAvailableFields.Focus();
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void deleteTab_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The delete button lives in a tab row template, so its DataContext is that row's
                // container.
                FormFieldContainer container = (FormFieldContainer)((Button)sender).DataContext;
                form.RemoveGroup(container);
                lstTabs.Items.Refresh();
                // Rebuilt from GetUnusedFields after the group is removed.
                setupAvailableFields();
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdTabMoveUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormFieldContainer container = (FormFieldContainer)lstTabs.SelectedItem;
                form.MoveGroupUp(container);
                lstTabs.Items.Refresh();
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdTabMoveDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FormFieldContainer container = (FormFieldContainer)lstTabs.SelectedItem;
                form.MoveGroupDown(container);
                lstTabs.Items.Refresh();
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // With "as", a missing or other-typed selection becomes null instead of throwing.
                FormFieldContainer selected = lstTabs.SelectedItem as FormFieldContainer;
                (new DataEntryForm(form, selected, selectedIndividualFields)
                {
                    Owner = this
                }).ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If Validate or SaveForm throws, the error is reported and the window stays open
                // with DialogResult unset, so the user can correct the form.
                form.Validate();
                form.AssociatedTable.AssociatedStorage.SaveForm(form);
                DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide(HelpForm.BookMark_Screen_View_Record);
        }

        private void cmdFormFieldAvailability_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = (Button)sender;
                FormField field = (FormField)button.DataContext;
                (new AvailabilityRuleForm(field, this.form.FieldAvailabilityRules)
                {
                    Owner = this
                }).ShowDialog();
                this.refreshFormView();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdFieldDefaultRules_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = (Button)sender;
                FormField field = (FormField)button.DataContext;
                (new DefaultRuleForm(field.Field, this.form.FieldDefaultRules)
                {
                    Owner = this
                }).ShowDialog();
                this.refreshFormView();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        #endregion

        #region Private Functions

        private void setupAvailableFields()
        {
            // A new list instance is made each time and reassigned as ItemsSource, so the list box
            // binds to the new collection rather than only refreshing the old one.
            availableFields = new List<Field>();
            // The checkbox value decides whether hidden fields count as available; an
            // indeterminate state counts as unchecked.
            foreach (Field field in form.GetUnusedFields(chkShowHiddenFields.IsChecked == true))
                availableFields.Add(field);
            lstAvailableFields.DisplayMemberPath = "Name";
            lstAvailableFields.ItemsSource = availableFields;
        }

        private void refreshDisplay()
        {
            if (!initialising)
            {
                return;
            }

            FormFieldContainer curGroup = container_Get();
            IEnumerable<FormField> fields;
            if (curGroup != null)
            {
                // A selected container that is not a FormGroup is labelled as the bottom panel;
                // groups are labelled with their name.
                FormGroup group = curGroup as FormGroup;
                if (group == null)
                {
                    lblFieldListTitle.Content = "Fields (Bottom Panel)";
                }
                else
                {
                    lblFieldListTitle.Content = "Fields (Tab: " + group.Name;
                }
                fields = curGroup.Fields;
                lstFormFields.IsEnabled = true;
            }
            else
            {
                fields = null;
                lblFieldListTitle.Content = "";
                lstFormFields.IsEnabled = false;
            }
            // ItemsSource is reassigned only when the container changes, so a refresh within the
            // same tab keeps the field selection.
            if (lstFormFields.ItemsSource != fields)
            {
                lstFormFields.ItemsSource = fields;
            }

            // The buttons' content is faded to half opacity when disabled, so the enabled state is
            // also visible on the icon.
            cmdAdd.IsEnabled = container_Get() != null && lstAvailableFields.SelectedItems.Count > 0;
            ((UIElement)cmdAdd.Content).Opacity = cmdAdd.IsEnabled ? 1 : 0.5;

            cmdRemove.IsEnabled = lstFormFields.SelectedItems.Count > 0;
            ((UIElement)cmdRemove.Content).Opacity = cmdRemove.IsEnabled ? 1 : 0.5;

            cmdTabMoveUp.IsEnabled = lstTabs.SelectedItems.Count == 1 && form.CanMoveGroupUp((FormFieldContainer)lstTabs.SelectedItem);
            cmdTabMoveDown.IsEnabled = lstTabs.SelectedItems.Count == 1 && form.CanMoveGroupDown((FormFieldContainer)lstTabs.SelectedItem);

            // The && stops container_Get from being called unless exactly one field is selected,
            // which requires the field list to be enabled and therefore a tab to be selected.
            cmdMoveUp.IsEnabled = lstFormFields.SelectedItems.Count == 1 && container_Get().CanMoveFieldUp((FormField)lstFormFields.SelectedItem);
            cmdMoveDown.IsEnabled = lstFormFields.SelectedItems.Count == 1 && container_Get().CanMoveFieldDown((FormField)lstFormFields.SelectedItem);
        }

        private void form_FormDesignChanged(object sender, EventArgs e)
        {
            refreshFormView();
        }

        private void refreshFormView()
        {
            // A new preview control is built on every call instead of updating the old one; it is
            // given a fixed size, and the host it is placed in decides how it fits the window.
            IxbeFen.UserControls.DataEntry.DataEntryFields ctl = new IxbeFen.UserControls.DataEntry.DataEntryFields();
            ctl.Background = SystemColors.ControlBrush;
            ctl.Width = 734;
            ctl.Height = 456;

            ctl.Initialise(this, form, lstTabs.SelectedItem as FormFieldContainer, selectedIndividualFields);
            viewBoxFormPreview.Child = ctl;
        }

        /// <summary>
        /// Non-FormField items become null entries, since the cast uses "as"; the list is a new
        /// copy on each read.
        /// </summary>
        private List<FormField> selectedIndividualFields
        {
            get
            {
                List<FormField> results = new List<FormField>(lstFormFields.SelectedItems.Count);
                foreach (object selectedItem in lstFormFields.SelectedItems)
                {
                    results.Add(selectedItem as FormField);
                }
                return results;
            }
        }

        /// <summary>
        /// The cast throws if the selected tab item is not a FormFieldContainer; no selection gives
        /// null.
        /// </summary>
        private FormFieldContainer container_Get()
        {
            if (lstTabs.SelectedItem != null)
            {
                return (FormFieldContainer)lstTabs.SelectedItem;
            }
            else
            {
                return null;
            }
        }
        #endregion

        private void lstTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateDisplay();
            refreshFormView();
            e.Handled = true;
        }

        private void lstAvailableFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateDisplay();
            e.Handled = true;
        }

        private void lstFormFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateDisplay();
            refreshFormView();
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the selection event handled so it stops bubbling; it does not rebuild the
        /// preview.
        /// </summary>
        private void refreshFormView(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Wraps refreshDisplay so errors raised from selection events are reported rather than
        /// thrown.
        /// </summary>
        private void UpdateDisplay()
        {
            try
            {
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}

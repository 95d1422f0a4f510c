/*
 * Dialog that adds a field to a Table or edits an existing one, depending on whether the field id
 * is Guid.Empty. The type combo lists the registered field definition types, and the grid below
 * holds one label and one combo box per property of the current definition, each combo tagged with
 * its parameter id. Changing any property combo re-queries every combo's value list from the full
 * set of current selections, while changing the type rebuilds the grid from that type's default
 * definition. Save turns the selections back into a field definition through
 * FieldDefinitionRegistry and then either adds the field or records name, description and
 * definition updates on it.
 */
using System.Windows;
using System.Windows.Controls;
using CymeNex;
using System.Collections.Generic;
using CymeNex.Database;
using Support;
using System;
using CymeNex.Database.FieldDefinitions;

namespace IxbeFen
{
    public partial class TableFieldForm : Window
    {
        private Table _table;
        private Guid _fieldId;
        /// <summary>
        /// True while the constructor runs, so the SelectionChanged raised by setting the type
        /// combo does not replace the loaded field's properties with defaults.
        /// </summary>
        private bool _isLoading = true;

        /// <summary>
        /// Guid.Empty until a new field is saved; after Save it holds the added field's id, which
        /// TableFieldsForm uses to select it.
        /// </summary>
        public System.Guid FieldId
        {
            get
            {
                return _fieldId;
            }
        }

        public TableFieldForm(Table table) : this(table, System.Guid.Empty)
        {

        }

        public TableFieldForm(Table table, Guid fieldId)
        {
            InitializeComponent();

            this._table = table;
            this._fieldId = fieldId;

            if (fieldId != Guid.Empty)
            {
                var field = table.GetTableField(fieldId);
                this.Title = table.Name + " : " + field.Name + " - Field Properties";
                txtName.Text = field.NameOriginal;
                txtDescription.Text = field.Description;
                PopulateCboFieldTypes(field.FieldDefinition.FieldDefinitionTypeId);
                PopulateGridProperties(field.FieldDefinition);
            }
            else
            {
                this.Title = table.Name + " : New Field Properties";
                // New fields start with no type selected and an empty property grid, so Save
                // rejects them until a type is chosen.
                PopulateCboFieldTypes(Guid.Empty);
            }

            _isLoading = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //  Validation
                if (this.cboType.SelectedItem == null)
                {
                    throw new ReportDisabledException("Please select a field type.");
                }

                var FieldDefinitionTypeId = (System.Guid)cboType.SelectedValue;
                // Passes false as the last argument, where UpdatePropertyLookups passes true.
                var fieldDefinition = FieldDefinitionRegistry.Instance.CreateFromProperties(_table.ParentDatabase, FieldDefinitionTypeId,
                    CurrentFieldDefinitionProperties, false);

                if (_fieldId == Guid.Empty)
                {
                    var field = _table.AddField(fieldDefinition, txtName.Text, txtDescription.Text);
                    // Storing the new id lets the caller find the field; the else branch records
                    // updates on the existing field instead of replacing it.
                    _fieldId = field.Id;
                }
                else
                {
                    var field = _table.GetTableField(_fieldId);
                    field.AddNameUpdate(txtName.Text);
                    field.AddDescriptionUpdate(txtDescription.Text);
                    field.AddFieldDefinitionUpdate(fieldDefinition);
                }

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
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

        private void cboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_isLoading == true)
                {
                    return;
                }

                if (cboType.SelectedValue != null)
                {
                    var FieldDefinitionTypeId = (System.Guid)cboType.SelectedValue;
                    // Switching type discards the previous property selections, because the grid
                    // is rebuilt from the new type's default definition.
                    var ft = FieldDefinitionRegistry.Instance.CreateDefault(FieldDefinitionTypeId);
                    PopulateGridProperties(ft);

                }
                else
                {
                    // With no type selected only the guide text is cleared; the property rows stay
                    // as they were.
                    lblFieldType.Text = "";
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cboPropertyValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdatePropertyLookups();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void PopulateCboFieldTypes(System.Guid selectedFieldTypeId)
        {
            cboType.ItemsSource = FieldDefinitionRegistry.Instance.ListItems;
            // The items in ListItems are IdentifierListItems; Id holds a Guid for the casts
            // elsewhere.
            cboType.SelectedValuePath = nameof(IdentifierListItem.Id);
            cboType.DisplayMemberPath = nameof(IdentifierListItem.Name);
            if (selectedFieldTypeId != Guid.Empty)
            {
                // Setting SelectedValue raises cboType_SelectionChanged, which is why the
                // constructor keeps _isLoading true until this has run.
                cboType.SelectedValue = selectedFieldTypeId;
            }
        }

        private void PopulateGridProperties(FieldDefinition fieldDefinition)
        {
            lblFieldType.Text = fieldDefinition.Guide;

            // Clearing both rows and children first means repeated calls, such as on each type
            // change, do not stack old rows.
            gridProperties.RowDefinitions.Clear();
            gridProperties.Children.Clear();

            var properties = fieldDefinition.FieldDefinitionProperties;

            // Create the other rows
            int i = 0;
            foreach (var property in properties)
            {
                gridProperties.RowDefinitions.Add(new RowDefinition());

                // Create the label
                Label lbl = new Label();
                lbl.Content = property.Name;
                lbl.Margin = new Thickness(0, 6, 6, 0);
                // The label keeps the default column 0 and the combo goes to column 1; for
                // example, three properties give three rows and six children, with row i holding
                // property i.
                lbl.SetValue(Grid.RowProperty, i);
                lbl.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                // Create the combo box.
                ComboBox cbo = new ComboBox();
                // The parameter id in Tag is how CurrentFieldDefinitionProperties and
                // UpdatePropertyLookups map each combo back to its parameter.
                cbo.Tag = property.ParameterId;
                cbo.Margin = new Thickness(0, 6, 0, 0);
                cbo.SetValue(Grid.RowProperty, i);
                cbo.SetValue(Grid.ColumnProperty, 1);
                cbo.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                // The value list is built from the definition's own properties here, while
                // UpdatePropertyLookups later uses the user's current selections.
                cbo.ItemsSource = fieldDefinition.GetParameterValueList(_table, fieldDefinition.FieldDefinitionProperties,
                    property.ParameterId, property.ParameterValueId);
                cbo.SelectedValuePath = nameof(IdentifierListItem.Id);
                cbo.DisplayMemberPath = nameof(IdentifierListItem.Name);
                cbo.SelectedValue = property.ParameterValueId;
                // Attached after SelectedValue is set, so filling the combo does not call
                // UpdatePropertyLookups.
                cbo.SelectionChanged += cboPropertyValue_SelectionChanged;

                // Add the controls to the grid.
                gridProperties.Children.Add(lbl);
                gridProperties.Children.Add(cbo);

                i += 1;
            }
        }

        private void UpdatePropertyLookups()
        {
            var fieldDefinitionTypeId = (System.Guid)cboType.SelectedValue;
            var fieldDefinition = FieldDefinitionRegistry.Instance.CreateFromProperties(_table.ParentDatabase, fieldDefinitionTypeId,
                CurrentFieldDefinitionProperties, true);

            // List of parameters set by the user.
            var userProperties = CurrentFieldDefinitionProperties;

            // Iterate through the grid rows we have created.
            foreach (var child in gridProperties.Children)
            {
                if (child is ComboBox cbo)
                {
                    var parameterId = (Guid)cbo.Tag;

                    var selectedValueId = Guid.Empty;
                    if(cbo.SelectedValue != null)
                    {
                        selectedValueId = (Guid)cbo.SelectedValue;
                    }

                    // Detaching the handler stops the ItemsSource and SelectedValue changes below
                    // from re-entering UpdatePropertyLookups for every combo.
                    cbo.SelectionChanged -= cboPropertyValue_SelectionChanged;
                    var selectedValue = cbo.SelectedValue;
                    cbo.ItemsSource = fieldDefinition.GetParameterValueList(_table,
                        userProperties, parameterId, selectedValueId);
                    // The previous selection is put back on the new list; if the new list has no
                    // item with that id, the combo ends with no selection.
                    cbo.SelectedValue = selectedValue;
                    cbo.SelectionChanged += cboPropertyValue_SelectionChanged;
                }
            }
        }

        /// <summary>
        /// Snapshot of the grid selections, with one FieldDefinitionProperty per combo in child
        /// order and an empty name; the type test skips labels, and an unselected combo gives
        /// Guid.Empty as the value id.
        /// </summary>
        private IReadOnlyList<FieldDefinitionProperty> CurrentFieldDefinitionProperties
        {
            get
            {
                var properties = new List<FieldDefinitionProperty>();

                foreach (var child in gridProperties.Children)
                {
                    if (child is ComboBox cbo)
                    {
                        var parameterId = (Guid)cbo.Tag;

                        var selectedValueId = Guid.Empty;
                        if (cbo.SelectedValue != null)
                        {
                            selectedValueId = (Guid)cbo.SelectedValue;
                        }

                        properties.Add(new FieldDefinitionProperty("", parameterId, selectedValueId));
                    }
                }

                return properties;
            }
        }
    }
}

/*
 * Edits the default-value rule for one field, held in a registry keyed by field id that the caller
 * passes in and that is changed in place. The constructor looks up any existing rule, fills the
 * other-field combo, and builds an entry control preloaded with the rule's fixed text, bound to a
 * DataEntryField. Save either stores the entered value as a fixed default (removing the rule when
 * it is empty) or stores a rule that points at the chosen field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CymeNex.DataEntry;
using CymeNex.Database;
using IxbeFen.UserControls.DataEntry;
using Support;

namespace IxbeFen
{
    public partial class DefaultRuleForm : Window
    {
        private KeyedRegistry<DefaultValueSource> mRules;
        /// <summary>
        /// Bound to the generated control; Save reads both the entered value and the field id from
        /// it.
        /// </summary>
        private DataEntryField mField;

        public DefaultRuleForm(Field appliesToField, KeyedRegistry<DefaultValueSource> rules)
        {
            InitializeComponent();

            mRules = rules;

            this.Title = "Default Value: " + appliesToField.Name;

            // Work out the default source.
            DefaultValueSource dfForField = rules.Find(appliesToField.Id);

            cboOtherField.SelectedValuePath = "Id";
            cboOtherField.DisplayMemberPath = "Name";

            // Stays empty when there is no rule or the rule has no fixed text, so the control
            // starts blank.
            string valueAsString = "";

            if (dfForField == null)
            {
                cboOtherField.ItemsSource = DefaultValueSource.GetReferenceChoices(appliesToField, null);
            }
            else
            {
                // Set the value as the current value.
                if (dfForField.DefaultText != null)
                {
                    valueAsString = dfForField.DefaultText;
                }

                // Set the combo list.
                cboOtherField.ItemsSource = DefaultValueSource.GetReferenceChoices(appliesToField, dfForField.DefaultField);

                // Set if instance specific.
                if (dfForField.DefaultField != null)
                {
                    // Selection is by Id because SelectedValuePath is "Id"; the other-field option
                    // is checked only when the rule references a field.
                    cboOtherField.SelectedValue = dfForField.DefaultField.Id;
                    radOtherField.IsChecked = true;
                }
            }

            // Create the control.
            DataEntryControlGenerator gen = new DataEntryControlGenerator(this, panelValue, 1.0f, 0.0f);
            IDataEntryControl ctrl = DefaultValueSource.BuildFieldControl(appliesToField, gen, valueAsString);

            // Set the size:
            ctrl.SetSize(400);
            
            mField = new DataEntryField(appliesToField.ParentTable, appliesToField.Id);
            mField.Bind(ctrl);
        }
        
        private void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelpFormUserGuide("setting-default-values");
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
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

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (radAlways.IsChecked == true)
                {
                    // Get the value as a string.
                    string val = mField.ConvertDataEntryToStoredValue(true);

                    // An empty converted value removes the rule instead of registering an empty
                    // fixed default.
                    if (val == "")
                    { 
                        // Clear the value.
                        mRules.Unregister(mField.FieldId);
                    }
                    else
                    {
                        // Set the value
                        mRules.Register(mField.FieldId, new DefaultValueSource(val));
                    }
                }
                else
                {
                    // Get the value.
                    Field classificationField = null;

                    // With nothing selected, classificationField stays null and a rule holding a
                    // null field is still registered.
                    if (cboOtherField.SelectedValue != null)
                    {
                        // The cast to Guid depends on SelectedValuePath being "Id".
                        classificationField = mField.Field.ParentTable.GetTableField((Guid)cboOtherField.SelectedValue);
                    }

                    // Set the value
                    mRules.Register(mField.FieldId, new DefaultValueSource(classificationField));
                }

                // Reached only after the registry update succeeds; if it throws, the dialog stays
                // open.
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}

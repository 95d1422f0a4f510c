/*
 * A WPF user control that holds, as text, the id of a row in another table, with a button that
 * opens a record search dialog to pick that row. The generator builds it and sizes it. BindField
 * then attaches the field, which supplies the referenced table and validates and formats the text.
 * Text colour shows validity: red after a failed check at bind time or on focus loss, and reset to
 * normal on every edit. Its availability node wraps the parent container, so enabling, disabling
 * or hiding it acts on the label and the box together.
 */
namespace IxbeFen.UserControls.DataEntry
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using CymeNex.Database;
    using CymeNex.Database.FieldDefinitions;
    using CymeNex.DataEntry;
    using System.Windows.Media;
    using System.Collections.Generic;
    using Support;

    /// <summary>
    /// Interaction logic for DataEntryReferenceTextBox.xaml
    /// </summary>
    public partial class DataEntryReferenceTextBox : UserControl, IControlDataEntry, IDataEntryControl
    {
        private Window owner;

        private UIElementAvailability availability;

        private DataEntryControlGenerator generator;

        private DataEntryField_BASE field;

        public DataEntryReferenceTextBox(Window owningWindow, DataEntryControlGenerator generator, StackPanel parentPanel, double height)
        {
            InitializeComponent();
            this.owner = owningWindow;
            this.generator = generator;

            // If we are not in a parent panel, the height attribute will be set, otherwise it is defaulted to 24 (set in the xaml)
            this.txt.Height = height;
            // The search button is made square, with the same height as the text box.
            this.txt.VerticalContentAlignment = VerticalAlignment.Center;
            this.buttonSearchForRecord.Width = height;
            this.buttonSearchForRecord.Height = height;
            this.buttonSearchForRecord.VerticalContentAlignment = VerticalAlignment.Center;

            // Availability acts on the parent StackPanel, so a state change applies to the label
            // and the control as one unit.
            this.availability = new UIElementAvailability(new List<UIElement>() { parentPanel });
        }

        /// <summary>
        /// Reads through the bound field, so BindField must have been called before the search
        /// button is used.
        /// </summary>
        private Table referencedTable
        {
            get
            {
                return this.referenceField.ReferencedTable;
            }
        }

        /// <summary>
        /// The setter is write-only; the current text is read back through Value.
        /// </summary>
        public string Text
        {
            set
            {
                this.txt.Text = value;
            }
        }

        public System.Windows.TextAlignment TextAlignment
        {
            set
            {
                this.txt.TextAlignment = value;
            }
        }

        public TextWrapping TextWrapping
        {
            set
            {
                this.txt.TextWrapping = value;
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            set
            {
                // We need the base class and our textbox persuaded
                base.VerticalAlignment = value;
                // The setter updates both the user control itself and the inner text box, while
                // the getter reports only the inner text box.
                this.txt.VerticalAlignment = value;
            }

            get
            {
                return this.txt.VerticalAlignment;
            }
        }

        public bool AcceptsReturn
        {
            set
            {
                this.txt.AcceptsReturn = value;
            }
        }

        private FieldDefinition_Reference referenceField
        {
            get
            {
                // The cast throws InvalidCastException if the bound field's definition is not a
                // reference definition.
                return (FieldDefinition_Reference)this.field.Field.FieldDefinition;
            }
        }

        public void BindField(DataEntryField_BASE f)
        {
            this.field = f;
            // Colours the initial text at bind time: normal text colour if the field accepts the
            // current entry, red if it does not.
            if (this.field.IsDataEntryValueValid())
            {
                this.txt.Foreground = SystemColors.WindowTextBrush;
            }
            else
            {
                this.txt.Foreground = Brushes.Red;
            }
        }

        public void SetSize(uint size)
        {
            this.Width = this.generator.ControlSize(size);
        }

        /// <summary>
        /// Any edit clears the red error colour. Validity is only checked again when focus leaves
        /// the box.
        /// </summary>
        private void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                this.txt.Foreground = SystemColors.WindowTextBrush;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        public object Value
        {
            get
            {
                return this.txt.Text;
            }
        }

        public AvailabilityNode ControlAvailability
        {
            get
            {
                return this.availability;
            }
        }

        public void SetFocus()
        {
            this.txt.Focus();
        }

        /// <summary>
        /// On focus loss a valid entry is reformatted by the field and shown in the normal colour,
        /// while an invalid one turns red. The field is told about the change in both cases.
        /// </summary>
        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.field.IsDataEntryValueValid())
                {
                    this.txt.Text = this.field.FormatDataEntryValue(this.txt.Text);
                    this.txt.Foreground = SystemColors.WindowTextBrush;
                }
                else
                {
                    this.txt.Foreground = Brushes.Red;
                }

                this.field.ValueChanged();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Highlighting is one-way: passing false leaves the colours as they are.
        /// </summary>
        public void SetPreviewMode(bool highlighted)
        {
            if (highlighted)
            {
                this.txt.Background = Brushes.Yellow;
                this.txt.Foreground = Brushes.Black;
            }
        }

        private void buttonSearchForRecord_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Guid currentId = Guid.Empty;
                // When the text is not a GUID, TryParse leaves currentId as Guid.Empty, so the
                // search form opens with no current record.
                Guid.TryParse(this.txt.Text, out currentId);
                RecordSearchForm rsf = new RecordSearchForm(this.referencedTable, currentId);
                rsf.Owner = this.owner;
                bool? result = rsf.ShowDialog();
                // ShowDialog returns true only when a row was chosen. On cancel or close the text
                // stays unchanged.
                if (result == true)
                {
                    Row row = rsf.SelectedRow;
                    // Concatenating with an empty string turns the row id into its text form.
                    this.txt.Text = "" + row.Id;
                }                
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}

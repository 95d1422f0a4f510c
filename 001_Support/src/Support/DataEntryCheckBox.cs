/*
 * A check box data-entry control that reports its checked state to a bound field each time it is
 * checked or unchecked. The generator sets its caption and initial state before BindField runs, so
 * that initial state raises no notification. Availability acts on the parent StackPanel that holds
 * the spacer label and the check box.
 */
namespace Support
{
    using global::IxbeFen.UserControls.DataEntry;
    using CymeNex.Database;
    using CymeNex.DataEntry;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    class DataEntryCheckBox : CheckBox, IControlDataEntry, IDataEntryControl
    {
        private DataEntryControlGenerator generator;

        private UIElementAvailability availability;

        private DataEntryField_BASE field;

        public DataEntryCheckBox(DataEntryControlGenerator dataEntryControlGenerator, StackPanel parentPanel)
        {
                this.generator = dataEntryControlGenerator;
                this.availability = new UIElementAvailability(new List<UIElement>() { parentPanel });
        }

        public void BindField(DataEntryField_BASE f)
        {
            field = f;
        }

        public void SetSize(uint size)
        {
            // Width comes from the generator's unit arithmetic, so the control lines up with the
            // other controls in the row.
            this.Width = this.generator.ControlSize(size);
        }

        public object Value
        {
            get
            {
                // IsChecked is a nullable bool, so the value is boxed and is null in the
                // indeterminate state.
                return this.IsChecked;
            }
        }

        public void SetPreviewMode(bool highlighted)
        {
            // A string caption is replaced by a highlighted TextBlock. After that the content is
            // no longer a string, so later calls change nothing.
            if (highlighted && this.Content is string)
            {
                TextBlock newContent = new TextBlock();
                newContent.Text = (string)this.Content;
                newContent.Background = Brushes.Yellow;
                newContent.Foreground = Brushes.Black;
                this.Content = newContent;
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
            this.Focus();
        }

        /// <summary>
        /// Only the checked and unchecked transitions call NotifyValueChanged. Each one runs the
        /// base handler first.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            NotifyValueChanged();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            NotifyValueChanged();
        }

        private void NotifyValueChanged()
        {
            // There is no field before BindField, so state changes made during construction report
            // nothing.
            if (this.field != null)
            {
                this.field.ValueChanged();
            }
        }
    }
}

/*
 * Builds labelled WPF data-entry controls and lays them out row by row inside a parent panel. Most
 * Create methods get a label from BuildLabel, stack it above the input control in a StackPanel,
 * and pass that pair to RegisterFormPart. RegisterFormPart adds the pair to the current WrapPanel
 * row, and puts the row into the parent panel the first time it is used. StartNewLine begins a
 * fresh row, while memo text fields skip the rows and go straight into the parent panel. Each
 * created control keeps a reference back to the generator so it can size itself through
 * ControlSize.
 */
namespace IxbeFen.UserControls.DataEntry
{
    using Support;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using CymeNex.Database;
    using CymeNex.DataEntry;

    /// <summary>
    /// This mutable class is used within one context of a generation of a dialog.
    /// It generates label/textbox pairs within a grid - typically the available area in a window, or a tab.
    /// </summary>
    public class DataEntryControlGenerator : IControlContainer
    {
        /// <summary>
        /// Width in pixels of one size unit, used by ControlSize.
        /// </summary>
        private double unitWidth;

        /// <summary>
        /// Horizontal gap between neighbouring controls. It is used both inside ControlSize and as
        /// the right margin of each control's container.
        /// </summary>
        private double gapWidth;

        /// <summary>
        /// The top padding of 12 leaves space above each label. Every label that has text gets this
        /// same padding, so neighbouring controls line up.
        /// </summary>
        private readonly Thickness labelPadding = new Thickness(3, 12, 0, 2);

        public const double LeftMargin = 10.0;

        public const double ControlHeight = 24;

        /// <summary>
        /// Passed to reference controls so that the dialogs they open have this window as owner.
        /// </summary>
        private Window owner;

        /// <summary>
        /// The locationToUpdatePanel is the panel where the new controls will be placed
        /// </summary>
        private Panel locationToUpdatePanel;

        /// <summary>
        /// The WrapPanel row that receives newly registered controls. It stays null until
        /// StartNewLine or the first RegisterFormPart call, and it is only added to the parent
        /// panel when a control is registered into it.
        /// </summary>
        private WrapPanel currentLine;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataEntryControlGenerator" /> class.
        /// </summary>
        /// <param name="owningWindow">The window that owns the generated controls.</param>
        /// <param name="parentPanel">The panel where the new controls will be placed.</param>
        /// <param name="controlSizeUnitWidth">The width of one control size unit.</param>
        /// <param name="gapBetweenControls">The gap between neighbouring controls.</param>
        public DataEntryControlGenerator(Window owningWindow, Panel parentPanel, double controlSizeUnitWidth, double gapBetweenControls)
        {
            this.owner = owningWindow;
            this.locationToUpdatePanel = parentPanel;
            this.unitWidth = controlSizeUnitWidth;
            this.gapWidth = gapBetweenControls;
        }

        /// <summary>
        /// Calculate how many pixels wide a control should be given a certain number of size units.
        /// </summary>
        /// <param name="sizeUnits"> A number in the range 1-5 indicating how many size units wide the control is.  One control size unit is a standard data entry control, typically 100 pixels wide</param>
        /// <returns>A size in pixels</returns>
        public double ControlSize(uint sizeUnits)
        {
            // Each unit adds one unitWidth, and each boundary between units adds one gap, so a
            // wide control lines up with a row of narrower ones. Example: unitWidth 100, gap 10
            // and 3 units give 300 + 20 = 320.
            return this.unitWidth * sizeUnits + (this.gapWidth * (sizeUnits - 1));
        }

        /// <summary>
        /// Creates the banner.
        /// </summary>
        /// <param name="text">The text of the banner.</param>
        public void CreateBanner(string text)
        {
            // A wrapping TextBlock as the label content lets long banner text flow onto several
            // lines.
            var tb = new TextBlock();
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Text = text;

            var banner = new Label();
            banner.Background = SystemColors.InfoBrush;
            banner.Foreground = SystemColors.InfoTextBrush;
            banner.BorderBrush = SystemColors.ControlDarkBrush;
            banner.BorderThickness = new Thickness(1);
            banner.Padding = new Thickness(12);
            banner.Margin = new Thickness(0,6,0,12);
            banner.Content = tb;           

            // The banner joins the current row, next to any controls already in it. Starting a new
            // line right after it makes the following controls begin on a fresh row.
            this.RegisterFormPart(banner);
            this.StartNewLine();
        }

        /// <summary>
        /// Creates the text box.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The initial text.</param>
        public IControlDataEntry CreateTextControl(string name, string value, CymeNex.Database.TextAlignment alignment, bool isMemoField, bool isMandatory, bool isHyperlink)
        {
            // The label is built first because both branches need it: it sits above the box in a
            // single-line field and goes directly into the panel for a memo.
            var label = this.BuildLabel(name, isMandatory);
            // A memo field bypasses the row layout. Its label and text box are added straight to
            // the parent panel and stretch to fill the width. Controls registered afterwards still
            // go into the current row, and if that row is already in the panel it sits above the
            // memo.
            if (isMemoField)
            {
                // In the memo branch the label, not a container, is passed as the constructor's
                // panel argument. The single-line branch passes the StackPanel instead.
                var text = new DataEntryTextBox(this, isHyperlink, label, ControlHeight);
                text.TextAlignment = IxbeFen.Utility.AlignmentConverter.ConvertTextAlignment(alignment);
                text.Text = value;
                label.Margin = new Thickness(LeftMargin, 0, LeftMargin, 0);                

                locationToUpdatePanel.Children.Add(label);

                // In a DockPanel each added child is docked to the top, so label and memo stack
                // downward in the order they are added.
                if (locationToUpdatePanel is DockPanel) { DockPanel.SetDock(label, Dock.Top); }
                text.HorizontalAlignment = HorizontalAlignment.Stretch;
                text.VerticalAlignment = VerticalAlignment.Stretch;
                text.TextWrapping = TextWrapping.Wrap;
                text.AcceptsReturn = true;
                text.Margin = new Thickness(LeftMargin, 0, LeftMargin, 0);

                if (locationToUpdatePanel is DockPanel) { DockPanel.SetDock(text, Dock.Top); }

                locationToUpdatePanel.Children.Add(text);
                return text;
            }
            else
            {
                // A single-line field is a vertical StackPanel with the label above the box. The
                // right margin of gapWidth spaces it from the next control in the row.
                var container = new StackPanel();
                container.Margin = new Thickness(0, 0, this.gapWidth, 0);
                container.Children.Add(label);

                var text = new DataEntryTextBox(this, isHyperlink, container, ControlHeight);

                text.TextAlignment = IxbeFen.Utility.AlignmentConverter.ConvertTextAlignment(alignment);
                text.Text = value;
                text.HorizontalAlignment = HorizontalAlignment.Left;
                // A fixed height keeps every single-line control at the same ControlHeight as the
                // other control types.
                text.Height = ControlHeight;
                container.Children.Add(text);

                this.RegisterFormPart(container);
                return text;
            }            
        }

        /// <summary>
        /// Same layout as a single-line text field, but it uses the drop-down text box and sets no
        /// text alignment.
        /// </summary>
        public IControlDataEntry CreateTextDropDownControl(string name, string value, bool isMandatory, bool isHyperlink)
        {
            Label label = this.BuildLabel(name, isMandatory);

            StackPanel container = new StackPanel();
            container.Margin = new Thickness(0, 0, this.gapWidth, 0);
            container.Children.Add(label);

            var text = new DataEntryTextBoxDropDown(this, isHyperlink, container, ControlHeight);

            text.Text = value;
            text.HorizontalAlignment = HorizontalAlignment.Left;            
            text.Height = ControlHeight;
            container.Children.Add(text);

            this.RegisterFormPart(container);
           
            return text;
        }

        public IControlDataEntry CreateCheckBoxControl(string name, bool value)
        {
            var content = new StackPanel();
            content.Margin = new Thickness(0, 0, this.gapWidth, 0);

            // An empty-string label is not null, so it still gets the standard padding, unless
            // SuppressLabels is set. This blank label gives the check box the same vertical offset
            // as labelled controls in the same row, while the visible caption goes into the check
            // box itself.
            var label = this.BuildLabel(string.Empty, false);
            content.Children.Add(label);

            // Needed for vertical center alignment of check box
            DockPanel dockPanel = new DockPanel();
            // Setting the DockPanel height to ControlHeight makes the check box centre inside a
            // 24-pixel band, like the text boxes beside it.
            dockPanel.Height = ControlHeight;

            var check = new DataEntryCheckBox(this, content);
            check.HorizontalAlignment = HorizontalAlignment.Left;
            check.VerticalAlignment = VerticalAlignment.Center;
            check.Content = name;
            // IsChecked is set before any field is bound, so the check box's change notification
            // finds no field to tell.
            check.IsChecked = value;

            dockPanel.Children.Add(check);
            content.Children.Add(dockPanel);

            this.RegisterFormPart(content);
            return check;
        }

        public IControlDataEntry CreateDateControl(string name, string value, bool isMandatory)
        {
            var label = this.BuildLabel(name, isMandatory);
            var container = new StackPanel();
            container.Margin = new Thickness(0, 0, this.gapWidth, 0);
            container.Children.Add(label);

            var date = new DataEntryDatePicker(this, container);
            date.Text = value;
            // The short date format is shown; the initial value is assigned as text.
            date.SelectedDateFormat = DatePickerFormat.Short;
            date.HorizontalAlignment = HorizontalAlignment.Left;
            date.VerticalContentAlignment = VerticalAlignment.Center;
            date.Height = ControlHeight;
            container.Children.Add(date);

            this.RegisterFormPart(container);

            return date;
        }

        public IControlDataEntry CreateDateTimeControl(string name, string value, bool isMandatory)
        {
            // A date-time value is edited as a centred, single-line, non-hyperlink text box, not
            // as a date picker.
            var text = this.CreateTextControl(name, value, CymeNex.Database.TextAlignment.Center, false, isMandatory, false);            

            return text;
        }

        /// <summary>
        /// This only creates a new empty row. The row is added to the panel when the first control
        /// is registered into it, so calling this twice in a row leaves no empty row behind.
        /// </summary>
        public void StartNewLine()
        {
            this.currentLine = new WrapPanel();
            this.currentLine.Orientation = Orientation.Horizontal;
            this.currentLine.Margin = new Thickness(LeftMargin, 0, 0, 0);
        }

        public IControlDataEntry CreateReferenceListControl(string name, string storedValue, IEnumerable<ValueListItem> list, bool isMandatory)
        {
            var container = new StackPanel();
            container.Margin = new Thickness(0, 0, this.gapWidth, 0);
            Label label = this.BuildLabel(name, isMandatory);
            container.Children.Add(label);
            if (isMandatory) label.FontWeight = FontWeights.Bold;

            // The drop-down gets the owner window and ControlHeight. InitialiseList then fills it
            // from the list and selects the entry matching storedValue.
            var list2 = new DataEntryReferenceDropDown(this.owner, this, container, ControlHeight);
            list2.Height = ControlHeight;
            list2.InitialiseList(list, storedValue);
            container.Children.Add(list2);

            this.RegisterFormPart(container);
            return list2;
        }

        public IControlDataEntry CreateReferenceTextControl(string name, string value, bool isMandatory)
        {
            var label = this.BuildLabel(name, isMandatory);
            var container = new StackPanel();
            container.Margin = new Thickness(0, 0, this.gapWidth, 0);
            container.Children.Add(label);

            var text = new DataEntryReferenceTextBox(this.owner, this, container, ControlHeight);
            text.Text = value;
            text.HorizontalAlignment = HorizontalAlignment.Left;           
            text.Height = ControlHeight;          
            container.Children.Add(text);

            this.RegisterFormPart(container);
            return text;
        }

        /// <summary>
        /// Mirrors CreateTextControl with a read-only box. No value is assigned here and nothing is
        /// bold, because the label is always built as non-mandatory.
        /// </summary>
        public ITextControl CreateReadOnlyTextControl(string name, CymeNex.Database.TextAlignment alignment, bool isMemoField, bool isHyperlink)
        {
            var label = this.BuildLabel(name, false);            
            if (isMemoField)
            {
                var text = new DataEntryTextBoxReadOnly(this, isHyperlink, label, ControlHeight);
                text.TextAlignment = IxbeFen.Utility.AlignmentConverter.ConvertTextAlignment(alignment);

                label.Margin = new Thickness(10, 0, 10, 0);

                locationToUpdatePanel.Children.Add(label);

                if (locationToUpdatePanel is DockPanel) { DockPanel.SetDock(label, Dock.Top); }
                text.HorizontalAlignment = HorizontalAlignment.Stretch;
                text.VerticalAlignment = VerticalAlignment.Stretch;
                text.TextWrapping = TextWrapping.Wrap;

                text.Margin = new Thickness(LeftMargin, 0, LeftMargin, 0);

                if (locationToUpdatePanel is DockPanel) { DockPanel.SetDock(text, Dock.Top); }

                locationToUpdatePanel.Children.Add(text);
                return text;
            }
            else
            {
                // Same single-line layout as CreateTextControl: the label sits above the box in a
                // StackPanel that has a right gap.
                var container = new StackPanel();
                container.Margin = new Thickness(0, 0, this.gapWidth, 0);
                container.Children.Add(label);

                var text = new DataEntryTextBoxReadOnly(this, isHyperlink, container, ControlHeight);                

                text.TextAlignment = IxbeFen.Utility.AlignmentConverter.ConvertTextAlignment(alignment);
                text.HorizontalAlignment = HorizontalAlignment.Left;
                text.Height = ControlHeight;                
                container.Children.Add(text);

                this.RegisterFormPart(container);
                return text;
            }                     
        }

        /// <summary>
        /// Here the inner StackPanel gets no margin and the drop-down gets no explicit height. The
        /// gap margin goes on the radio-button panel, which wraps the container and is the element
        /// registered into the row and returned.
        /// </summary>
        public IControlDataEntry CreateReferenceListControlWithRadioButtons(string name, string storedValue, IEnumerable<ValueListItem> list, bool isMandatory, string radioButtonHideList, string radioButtonShowList, bool forceShowList)
        {
            var container = new StackPanel();
            Label label = this.BuildLabel(name, isMandatory);
            container.Children.Add(label);
            if (isMandatory) label.FontWeight = FontWeights.Bold;

            var list2 = new DataEntryReferenceDropDown(this.owner, this, container, ControlHeight);
            list2.InitialiseList(list, storedValue);
            container.Children.Add(list2);

            var radioPanel = new DataEntryReferenceDropDownWithRadioButtons(this, container, label, list2, radioButtonHideList, radioButtonShowList, forceShowList);
            radioPanel.Margin = new Thickness(0, 0, this.gapWidth, 0);

            this.RegisterFormPart(radioPanel);
            return radioPanel;
        }

        /// <summary>
        /// Inserts a blank area that is the size of a data entry control.
        /// </summary>
        /// <param name="name">Name of the control slot.</param>
        /// <param name="sizeUnits">Size of the control slot, 1 to 5.</param>
        public void AddPlaceholder(string name, uint sizeUnits)
        {
            // The label keeps the slot's caption, so the placeholder stays aligned with labelled
            // neighbours.
            var label = this.BuildLabel(name, false);
            var container = new StackPanel();
            container.Margin = new Thickness(0, 0, this.gapWidth, 0);
            container.Children.Add(label);

            // An empty Label of ControlHeight and ControlSize(sizeUnits) width reserves exactly
            // the space a real control of that size would take.
            var control = new Label();
            control.Height = ControlHeight;
            control.Width = this.ControlSize(sizeUnits);
            container.Children.Add(control);

            this.RegisterFormPart(container);
        }

        /// <summary>
        /// Registers a WPF container for positioning on the main window and causing resizes as appropriate.
        /// </summary>
        /// <param name="element">Element to register.</param>
        private void RegisterFormPart(FrameworkElement element)
        {
            // Registering before any StartNewLine call creates the first row on demand.
            if (this.currentLine == null)
            {
                this.StartNewLine();
            }
            // The Contains check adds each row to the parent panel only once. Without it, every
            // control registered into the same row would add that row again.
            if (!((this.locationToUpdatePanel.Children.Contains(this.currentLine))))
            {
                this.locationToUpdatePanel.Children.Add(this.currentLine);

                // If this panel is docked, dock the field panel
                if (locationToUpdatePanel is DockPanel) { DockPanel.SetDock(currentLine, Dock.Top); }
            }


            // The WrapPanel places elements left to right and wraps them onto a new visual line
            // when the row runs out of width.
            this.currentLine.Children.Add(element);
        }

        /// <summary>
        /// BuildLabel reads this flag, so it only affects labels built after it is set.
        /// </summary>
        public bool SuppressLabels { get; set; }

        /// <summary>
        /// Creates a label element for export to a panel.
        /// </summary>
        /// <param name="name">Text of the label.</param>
        /// <param name="isMandatory">If true, use a bold font for the label</param>
        /// <returns>The label to place in the panel</returns>
        private Label BuildLabel(string name, bool isMandatory)
        {            
            var label = new Label();
            // A null name or suppressed labels produce an empty label with zero padding and
            // margin. The label is still added, but it takes almost no height.
            if (name != null && SuppressLabels == false)
            {
                label.Content = name;
                label.Padding = labelPadding;                          
            }
            else
            {
                label.Padding = new Thickness(0);
                label.Margin = new Thickness(0);
            }            

            // Bold marks a mandatory field, and is applied even when the label text is suppressed.
            if (isMandatory)
            {
                label.FontWeight = FontWeights.Bold;
            }
            return label;
        }
    }
}

/*
 * A text box that a data entry control generator places on a form, bound to one data entry field
 * whose validity it shows by text colour. BindField colours the text at once, typing restores the
 * normal colour, and leaving the box checks the field again, reformats valid text and reports the
 * change through ValueChanged. An optional button passes the current text to the browser helper.
 * The availability node groups the control with its label or its panel so they are enabled
 * together. Either constructor must run before BindField, since parent is set there and field is
 * only set by BindField.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using CymeNex.DataEntry;
using IxbeFen.Utility;
using Support;

namespace IxbeFen.UserControls.DataEntry
{
    /// <summary>
    /// Interaction logic for DataEntryTextBox.xaml
    /// </summary>
    public partial class DataEntryTextBox : UserControl, IControlDataEntry, IDataEntryControl
    {
        /// <summary>
        /// Groups the elements whose availability follows this control; which elements these are
        /// depends on the constructor used.
        /// </summary>
        private UIElementAvailability ca;
        private DataEntryControlGenerator parent;
        private DataEntryField_BASE field;

        /// <summary>
        /// Used beside a label: the label joins this control in the availability group, and
        /// buttonOpenLinkSize sizes only the link button, leaving the text box height to the
        /// layout.
        /// </summary>
        public DataEntryTextBox(DataEntryControlGenerator generator, bool hyperlink, Label associatedLabel, double buttonOpenLinkSize) {
            constructorStrip(generator, hyperlink, buttonOpenLinkSize);
            ca = new UIElementAvailability(new List<UIElement>() {
                                                                       this, associatedLabel });
        }


        /// <summary>
        /// Used inside a panel: height sizes both the text box and the square link button, and only
        /// the panel goes into the availability group.
        /// </summary>
        public DataEntryTextBox(DataEntryControlGenerator generator, bool hyperlink, StackPanel parentPanel, double height) {
            constructorStrip(generator, hyperlink, height);
            txt.Height = height;
            txt.VerticalContentAlignment = VerticalAlignment.Center;

            ca = new UIElementAvailability(new List<UIElement>() { parentPanel });
        }


        /// <summary>
        /// InitializeComponent has to come first because txt and buttonOpenLink only exist after it
        /// runs.
        /// </summary>
        private void constructorStrip(DataEntryControlGenerator parent, bool hyperlink, double height) {
            this.InitializeComponent();
            this.parent = parent;
            // Width and height get the same value, so the button is square; a height of 24 gives a
            // 24 by 24 button.
            buttonOpenLink.Width = buttonOpenLink.Height = height;
            buttonOpenLink.VerticalContentAlignment = VerticalAlignment.Center;

            if (!hyperlink)
                buttonOpenLink.Visibility = System.Windows.Visibility.Collapsed;
        }


        public string Text {
            set { txt.Text = value; }
        }


        public System.Windows.TextAlignment TextAlignment {
            set { txt.TextAlignment = value; }
        }


        public TextWrapping TextWrapping {
            set { txt.TextWrapping = value; }
        }


        /// <summary>
        /// Hides the inherited property so that setting it aligns both the user control and the
        /// inner text box; reading returns the inner text box's value.
        /// </summary>
        new public VerticalAlignment VerticalAlignment {
            get { return txt.VerticalAlignment; }
            set {
                base.VerticalAlignment = value;
                txt.VerticalAlignment = value;
            }
        }


        public bool AcceptsReturn {
            set { txt.AcceptsReturn = value; }
        }


        #region IControlDataEntry Members


        public void BindField(DataEntryField_BASE f) {
            field = f;

            if (field.IsDataEntryValueValid())
                txt.Foreground = SystemColors.WindowTextBrush;
            else
                txt.Foreground = Brushes.Red;
        }


        public void SetSize(uint size) {
            this.Width = parent.ControlSize(size);
        }


        /// <summary>
        /// Any edit clears the red error colour until the next loss of focus checks the field
        /// again.
        /// </summary>
        private void txt_TextChanged(object sender, TextChangedEventArgs e) {
            try {
                txt.Foreground = SystemColors.WindowTextBrush;

            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }


        /// <summary>
        /// The field is told of the change whether or not its value is valid; only valid text is
        /// rewritten by FormatDataEntryValue.
        /// </summary>
        private void txt_LostFocus(object sender, RoutedEventArgs e) {
            try {
                if (field.IsDataEntryValueValid()) {
                    txt.Text = field.FormatDataEntryValue(txt.Text);
                    txt.Foreground = SystemColors.WindowTextBrush;

                } else {
                    txt.Foreground = Brushes.Red;
                }

                field.ValueChanged();

            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }


        private void buttonOpenLink_Click(object sender, RoutedEventArgs e) {
            try {
                HyperlinkUtility.OpenHyperlinkInBrowser(txt.Text);

            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }


        /// <summary>
        /// Returns the text as shown, which is the formatted text once focus has left a valid
        /// entry.
        /// </summary>
        public object Value {
            get { return txt.Text; }
        }


        public AvailabilityNode ControlAvailability {
            get { return ca; }
        }


        public void SetFocus() {
            txt.Focus();
        }

        #endregion


        #region IControlPreview Members

        /// <summary>
        /// Passing false changes nothing, so any colours set earlier stay.
        /// </summary>
        public void SetPreviewMode(bool highlighted) {
            if (highlighted) {
                txt.Background = Brushes.Yellow;
                txt.Foreground = Brushes.Black;
            }
        }

        #endregion
    }
}

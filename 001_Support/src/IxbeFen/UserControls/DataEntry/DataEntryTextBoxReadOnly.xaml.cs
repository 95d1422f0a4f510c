/*
 * A read-only counterpart of the data entry text box that shows text set from outside and never
 * validates, formats or reports changes. Its constructors, square link button and availability
 * grouping match the editable box, and the link button opens whatever text is currently shown.
 * BindField only stores the field.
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
    /// Interaction logic for DataEntryTextBoxReadOnly.xaml
    /// </summary>
    public partial class DataEntryTextBoxReadOnly : UserControl, ITextControl, IDataEntryControl
    {
        private DataEntryControlGenerator parent;
        private DataEntryField_BASE field;
        private UIElementAvailability ca;


        public DataEntryTextBoxReadOnly(DataEntryControlGenerator generator, bool hyperlink, Label associatedLabel, double buttonOpenLinkSize) {
            constructorStrip(generator, hyperlink, buttonOpenLinkSize);
            ca = new UIElementAvailability(new List<UIElement>() {
                                                                        this, associatedLabel });
        }


        /// <summary>
        /// In panel layout, height sizes both the text box and the link button, and only the panel
        /// joins the availability group.
        /// </summary>
        public DataEntryTextBoxReadOnly(DataEntryControlGenerator generator, bool hyperlink, StackPanel parentPanel, double height) {
            constructorStrip(generator, hyperlink, height);
            txt.Height = height;
            txt.VerticalContentAlignment = VerticalAlignment.Center;
            ca = new UIElementAvailability(new List<UIElement>() { parentPanel });
        }


        /// <summary>
        /// InitializeComponent must run first, because txt and buttonOpenLink are created by it.
        /// </summary>
        private void constructorStrip(DataEntryControlGenerator parent, bool hyperlink, double height) {
            this.InitializeComponent();
            this.parent = parent;
            buttonOpenLink.Width = buttonOpenLink.Height = height;
            buttonOpenLink.VerticalContentAlignment = VerticalAlignment.Center;

            if (!hyperlink)
                buttonOpenLink.Visibility = System.Windows.Visibility.Collapsed;
        }


        public System.Windows.TextAlignment TextAlignment {
            set { txt.TextAlignment = value; }
        }


        public TextWrapping TextWrapping {
            set { txt.TextWrapping = value; }
        }


        /// <summary>
        /// Setting aligns both the user control and the inner text box; reading returns the inner
        /// text box's value.
        /// </summary>
        new public VerticalAlignment VerticalAlignment {
            get { return txt.VerticalAlignment; }
            set {
                base.VerticalAlignment = value;
                txt.VerticalAlignment = value;
            }
        }


        #region IControlDataEntry Members

        public void BindField(DataEntryField_BASE f) {
            field = f;
        }


        public void SetSize(uint size) {
            this.Width = parent.ControlSize(size);
        }
        #endregion


        #region IControlPreview Members

        /// <summary>
        /// Unlike the editable box, the highlight colours go on the user control itself rather than
        /// on txt; passing false changes nothing.
        /// </summary>
        public void SetPreviewMode(bool highlighted) {
            if (highlighted) {
                this.Background = Brushes.Yellow;
                this.Foreground = Brushes.Black;
            }
        }

        #endregion



        #region IControlDataEntry Members

        public AvailabilityNode ControlAvailability {
            get { return ca; }
        }


        /// <summary>
        /// Focus goes to the user control, not to the inner text box.
        /// </summary>
        public void SetFocus() {
            this.Focus();
        }

        public string Text {
            set { txt.Text = value; }
        }

        /// <summary>
        /// Errors raised while opening the link go to the shared error handler instead of escaping
        /// the click handler.
        /// </summary>
        private void buttonOpenLink_Click(object sender, RoutedEventArgs e) {
            try {
                HyperlinkUtility.OpenHyperlinkInBrowser(txt.Text);

            } catch (Exception ex) {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        #endregion


    }
}

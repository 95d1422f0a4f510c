/*
 * Shows one configurable colour as a button swatch and lets the user change it in a popup offering
 * three choices: the Windows default (stored as a null colour), the application's built-in
 * default, or a custom colour from red, green and blue sliders. The control's Tag must hold the
 * ColourId it edits, and Initialise must run before the button is used so the swatch and stored
 * colour match the options. Clicking the button loads the popup from the stored colour. OK writes
 * the chosen colour back and raises the bubbling Changed event, while Cancel leaves it untouched.
 * A shared suppression flag lets handlers move the sliders in code without the slider handler
 * switching the choice to Custom.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using CymeNex.ApplicationSettings;
using IxbeFen.Utility;
using Support;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for ColourOptionsButton.xaml
    /// </summary>
    public partial class ColourOptionsButton : UserControl
    {
        public event RoutedEventHandler Changed
        {
            add { this.AddHandler(ColourOptionsButton.ChangedEvent, value); }
            remove { this.RemoveHandler(ColourOptionsButton.ChangedEvent, value); }
        }
        /// <summary>
        /// Registered with bubble routing, so a parent element can handle Changed from any of
        /// several of these buttons in one place.
        /// </summary>
        public static readonly RoutedEvent ChangedEvent = EventManager.RegisterRoutedEvent("Changed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColourOptionsButton));
        private const string DoubleDisplayFormat = "0.00";
        /// <summary>
        /// Null stands for the Windows default choice, both when the popup opens and after OK.
        /// </summary>
        private CymeNex.ApplicationSettings.Colour _colour = null;
        /// <summary>
        /// True while a handler sets slider values in code, so slider_ValueChanged does not treat
        /// those moves as a user picking a custom colour.
        /// </summary>
        private bool _suppressEvents = false;

        /// <summary>
        /// The cast throws if Tag does not hold a ColourId value.
        /// </summary>
        private ApplicationOptions.ColourId ColourId => (ApplicationOptions.ColourId)this.Tag;

        public ColourOptionsButton()
        {
            InitializeComponent();
        }

        public void Initialise(ApplicationOptions options)
        {
            // May be null, which later selects the Windows default radio button.
            this._colour = options.GetColour(this.ColourId);

            ColourOptionsTranslator translator = new ColourOptionsTranslator(options);

            // The swatch comes from the translator rather than from _colour, so a null stored
            // colour can still show a resolved brush.
            SetButtonColour(translator.GetColour(this.ColourId, false));
            DisplayValues();
        }

        public CymeNex.ApplicationSettings.Colour Colour
        {
            get { return this._colour; }
        }

        public bool ClosePopup()
        {
            if (this.popup.IsOpen)
            {
                this.popup.IsOpen = false;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._suppressEvents = true;

                // Work out which radio button should be enabled.
                this.radWindowsDefault.IsChecked = false;
                this.radKitBaseDefault.IsChecked = false;
                this.radCustom.IsChecked = false;

                if (this._colour == null)
                {
                    this.radWindowsDefault.IsChecked = true;
                }
                else if (this._colour.SameColourAs(this.GetKitBaseDefaultColour()))
                {
                    // A stored colour equal to the freshly created defaults counts as the built-in
                    // default rather than Custom.
                    this.radKitBaseDefault.IsChecked = true;
                }
                else
                {
                    this.radCustom.IsChecked = true;
                    // Setting radCustom above ran radCustom_Checked, whose finally clears the
                    // suppression flag, so these assignments reach slider_ValueChanged
                    // unsuppressed; Custom is already checked, so the choice is unchanged.
                    this.sliderRed.Value = this._colour.Red;
                    this.sliderGreen.Value = this._colour.Green;
                    this.sliderBlue.Value = this._colour.Blue;
                }

                // Disable the button.
                this.button.IsEnabled = false;

                // Show the popup.
                this.popup.IsOpen = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
            finally
            {
                this._suppressEvents = false;
            }
        }

        private void radWindowsDefault_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                this._suppressEvents = true;

                // Options are not passed here, and the true flag is passed where Initialise passes
                // false; a null brush means there is no colour to show.
                ColourOptionsTranslator ct = new ColourOptionsTranslator(null);
                SolidColorBrush col = ct.GetColour(this.ColourId, true);

                if (col == null)
                {
                    this.sliderRed.Value = 0;
                    this.sliderGreen.Value = 0;
                    this.sliderBlue.Value = 0;
                    // The slider assignments above already drew a preview through
                    // slider_ValueChanged; this call replaces it with no background, so the
                    // preview shows no swatch.
                    this.DisplayValues(true);
                }
                else
                {
                    // ScR, ScG and ScB are the brush colour's scRGB float components, the same
                    // scale the preview uses when it rebuilds the colour with FromScRgb.
                    this.sliderRed.Value = col.Color.ScR;
                    this.sliderGreen.Value = col.Color.ScG;
                    this.sliderBlue.Value = col.Color.ScB;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
            finally
            {
                this._suppressEvents = false;
            }
        }

        private void radKitBaseDefault_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                this._suppressEvents = true;

                // A null built-in default is treated like a missing Windows default: sliders at
                // zero and an empty preview.
                Colour kitbaseColour = this.GetKitBaseDefaultColour();

                if (kitbaseColour == null)
                {
                    this.sliderRed.Value = 0;
                    this.sliderGreen.Value = 0;
                    this.sliderBlue.Value = 0;
                    this.DisplayValues(true);
                }
                else
                {
                    this.sliderRed.Value = kitbaseColour.Red;
                    this.sliderGreen.Value = kitbaseColour.Green;
                    this.sliderBlue.Value = kitbaseColour.Blue;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
            finally
            {
                this._suppressEvents = false;
            }
        }

        private void radCustom_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                this._suppressEvents = true;

                this.DisplayValues();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
            finally
            {
                this._suppressEvents = false;
            }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // Only a user drag switches the choice to Custom; code-driven moves keep the radio
                // button the handler chose.
                if (!this._suppressEvents)
                {
                    this.radCustom.IsChecked = true;
                }

                // Labels and preview refresh on every change, suppressed or not.
                this.DisplayValues();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing raises popup_Closed, which re-enables the button.
                this.popup.IsOpen = false;

                if (this.radWindowsDefault.IsChecked == true)
                {
                    this._colour = null;
                }
                else if (this.radKitBaseDefault.IsChecked == true)
                {
                    this._colour = GetKitBaseDefaultColour();
                }
                else
                {
                    // The slider values are stored as floats, in the scale they were loaded in.
                    this._colour = new CymeNex.ApplicationSettings.Colour((float)this.sliderRed.Value, (float)this.sliderGreen.Value, (float)this.sliderBlue.Value);
                }

                // The button copies the preview's brush, so a cleared preview leaves the button
                // with no background and no border.
                SetButtonColour(this.lblColourPreview.Background);

                this.RaiseEvent(new RoutedEventArgs(ColourOptionsButton.ChangedEvent));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is saved, and the next click reloads the sliders from the unchanged
                // _colour.
                this.popup.IsOpen = false;
                // Colour remains unchanged.
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            // Runs however the popup closes, including through ClosePopup, so the button never
            // stays disabled after a close.
            this.button.IsEnabled = true;
        }

        private Brush GetBrush(Colour colour)
        {
            // A null colour yields a null brush; otherwise the colour is fully opaque (alpha 1) in
            // scRGB.
            if (colour == null) return null;
            return new SolidColorBrush(Color.FromScRgb(1, colour.Red, colour.Green, colour.Blue));
        }

        private Colour GetKitBaseDefaultColour()
        {
            // A new options instance is created on every call, so the result reflects the defaults
            // rather than the user's saved settings.
            return ApplicationOptions.CreateUnshared().GetColour(this.ColourId);
        }

        private void SetButtonColour(Brush value)
        {
            this.buttonInner.Background = value;

            // A border is drawn only around a real swatch; with no brush the button shows no
            // outline.
            if (this.buttonInner.Background == null)
            {
                this.buttonInner.BorderThickness = new Thickness(0);
            }
            else
            {
                this.buttonInner.BorderThickness = new Thickness(1);
            }
        }


        /// <summary>
        /// Passing true is how the Windows default choice blanks the preview; for example, a slider
        /// value of 0.456 is shown as "0.46".
        /// </summary>
        private void DisplayValues(bool windowsDefault = false)
        {
            this.lblRedValue.Content = this.sliderRed.Value.ToString(ColourOptionsButton.DoubleDisplayFormat);
            this.lblGreenValue.Content = this.sliderGreen.Value.ToString(ColourOptionsButton.DoubleDisplayFormat);
            this.lblBlueValue.Content = this.sliderBlue.Value.ToString(ColourOptionsButton.DoubleDisplayFormat);

            if (windowsDefault)
            {
                this.lblColourPreview.Background = null;
            }
            else
            {
                this.lblColourPreview.Background = new SolidColorBrush(Color.FromScRgb(1, (float)this.sliderRed.Value, (float)this.sliderGreen.Value, (float)this.sliderBlue.Value));
            }

            if (this.lblColourPreview.Background == null)
            {
                this.lblColourPreview.BorderThickness = new Thickness(0);
            }
            else
            {
                this.lblColourPreview.BorderThickness = new Thickness(1);
            }
        }
    }
}

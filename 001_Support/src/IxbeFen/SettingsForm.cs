/*
 * Builds a settings window entirely in code: header texts, a bottom row of buttons, and a list
 * whose rows show each SettingsItem's Path in a text box beside a folder button. The list is bound
 * to the Settings collection of a SettingsList created in the constructor, after
 * SetupComponentControls has built the list box. A row's folder button finds its item through its
 * DataContext and asks it to choose a new path. OK saves through the view model, shows the
 * returned message and closes. The event handlers pass exceptions to ErrorHandler instead of
 * letting them escape.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IxbeFen.Utility;
using Support;

namespace IxbeFen
{
    public class SettingsForm : Window
    {
        /// <summary>
        /// Holds the settings edited in the list; OK_Click saves them.
        /// </summary>
        private SettingsList _viewModel;
        /// <summary>
        /// Created in SetupComponentControls and must exist before the constructor assigns
        /// ItemsSource.
        /// </summary>
        private ListBox _listBox;

        public SettingsForm()
        {
            // Must run first, since _listBox is null until this call creates it.
            SetupComponentControls();

            WindowHelper.HideMinimizeBox(this);

            _viewModel = new SettingsList();
            _listBox.ItemsSource = _viewModel.Settings;

            try
            {
                // Main Form Window Icon
                Icon = BitmapFrame.Create(Application.GetResourceStream(new Uri("/Images/Windows/AppIcon.ico", UriKind.RelativeOrAbsolute)).Stream);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void LinkDownloadPlugin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The link opened is whatever LicenseManager.Instance.StatusText holds at click
                // time.
                HyperlinkUtility.OpenHyperlinkInBrowser(LicenseManager.Instance.StatusText);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string errorMessage;
                // The out message is shown in an information box and the window then closes,
                // unless SaveSettings or the box throws.
                _viewModel.SaveSettings(out errorMessage);

                MessageBox.Show(errorMessage, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender is a button generated from the item template, so its DataContext is
                // the SettingsItem of its row.
                var setting = (SettingsItem)((Button)sender).DataContext;
                setting.SelectNewPath();
                // Regenerates the rows so each text box re-reads Path after SelectNewPath changed
                // it.
                _listBox.Items.Refresh();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void SetupComponentControls()
        {
            Title = "Settings";

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            Width = 450;
            Height = 400;

            // Child order matters here: the texts docked Top stack in the order added, the button
            // row docked Bottom is added before the list, and the list, added last, fills what
            // space remains.
            var mainPanel = new DockPanel { Margin = new Thickness(12, 12, 12, 0) };
            Content = mainPanel;

            #region Header and Description

            {
                var textHeader = new TextBlock { Text = "Welcome" };
                textHeader.Margin = new Thickness(0);
                textHeader.TextWrapping = TextWrapping.Wrap;
                textHeader.FontSize = 14;
                textHeader.FontWeight = FontWeights.Bold;
                mainPanel.Children.Add(textHeader);
                DockPanel.SetDock(textHeader, Dock.Top);
            }


            {
                var textSystem = new TextBlock { Text = "Completed" };
                textSystem.Margin = new Thickness(0, 12, 0, 0);
                textSystem.TextWrapping = TextWrapping.Wrap;
                mainPanel.Children.Add(textSystem);
                DockPanel.SetDock(textSystem, Dock.Top);
            }

            {
                var textDescription = new TextBlock { Text = "InformationSettings" };
                textDescription.Margin = new Thickness(0, 12, 0, 12);
                textDescription.TextWrapping = TextWrapping.Wrap;
                mainPanel.Children.Add(textDescription);
                DockPanel.SetDock(textDescription, Dock.Top);
            }

            #endregion

            #region Bottom Buttons

            {
                // Added before the list so it claims the bottom edge before the list fills the
                // rest.
                var buttonPanel = new DockPanel { Style = (Style)FindResource("ButtonPanel") };
                mainPanel.Children.Add(buttonPanel);
                DockPanel.SetDock(buttonPanel, Dock.Bottom);

                var buttonDownloadPlugin = new Button
                {
                    Focusable = false,
                    Padding = new Thickness(6, 3, 6, 3),
                    Content = "Download new supporting files",
                    Style = (Style)FindResource(ToolBar.ButtonStyleKey)
                };

                buttonDownloadPlugin.Click += LinkDownloadPlugin_Click;
                buttonDownloadPlugin.SetResourceReference(Control.ForegroundProperty, SystemColors.HotTrackBrushKey);
                buttonDownloadPlugin.FontSize = 14;

                buttonPanel.Children.Add(buttonDownloadPlugin);
                DockPanel.SetDock(buttonDownloadPlugin, Dock.Left);


                // Both buttons dock Right, so Cancel, added first, sits at the far right and OK to
                // its left.
                var buttonCancel = new Button
                {
                    Content = "BtnCancel",
                    Style = (Style)FindResource("DefaultFormButton")
                };
                buttonCancel.Click += Cancel_Click;
                buttonPanel.Children.Add(buttonCancel);
                DockPanel.SetDock(buttonCancel, Dock.Right);

                var buttonOK = new Button
                {
                    Content = "BtnOK",
                    Style = (Style)FindResource("PrimaryActionFormButton")
                };
                buttonOK.Click += OK_Click;
                buttonPanel.Children.Add(buttonOK);
                DockPanel.SetDock(buttonOK, Dock.Right);
            }

            #endregion

            #region DataTemplate

            _listBox = new ListBox();
            _listBox.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            _listBox.BorderThickness = new Thickness(0);


            // Each row is a DockPanel holding a Button docked right and a TextBox that, as last
            // child, fills the remaining width.
            var dataTemplate = new DataTemplate(typeof(SettingsItem));
            var myFactoryParent = new FrameworkElementFactory(typeof(DockPanel));
            myFactoryParent.SetValue(MarginProperty, new Thickness(8, 2, 8, 2));


            var myFactoryButton = new FrameworkElementFactory(typeof(Button));
            myFactoryButton.SetValue(StyleProperty, FindResource(ToolBar.ButtonStyleKey));
            myFactoryButton.SetValue(MarginProperty, new Thickness(8, 0, 0, 0));
            myFactoryButton.SetValue(DockPanel.DockProperty, Dock.Right);

            // Attached through the factory, so every generated row button calls btnBrowse_Click.
            myFactoryButton.AddHandler(Button.ClickEvent, new RoutedEventHandler(btnBrowse_Click));
            myFactoryButton.SetValue(ToolTipProperty, "SelectFolder");
            myFactoryButton.SetResourceReference(ContentControl.ContentProperty, "IconFolder");

            myFactoryParent.AppendChild(myFactoryButton);


            var myFactoryTextBox = new FrameworkElementFactory(typeof(TextBox));
            myFactoryTextBox.SetValue(MarginProperty, new Thickness(0, 3, 0, 3));
            // TextBox.Text binds two-way by default, so edits typed in a row are written back to
            // that item's Path when the box loses focus.
            myFactoryTextBox.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("Path"));
            myFactoryTextBox.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            myFactoryTextBox.SetValue(FontSizeProperty, 20d);
            myFactoryTextBox.SetValue(FontWeightProperty, FontWeights.Bold);

            myFactoryParent.AppendChild(myFactoryTextBox);





            dataTemplate.VisualTree = myFactoryParent;
            _listBox.ItemTemplate = dataTemplate;


            // As the last child of mainPanel the list fills the space between the header texts and
            // the button row despite its Top dock.
            mainPanel.Children.Add(_listBox);
            DockPanel.SetDock(_listBox, Dock.Top);



            #endregion
        }
    }
}

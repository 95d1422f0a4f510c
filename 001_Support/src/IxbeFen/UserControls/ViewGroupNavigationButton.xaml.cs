/*
 * A radio-button navigation entry for one view group list item, showing the item's name through a
 * binding, its icon, and a marker when it is the default. Buttons given the same group name
 * exclude each other through the inner RadioButton. Checking one re-raises a bubbling Checked
 * routed event from this control so containers can handle it. IsCollapsed switches between an
 * icon-only layout and the full layout with the name.
 */
using CymeNex.Design.View;
using IxbeFen.Utility;
using Support;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for ViewGroupNavigationButton.xaml
    /// </summary>
    public partial class ViewGroupNavigationButton : UserControl
    {
        /// <summary>
        /// Bubbling, so a parent panel can attach one handler for all its buttons and read the
        /// source element.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ViewGroupNavigationButton));

        private bool _isDefault;

        public ViewGroupNavigationButton(string radioButtonGroupName, ViewGroupListItem viewGroupListItem, bool isDefault)
        {
            InitializeComponent();

            _isDefault = isDefault;

            // Tag holds the item's Identifier, so a handler of the bubbled Checked event can tell
            // which group was chosen from the sender.
            this.Tag = viewGroupListItem.Identifier;

            // Binds to the item's Name rather than copying it, so the text follows the item and
            // can be re-read through UpdateBindingTarget.
            Binding viewGroupListItemBinding = new Binding();
            viewGroupListItemBinding.Source = viewGroupListItem;
            viewGroupListItemBinding.Path = new PropertyPath("Name");
            textBlock.SetBinding(TextBlock.TextProperty, viewGroupListItemBinding);

            radioButton.GroupName = radioButtonGroupName;
            icon.Content = ViewGroupIconTranslator.GetViewGroupIcon(icon, viewGroupListItem);

            iconDefault.Visibility = _isDefault ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool? IsChecked
        {
            get { return radioButton.IsChecked; }
            set { radioButton.IsChecked = value; }
        }

        public string ViewGroupName
        {
            get
            {
                return textBlock.Text;
            }
        }

        public bool IsCollapsed
        {
            get
            {
                return false;
            }
            // Collapsing centres the content and hides both the name and the default marker.
            // Expanding left-aligns it, shows the name, and restores the marker only for the
            // default button.
            set
            {
                if (value)
                {
                    // is collapsed
                    radioButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                    textBlock.Visibility = Visibility.Collapsed;
                    iconDefault.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // is expanded
                    radioButton.HorizontalContentAlignment = HorizontalAlignment.Left;
                    textBlock.Visibility = Visibility.Visible;
                    iconDefault.Visibility = (_isDefault ? Visibility.Visible : Visibility.Collapsed);
                }
            }
        }

        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        /// <summary>
        /// Turns the inner RadioButton's Checked into this control's own routed Checked event; any
        /// exception goes to the shared error handler.
        /// </summary>
        private void radioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RaiseEvent(new RoutedEventArgs(CheckedEvent));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Forces the text block to re-read Name from the bound item, so ViewGroupName returns the
        /// item's current name.
        /// </summary>
        public void UpdateBindingTarget()
        {
            textBlock.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
        }
    }
}

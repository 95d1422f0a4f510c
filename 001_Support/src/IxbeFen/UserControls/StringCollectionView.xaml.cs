/*
 * A WPF control for editing an ordered list of strings held in a StringListModel and shown through
 * the list box lst. The constructor and the Strings setter both bind lst to a model's Items, so
 * replacing the model always means rebinding the list. The add, move and remove handlers each
 * change the model, refresh lst's view and then recompute which move buttons are enabled.
 * Exceptions in the handlers are passed to ErrorHandler.Instance rather than thrown on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Support;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for StringCollectionView.xaml
    /// </summary>
    public partial class StringCollectionView
    {
        /// <summary>
        /// The model behind the list; the Strings setter swaps in a new instance, so
        /// lst.ItemsSource must be reassigned every time this changes.
        /// </summary>
        private StringListModel theCollection;

        public StringCollectionView()
        {
            InitializeComponent();

            theCollection = new StringListModel();

            lst.ItemsSource = theCollection.Items;

            UpdateButtons();
        }

        public string[] Strings
        {
            get
            {
                return theCollection.Strings;
            }
            set
            {
                // The old model is discarded rather than edited; without rebinding below, lst
                // would keep showing the old model's items.
                theCollection = new StringListModel(value);

                lst.ItemsSource = theCollection.Items;

                UpdateButtons();
            }
        }

        public string Title
        {
            get
            {
                return (string)lblTitle.Content;
            }
            set
            {
                lblTitle.Content = value;
            }
        }

        private void cmdAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                theCollection.Add();

                // Refresh regenerates the view from ItemsSource so the list shows the entry the
                // model just added.
                lst.Items.Refresh();

                UpdateButtons();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdMoveUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The move buttons are enabled only while exactly one row is selected (see
                // UpdateButtons), so SelectedItem is the single row to move.
                var row = (StringListModel.StringItem)lst.SelectedItem;
                theCollection.MoveUp(row);

                lst.Items.Refresh();

                UpdateButtons();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdMoveDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var row = (StringListModel.StringItem)lst.SelectedItem;
                theCollection.MoveDown(row);

                lst.Items.Refresh();

                UpdateButtons();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void lst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateButtons();
                // Marking the routed SelectionChanged event handled stops it bubbling further up
                // to ancestor elements.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void Grid_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // When a row's TextBox takes keyboard focus its DataContext, the row item, becomes
                // the selection, so editing a row selects it and SelectionChanged updates the move
                // buttons.
                lst.SelectedItem = ((TextBox)sender).DataContext;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The remove button sits inside a row, so its DataContext gives the row to remove
                // whatever the current selection is.
                var row = (StringListModel.StringItem)((Button)sender).DataContext;

                theCollection.Remove(row);

                lst.Items.Refresh();

                UpdateButtons();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void UpdateButtons()
        {
            // The && short-circuits, so IsCanMoveUp and IsCanMoveDown are only asked about a
            // single selected row, never about an empty or multiple selection.
            cmdMoveUp.IsEnabled = ((lst.SelectedItems.Count == 1) && (theCollection.IsCanMoveUp((StringListModel.StringItem)lst.SelectedItem)));
            cmdMoveDown.IsEnabled = ((lst.SelectedItems.Count == 1) && (theCollection.IsCanMoveDown((StringListModel.StringItem)lst.SelectedItem)));
        }
    }
}

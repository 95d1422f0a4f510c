/*
 * Lets the user browse a table's records, search them and pick one. The caller reads the chosen
 * record from SelectedRow after the dialog returns true. The constructor builds a view menu with
 * an All Records entry, then one submenu per view group listing that group's views, each tagged
 * with its view id. It then loads All Records and selects the starting record. LoadDataGrid uses a
 * menu item's Tag to choose between a view generated for the whole table and a stored view. The
 * search box, toolbar buttons and shortcuts drive the grid's find methods and show a message when
 * the box is empty or nothing matches.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CymeNex.Database;
using CymeNex.Design.View;
using IxbeFen.Utility;
using Support;

namespace IxbeFen
{
    public partial class RecordSearchForm : Window
    {
        /// <summary>
        /// The table whose records are listed. Its AssociatedStorage supplies the view groups and
        /// the stored views.
        /// </summary>
        private Table mTable;
        const string EnterTextIntoSearchBox = "Enter text into the search box.";
        const string UnableToFindText = "Unable to find the text you are looking for.";
        const string FindText = "Find";

        //------ Constructor -----------------------------------------

        public RecordSearchForm(Table table, Guid selectedId)
        {
            InitializeComponent();
            mTable = table;

            // Populate the view menu with the available views
            MenuItem menuItemNoView = new MenuItem()
            {
                Header = "All Records",
                Icon = this.viewMenuRoot.FindResource("SearchNone.Icon"),
                Style = (Style)this.FindResource("MenuItemStyle")
            };
            this.viewMenuRoot.Items.Add(menuItemNoView);
            menuItemNoView.Click += ViewMenu_Click;

            // Add any views that apply
            foreach (ViewGroupListItem viewGroup in table.AssociatedStorage.ViewGroups)
            {
                // Group items only hold submenus and get no Click handler of their own.
                MenuItem menuItemViewGroup = new MenuItem()
                {
                    Header = viewGroup.Name,
                    Icon = ViewGroupIconTranslator.GetViewGroupIcon(this.viewMenuRoot, viewGroup),
                    Style = (Style)this.FindResource("MenuItemStyle")
                };
                this.viewMenuRoot.Items.Add(menuItemViewGroup);

                foreach (ViewListItem view in table.AssociatedStorage.GetViewsInGroup(viewGroup.Identifier))
                {
                    // The view id goes into Tag so the shared ViewMenu_Click handler can tell
                    // which stored view to load.
                    MenuItem menuItemView = new MenuItem()
                    {
                        Header = view.Name,
                        Icon = this.viewMenuRoot.FindResource("SearchNone.Icon"),
                        Style = (Style)this.FindResource("MenuItemStyle"),
                        Tag = view.ViewId
                    };
                    menuItemView.Click += ViewMenu_Click;
                    menuItemViewGroup.Items.Add(menuItemView);
                }
            }

            // The first load uses All Records and passes selectedId, so the record the caller
            // passed in starts out selected.
            LoadDataGrid(menuItemNoView, selectedId);

            dataGrid.RowDoubleClicked += DataGrid_RowDoubleClicked;
        }

        public Row SelectedRow
        {
            get
            {
                // Read from the grid each time rather than stored, so it reflects the selection at
                // the moment it is read.
                return dataGrid.SelectedRow;
            }
        }

        //------ Event Handlers -------------------------------------------------------------

        private void DockPanelLoaded(object sender, RoutedEventArgs e)
        {
            // Once the layout has loaded, hides the minimize button and puts focus in the search
            // box.
            WindowHelper.HideMinimizeBox(this);
            ToolbarTextBox_Find.Focus();
        }

        private void ViewMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Load the datagrid with the records from the view
                MenuItem menuItem = (MenuItem)sender;
                LoadDataGrid(menuItem, Guid.Empty);
                // Marks the routed Click as handled so it does not bubble on to parent menu items.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void LoadDataGrid(MenuItem menuItem, Guid idToSelect)
        {
            // The cast gives null for the All Records item, whose Tag is unset, and the stored
            // view id for every view item.
            Guid? idOfViewToUse = menuItem.Tag as Guid?;
            if (idOfViewToUse == null)
            {
                ViewFactory viewCreator = new ViewFactory();
                var viewForRecordSearch = viewCreator.GetViewForTable(mTable);
                dataGrid.Load(viewForRecordSearch, default(SortOptions), null);
            }
            else
            {
                View viewToUse = mTable.AssociatedStorage.LoadView(idOfViewToUse.Value);
                dataGrid.Load(viewToUse, default(SortOptions), null);
            }

            // Every item built in the constructor has a string Header, so this cast holds. The
            // label names the view now loaded.
            viewName.Text = (string)menuItem.Header;

            // Menu clicks pass Guid.Empty, so switching views selects nothing here; only the
            // constructor asks for a specific row.
            if (idToSelect != Guid.Empty)
            {
                dataGrid.SelectRow(mTable.GetTableRow(idToSelect));
            }
        }

        private void RecordSearchForm_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Ctrl+F returns focus to the search box with its text selected for replacing.
                // Shift+F4 calls the Find Previous handler directly, which does not use its
                // arguments, so null is accepted.
                if (e.Key == Key.F && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    ToolbarTextBox_Find.Focus();
                    ToolbarTextBox_Find.SelectAll();
                }
                else if (e.Key == Key.F4 && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    ToolbarButton_FindPrevious_Click(sender, null);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ToolbarTextBox_Find_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Key.Enter and Key.Return are the same value in WPF, so either test matches the
                // Enter key.
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    SearchCondition();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ToolbarButton_FindNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SearchCondition();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ToolbarButton_FindPrevious_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a completely empty box is refused; whitespace-only text is passed to the
                // grid as the search text.
                if (ToolbarTextBox_Find.Text == "")
                {
                    MessageBox.Show(EnterTextIntoSearchBox, FindText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // This button calls the grid's FindNext, whereas Enter and the Find Next
                    // button go through SearchCondition and the grid's Find.
                    if (!dataGrid.FindNext(ToolbarTextBox_Find.Text))
                    {
                        MessageBox.Show(UnableToFindText, FindText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void SearchCondition()
        {
            if (ToolbarTextBox_Find.Text == "")
            {
                MessageBox.Show(EnterTextIntoSearchBox, FindText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                if (!dataGrid.Find(ToolbarTextBox_Find.Text))
                {
                    MessageBox.Show(UnableToFindText, FindText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        private void CmdOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // OK is accepted only with a selected row, so a true DialogResult from this path
                // means SelectedRow is set.
                if (dataGrid.SelectedRow != null)
                {
                    DialogResult = true;
                    Close();
                }
                else
                {
                    MessageBox.Show("Please select a record and then click OK.", "Select record", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void DataGrid_RowDoubleClicked(View view, Guid recordId)
        {
            try
            {
                // Instead of selecting the row it will actioned like a click on the OK Button
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }

        private void CmdHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.Instance.ShowHelpFormUserGuide("record_search_window");
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}

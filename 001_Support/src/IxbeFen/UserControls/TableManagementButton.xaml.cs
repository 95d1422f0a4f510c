/*
 * A button standing for one database table in a DatabaseTabs control, with a popup of table
 * actions. Initialise or InitialiseDeleted must be called with the table before TableId or most
 * handlers are used, because they read the table field that the constructor leaves unset. Actions
 * that change the table raise the bubbling Changed routed event so an ancestor can react, and
 * clicking the table name raises OpenTable instead. A deleted table shows an undo button in place
 * of the drop-down. Exceptions in the handlers go to ErrorHandler.Instance.
 */
using System;
using System.Windows;
using CymeNex.Database;
using Support;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for TableManagementButton.xaml
    /// </summary>
    public partial class TableManagementButton
    {
        /// <summary>
        /// Owning window for the dialogs, the tabs control whose table tabs are closed before
        /// editing, and the table set by Initialise.
        /// </summary>
        private Window owner;
        private DatabaseTabs parent;
        private Table table;

        public event RoutedEventHandler Changed
        {
            add { AddHandler(ChangedEvent, value); }
            remove { RemoveHandler(ChangedEvent, value); }
        }
        /// <summary>
        /// Registered as a bubbling routed event, so any ancestor element can handle it with
        /// AddHandler without a reference to this button.
        /// </summary>
        public static readonly RoutedEvent ChangedEvent = EventManager.RegisterRoutedEvent("Changed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TableManagementButton));

        public event RoutedEventHandler OpenTable
        {
            add { AddHandler(OpenTableEvent, value); }
            remove { RemoveHandler(OpenTableEvent, value); }
        }
        /// <summary>
        /// Bubbles the same way as ChangedEvent; raised when the user asks to open the table.
        /// </summary>
        public static readonly RoutedEvent OpenTableEvent = EventManager.RegisterRoutedEvent("OpenTable", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TableManagementButton));
        
        public TableManagementButton(Window owningWindow, DatabaseTabs tabsControl)
        {
            InitializeComponent();
            
            owner = owningWindow;
            parent = tabsControl;
        }

        public Guid TableId
        {
            get
            {
                // Dereferences table, so it throws NullReferenceException if read before
                // Initialise or InitialiseDeleted.
                return table.Id;
            }
        }

        public void Initialise(Table table)
        {
            this.table = table;

            // The menu text and icon reflect the current flag; mnuArchiveClick inverts that flag,
            // so a fresh Initialise after Changed shows the opposite option.
            if (table.AssociatedStorage.ArchivedFlag)
            {
                mnuMove.Header = "Move Out of Archived";
                mnuMove.Icon = FindResource("IconUnArchive");
            }
            else
            {
                mnuMove.Header = "Move to Archived";
                mnuMove.Icon = FindResource("IconArchive");
            }

            // Exactly one of the undo button and the drop-down button is visible, depending on
            // IsDeleted.
            buttonUndoDelete.Visibility = table.IsDeleted ? Visibility.Visible : Visibility.Collapsed;
            buttonDropDown.Visibility = !table.IsDeleted ? Visibility.Visible : Visibility.Collapsed;

            buttonTableName.IsEnabled = !table.IsDeleted;
            // For a deleted table the disabled name button is given the window text brush at 0.75
            // opacity instead of its default disabled appearance.
            if (buttonTableName.IsEnabled == false)
            {
                buttonTableName.Foreground = SystemColors.WindowTextBrush;
                buttonTableName.Opacity = 0.75;
            }

            txtTableName.Text  = this.table.Name;


            // The add-fields panel stays visible only for a table that is not deleted and has no
            // fields; while it is visible, tableNameClick opens the field editor instead of the
            // table.
            if (table.GetTableFieldList().Count > 0 || table.IsDeleted)
            {
                panelAddFields.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets only the drop-down visibility and the button content; the undo button, the
        /// add-fields panel and the archive menu are left as the XAML defines them.
        /// </summary>
        public void InitialiseDeleted(Table table)
        {
            this.table = table;
            
            buttonDropDown.Visibility = Visibility.Collapsed;

            buttonTableName.Content = this.table.Name;
        }
        
        private void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popup.IsOpen = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void tableNameClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty table goes straight to the field editor; addFieldsClick reads neither
                // argument, so passing nulls is harmless.
                if (panelAddFields.Visibility == Visibility.Visible)
                {
                    addFieldsClick(null, null);
                }
                else
                {
                    // The popup is closed before OpenTable is raised so it does not stay open over
                    // whatever the handler shows.
                    popup.IsOpen = false;                    
                    RaiseEvent(new RoutedEventArgs(OpenTableEvent));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void mnuArchiveClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popup.IsOpen = false;
                
                // The flag is flipped in place, e.g. an archived table becomes unarchived, then
                // Changed tells ancestors to redraw.
                table.AssociatedStorage.ArchivedFlag = !table.AssociatedStorage.ArchivedFlag;
                RaiseEvent(new RoutedEventArgs(ChangedEvent));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void mnuRenameClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popup.IsOpen = false;
                
                // The rename form is given the parent database and the table's Id rather than the
                // table object itself.
                var form = new TableNameForm(table.ParentDatabase, table.Id) {Owner = owner};
                var dlgResult = form.ShowDialog();

                // DialogResult is a nullable bool, so needs the explicit comparison
                if (dlgResult == true)
                {
                    RaiseEvent(new RoutedEventArgs(ChangedEvent));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void addFieldsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popup.IsOpen = false;

                // Open table tabs are closed before the modal field editor runs.
                parent.CloseTableTabs();

                var form = new TableFieldsForm(table) {Owner = owner};
                form.ShowDialog();

                // Changed is raised whatever the dialog result, unlike mnuRenameClick, which
                // raises it only on a true result.
                RaiseEvent(new RoutedEventArgs(ChangedEvent));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void propertiesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popup.IsOpen = false;

                parent.CloseTableTabs();

                var form = new TablePropertiesForm(table) { Owner = owner };
                form.ShowDialog();

                RaiseEvent(new RoutedEventArgs(ChangedEvent));
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void formDesignerClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popup.IsOpen = false;

                // No Changed event is raised after the form designer.
                FormDesignerForm.ShowFormDesigner(owner, table);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
        
        private void deleteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                popup.IsOpen = false;

                var dlgResult = MessageBox.Show("Are you sure you want to delete\r\nthe table: '" + table.Name + "'?\r\nYou can undelete this table later, but\r\nyou will lose any data in the table", "Delete Table?", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (dlgResult == MessageBoxResult.Yes)
                {
                    // Passing true marks the table deleted; undoButton_Click passes false to
                    // reverse it.
                    table.AddDeletedFlagUpdate(true);
                    RaiseEvent(new RoutedEventArgs(ChangedEvent));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void undoButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlgResult = MessageBox.Show("Are you sure you want to undelete\r\nthe table: '" + table.Name + "'?", "UnDelete Table?", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (dlgResult == MessageBoxResult.Yes)
                {
                    table.AddDeletedFlagUpdate(false);
                    RaiseEvent(new RoutedEventArgs(ChangedEvent));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            // Paired with popup_Closed, which re-enables the drop-down once the popup closes.
            buttonDropDown.IsEnabled = false;
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            buttonDropDown.IsEnabled = true;
        }
    }
}

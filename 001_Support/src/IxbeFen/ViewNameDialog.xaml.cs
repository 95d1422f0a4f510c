/*
 * Dialog for designing a view of a table: which fields become columns, the order of those columns,
 * and an optional grouping field and value. Adding, removing and moving columns changes the View
 * object at once. Name and grouping choices are copied to it only on save, and Validate then runs.
 * After each column change, the available-fields list is rebuilt from the view's GetUnusedFields.
 * The initialised flag keeps event handlers and button updates from acting while the constructor
 * fills the controls.
 */
namespace IxbeFen
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using Support;
	using CymeNex.Database;
	using CymeNex.Design.View;


	public partial class ViewDesigner : Window
	{
		#region Private Variables
		/// <summary>
		/// Stays false until the constructor has filled every control. EnableButtons and the
		/// guarded handlers do nothing before then.
		/// </summary>
		private bool initialised = false;
		/// <summary>
		/// Backing list for lstAvailableFields. It is replaced, not modified, on each rebuild.
		/// </summary>
		private List<Field> availableFields;
		private View view;
		#endregion

		#region Constructor(s)
		/// <summary>
		/// A new View is created for the table; callers read the finished view through the View
		/// property.
		/// </summary>
		public ViewDesigner(Table table)
			: this(new View(table), StringTable.GetString( 11591))
		{
		}

		public ViewDesigner(View view)
			: this(view, StringTable.GetString( 11598) + view.Name)
		{
		}

		private ViewDesigner(View v, string windowTitle)
		{
			this.view = v;

			this.InitializeComponent();
			WindowHelper.ApplyWindowSize(this, true);

			this.txtViewIdentifier.Text = v.Id.ToString();
			// An empty name is taken as a new view, so the identifier panel is hidden. Hidden,
			// unlike Collapsed, keeps its layout space.
			if (this.view.Name == "")
			{
				this.viewIdPanel.Visibility = Visibility.Hidden;
			}

			this.txtViewName.Text = v.Name;
            this.chkGroupByFirstViewField.IsChecked = v.GroupByFirstViewField;
            // Order matters here. The group-field combo box must be filled and selected before
            // InitialiseViewGroupValues, which reads its SelectedValue to choose the values to
            // list.
            this.AvailableFieldsListChange();
            this.cboViewGroupField.SelectedValue = this.view.ViewGroupFieldId;
            this.ViewGrouping_ListChange();
            // Passing the stored value keeps the existing grouping value selected. The field
            // selection-changed handler would clear it, but it is guarded by initialised.
            this.InitialiseViewGroupValues(view.ViewGroupStoredValue);
			this.lstViewFields.ItemsSource = this.view.ViewColumns;
			// Button state is computed only from this point on.
			this.initialised = true;
			this.EnableButtons();
		}

        public View View
		{
			get
			{
				return this.view;
			}
		}
		#endregion

		#region Event Handling
		private void HandleLoaded(object d, RoutedEventArgs e)
		{
			// Runs again once the window has loaded, so buttons reflect the list selections at
			// that moment.
			this.EnableButtons();
		}

		private void HandleAvailableFieldsListChange(object d, RoutedEventArgs e)
		{
			try
			{
				if(this.initialised)
				{
					this.AvailableFieldsListChange();
				}
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void HandleAdd(object d, RoutedEventArgs e)
		{
			this.AddButtonClicked();
		}

		private void HandleRemove(object d, RoutedEventArgs e)
		{
			this.RemoveButtonClicked();
		}

		private void HandleMoveUp(object d, RoutedEventArgs e)
		{
			try
			{
				// The move buttons are enabled only when exactly one column is selected and the
				// view allows the move. Items.Refresh then redraws the list from the reordered
				// ViewColumns.
				ViewColumn viewColumn = (ViewColumn)this.lstViewFields.SelectedItem;
				this.view.MoveColumnUp(viewColumn);
				this.lstViewFields.Items.Refresh();
				this.EnableButtons();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void HandleMoveDown(object d, RoutedEventArgs e)
		{
			try
			{
				ViewColumn viewColumn = (ViewColumn)this.lstViewFields.SelectedItem;
				this.view.MoveColumnDown(viewColumn);
				this.lstViewFields.Items.Refresh();
				this.EnableButtons();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void HandleViewFieldsSelectionChanged(object d, RoutedEventArgs e)
		{
			try
			{
				this.AvailableFieldsListChange();
				this.EnableButtons();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void HandleSave(object d, RoutedEventArgs e)
		{
			try
			{
                // The name is trimmed before saving. Columns are already on the view, so only name
                // and grouping are copied here.
                this.view.Name = this.txtViewName.Text.Trim();
                this.view.GroupByFirstViewField = this.chkGroupByFirstViewField.IsChecked == true;
				// A selection that is not a Guid, including null, is saved as Guid.Empty, meaning
				// no grouping field.
				this.view.ViewGroupFieldId = this.cboViewGroupField.SelectedValue is Guid ? (Guid)this.cboViewGroupField.SelectedValue : Guid.Empty;
				this.view.ViewGroupStoredValue = (string)this.cboViewGroupValue.SelectedValue;
                // Validate runs after all values are copied. If it throws, the error is reported
                // and the dialog stays open, with the view already changed.
                this.view.Validate();

				this.DialogResult = true;
				this.Close();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void HandleCancel(object d, RoutedEventArgs e)
		{
			// Column additions, removals and moves made earlier have already been applied to the
			// view object. Cancel only reports false to the caller.
			this.DialogResult = false;
			this.Close();
		}

		private void HandleHelp(object d, RoutedEventArgs e)
		{
			MainWindow.Instance.ShowHelpFormUserGuide(StringTable.GetString( 11645));
		}

		private void HandleDoubleClickAvailableFields(object d, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.AddButtonClicked();
		}

		private void HandleDoubleClickViewFields(object d, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.RemoveButtonClicked();
		}

		private void lstViewFields_SelectionChanged(object d, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			try
			{
				this.EnableButtons();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void lstAvailableFields_SelectionChanged(object d, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			try
			{
				this.EnableButtons();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void cboViewGroupField_SelectionChanged(object d, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			try
			{
				if (this.initialised)
				{
					// there has been a change in the view group field
					// reinitialise the view group values, storing nothing
					this.InitialiseViewGroupValues("");
					// Recomputing button state disables and clears the value combo box when the
					// new field selection is empty.
					this.EnableButtons();
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void HandleGroupingHelp(object d, RoutedEventArgs e)
		{
			try
			{
				MainWindow.Instance.ShowHelpFormUserGuide(StringTable.GetString( 11543));
				this.EnableButtons();
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void cmdCopyViewId_Click(object d, RoutedEventArgs e)
		{
			try
			{
				Clipboard.SetText(this.txtViewIdentifier.Text);
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}
		#endregion

		#region View Design Helper(s)
		private void AvailableFieldsListChange()
		{
			// A new list is built each time, ordered by form order when that radio button is on,
			// and including hidden fields when that box is checked.
			this.availableFields = new List<Field>();
			
			foreach(Field field in this.view.GetUnusedFields(this.radAvailableFields_FormOrder.IsChecked == true, this.chkShowHiddenFields.IsChecked == true))
			{
				this.availableFields.Add(field);
			}

			this.lstAvailableFields.DisplayMemberPath = StringTable.GetString( 15656);
			this.lstAvailableFields.ItemsSource = this.availableFields;
		}

        private void ViewGrouping_ListChange()
		{
            this.cboViewGroupField.ItemsSource = this.view.GetViewGroupFields(this.view.ViewGroupFieldId);
            this.cboViewGroupField.SelectedValuePath = StringTable.GetString( 15659);
            this.cboViewGroupField.DisplayMemberPath = StringTable.GetString( 15656);
            this.cboViewGroupField.SelectedValue = this.view.ViewGroupFieldId;
		}

		public void InitialiseViewGroupValues(string storedValue)
		{
			Guid viewGroupFieldId = Guid.Empty;
			// A null or non-Guid selection, such as an empty entry, leaves Guid.Empty as the field
			// id.
			if(this.cboViewGroupField.SelectedValue is Guid)
			{
				viewGroupFieldId = (Guid)this.cboViewGroupField.SelectedValue;
			}

			this.cboViewGroupValue.ItemsSource = this.view.GetViewGroupValues(viewGroupFieldId, storedValue);
			this.cboViewGroupValue.SelectedValuePath = StringTable.GetString( 11528);
			this.cboViewGroupValue.DisplayMemberPath = StringTable.GetString( 11580);
			// The stored value is selected if it matches the SelectedValuePath property of one of
			// the listed items.
			this.cboViewGroupValue.SelectedValue = storedValue;
		}

		private void EnableButtons()
		{
			if (this.initialised)
			{
				// Button content is dimmed to half opacity when the button is disabled.
				this.cmdAdd.IsEnabled = this.lstAvailableFields.SelectedItems.Count != 0;
				((UIElement)this.cmdAdd.Content).Opacity = this.cmdAdd.IsEnabled ? 1.0 : 0.5;
				this.cmdRemove.IsEnabled = this.lstViewFields.SelectedItems.Count != 0;
				((UIElement)this.cmdRemove.Content).Opacity = this.cmdRemove.IsEnabled ? 1.0 : 0.5;
				this.cmdMoveUp.IsEnabled = (this.lstViewFields.SelectedItems.Count == 1) && this.View.CanMoveColumnUp((ViewColumn)this.lstViewFields.SelectedItem);
				this.cmdMoveDown.IsEnabled = (this.lstViewFields.SelectedItems.Count == 1) && this.View.CanMoveColumnDown((ViewColumn)this.lstViewFields.SelectedItem);

				// enable / disable cboViewGroupValue
				if (!(cboViewGroupField.SelectedValue is Guid) || (Guid)cboViewGroupField.SelectedValue == Guid.Empty)
				{
					// With no grouping field, the value selection is cleared, so HandleSave reads
					// null instead of a stale value.
					this.cboViewGroupValue.IsEnabled = false;
					this.cboViewGroupValue.SelectedItem = null;
				}
				else
				{
					this.cboViewGroupValue.IsEnabled = true;
				}
			}
		}

		private void AddButtonClicked()
		{
			try
			{
				// The selection is copied first, so the loop below works from a fixed list while
				// the view and list boxes change.
				List<Field> fieldList = new List<Field>();

				foreach (object o in this.lstAvailableFields.SelectedItems)
				{
					fieldList.Add((Field)o);
				}

				// Clearing first means only the columns added now end up selected.
				this.lstViewFields.SelectedItems.Clear();

				foreach (Field field in fieldList)
				{
					ViewColumn viewColumn = new ViewColumn(field, true);
					this.view.AddColumn(viewColumn);
					// The list is refreshed before each new column is selected, so that column is
					// already an item of the list.
					this.lstViewFields.Items.Refresh();
					this.lstViewFields.SelectedItems.Add(viewColumn);
				}

				// Rebuilding afterwards takes the view's new columns into account.
				this.AvailableFieldsListChange();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void RemoveButtonClicked()
		{
			try
			{
				// The selection is copied because removing columns and refreshing change
				// lstViewFields.SelectedItems.
				List<ViewColumn>removedFields = new List<ViewColumn>();

				foreach(object o in this.lstViewFields.SelectedItems)
				{
					removedFields.Add((ViewColumn)o);
				}

				foreach(ViewColumn viewColumn in removedFields)
				{
					this.view.RemoveColumn(viewColumn);
				}

				this.lstViewFields.Items.Refresh();
				this.lstAvailableFields.SelectedItems.Clear();
				
				this.AvailableFieldsListChange();

				// The removed fields are reselected only after the rebuild, because the rebuild
				// replaces ItemsSource and would drop any earlier selection.
				foreach(ViewColumn viewColumn in removedFields)
				{
					this.lstAvailableFields.SelectedItems.Add(viewColumn.Field);
				}
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}
		#endregion
	}
}

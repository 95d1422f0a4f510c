/*
 * Provides a drop-down of values from a referenced table, with an edit button whose popup menu
 * offers add, edit, delete and search on that table. The combo box's selected value is the stored
 * reference string, and SelectedRowId parses it into a row GUID. Add and edit open a DataEntryForm
 * with this control as its IRowEditor, so the form calls Add, Edit or Remove to rebuild the list
 * and select the affected row. Each user-driven change is reported to the bound field through
 * NotifyValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CymeNex.Database;
using CymeNex.DataEntry;
using CymeNex.Database.FieldDefinitions;
using Support;

namespace IxbeFen.UserControls.DataEntry
{
	public partial class DataEntryReferenceDropDown : UserControl, IControlDataEntry, IDataEntryControl, IRowEditor
	{
		private Window owningWindow;

		private DataEntryControlGenerator generator;

		private DataEntryField_BASE field;

		private UIElementAvailability controlAvailability;

		/// <summary>
		/// Both the combo box and the square edit button take the row height, and availability is
		/// tracked on the parent panel, so marking this control unavailable affects that whole
		/// panel.
		/// </summary>
		public DataEntryReferenceDropDown(Window owningWindow, DataEntryControlGenerator generator, StackPanel parentPanel, double height)
		{
			this.InitializeComponent();
			this.owningWindow = owningWindow;
			this.generator = generator;
			this.comboBox.Height = height;
			this.comboBox.VerticalContentAlignment = VerticalAlignment.Center;
			this.buttonEdit.Width = height;
			this.buttonEdit.Height = height;
			this.buttonEdit.VerticalContentAlignment = VerticalAlignment.Center;
			this.controlAvailability = new UIElementAvailability(new List<UIElement>
			{
				parentPanel
			});
		}

		/// <summary>
		/// The SelectedValuePath setting makes Value return an item's StoredValue string, not the
		/// whole ValueListItem.
		/// </summary>
		public void InitialiseList(IEnumerable<ValueListItem> list, string selectedStoredValue)
		{
			this.comboBox.SelectedValuePath = "StoredValue";
			this.comboBox.DisplayMemberPath = "DisplayValue";
			this.comboBox.ItemsSource = list;
			this.comboBox.SelectedValue = selectedStoredValue;
			this.ToggleDropDownEditButtons();
		}

		public void BindField(DataEntryField_BASE f)
		{
			this.field = f;
			this.mnuAdd.Header = "Add '" + this.field.Field.Name;
			this.mnuEdit.Header = "Edit '" + this.field.Field.Name;
			this.mnuDelete.Header = "Delete '" + this.field.Field.Name;
			this.mnuSearchForRecord.Header = "Search '" + this.field.Field.Name;
		}

		public void SetSize(uint size)
		{
			this.Width = this.generator.ControlSize(size);
		}

		public object Value
		{
			get
			{
				return this.comboBox.SelectedValue;
			}
		}

		public AvailabilityNode ControlAvailability
		{
			get
			{
				return this.controlAvailability;
			}
		}

		public void SetFocus()
		{
			this.comboBox.Focus();
		}

		/// <summary>
		/// In preview the edit button is always disabled; highlighting only changes the combo box
		/// colours.
		/// </summary>
		public void SetPreviewMode(bool highlighted)
		{
			this.buttonEdit.IsEnabled = false;
			if (highlighted)
			{
				this.comboBox.Background = Brushes.Yellow;
				this.comboBox.Foreground = Brushes.Black;
			}
		}

		private void AddDataButtonClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// The button stays disabled while the popup is open and is enabled again in
				// popup_Closed.
				this.buttonEdit.IsEnabled = false;
				this.popup.IsOpen = true;
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void AddMenuClick(object sender, RoutedEventArgs e)
		{
			try
			{
				this.popup.IsOpen = false;
				// An empty row id opens the form for a new row; ShowDialog blocks, so the field is
				// notified only after the form closes.
				this.ShowDataEntryForm(Guid.Empty);
				this.NotifyValueChanged();
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void EditMenuClick(object sender, RoutedEventArgs e)
		{
			try
			{
				this.popup.IsOpen = false;
				this.ShowDataEntryForm(this.SelectedRowId);
				this.NotifyValueChanged();
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void DeleteMenuClick(object sender, RoutedEventArgs e)
		{
			try
			{
				this.popup.IsOpen = false;
				// The Delete item is enabled only when SelectedRowId is not empty, so a reference
				// item is selected here.
				ValueListItem valueListItem = (ValueListItem)this.comboBox.SelectedItem;
				if (MessageBox.Show("Are you sure you want to delete '" + this.field.Field.Name + "' value '" + valueListItem.DisplayValue + "'?", "Delete '" + this.field.Field.Name, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					// The referenced row is flagged as deleted, not removed, and the selection is
					// cleared by rebuilding the list with an empty stored value.
					this.ReferenceDefinition.StoredValueToReferencedTableRow(valueListItem.StoredValue).AddDeletedFlagUpdate(true);
					this.ResetComboBoxAndSelect("");
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void SearchForRecordClick(object sender, RoutedEventArgs e)
		{
			try
			{
				this.popup.IsOpen = false;
				RecordSearchForm recordSearchForm = new RecordSearchForm(this.ReferencedTable, this.SelectedRowId);
				recordSearchForm.Owner = this.owningWindow;
				if (recordSearchForm.ShowDialog() == true)
				{
					this.ResetComboBoxAndSelect(FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(recordSearchForm.SelectedRow.Id));
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void comboBox_DropDownOpened(object sender, EventArgs e)
		{
			try
			{
				// Shows the add hint when the bound field's parent table has fewer than two rows,
				// for example 0 or 1.
				if (this.field.Field.ParentTable.TableRowCount < 2)
				{
					this.addHint.IsOpen = true;
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void comboBox_DropDownClosed(object sender, EventArgs e)
		{
			try
			{
				this.addHint.IsOpen = false;
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				this.ToggleDropDownEditButtons();
				this.NotifyValueChanged();
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void popup_Closed(object sender, EventArgs e)
		{
			this.buttonEdit.IsEnabled = true;
		}

		/// <summary>
		/// IRowEditor callbacks from the DataEntryForm opened by ShowDataEntryForm: the list is
		/// rebuilt so that a new or renamed row appears, and then that row is selected.
		/// </summary>
		public void Add(Row row, bool sentDirectlyFromForm)
		{
			this.ResetComboBoxAndSelect(FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(row.Id));
		}

		public void Edit(Row row)
		{
			this.ResetComboBoxAndSelect(FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(row.Id));
		}

		public void Remove(Row row)
		{
			this.ResetComboBoxAndSelect("");
		}

		/// <summary>
		/// Edit and Delete need a row, so they are enabled only when the selected value parses as a
		/// GUID.
		/// </summary>
		private void ToggleDropDownEditButtons()
		{
			bool isEnabled = this.SelectedRowId != Guid.Empty;
			this.mnuEdit.IsEnabled = isEnabled;
			this.mnuDelete.IsEnabled = isEnabled;
		}

		private void ResetComboBoxAndSelect(string storedValue)
		{
			// The items are rebuilt from the reference definition for this stored value before the
			// selection is set, so that the value can be matched in the new list.
			this.comboBox.ItemsSource = this.ReferenceDefinition.GetValueListItems(storedValue);
			this.comboBox.SelectedValue = storedValue;
			this.ToggleDropDownEditButtons();
		}

		private Guid SelectedRowId
		{
			get
			{
				Guid result;
				// A null value, a non-string value or a non-GUID string such as an empty one gives
				// Guid.Empty.
				if (this.Value is string && Guid.TryParse((string)this.Value, out result))
				{
					return result;
				}
				return Guid.Empty;
			}
		}

		private FieldDefinition_Reference ReferenceDefinition
		{
			get
			{
				return (FieldDefinition_Reference)this.field.Field.FieldDefinition;
			}
		}

		private Table ReferencedTable
		{
			get
			{
				return this.ReferenceDefinition.ReferencedTable;
			}
		}

		private void ShowDataEntryForm(Guid rowId)
		{
			RowEntryForm form;
			// Without a stored form for the referenced table, a default form is built with a group
			// holding the unused fields; otherwise the stored form for the row is loaded.
			if (!this.ReferencedTable.AssociatedStorage.HasForm)
			{
				form = new RowEntryForm(this.ReferencedTable, rowId);
				form.AddUnusedFieldsGroup();
			}
			else
			{
				form = this.ReferencedTable.AssociatedStorage.LoadViewDetails(rowId);
			}
			new DataEntryForm(form, this)
			{
				Owner = this.owningWindow
			}.ShowDialog();
		}

		private void NotifyValueChanged()
		{
			// Guards selection changes raised before BindField has supplied a field.
			if (this.field != null)
			{
				this.field.ValueChanged();
			}
		}
	}
}

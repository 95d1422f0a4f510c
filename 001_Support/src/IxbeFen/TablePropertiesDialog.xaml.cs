/*
 * Edits a table's settings kept in the storage of its associated storage object. The constructor
 * reads a ViewSettings object with GetSyncContext and copies each value into a control. HandleSave
 * reads the context again, overwrites every value from the controls, and writes it back with
 * SetSyncContext. Cancel closes the window without writing anything. The accessory-type check box
 * enables or disables the group of controls that depend on it, both when the window opens and
 * whenever the box is toggled.
 */
namespace IxbeFen
{
	using System;
	using System.Windows;
	using Support;
	using CymeNex.Database;


	public partial class TablePropertiesForm : Window
	{
		#region Private Variables
		/// <summary>
		/// The table whose storage is read when the dialog opens and written back when it saves.
		/// </summary>
		private Table table;
		#endregion

		#region Constructor(s)
		public TablePropertiesForm(Table table)
		{
			this.InitializeComponent();

			this.table = table;
			// The table name is put in front of the title defined in the window markup.
			this.Title = table.Name + StringTable.GetString( 14341) + this.Title;

			IIdentifierProvider storage = this.table.AssociatedStorage.Storage;
			ViewSettings tableProperties = storage.GetSyncContext();

			// SelectedValuePath and DisplayMemberPath are set before ItemsSource and
			// SelectedValue. This lets the combo box match the stored id against a property of its
			// items.
			this.cboAccessoryTypeReferenceField.SelectedValuePath = StringTable.GetString( 15659);
			this.cboAccessoryTypeReferenceField.DisplayMemberPath = StringTable.GetString( 15656);
			// The currently stored reference id is passed to GetIdentifiers and is then selected
			// below.
			this.cboAccessoryTypeReferenceField.ItemsSource = storage.GetIdentifiers(tableProperties.Id);
			this.chkAccessoryTypeTableContainsItemsAndAccessories.IsChecked = tableProperties.IsEnabled;
			this.cboAccessoryTypeReferenceField.SelectedValue = tableProperties.Id;
			this.txtNameOfItemRecord.Text = tableProperties.Name;
			this.txtNameOfItemAccessoryRecord.Text = tableProperties.Caption;
			this.chkAccessoryTypeDropDownRadioButtons.IsChecked = tableProperties.ShowChoicesAsRadioButtons;
			this.ctlGalleryGroups.Strings = tableProperties.FieldNames;
			this.chkGalleryVisible.IsChecked = tableProperties.ShowGallery;
			this.chkGalleryAllAttachmentsGroup.IsChecked = tableProperties.ShowAllAttachmentsGroup;
			this.cboReferenceTable.SelectedValuePath = StringTable.GetString( 15659);
			this.cboReferenceTable.DisplayMemberPath = StringTable.GetString( 15656);
			// WithEmptyFirst puts an empty entry at the head of the table list. The list is built
			// by passing in the stored parent id.
			this.cboReferenceTable.ItemsSource = IdentifierLists.WithEmptyFirst(table.ParentDatabase.ListTablesIncluding(tableProperties.ParentId));
			this.cboReferenceTable.SelectedValue = tableProperties.ParentId;
			this.cboMinimumScore.ItemsSource = tableProperties.ColumnCountChoices;
			this.cboMinimumScore.SelectedValue = tableProperties.ColumnCount;
			this.txtTableGuide.Text = tableProperties.Layout;

			// This runs once the check box holds the stored IsEnabled value, so the dependent
			// controls start in the matching state. The Checked/Unchecked handler repeats it
			// later.
			this.EnableAccessoryTypeControls();
		}
		#endregion

		#region Event Handling
		private void HandleAccessoryTypeCheckBoxCheckedUnchecked(object d, RoutedEventArgs e)
		{
			try
			{
				this.EnableAccessoryTypeControls();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void EnableAccessoryTypeControls()
		{
			// IsChecked is nullable; comparing with true treats both null and false as off.
			bool b = (this.chkAccessoryTypeTableContainsItemsAndAccessories.IsChecked == true);
			this.lblAccessoryTypeReferenceField.IsEnabled = b;
			this.cboAccessoryTypeReferenceField.IsEnabled = b;
			this.lblNameOfItemRecord.IsEnabled = b;
			this.txtNameOfItemRecord.IsEnabled = b;
			this.lblNameOfItemAccessoryRecord.IsEnabled = b;
			this.txtNameOfItemAccessoryRecord.IsEnabled = b;
			this.chkAccessoryTypeDropDownRadioButtons.IsEnabled = b;
		}

		private void HandleHelp(object e, RoutedEventArgs s)
		{
			MainWindow.Instance.ShowHelpFormUserGuide(StringTable.GetString( 11422));
		}

		private void HandleCancel(object e, RoutedEventArgs s)
		{
			try
			{
				this.Close();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void HandleSave(object e, RoutedEventArgs s)
		{
			try
			{
				IIdentifierProvider storage = this.table.AssociatedStorage.Storage;
				// A fresh context is read rather than reusing the one from the constructor. Every
				// property is then overwritten from the controls before the single write.
				ViewSettings tableProperties = storage.GetSyncContext();

				tableProperties.IsEnabled = this.chkAccessoryTypeTableContainsItemsAndAccessories.IsChecked.Value;
				// When nothing is selected in the reference-field combo box, Guid.Empty is saved.
				tableProperties.Id = (this.cboAccessoryTypeReferenceField.SelectedValue == null)?Guid.Empty:(System.Guid)this.cboAccessoryTypeReferenceField.SelectedValue;
				tableProperties.Name = this.txtNameOfItemRecord.Text;
				tableProperties.Caption = this.txtNameOfItemAccessoryRecord.Text;
				tableProperties.ShowChoicesAsRadioButtons = this.chkAccessoryTypeDropDownRadioButtons.IsChecked.Value;
				tableProperties.FieldNames = this.ctlGalleryGroups.Strings;
				tableProperties.ShowGallery = this.chkGalleryVisible.IsChecked.Value;
				tableProperties.ShowAllAttachmentsGroup = this.chkGalleryAllAttachmentsGroup.IsChecked.Value;
				tableProperties.ParentId = (Guid)this.cboReferenceTable.SelectedValue;
				tableProperties.ColumnCount = (int)this.cboMinimumScore.SelectedValue;
				tableProperties.Layout = this.txtTableGuide.Text;

				// This is the only write. If anything above throws, nothing is written and the
				// window stays open while the error is reported.
				storage.SetSyncContext(tableProperties);

				// Setting DialogResult to true tells a ShowDialog caller that settings were
				// written. Cancel only closes, so ShowDialog returns false in that case.
				this.DialogResult = true;
				this.Close();
			}
			catch(Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}
		#endregion
	}
}

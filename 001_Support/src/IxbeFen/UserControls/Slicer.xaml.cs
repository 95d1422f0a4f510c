/*
 * A user control that lets the user pick a reference field in a combo box and then one of that
 * field's values in a list, raising SlicerChanged when the choice changes. A ReferenceFieldHelper
 * built from a table supplies both lists, the description text and the saved default. Load must
 * run before Refresh or any property that uses the helper. The objLoaded flag stays false while
 * the lists are filled from code, so the two selection handlers ignore those changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CymeNex.Database;

namespace IxbeFen.UserControls
{
	public partial class Slicer : UserControl
	{
		/// <summary>
		/// False while Load or Refresh set ItemsSource and SelectedValue, which stops the selection
		/// handlers from raising SlicerChanged for changes made from code.
		/// </summary>
		private bool objLoaded = false;
		private Support.ReferenceFieldHelper objSlicerManager;

		public Slicer()
		{
			InitializeComponent();
		}

		public void Load(CymeNex.Database.Table table)
		{

			objSlicerManager = new Support.ReferenceFieldHelper(table);

			referenceFieldCombo.SelectedValuePath = "Id";
			referenceFieldCombo.DisplayMemberPath = "Name";
			// The combo is filled and given a selection before the record list is built, because
			// SelectedFieldId casts the combo's SelectedItem and throws if nothing is selected.
			referenceFieldCombo.ItemsSource = objSlicerManager.GetFieldItems();
			referenceFieldCombo.SelectedValue = objSlicerManager.FieldId;

			listRecords.SelectedValuePath = "StoredValue";
			listRecords.DisplayMemberPath = "DisplayValue";
			listRecords.ItemsSource = objSlicerManager.GetValueItems(SelectedFieldId);
			listRecords.SelectedValue = objSlicerManager.StoredRowId;
			listRecords.ScrollIntoView(listRecords.SelectedItem);

			objLoaded = true;
		}

		public void Refresh()
		{
			objLoaded = false;

			// The field Id is copied before ItemsSource is replaced, because replacing the items
			// can clear the current selection.
			Guid objSelectedFieldIdBackup = SelectedFieldId;

			referenceFieldCombo.ItemsSource = objSlicerManager.GetFieldItems();
			referenceFieldCombo.SelectedValue = objSelectedFieldIdBackup;

			object objSelectedRecordIdBackup = listRecords.SelectedValue;

			listRecords.ItemsSource = objSlicerManager.GetValueItems(SelectedFieldId);
			listRecords.SelectedValue = objSelectedRecordIdBackup;

			// A null selection means the previously selected record is not in the new list.
			// SlicerChanged is raised here by hand because objLoaded is still false, so the list's
			// handler will not raise it.
			if (listRecords.SelectedValue == null)
			{
				listRecords.SelectedValue = "";
				RaiseEvent(new RoutedEventArgs(SlicerChangedEvent));
			}

			listRecords.ScrollIntoView(listRecords.SelectedItem);

			objLoaded = true;
		}

		public static readonly RoutedEvent SlicerChangedEvent = EventManager.RegisterRoutedEvent("SlicerChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ViewGroupNavigationButton));

		public event RoutedEventHandler SlicerChanged
		{
			add
			{
				AddHandler(SlicerChangedEvent, value);
			}
			remove
			{
				RemoveHandler(SlicerChangedEvent, value);
			}

		}

		private void refFieldCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (!objLoaded)
				{
					return;
				}

				listRecords.ItemsSource = objSlicerManager.GetValueItems(SelectedFieldId);
				// Selecting index 0 fires listRecords_SelectionChanged, and since objLoaded is
				// true that raises SlicerChanged for the new field.
				listRecords.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				Support.ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void listRecords_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (!objLoaded)
				{
					return;
				}
				RaiseEvent(new RoutedEventArgs(SlicerChangedEvent));
			}
			catch (Exception ex)
			{
				Support.ErrorHandler.Instance.HandleException(ex);
			}
		}

		/// <summary>
		/// Gets the current reference field Id
		/// </summary>
		public Guid SelectedFieldId
		{
			get
			{
				return ((IdentifierListItem)referenceFieldCombo.SelectedItem).Id;
			}
		}

		/// <summary>
		/// Gets the current reference records Id
		/// </summary>
		public Guid SelectedRecordId
		{
			get
			{
				// Returns Guid.Empty when no record is selected or when the StoredValue does not
				// parse as a Guid, because TryParse leaves the default in that case.
				Guid objSelectedReferenceRecordId = Guid.Empty;
				if (listRecords.SelectedItem != null)
				{
					Guid.TryParse(((ValueListItem)listRecords.SelectedItem).StoredValue, out objSelectedReferenceRecordId);
				}
				return objSelectedReferenceRecordId;
			}
		}

		/// <summary>
		/// Gets the text description of the selected reference field and record
		/// </summary>
		public string Description
		{
			get
			{
				return objSlicerManager.BuildDescription(SelectedFieldId, SelectedRecordId);
			}
		}

		private void cmdSetDefaultSlicer_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Stores the current field and record through the helper as the default that Load
				// later reads back through FieldId and StoredRowId.
				objSlicerManager.SetReference(SelectedFieldId, SelectedRecordId);
				MessageBox.Show("Settings saved.", "Save Settings", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch (Exception ex)
			{
				Support.ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void cmdSlicerHelp_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MainWindow.Instance.ShowHelpFormUserGuide("To add or remove items from the left-hand list, you will need to set-up??? Please visit this help topic for instructions.");
			}
			catch (Exception ex)
			{
				Support.ErrorHandler.Instance.HandleException(ex);
			}
		}

	}
}

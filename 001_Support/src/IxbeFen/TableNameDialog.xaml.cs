/*
 * Dialog that either creates a new table or renames an existing one, depending on which
 * constructor is used. On save, create mode builds the table and keeps its id, which a caller
 * reads through TableId once DialogResult is true. Rename mode adds a name update to the existing
 * table instead.
 */
namespace IxbeFen
{
	using System;
	using System.Windows;
	using Support;
	using CymeNex.Database;


	public partial class TableNameForm : Window
	{
		#region Private Variables
		private DatabaseContext database;
		private Guid tableId;
		#endregion

		#region Constructor(s)
		private TableNameForm()
		{
			InitializeComponent();
		}

		public TableNameForm(DatabaseContext database)
			: this()
		{
			this.database = database;
			// Guid.Empty marks create mode, and HandleSave tests for it.
			this.tableId = Guid.Empty;
		}

		public TableNameForm(DatabaseContext database, Guid tableId)
			: this()
		{
			this.database = database;
			this.tableId = tableId;
			this.Title = StringTable.GetString( 11461) + this.database.GetTable(tableId).Name;
			// The title shows the table's Name, while the text box starts from NameOriginal.
			this.txtTableName.Text = this.database.GetTable(tableId).NameOriginal;
		}
		#endregion

		#region Properties
		public Guid TableId
		{
			get
			{
				return this.tableId;
			}
		}
		#endregion

		#region Event Handling
		private void HandleLoaded(object d, RoutedEventArgs e)
		{
			this.txtTableName.Focus();
			this.txtTableName.SelectAll();
		}

		private void HandleSave(object d, RoutedEventArgs e)
		{
			try
			{
				if (this.tableId == Guid.Empty)
				{
					Table table = this.database.CreateTable(this.txtTableName.Text);
					// Keeping the new id lets the caller find the created table through TableId.
					this.tableId = table.Id;
				}
				else
				{
					// In rename mode the typed text is recorded as a name update on the table; the
					// dialog does not assign Name directly.
					this.database.GetTable(this.tableId).AddNameUpdate(this.txtTableName.Text);
				}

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
			try
			{
				this.DialogResult = false;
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

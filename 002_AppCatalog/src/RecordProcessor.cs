/*
 * Checks a mapping from data table columns to record fields, then walks the rows from a start row
 * and turns each non-empty row into one or more record entries. BuildOptions lists the choices for
 * mapping one column: an empty choice, the record's editable fields and the lookup service's extra
 * entries, and it picks the one that matches a cell's text. The constructor checks the table and
 * the mapping first. ProcessRows then runs either as a check that only gathers messages, or as an
 * import that adds entries and values and stamps each new entry with the import time. Mapping
 * index i belongs to table column i + 1, because the first column is never mapped.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace App.Catalog
{
	/// <summary>
	/// Checks and imports the rows of a data table into a record, using a list that maps each table column to a field.
	/// </summary>
	internal class RecordProcessor
	{
		private DataTable table;
		/// <summary>
		/// columnFields[i] is the field id for table column i + 1. Guid.Empty marks an unmapped
		/// column, and RowNumberId marks the column that says how many entries a row yields.
		/// </summary>
		private List<Guid> columnFields;
		/// <summary>
		/// One-based row number where processing begins; the constructor keeps it within
		/// 1..Rows.Count.
		/// </summary>
		private int startRow;
		private Record record;

		internal int StartRow
		{
			get
			{
				return startRow;
			}
			private set
			{
				startRow = value;
			}
		}

		/// <summary>
		/// Returns the fields a column can be mapped to and the one that fits the column's text in the given row.
		/// </summary>
		public static IReadOnlyList<IdentifiedName> GetOptions(Record record, DataTable table, int column, string rowText, out Guid selected)
		{
			// With Guid.Empty as preselected, only the empty option matches that test, and it
			// leaves selected at Guid.Empty, so the choice comes from the cell text alone.
			return GetOptionsFor(record, table, column, rowText, Guid.Empty, out selected);
		}

		public static IReadOnlyList<IdentifiedName> GetOptionsFor(Record record, DataTable table, int column, string rowText, Guid preselected, out Guid selected)
		{
			// Provider creates a new ValueProvider on each read, so every call gets a fresh lookup
			// service.
			return BuildOptions(Provider, record, table, column, rowText, preselected, out selected);
		}

		internal static IReadOnlyList<IdentifiedName> BuildOptions(ILookupService lookup, Record record, DataTable table, int column, string rowText, Guid preselected, out Guid selected)
		{
			List<IdentifiedName> options = new List<IdentifiedName>();
			// The empty option, with id Guid.Empty, stands for leaving the column unmapped.
			options.Add(new IdentifiedName(Guid.Empty, ""));
			IReadOnlyList<IdentifiedName> fields = record.GetFieldList();
			selected = Guid.Empty;
			int row;
			bool isRow = int.TryParse(rowText, out row);
			string cellText = "";
			// rowText is one-based, so "1" reads Rows[0]. Text that is not a number, or an
			// out-of-range row or column, leaves cellText empty, so only the preselected id can be
			// chosen.
			if (isRow && column >= 0 && column < table.Columns.Count && row >= 1 && row <= table.Rows.Count)
			{
				cellText = ((string) table.Rows[row - 1][column]).Trim().ToUpper();
			}
			foreach (IdentifiedName field in fields)
			{
				// Only fields whose current link is editable are offered as mapping targets.
				if (record.GetField(field.Id).CurrentLink.IsEditable)
				{
					options.Add(new IdentifiedName(field.Id, field.Name));
				}
			}
			foreach (FieldDescriptor entry in lookup.Lookups)
			{
				options.Add(new IdentifiedName(entry.EntryId, entry.Label));
			}
			options.Sort();
			// The loop does not stop at a match, so the last match in sorted order wins. If the
			// preselected id sorts before an option whose trimmed, upper-cased name equals the
			// cell text, the named option ends up selected, and the reverse order keeps the
			// preselected id.
			foreach (IdentifiedName option in options)
			{
				if (option.Id == preselected)
				{
					selected = option.Id;
				}
				else if (option.Name.Trim().ToUpper() == cellText && cellText != "")
				{
					selected = option.Id;
				}
			}
			return options;
		}

		/// <summary>
		/// The checks throw on the first failure, in this order: null table, no rows, fewer than
		/// two columns, mapping length not equal to Columns.Count - 1, no mapped columns, then a
		/// start row that is not a number, is below 1, or is above Rows.Count.
		/// </summary>
		public RecordProcessor(DataTable table, List<Guid> columnFields, string startRowText, Record record)
		{
			if (table == null)
			{
				throw new ApplicationException(ResourceStrings.Get(43542));
			}
			if (table.Rows.Count == 0)
			{
				throw new UnlicensedException(ResourceStrings.Get(43571));
			}
			if (table.Columns.Count < 2)
			{
				throw new UnlicensedException(ResourceStrings.Get(43593));
			}
			if (table.Columns.Count - 1 != columnFields.Count)
			{
				throw new ApplicationException(ResourceStrings.Get(43647));
			}
			this.table = table;
			// CountMappedColumns also throws for a unique field, a field mapped twice, or an id
			// the record lacks. It takes the record as a parameter because the record field is
			// only set at the end of the constructor.
			if (CountMappedColumns(columnFields, record) == 0)
			{
				throw new UnlicensedException(ResourceStrings.Get(42469));
			}
			this.columnFields = columnFields;
			int row;
			// For example, "3" with a 10-row table gives StartRow 3, so ProcessRows begins at
			// Rows[2]. "0" or "11" throws.
			if (int.TryParse(startRowText, out row))
			{
				if (row <= 0)
				{
					throw new UnlicensedException(ResourceStrings.Get(42152));
				}
				if (row > table.Rows.Count)
				{
					throw new UnlicensedException(ResourceStrings.Get(42205) + table.Rows.Count.ToString() + ResourceStrings.Get(42018));
				}
				StartRow = row;
			}
			else
			{
				throw new UnlicensedException(ResourceStrings.Get(42031));
			}
			this.record = record;
		}

		/// <summary>
		/// True if every column is mapped to a field.
		/// </summary>
		public bool AllColumnsMapped
		{
			get
			{
				// A mapping with no entries counts as all mapped, but the constructor never allows
				// that.
				foreach (Guid id in columnFields)
				{
					if (id == Guid.Empty)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Checks all rows without importing them and returns the number of rows that would be imported.
		/// </summary>
		public uint ProcessWithReport(out IReadOnlyList<string> messages, out string summary)
		{
			// With checkOnly set, no entries are created, so count is the number of entries an
			// import would make, row copies included.
			uint count = ProcessRows(DateTime.UtcNow, out messages, true);
			// The summary only tells whether any messages were gathered; the messages themselves
			// come back through the out parameter.
			if (messages.Count == 0)
			{
				summary = ResourceStrings.Get(42061);
				return count;
			}
			summary = ResourceStrings.Get(42900);
			return count;
		}

		public uint Process(out IReadOnlyList<string> messages)
		{
			return ProcessAt(DateTime.UtcNow, out messages);
		}

		internal uint ProcessAt(DateTime importTime, out IReadOnlyList<string> messages)
		{
			return ProcessRows(importTime, out messages, false);
		}

		/// <summary>
		/// For each row from StartRow, skips rows with no text in a mapped column and asks
		/// GetRowCount how many entries the row yields. For each copy it fills every record field
		/// from its mapped cell, and in import mode each copy becomes a new entry. A failure in one
		/// field is wrapped with its column, and that exception is wrapped again with the one-based
		/// row number, so the whole run stops at the first exception.
		/// </summary>
		private uint ProcessRows(DateTime importTime, out IReadOnlyList<string> messages, bool checkOnly)
		{
			uint count = 0u;
			List<string> messageList = new List<string>();
			List<RecordEntry> entries = new List<RecordEntry>();
			for (int rowIndex = StartRow - 1; rowIndex < table.Rows.Count; rowIndex++)
			{
				try
				{
					DataRow row = table.Rows[rowIndex];
					if (RowHasValues(row))
					{
						int copies = GetRowCount(rowIndex, row, messageList);
						for (int copy = 0; copy < copies; copy++)
						{
							RecordEntry entry = null;
							// In check-only mode entry stays null. The code below only passes it
							// to AddValue when checkOnly is false.
							if (!checkOnly)
							{
								entry = record.EnsureItem(Guid.NewGuid());
								entries.Add(entry);
							}
							foreach (FieldRecord field in record.GetFields(false))
							{
								int? column = null;
								// A field missing from the mapping gets a null column and is
								// parsed from empty text, so it still goes through special
								// handling and TryParseValue. For example, with mapping [A, Empty,
								// B], field B is at index 2 and reads column 3.
								int index = columnFields.IndexOf(field.ItemId);
								if (index >= 0)
								{
									column = index + 1;
								}
								try
								{
									// The row-number id is skipped here because its column only
									// sets the number of copies.
									if (field.CurrentLink.IsEditable && !IsRowNumberColumn(field.ItemId))
									{
										string text = "";
										if (column.HasValue)
										{
											text = (string) row[column.Value];
											text = text.Trim();
										}
										// Special handling returns true when it has dealt with the
										// text itself. Otherwise the field's sample link parses
										// the text, and in import mode a non-empty parsed value is
										// stored.
										if (!HandleSpecialField(field.ItemId, text, rowIndex, column, entry, checkOnly, messageList))
										{
											string value, error;
											if (field.SampleLink.TryParseValue(text, out value, out error, checkOnly) && !checkOnly && value != "")
											{
												entry.AddValue(field, Guid.NewGuid(), DateTime.UtcNow, value);
											}
											// Parse errors are only reported for mapped columns,
											// because the message needs a column letter.
											if (column.HasValue && error != "")
											{
												AddFieldMessage(rowIndex, column.Value, error, text, field, messageList);
											}
										}
									}
								}
								catch (Exception ex)
								{
									// When column is null, Nullable ToString gives an empty
									// string, so the message has no column number.
									throw new ProcessingException(ResourceStrings.Get(42987) + column.ToString() + ResourceStrings.Get(35217) + ex.Message, ex);
								}
							}
							count++;
						}
					}
				}
				catch (Exception ex)
				{
					throw new ProcessingException(ResourceStrings.Get(42994) + (rowIndex + 1).ToString() + ResourceStrings.Get(35217) + ex.Message, ex);
				}
			}
			// In import mode, an import field is taken from the record's NoteFieldType field, or
			// created when there is none. Every new entry then gets the import time in that field.
			if (!checkOnly)
			{
				// One stamp is shared by all these values. It is two seconds after the current UTC
				// time, so it is later than the values added during the row loop.
				DateTime stamp = DateTime.UtcNow.AddSeconds(2d);
				FieldRecord importField;
				if (!record.HasFieldOfType<NoteFieldType>())
				{
					importField = ImportStepBase.AddRecord(record, Guid.NewGuid());
				}
				else
				{
					importField = record.GetFieldOfType<NoteFieldType>();
				}
				foreach (RecordEntry entry in entries)
				{
					Guid hiddenId = SchemaStepBase.HiddenFieldId;
					Guid sortId = SchemaStepBase.SortFieldId;
					// The sort field is set to true only when both fields exist, the sort field is
					// a BooleanField, and the entry's hidden field has a non-empty latest stored
					// value.
					if (record.HasField(hiddenId) && record.HasField(sortId) && record.GetField(sortId).CurrentLink is BooleanField && entry.Values[hiddenId].StoredValueLatest != "")
					{
						entry.AddValue(record.GetField(sortId), Guid.NewGuid(), stamp, BooleanField.BoolToText(true));
					}
					entry.AddValue(importField, Guid.NewGuid(), stamp, DateFieldDefinition.FormatDate(importTime));
				}
			}
			messages = messageList;
			return count;
		}

		/// <summary>
		/// Counts the non-empty ids in the mapping. The row-number id counts each time it appears.
		/// Every other id must exist in the record, must not be unique and must appear only once,
		/// or the method throws.
		/// </summary>
		private int CountMappedColumns(IReadOnlyList<Guid> fieldIds, Record record)
		{
			int count = 0;
			foreach (Guid id in fieldIds)
			{
				if (id != Guid.Empty)
				{
					if (IsRowNumberColumn(id))
					{
						count++;
					}
					else if (record.HasField(id))
					{
						FieldRecord field = record.GetField(id);
						if (field.SampleLink.IsUnique)
						{
							throw new UnlicensedException(ResourceStrings.Get(42755) + field.DisplayName + ResourceStrings.Get(42779));
						}
						if (CountOccurrences(fieldIds, id) > 1)
						{
							throw new UnlicensedException(ResourceStrings.Get(42509) + field.DisplayName + ResourceStrings.Get(42519));
						}
						count++;
					}
					else
					{
						throw new ApplicationException(ResourceStrings.Get(42605) + id.ToString() + ResourceStrings.Get(42611));
					}
				}
			}
			return count;
		}

		private bool IsRowNumberColumn(Guid id)
		{
			return id == RowNumberId;
		}

		/// <summary>
		/// Returns how many entries a row stands for, as given by the column mapped to the row number.
		/// </summary>
		private int GetRowCount(int rowIndex, DataRow row, List<string> messages)
		{
			for (int column = 1; column < table.Columns.Count; column++)
			{
				int fieldIndex = column - 1;
				if (columnFields[fieldIndex] == RowNumberId)
				{
					string text = (string) row[column];
					int rowCount;
					if (int.TryParse(text, out rowCount))
					{
						if (rowCount > 0)
						{
							return rowCount;
						}
						if (rowCount == 0)
						{
							AddMessage(rowIndex, column, ResourceStrings.Get(41365), text, RowNumberLabel, messages);
							return rowCount;
						}
					}
					AddMessage(rowIndex, column, ResourceStrings.Get(41404), text, RowNumberLabel, messages);
				}
			}
			return 1;
		}

		private int CountOccurrences(IReadOnlyList<Guid> fieldIds, Guid id)
		{
			int count = 0;
			foreach (Guid other in fieldIds)
			{
				if (id == other)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// A row counts only if some mapped column holds non-whitespace text. Unmapped columns and
		/// the first column are ignored.
		/// </summary>
		private bool RowHasValues(DataRow row)
		{
			for (int column = 1; column < table.Columns.Count; column++)
			{
				int fieldIndex = column - 1;
				string text = (string) row[column];
				if (columnFields[fieldIndex] != Guid.Empty && text.Trim() != "")
				{
					return true;
				}
			}
			return false;
		}

		private void AddFieldMessage(int rowIndex, int column, string message, string text, FieldRecord field, List<string> messages)
		{
			AddMessage(rowIndex, column, message, text, field.DisplayName, messages);
		}

		private void AddMessage(int rowIndex, int column, string message, string text, string fieldName, List<string> messages)
		{
			// The row is shown one-based. The column letter is 'A' for table column 1, so column 2
			// gives 'B'. Only one character is built.
			string rowText = (rowIndex + 1).ToString();
			string columnText = ((char) (65 + column - 1)).ToString();
			string line = ResourceStrings.Get(41441) + rowText + ResourceStrings.Get(41452) + columnText + ResourceStrings.Get(41461) + fieldName + ResourceStrings.Get(41458) + message + ResourceStrings.Get(41470) + text + ResourceStrings.Get(41216);
			messages.Add(line);
		}

		/// <summary>
		/// For the note field, empty text counts as handled so nothing is parsed, and any other
		/// text goes to normal parsing. The view-root and state fields go to HandleListField with
		/// their own default id and message. Every other field returns false.
		/// </summary>
		private bool HandleSpecialField(Guid fieldId, string text, int rowIndex, int? column, RecordEntry entry, bool checkOnly, List<string> messages)
		{
			if (fieldId == SchemaStepBase.NoteFieldId)
			{
				if (text == "")
				{
					return true;
				}
				return false;
			}
			if (fieldId == SchemaStepBase.ViewRootId)
			{
				return HandleListField(fieldId, text, rowIndex, column, entry, checkOnly, messages, TaskTableCreator.ScheduleViewId, ResourceStrings.Get(41229));
			}
			return fieldId == SchemaStepBase.StateFieldId && HandleListField(fieldId, text, rowIndex, column, entry, checkOnly, messages, DefaultTableCreator.DetailViewId, ResourceStrings.Get(41249));
		}

		/// <summary>
		/// Sets the default value of a list field when the text is not one of its items.
		/// </summary>
		private bool HandleListField(Guid fieldId, string text, int rowIndex, int? column, RecordEntry entry, bool checkOnly, List<string> messages, Guid defaultId, string message)
		{
			FieldRecord field = record.GetField(fieldId);
			ListReferenceField listField = field.CurrentLink as ListReferenceField;
			if (listField == null)
			{
				return false;
			}
			if (listField.FindRecordByText(text) != null)
			{
				return false;
			}
			if (!checkOnly)
			{
				entry.AddValue(field, Guid.NewGuid(), DateTime.UtcNow, ListReferenceField.FormatGuid(defaultId));
			}
			if (column.HasValue)
			{
				AddFieldMessage(rowIndex, column.Value, message, text, field, messages);
			}
			return true;
		}

		internal static ILookupService Provider
		{
			get
			{
				return new ValueProvider();
			}
		}

		/// <summary>
		/// new Guid throws if the resource text is not in a Guid format, and this runs when the
		/// type is initialized.
		/// </summary>
		internal static readonly Guid RowNumberId = new Guid(ResourceStrings.Get(41284));
		private static readonly string RowNumberLabel = ResourceStrings.Get(41327);

		public class ProcessingException : Exception
		{
			public ProcessingException(string message, Exception innerException) : base(message, innerException)
			{
			}
		}

		/// <summary>
		/// Gives help texts for special fields and one extra mapping option for the row number.
		/// ResolveName builds item lists for the two list fields, and for the sort field it builds
		/// a FieldDescriptor description.
		/// </summary>
		private class ValueProvider : ILookupService
		{
			public string ResolveName(Record record, Guid fieldId)
			{
				if (fieldId == SchemaStepBase.NoteFieldId)
				{
					return ResourceStrings.Get(41343);
				}
				if (fieldId == SchemaStepBase.ViewRootId)
				{
					ListReferenceField listField = record.GetField(fieldId).CurrentLink as ListReferenceField;
					if (listField == null)
					{
						return null;
					}
					return ResourceStrings.Get(41123) + JoinListItems(listField) + ResourceStrings.Get(41160);
				}
				if (fieldId == SchemaStepBase.StateFieldId)
				{
					ListReferenceField listField = record.GetField(fieldId).CurrentLink as ListReferenceField;
					if (listField == null)
					{
						return null;
					}
					return ResourceStrings.Get(40962) + JoinListItems(listField) + ResourceStrings.Get(41011);
				}
				if (fieldId == SchemaStepBase.SortFieldId)
				{
					FieldRecord field = record.GetField(fieldId);
					// The type display name is passed as details and the sort value as summary, so
					// the description starts with the sort value.
					FieldDescriptor descriptor = new FieldDescriptor(fieldId, field.DisplayName, field.CurrentLink.TypeDisplayName, field.CurrentSortValue);
					return descriptor.Description + ResourceStrings.Get(41068);
				}
				return null;
			}

			/// <summary>
			/// Wraps each item's display value in the same resource string on both sides, with a
			/// separator between items, and skips items whose stored value is empty.
			/// </summary>
			private string JoinListItems(ListReferenceField listField)
			{
				string text = "";
				foreach (CymeNex.Database.ValueListItem item in listField.GetListItems(""))
				{
					if (item.StoredValue != "")
					{
						if (text != "")
						{
							text += ResourceStrings.Get(41905);
						}
						text = text + ResourceStrings.Get(36327) + item.DisplayValue + ResourceStrings.Get(36327);
					}
				}
				return text;
			}

			public IReadOnlyList<FieldDescriptor> DefaultOptions
			{
				get
				{
					// The row-number id, which BuildOptions adds to every column's choices.
					return new List<FieldDescriptor>() { new FieldDescriptor(RowNumberId, ResourceStrings.Get(41327), ResourceStrings.Get(41918), "") };
				}
			}

			IReadOnlyList<FieldDescriptor> ILookupService.Lookups
			{
				get
				{
					return DefaultOptions;
				}
			}

			public bool HasValue(Guid fieldId)
			{
				if (fieldId == SchemaStepBase.ViewRootId)
				{
					return true;
				}
				if (fieldId == SchemaStepBase.OwnerFieldId)
				{
					return true;
				}
				if (fieldId == SchemaStepBase.ContactFieldId)
				{
					return true;
				}
				if (fieldId == SchemaStepBase.CreatedFieldId)
				{
					return true;
				}
				if (fieldId == SchemaStepBase.ModifiedFieldId)
				{
					return true;
				}
				return false;
			}

			public string GetLabel(Guid fieldId)
			{
				if (fieldId == SchemaStepBase.ViewRootId)
				{
					return ResourceStrings.Get(41540);
				}
				return null;
			}

			public string GetCode(Guid fieldId)
			{
				if (fieldId == SchemaStepBase.ViewRootId)
				{
					return ResourceStrings.Get(48562);
				}
				return null;
			}

			public ValueProvider()
			{
			}
		}
	}
}

/*
 * Holds one row's recorded values by field id and answers lookups. Calculated fields get a new
 * CalculatedValue on every read, recorded fields get their RecordedValue, and any other field gets
 * the shared EmptyValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNex.Database;

namespace Support
{
	public class RowValues
	{
		Row row;
		Dictionary<Guid, Value> values = new Dictionary<Guid, Value>();

		internal RowValues(Row row) { this.row = row; }

		public Value this[Guid fieldId]
		{
			get
			{
				var field = row.ParentTable.GetTableField(fieldId);
				if (field.IsCalculated) { return new CalculatedValue(row, field.CalculatedDefinition); }
				else if (values.Keys.Contains(fieldId)) { return values[fieldId]; }
				else { return EmptyValue.Instance; }
			}
		}

		internal void SetValue(Guid rowId, Field field, Guid updateId, DateTime updateTime, string storedValue)
		{
			// The RecordedValue is created on the first write to a field and reused for later
			// updates.
			if (!values.Keys.Contains(field.Id)) { values.Add(field.Id, new RecordedValue(field)); }
			((RecordedValue)values[field.Id]).AddUpdate(rowId, updateId, updateTime, storedValue);
			field.FieldDefinition.NotifyValueAdded();
		}
	}
}

/*
 * Defines a calculated date-time field that adds a numeric hours field to a date field of the same
 * row. Both fields are required; they are set directly or resolved from IdPair parameters, and
 * CheckParameters rejects a null in either unless validation is skipped. CalculateStoredValue
 * parses the two source values through their own definitions and formats the sum with a private
 * date-time definition. That definition also handles formatting, parsing, comparing, controls,
 * storage conversion and date handling for the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;
using CymeNex.DataEntry;

namespace Support
{
	internal class CalculatedDateAddHours : FieldDefinitionCalculated
	{
		internal static readonly Guid CalculatedDateAddHoursTypeId = new Guid(StringTable.GetString(34343));

		internal static readonly Guid DateParameterId = new Guid(StringTable.GetString(34498));
		internal static readonly Guid HoursParameterId = new Guid(StringTable.GetString(34541));

		private Field dateField;
		private Field hoursField;
		public override Guid FieldDefinitionTypeId => CalculatedDateAddHoursTypeId;
		public override string Description => StringTable.GetString(34982);
		public override string Guide => StringTable.GetString(35141);

		internal override IReadOnlyList<IdPair> ParameterIdPairs
		{
			get
			{
				List<IdPair> list = new List<IdPair>(1);
				if (dateField != null)
				{
					list.Add(new IdPair(DateParameterId, dateField.Id));
				}
				if (hoursField != null)
				{
					list.Add(new IdPair(HoursParameterId, hoursField.Id));
				}
				return list;
			}
		}

		public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
		{
			get
			{
				return new List<FieldDefinitionProperty>(1)
				{
					new FieldDefinitionProperty(StringTable.GetString(35125), DateParameterId, dateField == null ? Guid.Empty : dateField.Id),
					new FieldDefinitionProperty(StringTable.GetString(35109), HoursParameterId, hoursField == null ? Guid.Empty : hoursField.Id)
				};
			}
		}

		/// <summary>
		/// Formats the computed date, and the value-handling members below delegate to it.
		/// </summary>
		private readonly FieldDefinition_DateTime dateTimeDefinition = new FieldDefinition_DateTime();

		public CalculatedDateAddHours(Field FieldForDate, Field FieldForHours)
		{
			dateField = FieldForDate;
			hoursField = FieldForHours;
			CheckParameters();
		}

		/// <summary>
		/// Unknown parameter ids throw ApplicationException, and a repeated id overwrites the
		/// earlier field.
		/// </summary>
		internal CalculatedDateAddHours(DatabaseContext database, IEnumerable<IdPair> parameters, bool skipValidation = false)
		{
			foreach (IdPair pair in parameters)
			{
				if (pair.FirstId == DateParameterId)
				{
					dateField = database.FindField(pair.SecondId);
				}
				else if(pair.FirstId==HoursParameterId)
				{
					hoursField=database.FindField(pair.SecondId);
				}
				else
				{
					throw new ApplicationException(UnrecognisedConstructionParameterMessage);
				}
			}
			if(!skipValidation)
			{
				CheckParameters();
			}
		}

		private void CheckParameters()
		{
			if (dateField == null)
			{
				throw new ReportDisabledException(StringTable.GetString(35281));
			}
			if (hoursField == null)
			{
				throw new ReportDisabledException(StringTable.GetString(35326));
			}
		}

		public Field Date => dateField;
		public Field Hours => hoursField;
		public override TextAlignment FieldTextAlignment => TextAlignment.Center;

		internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			// The type checks run on each calculation. A date field without the DateTime flag, or
			// an hours field without the Number flag, produces a message text as the stored value.
			if ((dateField.FieldDefinition.ValueAlignment & AccessFlags.DateTime) == 0)
			{
				return StringTable.GetString(35207) + dateField.Name + StringTable.GetString(35259);
			}
			if ((hoursField.FieldDefinition.ValueAlignment & AccessFlags.Number) == 0)
			{
				return StringTable.GetString(34385) + hoursField.Name + StringTable.GetString(34417);
			}
			// Both values are parsed first; only whether the parsed results have values decides
			// the outcome below.
			DateTime? dateTime = dateField.FieldDefinition.ParseDate(row.GetStoredValueLatest(dateField.Id, callDepth), out bool dateValid);
			double? hours = hoursField.FieldDefinition.ParseDouble(row.GetStoredValueLatest(hoursField.Id, callDepth), out bool hoursValid);
			// A missing date gives an empty result, whatever the hours are.
			if(!dateTime.HasValue)
			{
				return "";
			}
			// A missing hours value leaves the date unchanged, and that date is formatted as the
			// result.
			if(!hours.HasValue)
			{
				return dateTimeDefinition.FormatDate(dateTime);
			}
			DateTime value;
			// Fractional hours work: 1.5 added to 10:00 gives 11:30. If the sum falls outside the
			// DateTime range, AddHours throws ArgumentOutOfRangeException, which is rethrown as
			// OverflowException with the original as its inner exception.
			try
			{
				value = dateTime.Value.AddHours(hours.Value);
			}
			catch(ArgumentOutOfRangeException exception)
			{
				throw new OverflowException(StringTable.GetString(34411), exception);
			}
			return dateTimeDefinition.FormatDate(value);
		}

		public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
		{
			if(parameterId==DateParameterId)
			{
				return GetIdentifiersByDataType(table, AccessFlags.DateTime, currentParameterValue);
			}
			if(parameterId==HoursParameterId)
			{
				return GetIdentifiersByDataType(table, AccessFlags.Number, currentParameterValue);
			}
			throw new ApplicationException(StringTable.GetString(45526));
		}

		/// <summary>
		/// Formatting goes through FormatAtDepth with the incremented depth, and success is
		/// reported as true in every case.
		/// </summary>
		internal override string FormatValue(string value, out bool success, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			success = true;
			return dateTimeDefinition.FormatAtDepth(value, callDepth);
		}

		internal override object ParseObject(string value, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return dateTimeDefinition.ParseObject(value, callDepth);
		}

		internal override int CompareValues(string first, string second, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return dateTimeDefinition.CompareValues(first, second, callDepth);
		}

		/// <summary>
		/// Defaults are reported as supported whatever the source fields are.
		/// </summary>
		internal override bool SupportsDefaults(uint callDepth)
		{
			return true;
		}

		internal override IDataEntryControl CreateControl(IControlContainer container, string firstValue, string secondValue, uint callDepth)
		{
			return dateTimeDefinition.CreateControlSafely(container, firstValue, secondValue);
		}

		internal override bool TryConvertToStorage(object value, out string storedValue, out string errorMessage, uint callDepth)
		{
			return dateTimeDefinition.TryConvertToStorage(value, out storedValue, out errorMessage, callDepth);
		}

		internal override AccessFlags ValueAlignment => AccessFlags.DateTime;

		internal override DateTime? ParseDate(string value, out bool success)
		{
			return dateTimeDefinition.ParseDate(value, out success);
		}

		internal override string FormatDate(DateTime? dateTime)
		{
			return dateTimeDefinition.FormatDate(dateTime);
		}
	}
}

/*
 * Defines a calculated check-box field whose value says whether one source field in the same row
 * is blank. The field is built either from a Field or from stored IdPair parameters that are
 * resolved through the database. Both ways run CheckParameters unless validation is skipped, so a
 * missing source field raises ReportDisabledException. CalculateStoredValue reads the latest
 * stored value of the source field. Formatting, parsing, comparing, control creation, storage
 * conversion and boolean handling are all passed to a private check-box definition.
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
	internal class CalculatedBlankIndicator : FieldDefinitionCalculated
	{
		internal static readonly Guid BlankIndicatorTypeId = new Guid(StringTable.GetString(65341));

		internal static readonly Guid FieldParameterId = new Guid(StringTable.GetString(65496));

		private const string FieldLabel = "Field";
		private Field sourceField;
		public override Guid FieldDefinitionTypeId => BlankIndicatorTypeId;
		public override string Description => StringTable.GetString(65248);
		public override string Guide => StringTable.GetString(65178);

		/// <summary>
		/// Gives the single field parameter for persisting, or an empty list when no source field
		/// is set, which can happen after construction with skipValidation.
		/// </summary>
		internal override IReadOnlyList<IdPair> ParameterIdPairs
		{
			get
			{
				List<IdPair> list = new List<IdPair>(1);
				if (sourceField != null)
				{
					list.Add(new IdPair(FieldParameterId, sourceField.Id));
				}
				return list;
			}
		}

		/// <summary>
		/// Always exposes exactly one property; an unset source field is shown as Guid.Empty rather
		/// than left out.
		/// </summary>
		public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
		{
			get
			{
				return new List<FieldDefinitionProperty>(1)
				{
					new FieldDefinitionProperty(StringTable.GetString(36430), FieldParameterId, sourceField == null ? Guid.Empty : sourceField.Id)
				};
			}
		}

		private readonly FieldDefinition_CheckBox checkBoxDefinition = new FieldDefinition_CheckBox();

		public CalculatedBlankIndicator(Field field)
		{
			sourceField = field;
			CheckParameters();
		}

		/// <summary>
		/// Rebuilds the field from stored parameter pairs. Any pair whose first id is not
		/// FieldParameterId aborts with ApplicationException, and a repeated field pair overwrites
		/// the earlier one. If the lookup leaves the field null, CheckParameters rejects it unless
		/// skipValidation is true.
		/// </summary>
		internal CalculatedBlankIndicator(DatabaseContext database, IEnumerable<IdPair> parameters, bool skipValidation = false)
		{
			foreach(IdPair pair in parameters)
			{
				if(pair.FirstId==FieldParameterId)
				{
					sourceField=database.FindField(pair.SecondId);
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
			if(sourceField == null)
			{
				throw new ReportDisabledException(StringTable.GetString(65286));
			}
		}

		public Field Field => sourceField;
		public override TextAlignment FieldTextAlignment => TextAlignment.Center;
		/// <summary>
		/// Trim makes a whitespace-only value count as blank, so "  " and "" both produce
		/// string-table entry 2762, and any other text gives an empty string. The not-blank
		/// indicator returns the same two results the other way round. The incremented depth is
		/// passed on to the source read, so nested calculated lookups share one depth count.
		/// </summary>
		internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			if (row.GetStoredValueLatest(sourceField.Id, callDepth).Trim() == "")
			{
				return StringTable.GetString(2762);
			}
			return "";
		}

		/// <summary>
		/// Only the field parameter has a value list, taken from the table through
		/// GetTableIdentifiers; any other parameter id throws ApplicationException.
		/// </summary>
		public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
		{
			if (parameterId == FieldParameterId)
			{
				return GetTableIdentifiers(table, currentParameterValue);
			}
			throw new ApplicationException(StringTable.GetString(45526));
		}

		internal override string FormatValue(string value, out bool success, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return checkBoxDefinition.FormatValue(value, out success, callDepth);
		}

		internal override object ParseObject(string value, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return checkBoxDefinition.ParseObject(value, callDepth);
		}

		internal override int CompareValues(string first, string second, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return checkBoxDefinition.CompareValues(first, second, callDepth);
		}

		internal override IDataEntryControl CreateControl(IControlContainer container, string firstValue, string secondValue, uint callDepth)
		{
			return checkBoxDefinition.CreateControlSafely(container, firstValue, secondValue);
		}

		internal override bool TryConvertToStorage(object value, out string storedValue, out string errorMessage, uint callDepth)
		{
			return checkBoxDefinition.TryConvertToStorage(value, out storedValue, out errorMessage, callDepth);
		}

		internal override AccessFlags ValueAlignment => AccessFlags.Boolean;

		internal override bool IsTrue(string value)
		{
			return checkBoxDefinition.IsTrue(value);
		}

		internal override string FormatBoolean(bool value)
		{
			return checkBoxDefinition.FormatBoolean(value);
		}
	}
}

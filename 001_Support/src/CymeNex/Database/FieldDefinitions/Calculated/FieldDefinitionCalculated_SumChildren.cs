/*
 * Calculated field that totals one field across the child records that point at the current record
 * through a reference field. Two parameters are bound, either directly or from persisted id pairs:
 * the reference field, and the additive field in the child table. CalculateStoredValue gets the
 * child row ids from the reference definition, skips deleted rows and folds their latest values
 * together with the additive field's NormalizeValue. Formatting, parsing, comparison, editing and
 * the typed Parse/Format members forward to the additive field's definition, so the total displays
 * and sorts like the summed field. When no additive field is bound, those members fall back to
 * fixed results.
 */
using System;
using System.Collections.Generic;
using Support;

namespace CymeNex.Database.FieldDefinitions.Calculated
{
    public class FieldDefinitionCalculated_SumChildren : FieldDefinitionCalculated
    {
        /// <summary>
        /// These ids are parsed from string-table entries once, when the type is initialised. If an
        /// entry is not a valid GUID, initialisation of the whole class throws.
        /// </summary>
        internal static readonly Guid SumChildrenTypeId = new Guid(StringTable.GetString(61875));
        internal static readonly Guid ChildReferenceParameterId = new Guid(StringTable.GetString(61022));
        internal static readonly Guid ChildAdditiveParameterId = new Guid(StringTable.GetString(61049));

        private const string ChildReferenceField_Title = "Child Reference Field";
        private const string ChildAdditiveField_Title = "Child Additive Field";

        /// <summary>
        /// Field whose definition must be a FieldDefinition_Reference for a total to be produced;
        /// its parent table is where the child rows live.
        /// </summary>
        private Field _childReferenceField;
        /// <summary>
        /// Field in the child table whose values are added up; most value-handling members here
        /// forward to its definition.
        /// </summary>
        private Field _childAdditiveField;

        public override Guid FieldDefinitionTypeId => SumChildrenTypeId;

        public override string Description => StringTable.GetString(62903);

        public override string Guide => StringTable.GetString(62893);

        /// <summary>
        /// Persisted (parameter id, field id) pairs; an unbound field is left out, so the list
        /// holds zero to two entries.
        /// </summary>
        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                var kgpList = new List<IdPair>(1);
                if (_childReferenceField != null) kgpList.Add(new IdPair(ChildReferenceParameterId, _childReferenceField.Id));
                if (_childAdditiveField != null) kgpList.Add(new IdPair(ChildAdditiveParameterId, _childAdditiveField.Id));
                return kgpList;
            }
        }

        /// <summary>
        /// Both parameters are always listed, with labels from the string table and Guid.Empty for
        /// an unbound field.
        /// </summary>
        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties => new List<FieldDefinitionProperty>(1)
        {
            new FieldDefinitionProperty(StringTable.GetString(61788), ChildReferenceParameterId, _childReferenceField == null ? Guid.Empty : _childReferenceField.Id),
            new FieldDefinitionProperty(StringTable.GetString(61814), ChildAdditiveParameterId, _childAdditiveField == null ? Guid.Empty : _childAdditiveField.Id),
        };

        /// <summary>
        /// Validates immediately, so a directly built instance has both fields or throws.
        /// </summary>
        public FieldDefinitionCalculated_SumChildren(Field childReferenceField, Field childAdditiveField)
        {
            _childReferenceField = childReferenceField;
            _childAdditiveField = childAdditiveField;

            Validate();
        }
        
        /// <summary>
        /// skipValidation defaults to false here, so callers that omit it get validation. A pair
        /// with an unknown first id throws, and a missing pair leaves its field null.
        /// </summary>
        internal FieldDefinitionCalculated_SumChildren(DatabaseContext kitBaseDatabase, IEnumerable<IdPair> recordFieldsRelationshipIdAndFieldId, bool skipValidation = false)
        {
            foreach (var kgv in recordFieldsRelationshipIdAndFieldId)
            {
                if (kgv.FirstId == ChildReferenceParameterId) _childReferenceField = kitBaseDatabase.FindField(kgv.SecondId);
                else if (kgv.FirstId == ChildAdditiveParameterId) _childAdditiveField = kitBaseDatabase.FindField(kgv.SecondId);
                else throw new ApplicationException(UnrecognisedConstructionParameterMessage);
            }
            if (!skipValidation) Validate();
        }

        /// <summary>
        /// The reference field is checked first, so only the first missing parameter is reported.
        /// </summary>
        private void Validate()
        {
            if (_childReferenceField == null) throw new ReportDisabledException(StringTable.GetString(61793));
            if (_childAdditiveField == null) throw new ReportDisabledException(StringTable.GetString(61704));
            
            // Other children of a parent record is a reference, we sum the values of a particular field in those children.
        }

        public Field ChildReferenceField => _childReferenceField;

        public Field ChildAdditiveField => _childAdditiveField;

        /// <summary>
        /// Aligns like the summed field, falling back to left alignment while none is bound.
        /// </summary>
        public override TextAlignment FieldTextAlignment => _childAdditiveField == null ? TextAlignment.Left : _childAdditiveField.FieldTextAlignment;

        public override bool FieldFillsRemainingSpace => false;

        public override bool FieldIsHyperlink => false;

        /// <summary>
        /// Two checks run before any row is read. If the reference field is not a reference
        /// definition, or the child field is not additive, a message is returned in place of a
        /// total. Otherwise the values of live children are folded in order.
        /// </summary>
        internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);

            var fieldDefinitionReference = _childReferenceField.FieldDefinition as FieldDefinition_Reference;
            if (fieldDefinitionReference == null) return StringTable.GetString(61904) + _childReferenceField.Name + StringTable.GetString(33507);
            // Only additive child fields are summed; otherwise the message is
            // returned in place of a total.
            if (!_childAdditiveField.FieldDefinition.IsAdditive) return StringTable.GetString(61950) + _childAdditiveField.Name + StringTable.GetString(61853);

            // Child ids are those the reference definition links to this row's id through the
            // reference field.
            var childRowIds = fieldDefinitionReference.GetChildIds(_childReferenceField, row.Id);

            // The fold starts from an empty string, so a record with no live children stores an
            // empty total.
            var sum = "";
            for (var i = 0; i < childRowIds.Count; i++)
            {
                // Child rows are fetched from the reference field's own table, which is the table
                // whose records point at this one.
                var childRow = _childReferenceField.ParentTable.GetTableRow(childRowIds[i]);
                // A deleted child contributes nothing. For children holding 2, 3 and a deleted 5,
                // only 2 and 3 are passed to NormalizeValue.
                if (childRow.IsDeleted) continue;

                var val = childRow.GetStoredValueLatest(_childAdditiveField.Id);
                // A child holding this particular string-table value ends the loop early, and that
                // value replaces the whole total.
                if (val == StringTable.GetString(48713)) return StringTable.GetString(48713);

                // Each step combines the running total with one child's value using the summed
                // field's own rules.
                sum = _childAdditiveField.FieldDefinition.NormalizeValue(sum, val);
            }
            return sum;
        }

        /// <summary>
        /// For the reference parameter, the relation field of every relationship of the table is
        /// offered. For the additive parameter, fields of the child table are offered. Any other
        /// parameter id throws.
        /// </summary>
        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == ChildReferenceParameterId)
            {
                var list = new List<IdentifierListItem>();
                for (var i = 0; i < table.Relationships.Count; i++)
                {
                    var r = table.Relationships[i];
                    list.Add(new IdentifierListItem(r.RelationField.Id, r.DisplayName));
                }

                // Add the currentParameterValue to the list, if necessary, so it's displayed to the user.
                if (currentParameterValue != Guid.Empty)
                {
                    // Linear search, so the saved value is appended at most once even if it
                    // matches several entries.
                    var found = false;
                    for (var i = 0; i < list.Count; i++)
                        if (list[i].Id == currentParameterValue)
                            found = true;
                    if (!found)
                    {
                        // A saved choice that is no longer among the relationships is looked up by
                        // id and labelled with its table and field names joined by string-table
                        // text.
                        var f = table.ParentDatabase.FindField(currentParameterValue);
                        list.Add(new IdentifierListItem(currentParameterValue, f.ParentTable.Name + StringTable.GetString(3107) + f.Name + StringTable.GetString(3109)));
                    }
                }
                return list;
            }
            else if (parameterId == ChildAdditiveParameterId)
            {
                // Without a reference field there is no child table, so nothing can be offered
                // yet.
                if (_childReferenceField == null) return new List<IdentifierListItem>();

                var list = new List<IdentifierListItem>();
                foreach (var f in _childReferenceField.ParentTable.GetTableFields(true))
                {
                    // Offers live additive fields, plus the currently chosen field even if it is
                    // deleted or not additive, so the existing choice stays selectable.
                    if (f.FieldDefinition.IsAdditive && !f.IsDeleted || f.Id == currentParameterValue) list.Add(new IdentifierListItem(f.Id, f.Name));
                }
                return list;
            }
            else throw new ApplicationException(StringTable.GetString(45526));
        }

        /// <summary>
        /// Values that begin with this string-table prefix are passed through unchanged and
        /// reported valid. All other values are formatted by the summed field's definition.
        /// </summary>
        internal override string FormatValue(string value, out bool returnValueIsValid, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);

            if (value.StartsWith(StringTable.GetString(33186)))
            {
                returnValueIsValid = true;
                return value;
            }

            return _childAdditiveField.FieldDefinition.FormatValue(value, out returnValueIsValid, callDepth);
        }

        /// <summary>
        /// Applies the same prefix test as FormatValue before handing the string to the summed
        /// field's definition.
        /// </summary>
        internal override object ParseObject(string formattedString, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            if (formattedString.StartsWith(StringTable.GetString(33186))) return null; // Indicates an error.
            return _childAdditiveField.FieldDefinition.ParseObject(formattedString, callDepth);
        }

        internal override int CompareValues(string formattedStringValueA, string formattedStringValueB, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return _childAdditiveField.FieldDefinition.CompareValues(formattedStringValueA, formattedStringValueB, callDepth);
        }

        /// <summary>
        /// The sum is additive only when the reference field is a reference, the child table
        /// differs from the referenced table and the summed field is additive.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                var fieldDefinitionReference = _childReferenceField.FieldDefinition as FieldDefinition_Reference;
                if (fieldDefinitionReference == null) return false;

                var thisFieldParentTable = fieldDefinitionReference.ReferencedTable;

                var thisFieldChildTable = _childAdditiveField.ParentTable;

                // A self-referential reference makes the sum depend on itself, so the field is
                // treated as not additive.
                if (thisFieldParentTable == thisFieldChildTable) return false; // If it's a self referential reference, then all values will be children and parents, which is a cyclic calculation.
                else return _childAdditiveField.FieldDefinition.IsAdditive;
            }
        }

        /// <summary>
        /// Totals combine the same way as the child values, which lets a SumChildren field on a
        /// parent table sum these totals in turn while IsAdditive holds.
        /// </summary>
        internal override string NormalizeValue(string s1, string s2) => _childAdditiveField.FieldDefinition.NormalizeValue(s1, s2);

        internal override bool SupportsSearch(uint callDepth) => false;

        internal override bool SupportsDefaults(uint callDepth) => true;

        /// <summary>
        /// Data entry uses the summed field's own control, at the incremented depth.
        /// </summary>
        internal override IDataEntryControl CreateControl(DataEntry.IControlContainer userInterfaceControlContainer, string dataEntryFormBackupGuid, string initialStoredValue, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return _childAdditiveField.FieldDefinition.CreateControl(userInterfaceControlContainer, dataEntryFormBackupGuid, initialStoredValue, callDepth);
        }

        internal override bool TryConvertToStorage(object sender, out string backupGuid, out string guiDisplayValue, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return _childAdditiveField.FieldDefinition.TryConvertToStorage(sender, out backupGuid, out guiDisplayValue, callDepth);
        }

        /// <summary>
        /// Takes the summed field's type flags, so other calculated fields see the total as that
        /// type. It is None while no field is bound.
        /// </summary>
        internal override AccessFlags ValueAlignment => _childAdditiveField == null ? AccessFlags.None : _childAdditiveField.FieldDefinition.ValueAlignment;
        

        /// <summary>
        /// While no field is bound, IsTrue is false and FormatBoolean gives a fixed string-table
        /// text.
        /// </summary>
        internal override bool IsTrue(string value) => _childAdditiveField == null ? false : _childAdditiveField.FieldDefinition.IsTrue(value);

        internal override string FormatBoolean(bool includeQuestionMark) => _childAdditiveField == null ? StringTable.GetString(45373) : _childAdditiveField.FieldDefinition.FormatBoolean(includeQuestionMark);

        /// <summary>
        /// This and each typed Parse method below forward to the summed field's definition. While
        /// no field is bound they report invalid input and return null, and the matching Format
        /// methods return the same fixed text.
        /// </summary>
        internal override int? ParseInteger(string value, out bool inputValueValid)
        {
            if (_childAdditiveField == null)
            {
                inputValueValid = false;
                return null;
            }
            return _childAdditiveField.FieldDefinition.ParseInteger(value, out inputValueValid);
        }

        internal override string FormatInteger(int? value)
        {
            if (_childAdditiveField == null) return StringTable.GetString(45373);
            return _childAdditiveField.FieldDefinition.FormatInteger(value);
        }

        internal override double? ParseDouble(string value, out bool inputValueValid)
        {
            if (_childAdditiveField == null)
            {
                inputValueValid = false;
                return null;
            }
            return _childAdditiveField.FieldDefinition.ParseDouble(value, out inputValueValid);
        }

        internal override string FormatDouble(double? value)
        {
            if (_childAdditiveField == null) return StringTable.GetString(45373);
            return _childAdditiveField.FieldDefinition.FormatDouble(value);
        }

        internal override decimal? ParseDecimal(string value, out bool inputValueValid)
        {
            if (_childAdditiveField == null)
            {
                inputValueValid = false;
                return null;
            }
            return _childAdditiveField.FieldDefinition.ParseDecimal(value, out inputValueValid);
        }

        internal override string FormatDecimal(decimal? value)
        {
            if (_childAdditiveField == null) return StringTable.GetString(45373);
            return _childAdditiveField.FieldDefinition.FormatDecimal(value);
        }

        internal override DateTime? ParseDate(string value, out bool inputValueValid)
        {
            if (_childAdditiveField == null)
            {
                inputValueValid = false;
                return null;
            }
            return _childAdditiveField.FieldDefinition.ParseDate(value, out inputValueValid);
        }

        internal override string FormatDate(DateTime? value)
        {
            if (_childAdditiveField == null) return StringTable.GetString(45373);
            return _childAdditiveField.FieldDefinition.FormatDate(value);
        }

        internal override DateTime? ParseDateTime(string value, out bool inputValueValid)
        {
            if (_childAdditiveField == null)
            {
                inputValueValid = false;
                return null;
            }
            return _childAdditiveField.FieldDefinition.ParseDateTime(value, out inputValueValid);
        }

        internal override string FormatDateTime(DateTime? value)
        {
            if (_childAdditiveField == null) return StringTable.GetString(45373);
            return _childAdditiveField.FieldDefinition.FormatDateTime(value);
        }
    }
}

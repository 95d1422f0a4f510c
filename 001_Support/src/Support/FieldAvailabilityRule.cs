/*
 * Makes a field's availability depend on a boolean field. When the rule is enabled and the target
 * field's definition has the Boolean flag, ApplyToControl reads the target's latest stored value
 * as true or false. It compares that result with the expected value and marks the AvailabilityNode
 * available or unavailable with the configured style. The static members supply editor choices:
 * eligible fields, the two expected values and all styles. GetFieldCaption turns the settings into
 * a readable sentence.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CymeNex.Database;
using CymeNex.DataEntry;

namespace Support
{
    public class FieldAvailabilityRule : IFieldCaptionProvider
    {
        private CymeNex.Database.Field _TargetField;
        private bool _ExpectedValue;
        private UnavailableStyle _UnavailableStyle;
        private bool _IsEnabled;

        /// <summary>
        /// Only the criteria field is checked for null. The disableIfCriteriaBlank argument is
        /// stored as _IsEnabled, and when that flag is false ApplyToControl always marks the node
        /// available.
        /// </summary>
        public FieldAvailabilityRule(CymeNex.Database.Field fieldSelectiveCriteria, bool selectFieldPredicate, UnavailableStyle unavailableStyle, bool disableIfCriteriaBlank)
        {
            if (fieldSelectiveCriteria == null)
            {
                throw new ReportDisabledException(StringTable.GetString(49063));
            }
            else
            {
                _TargetField = fieldSelectiveCriteria;
                _ExpectedValue = selectFieldPredicate;
                _UnavailableStyle = unavailableStyle;
                _IsEnabled = disableIfCriteriaBlank;
            }
        }

        public CymeNex.Database.Field TargetField
        {
            get { return _TargetField; }
        }

        public bool ExpectedValue
        {
            get { return _ExpectedValue; }
        }

        public UnavailableStyle UnavailableStyle
        {
            get { return _UnavailableStyle; }
        }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
        }

        /// <summary>
        /// Offers fields whose definition has the Boolean flag in ValueAlignment, plus the field
        /// being updated even if it lacks the flag. The field passed as table is always excluded.
        /// </summary>
        public static IReadOnlyList<IdentifierListItem> GetSelectableItems(Field table, Field existingFieldBeingUpdated = null)
        {
            Guid existingFieldBeingUpdated_Id = Guid.Empty;
            if (existingFieldBeingUpdated != null)
            {
                existingFieldBeingUpdated_Id = existingFieldBeingUpdated.Id;
            }

            IReadOnlyList<IdentifierListItem> input = table.ParentTable.GetIdentifierList(existingFieldBeingUpdated_Id, false);

            List<IdentifierListItem> output = new List<IdentifierListItem>();
            foreach (IdentifierListItem fieldIdentifier in input)
            {
                Field field = table.ParentTable.GetTableField(fieldIdentifier.Id);

                if ((field.FieldDefinition.ValueAlignment & AccessFlags.Boolean) != 0 || field == existingFieldBeingUpdated)
                {
                    // exclude the field with this field definition
                    if (fieldIdentifier.Id != table.Id)
                    {
                        output.Add(new IdentifierListItem(fieldIdentifier.Id, fieldIdentifier.Name));
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// A new list is built on each read, with true first and false second.
        /// </summary>
        public static IReadOnlyList<KeyValuePair<bool, string>> ExpectedValueOptions
        {
            get
            {
                List<KeyValuePair<bool, string>> output = new List<KeyValuePair<bool, string>>();
                output.Add(new KeyValuePair<bool, string>(true, ExpectedTrueDescription));
                output.Add(new KeyValuePair<bool, string>(false, ExpectedFalseDescription));
                return output;
            }
        }

        /// <summary>
        /// Lists every enum value in Enum.GetValues order, each paired with the same description
        /// that captions use.
        /// </summary>
        public static IReadOnlyList<KeyValuePair<UnavailableStyle, string>> UnavailableStyleOptions
        {
            get
            {
                List<KeyValuePair<UnavailableStyle, string>> valuesAndDescriptions = new List<KeyValuePair<UnavailableStyle, string>>();

                foreach (UnavailableStyle value in Enum.GetValues(typeof(UnavailableStyle)))
                {
                    valuesAndDescriptions.Add(new KeyValuePair<UnavailableStyle, string>(value, GetUnavailableStyleDescription(value)));
                }

                return valuesAndDescriptions;
            }
        }

        /// <summary>
        /// Builds the caption from StringTable fragments, the target field's display name, the
        /// expected-value text and the style description. Another fragment is appended only when
        /// the rule is disabled.
        /// </summary>
        public string GetFieldCaption(Field fieldFieldSelectiveDefinition)
        {
            string desc = StringTable.GetString(48223) + _TargetField.Name + StringTable.GetString(48206);
            if (_ExpectedValue)
            {
                desc += ExpectedTrueDescription;
            }
            else
            {
                desc += ExpectedFalseDescription;
            }
            desc += StringTable.GetString(48200) + GetUnavailableStyleDescription(_UnavailableStyle) + StringTable.GetString(7013);
            if (!_IsEnabled)
            {
                desc += StringTable.GetString(48226);
            }
            return desc;
        }

        /// <summary>
        /// Ends with exactly one call on the node: MarkAvailable on the node alone, or
        /// MarkUnavailableWith the configured style when the criterion does not match.
        /// </summary>
        internal void ApplyToControl(IValueHistory dataSnapshot, AvailabilityNode visibilitySetter)
        {
            if (_IsEnabled == false)
            {
                visibilitySetter.MarkAvailable();
            }
            else
            {
                // A target without the Boolean flag leaves the control available instead of trying
                // to read a truth value from it.
                if ((_TargetField.FieldDefinition.ValueAlignment & AccessFlags.Boolean) == 0)
                {
                    // not a boolean; give up
                    visibilitySetter.MarkAvailable();
                }
                else
                {
                    string storedCriteria = dataSnapshot.GetStoredValueLatest(_TargetField.Id);
                    bool predicateTest = _TargetField.FieldDefinition.IsTrue(storedCriteria);

                    // For example, with expected value true and a stored value that IsTrue reads
                    // as false, the node is marked unavailable with _UnavailableStyle. When both
                    // sides agree, the node is marked available.
                    if (predicateTest == _ExpectedValue)
                    {
                        visibilitySetter.MarkAvailable();
                    }
                    else
                    {
                        visibilitySetter.MarkUnavailableWith(_UnavailableStyle);
                    }
                }
            }
        }

        /// <summary>
        /// These descriptions are read from StringTable once, when the type is first used, and
        /// shared by the options list and captions.
        /// </summary>
        private static readonly string ExpectedTrueDescription = StringTable.GetString(48170);
        private static readonly string ExpectedFalseDescription = StringTable.GetString(48348);

        private static string GetUnavailableStyleDescription(UnavailableStyle unavailableStyle)
        {
            switch (unavailableStyle)
            {
            case UnavailableStyle.Disabled:
                return StringTable.GetString(48145);
            case UnavailableStyle.Invisible:
                return StringTable.GetString(48152);
            case UnavailableStyle.Removed:
                return StringTable.GetString(48142);
            // Values outside the three named styles, such as an integer cast to the enum, get a
            // generic prefix followed by the value's ToString text.
            default:
                return StringTable.GetString(48182) + unavailableStyle.ToString();
            }
        }
    }
}

/*
 * Describes relationships between tables through a field, and provides the Value kind for
 * calculated fields. RelationshipInfo builds its display text once at construction and sorts by
 * it. CalculatedValue recomputes its stored value from the row on every read, so it has no update
 * history and no update timestamps.
 */
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions.Calculated;
using System;
using System.Collections.Generic;

namespace Support
{
    public class RelationshipInfo : IComparable<RelationshipInfo>
    {
        private Table _parentTable;
        private Table _relationshipTable;
        private Field _relationshipField;
        private string _name;

        public Table FirstTable
        {
            get { return _parentTable; }
            private set { _parentTable = value; }
        }

        public Table SecondTable
        {
            get { return _relationshipTable; }
            private set { _relationshipTable = value; }
        }

        public Field RelationField
        {
            get { return _relationshipField; }
            private set { _relationshipField = value; }
        }

        public string DisplayName
        {
            get { return _name; }
            private set { _name = value; }
        }

        /// <summary>
        /// A self-relationship shows only the field name. Otherwise the display is the other
        /// table's name, a separator, the field name and a closing parenthesis.
        /// </summary>
        internal RelationshipInfo(Table parentTable, Table relationshipTable, Field relationshipField)
        {
            FirstTable = parentTable;
            SecondTable = relationshipTable;
            RelationField = relationshipField;
            if (parentTable == relationshipTable)
            {
                DisplayName = relationshipField.Name;
            }
            else
            {
                DisplayName = relationshipTable.Name + LanguageUtilities.DoubleSpaceSeparator + relationshipField.Name + ")";
            }
        }

        /// <summary>
        /// Orders relationships by display text only, so two relationships with the same text
        /// compare equal.
        /// </summary>
        public int CompareTo(RelationshipInfo other)
        {
            return DisplayName.CompareTo(other.DisplayName);
        }
    }

    internal class CalculatedValue : Value
    {
        private Row _parentRow;
        private FieldDefinitionCalculated _calculatedField;

        public CalculatedValue(Row parentRow, FieldDefinitionCalculated calculatedField)
        {
            _parentRow = parentRow;
            _calculatedField = calculatedField;
        }

        public override string DisplayValueLatest => _calculatedField.FormatDefault(StoredValueLatest);

        public override string EditValueLatest => _calculatedField.FormatChecked(StoredValueLatest);

        public override object SortValueLatest => _calculatedField.ParseDefault(StoredValueLatest);

        public override IEnumerable<UpdateStamp> Updates => _updates;

        /// <summary>
        /// The value is recalculated from the row at the given depth on each call. Arithmetic
        /// overflow yields the "*OVERFLOW" marker instead of throwing.
        /// </summary>
        internal override string GetStoredValueLatest(uint callDepth)
        {
            try { return _calculatedField.CalculateStoredValue(_parentRow, callDepth); }
            catch (OverflowException) { return "*OVERFLOW"; }
        }

        /// <summary>
        /// Calculated values keep no history, so every stamp gives an empty string.
        /// </summary>
        internal override string GetStoredValue(UpdateStamp update)
        {
            return "";
        }

        public override int CompareTo(Value other)
        {
            return _calculatedField.CompareSafely(StoredValueLatest, other.StoredValueLatest);
        }

        /// <summary>
        /// Both return null, so Row's row-wide earliest and latest searches skip calculated fields.
        /// </summary>
        internal override UpdateStamp? EarliestUpdate => null;

        internal override UpdateStamp? LatestUpdate => null;

        /// <summary>
        /// A static list shared by every instance. Nothing in this file adds to it, so Updates is
        /// empty.
        /// </summary>
        static private List<UpdateStamp> _updates = new List<UpdateStamp>();
    }
}

using System;
using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DataEntry;

namespace Support
{
    /// <summary>
    /// Non-graphical base class for search parameters.
    /// </summary>
    public struct SortOptions
    {
        private bool isActive;
        private Guid primaryId;
        private Guid secondaryId;
        private RowSortFilter ordering;

        public SortOptions(bool active)
            : this(active, Guid.Empty, Guid.Empty, null)
        { }

        public SortOptions(bool active, Guid targetTableId, Guid parentTableId)
            : this(active, targetTableId, parentTableId, null)
        { }

        public SortOptions(bool active, RowSortFilter predefinedRowsFilter)
            : this(active, Guid.Empty, Guid.Empty, predefinedRowsFilter)
        { }

        private SortOptions(bool active, Guid targetTableId, Guid parentTableId, RowSortFilter predefinedRowsFilter)
        {
            // A struct constructor must assign every field before it can use a property setter, so
            // the fields are cleared first.
            isActive = false;
            primaryId = Guid.Empty;
            secondaryId = Guid.Empty;
            ordering = null;

            IsActive = active;
            // Both table Ids are kept only when both are set. If either is Guid.Empty, both are
            // stored as Guid.Empty, so a half-given relationship is never kept.
            if ((targetTableId != Guid.Empty) && (parentTableId != Guid.Empty))
            {
                PrimaryId = targetTableId;
                SecondaryId = parentTableId;
            }
            else
            {
                PrimaryId = Guid.Empty;
                SecondaryId = Guid.Empty;
            }
            Ordering = predefinedRowsFilter;
        }

        /// <summary>
        /// Whether to search only selected records when there are selected rows.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        /// <summary>
        /// The target Table Id for this search (should match the related Form).
        /// </summary>
        public Guid PrimaryId
        {
            get { return primaryId; }
            set { primaryId = value; }
        }

        /// <summary>
        /// The parent Table Id when relevant (this locates the relationship, Guid.Empty if not applicable).
        /// </summary>
        public Guid SecondaryId
        {
            get { return secondaryId; }
            set { secondaryId = value; }
        }

        /// <summary>
        /// An optional row filter to be used as a base for the search (will be filtered further by criteria, null if not applicable).
        /// </summary>
        public RowSortFilter Ordering
        {
            get { return ordering; }
            set { ordering = value; }
        }
    }

    /// <summary>
    /// Base class for a search parameter definition inside a search box.
    /// </summary>
    public abstract class FilterCriterion
    {
        /// <summary>
        /// Get the Guid identifier of this search parameter definition.
        /// </summary>
        public abstract Guid CriterionId { get; }

        /// <summary>
        /// Get the controls that make the search box.
        /// </summary>
        public abstract IReadOnlyList<DataEntryField_BASE> CreateFields(Field field, IControlContainer container);

        /// <summary>
        /// Check if the row value falls outside the search criteria.
        /// </summary>
        internal abstract bool Matches(Field field, string storedValue);

        /// <summary>
        /// Clone this search defintion (same values).
        /// </summary>
        internal abstract FilterCriterion Clone();

        /// <summary>
        /// Get a CSV list of the string value.
        /// </summary>
        internal abstract IReadOnlyList<string> Values { get; }

        /// <summary>
        /// Check if this search parameter is actively searching for something.
        /// </summary>
        internal abstract bool HasValue { get; }

        /// <summary>
        /// Converts the search parameter definition to a human readable string.
        /// </summary>
        internal abstract string Describe(Field field);

        /// <summary>
        /// Compare if this object is equal to another (value wise).
        /// </summary>
        /// <param name="other">The other object to compare with.</param>
        /// <returns>True if the objects are equal, otherwise false.</returns>
        public bool IsSameAs(FilterCriterion other)
        {
            // Criteria are equal only when the kind and every value match in order. A Text
            // criterion and a Range criterion never match, even with the same strings.
            if (CriterionId != other.CriterionId)
                return false;

            if (Values.Count != other.Values.Count)
                return false;

            for (int i = 0; i < Values.Count; i++)
            {
                if (Values[i] != other.Values[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The string returned when the search has no valid parameters.
        /// </summary>
        protected string EmptyText
        { get { return "No valid search parameters entered."; } }
    }

    /// <summary>
    /// "Contains" search criterion. It holds one value, the search text, and "" means no search.
    /// </summary>
    internal class TextFilterCriterion : FilterCriterion
    {
        internal static readonly Guid TextId = new Guid("00080844-E8A8-416A-8490-937EB60003A4");

        private string text;

        public override Guid CriterionId
        { get { return TextId; } }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TextFilterCriterion()
        {
            text = "";
        }

        /// <summary>
        /// Constructor given a CSV encoded string.
        /// </summary>
        public TextFilterCriterion(IReadOnlyList<string> csv)
        {
            // Serialized form is exactly one value, the text. Any other count is rejected.
            if (csv.Count != 1)
                throw new ApplicationException("The CSV entry is not a valid KitBase.Data.SearchParameter_Text.");
            text = csv[0];
        }

        /// <summary>
        /// Constructor given a collection of bound controls on a DataEntryForm.
        /// </summary>
        public TextFilterCriterion(IReadOnlyList<DataEntryField_BASE> controls)
        {
            // Expects the single control made by CreateFields. The control's value must be a
            // string, or the cast throws.
            if (controls.Count != 1)
                throw new ApplicationException("The IReadOnlyList of DataEntryFields is not a valid KitBase.Data.SearchParameter_Text.");
            text = (string)controls[0].CurrentValue;
        }

        internal override IReadOnlyList<string> Values
        { get { return new List<string>() { text }; } }

        public override IReadOnlyList<DataEntryField_BASE> CreateFields(Field field, IControlContainer parent)
        {
            FieldDefinition_Text ft = new FieldDefinition_Text();
            // The search box always uses a plain text control, whatever the field's own type is,
            // so any typed text can be entered.
            IDataEntryControl i = ft.CreateControlSafely(parent, "SearchParameterText", text);

            DataEntryFieldUnbound fp = new DataEntryFieldUnbound();
            fp.Bind(i);

            return new List<DataEntryFieldUnbound>() { fp };
        }

        internal override bool HasValue
        { get { return text != ""; } }

        internal override string Describe(Field field)
        {
            if (HasValue)
                return "“" + text + "”";
            else
                return EmptyText;
        }

        /// <summary>
        /// Returns true when the row should be excluded, that is, when the formatted value does not
        /// contain the text. The test ignores case under the current culture. Empty text is found
        /// in any string, so it excludes nothing.
        /// </summary>
        internal override bool Matches(Field field, string value)
        {
            try
            {
                return field.FieldDefinition.FormatChecked(value).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) < 0;
            }
            catch (ReportUnavailableException)
            {
                // A value that cannot be formatted is kept rather than excluded.
                return false;
            }
        }

        internal override FilterCriterion Clone()
        {
            return new TextFilterCriterion() { text = text };
        }
    }

    /// <summary>
    /// The "None" criterion. It has no values and no controls, and never excludes a row.
    /// </summary>
    internal class EmptyFilterCriterion : FilterCriterion
    {
        internal static readonly Guid EmptyId = new Guid("000814B0-57A9-4E22-BB26-AE3B39F6428D");

        public override Guid CriterionId
        { get { return EmptyId; } }

        /// <summary>
        /// Search parameter definitions (as CSV).
        /// None, no parameters defined.
        /// </summary>
        internal override IReadOnlyList<string> Values
        { get { return new List<string>(); } }

        public override IReadOnlyList<DataEntryField_BASE> CreateFields(Field field, IControlContainer parent)
        {
            return new List<DataEntryField>();
        }

        internal override bool HasValue
        { get { return false; } }

        internal override string Describe(Field field)
        {
            return EmptyText;
        }

        internal override FilterCriterion Clone()
        {
            return new EmptyFilterCriterion();
        }

        internal override bool Matches(Field field, string value)
        {
            return false;
        }
    }

    /// <summary>
    /// "Within Range" criterion. Both bounds are held as stored values, and "" means that side is
    /// open.
    /// </summary>
    internal class RangeFilterCriterion : FilterCriterion
    {
        internal static readonly Guid RangeId = new Guid("000808A7-1B23-49F4-8F13-F63AC2874CCF");

        private string startValue;
        private string endValue;

        public override Guid CriterionId
        { get { return RangeId; } }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RangeFilterCriterion()
        {
            startValue = "";
            endValue = "";
        }

        /// <summary>
        /// Constructor given a CSV encoded string.
        /// </summary>
        public RangeFilterCriterion(IReadOnlyList<string> csv)
        {
            // Serialized form is exactly two values, start then end.
            if (csv.Count != 2)
                throw new ApplicationException("The CSV entry is not a valid KitBase.Data.SearchParameter_Range.");
            startValue = csv[0];
            endValue = csv[1];
        }

        /// <summary>
        /// Constructor given a collection of bound controls on a DataEntryForm.
        /// </summary>
        public RangeFilterCriterion(Field field, IReadOnlyList<DataEntryField_BASE> controls)
        {
            // Expects the two controls made by CreateFields, top (start) then bottom (end).
            if (controls.Count != 2)
                throw new ApplicationException("The IReadOnlyList of DataEntryFields is not a valid KitBase.Data.SearchParameter_Range.");

            // Control values are converted to the field's storage encoding, so that Matches can
            // compare them with stored row values through the field definition.
            ConvertToStored(field, controls[0].CurrentValue, out startValue);
            ConvertToStored(field, controls[1].CurrentValue, out endValue);
        }

        /// <summary>
        /// Search parameter definitions (as CSV).
        /// </summary>
        internal override IReadOnlyList<string> Values
        { get { return new List<string>() { startValue, endValue }; } }

        public override IReadOnlyList<DataEntryField_BASE> CreateFields(Field field, IControlContainer parent)
        {
            List<DataEntryField> back = new List<DataEntryField>();

            FieldDefinition f = field.FieldDefinition;

            // Both bound controls use the field's own definition, so a range is entered in the
            // same format as the field itself.
            IDataEntryControl i = f.CreateControlSafely(parent, "SearchParameterRange_Top", startValue);
            IDataEntryControl j = f.CreateControlSafely(parent, "SearchParameterRange_Bottom", endValue);

            DataEntryField dfTop = new DataEntryField(field.ParentTable, field.Id);
            dfTop.Bind(i);
            DataEntryField dfBottom = new DataEntryField(field.ParentTable, field.Id);
            dfBottom.Bind(j);

            back.Add(dfTop);
            back.Add(dfBottom);

            return back;
        }

        internal override bool HasValue
        { get { return (startValue != "") || (endValue != ""); } }

        internal override string Describe(Field field)
        {
            // Each of the four cases of set or open bounds gets its own wording. Both open gives
            // EmptyText.
            if (startValue != "")
            {
                if (endValue != "")
                    return "”" + field.FieldDefinition.FormatChecked(startValue) + "” To “" + field.FieldDefinition.FormatChecked(endValue) + "”";
                else
                    return "Starting With “" + field.FieldDefinition.FormatChecked(startValue) + "”";
            }
            else
            {
                if (endValue != "")
                    return "Ending With “" + field.FieldDefinition.FormatChecked(endValue) + "”";
                else
                    return EmptyText;
            }
        }

        /// <summary>
        /// Returns true when the row should be excluded. The bounds are inclusive: a value equal to
        /// start or end is kept. For example, with start 5 and end 10, 4 and 11 are excluded and 5
        /// and 10 are kept.
        /// </summary>
        internal override bool Matches(Field field, string value)
        {
            FieldDefinition f = field.FieldDefinition;

            if ((startValue != "") && (f.CompareSafely(value, startValue) < 0))
                return true;

            if ((endValue != "") && (f.CompareSafely(value, endValue) > 0))
                return true;

            return false;
        }

        internal override FilterCriterion Clone()
        {
            return new RangeFilterCriterion() { startValue = startValue, endValue = endValue };
        }

        /// <summary>
        /// Converts a string to the proper encoding for a given field.
        /// </summary>
        private void ConvertToStored(Field field, object value, out string ret)
        {
            try
            {
                FieldDefinition f = field.FieldDefinition;

                string Display;
                f.TryConvertToStorageSafely(value, out ret, out Display);
            }
            catch (ReportUnavailableException)
            {
                // If conversion fails, that bound becomes "" and so is open.
                ret = "";
            }
        }
    }

    /// <summary>
    /// Factory for search parameter definitions.
    /// </summary>
    internal class FilterCriterionFactory
    {
        /// <summary>
        /// Lazily created single instance. The getter has no locking.
        /// </summary>
        static private FilterCriterionFactory instance;

        static public FilterCriterionFactory Instance
        {
            get
            {
                if (instance == null)
                    instance = new FilterCriterionFactory();
                return instance;
            }
        }

        /// <summary>
        /// The Id picks the criterion kind. Unknown Ids throw, so callers must pass one of the
        /// three known Ids.
        /// </summary>
        public FilterCriterion CreateFromEntries(Field field, Guid id, IReadOnlyList<DataEntryField_BASE> controls)
        {
            if (id == EmptyFilterCriterion.EmptyId)
                return new EmptyFilterCriterion();
            else if (id == TextFilterCriterion.TextId)
                return new TextFilterCriterion(controls);
            else if (id == RangeFilterCriterion.RangeId)
                return new RangeFilterCriterion(field, controls);

            throw new ApplicationException("Invalid Id.");
        }

        public FilterCriterion CreateFromId(Guid id)
        {
            if (id == EmptyFilterCriterion.EmptyId)
                return new EmptyFilterCriterion();
            else if (id == TextFilterCriterion.TextId)
                return new TextFilterCriterion();
            else if (id == RangeFilterCriterion.RangeId)
                return new RangeFilterCriterion();

            throw new ApplicationException("Invalid Id.");
        }

        public FilterCriterion CreateFromValues(Guid id, IReadOnlyList<string> csv)
        {
            if (id == EmptyFilterCriterion.EmptyId)
                return new EmptyFilterCriterion();
            else if (id == TextFilterCriterion.TextId)
                return new TextFilterCriterion(csv);
            else if (id == RangeFilterCriterion.RangeId)
                return new RangeFilterCriterion(csv);

            throw new ApplicationException("Invalid Id.");
        }

        /// <summary>
        /// Default kind for a field: Contains when the field is searchable, otherwise a range when
        /// it is defaultable, otherwise None.
        /// </summary>
        public FilterCriterion CreateForField(Field field)
        {
            if (field.FieldDefinition.CanSearch())
                return new TextFilterCriterion();
            if (field.FieldDefinition.IsDefaultable())
                return new RangeFilterCriterion();
            return new EmptyFilterCriterion();
        }

        /// <summary>
        /// Get the valid search definitions for a given field.
        /// </summary>
        public IReadOnlyList<IdentifierListItem> GetAvailableOptions(Field field, Guid currentSelectedId)
        {
            List<IdentifierListItem> back = new List<IdentifierListItem>();

            FieldDefinition f = field.FieldDefinition;

            // None is offered only when the field supports neither search kind, or when None is
            // already selected.
            if ((!f.CanSearch() && !f.IsDefaultable()) || (currentSelectedId == EmptyFilterCriterion.EmptyId)) // Force "None" as an available option if it is in use.
                back.Add(new IdentifierListItem(EmptyFilterCriterion.EmptyId, ""));

            // A kind already in use stays offered even if the field no longer supports it, so the
            // current choice is always in the list.
            if (f.CanSearch() || (currentSelectedId == TextFilterCriterion.TextId))
                back.Add(new IdentifierListItem(TextFilterCriterion.TextId, "Contains"));

            if (f.IsDefaultable() || (currentSelectedId == RangeFilterCriterion.RangeId))
                back.Add(new IdentifierListItem(RangeFilterCriterion.RangeId, "Within Range"));

            // The list is never returned empty. None is added as a fallback.
            if (back.Count == 0)
                back.Add(new IdentifierListItem(EmptyFilterCriterion.EmptyId, ""));

            return back;
        }
    }
}

/*
 * The filter state of one field in a view: pinned and enabled flags, a FilterCondition, and a list
 * of selected raw values. A value is excluded when the condition rejects it, or when selections
 * exist and the value is not among them. An empty selection list therefore means no restriction.
 * As an IComparer, an entry orders picker items by the field's comparison of stored values.
 */
using System;
using System.Collections.Generic;
using CymeNex.Design.View;

namespace App.Catalog
{
    internal class ViewFilterEntry : IComparer<ViewFilterListItem>
    {
        private FieldRecord field;

        private bool isPinned;

        private bool isEnabled;

        private FilterCondition condition;

        private List<string> selectedValues;

        public FieldRecord Field
        {
            get
            {
                return field;
            }
        }

        public bool IsPinned
        {
            get
            {
                return isPinned;
            }

            set
            {
                isPinned = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled = value;
            }
        }

        public string FieldName
        {
            get
            {
                return field.DisplayName;
            }
        }

        public ViewFilterEntry(FieldRecord field, bool isPinned): this(field, isPinned, true)
        {
        }

        public ViewFilterEntry(FieldRecord field, bool isPinned, bool isEnabled)
        {
            this.field = field;
            this.isPinned = isPinned;
            this.isEnabled = isEnabled;
            // Starts with the default condition the factory produces for this field.
            ResetCondition();
            selectedValues = new List<string>();
        }

        public ViewFilterEntry(ViewFilterEntry other)
        {
            field = other.field;
            isPinned = other.isPinned;
            isEnabled = other.isEnabled;
            selectedValues = new List<string>();
            // Cloning the condition and building a new selection list keep later edits on the copy
            // away from the original.
            condition = other.condition.Clone();
            foreach (string text in other.selectedValues)
            {
                selectedValues.Add(text);
            }
        }

        public bool HasCondition
        {
            get
            {
                // True when the condition holds a value or at least one value is selected.
                // ViewFilterSet uses this to decide which entries appear in its description parts.
                return condition.HasValue || selectedValues.Count != 0;
            }
        }

        public string DisplayText
        {
            get
            {
                // With no selections the condition describes itself. Several selections collapse
                // to a fixed label, and a single empty selection shows "(None)".
                if (selectedValues.Count == 0)
                {
                    return condition.Describe(field);
                }

                if (selectedValues.Count > 1)
                {
                    return "(Selected Items)";
                }

                if (selectedValues[0] == "")
                {
                    return "(None)";
                }

                return field.ConvertToDisplay(selectedValues[0]);
            }
        }

        public IReadOnlyList<string> SelectedValues
        {
            get
            {
                return selectedValues;
            }
        }

        internal void ResetCondition()
        {
            condition = CriterionFactory.Instance.CreateDefault(field);
        }

        internal FilterCondition Condition
        {
            get
            {
                return condition;
            }

            set
            {
                condition = value;
            }
        }

        internal void ClearSelections()
        {
            // The list is replaced rather than cleared, so a list obtained earlier from
            // SelectedValues keeps its old contents.
            selectedValues = new List<string>();
        }

        internal void SelectValue(string value)
        {
            // Duplicates are ignored, so each value appears at most once.
            if (selectedValues.Contains(value))
            {
                return;
            }

            selectedValues.Add(value);
        }

        internal bool IsValueSelected(string value)
        {
            return selectedValues.Contains(value);
        }

        /// <summary>
        /// Example: with selections ["a"] and a condition that keeps everything, "a" is kept and
        /// "b" is excluded. With no selections, only the condition decides.
        /// </summary>
        internal bool IsValueExcluded(string value)
        {
            if (condition.ExcludesValue(field, value))
            {
                return true;
            }

            if (selectedValues.Count == 0)
            {
                return false;
            }

            return !IsValueSelected(value);
        }

        public int Compare(ViewFilterListItem x, ViewFilterListItem y)
        {
            // The field's comparison decides first; the culture-sensitive string comparison only
            // breaks its ties.
            int result = Field.Compare(x.StoredValue, y.StoredValue);
            if (result != 0)
            {
                return result;
            }

            return x.StoredValue.CompareTo(y.StoredValue);
        }
    }
}

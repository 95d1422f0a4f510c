using System;
using System.Collections.Generic;
using CymeNex.Database;

namespace CymeNex.Design.View
{
    /// <summary>
    /// Container for a ViewGroup List Item (Group column, value).
    /// </summary>
    public class ViewGroupListItem : IComparable<ViewGroupListItem>
    {
        private string substituteDisplayValue;
        private Field groupField;
        private string groupStoredValue;

        /// <summary>
        /// The ViewGroup Column Field associated with this list item, null if this is an ungrouped collection.
        /// </summary>
        public Field ViewGroupField
        {
            get { return groupField; }
            private set { groupField = value; }
        }

        /// <summary>
        /// The Stored Value of this list item, returns string.Empty if this list item represents an ungrouped collection.
        /// </summary>
        public string StoredValue
        {
            get { return groupStoredValue; }
            private set { groupStoredValue = value; }
        }

        /// <summary>
        /// The Display Value (pretty value) of this list item, or the DisplayValueSubstitute when ViewGroupField is null.
        /// </summary>
        public string DisplayValue
        { get { if (ViewGroupField == null) return substituteDisplayValue; return ViewGroupField.FormatStoredValue(StoredValue); } }

        /// <summary>
        /// The name of this list item (used for header display since the column of each list will be the same).
        /// </summary>
        public string Name
        { get { if (ViewGroupField == null) return DisplayValue; if (DisplayValue == "") return ViewGroupField.Name + "(Empty)"; return ViewGroupField.Name + ": " + DisplayValue; } }

        /// <summary>
        /// The Identifier (Guid: Stored Value) of this list item - used as a unique identifier but human readable (shown as tooltip).
        /// </summary>
        public string Identifier
        { get { if (ViewGroupField == null) return ": " + StoredValue; return ViewGroupField.Id.ToString("B") + ": " + StoredValue; } }

        /// <summary>
        /// The first letter of the ViewGroupField used as an icon substitute.
        /// </summary>
        public string IconSubstitute
        { get { if (ViewGroupField == null) return ""; if (DisplayValue.Length == 0) return ""; return DisplayValue.Substring(0, 1); } }

        /// <summary>
        /// Create a list item for a ViewGroup collection.
        /// </summary>
        /// <param name="viewGroupField">The ViewGroup Column Field associated with this list item, null if this is an ungrouped collection.</param>
        /// <param name="storedValue">The Stored Value of this list item, use string.Empty if this list item represents an ungrouped collection.</param>
        public ViewGroupListItem(Field viewGroupField, string storedValue)
            : this(viewGroupField, storedValue, "")
        {
        }

        /// <summary>
        /// Create a list item for a ViewGroup collection.
        /// </summary>
        /// <param name="viewGroupField">The ViewGroup Column Field associated with this list item, null if this is an ungrouped collection.</param>
        /// <param name="storedValue">The Stored Value of this list item, use string.Empty if this list item represents an ungrouped collection.</param>
        /// <param name="displayValueSubstitute">The Display Value (pretty value) of this list item used only when ViewGroupField is null.</param>
        public ViewGroupListItem(Field viewGroupField, string storedValue, string displayValueSubstitute)
        {
            ViewGroupField = viewGroupField;
            StoredValue = storedValue;
            substituteDisplayValue = displayValueSubstitute;
        }

        /// <summary>
        /// Comparison for sorting purposes.
        /// </summary>
        /// <param name="other">The object to compare this ViewGroupListItem against.</param>
        /// <returns>0 if the objects are equal, negative if this object sorts before the other, otherwise positive.</returns>
        public int CompareTo(ViewGroupListItem other)
        {
            // Items are ordered by group field name first, so the ungrouped item (field name "")
            // sorts before every grouped item.
            int retVal = ViewGroupFieldName.CompareTo(other.ViewGroupFieldName);
            if (retVal == 0)
            {
                int CompareVal = 0;
                // With no group field the stored values are not compared, and the display
                // substitute alone decides the order.
                if (ViewGroupField != null)
                    CompareVal = ViewGroupField.Compare(StoredValue, other.StoredValue);
                // A tie under the field's own comparison falls back to the formatted text, so
                // values the field counts as equal still get a stable order.
                if (CompareVal == 0)
                    return DisplayValue.CompareTo(other.DisplayValue);
                else
                    return CompareVal;
            }
            else
                return retVal;
        }

        /// <summary>
        /// Check if the container contains an item matching the search term (by Identifier).
        /// </summary>
        /// <param name="container">The container to examine.</param>
        /// <param name="other">The object to find in the container.</param>
        /// <returns>True if the item is found, otherwise false.</returns>
        public static bool CollectionContainsViewGroup(IEnumerable<ViewGroupListItem> container, ViewGroupListItem other)
        {
            // Matching is by Identifier, which joins the field Id and the stored value. Two
            // ungrouped items with the same stored value therefore match even if their display
            // substitutes differ.
            foreach (var g in container)
            {
                if (g.Identifier == other.Identifier)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Access the Name of the ViewGroupField Field.
        /// </summary>
        private string ViewGroupFieldName
        {
            get
            {
                if (ViewGroupField == null)
                    return "";
                else
                    return ViewGroupField.Name;
            }
        }
    }
}

using System;

namespace CymeNex.Design.View
{
    /// <summary>
    /// Container for a View List Item (represents a single view).
    /// </summary>
    public class ViewListItem : IComparable<ViewListItem>
    {
        private Guid id;
        private string itemName;

        /// <summary>
        /// The View ID.
        /// </summary>
        public Guid ViewId
        {
            get { return id; }
            private set { id = value; }
        }

        /// <summary>
        /// The name of this list item.
        /// </summary>
        public string Name
        {
            get { return itemName; }
            set { itemName = value; }
        }

        /// <summary>
        /// Create a list item for a View.
        /// </summary>
        /// <param name="viewId">The View ID for this list item.</param>
        /// <param name="name">The name of this list item.</param>
        public ViewListItem(Guid viewId, string name)
        {
            ViewId = viewId;
            Name = name;
        }

        /// <summary>
        /// Comparison for sorting purposes.
        /// </summary>
        /// <param name="other">The object to compare this ViewListItem against.</param>
        /// <returns>0 if the objects are equal, negative if this object sorts before the other, otherwise positive.</returns>
        public int CompareTo(ViewListItem other)
        {
            // Name is compared first and the Guid breaks ties, so two views with the same name
            // still get a fixed order and compare equal only when the Id also matches.
            int retVal = Name.CompareTo(other.Name);
            if (retVal == 0)
                return ViewId.CompareTo(other.ViewId);
            else
                return retVal;
        }
    }
}

/*
 * Keeps the edited strings as StringItem rows, so a view can bind to them and add, remove and
 * reorder them by reference. Strings reads the texts back in their current order. MoveUp and
 * MoveDown expect IsCanMoveUp or IsCanMoveDown to have returned true first.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// The editable, ordered list of strings behind a StringCollectionView.
    /// </summary>
    public class StringListModel
    {
        private List<StringItem> items = new List<StringItem>();

        public StringListModel()
        {
        }

        /// <summary>
        /// A null array gives an empty list. A null entry is kept as a row with null text.
        /// </summary>
        public StringListModel(string[] strings)
        {
            if (strings != null)
            {
                foreach (string s in strings)
                {
                    items.Add(new StringItem { Text = s });
                }
            }
        }

        public List<StringItem> Items
        {
            get { return items; }
        }

        public string[] Strings
        {
            get { return items.Select(i => i.Text).ToArray(); }
        }

        public void Add()
        {
            items.Add(new StringItem { Text = string.Empty });
        }

        /// <summary>
        /// Rows are matched by reference, so removing one row leaves another row with equal text in
        /// place.
        /// </summary>
        public void Remove(StringItem item)
        {
            items.Remove(item);
        }

        public bool IsCanMoveUp(StringItem item)
        {
            return items.IndexOf(item) > 0;
        }

        public bool IsCanMoveDown(StringItem item)
        {
            int i = items.IndexOf(item);
            return i >= 0 && i < items.Count - 1;
        }

        /// <summary>
        /// Precondition: IsCanMoveUp is true. On the first row the item would be inserted at index
        /// -1, which throws.
        /// </summary>
        public void MoveUp(StringItem item)
        {
            int i = items.IndexOf(item);
            items.RemoveAt(i);
            items.Insert(i - 1, item);
        }

        /// <summary>
        /// Precondition: IsCanMoveDown is true. That check also rules out an item not in the list,
        /// whose IndexOf is -1.
        /// </summary>
        public void MoveDown(StringItem item)
        {
            int i = items.IndexOf(item);
            items.RemoveAt(i);
            items.Insert(i + 1, item);
        }

        public class StringItem
        {
            public string Text { get; set; }
        }
    }
}

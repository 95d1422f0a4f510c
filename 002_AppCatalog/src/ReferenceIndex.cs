using System;
using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// Indexes the items of a table by the parent item they reference
    /// </summary>
    internal class ReferenceIndex
    {
        /// <summary>
        /// The child item ids for each parent id
        /// </summary>
        private Dictionary<Guid, List<Guid>> childrenByParent;
        /// <summary>
        /// The list returned for parents without children
        /// </summary>
        private IReadOnlyList<Guid> noChildren = new List<Guid>();

        /// <summary>
        /// Initializes this <see cref="ReferenceIndex" /> object.
        /// </summary>
        /// <param name="field">The list reference field that links children to their parent.</param>
        public ReferenceIndex(FieldRecord field)
        {
            // Only a list reference can be indexed; any other link kind throws.
            ListReferenceField list = field.CurrentLink as ListReferenceField;
            if (list == null)
                throw new ApplicationException(ResourceStrings.Get(8480));
            childrenByParent = new Dictionary<Guid, List<Guid>>();
            // The index is a snapshot of the items present at construction; later changes are not
            // reflected.
            foreach (RecordEntry entry in field.Owner.Items)
            {
                // The latest stored value is used for each item; a value that does not parse as a
                // parent id leaves the item out.
                string stored = entry.Values[field.ItemId].StoredValueLatest;
                bool valid;
                Guid? parentId = list.TryParseGuid(stored, out valid);
                // Flagged items are left out, matching the way rendering skips them.
                if (parentId.HasValue && !entry.Flag)
                {
                    if (!childrenByParent.ContainsKey(parentId.Value))
                        childrenByParent.Add(parentId.Value, new List<Guid>());
                    // Children are kept in item enumeration order; an item listed twice would be
                    // added twice.
                    childrenByParent[parentId.Value].Add(entry.Id2);
                }
            }
        }

        /// <summary>
        /// Gets the ids of the items that reference the given parent.
        /// </summary>
        /// <param name="parentId">The parent item id.</param>
        /// <returns>The child ids, or an empty list.</returns>
        public IReadOnlyList<Guid> GetChildren(Guid parentId)
        {
            // The returned list is the internal one and is not copied.
            List<Guid> children;
            if (childrenByParent.TryGetValue(parentId, out children))
                return children;
            // Parents without children share one empty list.
            return noChildren;
        }
    }
}

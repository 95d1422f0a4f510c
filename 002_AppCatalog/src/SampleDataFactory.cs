using System;

namespace App.Catalog
{
    /// <summary>
    /// Builds fields and items in a fresh in-memory session
    /// </summary>
    internal class SampleDataFactory
    {
        /// <summary>
        /// The session holding the data
        /// </summary>
        private DataSession session;
        /// <summary>
        /// The record the fields and items are added to
        /// </summary>
        private Record root;

        /// <summary>
        /// Initializes this <see cref="SampleDataFactory" /> object.
        /// </summary>
        public SampleDataFactory()
        {
            // Each factory uses its own session with a new id, so samples from different factories
            // never share data.
            session = new DataSession(Guid.NewGuid());
            root = session.RecordFor(Guid.NewGuid());
        }

        /// <summary>
        /// Gets the record the fields and items are added to
        /// </summary>
        public Record Root
        {
            get
            {
                return root;
            }
        }

        /// <summary>
        /// Adds a text field with the given name.
        /// </summary>
        public FieldRecord CreateRecord(string name)
        {
            // The field gets a short text link and its name as a value, each stamped with a new id
            // and the current UTC time.
            FieldRecord field = root.EnsureField(Guid.NewGuid());
            field.AddLink(Guid.NewGuid(), DateTime.UtcNow, new ShortTextField());
            field.AddValue(Guid.NewGuid(), DateTime.UtcNow, name);
            return field;
        }

        /// <summary>
        /// Adds an integer field with the given name.
        /// </summary>
        public FieldRecord CreateAdditiveRecord(string name)
        {
            FieldRecord field = root.EnsureField(Guid.NewGuid());
            // This builds the same way as CreateRecord but with an integer link, so the field can
            // be summed.
            field.AddLink(Guid.NewGuid(), DateTime.UtcNow, new IntegerFieldDefinition());
            field.AddValue(Guid.NewGuid(), DateTime.UtcNow, name);
            return field;
        }

        /// <summary>
        /// Adds a new item.
        /// </summary>
        public RecordEntry CreateChangeSet()
        {
            return root.EnsureItem(Guid.NewGuid());
        }

        /// <summary>
        /// Sets the value of a field for an item.
        /// </summary>
        public void SetFieldValue(RecordEntry entry, FieldRecord field, string value)
        {
            // Each change is added with a new id and timestamp, not written in place.
            entry.AddValue(field, Guid.NewGuid(), DateTime.UtcNow, value);
        }

        /// <summary>
        /// Flags an item as deleted.
        /// </summary>
        public void MarkDeleted(RecordEntry entry)
        {
            // Deletion is a flag, so the item stays in the record and its values stay readable.
            entry.AddFlag(Guid.NewGuid(), DateTime.UtcNow, true);
        }
    }
}

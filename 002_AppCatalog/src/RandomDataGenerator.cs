using System;
using System.Collections.Generic;
using System.Text;

namespace App.Catalog
{
    /// <summary>
    /// Generates random data in the form of new fields, field values and items.
    ///
    /// This class is useful for stress-testing.
    /// </summary>
    internal class RandomDataGenerator
    {
        /// <summary>
        /// With a fixed seed, field sample values and names repeat between runs. The Guids and
        /// timestamps do not.
        /// </summary>
        private System.Random random;

        /// <summary>
        /// Create a new RandomDataGenerator with the specified random number generator seed.
        /// </summary>
        /// <param name="seed">Random number generator seed.</param>
        public RandomDataGenerator(int seed)
        {
            this.random = new System.Random(seed);
        }

        /// <summary>
        /// Adds the specified number of new fields to the record, then fills the record
        /// with random content.
        /// </summary>
        public Record GenerateRows(Record record, string[] users, int newFields, int instanceCount,
            int namesPerField, int nameLength, int valuesPerField, int valueLength)
        {
            List<FieldRecord> fields = new List<FieldRecord>();

            // Both names are new Guids, so the names given to fields are unique but random.
            for (int i = 0; i < (newFields); i++)
            {
                // Create a field
                FieldRecord field = record.AddField(new ShortTextField(),
                    System.Guid.NewGuid().ToString(),
                    /*plural*/ System.Guid.NewGuid().ToString() + "(s)");

                fields.Add(field);
            }

            // Now populate...
            return FillRows(record, users, fields, instanceCount, namesPerField,
                nameLength, valuesPerField, valueLength);
        }

        /// <summary>
        /// Populates, in a random fashion, the record with the given users, some values
        /// for each of the given fields, and instanceCount new items.
        /// </summary>
        public Record FillRows(Record record, string[] users,
            IEnumerable<FieldRecord> fields, int instanceCount, int namesPerField,
            int nameLength, int valuesPerField, int valueLength)
        {
            DateTime now;
            // Timestamps start one minute ahead of now and go up by one second per write. This
            // gives every update a distinct time in increasing order.
            now = DateTime.UtcNow.AddMinutes(1);

            foreach (string user in users)
            {
                record.AddNameUpdate(System.Guid.NewGuid(), now, user);
                now = now.AddSeconds(1);
            }

            foreach (FieldRecord field in fields)
            {
                for(int i = 0; i < namesPerField; i++)
                {
                    // Fields with a text link get no preset values.
                    if (field.HasTextLink)
                    {
                        continue;
                    }

                    field.AddValue(System.Guid.NewGuid(), now, RandomName(field,
                        nameLength));
                    now = now.AddSeconds(1);
                }
            }

            // Create some items
            for (int i = 0; i < instanceCount; i++)
            {
                RecordEntry entry = record.EnsureItem(System.Guid.NewGuid());

                // This iterates over all fields of the record, not only the ones passed in, so
                // existing fields get values too.
                foreach (FieldRecord field in record.Fields)
                {
                    if (field.HasTextLink)
                    {
                        continue;
                    }

                    // Roughly one field in nine is left empty for each item.
                    if (random.Next(9) == 0)
                    {
                        continue;
                    }

                    for (uint k = 0; k < valuesPerField; k++)
                    {
                        entry.AddValue(field, System.Guid.NewGuid(), now,
                            field.SampleValue(random, valueLength));
                        now = now.AddSeconds(1);
                    }
                }
            }

            return record;
        }

        private string RandomName(FieldRecord field, int stringLength)
        {
            StringBuilder builder = new StringBuilder(stringLength + 10);
            // The type name with "Kb" removed acts as a prefix, and nameLength random characters
            // follow it.
            builder.Append(field.GetType().Name.Replace("Kb", ""));
            builder.Append("-");

            for(int i = 0; i < stringLength; i++)
            {
                builder.Append(RandomNonSpaceCharacter());
            }

            return builder.ToString();
        }

        private char RandomNonSpaceCharacter()
        {
            const string nonSpaceCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijkl"+
                "mnopqrstuvwxyz1234567890";

            return nonSpaceCharacters[random.Next(nonSpaceCharacters.Length)];
        }
    }
}

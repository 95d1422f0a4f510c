/*
 * Pairs a source record, a target record and one field with a text label, and orders links
 * alphabetically by that label. When source and target are the same object, the label is just the
 * field's display name; otherwise it joins the target's name, a resource string and the field
 * name.
 */
using System;

namespace App.Catalog
{
    internal class ValueLink : IComparable<ValueLink>
    {

        public Record Source
        {
            get;
            private set;
        }

        public Record Target
        {
            get;
            private set;
        }

        public FieldRecord Field
        {
            get;
            private set;
        }

        public string Text
        {
            get;
            private set;
        }

        internal ValueLink(Record source, Record target, FieldRecord field)
        {
            Source = source;
            Target = target;
            Field = field;
            // The check is by reference, so two distinct Record objects always get the longer
            // label.
            if (ReferenceEquals(source, target))
            {
                Text = field.DisplayName;
                return;
            }
            // Ends with ")", which closes the text that the resource string supplies.
            Text = target.DisplayName + ResourceStrings.dgw(36185) + field.DisplayName + ")";
        }

        public int CompareTo(ValueLink other)
        {
            return Text.CompareTo(other.Text);
        }
    }
}

/*
 * Describes a field's default value, taken either from fixed text or from another field, and
 * resolves it when a form needs a value. Each constructor sets exactly one of the two sources, and
 * FormatQuery and ResolveText test defaultText first to tell which kind of rule this is. Static
 * helpers list the fields a default can be taken from and build a view for entering default text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using CymeNex.DataEntry;

namespace App.Catalog
{
    internal class DefaultValueRule : IQueryFormatter
    {
        /// <summary>
        /// Both null and empty text are rejected, so a non-null defaultText always marks a text
        /// rule.
        /// </summary>
        public DefaultValueRule(string defaultText) {
            if (defaultText == null)
                throw new UnlicensedException(ResourceStrings.GetString(54956));
            if (defaultText == "")
                throw new UnlicensedException(ResourceStrings.GetString(54956));
            this.defaultText = defaultText;
        }

        private const string DefaultValueRequired = "Default Value must be specified.";

        private string defaultText;

        public DefaultValueRule(FieldRecord defaultSource) {
            if (defaultSource == null)
                throw new UnlicensedException(ResourceStrings.GetString(54987));
            this.defaultSource = defaultSource;
        }

        public string DefaultText
        {
            get
            {
                return this.defaultText;
            }
        }

        private FieldRecord defaultSource;

        public FieldRecord DefaultSource
        {
            get
            {
                return this.defaultSource;
            }
        }

        /// <summary>
        /// A text rule shows its text in the field's display form, and a source rule shows the
        /// source field's display name.
        /// </summary>
        public string FormatQuery(FieldRecord field) {
            if (this.defaultText != null)
                return ResourceStrings.GetString(55038) + field.ConvertToDisplay(this.defaultText);
            return ResourceStrings.GetString(54788) + this.defaultSource.DisplayName;
        }

        /// <summary>
        /// Lists the owner's fields, built around the selected field's id (Guid.Empty when none is
        /// selected). The field itself is left out, so a default cannot point at its own field.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<IdentifiedName> GetReferencedItems(FieldRecord field, FieldRecord selected = null) {
            System.Guid selectedId = System.Guid.Empty;
            if (selected != null)
                selectedId = selected.ItemId;
            System.Collections.Generic.IReadOnlyList<IdentifiedName> fields = field.Owner.BuildFieldList(selectedId, false);
            System.Collections.Generic.List<IdentifiedName> result = new System.Collections.Generic.List<IdentifiedName>();
            foreach (IdentifiedName item in fields) {
                field.Owner.GetField(item.Id);
                if (item.Id != field.ItemId)
                    result.Add(new IdentifiedName(item.Id, item.Name));
            }
            return result;
        }

        /// <summary>
        /// Only fields without a text link get an entry view. The sample link converts the text,
        /// with null as its second argument.
        /// </summary>
        public static IBindableView CreateRecord(FieldRecord field, IQueryBuilder builder, string text) {
            if (field.HasTextLink)
                throw new System.NotSupportedException(ResourceStrings.GetString(54815));
            return field.SampleLink.ConvertTo(builder, null, text);
        }

        /// <summary>
        /// Fixed text is returned as it is, whatever the level. A source rule passes level by
        /// reference through FieldType.CheckDepth and then reads the source field's text from meta
        /// at the resulting level.
        /// </summary>
        internal string ResolveText(IRecordMeta meta, uint level) {
            if (this.defaultText != null)
                return this.defaultText;
            FieldType.CheckDepth(ref level);
            return meta.GetTextAt(this.defaultSource.ItemId, level);
        }
    }
}

/*
 * A form for creating or editing one item of a Record. An empty recordId means a new item, and
 * Save assigns the id once the item is created, so later saves edit that same item. For a new
 * item, entry values come from a template, from preset caption, name and reference values, from
 * default-value rules or from the field's sample default, in that order. For an existing item they
 * come from the stored latest values. Save validates every entry before writing anything, writes
 * all values with one UTC timestamp, then tells the view to insert or hide the item.
 */
using System;
using System.Text;

namespace App.Catalog
{
    internal class RecordForm : FormRoot
    {
        private ValueRule template;

        public RecordForm(Record record, System.Guid recordId) : base(record)
        {
            this.recordId = recordId;
            this.valueSource = new FormValueSource(this);
        }

        private System.Guid recordId = System.Guid.Empty;

        public override System.Guid RecordId
        {
            get
            {
                return this.recordId;
            }
        }

        /// <summary>
        /// The form is single-row only when a template is set and that template is global.
        /// </summary>
        public override bool IsSingleRow
        {
            get
            {
                if (this.Template == null)
                    return false;
                return this.Template.IsGlobal;
            }
        }

        /// <summary>
        /// The base title gets one of two prefixes, depending on whether the form holds a new item
        /// or an existing one.
        /// </summary>
        public override string Title
        {
            get
            {
                string s = base.Title;
                if (this.RecordId == System.Guid.Empty)
                    s = ResourceStrings.GetString(55186) + s;
                else
                    s = ResourceStrings.GetString(55197) + s;
                return s;
            }
        }

        public ValueRule Template { get { return this.template; } set { this.template = value; } }

        private System.Guid captionId = System.Guid.Empty;

        public System.Guid CaptionId
        {
            get
            {
                return this.captionId;
            }
            set
            {
                this.captionId = value;
            }
        }

        private string captionText = "";

        public string CaptionText
        {
            get
            {
                return this.captionText;
            }
            set
            {
                this.captionText = value;
            }
        }

        private System.Guid nameId = System.Guid.Empty;

        public System.Guid NameId
        {
            get
            {
                return this.nameId;
            }
            set
            {
                this.nameId = value;
            }
        }

        private string nameText = "";

        public string NameText
        {
            get
            {
                return this.nameText;
            }
            set
            {
                this.nameText = value;
            }
        }

        private System.Guid valueId = System.Guid.Empty;

        public System.Guid ValueId
        {
            get
            {
                return this.valueId;
            }
            set
            {
                this.valueId = value;
            }
        }

        private System.Guid referenceId;

        public System.Guid ReferenceId { get { return this.referenceId; } set { this.referenceId = value; } }

        public void Open(IQuerySession session)
        {
            this.Bind(session, null, null);
        }

        /// <summary>
        /// Adds a group holding every root field at the default month with all flags false, then
        /// sets the status message. Fields that AddEntry rejects by returning null are not added to
        /// the group.
        /// </summary>
        public void Reset()
        {
            NamedEntryList group = this.AddGroup(ResourceStrings.GetString(55207));
            foreach (FieldRecord field in this.GetRootFields(false)) {
                group.AddEntry(field.ItemId, FieldEntry.DefaultMonth, false, false);
            }
            this.StatusMessage = ResourceStrings.GetString(55200);
        }

        /// <summary>
        /// The form wraps itself as the source that default-value rules read other fields' texts
        /// from.
        /// </summary>
        private FormValueSource valueSource;

        /// <summary>
        /// For a new item the order matters: an applying template wins over the caption, name and
        /// reference presets, which win over a default rule, which wins over the sample link's
        /// default. Example: with valueId set but referenceId empty, that entry falls through to a
        /// rule or the sample default. For an existing item, the latest stored value for the field
        /// is read, whatever the level.
        /// </summary>
        internal override string GetEntryValue(FieldEntry entry, uint level) {
            if (this.RecordId == System.Guid.Empty) {
                if (this.Template != null && this.Template.Applies(entry))
                    return this.Template.GetStoredValue(this.Source, entry);
                if (entry.FieldId == this.captionId)
                    return this.captionText;
                if (entry.FieldId == this.nameId)
                    return this.nameText;
                else if (entry.FieldId == this.valueId && this.referenceId != System.Guid.Empty)
                    return ListReferenceField.FormatGuid(this.referenceId);
                DefaultValueRule rule = this.Callbacks.Find(entry.FieldId);
                if (rule != null)
                    return rule.ResolveText(this.valueSource, level);
                else
                    return entry.Definition.SampleLink.GetDefaultValue(entry.Definition);
            } else {
                RecordEntry item = this.Source.GetItem(this.RecordId);
                return item.Values[entry.FieldId].StoredValueLatest;
            }
        }

        private string statusMessage;

        public string StatusMessage
        {
            get
            {
                return this.statusMessage;
            }
            private set
            {
                this.statusMessage = value;
            }
        }

        /// <summary>
        /// The first pass throws on the first invalid entry before any item is added, so a failed
        /// validation leaves the source unchanged. Entries with a text link are neither checked nor
        /// written.
        /// </summary>
        public void Save(IVisibilityControl view) {
            foreach (EntryListBase list in this.Items) {
                foreach (FieldEntry entry in list.Entries) {
                    string message;
                    if (!entry.Definition.HasTextLink && entry.HasStoredValue && !entry.TryValidate(out message))
                        throw new UnlicensedException(entry.Definition.DisplayName + ResourceStrings.GetString(41461) + message);
                }
            }
            bool isNew = false;
            RecordEntry item;
            // A new item is added to the source, and its Id2 becomes this form's recordId. From
            // then on GetEntryValue, GetCreated and GetModified read the stored item.
            if (this.recordId == System.Guid.Empty) {
                item = this.Source.AddItem();
                this.recordId = item.Id2;
                isNew = true;
            } else {
                item = this.Source.GetItem(this.recordId);
            }
            // Every value written in this save shares this one timestamp.
            System.DateTime now = System.DateTime.UtcNow;
            foreach (EntryListBase list2 in this.Items) {
                foreach (FieldEntry entry2 in list2.Entries) {
                    // GetValue(false) throws, instead of returning "", when a value cannot be
                    // formatted. An entry without a stored value writes "".
                    if (!entry2.Definition.HasTextLink)
                        item.SetValue(entry2.Definition, now, entry2.GetValue(false));
                }
            }
            // A new item is inserted into the view with true as the second argument, and an
            // existing item is passed to Hide.
            if (isNew)
                view.Insert(item, true);
            else
                view.Hide(item);
        }

        public override System.Guid OwnerId
        {
            get
            {
                return this.recordId;
            }
        }

        /// <summary>
        /// A new, unsaved item has no timestamps, so this returns null. Otherwise it returns the
        /// stored item's timestamp for the field; GetModified below works the same way.
        /// </summary>
        public override System.Nullable<System.DateTime> GetCreated(System.Guid fieldId) {
            if (this.recordId == System.Guid.Empty)
                return null;
            else
                return this.Source.GetItem(this.recordId).GetCreated(fieldId);
        }

        public override System.Nullable<System.DateTime> GetModified(System.Guid fieldId) {
            if (this.recordId == System.Guid.Empty)
                return null;
            else
                return this.Source.GetItem(this.recordId).GetModified(fieldId);
        }
    }
}

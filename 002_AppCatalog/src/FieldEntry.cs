/*
 * One field placed on a form. It holds the month, all-values, hidden and locked settings for the
 * field, offers the choices a settings view may show, and validates the bound view's value against
 * the form's record. Multi-value fields are pinned to month 12 with AllowAll set, and their choice
 * lists offer only those values. Month and AllowAll changes notify the form, while IsHidden and
 * IsLocked do not. The handler registered at construction commits the form whenever NotifyAll
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Microsoft.Win32.SafeHandles;

namespace App.Catalog
{
    internal class FieldEntry : BoundField
    {
        internal const uint MinMonth = 1u;
        internal const uint MaxMonth = 12u;

        /// <summary>
        /// The constructor writes the fields directly, so a month outside 1 to 12 is not rejected
        /// here. For multi-value fields, the override below then replaces month and allowAll
        /// whatever was passed.
        /// </summary>
        internal FieldEntry(FormRoot form, System.Guid fieldId, uint month, bool allowAll, bool isHidden, bool isLocked) : base(form.Source, fieldId) {
            this.form = form;
            this.month = month;
            this.allowAll = allowAll;
            this.isHidden = isHidden;
            this.isLocked = isLocked;
            if (this.Definition.CurrentLink.IsMultiValue) {
                this.month = 12u;
                this.allowAll = true;
            }
            this.AddHandler(new FieldBase.ChangeHandler(this.OnChanged));
        }

        public string Caption
        {
            get
            {
                return this.Definition.DisplayName;
            }
        }

        /// <summary>
        /// After binding, the view gets the month as its index. Multi-value fields do not set an
        /// index.
        /// </summary>
        public override void Attach(IBindableView view) {
            base.Attach(view);
            if (!this.Definition.CurrentLink.IsMultiValue)
                view.SetIndex(this.Month);
        }

        internal static uint DefaultMonth
        {
            get
            {
                return 3u;
            }
        }

        private uint month = 3u;

        /// <summary>
        /// Values outside 1 to 12 throw. The form is notified only when the month actually changes.
        /// </summary>
        public uint Month
        {
            get
            {
                return this.month;
            }
            set
            {
                if (value < 1u || value > 12u)
                    throw new System.ApplicationException(ResourceStrings.GetString(55103));
                if (this.month != value) {
                    this.month = value;
                    this.form.NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Builds a new list on each call: only 12 for multi-value fields, otherwise 1 through 12.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<uint> MonthChoices
        {
            get
            {
                System.Collections.Generic.List<uint> choices = new System.Collections.Generic.List<uint>();
                if (this.Definition.CurrentLink.IsMultiValue)
                    choices.Add(12u);
                else {
                    for (uint value = 1u; value <= 12u; value++)
                        choices.Add(value);
                }
                return choices;
            }
        }

        private bool allowAll = false;

        public bool AllowAll
        {
            get
            {
                return this.allowAll;
            }
            set
            {
                if (this.allowAll != value) {
                    this.allowAll = value;
                    this.form.NotifyChanged();
                }
            }
        }

        /// <summary>
        /// True is always offered, and false only for single-value fields. This matches the
        /// constructor forcing AllowAll for multi-value fields.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<ChoiceOption> AllowAllOptions
        {
            get
            {
                System.Collections.Generic.List<ChoiceOption> options = new System.Collections.Generic.List<ChoiceOption>();
                options.Add(new ChoiceOption(true));
                if (!this.Definition.CurrentLink.IsMultiValue)
                    options.Add(new ChoiceOption(false));
                return options;
            }
        }

        /// <summary>
        /// This initial value is replaced by the constructor argument.
        /// </summary>
        private bool isHidden = true;

        public bool IsHidden
        {
            get
            {
                return this.isHidden;
            }
            set
            {
                this.isHidden = value;
            }
        }

        /// <summary>
        /// Fields with a text link get only the false option.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<ChoiceOption> RequirementOptions
        {
            get
            {
                System.Collections.Generic.List<ChoiceOption> options = new System.Collections.Generic.List<ChoiceOption>();
                if (!this.Definition.HasTextLink)
                    options.Add(new ChoiceOption(true));
                options.Add(new ChoiceOption(false));
                return options;
            }
        }

        private bool isLocked = false;

        public bool IsLocked
        {
            get
            {
                return this.isLocked;
            }
            set
            {
                this.isLocked = value;
            }
        }

        private FormRoot form;

        public bool OwnerIsActive
        {
            get
            {
                return this.form.UsesSpecialLookup;
            }
        }

        public bool IsEditable
        {
            get
            {
                return !this.Definition.HasTextLink;
            }
        }

        /// <summary>
        /// Unlike BoundField, validation goes through the sample link, with the form's record as
        /// the schema, rather than through the current link's formatter.
        /// </summary>
        public override bool IsValid() {
            return this.Definition.SampleLink.IsValid(this.Definition, this.Schema, this.Context);
        }

        internal override bool TryValidate(out string message) {
            return this.Definition.SampleLink.TryValidate(this.Definition, this.Schema, this.Context, out message);
        }

        internal override RecordEntry Schema
        {
            get
            {
                return this.form.Record;
            }
        }

        /// <summary>
        /// Reads the form's value for this entry at level 0. An EmptyReportException is turned into
        /// a fixed resource text instead of propagating.
        /// </summary>
        internal string DisplayValue
        {
            get
            {
                try
                {
                    return this.form.GetEntryValue(this, 0u);
                }
                catch (EmptyReportException)
                {
                    return ResourceStrings.GetString(55174);
                }
            }
        }

        /// <summary>
        /// Acts only for an editable view on a field with a text link. It adds an error naming the
        /// field to the form's Errors, then sets the view's caption from the text link's text for
        /// the field's current form text.
        /// </summary>
        internal void ResolveLookup(IRecordMeta meta) {
            if (this.Holder is IEditableNode && this.Definition.TextLink != null) {
                this.form.Errors.Add(ResourceStrings.GetString(55131) + this.Definition.DisplayName + ResourceStrings.GetString(36327));
                string text = this.form.GetText(this.Definition.ItemId);
                (this.Holder as IEditableNode).Caption = this.Definition.TextLink.GetText(text);
            }
        }

        /// <summary>
        /// Needs an attached view. A value counts as stored when the view's style state is
        /// effective, which depends on that state and all its parent states.
        /// </summary>
        internal override bool HasStoredValue {
            get {
                if (this.Holder == null)
                    throw new System.ApplicationException(ResourceStrings.GetString(55138));
                return this.Holder.Content.IsEffective;
            }
        }

        internal StyleState Status {
            get {
                if (this.Holder == null)
                    throw new System.ApplicationException(ResourceStrings.GetString(55138));
                return this.Holder.Content;
            }
        }

        /// <summary>
        /// Registered in the constructor, so NotifyAll on this entry commits the whole form.
        /// </summary>
        private void OnChanged() {
            this.form.Commit();
        }
    }
}

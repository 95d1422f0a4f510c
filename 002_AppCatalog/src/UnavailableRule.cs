/*
 * A rule tying a field's availability to the value of another, boolean target field. When applied,
 * it marks a StyleState unavailable and passes its style in only one case. FormatQuery renders the
 * rule as text built from the target's name, the true or false value, the style description and a
 * suffix for inactive rules. Static members offer the target fields, boolean values and styles a
 * rule editor can choose from. The true and false texts are read once, when the type is
 * initialised.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CymeNex.DataEntry;

namespace App.Catalog
{
    internal class UnavailableRule : IQueryFormatter
    {
        private FieldRecord target;

        /// <summary>
        /// Only the target is checked; whenTrue, style and isActive are stored as given.
        /// </summary>
        public UnavailableRule(FieldRecord target, bool whenTrue, UnavailableStyle style, bool isActive) {
            if (target == null)
                throw new UnlicensedException(ResourceStrings.GetString(54868));
            this.target = target;
            this.whenTrue = whenTrue;
            this.style = style;
            this.isActive = isActive;
        }

        public FieldRecord Target
        {
            get
            {
                return this.target;
            }
        }

        private bool whenTrue;

        public bool WhenTrue
        {
            get
            {
                return this.whenTrue;
            }
        }

        private UnavailableStyle style;

        public UnavailableStyle Style
        {
            get
            {
                return this.style;
            }
        }

        private bool isActive;

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
        }

        /// <summary>
        /// Keeps owner fields whose current link carries the Boolean access flag, plus the selected
        /// field even when it does not. The field the rule belongs to is always left out. Example:
        /// if selected field S has lost its Boolean flag, S is still listed.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<IdentifiedName> GetChoices(FieldRecord field, FieldRecord selected = null) {
            System.Guid selectedId = System.Guid.Empty;
            if (selected != null)
                selectedId = selected.ItemId;
            System.Collections.Generic.IReadOnlyList<IdentifiedName> fields = field.Owner.BuildFieldList(selectedId, false);
            System.Collections.Generic.List<IdentifiedName> result = new System.Collections.Generic.List<IdentifiedName>();
            foreach (IdentifiedName item in fields) {
                FieldRecord candidate = field.Owner.GetField(item.Id);
                if ((candidate.CurrentLink.FieldFlags & AccessFlags.Boolean) != 0 || object.ReferenceEquals(candidate, selected)) {
                    if (item.Id != field.ItemId)
                        result.Add(new IdentifiedName(item.Id, item.Name));
                }
            }
            return result;
        }

        private static readonly string TrueText = ResourceStrings.GetString(53735);
        private static readonly string FalseText = ResourceStrings.GetString(53737);

        /// <summary>
        /// Builds a fresh two-item list on each call, with true first.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<System.Collections.Generic.KeyValuePair<bool, string>> BooleanChoices
        {
            get
            {
                return new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<bool, string>>() { new System.Collections.Generic.KeyValuePair<bool, string>(true, UnavailableRule.TrueText), new System.Collections.Generic.KeyValuePair<bool, string>(false, UnavailableRule.FalseText) };
            }
        }

        /// <summary>
        /// Gives one pair per enum value, in Enum.GetValues order (sorted by underlying value),
        /// each labelled by DescribeStyle.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<System.Collections.Generic.KeyValuePair<UnavailableStyle, string>> StyleChoices
        {
            get
            {
                System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UnavailableStyle, string>> choices = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UnavailableStyle, string>>();
                foreach (UnavailableStyle value in System.Enum.GetValues(typeof(UnavailableStyle)))
                    choices.Add(new System.Collections.Generic.KeyValuePair<UnavailableStyle, string>(value, UnavailableRule.DescribeStyle(value)));
                return choices;
            }
        }

        /// <summary>
        /// Layout: prefix, target name, middle text, the true or false text, connector, style
        /// description and closing text. Inactive rules get one more suffix.
        /// </summary>
        public string FormatQuery(FieldRecord field) {
            string r = ResourceStrings.GetString(54892) + this.target.DisplayName + ResourceStrings.GetString(54907);
            if (this.whenTrue)
                r += UnavailableRule.TrueText;
            else
                r += UnavailableRule.FalseText;
            r = r + ResourceStrings.GetString(53637) + UnavailableRule.DescribeStyle(this.style) + ResourceStrings.GetString(33277);
            if (!this.isActive)
                r += ResourceStrings.GetString(53663);
            return r;
        }

        /// <summary>
        /// Every path marks the state unavailable. The style is passed only when the rule is
        /// active, the target is boolean, and the target's text converts to the opposite of
        /// whenTrue. Example: with whenTrue true, a target reading false gives
        /// MarkUnavailableWith(style), and a target reading true gives plain MarkUnavailable.
        /// </summary>
        internal void Apply(IRecordMeta meta, StyleState state) {
            if (!this.isActive) {
                state.MarkUnavailable();
                return;
            }
            if ((this.target.CurrentLink.FieldFlags & AccessFlags.Boolean) == 0) {
                state.MarkUnavailable();
                return;
            }
            string text = meta.GetText(this.target.ItemId);
            if (this.target.CurrentLink.ToBoolean(text) == this.whenTrue) {
                state.MarkUnavailable();
                return;
            }
            state.MarkUnavailableWith(this.style);
        }

        /// <summary>
        /// Values other than the three named styles get a generic prefix followed by the enum
        /// value's ToString text.
        /// </summary>
        private static string DescribeStyle(UnavailableStyle style) {
            switch (style) {
                case UnavailableStyle.Disabled:
                    return ResourceStrings.GetString(53678);
                case UnavailableStyle.Invisible:
                    return ResourceStrings.GetString(53685);
                case UnavailableStyle.Removed:
                    return ResourceStrings.GetString(53691);
                default:
                    return ResourceStrings.GetString(53699) + style.ToString();
            }
        }
    }
}

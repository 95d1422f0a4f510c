/*
 * Writes a Form's layout as indented XML. A root element carries the save time and table id,
 * followed by four sections for top-level fields, groups, availability rules and default rules.
 * Save fixes that order and calls WriteField, WriteGroup, WriteAvailabilityRule and
 * WriteDefaultRule for each item, reusing WriteField for the fields inside every group. The public
 * static names at the bottom are the vocabulary FormLayoutReader also matches, so renaming one
 * changes both writing and reading and makes previously saved layouts unreadable.
 */
using CymeNex.Database;
using CymeNex.Design.Form;
using System;
using System.Xml; // For XmlReader / XmlWriter.

namespace Support
{
    internal class FormLayoutWriter : XmlAttributeParser
    {
        private CymeNex.Design.Form.Form form;

        public FormLayoutWriter(CymeNex.Design.Form.Form form) 
        {
            this.form = form;
        }

        /// <summary>
        /// All four sections are written even when empty. XmlWriter then emits a self-closed tag
        /// such as &lt;Fields /&gt;, which is the case the reader's IsEmptyElement checks handle.
        /// </summary>
        public void Save(System.IO.TextWriter writer)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter xw = XmlWriter.Create(writer, settings))
            {
                xw.WriteStartDocument();

                xw.WriteStartElement(RootElement);
                xw.WriteAttributeString(LastSavedAttribute, FormatUtcDate(form.LastDateTimeSaved));
                xw.WriteAttributeString(TableIdAttribute, FormatGuid(form.AssociatedTable.Id));

                xw.WriteStartElement(FieldsElement);
                foreach (FormField ff in form.Fields)
                {
                    WriteField(xw, ff);
                }
                xw.WriteEndElement();

                xw.WriteStartElement(GroupsElement);
                // Only entries that are FormGroup instances are written. Any other
                // FormFieldContainer in Groups is skipped and so is absent after a reload.
                foreach (FormFieldContainer ffc in form.Groups)
                {
                    FormGroup fg = ffc as FormGroup;
                    if (fg != null)
                    {
                        WriteGroup(xw, fg);
                    }
                }
                xw.WriteEndElement();

                xw.WriteStartElement(AvailabilityRulesElement);
                // Rules are written in the order the Entries keys enumerate. Each key is the field
                // id the rule is registered under, and the reader passes it back to Register as
                // the key.
                foreach (Guid k in form.FieldAvailabilityRules.Entries.Keys)
                {
                    FieldAvailabilityRule v = form.FieldAvailabilityRules.Entries[k];
                    WriteAvailabilityRule(xw, k, v);
                }
                xw.WriteEndElement();

                xw.WriteStartElement(DefaultRulesElement);
                foreach (Guid k in form.FieldDefaultRules.Entries.Keys)
                {
                    DefaultValueSource v = form.FieldDefaultRules.Entries[k];
                    WriteDefaultRule(xw, k, v);
                }
                xw.WriteEndElement();


                xw.WriteEndElement(); // End of FormElement.

                xw.WriteEndDocument();
                xw.Flush();
                xw.Close();
            }
        }

        /// <summary>
        /// Every attribute is written, including values equal to their defaults, so the reader's
        /// fallbacks only come into play for XML not produced here.
        /// </summary>
        private void WriteField(XmlWriter xw, FormField ff)
        {
            xw.WriteStartElement(FieldElement);
            xw.WriteAttributeString(FieldIdAttribute, FormatGuid(ff.FieldId));
            xw.WriteAttributeString(SizeAttribute, FormatUInt(ff.Size));
            xw.WriteAttributeString(StartNewLineAttribute, FormatBool(ff.StartNewLine));
            xw.WriteAttributeString(CopiedIntoDuplicateAttribute, FormatBool(ff.CopiedIntoDuplicate));
            xw.WriteAttributeString(CopiedIntoAccessoryAttribute, FormatBool(ff.CopiedIntoAccessory));
            xw.WriteEndElement();
        }

        /// <summary>
        /// Each group always gets a nested Fields element, even when it has no fields. That element
        /// is the one child the reader accepts inside a Group.
        /// </summary>
        private void WriteGroup(XmlWriter xw, FormGroup fg)
        {
            xw.WriteStartElement(GroupElement);
            xw.WriteAttributeString(GroupNameAttribute, fg.Name);

            xw.WriteStartElement(FieldsElement);
            foreach (FormField ff in fg.Fields)
            {
                WriteField(xw, ff);
            }
            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        /// <summary>
        /// The dependency is stored by its table field Id; on reading, that id is looked up again
        /// in the form's table.
        /// </summary>
        private void WriteAvailabilityRule(XmlWriter xw, Guid columnId, FieldAvailabilityRule availabilityRule)
        {
            xw.WriteStartElement(AvailabilityRuleElement);
            xw.WriteAttributeString(RuleKeyAttribute, FormatGuid(columnId));
            xw.WriteAttributeString(RuleTableFieldAttribute, FormatGuid(availabilityRule.TargetField.Id));
            xw.WriteAttributeString(RuleEnabledAttribute, FormatBool(availabilityRule.ExpectedValue));
            xw.WriteAttributeString(RuleStyleAttribute, FormatEnum(availabilityRule.UnavailableStyle));
            xw.WriteAttributeString(RuleRequiredAttribute, FormatBool(availabilityRule.IsEnabled));
            xw.WriteEndElement();
        }

        /// <summary>
        /// When the source has both a field and text, both NominatedId and Custom are written, and
        /// the reader then keeps only the field. When neither is set, only FieldId is written and
        /// the reader registers nothing for it.
        /// </summary>
        private void WriteDefaultRule(XmlWriter xw, Guid columnId, DefaultValueSource defaultRule)
        {
            xw.WriteStartElement(DefaultRuleElement);
            xw.WriteAttributeString(DefaultFieldIdAttribute, FormatGuid(columnId));
            if (defaultRule.DefaultField != null)
            {
                xw.WriteAttributeString(DefaultValueFieldIdAttribute, FormatGuid(defaultRule.DefaultField.Id));
            }
            if (defaultRule.DefaultText != null)
            {
                xw.WriteAttributeString(DefaultValueAttribute, defaultRule.DefaultText);
            }
            xw.WriteEndElement();
        }

        /// <summary>
        /// Format vocabulary shared with FormLayoutReader. FieldIdAttribute, RuleKeyAttribute and
        /// DefaultFieldIdAttribute all hold the text "FieldId", which works because each one sits
        /// on a different element.
        /// </summary>
        public static string RootElement = "Form";
        public static string FieldsElement = "Fields";
        public static string FieldElement = "Field";
        public static string GroupsElement = "Groups";
        public static string GroupElement = "Group";
        public static string AvailabilityRulesElement = "Availabilities";
        public static string AvailabilityRuleElement = "Availability";
        public static string DefaultRulesElement = "Defaults";
        public static string DefaultRuleElement = "Default";

        public static string TableIdAttribute = "_tableId";
        public static string LastSavedAttribute = "LastSaved";

        public static string FieldIdAttribute = "FieldId";
        public static string SizeAttribute = "Size";
        public static string StartNewLineAttribute = "StartNewLine";
        public static string CopiedIntoDuplicateAttribute = "CopiedIntoDuplicate";
        public static string CopiedIntoAccessoryAttribute = "CopiedIntoAccessory";

        public static string GroupNameAttribute = "Name";

        public static string RuleKeyAttribute = "FieldId";
        public static string RuleTableFieldAttribute = "ColumnDependency";
        public static string RuleEnabledAttribute = "AndOtherwiseInheritsPermissions";
        public static string RuleStyleAttribute = "UnavailableStyle";
        public static string RuleRequiredAttribute = "DependenciesMustAllSatisfiedToBeAvailable";

        public static string DefaultFieldIdAttribute = "FieldId";
        public static string DefaultValueFieldIdAttribute ="NominatedId";
        public static string DefaultValueAttribute = "Custom";
    }
}

using System;
using CymeNex.Database.FieldDefinitions;

namespace Support
{
    /// <summary>
    /// Keys used in database template files, and conversion to and from int.
    /// </summary>
    internal class TemplateKeys : CommandFormat
    {
        /// <summary>
        /// A single shared definition, used only to format and parse integers.
        /// </summary>
        private static FieldDefinition_IntegerNonAdditive integerDefinition = new FieldDefinition_IntegerNonAdditive();

        /// <summary>
        /// Every key begins with this prefix. ReadTemplate compares whole keys, not the prefix.
        /// </summary>
        public const string TemplatePrefix = "template_";
        public const string MajorVersionKey = "template_major_version";
        public const string MinorVersionKey = "template_minor_version";
        public const string DescriptionKey = "template_description";
        public const string DatabaseSettingsKey = "template_database_settings";
        public const string TableSettingsKey = "template_table_settings";
        public const string ViewKey = "template_view";
        public const string FormKey = "template_form";

        /// <summary>
        /// Gets a text representation of this value.
        /// </summary>
        public static string IntToText(int databaseVersionNumber)
        {
            // Uses the same integer formatting as field values, so ParseInt reads it back.
            FieldDefinition_IntegerNonAdditive definition = TemplateKeys.integerDefinition;
            return definition.FormatInteger(new Nullable<int>(databaseVersionNumber));
        }

        /// <summary>
        /// Converts from a string to int.
        /// Throws an exception if the string cannot be converted.
        /// </summary>
        public static int ParseInt(string text)
        {
            bool isValid;
            Nullable<int> value = TemplateKeys.integerDefinition.ParseInteger(text, out isValid);
            // The offending text is appended to the message with no separator. Value is non-null
            // here only because isValid was true.
            if (!isValid) throw new InvalidCastException("A number is required." + text);
            return value.Value;
        }
    }
}

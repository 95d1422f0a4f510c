using System;
using System.Data.SqlClient;

namespace App.Catalog
{
    /// <summary>
    /// Maps catalog field types to SQL column types and converts text values into parameter values
    /// for those columns.
    /// </summary>
    internal class ValueConverter
    {
        /// <summary>
        /// Returns the SQL type for the given FieldType.
        /// </summary>
        /// <param name='type'>
        /// The type.
        /// </param>
        public string GetSqlType(FieldType type)
        {
            // Reference and record-number fields are tested before the flag checks, so they get
            // this type whatever flags they carry.
            if ((type is ListReferenceField) || (type is RecordNumberField))
            {
                return "MEDIUMTEXT";
            }

            // The flag checks run in a fixed order, and the first flag set wins. A field with both
            // Timestamp and Date flags is typed as a timestamp.
            if ((type.FieldFlags & AccessFlags.Timestamp) != 0)
            {
                return ResourceStrings.Get(38310);
            }

            if ((type.FieldFlags & AccessFlags.Date) != 0)
            {
                return ResourceStrings.Get(38317);
            }

            if ((type.FieldFlags & AccessFlags.Cash) != 0)
            {
                return ResourceStrings.Get(38312);
            }

            if ((type.FieldFlags & AccessFlags.Decimal) != 0)
            {
                return ResourceStrings.Get(38322);
            }

            if ((type.FieldFlags & AccessFlags.Boolean) != 0)
            {
                return ResourceStrings.Get(38332);
            }

            if ((type.FieldFlags & AccessFlags.Integer) != 0)
            {
                return ResourceStrings.Get(38328);
            }

            // Default
            return "NVARCHAR(MAX)";
        }

        /// <summary>
        /// Converts from a string value to a native SQL value, per the given FieldType.
        /// </summary>
        public object ConvertValue(FieldType type, string value)
        {
            // Boolean is checked before the blank test, so an empty boolean value becomes 0, never
            // DBNull.
            if ((type.FieldFlags & AccessFlags.Boolean) != 0)
            {
                return new BooleanField().IsTrue(value) ? (object)1 : 0;
            }
            // Whitespace-only input is stored as NULL for every non-boolean type. Trim throws if
            // value is null.
            if (value.Trim() == "")
            {
                return DBNull.Value;
            }
            // A value that does not parse as a Guid is stored as NULL rather than raising an
            // error.
            if ((type is ListReferenceField) || (type is RecordNumberField))
            {
                Guid guid;

                if (Guid.TryParse(value, out guid))
                {
                    return guid;
                }

                return DBNull.Value;
            }
            // The flag order here differs from GetSqlType: Integer is tested before nothing else
            // but after Decimal, and Boolean is handled above. Keep both methods in step when
            // adding flags.
            if ((type.FieldFlags & AccessFlags.Timestamp) != 0)
            {
                return Nulled(new DateFieldDefinition().GetObjectValue(value));
            }
            if ((type.FieldFlags & AccessFlags.Date) != 0)
            {
                return Nulled(new DateFieldType().GetObjectValue(value));
            }
            if ((type.FieldFlags & AccessFlags.Cash) != 0)
            {
                return Nulled(new CashFieldType().GetObjectValue(value));
            }
            if ((type.FieldFlags & AccessFlags.Decimal) != 0)
            {
                return Nulled(new DecimalTotalFieldDefinition().GetObjectValue(value));
            }
            if ((type.FieldFlags & AccessFlags.Integer) != 0)
            {
                return Nulled(new IntegerTotalFieldDefinition().GetObjectValue(value));
            }

            // No conversion needed
            return value;
        }

        /// <summary>
        /// Convert nulls to DBNull.Value, for the benefit of SqlCommand object.
        /// </summary>
        private object Nulled(object o)
        {
            return (o != null) ? o : DBNull.Value;
        }
    }

    /// <summary>
    /// Allows only ASCII letters, digits, parentheses, braces, underscore and space, from 1 to 128
    /// characters.
    /// </summary>
    internal class IdentifierValidator
    {
        /// <summary>
        /// Validates identifier for use in the final output. Throws exception if the
        /// identifier is not viable for use in the final output.
        /// </summary>
        /// <param name="str">Identifier to validate for use in the final output.</param>
        /// <exception cref="ApplicationException">Identifier is invalid.</exception>
        public void Validate(string str)
        {
            if (str.Length < 1)
            {
                throw new ApplicationException("Identifier must have length > 0.");
            }

            // A length of exactly 128 passes this check.
            if (str.Length > 128)
            {
                throw new ApplicationException("Identifier must be under 128 characters.");
            }

            for (int i = 0; i < str.Length; i++)
            {
                if (!IsValidCharacter(str[i]))
                {
                    throw new ApplicationException(ResourceStrings.Get(38190) + str);
                }
            }
        }

        private bool IsValidCharacter(char c)
        {
            if ((c >= 'a') && (c <= 'z'))
            {
                return true;
            }

            if ((c >= 'A') && (c <= 'Z'))
            {
                return true;
            }

            if ((c >= '0') && (c <= '9'))
            {
                return true;
            }

            if ((c == '(') || (c == ')'))
            {
                return true;
            }

            if ((c == '{') || (c == '}'))
            {
                return true;
            }

            if (c == '_')
            {
                return true;
            }

            if (c == ' ')
            {
                return true;
            }

            return false;
        }
    }

    internal class TableScriptBuilder
    {
        private IdentifierValidator validator;
        private IdentifierSanitizer sanitizer;
        private ValueConverter converter;
        private string tableName;
        private ViewFilterSet filterSet;

        public TableScriptBuilder(string tableName, ViewFilterSet filterSet)
        {
            this.validator = new IdentifierValidator();
            // The table name is validated but not sanitized, and it is used unbracketed in the
            // scripts.
            this.validator.Validate(tableName);
            this.sanitizer = new IdentifierSanitizer();
            this.converter = new ValueConverter();

            // A filter set with no filters is rejected here, so a table with zero columns is never
            // scripted.
            if (filterSet.Filters.Count == 0)
            {
                throw new ApplicationException("EntityType " + filterSet.Name + " has no fields.");
            }

            this.tableName = tableName;
            this.filterSet = filterSet;
        }

        /// <summary>
        /// Returns "CREATE TABLE" SQL.
        /// </summary>
        public string CreateTableScript()
        {
            string result = ResourceStrings.Get(38040) + this.tableName + ResourceStrings.Get(38113) +
                this.tableName + ResourceStrings.Get(37919) + this.tableName + ResourceStrings.Get(37931);
            bool hasPrimaryKey = false;
            for (int i = 0; i < this.filterSet.FilterFields.Count; i++)
            {
                FieldRecord field = this.filterSet.FilterFields[i];
                if (i > 0) result += ", ";
                string type = converter.GetSqlType(field.CurrentLink);
                // Only the first record-number field becomes the primary key. Later ones are plain
                // columns of the same type.
                if ((field.CurrentLink is RecordNumberField) && (!hasPrimaryKey))
                {
                    result = result + "[" + SafeSqlString(field.DisplayName) + "] " + type + "  PRIMARY KEY NONCLUSTERED";
                    hasPrimaryKey = true;
                }
                else
                {
                    result = result + "[" + SafeSqlString(field.DisplayName) + "] " + type + " ";
                }
            }
            result += "); ";

            return result;
        }

        /// <summary>
        /// Returns "INSERT INTO" SQL.
        /// </summary>
        public string CreateInsertScript()
        {
            string result = "INSERT INTO " + this.tableName + " ( ";
            for (int i = 0; i < this.filterSet.FilterFields.Count; i++)
            {
                FieldRecord field = this.filterSet.FilterFields[i];
                if (i > 0) result += ", ";
                result = result + "[" + SafeSqlString(field.DisplayName) + "]";
            }
            result += ") VALUES ( ";

            for (int i = 0; i < this.filterSet.FilterFields.Count; i++)
            {
                if (i > 0) result += ", ";
                // The index i must match the one used in AddParameters, or values land in the
                // wrong columns.
                result = result + ResourceStrings.Get(38805) + ParameterName(i);
            }
            result += " ); ";

            return result;
        }

        /// <summary>
        /// Copies the data of the given record entry into the given SqlCommand object.
        /// </summary>
        public void AddParameters(RecordEntry entry, SqlCommand command)
        {
            for (int i = 0; i < this.filterSet.FilterFields.Count; i++)
            {
                FieldRecord field = this.filterSet.FilterFields[i];
                // Each call adds one parameter per field, so a fresh SqlCommand is needed per row,
                // or the names repeat.
                object v = converter.ConvertValue(field.CurrentLink, entry.GetText(field.ItemId));
                command.Parameters.Add(new SqlParameter(ParameterName(i), v));
            }
        }

        /// <summary>
        /// Sanitizes and validates an identifier string for use in the final SQL output.
        /// </summary>
        private string SafeSqlString(string str)
        {
            // Sanitizing runs before validation, so the validator only sees the sanitized form. It
            // still throws if sanitizing leaves any character outside the allowed set.
            str = sanitizer.Sanitize(str);
            validator.Validate(str);
            return str;
        }

        /// <summary>
        /// Provides the sequential parameter name (e.g., @p0, @p1).
        /// </summary>
        private string ParameterName(int ordinal)
        {
            return String.Format("@p{0}", ordinal);
        }
    }
}
